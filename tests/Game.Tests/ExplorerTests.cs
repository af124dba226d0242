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
		IslandSwitchScene.NewDevice();
		SaveDataModel_2 save = new SaveDataModel_2();
		save.m_firstIslandData.map.extend_area.AddRange(extendArea);
		IslandSwitchScene.WriteSave(save);
		SaveDataManager.Backup(SaveDataManager.GetAllSaveData());
		IslandSwitchScene.StepUntil(() => !UIController.sInstance.m_NetworkConnectPanel.activeSelf);

		EngineHost.LoadScene(Scenes.SWITCH_ISLAND);
		IslandSwitchScene.StepUntil(IslandSwitchScene.IslandLoaded);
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
	/// A player at level 12, past the tutorials, with four eggs, on the island as the host starts it. Its exchange
	/// button opens the exchange the server's parameters name (exchange 1 of data/trade.json, paid in eggs: trade
	/// 101 gives a white bench for three eggs, once).
	/// </summary>
	private static void StartTrading()
	{
		IslandSwitchScene.NewDevice();
		SaveDataModel_2 save = IslandSwitchScene.PastTutorials();
		save.m_commonData.user.level = 12;
		IslandSwitchScene.StartIsland(save);
		PlayerController.SetItemCount(ItemList.EGG, 4);
	}

	/// <summary>Taps the island's exchange button (once it shows) and waits for the exchange the server shows.</summary>
	private static ExchangeDialog OpenExchange()
	{
		BoxCollider button = ExchangeButtonManager.sInstance.GetComponent<BoxCollider>();
		IslandSwitchScene.StepUntil(() => button.enabled);
		IslandSwitchScene.TapUI(button.transform);
		IslandSwitchScene.StepUntil(() => UIController.IsDialogOpened("DialogExchange"));
		EngineHost.Step(10);
		return UIController.GetDialog<ExchangeDialog>("DialogExchange");
	}

	/// <summary>
	/// Taps the trade's icon on the shelves; its detail's exchange button, or null when the shelves hold no such
	/// icon that can be tapped.
	/// </summary>
	private static Transform TapTrade(ExchangeDialog dialog, int tradeId)
	{
		foreach (CommonIcon icon in dialog.GetComponentsInChildren<CommonIcon>())
		{
			if (icon.GetID() == tradeId && icon.m_Collider.enabled)
			{
				IslandSwitchScene.TapUI(icon.transform);
				EngineHost.Step(5);
				return dialog.GetComponentInChildren<ExchangeView>().transform.Find("ExchangeButton");
			}
		}
		return null;
	}

	[Fact]
	public void ExchangeButton_OpensTheServersExchange_WhoseTradeTakesTheItemsForTheReward()
	{
		StartTrading();
		ExchangeDialog dialog = OpenExchange();
		Assert.Equal(ItemList.EGG, dialog.GetMainCurrency());
		IslandSwitchScene.TapUI(TapTrade(dialog, 101));
		IslandSwitchScene.StepUntil(() => PlayerController.GetItemCount(ItemList.EGG) != 4);

		// The eggs are paid, the bench waits in the box, and the trade is used up on the server.
		Assert.Equal(1, PlayerController.GetItemCount(ItemList.EGG));
		Assert.True(PlayerController.InBox(ItemList.WHITEBENCH));
		Assert.Equal(1, m_Server.store.Get(PlayerController.GetUserId()).tradeCounts["101"]);
		IslandSwitchScene.StepUntil(() => UIController.IsDialogOpened("DialogCommonText"));
	}

	[Fact]
	public void Trade_WithTooFewItemsOrUsedUp_TakesNothing_AndOnceUsedUpCannotBeOpened()
	{
		StartTrading();
		PlayerController.SetItemCount(ItemList.EGG, 1);
		UserState user = m_Server.store.Get(PlayerController.GetUserId());
		ExchangeDialog dialog = OpenExchange();
		Transform exchange = TapTrade(dialog, 101);

		// One egg for a three-egg trade: the player is told, and the server is not asked.
		IslandSwitchScene.TapUI(exchange);
		IslandSwitchScene.StepUntil(() => UIController.IsDialogOpened("DialogCaution"));
		Assert.False(user.tradeCounts.ContainsKey("101"));
		UIController.CloseDialogNonAnimation("DialogCaution");
		EngineHost.Step(5);

		// Made meanwhile on another device, the trade is used up: the server refuses it, nothing is taken or given.
		user.tradeCounts["101"] = 1;
		PlayerController.SetItemCount(ItemList.EGG, 10);
		IslandSwitchScene.TapUI(exchange);
		IslandSwitchScene.StepUntil(() => UIController.IsDialogOpened("DialogNetworkError"));
		Assert.Equal(10, PlayerController.GetItemCount(ItemList.EGG));
		Assert.False(PlayerController.InBox(ItemList.WHITEBENCH));
		Assert.Equal(1, user.tradeCounts["101"]);

		// Shown again, the used-up trade cannot be opened.
		UIController.CloseDialogNonAnimation("DialogNetworkError");
		UIController.CloseDialogNonAnimation("DialogExchange");
		EngineHost.Step(10);
		dialog = OpenExchange();
		Assert.True(dialog.GetExchangeData(101).isLimit);
		Assert.Null(TapTrade(dialog, 101));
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
		EventFishDictionaryDialog book = UIController.GetDialog<EventFishDictionaryDialog>("DialogEventFishDictionary");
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
		IslandSwitchScene.StepUntil(() => user.eventFishBooks.ContainsKey("SUMMER"));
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
