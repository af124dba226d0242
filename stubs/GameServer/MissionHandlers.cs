// Part of the game-server stand-in (stubs/GameServer): missions (/mission/*, /user-*-mission/complete). The
// missions and titles come from data/missions.json; each user's counts and taken rewards are kept in its state.
// Daily missions start again each day (UTC) and say how long they have left. A reward goes into the present box.
using System;
using System.Collections.Generic;
using System.Text.Json.Nodes;

namespace GameServer
{
	public static class MissionHandlers
	{
		// MissionModel.Category, as the client sends and keys it.
		static readonly string[] CATEGORIES = { "DEFAULT", "EVENT", "DAILY" };
		// The master list of each category.
		static readonly string[] LISTS = { "missions", "events", "dailies" };

		public static void Register(Dictionary<string, Handler> h)
		{
			h["/mission/index"] = Index;
			h["/mission/update"] = Update;
			h["/mission/archived"] = Archived;
			h["/user-mission/complete"] = delegate (Request req) { return Complete(req, 0, "missionId"); };
			h["/user-event-mission/complete"] = delegate (Request req) { return Complete(req, 1, "eventMissionId"); };
			h["/user-daily-mission/complete"] = delegate (Request req) { return Complete(req, 2, "dailyMissionId"); };
		}

		static string Key(int category, int id)
		{
			return CATEGORIES[category] + "_" + id;
		}

		/// <summary>
		/// Forgets yesterday's daily counts and rewards.
		/// </summary>
		static void StartDay(UserState u)
		{
			if (u.missionDay == Clock.Today())
			{
				return;
			}
			u.missionDay = Clock.Today();
			foreach (string key in new List<string>(u.missionCounts.Keys))
			{
				if (key.StartsWith("DAILY_"))
				{
					u.missionCounts.Remove(key);
				}
			}
			u.completedMissions.RemoveAll(delegate (string key) { return key.StartsWith("DAILY_"); });
		}

		static int Count(UserState u, string key)
		{
			int count;
			return u.missionCounts.TryGetValue(key, out count) ? count : 0;
		}

		/// <summary>
		/// A mission of the master as MissionReceiveModel.ReceiveModel, with the user's count; a daily mission with
		/// the seconds left until the day ends (the client drops it when they have run out).
		/// </summary>
		static JsonObject MissionObject(UserState u, JsonObject mission, int category)
		{
			JsonObject o = mission.DeepClone().AsObject();
			o.Remove("level");
			o["count"] = Count(u, Key(category, (int)mission["id"]));
			if (CATEGORIES[category] == "DAILY")
			{
				o["remainingTime"] = (int)(DateTime.UtcNow.Date.AddDays(1) - DateTime.UtcNow).TotalSeconds;
			}
			return o;
		}

		/// <summary>
		/// The highest title the user's mission points reach (MissionReceiveModel.Title).
		/// </summary>
		static JsonObject Title(UserState u, JsonObject master)
		{
			JsonObject title = null;
			foreach (JsonNode t in master["titles"].AsArray())
			{
				if ((int)t["point"] <= u.missionPoint)
				{
					title = t.AsObject();
				}
			}
			JsonObject o = title.DeepClone().AsObject();
			o.Remove("point");
			return o;
		}

		public static int TitleId(Request req, UserState u)
		{
			return (int)Title(u, req.server.Master("missions").AsObject())["id"];
		}

		/// <summary>
		/// MissionReceiveModel: the missions open at the user's level whose reward is not taken yet.
		/// </summary>
		static JsonObject IndexModel(UserState u, JsonObject master)
		{
			JsonObject model = new JsonObject();
			model["nextCount"] = (int)master["nextCount"];
			for (int c = 0; c < LISTS.Length; c++)
			{
				JsonArray list = new JsonArray();
				foreach (JsonNode m in master[LISTS[c]].AsArray())
				{
					JsonNode level = m["level"];
					if ((level == null || (int)level <= u.level) && !u.completedMissions.Contains(Key(c, (int)m["id"])))
					{
						list.Add(MissionObject(u, m.AsObject(), c));
					}
				}
				model[LISTS[c]] = list;
			}
			model["title"] = Title(u, master);
			return model;
		}

		static JsonNode Index(Request req)
		{
			UserState u = req.RequireUser();
			u.level = Math.Max(u.level, req.GetInt("level", u.level));
			StartDay(u);
			return IndexModel(u, req.server.Master("missions").AsObject());
		}

		/// <summary>
		/// The client's counts (missions: [{id, type (category), count}]); a count never goes down.
		/// </summary>
		static JsonNode Update(Request req)
		{
			UserState u = req.RequireUser();
			StartDay(u);
			JsonArray missions = JsonNode.Parse(req.Get("missions") ?? "[]").AsArray();
			foreach (JsonNode m in missions)
			{
				int category = (int)m["type"];
				if (category < 0 || category >= CATEGORIES.Length)
				{
					continue;
				}
				string key = Key(category, (int)m["id"]);
				u.missionCounts[key] = Math.Max(Count(u, key), (int)m["count"]);
			}
			return new JsonObject();
		}

		/// <summary>
		/// MissionCompleteRecvModel: the missions whose reward was taken.
		/// </summary>
		static JsonNode Archived(Request req)
		{
			UserState u = req.RequireUser();
			StartDay(u);
			JsonObject master = req.server.Master("missions").AsObject();
			JsonArray list = new JsonArray();
			for (int c = 0; c < LISTS.Length; c++)
			{
				foreach (JsonNode m in master[LISTS[c]].AsArray())
				{
					if (u.completedMissions.Contains(Key(c, (int)m["id"])))
					{
						list.Add(MissionObject(u, m.AsObject(), c));
					}
				}
			}
			JsonObject model = new JsonObject();
			model["missions"] = list;
			return model;
		}

		/// <summary>
		/// Takes a mission's reward once its count reaches the target: the rewards (and those of a title reached by
		/// its points) go into the present box. Answers the new mission list.
		/// </summary>
		static JsonNode Complete(Request req, int category, string idKey)
		{
			UserState u = req.RequireUser();
			StartDay(u);
			JsonObject master = req.server.Master("missions").AsObject();
			int id = req.GetInt(idKey, -1);
			string key = Key(category, id);
			JsonObject mission = null;
			foreach (JsonNode m in master[LISTS[category]].AsArray())
			{
				if ((int)m["id"] == id)
				{
					mission = m.AsObject();
				}
			}
			if (mission == null || u.completedMissions.Contains(key))
			{
				throw new ApiError(ApiError.UNKNOWN, "no open mission " + key);
			}
			u.missionCounts[key] = Math.Max(Count(u, key), req.GetInt("count"));
			if (Count(u, key) < (int)mission["targetCount"])
			{
				throw new ApiError(ApiError.UNKNOWN, "mission " + key + " not reached");
			}

			u.completedMissions.Add(key);
			AddRewards(u, mission["rewards"], "Mission reward: " + mission["description"]);
			int titleBefore = (int)Title(u, master)["id"];
			u.missionPoint += (int)mission["point"];
			JsonObject title = Title(u, master);
			if ((int)title["id"] > titleBefore)
			{
				AddRewards(u, title["rewards"], "Title reward: " + title["name"]);
			}
			return IndexModel(u, master);
		}

		/// <summary>
		/// Rewards as the client reads them ([{id: item, c: count}]) into the present box.
		/// </summary>
		static void AddRewards(UserState u, JsonNode rewards, string message)
		{
			if (rewards == null)
			{
				return;
			}
			foreach (JsonNode r in rewards.AsArray())
			{
				u.AddPresent((int)r["id"], (int)r["c"], message);
			}
		}
	}
}
