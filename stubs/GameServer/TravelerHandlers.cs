// Part of the game-server stand-in (stubs/GameServer): the traveler cat, its letters, the other players' travelers
// that visit while they are out, the port, and the hide-and-seek event (stack B: /user-travel-nya/*,
// /user-travel-nya-message/*, /user-travel-nya-port/*, /user-hide-seek/seek). The gifts, letters and visitors' words
// and the hide-and-seek events come from data/traveler.json and data/hideseek.json.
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
		/// <summary>
		/// How many other players' travelers visit an island at once.
		/// </summary>
		const int VISITOR_MAX = 3;

		public static void Register(Dictionary<string, Handler> h)
		{
			h["/user-travel-nya/go"] = Go;
			h["/user-travel-nya/return"] = Return;
			h["/user-travel-nya/nice"] = Nice;
			h["/user-travel-nya-message/lock"] = Lock;
			h["/user-travel-nya-message/unlock"] = Unlock;
			h["/user-travel-nya-port/assign"] = AssignSign;
			h["/user-travel-nya-port/receive"] = ReceiveVisitor;
			h["/user-hide-seek/seek"] = Seek;
		}

		/// <summary>
		/// The traveler state of login and refresh (TravelerModel): the player's own traveler while it is away
		/// ("self"), the other players' travelers visiting (comeList), and the letters it brought (newest first).
		/// </summary>
		public static JsonObject Traveler(Request req)
		{
			UserState u = req.user;
			JsonObject model = new JsonObject();
			model["self"] = u.traveler != null ? u.traveler.DeepClone() : null;
			JsonArray come = new JsonArray();
			foreach (UserState other in Visitors(req))
			{
				JsonObject t = other.traveler;
				JsonObject chara = new JsonObject();
				chara["id"] = TripId(other);
				chara["islandID"] = other.id;
				chara["islandName"] = other.island != null && other.island.name != null ? other.island.name : string.Empty;
				chara["likeCount"] = t["goodCount"] != null ? (int)t["goodCount"] : 0;
				chara["talkText"] = Comment(req, other);
				chara["headID"] = (int)t["headId"];
				chara["bodyID"] = (int)t["bodyId"];
				chara["bodyColor"] = BodyColor((string)t["travelNyaColorCode"]);
				chara["leaveTime"] = Remaining(other);
				chara["canLike"] = !u.likedTravelers.Contains(TripId(other));
				come.Add(chara);
			}
			model["comeList"] = come;
			model["mailList"] = u.travelMails.DeepClone();
			model["leaveCount"] = 0;
			return model;
		}

		/// <summary>
		/// The other players whose travelers are out now (up to VISITOR_MAX, the latest to leave first): they visit.
		/// </summary>
		static List<UserState> Visitors(Request req)
		{
			List<UserState> list = new List<UserState>();
			foreach (UserState other in req.server.store.all)
			{
				if (other.id != req.user.id && other.traveler != null && Remaining(other) > 0)
				{
					list.Add(other);
				}
			}
			list.Sort(delegate (UserState a, UserState b) { return ((long)b.traveler["departedAt"]).CompareTo((long)a.traveler["departedAt"]); });
			if (list.Count > VISITOR_MAX)
			{
				list.RemoveRange(VISITOR_MAX, list.Count - VISITOR_MAX);
			}
			return list;
		}

		/// <summary>
		/// The id of a user's present trip (unique over users and trips).
		/// </summary>
		static int TripId(UserState owner)
		{
			return owner.id * 10000 + owner.travelCount + 1;
		}

		static long Remaining(UserState owner)
		{
			return Math.Max(0, (long)owner.traveler["departedAt"] + (int)owner.traveler["time"] - Clock.Now());
		}

		static string Comment(Request req, UserState owner)
		{
			JsonArray comments = req.server.Master("traveler")["comments"].AsArray();
			return comments.Count > 0 ? (string)comments[owner.travelCount % comments.Count] : string.Empty;
		}

		/// <summary>
		/// The colour its owner chose (hex RRGGBB) as the client's Color (r, g, b, a from 0 to 1).
		/// </summary>
		static JsonObject BodyColor(string hex)
		{
			int rgb;
			hex = (hex ?? string.Empty).TrimStart('#');
			if (hex.Length < 6 || !int.TryParse(hex.Substring(0, 6), System.Globalization.NumberStyles.HexNumber, null, out rgb))
			{
				rgb = 0xFFFFFF;
			}
			JsonObject color = new JsonObject();
			color["r"] = ((rgb >> 16) & 0xFF) / 255f;
			color["g"] = ((rgb >> 8) & 0xFF) / 255f;
			color["b"] = (rgb & 0xFF) / 255f;
			color["a"] = 1f;
			return color;
		}

		/// <summary>
		/// The visitors as the traveler's return lists the ones it met (UserTravelerCharacterModel).
		/// </summary>
		static JsonArray Others(Request req)
		{
			JsonArray others = new JsonArray();
			foreach (JsonNode come in Traveler(req)["comeList"].AsArray())
			{
				UserState owner = req.server.store.Get((int)come["islandID"]);
				JsonObject o = new JsonObject();
				o["id"] = (int)come["id"];
				o["island"] = FriendHandlers.Detail(req, owner);
				o["comment"] = (string)come["talkText"];
				o["head"] = (int)come["headID"];
				o["body"] = (int)come["bodyID"];
				o["bodyColor"] = come["bodyColor"].DeepClone();
				o["leaveTime"] = (long)come["leaveTime"];
				o["canNice"] = (bool)come["canLike"];
				others.Add(o);
			}
			return others;
		}

		/// <summary>
		/// The visiting traveler with that trip id (userTravelNyaId); its owner.
		/// </summary>
		static UserState Visitor(Request req)
		{
			int id = req.GetInt("userTravelNyaId");
			foreach (UserState other in Visitors(req))
			{
				if (TripId(other) == id)
				{
					return other;
				}
			}
			throw new ApiError(ApiError.UNKNOWN, "no visiting traveler " + id);
		}

		/// <summary>
		/// The sign the player puts up at its port (actionType) for visiting travelers.
		/// </summary>
		static JsonNode AssignSign(Request req)
		{
			req.RequireUser().portSign = req.Get("actionType");
			return null;
		}

		/// <summary>
		/// The player does something for a visiting traveler (userTravelNyaId, actionType): its owner's traveler
		/// keeps what was done and by whom.
		/// </summary>
		static JsonNode ReceiveVisitor(Request req)
		{
			UserState u = req.RequireUser();
			UserState owner = Visitor(req);
			JsonArray actions = owner.traveler["actions"] as JsonArray;
			if (actions == null)
			{
				actions = new JsonArray();
				owner.traveler["actions"] = actions;
			}
			JsonObject action = new JsonObject();
			action["userId"] = u.id;
			action["actionType"] = req.Get("actionType");
			actions.Add(action);
			req.server.store.Save(owner);
			return null;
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
		/// The gift goes into the present box (the client counts only treasures itself; the file's gifts are none).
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
				JsonNode gift = gifts[u.travelCount % gifts.Count];
				presents.Add(gift.DeepClone());
				u.AddPresent((int)gift["item"], (int)gift["itemCount"], "Traveler's present");
			}
			self["presents"] = presents;
			self["goodCount"] = self["goodCount"] != null ? (int)self["goodCount"] : 0;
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
			model["others"] = Others(req);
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
		/// A like for a visiting traveler (userTravelNyaId), once a trip: its owner's traveler counts it (goodCount)
		/// and the liker gets data/traveler.json's like reward (List&lt;ItemRewardModel&gt;).
		/// </summary>
		static JsonNode Nice(Request req)
		{
			UserState u = req.RequireUser();
			UserState owner = Visitor(req);
			if (u.likedTravelers.Contains(TripId(owner)))
			{
				throw new ApiError(ApiError.UNKNOWN, "already liked");
			}
			u.likedTravelers.Add(TripId(owner));
			owner.traveler["goodCount"] = (owner.traveler["goodCount"] != null ? (int)owner.traveler["goodCount"] : 0) + 1;
			req.server.store.Save(owner);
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
					u.AddPresent((int)e["reward"]["item"], (int)e["reward"]["itemCount"], "Hide and seek reward");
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
