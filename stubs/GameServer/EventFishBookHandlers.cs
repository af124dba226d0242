// Part of the game-server stand-in (stubs/GameServer): the seasonal event fish book (stack A: /fishing/setsavedata,
// /fishing/geteventachieve), the goals of the fish book itself (/fishing/getachieve: kept as a book with no
// event name) and those of the flower book (/flower/getachieve: a flower's two goals). The server keeps each
// player's book of each event (the fishes' records as the client sends them) and the goals the player has had
// accepted. A goal the client reports reached (state 1 or 2) is accepted once: its state becomes 3 (stamped).
// No reward items come with it here.
using System;
using System.Collections.Generic;
using System.Text.Json.Nodes;

namespace GameServer
{
	public static class EventFishBookHandlers
	{
		/// <summary>
		/// A goal stamped by the server (the client's states: 0 not reached, 1 and 2 reached and not yet accepted).
		/// </summary>
		const int ACCEPTED = 3;

		public static void Register(Dictionary<string, Handler> h)
		{
			h["/fishing/setsavedata"] = SetSaveData;
			h["/fishing/geteventachieve"] = GetEventAchieve;
			h["/fishing/getachieve"] = GetEventAchieve;
			h["/flower/getachieve"] = GetFlowerAchieve;
		}

		/// <summary>
		/// Keeps the player's book of the event (saveData: the fishes' records, EventFishDictionaryFishModel).
		/// </summary>
		static JsonNode SetSaveData(Request req)
		{
			UserState u = req.RequireUser();
			string eventName = req.Get("eventName");
			JsonNode book = JsonNode.Parse(req.Get("saveData") ?? "[]");
			if (string.IsNullOrEmpty(eventName) || !(book is JsonArray))
			{
				throw new ApiError(ApiError.UNKNOWN, "no event fish book");
			}
			u.eventFishBooks[eventName] = book.ToJsonString();
			JsonObject model = new JsonObject();
			model["success"] = true;
			return model;
		}

		/// <summary>
		/// Accepts the reached goals of a fish of the event's book (FishingAchievementModel: the goals' states as the
		/// server keeps them, and how many were accepted now).
		/// </summary>
		static JsonNode GetEventAchieve(Request req)
		{
			return Accept(req, req.RequireUser().eventFishGoals, req.Get("eventName") + "_" + req.GetInt("fishId"), 3);
		}

		/// <summary>
		/// Accepts the reached goals of a flower of the flower book (FlowerAchieveServerModel: acceptCount).
		/// </summary>
		static JsonNode GetFlowerAchieve(Request req)
		{
			return Accept(req, req.RequireUser().flowerGoals, req.GetInt("flowerId").ToString(), 2);
		}

		/// <summary>
		/// Stamps each of the count goals (achieve1, achieve2, ...) the client sends as reached and the server kept in
		/// goals under key has not stamped yet; answers the goals' states and how many were stamped now.
		/// </summary>
		static JsonNode Accept(Request req, Dictionary<string, int[]> goals, string key, int count)
		{
			int[] states;
			if (!goals.TryGetValue(key, out states))
			{
				states = new int[count];
			}
			JsonObject model = new JsonObject();
			int accepted = 0;
			for (int i = 0; i < states.Length; i++)
			{
				int sent = req.GetInt("achieve" + (i + 1));
				if (states[i] != ACCEPTED && (sent == 1 || sent == 2))
				{
					states[i] = ACCEPTED;
					accepted++;
				}
				model["achieve" + (i + 1)] = states[i];
			}
			goals[key] = states;
			model["acceptCount"] = accepted;
			return model;
		}
	}
}
