// Part of the game-server stand-in (stubs/GameServer): the second island's customer book (/customer/getachieve). A
// rank a customer's served orders reached (the client's book counts them) is accepted once for the player: the
// server keeps the ranks it has accepted. No reward items come with it here.
using System.Collections.Generic;
using System.Text.Json.Nodes;

namespace GameServer
{
	public static class CustomerHandlers
	{
		public static void Register(Dictionary<string, Handler> h)
		{
			h["/customer/getachieve"] = GetAchieve;
		}

		/// <summary>CustomerAchievementModel: how many of the rank's rewards were accepted now (0: accepted before).</summary>
		static JsonNode GetAchieve(Request req)
		{
			UserState u = req.RequireUser();
			string key = req.GetInt("customerId") + "_" + req.GetInt("rank");
			JsonObject model = new JsonObject();
			model["acceptCount"] = u.customerRanks.Contains(key) ? 0 : 1;
			if (!u.customerRanks.Contains(key))
			{
				u.customerRanks.Add(key);
			}
			return model;
		}
	}
}
