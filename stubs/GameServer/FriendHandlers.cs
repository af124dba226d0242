// Part of the game-server stand-in (stubs/GameServer): friend islands (/friendisland/*, /friend/*,
// /recommenduser/list, and /geo/*: players who shook their devices near each other within a few minutes meet). Each user's island (name, likes, decoration) and favourites are kept in its state; a
// friend's island is shown from that user's last save backup. Decoration prices are in data/islanddeco.json.
using System;
using System.Collections.Generic;
using System.Text.Json.Nodes;

namespace GameServer
{
	public static class FriendHandlers
	{
		public static void Register(Dictionary<string, Handler> h)
		{
			h["/friendisland/myisland"] = MyIsland;
			h["/friendisland/create"] = Create;
			h["/friendisland/changename"] = ChangeName;
			h["/friendisland/setislanddeco"] = SetIslandDeco;
			h["/friendisland/addlike"] = AddLike;
			h["/friendisland/getfriendislandinformation"] = Information;
			h["/friendisland/getfriendislanddivided"] = GetIslandDivided;
			h["/friendisland/getfriendisland"] = GetIsland;
			h["/friendisland/invitedata"] = InviteData;
			h["/geo/createfriend"] = GeoCreate;
			h["/geo/searchfriend"] = GeoSearch;
			h["/friend/follow"] = Follow;
			h["/friend/unfollow"] = Unfollow;
			h["/friend/followlist"] = FollowList;
			h["/friend/followerlist"] = FollowerList;
			h["/recommenduser/list"] = RecommendList;
		}

		/// <summary>
		/// A user's island as FriendListInfoModel: friendDetail, and the decoration (fireworks) with its
		/// remaining seconds.
		/// </summary>
		static JsonObject Info(Request req, UserState u)
		{
			UserState.Island island = u.island != null ? u.island : new UserState.Island();
			long remaining = Math.Max(0, island.decoEndAt - Clock.Now());
			JsonObject fireworks = new JsonObject();
			fireworks["on"] = remaining > 0;
			fireworks["typeId"] = remaining > 0 ? island.decoType : -1;
			fireworks["limit"] = remaining;

			JsonObject info = new JsonObject();
			info["friendDetail"] = Detail(req, u);
			info["fireworks"] = fireworks;
			return info;
		}

		/// <summary>
		/// A user's island as FriendListDetailModel.
		/// </summary>
		public static JsonObject Detail(Request req, UserState u)
		{
			UserState.Island island = u.island != null ? u.island : new UserState.Island();
			JsonObject detail = new JsonObject();
			detail["userId"] = u.id;
			detail["name"] = island.name != null ? island.name : string.Empty;
			detail["lv"] = u.level;
			detail["shopLv"] = island.shopLevel;
			detail["extendFieldLv"] = island.extendFieldLevel;
			detail["likeCount"] = island.likeCount;
			detail["titleLevel"] = MissionHandlers.TitleId(req, u);
			detail["address"] = string.Empty;
			return detail;
		}

		static UserState Target(Request req, string key)
		{
			UserState target = req.server.store.Find(req.GetInt(key, -1));
			if (target == null)
			{
				throw new ApiError(ApiError.UNKNOWN, "no user " + req.Get(key));
			}
			return target;
		}

		static JsonNode MyIsland(Request req)
		{
			JsonObject model = new JsonObject();
			model["myIsland"] = Info(req, req.RequireUser());
			return model;
		}

		static JsonNode Create(Request req)
		{
			UserState u = req.RequireUser();
			if (u.island != null)
			{
				JsonObject registered = new JsonObject();
				registered["myIsland"] = Info(req, u);
				throw new ApiError(ApiError.FRIENDISLAND_ALREADY_REGISTERED, "island already registered", registered);
			}
			u.island = new UserState.Island();
			u.island.name = req.Get("name");
			u.island.shopLevel = req.GetInt("shopLevel");
			u.island.extendFieldLevel = req.GetInt("extendFieldLevel");
			JsonObject model = new JsonObject();
			model["success"] = true;
			model["myIsland"] = Info(req, u);
			return model;
		}

		static JsonNode ChangeName(Request req)
		{
			UserState u = req.RequireUser();
			if (u.island == null)
			{
				throw new ApiError(ApiError.UNKNOWN, "no island");
			}
			u.island.name = req.Get("name");
			JsonObject model = new JsonObject();
			model["success"] = true;
			return model;
		}

		/// <summary>
		/// Puts up a decoration for premium currency (price and seconds from data/islanddeco.json).
		/// </summary>
		static JsonNode SetIslandDeco(Request req)
		{
			UserState u = req.RequireUser();
			if (u.island == null)
			{
				throw new ApiError(ApiError.UNKNOWN, "no island");
			}
			int type = req.GetInt("islandDecoType", -1);
			JsonArray decos = req.server.Master("islanddeco")["decos"].AsArray();
			if (type < 0 || type >= decos.Count)
			{
				throw new ApiError(ApiError.UNKNOWN, "no decoration " + type);
			}
			int price = (int)decos[type]["price"];
			if (u.gold < price)
			{
				throw new ApiError(ApiError.FRIENDISLAND_LACK_GOLD, "not enough gold", UserHandlers.WithMy(u));
			}
			u.gold -= price;
			u.island.decoType = type;
			u.island.decoEndAt = Clock.Now() + (int)decos[type]["seconds"];
			JsonObject model = UserHandlers.WithMy(u);
			model["myIsland"] = Info(req, u);
			return model;
		}

		/// <summary>
		/// One like a day for each island (FriendAddLikeCountModel: the island with its new count).
		/// </summary>
		static JsonNode AddLike(Request req)
		{
			UserState u = req.RequireUser();
			UserState target = Target(req, "friendUserId");
			if (target.island == null)
			{
				target.island = new UserState.Island();
			}
			if (target.island.likeDay != Clock.Today())
			{
				target.island.likeDay = Clock.Today();
				target.island.likedBy.Clear();
			}
			if (target.island.likedBy.Contains(u.id))
			{
				throw new ApiError(ApiError.FRIENDISLAND_ALREADY_LIKE, "already liked today");
			}
			target.island.likedBy.Add(u.id);
			target.island.likeCount++;
			req.server.store.Save(target);
			JsonObject model = new JsonObject();
			model["friendIsland"] = Info(req, target);
			return model;
		}

		static JsonNode Information(Request req)
		{
			JsonObject model = new JsonObject();
			model["friendIsland"] = Info(req, Target(req, "friendUserId"));
			return model;
		}

		/// <summary>
		/// A friend's island from its last backup (FriendIslandPartialModel). An empty common text tells the
		/// client there is no divided save.
		/// </summary>
		static JsonNode GetIslandDivided(Request req)
		{
			UserState u = req.RequireUser();
			UserState target = Target(req, "id");
			JsonObject model = new JsonObject();
			model["common"] = string.Empty;
			if (target.backup != null && target.backup.version == 2)
			{
				model["common"] = target.backup.common;
				foreach (UserState.BackupIsland island in target.backup.islands)
				{
					model["island_" + island.islandId] = island.data;
				}
			}
			model["alreadyLike"] = target.island != null && target.island.likeDay == Clock.Today() && target.island.likedBy.Contains(u.id);
			model["alreadyFriend"] = u.follows.Contains(target.id);
			return model;
		}

		/// <summary>
		/// A friend's island saved before the save was divided (FriendIslandGetIslandModel: saveData, the version-1
		/// backup's text, empty when the friend has none; whether the player liked it today and has it among its
		/// favourites).
		/// </summary>
		static JsonNode GetIsland(Request req)
		{
			UserState u = req.RequireUser();
			UserState target = Target(req, "id");
			JsonObject model = new JsonObject();
			model["saveData"] = target.backup != null && target.backup.version == 1 ? target.backup.common : string.Empty;
			model["alreadyLike"] = target.island != null && target.island.likeDay == Clock.Today() && target.island.likedBy.Contains(u.id);
			model["alreadyFriend"] = u.follows.Contains(target.id);
			return model;
		}

		/// <summary>
		/// An invitation taken up (friendId: the inviting user): the two players have each other's islands among
		/// their favourites.
		/// </summary>
		static JsonNode InviteData(Request req)
		{
			UserState u = req.RequireUser();
			UserState friend = Target(req, "friendId");
			if (friend.id == u.id)
			{
				throw new ApiError(ApiError.UNKNOWN, "an invitation of one's own");
			}
			if (!u.follows.Contains(friend.id))
			{
				u.follows.Add(friend.id);
			}
			if (!friend.follows.Contains(u.id))
			{
				friend.follows.Add(u.id);
				req.server.store.Save(friend);
			}
			return new JsonObject();
		}

		/// <summary>
		/// How near (km) and how recently (seconds) two players must have shaken to meet.
		/// </summary>
		const double GEO_DISTANCE_KM = 1.0;
		const long GEO_SECONDS = 600;

		/// <summary>
		/// Keeps where and when the player shook (lat, lon).
		/// </summary>
		static JsonNode GeoCreate(Request req)
		{
			UserState u = req.RequireUser();
			double lat;
			double lon;
			if (!double.TryParse(req.Get("lat"), System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out lat)
				|| !double.TryParse(req.Get("lon"), System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out lon))
			{
				throw new ApiError(ApiError.UNKNOWN, "invalid location");
			}
			u.geo = new UserState.Geo();
			u.geo.lat = lat;
			u.geo.lon = lon;
			u.geo.at = Clock.Now();
			JsonObject model = new JsonObject();
			model["success"] = true;
			return model;
		}

		/// <summary>
		/// The other players who shook near the player's last place within the last minutes (GeoSearchFriendModel).
		/// </summary>
		static JsonNode GeoSearch(Request req)
		{
			UserState u = req.RequireUser();
			JsonArray list = new JsonArray();
			foreach (UserState other in req.server.store.all)
			{
				if (u.geo != null && other.id != u.id && other.geo != null && Clock.Now() - other.geo.at <= GEO_SECONDS
					&& Distance(u.geo, other.geo) <= GEO_DISTANCE_KM)
				{
					list.Add(Info(req, other));
				}
			}
			JsonObject model = new JsonObject();
			model["userList"] = list;
			return model;
		}

		static double Distance(UserState.Geo a, UserState.Geo b)
		{
			double rad = Math.PI / 180;
			double dLat = (b.lat - a.lat) * rad;
			double dLon = (b.lon - a.lon) * rad;
			double h = Math.Sin(dLat / 2) * Math.Sin(dLat / 2) + Math.Cos(a.lat * rad) * Math.Cos(b.lat * rad) * Math.Sin(dLon / 2) * Math.Sin(dLon / 2);
			return 6371 * 2 * Math.Asin(Math.Min(1, Math.Sqrt(h)));
		}

		static JsonNode Follow(Request req)
		{
			UserState u = req.RequireUser();
			UserState target = Target(req, "targetUserId");
			if (target.id != u.id && !u.follows.Contains(target.id))
			{
				u.follows.Add(target.id);
			}
			return new JsonObject();
		}

		static JsonNode Unfollow(Request req)
		{
			UserState u = req.RequireUser();
			u.follows.Remove(req.GetInt("targetUserId", -1));
			return new JsonObject();
		}

		/// <summary>
		/// FriendFollowListModel: the player's island (levels updated from the request) and its favourites.
		/// </summary>
		static JsonNode FollowList(Request req)
		{
			UserState u = req.RequireUser();
			if (u.island != null && req.GetInt("shopLevel", -1) >= 0)
			{
				u.island.shopLevel = req.GetInt("shopLevel");
				u.island.extendFieldLevel = req.GetInt("extendFieldLevel");
			}
			JsonArray friends = new JsonArray();
			foreach (int id in u.follows)
			{
				UserState f = req.server.store.Find(id);
				if (f != null)
				{
					friends.Add(Info(req, f));
				}
			}
			JsonObject model = new JsonObject();
			model["myIsland"] = Info(req, u);
			model["friends"] = friends;
			return model;
		}

		/// <summary>
		/// FriendFollowerListModel: one page (offset, limit) of the users who have this island among their
		/// favourites, and how many they are.
		/// </summary>
		static JsonNode FollowerList(Request req)
		{
			UserState u = req.RequireUser();
			List<UserState> followers = new List<UserState>();
			foreach (UserState other in req.server.store.all)
			{
				if (other.follows.Contains(u.id))
				{
					followers.Add(other);
				}
			}
			followers.Sort(delegate (UserState a, UserState b) { return a.id.CompareTo(b.id); });
			int offset = Math.Max(0, req.GetInt("offset"));
			int limit = req.GetInt("limit", followers.Count);
			JsonArray friends = new JsonArray();
			for (int i = offset; i < followers.Count && i < offset + limit; i++)
			{
				friends.Add(Info(req, followers[i]));
			}
			JsonObject model = new JsonObject();
			model["friends"] = friends;
			model["followerCount"] = followers.Count;
			return model;
		}

		/// <summary>
		/// RecommendUserListModel: up to `limit` other users with an island, newest first.
		/// </summary>
		static JsonNode RecommendList(Request req)
		{
			UserState u = req.RequireUser();
			int limit = req.GetInt("limit", 10);
			List<UserState> others = new List<UserState>();
			foreach (UserState other in req.server.store.all)
			{
				if (other.id != u.id && other.island != null)
				{
					others.Add(other);
				}
			}
			others.Sort(delegate (UserState a, UserState b) { return b.id.CompareTo(a.id); });
			JsonArray list = new JsonArray();
			for (int i = 0; i < others.Count && i < limit; i++)
			{
				list.Add(Info(req, others[i]));
			}
			JsonObject model = new JsonObject();
			model["randomUsers"] = list;
			return model;
		}
	}
}
