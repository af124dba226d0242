// Part of the game-server stand-in (stubs/GameServer): the trades, where items are exchanged for rewards (stack B:
// /user-trade/show, /user-trade/exchange). The exchanges come from data/trade.json: each one's groups of shelves
// (ExchangeDataModel), whose trades may carry "limit", how many times a player may make them (0: no limit). The
// server counts the trades each player has made.
using System;
using System.Collections.Generic;
using System.Text.Json.Nodes;

namespace GameServer
{
	public static class TradeHandlers
	{
		public static void Register(Dictionary<string, Handler> h)
		{
			h["/user-trade/show"] = Show;
			h["/user-trade/exchange"] = Exchange;
		}

		static int Made(UserState u, int tradeId)
		{
			int count;
			return u.tradeCounts.TryGetValue(tradeId.ToString(), out count) ? count : 0;
		}

		/// <summary>
		/// Sets a trade's "limitCount" (how many times the player may still make it; 0 with no limit) and "isLimit"
		/// (used up) from its master "limit".
		/// </summary>
		static void SetLimit(JsonObject trade, UserState u)
		{
			int limit = trade["limit"] != null ? (int)trade["limit"] : 0;
			int left = limit > 0 ? Math.Max(0, limit - Made(u, (int)trade["id"])) : 0;
			trade.Remove("limit");
			trade["limitCount"] = left;
			trade["isLimit"] = limit > 0 && left == 0;
		}

		/// <summary>
		/// Every trade of every exchange of data/trade.json.
		/// </summary>
		static IEnumerable<JsonObject> Trades(Request req)
		{
			foreach (JsonNode exchange in req.server.Master("trade")["exchanges"].AsArray())
			{
				foreach (JsonNode group in exchange["groupList"].AsArray())
				{
					foreach (JsonNode line in group["lineList"].AsArray())
					{
						foreach (JsonNode trade in line["objList"].AsArray())
						{
							yield return trade.AsObject();
						}
					}
				}
			}
		}

		/// <summary>
		/// The exchange tradeId (ExchangeDataModel), each trade with what is left of its limit for this player.
		/// </summary>
		static JsonNode Show(Request req)
		{
			UserState u = req.RequireUser();
			int id = req.GetInt("tradeId");
			foreach (JsonNode exchange in req.server.Master("trade")["exchanges"].AsArray())
			{
				if ((int)exchange["id"] != id)
				{
					continue;
				}
				JsonObject model = exchange.DeepClone().AsObject();
				model.Remove("id");
				foreach (JsonNode group in model["groupList"].AsArray())
				{
					foreach (JsonNode line in group["lineList"].AsArray())
					{
						foreach (JsonNode trade in line["objList"].AsArray())
						{
							SetLimit(trade.AsObject(), u);
						}
					}
				}
				return model;
			}
			throw new ApiError(ApiError.UNKNOWN, "no such exchange");
		}

		/// <summary>
		/// Makes the trade tradeId once (ExchangeRewardModel: what it gives, and how many times it may still be made);
		/// a trade used up is refused. The items paid are the client's: it takes them on this answer.
		/// </summary>
		static JsonNode Exchange(Request req)
		{
			UserState u = req.RequireUser();
			int id = req.GetInt("tradeId");
			foreach (JsonObject trade in Trades(req))
			{
				if ((int)trade["id"] != id)
				{
					continue;
				}
				JsonObject made = trade.DeepClone().AsObject();
				SetLimit(made, u);
				if ((bool)made["isLimit"])
				{
					throw new ApiError(ApiError.UNKNOWN, "the trade is used up");
				}
				u.tradeCounts[id.ToString()] = Made(u, id) + 1;
				SetLimit(made, u);
				JsonObject model = new JsonObject();
				model["limitCount"] = made["limitCount"].DeepClone();
				model["destinationItem"] = trade["itemList"]["destinationItem"].DeepClone();
				return model;
			}
			throw new ApiError(ApiError.UNKNOWN, "no such trade");
		}
	}
}
