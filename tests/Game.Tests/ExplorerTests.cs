using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Threading;
using Drarivan.Models;
using Drarivan.Networking;
using GameServer;
using Host;
using UnityEngine;
using Xunit;

/// <summary>
/// The explorer, the trade, the event fish book and the collaboration visitors, on the island as the host
/// program builds it (its scene builders, loaded under the island switch) against the game-server stand-in on
/// this machine.
/// </summary>
public class ExplorerTests : IDisposable
{
	private const BindingFlags FIELDS = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;

	private readonly string m_Folder;
	private readonly Server m_Server;

	public ExplorerTests()
	{
		m_Folder = Path.Combine(Path.GetTempPath(), "ExplorerTests-" + Guid.NewGuid().ToString("N"));
		m_Server = new Server(Server.DEFAULT_PORT, Path.Combine(m_Folder, "GameServerState"));
		m_Server.Start();
		Scenes.Register();
	}

	public void Dispose()
	{
		EngineHost.FrameTime = 1f / 30f;
		EngineHost.Reset();
		m_Server.Stop();
		Directory.Delete(m_Folder, true);
	}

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

	private static void Set(object target, string name, object value)
	{
		target.GetType().GetField(name, FIELDS).SetValue(target, value);
	}

	/// <summary>
	/// A new device makes its account, its save (the first island, with the areas in extendArea opened) is
	/// backed up, and the island starts on it the way the island switch starts it.
	/// </summary>
	private static void StartIsland(params int[] extendArea)
	{
		EngineHost.Reset();
		SaveDataManager.SetFriendSaveData(false);
		PlayerController.m_UserId = 0;
		GameObject ui = new GameObject("UIRoot");
		ui.AddComponent<DialogManager>();
		ui.AddComponent<BackGroundAnimation>();
		ui.AddComponent<UIController>();
		GameObject network = new GameObject("Network");
		network.SetActive(false);
		network.AddComponent<Credentials>().m_hostType = Credentials.HostType.LOCAL;
		network.AddComponent<HTTPRequest2>();
		network.AddComponent<WebRequest>();
		network.AddComponent<ApiRequester>();
		network.AddComponent<Drarivan.Networking.HTTP>();
		network.SetActive(true);
		EngineHost.Step();
		WebRequest.sInstance.CreateUserData();
		StepUntil(() => WebRequest.sInstance.m_CreateFlag);

		SaveDataModel_2 save = new SaveDataModel_2();
		save.m_firstIslandData.map.extend_area.AddRange(extendArea);
		SaveDataManager.WriteStringData(Drarivan.JSONSerializer.Serialize(save.m_commonData), new List<UserBackupIslandModel>
		{
			new UserBackupIslandModel { islandId = 1, data = Drarivan.JSONSerializer.Serialize(save.m_firstIslandData) },
		});
		PrefsAccessor.SetFirstActive(true);
		SaveDataManager.Backup(SaveDataManager.GetAllSaveData());
		StepUntil(() => !UIController.sInstance.m_NetworkConnectPanel.activeSelf);

		EngineHost.LoadScene(Scenes.SWITCH_ISLAND);
		StepUntil(() => UnityEngine.Object.FindObjectOfType<FriendIslandSwitch>() == null && GameController.sInstance != null && SaveDataManager.LoadFinishFlag);
		EngineHost.Step(5);
	}

	/// <summary>
	/// The broken cave at the explorer's place, as the island scene holds it (tappable, repaired as a building of
	/// its own named "BrokenCave"), for this price and time.
	/// </summary>
	private static BrokenExplorerCave BrokenCave(int price, int buildTime)
	{
		GameObject cave = (GameObject)typeof(ExplorerController).GetField("m_BrokenCave", FIELDS).GetValue(ExplorerController.sInstance);
		ExtendBuildingObject extend = cave.GetComponent<ExtendBuildingObject>();
		Set(extend, "m_Price", price);
		Set(extend, "m_BuildTime", buildTime);
		return cave.GetComponent<BrokenExplorerCave>();
	}

	/// <summary>The cautions risen on the island so far (the field texts of TouchController).</summary>
	private static int CautionCount()
	{
		return GameController.sInstance.m_GameTextBox.GetComponentsInChildren<FieldText>().Length;
	}

	[Fact]
	public void ExplorerCave_RepairedForItsPrice_PutsUpTheExplorersHouse_AndFelledTreesThenGiveTimber()
	{
		// The bridge to the cave's side of the island is open (extension area 20).
		StartIsland(20);
		PlayerController.SetLevel(ExplorerParameterSettings.EXPLORER_UNLOCK_LV);
		PlayerController.SetMoney(2000);
		BrokenExplorerCave cave = BrokenCave(3000, 600);
		GameObject house = (GameObject)typeof(ExplorerController).GetField("m_ExplorerHouse", FIELDS).GetValue(ExplorerController.sInstance);

		// Tapping the cave offers its repair; short of coins, the player is told so and nothing starts.
		cave.OnTap();
		EngineHost.Step(3);
		ExtendBuildingDialog dialog = UIController.GetDialog<ExtendBuildingDialog>("DialogExtendBuilding");
		Assert.True(dialog.gameObject.activeSelf);
		ButtonManager consume = new GameObject("ConsumeButton").AddComponent<ButtonManager>();
		dialog.ButtonReleased(consume);
		ExtendBuildingObject extend = cave.GetComponent<ExtendBuildingObject>();
		Assert.False(extend.IsExtending());
		Assert.Equal(2000, PlayerController.GetMoney());
		EngineHost.Step(3);
		Assert.True(UIController.GetDialog<CautionDialog>("DialogCaution").gameObject.activeSelf);

		// With the coins, the repair starts and they are paid.
		PlayerController.SetMoney(5000);
		dialog.ButtonReleased(consume);
		Assert.Equal(2000, PlayerController.GetMoney());
		Assert.True(extend.IsExtending());

		// Ten minutes on, the cave is repaired: the explorer's house stands in its place.
		EngineHost.FrameTime = 305f;
		EngineHost.Step(2);
		EngineHost.FrameTime = 1f / 30f;
		Assert.True(extend.HasExtended());
		Assert.False(cave.gameObject.activeSelf);
		Assert.True(house.activeSelf);

		// From now on a felled obstacle tree leaves timber for the explorer.
		GameObject treeObject = new GameObject("TREE1");
		treeObject.AddComponent<ObjectManager>().m_Coord = new Vector2Int(3, 3);
		ObstacleTreeManager tree = treeObject.AddComponent<ObstacleTreeManager>();
		tree.DestroyReserve();
		Assert.Equal(ExplorerParameterSettings.DROP_TIMBER_COUNT, PlayerController.GetItemCount(ItemList.EXPLORERTIMBER));
	}

	[Fact]
	public void ExplorerCave_BelowItsLevelOrBeforeTheBridge_OnlyTellsWhy()
	{
		// The bridge is not open yet.
		StartIsland();
		PlayerController.SetMoney(5000);
		BrokenExplorerCave cave = BrokenCave(3000, 600);
		ExtendBuildingDialog dialog = UIController.GetDialog<ExtendBuildingDialog>("DialogExtendBuilding");

		PlayerController.SetLevel(ExplorerParameterSettings.EXPLORER_UNLOCK_LV - 1);
		cave.OnTap();
		EngineHost.Step(3);
		Assert.Equal(1, CautionCount());
		Assert.Equal("Opens at level " + ExplorerParameterSettings.EXPLORER_UNLOCK_LV + ".", GameController.sInstance.m_GameTextBox.GetComponentInChildren<TextMeshHelper>().text);
		Assert.False(dialog.gameObject.activeSelf);

		PlayerController.SetLevel(ExplorerParameterSettings.EXPLORER_UNLOCK_LV);
		cave.OnTap();
		EngineHost.Step(3);
		Assert.Equal(2, CautionCount());
		Assert.False(dialog.gameObject.activeSelf);
		Assert.Equal(5000, PlayerController.GetMoney());
	}

	/// <summary>
	/// A device with its account, as the boot scene holds its screen and network objects, and the island's
	/// player and tables (GameController's Awake; its start is not part of these jobs).
	/// </summary>
	private static void StartDevice()
	{
		EngineHost.Reset();
		PlayerController.m_UserId = 0;
		GameObject ui = new GameObject("UIRoot");
		ui.AddComponent<DialogManager>();
		ui.AddComponent<BackGroundAnimation>();
		ui.AddComponent<UIController>();
		ui.AddComponent<SoundManager>();
		GameObject network = new GameObject("Network");
		network.SetActive(false);
		network.AddComponent<Credentials>().m_hostType = Credentials.HostType.LOCAL;
		network.AddComponent<HTTPRequest2>();
		network.AddComponent<WebRequest>();
		network.AddComponent<ApiRequester>();
		network.AddComponent<Drarivan.Networking.HTTP>();
		network.SetActive(true);
		new GameObject("GameController").AddComponent<GameController>().gameObject.SetActive(false);
		GameObject player = new GameObject("PlayerController");
		player.SetActive(false);
		PlayerController playerController = player.AddComponent<PlayerController>();
		playerController.m_ItemList = GameController.sInstance.m_ItemList;
		playerController.m_LvController = GameController.sInstance.m_LevelController;
		player.AddComponent<ShopLevelController>();
		player.AddComponent<FunctionController>();
		player.SetActive(true);
		SaveDataManager.Load(0, true);
		EngineHost.Step();
		WebRequest.sInstance.CreateUserData();
		StepUntil(() => WebRequest.sInstance.m_CreateFlag);
	}

	/// <summary>
	/// The exchange dialog as its prefab holds it: the shelves it scrolls (made from its shelf template, whose
	/// icons come from an icon template), and the detail view of a trade, whose exchange button (number 1) calls
	/// the view's OnPressed. Made from its prefab, it has woken before it is hidden; the templates hold all their
	/// parts.
	/// </summary>
	private static ButtonManager AddExchangeDialog()
	{
		GameObject prefabs = new GameObject("Prefabs");
		prefabs.SetActive(false);
		GameObject icon = new GameObject("Icon");
		icon.transform.parent = prefabs.transform;
		icon.AddComponent<BoxCollider>();
		icon.AddComponent<CommonPrice>();
		CommonIcon commonIcon = icon.AddComponent<CommonIcon>();
		commonIcon.m_Collider = icon.GetComponent<BoxCollider>();
		GameObject shelf = new GameObject("Shelf");
		shelf.transform.parent = prefabs.transform;
		Set(shelf.AddComponent<CommonBadgeShelf>(), "m_IconPrefab", icon);
		for (int depth = 0; depth < 3; depth++)
		{
			foreach (MonoBehaviour part in prefabs.GetComponentsInChildren<MonoBehaviour>(true))
			{
				UIController.MakePlaceholder(part);
			}
		}

		GameObject dialogObject = new GameObject("DialogExchange");
		dialogObject.transform.parent = UIController.sInstance.transform;
		ExchangeDialog dialog = dialogObject.AddComponent<ExchangeDialog>();
		ExchangeScroll scroll = new GameObject("Scroll").AddComponent<ExchangeScroll>();
		scroll.transform.parent = dialogObject.transform;
		Set(scroll, "m_shelfPrefab", shelf);
		ExchangeView view = new GameObject("Detail").AddComponent<ExchangeView>();
		view.transform.parent = dialogObject.transform;
		ButtonManager exchange = new GameObject("ExchangeButton").AddComponent<ButtonManager>();
		exchange.transform.parent = view.transform;
		exchange.ButtonNo = 1;
		exchange.CallBackClass = view.gameObject;
		Set(exchange, "m_ReleasedMethod", "OnPressed");
		Set(dialog, "m_scroll", scroll);
		Set(dialog, "m_detail", view);
		Set(dialog, "m_detailView", view.transform);
		for (int depth = 0; depth < 3; depth++)
		{
			foreach (MonoBehaviour part in dialogObject.GetComponentsInChildren<MonoBehaviour>(true))
			{
				UIController.MakePlaceholder(part);
			}
		}
		dialogObject.SetActive(false);
		return exchange;
	}

	/// <summary>
	/// The exchange the server runs (data/trade.json): exchange 1, paid in eggs; trade 101 gives a white bench
	/// for three eggs, once; trade 102 gives 20 coins for an egg.
	/// </summary>
	private void RunExchange()
	{
		m_Server.SetMaster("trade", System.Text.Json.Nodes.JsonNode.Parse(
			"{\"exchanges\":[{\"id\":1,\"layout\":{\"srcItemID\":101},\"groupList\":[{\"layout\":{\"shelfName\":\"shelf\",\"badgeName\":\"badge\",\"badgeIconName\":\"egg\",\"badgeText\":\"\",\"labelText\":\"\"},\"lineList\":[{\"objList\":["
			+ "{\"id\":101,\"limit\":1,\"layout\":{\"showID\":529},\"itemList\":{\"sourceItems\":[{\"itemID\":101,\"count\":3}],\"destinationItem\":[{\"itemID\":529,\"count\":1}]}},"
			+ "{\"id\":102,\"layout\":{\"showID\":75},\"itemList\":{\"sourceItems\":[{\"itemID\":101,\"count\":1}],\"destinationItem\":[{\"itemID\":75,\"count\":20}]}}"
			+ "]}]}]}]}"));
		// The parameters of the island name the exchange its button opens.
		GameObject button = new GameObject("ExchangeButton");
		button.transform.parent = UIController.sInstance.transform;
		UIController.MakePlaceholder(button.AddComponent<ExchangeButtonManager>());
		UIController.sInstance.SetUIButtonSettings(new ExchangeUIButtonModel { exchangeId = 1 });
	}

	/// <summary>Taps the exchange button and waits for the exchange the server shows.</summary>
	private static ExchangeDialog OpenExchange()
	{
		ExchangeButtonManager.sInstance.OnTap(ExchangeButtonManager.sInstance.GetComponent<ButtonManager>());
		ExchangeDialog dialog = UIController.GetDialog<ExchangeDialog>("DialogExchange");
		StepUntil(() => dialog.gameObject.activeSelf);
		EngineHost.Step(10);
		return dialog;
	}

	/// <summary>Taps the trade's icon on the shelves (false when the shelves hold it not or it cannot be tapped).</summary>
	private static bool TapTrade(ExchangeDialog dialog, int tradeId)
	{
		foreach (CommonIcon icon in dialog.GetComponentsInChildren<CommonIcon>())
		{
			if (icon.GetID() == tradeId && icon.m_Collider.enabled)
			{
				icon.GetComponent<ButtonManager>().OnTouchEndCallBack();
				EngineHost.Step(5);
				return true;
			}
		}
		return false;
	}

	[Fact]
	public void Trade_ExchangesThePlayersItemsForTheReward_AsManyTimesAsTheServerAllows()
	{
		StartDevice();
		ButtonManager exchange = AddExchangeDialog();
		RunExchange();
		PlayerController.SetItemCount(ItemList.EGG, 4);

		ExchangeDialog dialog = OpenExchange();
		Assert.Equal(ItemList.EGG, dialog.GetMainCurrency());
		Assert.True(TapTrade(dialog, 101));
		Assert.True(exchange.transform.parent.gameObject.activeSelf);
		exchange.OnTouchEndCallBack();
		StepUntil(() => PlayerController.GetItemCount(ItemList.EGG) != 4);

		// The eggs are paid, the bench waits in the box, and the trade is used up on the server.
		Assert.Equal(1, PlayerController.GetItemCount(ItemList.EGG));
		Assert.True(PlayerController.InBox(ItemList.WHITEBENCH));
		Assert.Equal(1, m_Server.store.Get(PlayerController.GetUserId()).tradeCounts["101"]);
		EngineHost.Step(5);
		Assert.True(UIController.GetDialog<CommonTextDialog>("DialogCommonText").gameObject.activeSelf);

		// Shown again, the used-up trade cannot be opened; the other one still can, for coins.
		UIController.CloseDialogNonAnimation("DialogCommonText");
		UIController.CloseDialogNonAnimation("DialogExchange");
		EngineHost.Step(10);
		long money = PlayerController.GetMoney();
		dialog = OpenExchange();
		Assert.True(dialog.GetExchangeData(101).isLimit);
		Assert.False(TapTrade(dialog, 101));
		Assert.True(TapTrade(dialog, 102));
		exchange.OnTouchEndCallBack();
		StepUntil(() => PlayerController.GetItemCount(ItemList.EGG) == 0);
		Assert.Equal(money + 20, PlayerController.GetMoney());
	}

	[Fact]
	public void Trade_WithTooFewItemsOrOnceUsedUp_TakesNothing()
	{
		StartDevice();
		ButtonManager exchange = AddExchangeDialog();
		RunExchange();
		PlayerController.SetItemCount(ItemList.EGG, 4);
		ExchangeDialog dialog = OpenExchange();
		Assert.True(TapTrade(dialog, 101));
		exchange.OnTouchEndCallBack();
		StepUntil(() => PlayerController.GetItemCount(ItemList.EGG) == 1);
		int userId = PlayerController.GetUserId();

		// One egg for a three-egg trade: the player is told, and the server is not asked.
		Assert.True(TapTrade(dialog, 101));
		exchange.OnTouchEndCallBack();
		EngineHost.Step(5);
		Assert.True(UIController.GetDialog<CautionDialog>("DialogCaution").gameObject.activeSelf);
		Assert.True(exchange.transform.parent.gameObject.activeSelf);
		Assert.Equal(1, m_Server.store.Get(userId).tradeCounts["101"]);

		// With the eggs, the used-up trade is refused by the server: nothing is taken or given.
		PlayerController.SetItemCount(ItemList.EGG, 10);
		exchange.OnTouchEndCallBack();
		NetworkErrorDialog error = UIController.GetDialog<NetworkErrorDialog>("DialogNetworkError");
		StepUntil(() => error.gameObject.activeSelf);
		Assert.Equal(10, PlayerController.GetItemCount(ItemList.EGG));
		Assert.Equal(1, PlayerController.sInstance.m_BoxItemList2[ItemList.WHITEBENCH]);
		Assert.Equal(1, m_Server.store.Get(userId).tradeCounts["101"]);
	}

	/// <summary>
	/// The seasonal fish book's event as /parameter/get tells it (EventController's and
	/// EventFishDictionarySettings' share of ServerStatusController.SetServerStatus): its name, the records the
	/// server keeps of the player's book, and the seconds it still runs.
	/// </summary>
	private void SetFishBookEvent(string name, string records, float remaining)
	{
		System.Text.Json.Nodes.JsonNode answer = m_Server.Master("parameter");
		answer["EVENT_FISH_DICTIONARY_REMAINING"] = remaining;
		answer["EVENT_FISH_DICTIONARY"] = System.Text.Json.Nodes.JsonNode.Parse("{\"EventName\":\"" + name + "\",\"record\":[" + records + "]}");
		ServerParameterModel parameters = Drarivan.JSONSerializer.Deserialize<ServerParameterModel>(answer.ToJsonString());
		EventController.SetServerEventParameters(parameters);
		EventFishDictionarySettings.I.SetServerEventModel(parameters.EVENT_FISH_DICTIONARY);
	}

	/// <summary>
	/// The event fish book as its prefab holds it: a photo template with its button ("Photo", with its NEW mark),
	/// the fish and the background.
	/// </summary>
	private static EventFishDictionaryDialog AddEventFishBook()
	{
		GameObject dialogObject = new GameObject("DialogEventFishDictionary");
		dialogObject.transform.parent = UIController.sInstance.transform;
		EventFishDictionaryDialog dialog = dialogObject.AddComponent<EventFishDictionaryDialog>();
		GameObject photo = new GameObject("PhotoObject");
		photo.transform.parent = dialogObject.transform;
		GameObject button = new GameObject("Photo");
		button.transform.parent = photo.transform;
		button.AddComponent<ButtonManager>();
		new GameObject("New").transform.parent = button.transform;
		foreach (string part in new string[] { "Fish", "Background" })
		{
			GameObject sprite = new GameObject(part);
			sprite.transform.parent = photo.transform;
			sprite.AddComponent<exSprite>();
		}
		dialog.m_PhotoObject = photo;
		UIController.MakePlaceholder(dialog);
		dialogObject.SetActive(false);
		return dialog;
	}

	private static Transform Photo(EventFishDictionaryDialog book, ItemList fish)
	{
		foreach (Transform photo in book.m_ScrollObj.transform)
		{
			if (photo.name == fish.ToString())
			{
				return photo;
			}
		}
		return null;
	}

	[Fact]
	public void EventFishBook_KeepsTheEventsCatches_ShowsThemNew_AndSendsTheBookToTheServer()
	{
		StartIsland();
		EventFishDictionaryDialog book = AddEventFishBook();
		SetFishBookEvent("SUMMER", string.Empty, 3600f);

		// A sardine is caught during the event (the fishing point records it in the event's book too); a
		// bigger one later keeps the biggest size and counts two.
		FishListParam.InnerClass sardine = FishingController.GetFishParam(ItemList.FISHFISHMAIWASHI);
		EventFishDictionaryController.I.SetFishRecord(sardine, 12.5f, 1);
		EventFishDictionaryController.I.SetFishRecord(sardine, 19f, 1);
		FishingModel.FishRecord record = EventFishDictionaryController.I.GetFishRecord(ItemList.FISHFISHMAIWASHI);
		Assert.Equal(2, record.count);
		Assert.Equal(19f, record.size);
		Assert.True(record.isNew);
		// Over 18 cm: its size goal is reached, waiting for the server to stamp it.
		Assert.Equal(1, record.achieve2_state);
		Assert.True(EventFishDictionaryController.I.HasUnAcceptAchievement());

		// The book shows it, new and in colour; a fish not caught stays dark.
		UIController.OpenDialog("DialogEventFishDictionary");
		EngineHost.Step(30);
		Transform photo = Photo(book, ItemList.FISHFISHMAIWASHI);
		Assert.True(photo.Find("Photo/New").gameObject.activeSelf);
		Assert.Equal(Color.white, photo.Find("Fish").GetComponent<exSprite>().color);
		Transform other = Photo(book, ItemList.FISHFISHSABA);
		Assert.False(other.Find("Photo/New").gameObject.activeSelf);
		Assert.Equal(Color.black, other.Find("Fish").GetComponent<exSprite>().color);

		// Once the fish's page has had its goal stamped, the record goes back into the book and the book to
		// the server, which keeps it for the event.
		record.isNew = false;
		record.achieve2_state = 3;
		EventFishDictionaryController.I.SetFishRecord(record, ItemList.FISHFISHMAIWASHI, true);
		UserState user = m_Server.store.Get(PlayerController.GetUserId());
		StepUntil(() => user.eventFishBooks.ContainsKey("SUMMER"));
		System.Text.Json.Nodes.JsonNode sent = System.Text.Json.Nodes.JsonNode.Parse(user.eventFishBooks["SUMMER"])[0];
		Assert.Equal(GameController.GetItemParam(ItemList.FISHFISHMAIWASHI).ObjectId, (int)sent["id"]);
		Assert.Equal(2, (int)sent["c"]);
		Assert.Equal(3, (int)sent["a2s"]);
		Assert.False(EventFishDictionaryController.I.HasUnAcceptAchievement());
	}

	[Fact]
	public void EventFishBook_BelongsToItsEvent_ComesBackFromTheServer_AndRecordsNothingOnceOver()
	{
		StartIsland();
		FishListParam.InnerClass sardine = FishingController.GetFishParam(ItemList.FISHFISHMAIWASHI);
		// On a new device the book of the running event is the server's.
		SetFishBookEvent("SUMMER", "{\"id\":" + GameController.GetItemParam(ItemList.FISHFISHMAIWASHI).ObjectId + ",\"c\":4,\"s\":15.5,\"a1s\":3}", 3600f);
		FishingModel.FishRecord record = EventFishDictionaryController.I.GetFishRecord(ItemList.FISHFISHMAIWASHI);
		Assert.Equal(4, record.count);
		Assert.Equal(3, record.achieve1_state);

		// A catch goes into it; a new event starts a new book.
		EventFishDictionaryController.I.SetFishRecord(sardine, 10f, 0);
		Assert.Equal(5, EventFishDictionaryController.I.GetFishRecord(ItemList.FISHFISHMAIWASHI).count);
		SetFishBookEvent("AUTUMN", string.Empty, 3600f);
		Assert.Null(EventFishDictionaryController.I.GetFishRecord(ItemList.FISHFISHMAIWASHI));

		// Once the event's time is over, catches are not recorded.
		SetFishBookEvent("AUTUMN", string.Empty, 0f);
		EventFishDictionaryController.I.SetFishRecord(sardine, 10f, 0);
		SetFishBookEvent("AUTUMN", string.Empty, 3600f);
		Assert.Null(EventFishDictionaryController.I.GetFishRecord(ItemList.FISHFISHMAIWASHI));
	}

	[Fact]
	public void FunassyiPear_TakesAFreeCatForANap()
	{
		// The collaboration events themselves are over in this version (EventController says none runs), so
		// what the player keeps of them is their decorations, which the island's cats play with.
		EngineHost.Reset();
		GameObject camera = new GameObject("GameCamera");
		camera.AddComponent<Camera>();
		camera.AddComponent<GameCamera>();
		GameObject island = new GameObject("Island");
		MapController map = island.AddComponent<MapController>();
		GameObject prefab = Resources.Load<GameObject>("ExplorerTests/Drarivan");
		prefab.AddComponent<exSprite>();
		prefab.AddComponent<exSpriteAnimation>();
		prefab.AddComponent<Character>();
		prefab.AddComponent<CharacterAnimeManager>();
		GameController game = new GameObject("GameController").AddComponent<GameController>();
		game.m_CharaAnimeOptionParam = Resources.Load<CharaAnimeOptionParam>("CharaAnimeOptionParam.param");
		game.m_CharaAnimeOptionParamOld = game.m_CharaAnimeOptionParam;
		new GameObject("CatController").AddComponent<CatController>().characterPrefab = prefab;
		ServerStatusController.SetServerTime(1500000000);

		// The pear placed on cell (15, 5): its entry is the next cell to the front right; a short nap, with
		// the lid left open.
		GameObject pearObject = new GameObject("FUNASSYIPEAR2");
		pearObject.transform.parent = island.transform;
		ObjectManager placed = pearObject.AddComponent<ObjectManager>();
		FunassyiPear pear = pearObject.AddComponent<FunassyiPear>();
		Vector3 entry = CharacterStateBase.NormalizePosition(map.GetPositionByCoord(new Vector2Int(16, 5))) - pearObject.transform.localPosition;
		Set(pear, "m_EntryPoint", entry);
		Set(pear, "m_JumpPoint", new Vector3(0f, 0.5f, 0f));
		Set(pear, "m_SleepPoint", new Vector3(0f, 0.6f, 0f));
		Set(pear, "m_ExitPoint", entry);
		Set(pear, "m_JumpRate", -1);
		Set(pear, "m_SleepLibCloseRate", 0);
		Set(pear, "m_CloseMinTime", 1);
		Set(pear, "m_CloseMaxTime", 1);
		UIController.MakePlaceholder(pear);
		EngineHost.Step();
		placed.SetOnMap(new Vector2Int(15, 5));
		placed.SpriteLoad();

		// A free cat walking a few cells away is called over.
		GameObject catObject = (GameObject)UnityEngine.Object.Instantiate(prefab);
		catObject.transform.parent = island.transform;
		catObject.transform.localPosition = CharacterStateBase.NormalizePosition(map.GetPositionByCoord(new Vector2Int(16, 9)));
		Character cat = catObject.GetComponent<Character>();
		cat.RandomMoveSpped = false;
		for (int frame = 0; frame < 30 && !(placed.IsReady() && CatController.IsFree(cat)); frame++)
		{
			EngineHost.Step();
		}
		CatController.GotoFreeCatToDecoparts(placed, true, 1);
		bool inPear = false;
		for (int frame = 0; frame < 20 * 30 && !inPear; frame++)
		{
			EngineHost.Step();
			inPear = cat.State == CharacterState.Decoparts_FunassyiPear;
		}
		Assert.True(inPear);
		Assert.True(pear.IsAllBusy());

		// It jumps in and naps at the pear's sleeping place; meanwhile the pear takes no other cat.
		Vector3 sleepAt = pearObject.transform.localPosition + new Vector3(0f, 0.6f, 0f);
		bool napped = false;
		for (int frame = 0; frame < 20 * 30 && !napped; frame++)
		{
			EngineHost.Step();
			napped = cat.GetComponent<CharacterAnimeManager>().CurrentAnime == CharaAnime.Sleeping
				&& ((Vector2)(cat.transform.localPosition - sleepAt)).sqrMagnitude < 0.0001f;
		}
		Assert.True(napped);
		Assert.Equal(CharacterState.Decoparts_FunassyiPear, cat.State);
		Assert.True(pear.IsAllBusy());
	}
}
