using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Text.Json.Nodes;
using System.Threading;
using Drarivan;
using Drarivan.Models;
using Drarivan.Networking;
using GameServer;
using UnityEngine;
using Xunit;

/// <summary>
/// Part P14, the events, against the game-server stand-in on this machine (Credentials' LOCAL entry):
/// a breeding event's reward decoration takes its state from the score event the server sends, the
/// feed growing on it and the evolution the server reports; the present box lists what the server
/// holds for the player and takes it into the player's items. The events the server runs (its master
/// parameters and hide-and-seek events) reach the player's own island (loaded through the island switch,
/// IslandSwitchScene) as the game joins them: the coin campaign, the event order board, the score events,
/// the hide-and-seek event and the upgrade event.
/// </summary>
public class EventTests : IDisposable
{
	private readonly string m_Folder;
	private readonly Server m_Server;

	public EventTests()
	{
		m_Folder = Path.Combine(Path.GetTempPath(), "EventTests-" + Guid.NewGuid().ToString("N"));
		m_Server = new Server(Server.DEFAULT_PORT, Path.Combine(m_Folder, "GameServerState"));
		m_Server.Start();
		EngineHost.Reset();
	}

	public void Dispose()
	{
		EngineHost.Reset();
		m_Server.Stop();
		Directory.Delete(m_Folder, true);
	}

	/// <summary>
	/// Runs frames, slowly enough for a request on this machine to come back within the client's timeouts.
	/// </summary>
	private static void StepUntil(Func<bool> done)
	{
		Stopwatch watch = Stopwatch.StartNew();
		while (!done())
		{
			Assert.True(watch.ElapsedMilliseconds < 20000, "no answer");
			EngineHost.Step();
			Thread.Sleep(5);
		}
	}

	/// <summary>
	/// A device's screen and network objects, as the boot scene holds them, reaching the server through LOCAL.
	/// </summary>
	private static void StartDevice()
	{
		PlayerController.m_UserId = 0;
		GameObject ui = new GameObject("UIRoot");
		ui.AddComponent<DialogManager>();
		ui.AddComponent<BackGroundAnimation>();
		ui.AddComponent<UIController>();
		new GameObject("YoumeIMController").AddComponent<YoumeIMController>();

		GameObject network = new GameObject("Network");
		network.SetActive(false);
		network.AddComponent<Credentials>().m_hostType = Credentials.HostType.LOCAL;
		network.AddComponent<HTTPRequest2>();
		network.AddComponent<WebRequest>();
		network.AddComponent<ApiRequester>();
		network.AddComponent<Drarivan.Networking.HTTP>();
		network.SetActive(true);
		EngineHost.Step();
	}

	private static void SetScoreEvents(string parameterJson)
	{
		// As EventController.SetServerEventParameters keeps each score event of /parameter/get.
		ServerParameterModel parameters = JSONSerializer.Deserialize<ServerParameterModel>(parameterJson);
		foreach (ScoreEventMasterServerModel scoreEvent in parameters.SCORE_EVENT_INFO_LIST)
		{
			ScoreEventPrefsAccessor.SetScoreEventMasterServerModel(scoreEvent);
		}
	}

	[Fact]
	public void BreedingReward_FollowsItsScoreEvent_TheGrowingFeed_AndTheEvolutionTheServerReports()
	{
		StartDevice();

		// No giraffe decoration on the island: nothing to show.
		Assert.Equal(GiraffeEventUtil.STATE.NONE, GiraffeEventUtil.GetRewardState());

		// The decoration (its object is named after its item) carries the event's feeding spot.
		GameObject reward = new GameObject("GIRAFFEEVENTREWARD(Clone)");
		reward.SetActive(false);
		reward.AddComponent<EventBreedManager>().m_EventType = EventBreedManager.EventType.GIRAFFE;
		reward.SetActive(true);
		EventBreedManager spot = EventBreedManager.Get(ItemList.GIRAFFEEVENTREWARD);

		// The giraffe event (score event 4) runs: LEVEL1; with a feed growing: LEVEL2.
		SetScoreEvents("{\"SCORE_EVENT_INFO_LIST\":[{\"scoreEventId\":4,\"eventRemaining\":3600,\"playableRemaining\":3600}]}");
		Assert.Equal(GiraffeEventUtil.STATE.LEVEL1, GiraffeEventUtil.GetRewardState());
		spot.ResumeBreed(ItemList.POTATO, DateTime.Now.Ticks);
		Assert.Equal(GiraffeEventUtil.STATE.LEVEL2, GiraffeEventUtil.GetRewardState());
		// The other events' decorations are not this one.
		Assert.Equal(PenguinEventUtil.STATE.NONE, PenguinEventUtil.GetRewardState());

		// Play time is over (reports still go in); the feed still grows: LEVEL3.
		SetScoreEvents("{\"SCORE_EVENT_INFO_LIST\":[{\"scoreEventId\":4,\"eventRemaining\":3600,\"playableRemaining\":0}]}");
		Assert.Equal(GiraffeEventUtil.STATE.LEVEL3, GiraffeEventUtil.GetRewardState());

		// Fed out, after a score report the server is asked whether the decoration evolved: not yet (LEVEL4).
		spot.ResumeBreed(ItemList.NONE, 0);
		ScoreEventPrefsAccessor.SetTotalPoint(4, 30);
		EventBreedUtil.UpdateEvolvedState();
		StepUntil(() => GiraffeEventUtil.GetRewardState() != GiraffeEventUtil.STATE.NONE);
		Assert.Equal(GiraffeEventUtil.STATE.LEVEL4, GiraffeEventUtil.GetRewardState());

		// Once it has evolved it stays so (LEVEL5), and the server is not asked again.
		EvolutionItemController.SetItemLevel(ItemList.GIRAFFEEVENTREWARD, EvolutionItemController.Level.LEVEL2);
		ScoreEventPrefsAccessor.SetTotalPoint(4, 60);
		EventBreedUtil.UpdateEvolvedState();
		Stopwatch watch = Stopwatch.StartNew();
		while (watch.ElapsedMilliseconds < 500)
		{
			EngineHost.Step();
			Thread.Sleep(5);
		}
		Assert.Equal(GiraffeEventUtil.STATE.LEVEL5, GiraffeEventUtil.GetRewardState());
	}

	[Fact]
	public void PresentBox_ListsWhatTheServerHolds_AndTakesItIntoThePlayersItems()
	{
		StartDevice();
		// The island: its UI holds the chat, and its tables come from GameController's Awake (its start
		// is not part of this job).
		GameObject chat = new GameObject("JalrizoChatDialog");
		chat.SetActive(false);
		chat.transform.parent = UIController.sInstance.transform;
		UIController.MakePlaceholder(chat.AddComponent<JalrizoChatDialog>());
		chat.SetActive(true);
		new GameObject("GameController").AddComponent<GameController>().gameObject.SetActive(false);
		GameObject player = new GameObject("PlayerController");
		player.SetActive(false);
		PlayerController playerController = player.AddComponent<PlayerController>();
		playerController.m_ItemList = GameController.sInstance.m_ItemList;
		playerController.m_AcceptedPresentIds = new List<long>();
		player.AddComponent<AchievementController>();
		player.SetActive(true);
		EngineHost.Step();

		// A new account, for whom the server puts a present in the box.
		WebRequest.sInstance.CreateUserData();
		StepUntil(() => WebRequest.sInstance.m_CreateFlag);
		int userId = PlayerController.GetUserId();
		m_Server.store.Get(userId).AddPresent((int)ItemList.AX, 2, "gift");

		// The box is listed (as the island does when it starts): the present icon shows.
		bool listed = false;
		WebRequest.sInstance.GetPresentList(delegate(PresentListModel result)
		{
			listed = true;
		});
		StepUntil(() => listed);
		Assert.True(UIController.sInstance.m_PresentIcon.activeSelf);

		// A tap on "Take all" in the present box: the items are the player's, the box is empty and its icon goes.
		Camera camera = UIController.sInstance.m_UICamera;
		camera.transform.position = new Vector3(0f, 0f, -1000f);
		PresentBoxDialog dialog = UIController.GetDialog<PresentBoxDialog>("DialogPresentBox");
		UIController.OpenDialog("DialogPresentBox");
		StepUntil(() => dialog.GetState() == PanelState.OPENED);
		Vector3 screen = camera.WorldToScreenPoint(dialog.transform.Find("AcceptAllButton").position);
		EngineHost.Tap(new Vector2(screen.x, screen.y));
		StepUntil(() => PlayerController.GetItemCount(ItemList.AX) != 0);
		Assert.Equal(2, PlayerController.GetItemCount(ItemList.AX));
		Assert.Empty(m_Server.store.Get(userId).presents);
		Assert.False(UIController.sInstance.m_PresentIcon.activeSelf);

		// The taken ids go with the next list, which lets them go; nothing is given twice.
		Assert.NotEmpty(PlayerController.GetPresentIds());
		listed = false;
		WebRequest.sInstance.GetPresentList(delegate(PresentListModel result)
		{
			listed = true;
		});
		StepUntil(() => listed);
		Assert.Empty(PlayerController.GetPresentIds());
		Assert.Equal(2, PlayerController.GetItemCount(ItemList.AX));
	}

	/// <summary>The server's master parameters (as /parameter/get sends them), to add an event to.</summary>
	private JsonObject Parameter()
	{
		return m_Server.Master("parameter").AsObject();
	}

	/// <summary>
	/// A new device with its account, on its own island (loaded through the island switch, whose start logs in
	/// and applies the server's parameters), at a level, its tutorials done and the objects on it.
	/// </summary>
	private static int StartOnOwnIsland(int level, params SaveDataModel_2.ObjectData[] objects)
	{
		StartDevice();
		WebRequest.sInstance.CreateUserData();
		StepUntil(() => WebRequest.sInstance.m_CreateFlag);
		// The island's save, as a restored account's: its objects, and the tutorials all done.
		SaveDataModel_2 save = new SaveDataModel_2();
		save.m_firstIslandData.objects.AddRange(objects);
		foreach (Type type in typeof(TutorialBase).Assembly.GetTypes())
		{
			if (type.IsSubclassOf(typeof(TutorialBase)) && type.Name.StartsWith("Tutorial_"))
			{
				save.m_firstIslandData.tutorialEnd.Add(type.Name.Replace("Tutorial_", string.Empty));
			}
		}
		SaveDataManager.WriteStringData(JSONSerializer.Serialize(save.m_commonData), new List<UserBackupIslandModel>
		{
			new UserBackupIslandModel { islandId = 1, data = JSONSerializer.Serialize(save.m_firstIslandData) },
		});
		PrefsAccessor.SetFirstActive(true);
		FriendIslandController.HasRegisterFinished = true;
		IslandSwitchScene.Register();
		EngineHost.LoadScene(IslandSwitchScene.SWITCH);
		StepUntil(IslandSwitchScene.IslandLoaded);
		// The island's start has applied the server's parameters (EventController.SetServerEventParameters).
		StepUntil(() => EventController.m_is_received_jalrizo_coin_api);
		LoginBonusTests.CloseStartDialogs();
		PlayerController.SetLevel(level);
		return PlayerController.GetUserId();
	}

	/// <summary>Lets the island's clock run for the seconds, a frame at a time.</summary>
	private static void Wait(float seconds, int frames)
	{
		EngineHost.FrameTime = seconds / frames;
		EngineHost.Step(frames);
		EngineHost.FrameTime = 1f / 30f;
	}

	[Fact]
	public void CoinCampaign_CoinsGotAndSpentWhileItRuns_AreKeptByThePlayerAndTheServer()
	{
		// The coin campaign 100 runs for ten minutes.
		JsonObject parameter = Parameter();
		parameter["IS_JALRIZO_COIN_CAMPAIGN"] = true;
		parameter["JALRIZO_COIN_CAMPAIGN_ID"] = 100;
		parameter["JALRIZO_COIN_CAMPAIGN_TIME_REMAINING"] = 600;
		m_Server.SetMaster("parameter", parameter);
		int userId = StartOnOwnIsland(1);
		EventArgument.EEventType campaign = EventArgument.EEventType.EET_CynolorCoin;
		EventArgument.EEventCurrencyFunctionType byOrder = EventArgument.EEventCurrencyFunctionType.EECFT_GainByOrderPresent;

		// Below level 8 the player takes no part: no coins.
		Assert.False(EventController.IsJalrizoCoinEventEnable());
		Assert.False(CynolorEventCurrency.GainCurrency(campaign, 30, byOrder, 0));
		PlayerController.SetLevel(10);
		Assert.True(EventController.IsJalrizoCoinEventEnable());

		// Coins of the running campaign are the player's, shown on the island's screen and reported to the server;
		// those of another campaign are not taken.
		Assert.True(CynolorEventCurrency.GainCurrency(campaign, 30, byOrder, 0));
		Assert.False(CynolorEventCurrency.GainCurrency((EventArgument.EEventType)101, 5, byOrder, 0));
		Assert.Equal(30, EventController.GetEventCurrency(100));
		Assert.Equal("30", UIController.sInstance.m_EventCurrencyText.text);
		StepUntil(() => m_Server.store.Get(userId).campaignCoins.ContainsKey("100"));
		Assert.Equal(30, m_Server.store.Get(userId).campaignCoins["100"]);

		// A campaign item (priced in its coins) is paid for with them.
		ItemListParam.InnerClass tulip = GameController.GetItemParam(ItemList.TULIP);
		tulip.EventId = 100;
		tulip.CatCoin = 20;
		CynolorEventCurrency.SpendCurrency(campaign, GameController.GetEventCurrencyPrice(ItemList.TULIP), EventArgument.EEventCurrencyFunctionType.EECFT_SpendByBuyBuilding, ItemList.TULIP);
		Assert.Equal(10, EventController.GetEventCurrency(100));
		StepUntil(() => m_Server.store.Get(userId).campaignCoins["100"] == 10);

		// Once the campaign's time is over, no more coins come; those kept stay.
		Wait(610f, 61);
		Assert.False(EventController.IsJalrizoCoinEventEnable());
		Assert.False(CynolorEventCurrency.GainCurrency(campaign, 30, byOrder, 0));
		Assert.Equal(10, EventController.GetEventCurrency(100));
	}

	[Fact]
	public void EventOrderBoard_OrdersItemsOfThePlayersLevel_AndPaysForThoseGiven()
	{
		// The board event: two slots open from the start (the first further one is free), orders of three of
		// an item at twice its sale price; honey toast is asked for up to level 5 only.
		JsonObject items = new JsonObject();
		foreach (ItemList item in new ItemList[] { ItemList.WHEAT, ItemList.CORN, ItemList.CARROT, ItemList.HONEYTOAST })
		{
			items[((int)item).ToString()] = JsonNode.Parse("{\"minCount\":3,\"maxCount\":3,\"coinRate\":2,\"expRate\":1,\"evCoinRate\":1,\"maxLevel\":" + (item == ItemList.HONEYTOAST ? 5 : 99) + "}");
		}
		JsonObject board = JsonNode.Parse("{\"eventID\":7,\"eventType\":1,\"termSec\":600,\"remaining\":3600,\"coinToEventRate\":0.5,"
			+ "\"extendList\":[{\"count\":0},{\"count\":10},{\"count\":20},{\"count\":30},{\"count\":40}],"
			+ "\"bonus\":{\"itemRate\":0,\"evCoinRateList\":{\"type\":0,\"totalRate\":[0.5,0.5,0.5,0.5,0.5,0.5]}}}").AsObject();
		board["item"] = new JsonObject { ["paramList"] = items };
		JsonObject parameter = Parameter();
		parameter["boardOrderEvent"] = new JsonArray(board);
		m_Server.SetMaster("parameter", parameter);
		StartOnOwnIsland(10);

		EventBoardOrder order = new GameObject("EventBoardOrder").AddComponent<EventBoardOrder>();
		Assert.True(order.Setup(1, new List<BoardOrderEventSaveData>()));
		Assert.Equal(2, order.GetUnlockLevel());
		List<BoardOrderEventSaveData.BoardInfo> slots = order.GetOrderList();
		ItemList[] asked = { ItemList.WHEAT, ItemList.CORN, ItemList.CARROT };
		Assert.Contains((ItemList)slots[0].itemID, asked);
		Assert.Contains((ItemList)slots[1].itemID, asked);
		Assert.NotEqual(slots[0].itemID, slots[1].itemID);
		Assert.Equal(-1, slots[2].itemID);
		BoardOrderEventSaveData.BoardInfo first = slots[0];
		ItemList firstItem = (ItemList)first.itemID;
		Assert.Equal(3, first.itemCount);
		Assert.Equal(GameController.GetItemParam(firstItem).SellMoney * 2 * 3, first.coin);
		// The board's bonus: half the event coins of its open slots.
		Assert.Equal((slots[0].eventCoin + slots[1].eventCoin) / 2, order.GetBonusEventCoin());

		// Without the items a slot can't be given; with them, they go for the slot's coins.
		Assert.Equal(new List<int> { 0 }, order.CheckPresent(new List<int> { 0 }));
		Assert.False(order.GivePresent(0));
		PlayerController.SetItemCount(firstItem, 3);
		long money = PlayerController.GetMoney();
		Assert.Null(order.CheckPresent(new List<int> { 0 }));
		Assert.True(order.GivePresent(0));
		Assert.Equal(0, PlayerController.GetItemCount(firstItem));
		Assert.Equal(money + first.coin, PlayerController.GetMoney());
		Assert.False(order.IsOrderComplete());

		// A further slot opens with the one item not on the board yet; once all are given the board is complete.
		order.ExtendOrder();
		Assert.Equal(3, order.GetUnlockLevel());
		Assert.Equal(asked.Length, new HashSet<int> { slots[0].itemID, slots[1].itemID, slots[2].itemID }.Count);
		foreach (int i in new int[] { 1, 2 })
		{
			PlayerController.SetItemCount((ItemList)slots[i].itemID, 3);
			Assert.True(order.GivePresent(i));
		}
		Assert.True(order.IsOrderComplete());

		// Its save is the board of the event when the board is set up again.
		EventBoardOrder again = new GameObject("EventBoardOrder").AddComponent<EventBoardOrder>();
		Assert.True(again.Setup(1, new List<BoardOrderEventSaveData> { order.GetSaveData() }));
		Assert.Same(order.GetSaveData(), again.GetSaveData());
	}

	[Fact]
	public void ScoreEvent_ItemsGotCountTheirPoints_WhichTheServerAddsUpAndTheScreenShows()
	{
		// Score event 4 runs; corn is worth 5 points in it.
		JsonObject parameter = Parameter();
		parameter["SCORE_EVENT_INFO_LIST"] = JsonNode.Parse("[{\"scoreEventId\":4,\"eventRemaining\":3600,\"playableRemaining\":3600}]");
		parameter["SCORE_EVENT_INFO_POINT_LIST"] = JsonNode.Parse("[{\"scoreEventId\":4,\"itemId\":" + (int)ItemList.CORN + ",\"point\":5}]");
		m_Server.SetMaster("parameter", parameter);
		int userId = StartOnOwnIsland(10);
		ScoreEventCounterManager counter = ScoreEventCounterManager.sInstance;
		EngineHost.Step();
		Assert.True(counter.m_Objects.activeSelf);
		Assert.Equal("0", counter.m_PointText.text);

		// Three corns count 15 points; wheat is not in the event.
		ScoreEventUtil.AddItemGetCount(ItemList.CORN, 3);
		ScoreEventUtil.AddItemGetCount(ItemList.WHEAT, 2);
		Assert.Equal(15, ScoreEventPrefsAccessor.GetTotalPoint(4));
		EngineHost.Step();
		Assert.Equal("15", counter.m_PointText.text);

		// Reported, the server adds them to the points it holds (20 from before) and its total is the player's;
		// what was reported is not sent again.
		m_Server.store.Get(userId).scorePoints["4"] = 20;
		ScoreEventUtil.SendItemGetCountDate();
		StepUntil(() => ScoreEventPrefsAccessor.GetItemCount(4, (int)ItemList.CORN) == 0);
		Assert.Equal(35, ScoreEventPrefsAccessor.GetTotalPoint(4));
		Assert.Equal(35, m_Server.store.Get(userId).scorePoints["4"]);
		EngineHost.Step();
		Assert.Equal("35", counter.m_PointText.text);
	}

	[Fact]
	public void Counts_GotWhileTheirReportIsOnItsWay_AreReportedNext()
	{
		// Score event 4 counts corns (5 points each); item count event 1 counts the corns got.
		JsonObject parameter = Parameter();
		int corn = Resources.Load<ItemListParam>("ItemListParam.param").Param[(int)ItemList.CORN].ObjectId;
		parameter["SCORE_EVENT_INFO_LIST"] = JsonNode.Parse("[{\"scoreEventId\":4,\"eventRemaining\":3600,\"playableRemaining\":3600}]");
		parameter["SCORE_EVENT_INFO_POINT_LIST"] = JsonNode.Parse("[{\"scoreEventId\":4,\"itemId\":" + (int)ItemList.CORN + ",\"point\":5}]");
		parameter["ITEM_GET_COUNT_EVENT_LIST"] = JsonNode.Parse("[{\"eventId\":1,\"remaining\":3600,\"targetItems\":[" + corn + "]}]");
		m_Server.SetMaster("parameter", parameter);
		int userId = StartOnOwnIsland(10);
		Dictionary<string, int> counted = m_Server.store.Get(userId).eventCounts;

		// Three corns are reported; two more come while the reports are on their way.
		ScoreEventUtil.AddItemGetCount(ItemList.CORN, 3);
		ItemGetCountEventUtil.AddItemGetCount(ItemList.CORN, 3);
		ScoreEventUtil.SendItemGetCountDate();
		ItemGetCountEventUtil.SendItemGetCountDate();
		ScoreEventUtil.AddItemGetCount(ItemList.CORN, 2);
		ItemGetCountEventUtil.AddItemGetCount(ItemList.CORN, 2);
		Func<int> itemCount = () => JSONSerializer.Deserialize<ItemGetCountEventSaveModel>(PrefsAccessor.GetItemGetCountEventNote()).ItemGetCountEventList[0].c;
		StepUntil(() => ScoreEventPrefsAccessor.GetTotalPoint(4) == 15 && itemCount() != 5);

		// The server took the three; the two are kept and go with the next reports.
		Assert.Equal(2, ScoreEventPrefsAccessor.GetItemCount(4, (int)ItemList.CORN));
		Assert.Equal(2, itemCount());
		ScoreEventUtil.SendItemGetCountDate();
		ItemGetCountEventUtil.SendItemGetCountDate();
		StepUntil(() => ScoreEventPrefsAccessor.GetItemCount(4, (int)ItemList.CORN) == 0 && itemCount() == 0);
		Assert.Equal(25, m_Server.store.Get(userId).scorePoints["4"]);
		Assert.Equal(5, counted["item_1"]);
	}

	[Fact]
	public void ScoreEvents_RunningTogether_EachCountsOnlyItsOwnItems()
	{
		// Score event 1 counts banana trees (item 21, 2 points), score event 12 counts corns (item 1, 5 points).
		JsonObject parameter = Parameter();
		parameter["SCORE_EVENT_INFO_LIST"] = JsonNode.Parse("[{\"scoreEventId\":1,\"eventRemaining\":3600,\"playableRemaining\":3600},{\"scoreEventId\":12,\"eventRemaining\":3600,\"playableRemaining\":3600}]");
		parameter["SCORE_EVENT_INFO_POINT_LIST"] = JsonNode.Parse("[{\"scoreEventId\":1,\"itemId\":" + (int)ItemList.BANANATREE + ",\"point\":2},{\"scoreEventId\":12,\"itemId\":" + (int)ItemList.CORN + ",\"point\":5}]");
		m_Server.SetMaster("parameter", parameter);
		int userId = StartOnOwnIsland(10);

		// A banana tree and three corns: 2 points in event 1, 15 in event 12.
		ScoreEventUtil.AddItemGetCount(ItemList.BANANATREE, 1);
		ScoreEventUtil.AddItemGetCount(ItemList.CORN, 3);
		Assert.Equal(2, ScoreEventPrefsAccessor.GetTotalPoint(1));
		Assert.Equal(15, ScoreEventPrefsAccessor.GetTotalPoint(12));

		ScoreEventUtil.SendItemGetCountDate();
		StepUntil(() => ScoreEventPrefsAccessor.GetItemCount(1, (int)ItemList.BANANATREE) == 0 && ScoreEventPrefsAccessor.GetItemCount(12, (int)ItemList.CORN) == 0);
		Assert.Equal(2, m_Server.store.Get(userId).scorePoints["1"]);
		Assert.Equal(15, m_Server.store.Get(userId).scorePoints["12"]);
	}

	private static T Part<T>(GameObject parent, string name) where T : Component
	{
		GameObject part = new GameObject(name);
		part.transform.parent = parent.transform;
		part.transform.localPosition = Vector3.zero;
		return part.AddComponent<T>();
	}

	[Fact]
	public void CountEvents_ItemsGotAndOrdersDelivered_AreCountedByTheServerOnce()
	{
		// An item count event counts the corns got (by object id); an order count event the corns delivered.
		JsonObject parameter = Parameter();
		int corn = Resources.Load<ItemListParam>("ItemListParam.param").Param[(int)ItemList.CORN].ObjectId;
		parameter["ITEM_GET_COUNT_EVENT_LIST"] = JsonNode.Parse("[{\"eventId\":1,\"remaining\":3600,\"targetItems\":[" + corn + "]}]");
		parameter["ORDER_COUNT_EVENT_LIST"] = JsonNode.Parse("[{\"id\":2,\"remaining\":3600,\"orderItemIdList\":[" + (int)ItemList.CORN + "]}]");
		m_Server.SetMaster("parameter", parameter);
		int userId = StartOnOwnIsland(10);
		Dictionary<string, int> counted = m_Server.store.Get(userId).eventCounts;

		// Corns got (as an order's present gives them) are reported at once; wheat is not counted.
		ItemGetCountEventUtil.AddItemGetCount(ItemList.CORN, 2);
		ItemGetCountEventUtil.AddItemGetCount(ItemList.WHEAT, 5);
		ItemGetCountEventUtil.SendItemGetCountDate();
		StepUntil(() => JSONSerializer.Deserialize<ItemGetCountEventSaveModel>(PrefsAccessor.GetItemGetCountEventNote()).ItemGetCountEventList.TrueForAll(c => c.c == 0));
		Assert.Equal(2, counted["item_1"]);

		// Corns delivered in orders are reported when the island starts again.
		OrderCountEventController.I.AddOrderItemCount(ItemList.CORN, 3);
		OrderCountEventController.I.AddOrderItemCount(ItemList.WHEAT, 4);
		EngineHost.LoadScene(IslandSwitchScene.SWITCH);
		StepUntil(IslandSwitchScene.IslandLoaded);
		StepUntil(() => OrderCountEventController.I.getSendCountData().OrderCountEventList.Count == 0);
		Assert.Equal(3, counted["order_2"]);

		// What the server took is not sent again.
		ItemGetCountEventUtil.SendItemGetCountDate();
		EngineHost.LoadScene(IslandSwitchScene.SWITCH);
		StepUntil(IslandSwitchScene.IslandLoaded);
		EngineHost.Step(30);
		Assert.Equal(2, counted["item_1"]);
		Assert.Equal(3, counted["order_2"]);
	}

	[Fact]
	public void HideAndSeek_ACatHidesOnTheIsland_AndFoundItGivesItsPresent_UntilNoneIsLeft()
	{
		// One hide-and-seek event runs: one cat to find on each island, two corns for it.
		m_Server.SetMaster("hideseek", JsonNode.Parse("{\"events\":[{\"eventId\":1,\"targets\":[{\"id\":11,\"name\":\"HideSeekCat\",\"weight\":1,\"lifeTime\":600}],"
			+ "\"triggerItem\":\"NONE\",\"enableCount\":1,\"hasOriginal\":false,\"seekCount\":1,\"endAt\":" + (Clock.Now() + 3600)
			+ ",\"reward\":{\"item\":" + (int)ItemList.CORN + ",\"itemCount\":2}}]}"));
		int userId = StartOnOwnIsland(10);
		// The login brought the event.
		HideSeekEventController controller = EL_Singleton<HideSeekEventController>.GetInstance();
		StepUntil(() => controller.GetModel().Count == 1);
		Assert.Equal(1, controller.GetModel()[0].seeks[0].remainingCount);

		// It comes out somewhere on the island.
		HideSeekEventObjectManager hidden = null;
		StepUntil(() => (hidden = UnityEngine.Object.FindObjectOfType<HideSeekEventObjectManager>()) != null);
		EngineHost.Step(2);

		// A tap finds it: the server gives its present (in the present box) and none is left on this island.
		GameCamera.InstantMove(hidden.transform.localPosition);
		EngineHost.Step();
		Vector3 screen = GameController.sInstance.m_MainCamera.WorldToScreenPoint(hidden.transform.position);
		EngineHost.Tap(new Vector2(screen.x, screen.y));
		StepUntil(() => controller.GetModel()[0].seeks[0].remainingCount == 0);
		Assert.Single(m_Server.store.Get(userId).presents, p => p.message == "Hide and seek reward" && p.itemId == (int)ItemList.CORN);
		Assert.True(UIController.sInstance.m_PresentIcon.activeSelf);

		// No other cat comes out on this island.
		Wait(60f, 120);
		Assert.All(UnityEngine.Object.FindObjectsOfType<HideSeekEventObjectManager>(), h => Assert.Same(hidden, h));
	}

	/// <summary>An item's prefab (the blank asset the engine gives for it) with the parts of a placed building.</summary>
	private static GameObject BuildingPrefab(ItemList item)
	{
		GameObject prefab = (GameObject)Resources.Load(item.ToString());
		prefab.AddComponent<exSprite>();
		prefab.AddComponent<BoxCollider>().size = new Vector3(2f, 2f, 1f);
		prefab.AddComponent<ObjectManager>().m_SideDiamond = 1;
		return prefab;
	}

	[Fact]
	public void UpgradeEvent_TheBuildingTakesItsItems_AndAfterItsTimeATapMakesItTheNextBuilding()
	{
		// The upgrade event: the street light becomes a tulip in 60 seconds, for three wheats.
		ItemListParam.InnerClass light = Resources.Load<ItemListParam>("ItemListParam.param").Param[(int)ItemList.STREETLIGHT];
		ItemListParam.InnerClass tulip = Resources.Load<ItemListParam>("ItemListParam.param").Param[(int)ItemList.TULIP];
		ItemListParam.InnerClass wheat = Resources.Load<ItemListParam>("ItemListParam.param").Param[(int)ItemList.WHEAT];
		JsonObject parameter = Parameter();
		parameter["upgradeEvent"] = JsonNode.Parse("[{\"id\":3,\"remainingEndTime\":3600,\"buttonName\":\"UP\",\"targets\":[{\"id\":31,\"targetId\":" + light.ObjectId
			+ ",\"nextId\":" + tulip.ObjectId + ",\"time\":60,\"items\":[{\"itemId\":" + wheat.ObjectId + ",\"itemCount\":3}]}]}]");
		m_Server.SetMaster("parameter", parameter);
		GameObject prefab = BuildingPrefab(ItemList.STREETLIGHT);
		prefab.AddComponent<UpgradeEventManager>();
		prefab.AddComponent<BuildingCoverManager>().buildingCover = Part<exSprite>(prefab, "BuildingCover").gameObject;
		BuildingPrefab(ItemList.TULIP);
		Vector2Int cell = new Vector2Int(15, 5);
		StartOnOwnIsland(10, new SaveDataModel_2.ObjectData { x = cell.x, y = cell.y, item = (int)ItemList.STREETLIGHT });

		// The light on the island waits for its upgrade; the screen shows the wheat it needs.
		UpgradeEventManager building = null;
		StepUntil(() => (building = UnityEngine.Object.FindObjectOfType<UpgradeEventManager>()) != null && building.initialized);
		EngineHost.Step();
		Assert.IsType<UpgradeEventWaitingUpgradeState>(building.currentState);
		UpgradeEventUIManager counter = UpgradeEventUIManager.sInstance;
		Assert.True(counter.m_Objects.activeSelf);
		Assert.Equal("0/3", counter.m_CountText.text);

		// With the wheat, its upgrade starts (the server first, as the upgrade's popup starts it): the wheat goes.
		PlayerController.SetItemCount(ItemList.WHEAT, 3);
		Assert.True(building.IsEnoughUpgradeItem());
		bool started = false;
		WebRequest.sInstance.startUpgradeBuilding(building.model.eventData.GetTarget(building.decoId), delegate(UpgradeEventUpgradeResModel result)
		{
			building.StartUpgrade(building.currentState.currentTime);
			started = true;
		}, null);
		StepUntil(() => started);
		Assert.Equal(0, PlayerController.GetItemCount(ItemList.WHEAT));
		Assert.Equal("0/3", counter.m_CountText.text);
		Assert.IsType<UpgradeEventUpgradingState>(building.currentState);

		// It takes its time; then a tap on it finishes it (the server's too), and after the celebration the
		// tulip stands in the light's place.
		Wait(30f, 30);
		Assert.False(building.IsUpgradable());
		Wait(40f, 40);
		Assert.True(building.IsUpgradable());
		GameCamera.InstantMove(building.transform.localPosition);
		EngineHost.Step();
		Vector3 screen = GameController.sInstance.m_MainCamera.WorldToScreenPoint(building.transform.position);
		EngineHost.Tap(new Vector2(screen.x, screen.y));
		StepUntil(() => !building.IsUpgrading());
		Wait(6f, 60);
		Assert.Null(GameController.sInstance.ObjectList.Find(o => o != null && o.m_Item == ItemList.STREETLIGHT));
		ObjectManager upgraded = GameController.sInstance.ObjectList.Find(o => o != null && o.m_Item == ItemList.TULIP);
		Assert.NotNull(upgraded);
		Assert.Equal(cell, upgraded.m_Coord);
	}
}
