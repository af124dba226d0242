// Part of the game-server stand-in (stubs/GameServer): the present box, the daily login bonus and serial codes
// (/present/*, /loginBonus/list, /serial/input). The bonus of each day comes from data/loginbonus.json and goes into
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
		/// No serial-code campaign runs here, so no code is valid.
		/// </summary>
		static JsonNode SerialInput(Request req)
		{
			req.RequireUser();
			throw new ApiError(ApiError.UNKNOWN, "invalid serial code");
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
				UserState.Present p = u.AddPresent((int)day["itemId"], (int)day["count"], (string)master["message"]);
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
