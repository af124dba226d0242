// Part of the game-server stand-in (stubs/GameServer): the present box, the daily login bonus, serial codes and the
// achievement rewards (/present/*, /loginBonus/list, /serial/input, /achievement/deposit). The bonus of each day comes
// from data/loginbonus.json, the serial campaigns (their codes and gifts) from data/serials.json; the gifts go into
// the present box.
using System;
using System.Collections.Generic;
using System.Text.Json.Nodes;

namespace GameServer
{
	public static class PresentHandlers
	{
		public static void Register(Dictionary<string, Handler> h)
		{
			h["/present/list"] = List;
			h["/present/accept"] = Accept;
			h["/loginBonus/list"] = LoginBonus;
			h["/serial/input"] = SerialInput;
			h["/achievement/deposit"] = DepositAchievement;
		}

		static List<long> Ids(string text)
		{
			List<long> ids = new List<long>();
			foreach (string s in (text ?? string.Empty).Split(','))
			{
				long id;
				if (long.TryParse(s.Trim(), out id))
				{
					ids.Add(id);
				}
			}
			return ids;
		}

		static JsonObject PresentObject(UserState.Present p)
		{
			JsonObject o = new JsonObject();
			o["id"] = p.id;
			o["item"] = p.itemId;
			o["itemCount"] = p.count;
			o["message"] = p.message;
			o["createdAt"] = p.createdAt;
			return o;
		}

		/// <summary>
		/// PresentListModel: the presents still in the box.
		/// </summary>
		static JsonObject ListModel(UserState u)
		{
			JsonArray list = new JsonArray();
			foreach (UserState.Present p in u.presents)
			{
				list.Add(PresentObject(p));
			}
			JsonObject model = new JsonObject();
			model["list"] = list;
			return model;
		}

		/// <summary>
		/// The box, without the presents the client says it has taken (acceptedIds): those leave the box.
		/// </summary>
		static JsonNode List(Request req)
		{
			UserState u = req.RequireUser();
			List<long> accepted = Ids(req.Get("acceptedIds"));
			u.presents.RemoveAll(delegate (UserState.Present p) { return accepted.Contains(p.id); });
			return ListModel(u);
		}

		/// <summary>
		/// Takes the presents named by ids out of the box: "accepted" holds them, "list" what is left.
		/// </summary>
		static JsonNode Accept(Request req)
		{
			UserState u = req.RequireUser();
			List<long> ids = Ids(req.Get("ids"));
			JsonArray accepted = new JsonArray();
			foreach (UserState.Present p in u.presents.ToArray())
			{
				if (ids.Contains(p.id))
				{
					accepted.Add(PresentObject(p));
					u.presents.Remove(p);
				}
			}
			if (accepted.Count == 0)
			{
				throw new ApiError(ApiError.UNKNOWN, "no such present");
			}
			JsonObject model = ListModel(u);
			model["accepted"] = accepted;
			return model;
		}

		/// <summary>
		/// A code of the campaign (id) in data/serials.json gives its gifts once: the first user to send it gets them
		/// in the present box (PresentListModel: the box, and the campaign's message); after that the code is used.
		/// </summary>
		static JsonNode SerialInput(Request req)
		{
			UserState u = req.RequireUser();
			string code = (req.Get("code") ?? string.Empty).Trim().ToUpperInvariant();
			foreach (JsonNode campaign in req.server.Master("serials")["campaigns"].AsArray())
			{
				bool known = false;
				foreach (JsonNode c in campaign["codes"].AsArray())
				{
					known |= (string)c == code;
				}
				if ((int)campaign["id"] != req.GetInt("id") || !known)
				{
					continue;
				}
				string key = campaign["id"] + ":" + code;
				foreach (UserState other in req.server.store.all)
				{
					if (other.usedSerials.Contains(key))
					{
						throw new ApiError(ApiError.UNKNOWN, "This serial code has already been used.");
					}
				}
				u.usedSerials.Add(key);
				foreach (JsonNode gift in campaign["presents"].AsArray())
				{
					u.AddPresent((int)gift["item"], (int)gift["itemCount"], "Serial code gift (" + code + ")");
				}
				JsonObject model = ListModel(u);
				model["message"] = (string)campaign["message"];
				return model;
			}
			throw new ApiError(ApiError.UNKNOWN, "invalid serial code");
		}

		/// <summary>
		/// An achievement's reward (id) is claimed once (DepositAchievementModel: isDeposit the first time,
		/// alreadyDeposit after). The reward was premium currency, which nothing grants here: addRubyNum stays 0.
		/// </summary>
		static JsonNode DepositAchievement(Request req)
		{
			UserState u = req.RequireUser();
			int id = req.GetInt("id", -1);
			JsonObject model = new JsonObject();
			model["addRubyNum"] = 0;
			model["isDeposit"] = id >= 0 && !u.depositedAchievements.Contains(id);
			model["alreadyDeposit"] = u.depositedAchievements.Contains(id);
			if (id >= 0 && !u.depositedAchievements.Contains(id))
			{
				u.depositedAchievements.Add(id);
			}
			return model;
		}

		/// <summary>
		/// Once a day (UTC), the next day's bonus of data/loginbonus.json goes into the box (isAdd); otherwise only
		/// the latest news id is answered.
		/// </summary>
		static JsonNode LoginBonus(Request req)
		{
			UserState u = req.RequireUser();
			JsonObject master = req.server.Master("loginbonus").AsObject();
			JsonArray days = master["days"].AsArray();

			JsonObject model = new JsonObject();
			model["latestNewsId"] = (int)master["latestNewsId"];
			model["isAdd"] = false;
			if (u.loginBonusDay != Clock.Today() && days.Count > 0)
			{
				JsonObject day = days[u.loginBonusCount % days.Count].AsObject();
				UserState.Present p = u.AddPresent((int)day["itemId"], (int)day["count"], string.Format((string)master["message"], u.loginBonusCount + 1));
				u.loginBonusDay = Clock.Today();
				u.loginBonusCount++;
				model["isAdd"] = true;
				model["count"] = u.loginBonusCount;
				model["present"] = PresentObject(p);
				model["my"] = UserHandlers.MyObject(u);
			}
			return model;
		}
	}
}
