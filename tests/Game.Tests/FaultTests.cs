using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Text.Json.Nodes;
using System.Threading;
using GameServer;
using Host;
using UnityEngine;
using Xunit;

/// <summary>
/// Faults found by use, on the island as the host program builds it (its scene builders, loaded
/// under the island switch) against the game-server stand-in on this machine: the second island's opening
/// tutorials with its customer book, the exchange's shortage and its second offer, a felled tree's timber with the
/// explorer open, and the star rock's present dialog.
/// </summary>
public class FaultTests : IDisposable
{
	private readonly string m_Folder;
	private readonly Server m_Server;
	private readonly List<string> m_Exceptions = new List<string>();

	public FaultTests()
	{
		m_Folder = Path.Combine(Path.GetTempPath(), "FaultTests-" + Guid.NewGuid().ToString("N"));
		m_Server = new Server(Server.DEFAULT_PORT, Path.Combine(m_Folder, "GameServerState"));
		m_Server.Start();
		Scenes.Register();
		Application.logMessageReceived += OnLog;
	}

	public void Dispose()
	{
		Application.logMessageReceived -= OnLog;
		// The second island's orders are kept across island loads (a static list): none is left for other tests.
		CustomerManager.customerData.Clear();
		EngineHost.Reset();
		m_Server.Stop();
		Directory.Delete(m_Folder, true);
	}

	private void OnLog(string message, string stackTrace, LogType type)
	{
		if (type == LogType.Exception)
		{
			m_Exceptions.Add(message + "\n" + stackTrace);
		}
	}

	private static void StepUntil(Func<bool> done)
	{
		Stopwatch watch = Stopwatch.StartNew();
		while (!done())
		{
			Assert.True(watch.ElapsedMilliseconds < 30000, "stalled");
			EngineHost.Step();
			Thread.Sleep(1);
		}
	}

	/// <summary>
	/// A new device makes its account and starts on its first island, past the tutorials, with a cat and the objects
	/// (built by the island from the save, out of the host's prefabs), the way the island switch starts it.
	/// </summary>
	private static void StartIsland(int level, params SaveDataModel_2.ObjectData[] objects)
	{
		IslandSwitchScene.ForgetServerClock();
		IslandSwitchScene.NewDevice();
		SaveDataModel_2 save = IslandSwitchScene.PastTutorials();
		save.m_commonData.user.level = level;
		save.m_firstIslandData.objects.AddRange(objects);
		save.m_firstIslandData.drarivan.total = 1;
		IslandSwitchScene.StartIsland(save);
	}

	private static SaveDataModel_2.ObjectData On(ItemList item, int x, int y)
	{
		return new SaveDataModel_2.ObjectData { x = x, y = y, item = (int)item };
	}

	/// <summary>The island's object on its cell, once the island has placed it.</summary>
	private static T Placed<T>(ItemList item, int x, int y) where T : Component
	{
		ObjectManager placed = null;
		StepUntil(() => (placed = Array.Find(GameController.sInstance.m_Game.GetComponentsInChildren<ObjectManager>(), o => o.m_Item == item && o.m_Coord == new Vector2Int(x, y))) != null);
		EngineHost.Step();
		return placed.GetComponent<T>();
	}

	/// <summary>Taps the object on the screen (the island's camera first brought over it).</summary>
	private static void Tap(Transform target)
	{
		Camera camera = GameController.sInstance.m_MainCamera;
		GameCamera.InstantMove(new Vector3(target.position.x, target.position.y, camera.transform.position.z));
		EngineHost.Step();
		Vector3 screen = camera.WorldToScreenPoint(target.position);
		EngineHost.Tap(new Vector2(screen.x, screen.y));
		EngineHost.Step(3);
	}

	/// <summary>The screen's (the UI camera's) object of that name under the root, or null.</summary>
	private static Transform Find(Component root, string name)
	{
		return Array.Find(root.GetComponentsInChildren<Transform>(), t => t.name == name);
	}

	/// <summary>Taps the screen's (the UI camera's) object this many pixels right of and above its point.</summary>
	private static void TapUI(Transform target, float offset = 0f)
	{
		Assert.NotNull(target);
		Vector3 screen = UIController.sInstance.m_UICamera.WorldToScreenPoint(target.position);
		EngineHost.Tap(new Vector2(screen.x + offset, screen.y + offset));
		EngineHost.Step(5);
	}

	/// <summary>
	/// The second island made, the player there (the map change's way): its opening tutorials done up to the
	/// customer book's (Island2_Opening3), whose first customer (PATTERN006) has been served (Island2_Opening1).
	/// </summary>
	private static void StartSecondIsland()
	{
		StartIsland(10);
		SaveDataModel_2 save = SaveDataManager.GetSaveData();
		save.m_commonData.systemData.isCreateSecondMap = true;
		save.m_secondIslandData = new SaveDataModel_2.SecondIslandData();
		save.m_secondIslandData.tutorialEnd.AddRange(new string[] { "Island2_Opening1", "Island2_Opening2", "Island2_Opening4", "Island2_Opening5", "Island2_Opening6", "Island2_Opening7" });
		CustomerBookManager.sInstance.AddClearOrderCount(Customer.CUSTOMER_ID.PATTERN006);
		GameController.SaveAll();
		SaveDataManager.LoadFinishFlag = false;
		GameController.LoadMapNo = 1;
		EngineHost.LoadScene(Scenes.SWITCH_ISLAND);
		StepUntil(() => IslandSwitchScene.IslandLoaded() && PlayerController.sInstance.IsSecondMap());
	}

	/// <summary>Steps frames, a finger on the screen's corner now and then (a tutorial's speech goes on), until done.</summary>
	private static void TalkUntil(Func<bool> done)
	{
		int frame = 0;
		StepUntil(() =>
		{
			if (++frame % 20 == 0)
			{
				EngineHost.Tap(new Vector2(10f, 10f));
			}
			return done();
		});
	}

	private static void TapPhoto(Customer.CUSTOMER_ID customer)
	{
		TapUI(UIController.GetDialog<CustomerBookDialog>("DialogCustomerBook").GetPhotoObject(customer).transform);
	}

	private static void CloseForefront(string name)
	{
		StepUntil(() => UIController.IsDialogOpened(name) && Singleton<DialogManager>.I.ForefrontPanel.GetState() == PanelState.OPENED);
		TapUI(UIController._GetDialog(name).transform.Find("CloseButton"));
	}

	[Fact]
	public void SecondIsland_CustomerBookTutorial_ShowsTheBook_ItsRewardAndPages_ThenTheOrderLineIsOpenAndCustomersCome()
	{
		StartSecondIsland();
		CustomerBookGameObject book = CustomerBookGameObject.sInstance;
		Assert.False(book.m_Book.activeSelf);

		// The tutorial's speech, then the book stands on the island: a tap on it opens it.
		TalkUntil(() => book.m_Book.activeSelf);
		Tap(book.m_Book.transform);
		StepUntil(() => UIController.IsDialogOpened("DialogCustomerBook"));
		// The served customer's photo: its page, and its first rank's reward from the server.
		EngineHost.Step(10);
		TapPhoto(Customer.CUSTOMER_ID.PATTERN006);
		StepUntil(() => UIController.IsDialogOpened("DialogCustomerBookAchieveAccept"));
		Assert.Equal(CustomerCatBookSetting.RANK.RANK1, CustomerBookManager.sInstance.GetReceivedRank(Customer.CUSTOMER_ID.PATTERN006));
		Assert.Contains("6_1", m_Server.store.Get(PlayerController.GetUserId()).customerRanks);

		// The reward and the page closed, another customer's page, then the book closed.
		CloseForefront("DialogCustomerBookAchieveAccept");
		TalkUntil(() => Tutorial_Island2_Opening3.sInstance.Progress == (int)Tutorial_Island2_Opening3.StateList.WAIT_RESHOW_CUSTOMER_BOOK_TOP_1);
		CloseForefront("DialogCustomerBookDetail");
		StepUntil(() => Tutorial_Island2_Opening3.sInstance.Progress == (int)Tutorial_Island2_Opening3.StateList.WAIT_TAP_CUSTOMER_PATTERN015);
		EngineHost.Step(10);
		TapPhoto(Customer.CUSTOMER_ID.PATTERN015);
		TalkUntil(() => Tutorial_Island2_Opening3.sInstance.Progress == (int)Tutorial_Island2_Opening3.StateList.WAIT_RESHOW_CUSTOMER_BOOK_TOP_2);
		CloseForefront("DialogCustomerBookDetail");
		TalkUntil(() => Tutorial_Island2_Opening3.sInstance.Progress == (int)Tutorial_Island2_Opening3.StateList.WAIT_CLOSE_CUSTOMER_BOOK);
		CloseForefront("DialogCustomerBook");

		// The second order line opens and its customers come.
		TalkUntil(() => CustomerManager.sInstance.m_IsSecondOrderLineUnlocked);
		StepUntil(() => CustomerManager.sInstance.GetCustomer().Exists(c => c.State == CharacterState.Customer_WaitLine));
		Assert.Empty(m_Exceptions);
	}

	/// <summary>
	/// A player at level 12, past the tutorials, with one egg, opens the exchange by the island's exchange button
	/// (exchange 1 of the server's data/trade.json, paid in eggs: offer 101 a white bench for three eggs, offer 102
	/// twenty coins for one).
	/// </summary>
	private static ExchangeDialog OpenExchange()
	{
		StartIsland(12);
		PlayerController.SetItemCount(ItemList.EGG, 1);
		BoxCollider button = ExchangeButtonManager.sInstance.GetComponent<BoxCollider>();
		StepUntil(() => button.enabled);
		IslandSwitchScene.TapUI(button.transform);
		StepUntil(() => UIController.IsDialogOpened("DialogExchange"));
		EngineHost.Step(10);
		return UIController.GetDialog<ExchangeDialog>("DialogExchange");
	}

	[Fact]
	public void Exchange_ShortOfItems_SaysHowManyMoreAreNeeded()
	{
		ExchangeDialog dialog = OpenExchange();
		TapUI(Find(dialog, "101"));
		TapUI(Find(dialog, "ExchangeButton"));
		StepUntil(() => UIController.IsDialogOpened("DialogCaution"));
		Assert.Equal("2 more Egg are needed.", UIController.GetDialog<CautionDialog>("DialogCaution").m_MessageText.text);
		Assert.Equal(1, PlayerController.GetItemCount(ItemList.EGG));
	}

	[Fact]
	public void Exchange_ShortOfTwoKindsOfItems_SaysHowManyMoreOfTheFirstAreNeeded()
	{
		// Offer 101 asks two axes as well as its three eggs; the player has none.
		JsonNode trade = m_Server.Master("trade");
		trade["exchanges"][0]["groupList"][0]["lineList"][0]["objList"][0]["itemList"]["sourceItems"].AsArray().Add(JsonNode.Parse("{\"itemID\":31,\"count\":2}"));
		m_Server.SetMaster("trade", trade);
		ExchangeDialog dialog = OpenExchange();
		PlayerController.SetItemCount(ItemList.AX, 0);
		TapUI(Find(dialog, "101"));
		TapUI(Find(dialog, "ExchangeButton"));
		StepUntil(() => UIController.IsDialogOpened("DialogCaution"));
		Assert.Equal("2 more Egg are needed.", UIController.GetDialog<CautionDialog>("DialogCaution").m_MessageText.text);
		Assert.Equal(1, PlayerController.GetItemCount(ItemList.EGG));
		Assert.Empty(m_Exceptions);
	}

	[Fact]
	public void Exchange_SecondOffer_TappedOffItsMiddle_OpensItsDetail_AndExchanges()
	{
		ExchangeDialog dialog = OpenExchange();
		long money = PlayerController.GetMoney();
		// A finger rarely lands on the icon's very middle.
		TapUI(Find(dialog, "102"), 40f);
		TapUI(Find(dialog, "ExchangeButton"));
		StepUntil(() => PlayerController.GetItemCount(ItemList.EGG) == 0);
		Assert.Equal(money + 20, PlayerController.GetMoney());
		Assert.Equal(1, m_Server.store.Get(PlayerController.GetUserId()).tradeCounts["102"]);
	}

	[Fact]
	public void ObstacleTree_FelledWithTheExplorerOpen_FliesItsTimberToTheStorage()
	{
		StartIsland(15, On(ItemList.TREE1, 15, 8));
		ObstacleTreeManager tree = Placed<ObstacleTreeManager>(ItemList.TREE1, 15, 8);
		// The explorer's house stands (its repair unlocks the explorer).
		FunctionController.I.AddUnlockedFunction(FunctionType.EXPLORER);
		StepUntil(() => Character.GetCharaList().Exists(c => c != null && c.State == CharacterState.Walk));
		PlayerController.SetItemCount(ItemList.AX, 1);
		Tap(tree.transform);
		TapUI(Find(UIController.sInstance, "AX"));

		// A cat fells it: its timber's icon flies from the tree to the storage, and is gone there.
		StepUntil(() => UIController.sInstance.m_ShutterIcon.GetComponentInChildren<UICropAnimation>() != null);
		Assert.Equal(1, PlayerController.GetItemCount(ItemList.EXPLORERTIMBER));
		StepUntil(() => tree == null && UIController.sInstance.m_ShutterIcon.GetComponentInChildren<UICropAnimation>() == null);
		Assert.Empty(m_Exceptions);
	}

	[Fact]
	public void StarRock_BrokenForItsPresent_ItsDialogClosesOnceItsEffectsEnd()
	{
		StartIsland(10, On(ItemList.ROCKSTAR, 15, 8));
		RockManager rock = Placed<RockManager>(ItemList.ROCKSTAR, 15, 8);
		PlayerController.SetItemCount(ItemList.PICKAX, 1);
		// A cat walking over the rock takes a tap meant for it: the tap is given again.
		for (int i = 0; i < 5 && Find(UIController.sInstance, "PICKAX") == null; i++)
		{
			Tap(rock.transform);
		}
		TapUI(Find(UIController.sInstance, "PICKAX"));
		Assert.True(rock.m_IsBroken);
		Tap(rock.m_LocalPresent.transform);
		Assert.True(UIController.IsDialogOpened("DialogRockStarItem"));

		// Its effects play as it opens; then its close button, touched off its middle as a finger does, closes it.
		EngineHost.Step(60);
		TapUI(Find(UIController._GetDialog("DialogRockStarItem").transform, "CloseButton"), 20f);
		StepUntil(() => !UIController.IsDialogOpened("DialogRockStarItem"));
	}
}
