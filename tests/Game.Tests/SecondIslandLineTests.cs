using System;
using System.Collections.Generic;
using System.IO;
using GameServer;
using UnityEngine;
using Xunit;

/// <summary>
/// The second island's tutorial line, on the island as the host program builds it (its scene builders,
/// loaded under the island switch) against the game-server stand-in on this machine: the second island's shop shows
/// its building shelf, the ship's extension on it, to the tutorials that send the player there; the tram's tutorial and the second island's opening taken
/// up again at the next start; the donut step's popup and the tram's map change on the second island.
/// </summary>
public class SecondIslandLineTests : IDisposable
{
	private readonly string m_Folder;
	private readonly Server m_Server;
	private readonly List<string> m_Exceptions = new List<string>();

	public SecondIslandLineTests()
	{
		m_Folder = Path.Combine(Path.GetTempPath(), "SecondIslandLineTests-" + Guid.NewGuid().ToString("N"));
		m_Server = new Server(Server.DEFAULT_PORT, Path.Combine(m_Folder, "GameServerState"));
		m_Server.Start();
		IslandSwitchScene.Register();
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

	/// <summary>A level-100 player's first island, past its tutorials but those kept, with coins.</summary>
	private static void StartFirstIsland(params string[] keep)
	{
		StartFirstIsland(null, 0, keep);
	}

	/// <summary>The same, the line's tutorial taken up at that step.</summary>
	private static void StartFirstIsland(string line, int step, params string[] keep)
	{
		IslandSwitchScene.ForgetServerClock();
		IslandSwitchScene.NewDevice();
		if (line != null)
		{
			// The first island's key (TutorialSaveManager's), whichever island an earlier test's save stood on.
			PlayerPrefs.SetInt("TutorialSubState_" + MAP_TYPE.FIRST_MAP + "_" + line, step);
		}
		SaveDataModel_2 save = IslandSwitchScene.PastTutorials(keep);
		save.m_commonData.user.level = 100;
		save.m_commonData.user.money = 50000;
		save.m_firstIslandData.drarivan.total = 1;
		IslandSwitchScene.StartIsland(save);
	}

	/// <summary>The second island made, the player taken there (the map change's way), the tutorials named done.</summary>
	private static void GoToSecondIsland(params string[] done)
	{
		SaveDataModel_2 save = SaveDataManager.GetSaveData();
		save.m_commonData.systemData.isCreateSecondMap = true;
		save.m_secondIslandData = new SaveDataModel_2.SecondIslandData();
		save.m_secondIslandData.tutorialEnd.AddRange(done);
		Restart(MAP_TYPE.SECOND_MAP);
	}

	/// <summary>The game saved and started again on that island.</summary>
	private static void Restart(MAP_TYPE map)
	{
		GameController.SaveAll();
		Load(map);
	}

	/// <summary>The game started on that island from its save (as a new process: the server's clock asked again).</summary>
	private static void Load(MAP_TYPE map)
	{
		SaveDataManager.LoadFinishFlag = false;
		GameController.LoadMapNo = (int)map;
		IslandSwitchScene.ForgetServerClock();
		EngineHost.LoadScene(IslandSwitchScene.SWITCH);
		IslandSwitchScene.StepUntil(() => IslandSwitchScene.IslandLoaded() && PlayerController.sInstance.GetMapType() == map);
		LoginBonusTests.CloseStartDialogs();
	}

	/// <summary>Steps frames, a finger on the screen's corner now and then (a tutorial's speech goes on), until done.</summary>
	private static void TalkUntil(Func<bool> done)
	{
		int frame = 0;
		IslandSwitchScene.StepUntil(() =>
		{
			if (++frame % 20 == 0)
			{
				EngineHost.Tap(new Vector2(10f, 10f));
			}
			return done();
		});
	}

	[Fact]
	public void SecondIsland_CruiseShipTutorial_FindsTheShipsExtensionOnTheShopsBuildingShelf()
	{
		StartFirstIsland();
		GoToSecondIsland("Island2_Opening1", "Island2_Opening2", "Island2_Opening3", "Island2_Opening4", "Island2_Opening5",
			"Island2_Opening6", "Island2_Opening7", "Island2Start5", "UnlockIsland2OrderList");

		// 3,000 cat coins earned by the orders: the merchant's speeches, then the shop's button.
		PlayerController.AddCatCoin(3000, "order");
		Tutorial_Island2_CruiseShip tutorial = null;
		TalkUntil(() => (tutorial = UnityEngine.Object.FindObjectOfType<Tutorial_Island2_CruiseShip>()) != null
			&& tutorial.Progress == (int)Tutorial_Island2_CruiseShip.StateList.WAIT_TAP_SHOP_BUTTON);

		// The shop opened by its button: the ship's extension is on the second island's building shelf.
		IslandSwitchScene.TapUI(UIController.sInstance.m_ShopIcon.transform);
		IslandSwitchScene.StepUntil(() => tutorial.Progress == (int)Tutorial_Island2_CruiseShip.StateList.WAIT_TAP_SHOP_ITEM);
		EngineHost.Step(5);
		Transform extension = TutorialUtility.GetItemOnShop(ItemList.CRUISESHIP_EXTEND.ToString());
		Assert.NotNull(extension);
		Assert.Empty(m_Exceptions);
	}

	[Fact]
	public void TramTutorial_TakenUpAgainAtItsTramStep_PointsAtTheTram_AndATapGoesOn()
	{
		// The tram's telop said before the last quit: the tutorial waits for a tap on the tram.
		StartFirstIsland("LetsIsland2", (int)Tutorial_LetsIsland2.StateList.WAIT_TAP_TRAM_BEFORE_REPAIR, "Tutorial_LetsIsland2");
		Tutorial_LetsIsland2 tutorial = null;
		IslandSwitchScene.StepUntil(() => (tutorial = UnityEngine.Object.FindObjectOfType<Tutorial_LetsIsland2>()) != null);
		EngineHost.Step(5);
		TramController tram = MapController.sInstance.m_tramObject;
		Assert.Empty(m_Exceptions);
		Assert.Same(tram.transform, tutorial.line.GetGameArrow().arrow.transform.parent);

		Tutorial_LetsIsland2.OnTappedTram();
		EngineHost.Step(2);
		Assert.Equal((int)Tutorial_LetsIsland2.StateList.WAIT_REPAIR_TRAM, tutorial.Progress);
	}

	[Fact]
	public void SecondIslandOpening_RestartedWhileItsCustomerWaits_TheCustomerIsBack_AndTheTutorialPointsAtIt()
	{
		StartFirstIsland();
		GoToSecondIsland();
		Tutorial_Island2_Opening1 tutorial = null;
		TalkUntil(() => (tutorial = UnityEngine.Object.FindObjectOfType<Tutorial_Island2_Opening1>()) != null
			&& tutorial.Progress == (int)Tutorial_Island2_Opening1.StateList.WAIT_TAP_CUSTOMER);

		// Started again as a new process (its list of orders empty): the save brings the customer back.
		GameController.SaveAll();
		CustomerManager.customerData = new List<OrderShopModel.CustomerData>();
		Load(MAP_TYPE.SECOND_MAP);
		IslandSwitchScene.StepUntil(() => (tutorial = UnityEngine.Object.FindObjectOfType<Tutorial_Island2_Opening1>()) != null && tutorial.Progress >= 0);
		EngineHost.Step(5);
		Assert.Equal((int)Tutorial_Island2_Opening1.StateList.WAIT_TAP_CUSTOMER, tutorial.Progress);
		Customer customer = CustomerManager.sInstance.GetCustomerID(Customer.CUSTOMER_ID.PATTERN006);
		Assert.NotNull(customer);
		Assert.Same(customer.transform, tutorial.line.GetGameArrow().arrow.transform.parent);
		Assert.Empty(m_Exceptions);
	}
	/// <summary>The second island's tutorials all done but those named.</summary>
	private static readonly string[] SECOND_ISLAND_TUTORIALS = { "Island2_Opening1", "Island2_Opening2", "Island2_Opening3",
		"Island2_Opening4", "Island2_Opening5", "Island2_Opening6", "Island2_Opening7", "Island2Start5", "UnlockIsland2OrderList",
		"Island2_CruiseShip", "Island2_MakeoverShop", "Island2_DressMaker", "Island2_NewCat", "Island2_Tram" };

	private static string[] SecondIslandTutorialsBut(string kept)
	{
		return Array.FindAll(SECOND_ISLAND_TUTORIALS, name => name != kept);
	}

	[Fact]
	public void SecondIslandShop_ShowsTheDressmaker_AndTheShipsExtensionTapped_OpensItsBuyDialog()
	{
		StartFirstIsland();
		GoToSecondIsland(SECOND_ISLAND_TUTORIALS);
		IslandSwitchScene.TapUI(UIController.sInstance.m_ShopIcon.transform);
		EngineHost.Step(10);

		// The dressmaker the merchant sends the player to build (AKINDOSPEECH54: "Look in the shop").
		Assert.NotNull(TutorialUtility.GetItemOnShop(ItemList.DRESSMAKER.ToString()));
		// The ship's extension tapped: its buy dialog, its picture the ship's.
		UnityEngine.Object.FindObjectOfType<ShopShelfController>().OnTapItem((int)ItemList.CRUISESHIP_EXTEND);
		EngineHost.Step(10);
		Assert.Empty(m_Exceptions);
		Assert.True(UIController.GetDialog<ShopAkindoDialog>("DialogSHOPAkindo").gameObject.activeInHierarchy);
	}

	[Fact]
	public void SecondIslandOrders_AtLevel100_SomeAsksForADonut_AsTheOpeningsDonutStepWaitsFor()
	{
		StartFirstIsland();
		OrderListIsland2.InnerClass[] orders = GameController.sInstance.OrderListIsland2.Param;
		bool donut = false;
		for (int i = 0; i < 300 && !donut; i++)
		{
			OrderListIsland2.InnerClass order = orders[OrderUtilIsland2.sInstance.GetOrderId(Customer.CUSTOMER_ID.PATTERN001)];
			donut = order.GetOrderItem(0) == ItemList.DONUTCLULLER || order.GetOrderItem(1) == ItemList.DONUTCLULLER;
		}
		Assert.True(donut);
	}

	[Fact]
	public void DonutTutorial_ItsArrowsButtonTapped_ShowsTheCrullerAndItsMaterials_AndMakesIt()
	{
		StartFirstIsland();
		PlayerController.SetItemCount(ItemList.WHEAT, 2);
		PlayerController.SetItemCount(ItemList.EGG, 1);
		// The donut shop built, a cat to work it: the opening's donut step says so, then waits for its popup.
		PlayerPrefs.SetInt("TutorialSubState_" + MAP_TYPE.SECOND_MAP + "_Island2Opening", (int)Tutorial_Island2_Opening5.StateList.SPEECH59);
		SaveDataModel_2 save = SaveDataManager.GetSaveData();
		save.m_commonData.systemData.isCreateSecondMap = true;
		save.m_secondIslandData = new SaveDataModel_2.SecondIslandData();
		save.m_secondIslandData.tutorialEnd.AddRange(SecondIslandTutorialsBut("Island2_Opening5"));
		save.m_secondIslandData.objects.Add(new SaveDataModel_2.ObjectData { x = 16, y = 16, item = (int)ItemList.DONUTSHOP });
		save.m_secondIslandData.drarivan.total = 1;
		Restart(MAP_TYPE.SECOND_MAP);
		Tutorial_Island2_Opening5 tutorial = null;
		TalkUntil(() => (tutorial = UnityEngine.Object.FindObjectOfType<Tutorial_Island2_Opening5>()) != null
			&& tutorial.Progress == (int)Tutorial_Island2_Opening5.StateList.WAIT_OPEN_POPUP);
		ProcessingFacilityManager shop = TutorialUtility.GetDonutShop().GetComponent<ProcessingFacilityManager>();
		IslandSwitchScene.TapOn(shop.transform);
		Assert.Equal((int)Tutorial_Island2_Opening5.StateList.WAIT_CREATE1, tutorial.Progress);

		// The arrow's button (Button_0), in front of the ruby icon: the cruller, its name and materials shown.
		ProcessingFacilityUI popup = ProcessingFacilityUI.sInstance;
		IslandSwitchScene.TapUI(popup.m_MenuItemButton[0].transform);
		EngineHost.Step(2);
		Assert.Equal((int)Tutorial_Island2_Opening5.StateList.WAIT_CREATE2, tutorial.Progress);
		ProcessingFacilityUI.Informations goods = popup.m_Infos[(int)ProcessingFacilityUI.CREATE_BUTTON_ID.FACILITY];
		Assert.Equal("Cruller", goods.m_TargetName.text);
		Assert.Equal("2", goods.m_Material[0].transform.Find("Number").GetComponent<TextMeshHelper>().text);
		IslandSwitchScene.TapUI(popup.transform.Find("CookButton"));
		EngineHost.Step(2);
		Assert.True(shop.IsCreatingItem(ItemList.DONUTCLULLER));
		Assert.Empty(m_Exceptions);
	}

	[Fact]
	public void SecondIsland_TheTramTapped_OffersTheRide_AndAsksItsQuestion()
	{
		StartFirstIsland();
		GoToSecondIsland(SECOND_ISLAND_TUTORIALS);
		// The first island's broken explorer cave is not on the second island.
		Assert.Null(GameObject.Find("BrokenCave"));
		IslandSwitchScene.TapOn(MapController.sInstance.m_tramObject.transform);
		EngineHost.Step(10);
		Assert.True(UIController.IsDialogOpened("DialogMapChange"));
		Assert.Equal("Go to the other island?", UIController._GetDialog("DialogMapChange").transform.Find("titleText").GetComponent<TextMeshHelper>().text);
	}
}
