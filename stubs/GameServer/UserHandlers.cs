// Part of the game-server stand-in (stubs/GameServer): the account, save, settings and premium-currency endpoints
// (/user/*, /advanced/*, /register/*, /save/*, /user-maintenance/*, /usersetting/*, /userage/*, /gold/*, the
// premium shop's /user-store-building-category-item/buy, and the action logs that report level and coins). The currency endpoints only check and spend a balance: no request adds
// premium currency (the store is a billing service that never pays here).
using System;
using System.Collections.Generic;
using System.Text.Json.Nodes;

namespace GameServer
{
	public static class UserHandlers
	{
		/// <summary>
		/// guestUser.userType of an account with a registered e-mail login (AdvancedDialog.SetAdvansdState).
		/// </summary>
		const int USER_TYPE_REGISTERED = 3;
		/// <summary>
		/// guestUser.userType of an account with a JalriZo login (user name and password).
		/// </summary>
		const int USER_TYPE_JALRIZO = 16;

		public static void Register(Dictionary<string, Handler> h)
		{
			h["/advanced/getservertime"] = GetServerTime;
			h["/advanced/checkstatus"] = CheckStatus;
			h["/user/create"] = Create;
			h["/user/my"] = My;
			h["/user/login"] = Login;
			h["/user/refresh"] = Refresh;
			h["/register/createnyankoaccount"] = CreateAccount;
			h["/register/authnyanko"] = AuthAccount;
			h["/register/createjalrizoaccount"] = CreateJalriZoAccount;
			h["/register/bindjalrizoaccount"] = BindJalriZoAccount;
			h["/register/authjalrizo"] = AuthJalriZoAccount;
			h["/advanced/changejalrizopassword"] = ChangeJalriZoPassword;
			h["/user-maintenance/execute"] = MaintenanceExecute;
			h["/user-maintenance/complete"] = MaintenanceComplete;
			h["/actionlog/userlevelup"] = LevelUpLog;
			h["/actionlog/getmoney"] = GetMoneyLog;
			h["/actionlog/usemoney"] = UseMoneyLog;
			h["/save/param"] = SaveParam;
			h["/save/backup"] = SaveBackup;
			h["/save/backupdivided"] = SaveBackupDivided;
			h["/save/errorbackuplog"] = ErrorBackupLog;
			h["/usersetting/my"] = SettingMy;
			h["/usersetting/setstopper"] = SetStopper;
			h["/usersetting/resetstopper"] = ResetStopper;
			h["/usersetting/setpassword"] = SetPassword;
			h["/usersetting/resetpassword"] = ResetPassword;
			h["/usersetting/checkpassword"] = CheckPassword;
			h["/userage/my"] = AgeMy;
			h["/userage/updatebirthday"] = UpdateBirthday;
			h["/userage/unlocklimit"] = UnlockLimit;
			h["/gold/check"] = GoldCheck;
			h["/gold/use"] = GoldUse;
			h["/gold/add"] = GoldAdd;
			h["/user-store-building-category-item/buy"] = BuyBuilding;
		}

		/// <summary>
		/// The "my" object of UserMyModel.
		/// </summary>
		public static JsonObject MyObject(UserState u)
		{
			JsonObject my = new JsonObject();
			my["id"] = u.id;
			my["level"] = u.level;
			my["exp"] = u.exp;
			my["money"] = u.money;
			my["gold"] = u.gold;
			return my;
		}

		public static JsonObject WithMy(UserState u)
		{
			JsonObject model = new JsonObject();
			model["my"] = MyObject(u);
			return model;
		}

		static JsonNode GetServerTime(Request req)
		{
			JsonObject model = new JsonObject();
			model["serverTime"] = Clock.Now();
			model["userId"] = req.user != null ? req.user.id : 0;
			model["userState"] = 0;
			return model;
		}

		static JsonNode CheckStatus(Request req)
		{
			JsonObject model = new JsonObject();
			model["isNotOpen"] = false;
			model["result"] = "OK";
			UserState u = req.user;
			if (u != null && u.jalrizo != null)
			{
				JsonObject guest = new JsonObject();
				guest["id"] = u.id;
				guest["userId"] = u.id;
				guest["userType"] = USER_TYPE_JALRIZO;
				model["guestUser"] = guest;
				JsonObject account = new JsonObject();
				account["id"] = u.id;
				account["userId"] = u.id;
				account["userName"] = u.jalrizo.userName;
				account["email"] = u.jalrizo.email;
				model["account"] = account;
			}
			else if (u != null && u.account != null)
			{
				JsonObject guest = new JsonObject();
				guest["id"] = u.id;
				guest["userId"] = u.id;
				guest["userType"] = USER_TYPE_REGISTERED;
				model["guestUser"] = guest;
				JsonObject account = new JsonObject();
				account["id"] = u.id;
				account["userId"] = u.id;
				account["email"] = u.account.email;
				account["password"] = u.account.password;
				account["secretQuestionType"] = u.account.secretQuestionType;
				account["secretQuestionAnswer"] = u.account.secretQuestionAnswer;
				model["account"] = account;
			}
			return model;
		}

		/// <summary>
		/// A new user and its session. A request that already carries a user's session is told that user exists.
		/// </summary>
		static JsonNode Create(Request req)
		{
			if (req.user != null)
			{
				throw new ApiError(ApiError.USER_ALREADY_REGISTRY, "already registered");
			}
			req.OpenSession(req.server.store.Create(req.Get("d")));
			return WithMy(req.user);
		}

		static JsonNode My(Request req)
		{
			return WithMy(req.RequireUser());
		}

		/// <summary>
		/// Stack B: the session's user (its cookie set again), with its save, settings, traveler and hide-and-seek
		/// events (Drarivan.Models.Login).
		/// </summary>
		static JsonNode Login(Request req)
		{
			UserState u = req.RequireUser();
			req.newSession = req.session;

			JsonObject user = MyObject(u);
			user["traveNya"] = TravelerHandlers.Traveler(req);
			user["hideSeeks"] = TravelerHandlers.HideSeeks(req);
			if (u.backup != null)
			{
				JsonObject backup = new JsonObject();
				backup["version"] = u.backup.version;
				backup["common"] = u.backup.common;
				JsonArray islands = new JsonArray();
				foreach (UserState.BackupIsland island in u.backup.islands)
				{
					JsonObject i = new JsonObject();
					i["islandId"] = island.islandId;
					i["data"] = island.data;
					islands.Add(i);
				}
				backup["islands"] = islands;
				user["data"] = backup;
			}
			user["setting"] = SettingObject(u);

			JsonObject model = new JsonObject();
			model["logger"] = true;
			model["user"] = user;
			return model;
		}

		/// <summary>
		/// Stack B: the state that changes while the game runs (Drarivan.Models.Apis.Responses.Refresh).
		/// </summary>
		static JsonNode Refresh(Request req)
		{
			UserState u = req.RequireUser();
			JsonObject model = new JsonObject();
			model["traveler"] = TravelerHandlers.Traveler(req);
			model["hideSeeks"] = TravelerHandlers.HideSeeks(req);
			return model;
		}

		/// <summary>
		/// Registers an e-mail login for the session's user, so the account can be taken to another device.
		/// </summary>
		static JsonNode CreateAccount(Request req)
		{
			UserState u = req.RequireUser();
			string email = req.Get("email");
			string password = req.Get("password");
			if (string.IsNullOrEmpty(email) || string.IsNullOrEmpty(password) || password != req.Get("confirmPassword"))
			{
				throw new ApiError(ApiError.UNKNOWN, "invalid e-mail or password");
			}
			foreach (UserState other in req.server.store.all)
			{
				if (other.account != null && other.account.email == email && other.id != u.id)
				{
					throw new ApiError(ApiError.USER_ALREADY_REGISTRY, "e-mail already registered");
				}
			}
			u.account = new UserState.Account();
			u.account.email = email;
			u.account.password = password;
			u.account.secretQuestionType = req.GetInt("secretQuestionType");
			u.account.secretQuestionAnswer = req.Get("secretQuestionAnswer");
			JsonObject model = new JsonObject();
			model["userId"] = u.id;
			return model;
		}

		/// <summary>
		/// Logs this device in as the account with that e-mail and password: the session now names that user.
		/// </summary>
		static JsonNode AuthAccount(Request req)
		{
			string email = req.Get("email");
			string password = req.Get("password");
			foreach (UserState u in req.server.store.all)
			{
				if (u.account != null && u.account.email == email && u.account.password == password)
				{
					req.OpenSession(u);
					JsonObject model = new JsonObject();
					model["userId"] = u.id;
					return model;
				}
			}
			throw new ApiError(ApiError.UNKNOWN, "wrong e-mail or password");
		}

		/// <summary>
		/// The user holding the JalriZo login with that user name, or null.
		/// </summary>
		static UserState JalriZoHolder(Request req, string userName)
		{
			foreach (UserState other in req.server.store.all)
			{
				if (other.jalrizo != null && other.jalrizo.userName == userName)
				{
					return other;
				}
			}
			return null;
		}

		/// <summary>
		/// Gives the session's user a JalriZo login (user name, password) unless another user holds that name.
		/// </summary>
		static JsonNode SetJalriZo(Request req, string email, string telephone)
		{
			UserState u = req.RequireUser();
			string userName = req.Get("username");
			string password = req.Get("password");
			if (string.IsNullOrEmpty(userName) || string.IsNullOrEmpty(password))
			{
				throw new ApiError(ApiError.UNKNOWN, "invalid user name or password");
			}
			UserState holder = JalriZoHolder(req, userName);
			if (holder != null && holder.id != u.id)
			{
				throw new ApiError(ApiError.USER_ALREADY_REGISTRY, "user name already registered");
			}
			u.jalrizo = new UserState.Account();
			u.jalrizo.userName = userName;
			u.jalrizo.password = password;
			u.jalrizo.email = email;
			u.jalrizo.telephone = telephone;
			JsonObject model = new JsonObject();
			model["userId"] = u.id;
			return model;
		}

		static JsonNode CreateJalriZoAccount(Request req)
		{
			if (req.Get("password") != req.Get("confirmPassword"))
			{
				throw new ApiError(ApiError.UNKNOWN, "passwords differ");
			}
			return SetJalriZo(req, req.Get("email"), req.Get("telephone"));
		}

		static JsonNode BindJalriZoAccount(Request req)
		{
			return SetJalriZo(req, null, null);
		}

		/// <summary>
		/// Logs this device in as the user holding the JalriZo login with that user name and password: the session
		/// now names that user, whose id the answer carries.
		/// </summary>
		static JsonNode AuthJalriZoAccount(Request req)
		{
			UserState u = JalriZoHolder(req, req.Get("username"));
			if (u == null || u.jalrizo.password != req.Get("password"))
			{
				throw new ApiError(ApiError.UNKNOWN, "wrong user name or password");
			}
			req.OpenSession(u);
			JsonObject model = new JsonObject();
			model["userId"] = u.id;
			return model;
		}

		static JsonNode ChangeJalriZoPassword(Request req)
		{
			UserState u = req.RequireUser();
			if (u.jalrizo == null || u.jalrizo.userName != req.Get("username") || u.jalrizo.password != req.Get("currentPassword"))
			{
				throw new ApiError(ApiError.UNKNOWN, "wrong user name or password");
			}
			string password = req.Get("newPassword");
			if (string.IsNullOrEmpty(password) || password != req.Get("newPasswordConfirm"))
			{
				throw new ApiError(ApiError.UNKNOWN, "passwords differ");
			}
			u.jalrizo.password = password;
			return new JsonObject();
		}

		static JsonNode SaveParam(Request req)
		{
			UserState u = req.RequireUser();
			u.level = req.GetInt("lv", u.level);
			u.exp = req.GetLong("exp", u.exp);
			u.money = req.GetLong("money", u.money);
			return WithMy(u);
		}

		static JsonNode SaveBackup(Request req)
		{
			UserState u = req.RequireUser();
			UserState.Backup backup = new UserState.Backup();
			backup.version = 1;
			backup.common = req.Get("data");
			backup.savedAt = Clock.Now();
			u.backup = backup;
			return new JsonObject();
		}

		static JsonNode SaveBackupDivided(Request req)
		{
			UserState u = req.RequireUser();
			UserState.Backup backup = new UserState.Backup();
			backup.version = 2;
			backup.common = req.Get("common");
			backup.savedAt = Clock.Now();
			for (int id = 1; id <= 2; id++)
			{
				string data = req.Get("island" + id);
				if (!string.IsNullOrEmpty(data))
				{
					UserState.BackupIsland island = new UserState.BackupIsland();
					island.islandId = id;
					island.data = data;
					backup.islands.Add(island);
				}
			}
			u.backup = backup;
			KeepParams(u, backup.common);
			return new JsonObject();
		}

		/// <summary>
		/// The player's level, experience and coins as the save's common part holds them (user.level, .exp, .money).
		/// </summary>
		static void KeepParams(UserState u, string common)
		{
			JsonNode player = null;
			try
			{
				player = JsonNode.Parse(common ?? "null")?["user"];
			}
			catch (System.Text.Json.JsonException)
			{
			}
			if (player == null)
			{
				return;
			}
			u.level = player["level"] != null ? Math.Max(1, (int)player["level"]) : u.level;
			u.exp = player["exp"] != null ? (long)player["exp"] : u.exp;
			u.money = player["money"] != null ? (long)player["money"] : u.money;
		}

		/// <summary>
		/// /actionlog/userlevelup: the level the player has reached (a log without a session changes nothing).
		/// </summary>
		static JsonNode LevelUpLog(Request req)
		{
			UserState u = req.user;
			if (u == null)
			{
				return new JsonObject();
			}
			u.level = Math.Max(u.level, req.GetInt("level", u.level));
			return new JsonObject();
		}

		/// <summary>
		/// /actionlog/getmoney and /actionlog/usemoney: coins earned or spent (the next backup sends the total).
		/// </summary>
		static JsonNode GetMoneyLog(Request req)
		{
			UserState u = req.user;
			if (u == null)
			{
				return new JsonObject();
			}
			u.money += Math.Max(0, req.GetLong("money"));
			return new JsonObject();
		}

		static JsonNode UseMoneyLog(Request req)
		{
			UserState u = req.user;
			if (u == null)
			{
				return new JsonObject();
			}
			u.money = Math.Max(0, u.money - Math.Max(0, req.GetLong("money")));
			return new JsonObject();
		}

		/// <summary>
		/// The save sent while the server asks for maintenance (common, islands: [{islandId, data}]) is kept as the
		/// backup; nothing needs repair here, so the answer's common is empty (the client keeps its own save).
		/// </summary>
		static JsonNode MaintenanceExecute(Request req)
		{
			UserState u = req.RequireUser();
			UserState.Backup backup = new UserState.Backup();
			backup.version = 2;
			backup.common = req.Get("common");
			backup.savedAt = Clock.Now();
			JsonArray islands = JsonNode.Parse(req.Get("islands") ?? "[]") as JsonArray;
			foreach (JsonNode i in islands != null ? islands : new JsonArray())
			{
				UserState.BackupIsland island = new UserState.BackupIsland();
				island.islandId = (int)i["islandId"];
				island.data = (string)i["data"];
				backup.islands.Add(island);
			}
			u.backup = backup;
			KeepParams(u, backup.common);
			JsonObject model = new JsonObject();
			model["common"] = string.Empty;
			model["islands"] = new JsonArray();
			return model;
		}

		static JsonNode MaintenanceComplete(Request req)
		{
			UserState u = req.RequireUser();
			if (u.backup == null)
			{
				throw new ApiError(ApiError.UNKNOWN, "no save received");
			}
			return new JsonObject();
		}

		static JsonNode ErrorBackupLog(Request req)
		{
			req.server.Log("client save error (user " + (req.user != null ? req.user.id : 0) + "): " + req.Get("msg") + "\n" + req.Get("data"));
			return new JsonObject();
		}

		static JsonObject SettingObject(UserState u)
		{
			JsonObject setting = new JsonObject();
			setting["useNotify"] = u.setting.useNotify;
			setting["useStopper"] = u.setting.useStopper;
			setting["useFamilySafety"] = u.setting.useFamilySafety;
			setting["hasPassword"] = !string.IsNullOrEmpty(u.setting.password);
			return setting;
		}

		static JsonNode SettingMy(Request req)
		{
			JsonObject model = new JsonObject();
			model["setting"] = SettingObject(req.RequireUser());
			return model;
		}

		static JsonNode SettingResult(UserState u)
		{
			JsonObject model = new JsonObject();
			model["status"] = "OK";
			model["setting"] = SettingObject(u);
			return model;
		}

		static JsonNode SetStopper(Request req)
		{
			UserState u = req.RequireUser();
			u.setting.useStopper = true;
			return SettingResult(u);
		}

		static JsonNode ResetStopper(Request req)
		{
			UserState u = req.RequireUser();
			u.setting.useStopper = false;
			return SettingResult(u);
		}

		static JsonNode SetPassword(Request req)
		{
			UserState u = req.RequireUser();
			string password = req.Get("newpassword");
			if (string.IsNullOrEmpty(password) || password != req.Get("confirmpassword"))
			{
				throw new ApiError(ApiError.UNKNOWN, "passwords differ");
			}
			u.setting.password = password;
			u.setting.useFamilySafety = true;
			return SettingResult(u);
		}

		static JsonNode ResetPassword(Request req)
		{
			UserState u = req.RequireUser();
			if (req.Get("nowpassword") != u.setting.password)
			{
				throw new ApiError(ApiError.UNKNOWN, "wrong password");
			}
			u.setting.password = null;
			u.setting.useFamilySafety = false;
			return SettingResult(u);
		}

		static JsonNode CheckPassword(Request req)
		{
			UserState u = req.RequireUser();
			JsonObject model = new JsonObject();
			model["status"] = !string.IsNullOrEmpty(u.setting.password) && req.Get("nowpassword") == u.setting.password ? "OK" : "NG";
			return model;
		}

		/// <summary>
		/// Age from the stored birthday (year-month-01) in whole years; -1 when none is stored.
		/// </summary>
		static int Age(UserState u)
		{
			if (u.birthday == null)
			{
				return -1;
			}
			string[] parts = u.birthday.Split('-');
			DateTime now = DateTime.UtcNow;
			int age = now.Year - int.Parse(parts[0]);
			if (now.Month < int.Parse(parts[1]))
			{
				age--;
			}
			return age;
		}

		static JsonObject AgeObject(UserState u)
		{
			JsonObject model = new JsonObject();
			model["birthday"] = u.birthday;
			model["age"] = Age(u);
			model["isUnlocked"] = u.chargeLimitUnlocked;
			// The monthly purchase limit of a minor's age (UserAgeMyModel.chargeLimit), none for a grown-up.
			int age = Age(u);
			model["chargeLimit"] = age < 0 || age >= 20 ? 0 : (age < 16 ? 5000 : 10000);
			return model;
		}

		static JsonNode AgeMy(Request req)
		{
			return AgeObject(req.RequireUser());
		}

		static JsonNode UpdateBirthday(Request req)
		{
			UserState u = req.RequireUser();
			string[] parts = (req.Get("birthday") ?? string.Empty).Split('-');
			int year;
			int month;
			if (parts.Length != 3 || !int.TryParse(parts[0], out year) || !int.TryParse(parts[1], out month)
				|| month < 1 || month > 12 || year < 1900 || new DateTime(year, month, 1) > DateTime.UtcNow)
			{
				throw new ApiError(ApiError.USERAGE_INVALID_BIRTH, "invalid birthday");
			}
			u.birthday = year + "-" + month + "-01";
			return AgeObject(u);
		}

		static JsonNode UnlockLimit(Request req)
		{
			req.RequireUser().chargeLimitUnlocked = true;
			return new JsonObject();
		}

		/// <summary>
		/// The amount to check or spend: a whole number, not below zero (a negative spend would add currency).
		/// </summary>
		static int Amount(Request req)
		{
			int amount;
			if (!int.TryParse(req.Get("amount"), out amount) || amount < 0)
			{
				throw new ApiError(ApiError.UNKNOWN, "invalid amount");
			}
			return amount;
		}

		static JsonNode GoldCheck(Request req)
		{
			UserState u = req.RequireUser();
			int amount = Amount(req);
			JsonObject model = WithMy(u);
			model["useRubyCount"] = amount;
			if (u.gold < amount)
			{
				throw new ApiError(ApiError.GOLD_LACK_GOLD, "not enough gold", model);
			}
			return model;
		}

		static JsonNode GoldUse(Request req)
		{
			UserState u = req.RequireUser();
			int amount = Amount(req);
			JsonObject useRuby = new JsonObject();
			useRuby["useRubyCount"] = amount;
			if (u.gold < amount)
			{
				useRuby["my"] = MyObject(u);
				JsonObject lack = new JsonObject();
				lack["useRuby"] = useRuby;
				throw new ApiError(ApiError.GOLD_LACK_GOLD, "not enough gold", lack);
			}
			u.gold -= amount;
			req.server.Log("user " + u.id + " spent " + amount + " gold on " + req.Get("type") + " " + req.Get("itemname"));
			useRuby["my"] = MyObject(u);
			JsonObject model = new JsonObject();
			model["useRuby"] = useRuby;
			return model;
		}

		/// <summary>
		/// Stack B: the parts a custom decoration lacks, bought for premium currency at the server's own prices
		/// (data/itemprices.json, by item; a part without a price is not sold). execute=false only checks; true
		/// also spends.
		/// </summary>
		static JsonNode BuyBuilding(Request req)
		{
			UserState u = req.RequireUser();
			JsonObject prices = req.server.Master("itemprices")["ruby"].AsObject();
			int total = 0;
			JsonArray parts = req.data["parts"] as JsonArray;
			foreach (JsonNode part in parts != null ? parts : new JsonArray())
			{
				string item = part["item"].ToString();
				JsonNode price = prices[item];
				if (price == null)
				{
					throw new ApiError(ApiError.UNKNOWN, "item " + item + " is not sold");
				}
				total += (int)price * (part["itemCount"] != null ? Math.Max(1, (int)part["itemCount"]) : 1);
			}
			if (u.gold < total)
			{
				throw new ApiError(ApiError.GOLD_LACK_GOLD, "not enough gold");
			}
			if (req.Get("execute") == "true")
			{
				u.gold -= total;
				req.server.Log("user " + u.id + " spent " + total + " gold on the parts of item " + req.Get("itemId"));
			}
			return new JsonObject();
		}

		/// <summary>
		/// A client asking for premium currency. A server only grants what it has recorded as owed (a paid and
		/// verified purchase, a reward it gave itself); nothing is owed here, so the balance stays as it is and
		/// the answer carries it.
		/// </summary>
		static JsonNode GoldAdd(Request req)
		{
			UserState u = req.RequireUser();
			req.server.Log("user " + u.id + " asked to add " + req.Get("amount") + " gold (oneTimeLimit=" + req.Get("oneTimeLimit") + "): nothing owed, balance unchanged");
			return WithMy(u);
		}
	}
}
