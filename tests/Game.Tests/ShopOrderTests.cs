/*
 * Runs the shop and order flows against a local game server and a hosted engine, then checks the
 * player's coins, items and the characters' states. Each test gets a fresh instance, so the
 * constructor starts its own server on a new temporary folder and builds a small scene of
 * singletons (network, UI root, controllers, a fishing place and a level-10 player); Dispose tears
 * this down again. The hand-built tests add only the objects their flow needs, inject private
 * fields through SetField, and advance time with EngineHost.Step before asserting. The last two
 * tests start a whole island through the host's scene helpers instead.
 */
using System;
using System.IO;
using System.Reflection;
using Drarivan.Networking;
using GameServer;
using UnityEngine;
using Xunit;

/// <summary>
/// Part P11 (customers, orders, shop) as the game joins it: a second-island customer comes by the
/// cruise ship with an order, queues at the shop, is served through the order dialog's items and
/// pays; and an item tapped on the shop's shelves is bought.
/// </summary>
public class ShopOrderTests : IDisposable
{
	/// <summary>
	/// Fixed clock handed to ServerStatusController at the end of the constructor, so
	/// time-dependent game logic sees the same server time in every run.
	/// </summary>
	private const int SERVER_TIME = 1700000000;

	/// <summary>
	/// Per-instance scratch folder; with xUnit creating a new class instance per test, no two tests
	/// share server state.
	/// </summary>
	private readonly string m_Folder;
	private readonly Server m_Server;

	public ShopOrderTests()
	{
		// The "N" format gives the GUID as 32 hex digits without hyphens, so the folder name is
		// unique and path-friendly.
		m_Folder = Path.Combine(Path.GetTempPath(), "ShopOrderTests-" + Guid.NewGuid().ToString("N"));
		// The server keeps its state in a subfolder of the scratch folder and is started before
		// any scene object exists.
		m_Server = new Server(Server.DEFAULT_PORT, Path.Combine(m_Folder, "GameServerState"));
		m_Server.Start();
		// Clears whatever an earlier test left in the engine host before the new scene is built.
		EngineHost.Reset();
		GameObject network = new GameObject("Network");
		// Kept inactive while components are added, so Unity delays their Awake until activation,
		// by which time the host type is already LOCAL.
		network.SetActive(false);
		network.AddComponent<Credentials>().m_hostType = Credentials.HostType.LOCAL;
		network.AddComponent<HTTPRequest2>();
		network.AddComponent<WebRequest>();
		network.SetActive(true);
		GameObject cameraObject = new GameObject("UICamera");
		Camera camera = cameraObject.AddComponent<Camera>();
		GameObject ui = new GameObject("UIRoot");
		ui.AddComponent<DialogManager>();
		ui.AddComponent<BackGroundAnimation>();
		// The UI camera is assigned right after the component is added.
		ui.AddComponent<UIController>().m_UICamera = camera;
		new GameObject("GameController").AddComponent<GameController>();
		new GameObject("AchievementController").AddComponent<AchievementController>();
		new GameObject("FunctionController").AddComponent<FunctionController>();
		new GameObject("SoundManager").AddComponent<SoundManager>();
		new GameObject("GameService").AddComponent<GameService>();
		new GameObject("CatController").AddComponent<CatController>();
		// The island's root, with the fishing place that is still to be built.
		GameController.sInstance.m_Game = new GameObject("Game");
		Transform locater = new GameObject("FishingPointLocater").transform;
		locater.parent = GameController.sInstance.m_Game.transform;
		new GameObject("BrokenFishingPoint").AddComponent<ExtendBuildingObject>().transform.parent = locater;
		GameObject fishingObject = new GameObject("FishingController");
		// Inactive until the private rod repairer is injected, so FishingController's Awake runs
		// with it already set.
		fishingObject.SetActive(false);
		FishingController fishing = fishingObject.AddComponent<FishingController>();
		SetField(fishing, "m_RodRepairer", fishingObject.AddComponent<FishingRodRepairer>());
		fishingObject.SetActive(true);
		GameObject playerObject = new GameObject("PlayerController");
		playerObject.SetActive(false);
		PlayerController player = playerObject.AddComponent<PlayerController>();
		// The player is wired to GameController's item list and level controller before
		// activation, for the same reason.
		player.m_ItemList = GameController.sInstance.m_ItemList;
		player.m_LvController = GameController.sInstance.m_LevelController;
		playerObject.SetActive(true);
		// Level 10 is the upper bound the first test places on an order's minimum level.
		PlayerController.SetLevel(10);
		PlayerController.SetFacilityCount(new int[0]);
		ServerStatusController.SetServerTime(SERVER_TIME);
	}

	public void Dispose()
	{
		// The engine is reset before the server is stopped; the recursive delete then removes the
		// state subfolder as well.
		EngineHost.Reset();
		m_Server.Stop();
		Directory.Delete(m_Folder, true);
	}

	private static void SetField(object target, string name, object value)
	{
		// Looks the field up by name on the runtime type, public or not; a misspelled name makes
		// GetField return null, and the test fails with a NullReferenceException.
		target.GetType().GetField(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).SetValue(target, value);
	}

	private static Transform Point(string name, Vector3 position)
	{
		// A new GameObject has no parent, so the local position set next is also its world
		// position.
		Transform point = new GameObject(name).transform;
		point.localPosition = position;
		return point;
	}

	/// <summary>The second island: its port and ship, the shop's queue, and the customers' controllers.</summary>
	private static CustomerManager BuildSecondIsland()
	{
		// Loads the second island's save before the ship level is set on it.
		SaveDataManager.Load((int)MAP_TYPE.SECOND_MAP, true);
		SaveDataManager.GetSaveData().m_secondIslandData.cruiseShipInfo.cruiseShipLevel = CruiseShipInfo.KIND.LEVEL_01;

		CruiseShipManager ship = new GameObject("CruiseShipManager").AddComponent<CruiseShipManager>();
		ship.PortOutGo = Point("PortOutGo", new Vector3(-4f, -2f, 0f));
		ship.PortOutBack = Point("PortOutBack", new Vector3(-4f, -1f, 0f));
		ship.PortInGo = Point("PortInGo", new Vector3(-5f, -2f, 0f));
		ship.PortInBack = Point("PortInBack", new Vector3(-5f, -1f, 0f));
		ship.PortLine1 = Point("PortLine1", new Vector3(-3f, -3f, 0f));
		ship.PortLine2 = Point("PortLine2", new Vector3(-1f, -3f, 0f));
		// Two queue slots in front of the shop; the first test expects the customer to take slot 0
		// and mark it used.
		GameController.island2StackInfo = new GameController.Island2StackInfo[]
		{
			new GameController.Island2StackInfo { Pos = new Vector3(2f, 1f, 1f), Direction = Character.DIRECTION.Back },
			new GameController.Island2StackInfo { Pos = new Vector3(3f, 1f, 1f), Direction = Character.DIRECTION.Back },
		};

		// Components are added to the loaded prefab asset itself, so every customer instantiated
		// from it carries them.
		GameObject prefab = Resources.Load<GameObject>("ShopOrderTests/Customer");
		prefab.AddComponent<exSprite>();
		prefab.AddComponent<exSpriteAnimation>();
		prefab.AddComponent<CharacterAnimeManager>();
		prefab.AddComponent<Customer>().RandomMoveSpped = false;
		CatController.sInstance.characterPrefab = prefab;

		GameObject lotObject = new GameObject("CustomerLotController");
		CustomerLotController lot = lotObject.AddComponent<CustomerLotController>();
		// The lot controller's parameter assets are private fields, so they are set by reflection.
		SetField(lot, "m_lotParam", Resources.Load<CustomerLotParam>("CustomerLotParam.param"));
		SetField(lot, "m_groupParam", Resources.Load<CustomerGroupParam>("CustomerGroupParam.param"));

		GameObject managerObject = new GameObject("CustomerManager");
		// Stays inactive until every reference below is in place; activation at the end then runs
		// Awake with them set.
		managerObject.SetActive(false);
		CustomerManager manager = managerObject.AddComponent<CustomerManager>();
		manager.customerSettingData = GameController.sInstance.CustomerCatSetting;
		manager.characterPrefab = prefab;
		manager.PortEntrancePosition = Point("PortEntrance", new Vector3(-2f, -1f, 0f)).gameObject;
		manager.CenterParkEntrancePosition = Point("CenterParkEntrance", new Vector3(0f, 0f, 0f)).gameObject;
		manager.CenterParkExitPosition = Point("CenterParkExit", new Vector3(-1f, 0f, 0f)).gameObject;
		// Four container transforms, injected under the manager's private field names.
		foreach (string box in new string[] { "m_WorkingBox", "m_FreeBox", "m_WaitBox", "m_EventBox" })
		{
			SetField(manager, box, new GameObject(box).transform);
		}
		SetField(manager, "m_lotController", lot);
		// The experience star an order's clear sends to the gauge.
		GameObject expStar = Resources.Load<GameObject>("ShopOrderTests/UIExpStar");
		expStar.AddComponent<exSprite>();
		expStar.AddComponent<UIExpStarAnimation>();
		SetField(manager, "m_UIExpPrefab", expStar);
		new GameObject("Experience").AddComponent<Animation>().transform.parent = UIController.sInstance.m_ExperienceGauge.transform;
		// The main camera is assigned before the manager becomes active.
		GameController.sInstance.m_MainCamera = new GameObject("MainCamera").AddComponent<Camera>();
		managerObject.SetActive(true);
		// Starts with empty customer info and an empty list, so no customer exists until a test
		// generates one.
		manager.Load(new CustomerInfo(), new System.Collections.Generic.List<int>());

		new GameObject("CustomerBookManager").AddComponent<CustomerBookManager>();
		new GameObject("WelComeManager").AddComponent<WelComeManager>();
		// One step, so the newly added components run their start-up before the caller uses the
		// manager.
		EngineHost.Step();
		return manager;
	}

	[Fact]
	public void SecondIslandCustomer_ComesByShip_Queues_IsServed_AndPaysCatCoins()
	{
		CustomerManager manager = BuildSecondIsland();
		// It has come once before (its first order was its welcome), so this order brings it straight on.
		CustomerBookManager.sInstance.AddWelcomeOrderCount(Customer.CUSTOMER_ID.PATTERN006);
		// GenerateCustomer returns true once the customer is made; it brings a single default
		// special present.
		Assert.True(manager.GenerateCustomer(-1, Customer.CUSTOMER_ID.PATTERN006, -1,
			new System.Collections.Generic.List<OrderShopModel.SpecialPresent> { new OrderShopModel.SpecialPresent() }));
		OrderShopModel.CustomerData order = manager.GetCustomerData(Customer.CUSTOMER_ID.PATTERN006);
		// The order's row in the second island's order list holds its level limit, coin range and
		// ordered items.
		OrderListIsland2.InnerClass row = GameController.sInstance.OrderListIsland2.GetParam(order.OrderId);
		// The order must be one the level-10 player can receive, and its coin count must lie
		// within the row's range.
		Assert.InRange(row.OrderMinLevel, 1, PlayerController.GetLevel());
		Assert.InRange(order.NyanCoinCount, row.NyanCoinMin, row.NyanCoinMax);

		// It jumps out of the ship, runs to the shop and takes the front of the queue.
		EngineHost.Step(300);
		// After 300 steps the customer is expected to have left the ship and reached the front
		// queue slot.
		Customer customer = manager.GetCustomerID(Customer.CUSTOMER_ID.PATTERN006);
		Assert.NotNull(customer);
		Assert.Equal(CharacterState.Customer_WaitLine, customer.State);
		Assert.Equal(0, customer.Island2StackInfoIndex);
		Assert.True(GameController.island2StackInfo[0].Use);

		// A tap on it opens its order; each ordered item is handed over from the dialog's item buttons.
		customer.TapReaction();
		// Two steps for the order dialog to open after the tap.
		EngineHost.Step(2);
		ShopOrderIsland2Dialog dialog = UIController.sInstance.GetShopOrderIsland2Dialog();
		Assert.Same(order, dialog.GetOrderCat());
		// Coins before serving; the check after the loop expects exactly the order's NyanCoinCount
		// added.
		int coins = PlayerController.GetCatCoin();
		for (int i = 0; i < row.GetItemCount(); i++)
		{
			// Gives one more of each item than ordered, so if 3 are ordered the player holds 4 and
			// should keep 1.
			PlayerController.SetItemCount(row.GetOrderItem(i), row.GetOrderItemCount(i) + 1);
			OrderUserItem button = new GameObject("Item_" + i).AddComponent<OrderUserItem>();
			button.transform.parent = dialog.transform;
			button.SetItemParam(row.GetOrderItem(i), row.GetOrderItemCount(i), i);
			// Runs count + 1 times: for 3 ordered that is 4 presses, one beyond the order, so the
			// later check that only 1 remains shows the extra press takes nothing.
			for (int n = 0; n <= row.GetOrderItemCount(i); n++)
			{
				button.ButtonReleased(null);
			}
		}

		// Served: it pays its cat coins, takes only what it ordered, and goes home.
		Assert.Equal(coins + order.NyanCoinCount, PlayerController.GetCatCoin());
		for (int i = 0; i < row.GetItemCount(); i++)
		{
			Assert.Equal(1, PlayerController.GetItemCount(row.GetOrderItem(i)));
		}
		// Once served, the customer's order data is no longer held by the manager.
		Assert.Null(manager.GetCustomerData(Customer.CUSTOMER_ID.PATTERN006));
		Assert.True(customer.OrderSuccessFlag);
		Assert.Equal(CustomerCatBookSetting.RANK.RANK1, CustomerBookManager.sInstance.GetRank(Customer.CUSTOMER_ID.PATTERN006));
		// Another 300 steps for it to leave: its queue slot is freed and it is back on the ship.
		EngineHost.Step(300);
		Assert.False(GameController.island2StackInfo[0].Use);
		Assert.Equal(CharacterState.Customer_CruiseShipIn, customer.State);
	}

	[Fact]
	public void ShopShelf_TappedTool_IsPaidForInCoinsAndGiven()
	{
		// Loads the first island's save and sets a budget of 500 coins.
		SaveDataManager.Load((int)MAP_TYPE.FIRST_MAP, true);
		PlayerController.SetMoney(500);
		GameController game = GameController.sInstance;
		// Every public GameObject field of GameController whose name ends in "Box" gets a fresh
		// empty object, so none is null when the shelves are built.
		foreach (FieldInfo field in typeof(GameController).GetFields(BindingFlags.Instance | BindingFlags.Public))
		{
			if (field.FieldType == typeof(GameObject) && field.Name.EndsWith("Box"))
			{
				field.SetValue(game, new GameObject(field.Name));
			}
		}
		ShopLevelController shopLevel = new GameObject("ShopLevelController").AddComponent<ShopLevelController>();
		SetField(shopLevel, "param", Resources.Load<ShopLevelParam>("ShopLevelParam.param"));
		ShopLayoutSettings.I.SetServerShopLayoutParameters();

		// The shelves' prefabs, with the parts their art would hold.
		UIController.sInstance.m_UIAtlas = Resources.Load<exAtlas>("ShopOrderTests/UIAtlas");
		GameObject itemPrefab = new GameObject("ShopItem");
		itemPrefab.SetActive(false);
		ShopItem itemTemplate = itemPrefab.AddComponent<ShopItem>();
		UIController.MakePlaceholder(itemTemplate);
		// Reads the template's private option-icon holder, then fills each public field of it with
		// a child object of the item prefab.
		ShopItem.OptionIcon optionIcon = (ShopItem.OptionIcon)typeof(ShopItem).GetField("m_OptionIcon", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(itemTemplate);
		foreach (FieldInfo field in typeof(ShopItem.OptionIcon).GetFields())
		{
			GameObject icon = new GameObject(field.Name);
			icon.transform.parent = itemPrefab.transform;
			field.SetValue(optionIcon, icon);
		}
		// The icon's overlay pictures (a decoration's door, candles, colours).
		exSprite[] overlays = new exSprite[3];
		for (int i = 0; i < overlays.Length; i++)
		{
			overlays[i] = new GameObject("ItemIconOption" + i).AddComponent<exSprite>();
			overlays[i].transform.parent = itemPrefab.transform;
		}
		SetField(itemTemplate, "m_ItemIconOptions", overlays);
		// Includes inactive children; each child whose name begins "NextUnlock" gets a text helper
		// for the unlock level.
		foreach (Transform icon in itemPrefab.GetComponentsInChildren<Transform>(true))
		{
			if (icon.name.StartsWith("NextUnlock"))
			{
				new GameObject("NextUnlockLevelText").AddComponent<TextMeshHelper>().transform.parent = icon;
			}
		}
		GameObject shelfPrefab = new GameObject("ShopShelf");
		shelfPrefab.SetActive(false);
		ShopShelf shelfTemplate = shelfPrefab.AddComponent<ShopShelf>();
		UIController.MakePlaceholder(shelfTemplate);
		UIController.MakePlaceholder(shelfPrefab.GetComponentInChildren<ShopShelfCategoryButton>(true));
		SetField(shelfTemplate, "m_shopItemPrefab", itemPrefab);
		// Every sprite under both prefabs gets a BoxCollider and a MeshRenderer.
		foreach (GameObject prefab in new GameObject[] { itemPrefab, shelfPrefab })
		{
			foreach (exSprite sprite in prefab.GetComponentsInChildren<exSprite>(true))
			{
				sprite.gameObject.AddComponent<BoxCollider>();
				sprite.gameObject.AddComponent<MeshRenderer>();
			}
		}

		GameObject shop = new GameObject("ShelfController");
		shop.SetActive(false);
		ShopShelfController controller = shop.AddComponent<ShopShelfController>();
		// The shelf prefab is injected before activation; the single step then lets the controller
		// build its shelves.
		SetField(controller, "m_ShelfPrefab", shelfTemplate);
		shop.SetActive(true);
		EngineHost.Step();

		// Searches inactive children too; Array.Find returns null when no item has the ax's id,
		// which the next assertion catches.
		ShopItem axe = Array.Find(shop.GetComponentsInChildren<ShopItem>(true), item => item.ItemId == (int)ItemList.AX);
		Assert.NotNull(axe);
		axe.ButtonReleased(new GameObject("AX").AddComponent<ButtonManager>());
		UIController.GetDialog<ShopAkindoDialog>("DialogSHOPAkindo").OnTappedAcceptButton(new GameObject("PurchaseButton").AddComponent<ButtonManager>());
		// The ax's price comes off the 500: at a price of 120, 380 would remain.
		Assert.Equal(500 - GameController.GetCoinPrice(ItemList.AX), PlayerController.GetMoney());
		Assert.Equal(1, PlayerController.GetItemCount(ItemList.AX));

		// Without the coins nothing is given.
		PlayerController.SetMoney(10);
		axe.ButtonReleased(new GameObject("AX").AddComponent<ButtonManager>());
		UIController.GetDialog<ShopAkindoDialog>("DialogSHOPAkindo").OnTappedAcceptButton(new GameObject("PurchaseButton").AddComponent<ButtonManager>());
		// With only 10 coins, the same tap and accept change neither the money nor the ax count.
		Assert.Equal(10, PlayerController.GetMoney());
		Assert.Equal(1, PlayerController.GetItemCount(ItemList.AX));
	}

	[Fact]
	public void FirstIslandOrderCat_TappedAtTheShop_OpensItsOrder()
	{
		SaveDataManager.Load((int)MAP_TYPE.FIRST_MAP, true);
		ShopLevelController shopLevel = new GameObject("ShopLevelController").AddComponent<ShopLevelController>();
		SetField(shopLevel, "param", Resources.Load<ShopLevelParam>("ShopLevelParam.param"));
		// The island's camera and touch, and the order line with the prefabs of its cats.
		Camera camera = new GameObject("GameCamera").AddComponent<Camera>();
		// The camera sits at z = -10 and looks along +z, so characters at z = 0 lie in front of
		// it.
		camera.transform.position = new Vector3(0f, 0f, -10f);
		GameController.sInstance.m_MainCamera = camera;
		TouchController touch = new GameObject("TouchController").AddComponent<TouchController>();
		touch.m_GameController = GameController.sInstance;
		touch.m_GameCamera = camera;
		GameObject catPrefab = Resources.Load<GameObject>("ShopOrderTests/OrderCat");
		catPrefab.AddComponent<OrderIsland1CatManager>();
		GameObject charaPrefab = Resources.Load<GameObject>("ShopOrderTests/OrderCharacter");
		charaPrefab.AddComponent<exSprite>();
		charaPrefab.AddComponent<exSpriteAnimation>();
		// A one-unit collider, so the tap at the character's projected screen point hits it.
		charaPrefab.AddComponent<BoxCollider>().size = new Vector3(1f, 1f, 1f);
		charaPrefab.AddComponent<OrderIsland1Character>();
		GameObject optionPrefab = Resources.Load<GameObject>("ShopOrderTests/OrderCharacterOption");
		GameObject eyelid = new GameObject("MABUTA");
		eyelid.transform.parent = optionPrefab.transform;
		eyelid.AddComponent<exSprite>();
		GameObject lineObject = new GameObject("ShopLineManager");
		// Inactive while the line's private prefabs and positions are injected.
		lineObject.SetActive(false);
		ShopLineManager line = lineObject.AddComponent<ShopLineManager>();
		SetField(line, "m_OrderCatPrefab", catPrefab.GetComponent<OrderIsland1CatManager>());
		SetField(line, "m_OrderCharacterPrefab", charaPrefab.GetComponent<OrderIsland1Character>());
		SetField(line, "m_OrderCharacterOptionPrefab", optionPrefab);
		SetField(line, "m_ForTurnPos", new Vector3(3f, 0f, 0f));
		// One pre-position and one visitor position, so the line has a single place at the shop.
		line.GetType().GetField("m_VisitorPrePosition", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(line, new System.Collections.Generic.List<Vector3> { new Vector3(2f, 0f, 0f) });
		line.GetType().GetField("m_VisitorPosition", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(line, new System.Collections.Generic.List<Vector3> { new Vector3(1f, 0f, 0f) });
		// The three cat lists are created empty before activation.
		line.m_AllCats = new System.Collections.Generic.List<OrderIsland1CatManager>();
		line.m_WaitCats = new System.Collections.Generic.List<OrderIsland1CatManager>();
		line.m_VisitCats = new System.Collections.Generic.List<OrderIsland1CatManager>();
		lineObject.SetActive(true);
		EngineHost.Step();

		// An order cat (sent as Tutorial_Order sends its own) walks up to the shop and waits there.
		OrderIsland1CharaManager cat = line.SetVisitor(line.TutorialSpawnPos, 1, true, null, null, false);
		// 90 steps for the cat to walk from the tutorial spawn point to the shop.
		EngineHost.Step(90);
		Assert.Equal(OrderIsland1Character.State.WAITSHOP, cat.m_Character.CharaState);

		// A tap on it opens its order.
		Vector3 screen = camera.WorldToScreenPoint(cat.m_Character.transform.position);
		EngineHost.Tap(new Vector2(screen.x, screen.y));
		EngineHost.Step(3);
		Assert.Same(cat, UIController.sInstance.GetShopOrderDialog().GetOrderCat());
		// The line serves that cat: its order, its rewards and its leaving.
		Assert.Same(cat, line.m_SelectCat);
		Assert.Equal(1, line.m_SelectOrderId);
	}

	[Fact]
	public void FirstIslandVisitor_WaitingAtTheShop_IsThereAgainAtTheNextStart()
	{
		Host.Scenes.Register();
		IslandUITests.StartIsland();
		LoginBonusTests.CloseStartDialogs();
		// A new player: the first order tutorial's cat comes to the shop (the opening speech tapped through).
		for (int frame = 0; ShopLineManager.sInstance.m_VisitCats.Count == 0 || ShopLineManager.sInstance.m_VisitCats[0].m_Character.CharaState != OrderIsland1Character.State.WAITSHOP; frame++)
		{
			Assert.True(frame < 3000, "no order cat came");
			if (frame % 30 == 29)
			{
				EngineHost.Tap(new Vector2(10f, 10f));
			}
			EngineHost.Step();
		}
		// Its order id and colour are recorded to compare against the cat seen after the restart.
		OrderIsland1CatManager cat = ShopLineManager.sInstance.m_VisitCats[0];
		int orderId = cat.m_OrderId;
		Color color = cat.m_CatLooks.m_Color;

		// The island is saved and started again: the same cat waits at the shop with its order.
		GameController.SaveAll();
		EngineHost.LoadScene(Host.Scenes.SWITCH_ISLAND);
		// Waits until the switch object is gone, a GameController exists again and the save has
		// finished loading.
		for (int frame = 0; UnityEngine.Object.FindObjectOfType<FriendIslandSwitch>() != null || GameController.sInstance == null || !SaveDataManager.LoadFinishFlag; frame++)
		{
			Assert.True(frame < 3000, "the island did not start again");
			EngineHost.Step();
		}
		EngineHost.Step(60);
		// Fetched again from the current ShopLineManager instance after the restart, then compared
		// with the recorded order and colour.
		cat = ShopLineManager.sInstance.m_VisitCats[0];
		Assert.Equal(orderId, cat.m_OrderId);
		Assert.Equal(color, cat.m_CatLooks.m_Color);
		Assert.Equal(OrderIsland1Character.State.WAITSHOP, cat.m_Character.CharaState);
	}

	[Fact]
	public void OrderWithTwoSpecialPresents_ItsInfoPopupShowsEachPresent()
	{
		Host.Scenes.Register();
		IslandUITests.StartIsland();
		LoginBonusTests.CloseStartDialogs();
		// A new player's first order cat comes to the shop (the opening speech tapped through).
		IslandSwitchScene.StepUntil(delegate
		{
			IslandSwitchScene.EndSpeech();
			// Each step first ends any speech, then checks for a visiting cat standing at the
			// shop.
			return ShopLineManager.sInstance.m_VisitCats.Count > 0 && ShopLineManager.sInstance.m_VisitCats[0].m_Character.CharaState == OrderIsland1Character.State.WAITSHOP;
		});
		// The waiting cat brings two special presents (the ax tutorial's guaranteed gift, a static that another test's
		// tutorial may have left on, isn't pending for a new player).
		OrderIsland1CharaManager.m_CertainlyGetSpecialItem = false;
		// The cat's presents are replaced with exactly two, an ax ×3 and a pickax ×5, in that
		// order.
		OrderIsland1CatManager cat = ShopLineManager.sInstance.m_VisitCats[0];
		cat.m_SpecialItemList.Clear();
		cat.m_SpecialItemList.Add(new OrderShopModel.SpecialPresent { ItemId = (int)ItemList.AX, ItemCount = 3 });
		cat.m_SpecialItemList.Add(new OrderShopModel.SpecialPresent { ItemId = (int)ItemList.PICKAX, ItemCount = 5 });
		ShopOrderDialog dialog = UIController.sInstance.GetShopOrderDialog();

		// Its order opens on a tap; the presents' info shows the first present in the first row, the second in the other.
		IslandSwitchScene.EndSpeech();
		Vector3 screen = GameController.sInstance.m_MainCamera.WorldToScreenPoint(cat.m_Character.transform.position);
		EngineHost.Tap(new Vector2(screen.x, screen.y));
		EngineHost.Step(3);
		Assert.Same(cat, dialog.GetOrderCat());
		// Opens the presents' info through the dialog's button named SpecialItemCollider.
		IslandSwitchScene.TapUI(Array.Find(dialog.GetComponentsInChildren<ButtonManager>(), button => button.name == "SpecialItemCollider").transform);
		EngineHost.Step(2);
		Assert.True(dialog.m_SpecialItemInfo.activeSelf);
		Transform first = dialog.m_SpecialItemInfo.transform.Find("Item_0");
		Transform second = dialog.m_SpecialItemInfo.transform.Find("Item_1");
		// The rows follow the list's order: Item_0 shows the first present's count of 3, Item_1
		// the second's count of 5.
		Assert.Equal("3", first.Find("ItemCount").GetComponent<TextMeshHelper>().text);
		Assert.Equal("5", second.Find("ItemCount").GetComponent<TextMeshHelper>().text);
	}
}
