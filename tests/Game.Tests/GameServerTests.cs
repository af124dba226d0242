using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Threading;
using Drarivan;
using Drarivan.Networking;
using GameServer;
using UnityEngine;
using Xunit;

/// <summary>
/// The game's two request stacks against the game-server stand-in, as the boot scene joins them: the client
/// reaches the server on this machine through Credentials' LOCAL entry (localhost:18080), stack A through
/// HTTPRequest2/WebRequest and stack B through an Api&lt;T&gt; and ApiRequester. A new engine reset stands for a new
/// device (no cookie, no saved prefs).
/// </summary>
public class GameServerTests : IDisposable
{
	private readonly string m_Folder;
	private readonly Server m_Server;

	public GameServerTests()
	{
		m_Folder = Path.Combine(Path.GetTempPath(), "GameServerTests-" + Guid.NewGuid().ToString("N"));
		// The server's state goes straight into the per-test folder, and Dispose deletes that
		// folder recursively.
		m_Server = new Server(Server.DEFAULT_PORT, m_Folder);
		m_Server.Start();
		StartDevice();
	}

	public void Dispose()
	{
		EngineHost.Reset();
		m_Server.Stop();
		Directory.Delete(m_Folder, true);
	}

	/// <summary>
	/// A fresh device: the boot scene's network objects, with the host set before Credentials wakes.
	/// </summary>
	private static void StartDevice()
	{
		EngineHost.Reset();
		// The user id is cleared by hand on top of the engine reset. The JalriZo test expects it
		// to read 0 until a login succeeds.
		PlayerController.m_UserId = 0;

		GameObject ui = new GameObject("UIRoot");
		ui.AddComponent<DialogManager>();
		ui.AddComponent<BackGroundAnimation>();
		ui.AddComponent<UIController>();
		new GameObject("YoumeIMController").AddComponent<YoumeIMController>();
		new GameObject("PlayerController").AddComponent<PlayerController>().m_AcceptedPresentIds = new List<long>();

		GameObject network = new GameObject("Network");
		// While the object is inactive, AddComponent does not run Awake. Credentials' m_hostType
		// is therefore already LOCAL when SetActive(true) wakes all five components.
		network.SetActive(false);
		network.AddComponent<Credentials>().m_hostType = Credentials.HostType.LOCAL;
		network.AddComponent<HTTPRequest2>();
		network.AddComponent<WebRequest>();
		network.AddComponent<ApiRequester>();
		network.AddComponent<Drarivan.Networking.HTTP>();
		network.SetActive(true);
		// One frame lets the new components run Start before a test sends anything.
		EngineHost.Step();
	}

	/// <summary>
	/// Runs frames, slowly enough for a request on this machine to come back within the client's timeouts.
	/// </summary>
	private static void StepUntil(Func<bool> done)
	{
		Stopwatch watch = Stopwatch.StartNew();
		// The loop gives up after 10000 ms. With a 15 ms sleep per frame that is at most about 666
		// frames, fewer when frames take time. The Assert that follows re-checks the condition, so
		// a timeout fails the test instead of passing silently.
		while (!done() && watch.ElapsedMilliseconds < 10000)
		{
			EngineHost.Step();
			Thread.Sleep(15);
		}
		Assert.True(done());
	}

	/// <summary>
	/// Runs frames for a fixed time without any condition, which gives a late callback the chance
	/// to fire before a test asserts that it did not.
	/// </summary>
	private static void StepFor(int milliseconds)
	{
		Stopwatch watch = Stopwatch.StartNew();
		while (watch.ElapsedMilliseconds < milliseconds)
		{
			EngineHost.Step();
			Thread.Sleep(15);
		}
	}

	private static void StepUntilNoRequest()
	{
		// The network connect panel being hidden is taken to mean that no request is outstanding.
		StepUntil(() => !UIController.sInstance.m_NetworkConnectPanel.activeSelf);
	}

	/// <summary>
	/// The agreement's "agree": /user/create, which also opens the device's session.
	/// </summary>
	private static int CreateUser()
	{
		WebRequest.sInstance.CreateUserData();
		// m_CreateFlag becomes true once /user/create has answered, and the Assert then expects a
		// positive user id.
		StepUntil(() => WebRequest.sInstance.m_CreateFlag);
		Assert.True(PlayerController.GetUserId() > 0);
		return PlayerController.GetUserId();
	}

	[Fact]
	public void CreateUser_ThenUserMy_AnswersTheNewUser()
	{
		int userId = CreateUser();

		// What WebRequest.GetUserData sends; the session is the cookie /user/create set.
		UserMyModel my = null;
		Singleton<HTTPRequest2>.I.RequestAPI<UserMyModel>("/user/my", result => my = result);
		StepUntil(() => my != null);
		Assert.False(my.IsError());
		Assert.Equal(userId, my.my.id);
		Assert.Equal(0, my.my.gold);
	}

	[Fact]
	public void AccountHandOver_LoginOnAnotherDevice_GetsTheBackedUpSave()
	{
		CreateUser();
		SaveDataModel_2 save = new SaveDataModel_2();
		string common = JSONSerializer.Serialize(save.m_commonData);
		BackupIslandList islands = new BackupIslandList();
		islands.island_1 = JSONSerializer.Serialize(save.m_firstIslandData);
		islands.island_2 = string.Empty;
		// The last argument is 0. The backup is what a second device later receives through the
		// account login.
		WebRequest.sInstance.SaveBackupPartial(common, islands, 0);
		StepUntilNoRequest();
		bool registered = false;
		GameController.CreateAdvancedAccount("cat@example.com", "secret1", "secret1", "1", "tama", () => registered = true);
		StepUntil(() => registered);

		// Another device: no session; logging in with the account brings the save (typed Login) into its prefs.
		StartDevice();
		bool loggedIn = false;
		bool failed = false;
		// With a wrong password, neither callback runs: after the request and a further 500 ms,
		// both flags are still false and no save data has reached the prefs.
		GameController.AuthAdvancedAccount("cat@example.com", "wrong", () => loggedIn = true, () => failed = true);
		StepUntilNoRequest();
		StepFor(500);
		Assert.False(loggedIn || failed);
		Assert.Empty(SaveDataManager.GetAllSaveData());

		GameController.AuthAdvancedAccount("cat@example.com", "secret1", () => loggedIn = true, () => failed = true);
		StepUntil(() => loggedIn || failed);
		Assert.True(loggedIn);
		// The prefs must hold exactly the backed-up common data followed by the first island, in
		// that order.
		Assert.Equal(new[] { common, islands.island_1 }, SaveDataManager.GetAllSaveData().Values);
	}

	[Fact]
	public void PremiumCurrency_OnlyABalanceTheServerHoldsCanBeSpent()
	{
		int userId = CreateUser();

		UseRubyModel spent = null;
		Singleton<HTTPRequest2>.I.RequestAPI<UseRubyModel>("/gold/use", global::HTTP.MakePostParams2("type", "buy_animal", "amount", "5"), result => spent = result);
		StepUntil(() => spent != null);
		// A new user has 0 gold, so spending 5 fails with ERR_GOLD_LACK_GOLD and the reported
		// balance stays 0.
		Assert.Equal(ErrorCode.ERR_GOLD_LACK_GOLD, spent.GetErrorCode());
		Assert.Equal(0, spent.useRuby.my.gold);

		// The client cannot add currency for itself.
		UserMyModel added = null;
		Singleton<HTTPRequest2>.I.RequestAPI<UserMyModel>("/gold/add", global::HTTP.MakePostParams2("amount", "100", "oneTimeLimit", "1"), result => added = result);
		StepUntil(() => added != null);
		// The /gold/add request gets an answer, but the balance it reports is still 0.
		Assert.Equal(0, added.my.gold);

		m_Server.SetGold(userId, 12);
		spent = null;
		Singleton<HTTPRequest2>.I.RequestAPI<UseRubyModel>("/gold/use", global::HTTP.MakePostParams2("type", "buy_animal", "amount", "5"), result => spent = result);
		StepUntil(() => spent != null);
		Assert.False(spent.IsError());
		// The server sets 12 gold, and spending 5 leaves 12 − 5 = 7.
		Assert.Equal(7, spent.useRuby.my.gold);
	}

	[Fact]
	public void JalriZoHandOver_OnlyTheRightPassword_BringsTheAccountAndItsLevelAndCoins()
	{
		int userId = CreateUser();
		SaveDataModel_2 save = new SaveDataModel_2();
		save.m_commonData.user.level = 7;
		save.m_commonData.user.money = 500;
		string common = JSONSerializer.Serialize(save.m_commonData);
		BackupIslandList islands = new BackupIslandList();
		islands.island_1 = JSONSerializer.Serialize(save.m_firstIslandData);
		islands.island_2 = string.Empty;
		WebRequest.sInstance.SaveBackupPartial(common, islands, 0);
		StepUntilNoRequest();
		bool registered = false;
		GameController.CreateJalriZoAccount("AAAIAA", "tamacat", "cat@example.com", "secret1", "secret1", string.Empty, "127.0.0.1", () => registered = true);
		StepUntil(() => registered);

		// Another device (ModelChangeDialog.LoginCheck): a wrong password leaves it without the account.
		StartDevice();
		bool loggedIn = false;
		bool failed = false;
		// "secret2" is not the registered "secret1", so no callback runs and the user id stays 0.
		GameController.AuthJalriZoAccount("YOUR_APP_ID", "tamacat", "secret2", "127.0.0.1", () => loggedIn = true, () => failed = true);
		StepUntilNoRequest();
		StepFor(500);
		Assert.False(loggedIn || failed);
		Assert.Equal(0, PlayerController.GetUserId());

		GameController.AuthJalriZoAccount("YOUR_APP_ID", "tamacat", "secret1", "127.0.0.1", () => loggedIn = true, () => failed = true);
		StepUntil(() => loggedIn || failed);
		Assert.True(loggedIn);
		// The login with the right password brings back the very user id that created the account.
		Assert.Equal(userId, PlayerController.GetUserId());
		Assert.Equal(new[] { common, islands.island_1 }, SaveDataManager.GetAllSaveData().Values);

		// The server kept the level and coins the backup reported.
		Assert.Equal(7, m_Server.store.Get(userId).level);
		Assert.Equal(500, m_Server.store.Get(userId).money);
	}

	[Fact]
	public void SerialCode_GivesItsPresentsOnce()
	{
		CreateUser();
		bool redeemed = false;
		WebRequest.sInstance.InputSerialCode(1, "neko-shima-0001", () => redeemed = true, () => { });
		StepUntil(() => redeemed);
		PresentListModel box = null;
		WebRequest.sInstance.GetPresentList(result => box = result);
		StepUntil(() => box != null);
		// The first redemption puts five FISHBAIT1 in the present box.
		Assert.Contains(box.list, p => p.item == ItemList.FISHBAIT1 && p.itemCount == 5);

		// The same code on another account: used.
		StartDevice();
		CreateUser();
		redeemed = false;
		// The upper-case spelling is expected to count as the same code already used. Only the
		// success flag is checked after the request finishes and 300 more ms pass.
		WebRequest.sInstance.InputSerialCode(1, "NEKO-SHIMA-0001", () => redeemed = true, () => { });
		StepUntilNoRequest();
		StepFor(300);
		Assert.False(redeemed);
	}

	[Fact]
	public void OrderCountEvent_GoalsReached_PutTheirPresentsInTheBox()
	{
		// Order count event 1 is set up with 3600 seconds remaining.
		m_Server.SetMaster("parameter", System.Text.Json.Nodes.JsonNode.Parse("{\"ORDER_COUNT_EVENT_LIST\":[{\"id\":1,\"orderItemIdList\":[0],\"remaining\":3600}]}"));
		CreateUser();
		OrderCountEventRecvModel counted = null;
		// The client reports a count of 4 for event 1. The answer has to show one present already
		// given and a PICKAX in the box.
		WebRequest.sInstance.setOrderCountEventParameters("{\"OrderCountEventList\":[{\"eid\":1,\"c\":4}]}", result => counted = result, () => { });
		StepUntil(() => counted != null);
		Assert.Equal(1, counted.countedEventList[0].alreadyGotPresentNum);
		PresentListModel box = null;
		WebRequest.sInstance.GetPresentList(result => box = result);
		StepUntil(() => box != null);
		Assert.Contains(box.list, p => p.item == ItemList.PICKAX);
	}

	[Fact]
	public void AnotherPlayersTravelerOut_VisitsTheIsland_AndIsLikedOnce()
	{
		int ownerId = CreateUser();
		bool departed = false;
		// The owner sends a traveler out for 3600. The second device then logs in and must see it
		// among its visitors.
		Drarivan.Models.Apis.DepartTraveler depart = new Drarivan.Models.Apis.DepartTraveler(3600);
		depart.SetWaitSignal(false);
		depart.Request((error, n) => departed = !error.hasError);
		StepUntil(() => departed);

		StartDevice();
		CreateUser();
		Drarivan.Models.Apis.Responses.Login login = null;
		Drarivan.Models.Apis.Login request = new Drarivan.Models.Apis.Login(false);
		request.SetWaitSignal(false);
		request.Request((error, data) => login = data);
		StepUntil(() => login != null);
		// Assert.Single fails unless the login lists exactly one visitor, and that visitor has to
		// come from the owner's island.
		TravelerCharaModel visitor = Assert.Single(login.user.traveNya.comeList);
		Assert.Equal(ownerId, visitor.islandID);
		Assert.True(visitor.canLike && visitor.leaveTime > 0);

		int likes = 0;
		int refused = 0;
		for (int i = 0; i < 2; i++)
		{
			Drarivan.Models.Apis.GoodTraveler like = new Drarivan.Models.Apis.GoodTraveler(visitor.id);
			like.SetWaitSignal(false);
			like.Request((error, rewards) => { if (error.hasError) refused++; else likes++; });
			// Each pass waits until it has its own answer, i + 1 in total, so the second like is
			// sent only after the first is settled. The test then expects one like accepted and
			// one refused.
			StepUntil(() => likes + refused == i + 1);
		}
		Assert.Equal(1, likes);
	}
}
