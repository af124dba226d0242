// Part of the game-server stand-in (stubs/GameServer): the events (stack A: /scoreevent/addpoint,
// /itemgetcountevent/seteventparam, /ordercountevent/seteventparam, /fishing/seteventparam, /event/jalrizocoincampaignstatus,
// /user-event-upgrade/start, /user-event-upgrade/complete, /evolveevent/hasevolved). Which events run and what they
// ask for come from the master parameters (data/parameter.json, as /parameter/get sends them to the client:
// SCORE_EVENT_INFO_LIST, SCORE_EVENT_INFO_POINT_LIST, ITEM_GET_COUNT_EVENT_LIST, ORDER_COUNT_EVENT_LIST, upgradeEvent);
// the presents of each event's goals and the points at which a score event's reward evolves come from the server's
// own table (data/eventpresents.json: goals by "<item|order|score|fishing>_<event id>", each {count, item, itemCount}).
using System;
using System.Collections.Generic;
using System.Text.Json.Nodes;

namespace GameServer
{
	public static class EventHandlers
	{
		public static void Register(Dictionary<string, Handler> h)
		{
			h["/scoreevent/addpoint"] = AddPoint;
			h["/itemgetcountevent/seteventparam"] = ItemGetCounts;
			h["/ordercountevent/seteventparam"] = OrderCounts;
			h["/fishing/seteventparam"] = FishingEventParam;
			h["/event/jalrizocoincampaignstatus"] = CampaignStatus;
			h["/user-event-upgrade/start"] = StartUpgrade;
			h["/user-event-upgrade/complete"] = CompleteUpgrade;
			h["/evolveevent/hasevolved"] = HasEvolved;
		}

		/// <summary>
		/// Puts the presents of the goals of an event (key "<kind>_<event id>") the player's total has newly reached
		/// into the present box: how many goals were newly reached.
		/// </summary>
		static int GiveGoalPresents(Request req, UserState u, string key, int total)
		{
			JsonNode goals = req.server.Master("eventpresents")["goals"][key];
			int got;
			u.eventGoalsGot.TryGetValue(key, out got);
			int reached = 0;
			foreach (JsonNode goal in goals != null ? goals.AsArray() : new JsonArray())
			{
				if ((int)goal["count"] <= total)
				{
					if (reached >= got)
					{
						u.AddPresent((int)goal["item"], (int)goal["itemCount"], "Event reward: goal of " + goal["count"] + " reached");
					}
					reached++;
				}
			}
			u.eventGoalsGot[key] = Math.Max(got, reached);
			return Math.Max(0, reached - got);
		}

		/// <summary>
		/// Whether a score event's reward has evolved: the player's points have reached the table's evolvePoints
		/// (DecoHasEvolvedRecvModel: hasEvolved, and the points; a request without a session has none).
		/// </summary>
		static JsonNode HasEvolved(Request req)
		{
			string id = req.GetInt("scoreEventId").ToString();
			int points = 0;
			if (req.user != null)
			{
				req.user.scorePoints.TryGetValue(id, out points);
			}
			JsonNode evolve = req.server.Master("eventpresents")["evolvePoints"][id];
			JsonObject model = new JsonObject();
			model["hasEvolved"] = evolve != null && points >= (int)evolve;
			model["point"] = points;
			return model;
		}

		static JsonArray List(JsonNode parameter, string key)
		{
			JsonNode list = parameter[key];
			return list != null ? list.AsArray() : new JsonArray();
		}

		/// <summary>
		/// Counts the items got in a running score event (json: {"datas": [{itemId, count}]}) at their points:
		/// ScoreEventAddPointRecvModel with the ids of the items taken and the event's new total.
		/// </summary>
		static JsonNode AddPoint(Request req)
		{
			UserState u = req.RequireUser();
			int scoreEventId = req.GetInt("scoreEventId");
			JsonNode parameter = req.server.Master("parameter");
			bool running = false;
			foreach (JsonNode e in List(parameter, "SCORE_EVENT_INFO_LIST"))
			{
				running |= (int)e["scoreEventId"] == scoreEventId && (float)e["eventRemaining"] > 0f;
			}
			if (!running)
			{
				throw new ApiError(ApiError.UNKNOWN, "no score event " + scoreEventId);
			}
			string key = scoreEventId.ToString();
			int total;
			u.scorePoints.TryGetValue(key, out total);
			JsonArray itemIds = new JsonArray();
			JsonNode sent = JsonNode.Parse(req.Get("json") ?? "{}");
			foreach (JsonNode data in List(sent, "datas"))
			{
				int itemId = (int)data["itemId"];
				foreach (JsonNode point in List(parameter, "SCORE_EVENT_INFO_POINT_LIST"))
				{
					if ((int)point["scoreEventId"] == scoreEventId && (int)point["itemId"] == itemId)
					{
						total += (int)data["count"] * (int)point["point"];
					}
				}
				itemIds.Add(itemId);
			}
			u.scorePoints[key] = total;
			JsonObject model = new JsonObject();
			model["scoreEventId"] = key;
			model["hasNewAchieve"] = GiveGoalPresents(req, u, "score_" + key, total) > 0;
			model["itemIdList"] = itemIds;
			model["totalPoint"] = total;
			return model;
		}

		/// <summary>
		/// Adds the counts of the count events the master lists (json: {"<listName>": [{eid, c}]}) to the player's:
		/// the ids of the events taken.
		/// </summary>
		static List<int> TakeCounts(Request req, string masterList, string masterId, string prefix, string listName)
		{
			UserState u = req.RequireUser();
			JsonArray events = List(req.server.Master("parameter"), masterList);
			List<int> taken = new List<int>();
			foreach (JsonNode count in List(JsonNode.Parse(req.Get("json") ?? "{}"), listName))
			{
				int eventId = (int)count["eid"];
				foreach (JsonNode e in events)
				{
					if ((int)e[masterId] == eventId && !taken.Contains(eventId))
					{
						int total;
						u.eventCounts.TryGetValue(prefix + eventId, out total);
						u.eventCounts[prefix + eventId] = total + (int)count["c"];
						taken.Add(eventId);
					}
				}
			}
			return taken;
		}

		/// <summary>
		/// The items got in the item count events: ItemGetCountEventRecvModel, with the presents of the goals the
		/// counts newly reached (newPresentCount; hasAchieved when there are any).
		/// </summary>
		static JsonNode ItemGetCounts(Request req)
		{
			JsonArray list = new JsonArray();
			foreach (int eventId in TakeCounts(req, "ITEM_GET_COUNT_EVENT_LIST", "eventId", "item_", "ItemGetCountEventList"))
			{
				int count = GiveGoalPresents(req, req.user, "item_" + eventId, req.user.eventCounts["item_" + eventId]);
				JsonObject o = new JsonObject();
				o["eventId"] = eventId.ToString();
				o["newPresentCount"] = count;
				o["hasAchieved"] = count > 0;
				list.Add(o);
			}
			JsonObject model = new JsonObject();
			model["recevedList"] = list;
			return model;
		}

		/// <summary>
		/// The items delivered in the order count events: OrderCountEventRecvModel, with how many goal presents
		/// the player has got in each (those newly reached go into the present box now).
		/// </summary>
		static JsonNode OrderCounts(Request req)
		{
			JsonArray list = new JsonArray();
			foreach (int eventId in TakeCounts(req, "ORDER_COUNT_EVENT_LIST", "id", "order_", "OrderCountEventList"))
			{
				GiveGoalPresents(req, req.user, "order_" + eventId, req.user.eventCounts["order_" + eventId]);
				JsonObject o = new JsonObject();
				o["eid"] = eventId.ToString();
				o["alreadyGotPresentNum"] = req.user.eventGoalsGot["order_" + eventId];
				list.Add(o);
			}
			JsonObject model = new JsonObject();
			model["countedEventList"] = list;
			return model;
		}

		/// <summary>
		/// The player's record in a fishing campaign (version; length: the longest fish in cm; count: the fish caught): the
		/// presents of the goals its length has newly reached ("fishing_<version>") go into the present box.
		/// FishingEventModel: the running campaign's version and how many of its presents the player has got.
		/// </summary>
		static JsonNode FishingEventParam(Request req)
		{
			UserState u = req.RequireUser();
			string key = "fishing_" + req.GetInt("version");
			GiveGoalPresents(req, u, key, req.GetInt("length"));
			JsonObject model = new JsonObject();
			model["versionId"] = (int)req.server.Master("parameter")["FISHING_EVENT_VERSION"];
			model["alreadyGotPresentNum"] = u.eventGoalsGot[key];
			return model;
		}

		/// <summary>
		/// Keeps the player's coins of a coin campaign (currentCount) as the client reports them after each change.
		/// </summary>
		static JsonNode CampaignStatus(Request req)
		{
			UserState u = req.RequireUser();
			u.campaignCoins[req.GetInt("eventId").ToString()] = req.GetInt("currentCount");
			return new JsonObject();
		}

		/// <summary>
		/// A building's upgrade (a target of a running upgrade event, by its id) starts.
		/// </summary>
		static JsonNode StartUpgrade(Request req)
		{
			UserState u = req.RequireUser();
			int id = req.GetInt("eventUpgradeItemId");
			foreach (JsonNode e in List(req.server.Master("parameter"), "upgradeEvent"))
			{
				foreach (JsonNode target in List(e, "targets"))
				{
					if ((int)target["id"] == id && (float)e["remainingEndTime"] > 0f)
					{
						u.eventUpgrades[id.ToString()] = Clock.Now();
						return new JsonObject();
					}
				}
			}
			throw new ApiError(ApiError.UNKNOWN, "no upgrade " + id);
		}

		/// <summary>
		/// A started upgrade is done (the client counts its time, which a ruby may shorten).
		/// </summary>
		static JsonNode CompleteUpgrade(Request req)
		{
			UserState u = req.RequireUser();
			if (!u.eventUpgrades.Remove(req.GetInt("eventUpgradeItemId").ToString()))
			{
				throw new ApiError(ApiError.UNKNOWN, "no upgrade started");
			}
			return new JsonObject();
		}
	}
}
