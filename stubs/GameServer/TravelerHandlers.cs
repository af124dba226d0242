// Part of the game-server stand-in (stubs/GameServer): the traveler cat, its letters and the hide-and-seek event
// (stack B: /user-travel-nya/*, /user-travel-nya-message/*, /user-hide-seek/seek). The gifts and letters a traveler
// brings home and the hide-and-seek events come from data/traveler.json and data/hideseek.json.
using System;
using System.Collections.Generic;
using System.Text.Json.Nodes;

namespace GameServer
{
	public static class TravelerHandlers
	{
		/// <summary>
		/// How many letters the client keeps (TravelerController.LETTER_MAX).
		/// </summary>
		const int LETTER_MAX = 30;

		public static void Register(Dictionary<string, Handler> h)
		{
			h["/user-travel-nya/go"] = Go;
			h["/user-travel-nya/return"] = Return;
			h["/user-travel-nya/nice"] = Nice;
			h["/user-travel-nya-message/lock"] = Lock;
			h["/user-travel-nya-message/unlock"] = Unlock;
			h["/user-hide-seek/seek"] = Seek;
		}

		/// <summary>
		/// The traveler state of login and refresh (TravelerModel): the player's own traveler while it is away
		/// ("self"), the letters it brought (newest first), and no visitors.
		/// </summary>
		public static JsonObject Traveler(UserState u)
		{
			JsonObject model = new JsonObject();
			model["self"] = u.traveler != null ? u.traveler.DeepClone() : null;
			model["comeList"] = new JsonArray();
			model["mailList"] = u.travelMails.DeepClone();
			model["leaveCount"] = 0;
			return model;
		}

		/// <summary>
		/// Sends the traveler away for `time` seconds, dressed and coloured as asked.
		/// </summary>
		static JsonNode Go(Request req)
		{
			UserState u = req.RequireUser();
			if (u.traveler != null)
			{
				throw new ApiError(ApiError.UNKNOWN, "the traveler is away");
			}
			JsonObject t = new JsonObject();
			t["time"] = req.GetInt("time");
			t["travelNyaColorCode"] = req.Get("travelNyaColorCode");
			t["headId"] = req.GetInt("headId", -1);
			t["bodyId"] = req.GetInt("bodyId", -1);
			t["departedAt"] = Clock.Now();
			u.traveler = t;
			return new JsonObject();
		}

		/// <summary>
		/// The traveler comes home once its time is over, with the next gift and the next letter of
		/// data/traveler.json (UserTravelerModel: self.presents, and mails: every letter kept, newest first).
		/// </summary>
		static JsonNode Return(Request req)
		{
			UserState u = req.RequireUser();
			if (u.traveler == null || Clock.Now() < (long)u.traveler["departedAt"] + (int)u.traveler["time"])
			{
				throw new ApiError(ApiError.UNKNOWN, "the traveler is not back yet");
			}
			JsonArray gifts = req.server.Master("traveler")["presents"].AsArray();
			JsonObject self = u.traveler;
			JsonArray presents = new JsonArray();
			if (gifts.Count > 0)
			{
				presents.Add(gifts[u.travelCount % gifts.Count].DeepClone());
			}
			self["presents"] = presents;
			JsonArray letters = req.server.Master("traveler")["letters"].AsArray();
			if (letters.Count > 0)
			{
				JsonObject mail = letters[u.travelCount % letters.Count].DeepClone().AsObject();
				mail["id"] = u.travelCount + 1;
				mail["isFavorite"] = false;
				u.travelMails.Insert(0, mail);
				// The client keeps read flags for LETTER_MAX letters: the oldest beyond go.
				while (u.travelMails.Count > LETTER_MAX)
				{
					u.travelMails.RemoveAt(u.travelMails.Count - 1);
				}
			}
			u.travelCount++;
			u.traveler = null;
			JsonObject model = new JsonObject();
			model["self"] = self;
			model["mails"] = u.travelMails.DeepClone();
			return model;
		}

		/// <summary>
		/// Keeps one letter (userTravelNyaMessageId): it is marked favourite.
		/// </summary>
		static JsonNode Lock(Request req)
		{
			Mail(req)["isFavorite"] = true;
			return new JsonObject();
		}

		/// <summary>
		/// Lets a kept letter go again.
		/// </summary>
		static JsonNode Unlock(Request req)
		{
			Mail(req)["isFavorite"] = false;
			return new JsonObject();
		}

		static JsonObject Mail(Request req)
		{
			UserState u = req.RequireUser();
			int id = req.GetInt("userTravelNyaMessageId");
			foreach (JsonNode mail in u.travelMails)
			{
				if ((int)mail["id"] == id)
				{
					return mail.AsObject();
				}
			}
			throw new ApiError(ApiError.UNKNOWN, "no letter " + id);
		}

		/// <summary>
		/// A like for another player's traveler: the liker gets data/traveler.json's like reward
		/// (List&lt;ItemRewardModel&gt;).
		/// </summary>
		static JsonNode Nice(Request req)
		{
			req.RequireUser();
			return req.server.Master("traveler")["niceRewards"].DeepClone();
		}

		/// <summary>
		/// The running events of data/hideseek.json as UserHideSeekEventModel, with what this user may still find
		/// on each island (seeks, island 1 first).
		/// </summary>
		public static JsonArray HideSeeks(Request req)
		{
			JsonArray list = new JsonArray();
			foreach (JsonNode e in req.server.Master("hideseek")["events"].AsArray())
			{
				long remaining = (long)e["endAt"] - Clock.Now();
				if (remaining <= 0)
				{
					continue;
				}
				JsonObject o = e.DeepClone().AsObject();
				o.Remove("endAt");
				o.Remove("seekCount");
				o["remainingTime"] = remaining;
				o["seeks"] = Seeks(req.user, e.AsObject());
				list.Add(o);
			}
			return list;
		}

		static JsonArray Seeks(UserState u, JsonObject e)
		{
			JsonArray seeks = new JsonArray();
			for (int islandId = 1; islandId <= 2; islandId++)
			{
				JsonObject s = new JsonObject();
				s["islandId"] = islandId;
				s["remainingCount"] = (int)e["seekCount"] - Found(u, (int)e["eventId"], islandId);
				seeks.Add(s);
			}
			return seeks;
		}

		static int Found(UserState u, int eventId, int islandId)
		{
			int count;
			return u != null && u.hideSeekFound.TryGetValue(eventId + "_" + islandId, out count) ? count : 0;
		}

		/// <summary>
		/// Finds a hidden object on an island while the event runs and the island has finds left: its reward
		/// (HideSeekEventSeekModel: reward, seeks), which goes into the present box.
		/// </summary>
		static JsonNode Seek(Request req)
		{
			UserState u = req.RequireUser();
			int objectId = req.GetInt("hideSeekObjectId");
			int islandId = req.GetInt("islandId");
			foreach (JsonNode e in req.server.Master("hideseek")["events"].AsArray())
			{
				foreach (JsonNode target in e["targets"].AsArray())
				{
					if ((int)target["id"] != objectId)
					{
						continue;
					}
					int eventId = (int)e["eventId"];
					if ((long)e["endAt"] <= Clock.Now() || islandId < 1 || islandId > 2 || Found(u, eventId, islandId) >= (int)e["seekCount"])
					{
						throw new ApiError(ApiError.UNKNOWN, "nothing left to find");
					}
					u.hideSeekFound[eventId + "_" + islandId] = Found(u, eventId, islandId) + 1;
					u.AddPresent((int)e["reward"]["item"], (int)e["reward"]["itemCount"], "hide and seek");
					JsonObject model = new JsonObject();
					model["reward"] = e["reward"].DeepClone();
					model["seeks"] = Seeks(u, e.AsObject());
					return model;
				}
			}
			throw new ApiError(ApiError.UNKNOWN, "no hidden object " + objectId);
		}
	}
}
