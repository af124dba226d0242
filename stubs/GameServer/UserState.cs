// Part of the game-server stand-in (stubs/GameServer): what the server keeps for each user, one JSON file a user
// (user-<id>.json) in the state folder, and the sessions (sessions.json: cookie value -> user id).
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;
using System.Text.Json.Nodes;

namespace GameServer
{
	public class UserState
	{
		public int id;
		public string deviceId;
		public long createdAt;
		public int level = 1;
		public long exp;
		public long money;
		/// <summary>
		/// Premium currency. Only the server's own grants and a test's Server.SetGold change it upward.
		/// </summary>
		public int gold;
		public Setting setting = new Setting();
		/// <summary>
		/// "year-month-01" as /userage/updatebirthday sent it; null until then.
		/// </summary>
		public string birthday;
		public bool chargeLimitUnlocked;
		/// <summary>
		/// The last save backup, as /user/login hands it back; null before the first one.
		/// </summary>
		public Backup backup;
		public List<Present> presents = new List<Present>();
		public long nextPresentId = 1;
		/// <summary>
		/// The day (yyyy-MM-dd, UTC) of the last login bonus and how many were given.
		/// </summary>
		public string loginBonusDay;
		public int loginBonusCount;
		/// <summary>
		/// Mission progress by key "<category>_<id>", and the keys whose reward was taken.
		/// </summary>
		public Dictionary<string, int> missionCounts = new Dictionary<string, int>();
		public List<string> completedMissions = new List<string>();
		public int missionPoint;
		/// <summary>
		/// The day (yyyy-MM-dd, UTC) the daily missions' counts belong to.
		/// </summary>
		public string missionDay;
		/// <summary>
		/// The player's traveler cat while it is away (set by /user-travel-nya/go), else null.
		/// </summary>
		public JsonObject traveler;
		public int travelCount;
		/// <summary>
		/// The letters the traveler brought home (TravelerMailModel: id, title, body, type, isFavorite), newest first.
		/// </summary>
		public JsonArray travelMails = new JsonArray();
		/// <summary>
		/// Hide-and-seek objects found, by "<event id>_<island id>".
		/// </summary>
		public Dictionary<string, int> hideSeekFound = new Dictionary<string, int>();
		/// <summary>
		/// Score event points by score event id, the items counted in the count events (by "item_<event id>" and
		/// "order_<event id>"), the campaign coins by campaign id, and the running building upgrades of the upgrade
		/// events (by eventUpgradeItemId: when they started).
		/// </summary>
		public Dictionary<string, int> scorePoints = new Dictionary<string, int>();
		public Dictionary<string, int> eventCounts = new Dictionary<string, int>();
		public Dictionary<string, int> campaignCoins = new Dictionary<string, int>();
		public Dictionary<string, long> eventUpgrades = new Dictionary<string, long>();
		/// <summary>
		/// How many times the player has made each trade, by trade id (data/trade.json).
		/// </summary>
		public Dictionary<string, int> tradeCounts = new Dictionary<string, int>();
		/// <summary>
		/// The event fish books by event name (the fishes' records as JSON text), and the goals of each fish the
		/// server has stamped, by "<event name>_<fish id>".
		/// </summary>
		public Dictionary<string, string> eventFishBooks = new Dictionary<string, string>();
		public Dictionary<string, int[]> eventFishGoals = new Dictionary<string, int[]>();
		/// <summary>
		/// The flower book's goals the server has stamped, by flower id (its two goals' states).
		/// </summary>
		public Dictionary<string, int[]> flowerGoals = new Dictionary<string, int[]>();
		/// <summary>
		/// The customer book's ranks accepted for this user, by "<customer id>_<rank>" (the rank as the client sends it).
		/// </summary>
		public List<string> customerRanks = new List<string>();
		/// <summary>
		/// The serial codes this user redeemed ("<campaign id>:<code>"), the achievements whose reward it claimed,
		/// and the event goals whose presents it got (how many, by "<kind>_<event id>").
		/// </summary>
		public List<string> usedSerials = new List<string>();
		public List<int> depositedAchievements = new List<int>();
		public Dictionary<string, int> eventGoalsGot = new Dictionary<string, int>();
		/// <summary>
		/// Where and when the player last shook to meet nearby players (/geo/createfriend), or null.
		/// </summary>
		public Geo geo;
		/// <summary>
		/// The visiting travelers this user has liked (by traveler id) and the sign put up at its port.
		/// </summary>
		public List<int> likedTravelers = new List<int>();
		public string portSign;
		public Island island;
		public List<int> follows = new List<int>();
		public Account account;
		/// <summary>
		/// The JalriZo login (userName, password, email, telephone), or null.
		/// </summary>
		public Account jalrizo;

		public class Setting
		{
			public bool useNotify = true;
			public bool useStopper;
			public bool useFamilySafety;
			public string password;
		}

		public class Backup
		{
			public int version;
			public string common;
			public List<BackupIsland> islands = new List<BackupIsland>();
			public long savedAt;
		}

		public class BackupIsland
		{
			public int islandId;
			public string data;
		}

		public class Present
		{
			public long id;
			public int itemId;
			public int count;
			public string message;
			public long createdAt;
		}

		public class Island
		{
			public string name;
			/// <summary>
			/// The decoration put up (an index of data/islanddeco.json) and when it comes down.
			/// </summary>
			public int decoType;
			public long decoEndAt;
			public int likeCount;
			public int shopLevel;
			public int extendFieldLevel;
			/// <summary>
			/// Who liked the island today, and on which day (yyyy-MM-dd) that list was started.
			/// </summary>
			public List<int> likedBy = new List<int>();
			public string likeDay;
		}

		public class Geo
		{
			public double lat;
			public double lon;
			public long at;
		}

		public class Account
		{
			public string email;
			public string password;
			public int secretQuestionType;
			public string secretQuestionAnswer;
			public string userName;
			public string telephone;
		}

		public Present AddPresent(int itemId, int count, string message)
		{
			Present p = new Present();
			p.id = nextPresentId++;
			p.itemId = itemId;
			p.count = count;
			p.message = message;
			p.createdAt = Clock.Now();
			presents.Add(p);
			return p;
		}
	}

	public static class Clock
	{
		public static long Now()
		{
			return DateTimeOffset.UtcNow.ToUnixTimeSeconds();
		}

		public static string Today()
		{
			return DateTime.UtcNow.ToString("yyyy-MM-dd");
		}
	}

	/// <summary>
	/// Every user's state, kept in memory and written to the state folder on each change.
	/// </summary>
	public class UserStore
	{
		static readonly JsonSerializerOptions FILE_OPTIONS = new JsonSerializerOptions { IncludeFields = true, WriteIndented = true };

		string m_folder;
		Dictionary<int, UserState> m_users = new Dictionary<int, UserState>();
		Dictionary<string, int> m_sessions = new Dictionary<string, int>();

		public UserStore(string folder)
		{
			m_folder = folder;
			Directory.CreateDirectory(folder);
			foreach (string file in Directory.GetFiles(folder, "user-*.json"))
			{
				UserState user = JsonSerializer.Deserialize<UserState>(File.ReadAllText(file), FILE_OPTIONS);
				m_users[user.id] = user;
			}
			string sessions = Path.Combine(folder, "sessions.json");
			if (File.Exists(sessions))
			{
				m_sessions = JsonSerializer.Deserialize<Dictionary<string, int>>(File.ReadAllText(sessions), FILE_OPTIONS);
			}
		}

		public IEnumerable<UserState> all { get { return m_users.Values; } }

		/// <summary>
		/// The user with this id, or null.
		/// </summary>
		public UserState Find(int id)
		{
			UserState user;
			return m_users.TryGetValue(id, out user) ? user : null;
		}

		public UserState Get(int id)
		{
			UserState user = Find(id);
			if (user == null)
			{
				throw new ArgumentException("no user " + id);
			}
			return user;
		}

		public UserState GetBySession(string session)
		{
			int id;
			return session != null && m_sessions.TryGetValue(session, out id) ? Find(id) : null;
		}

		public UserState Create(string deviceId)
		{
			UserState user = new UserState();
			foreach (int id in m_users.Keys)
			{
				user.id = Math.Max(user.id, id);
			}
			user.id++;
			user.deviceId = deviceId;
			user.createdAt = Clock.Now();
			m_users[user.id] = user;
			Save(user);
			return user;
		}

		public string NewSession(int userId)
		{
			string session = Guid.NewGuid().ToString("N");
			m_sessions[session] = userId;
			File.WriteAllText(Path.Combine(m_folder, "sessions.json"), JsonSerializer.Serialize(m_sessions, FILE_OPTIONS));
			return session;
		}

		public void Save(UserState user)
		{
			File.WriteAllText(Path.Combine(m_folder, "user-" + user.id + ".json"), JsonSerializer.Serialize(user, FILE_OPTIONS));
		}
	}
}
