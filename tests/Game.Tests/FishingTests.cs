using System;
using System.IO;
using System.Reflection;
using GameServer;
using UnityEngine;
using Xunit;

/// <summary>
/// Part P10: fishing as the game joins it. A tap on the fishing place sends a free cat there with the
/// equipped rod; a cast with a bait throws the float; a fish taking that bait comes (FishMover2,
/// FishMover5) and bites; the player strikes while its head is in the fight circle (FightController,
/// FishMover7, FishingCircleController) until it is landed; it jumps to the cat and is recorded
/// (FishingController's book record, the item, the experience). A boat repair going on at a load
/// (FisheryController.SetSaveDataToBoatInfo) has a free cat repair it aboard until it is mended
/// (CatController.ResumeBoatRepair, FisheryManager). With no scene or prefab art, the test
/// builds the objects the scene and the prefabs would hold, with the game's own components. On the island as the
/// host program builds it: the fishing tutorial's rod and baits, a rod bought in the shop, and the rod
/// box beside the broken harbour.
/// </summary>
public class FishingTests : IDisposable
{
	private readonly string m_Folder;
	private readonly Server m_Server;
	private Transform m_Prefabs;

	public FishingTests()
	{
		EngineHost.Reset();
		m_Folder = Path.Combine(Path.GetTempPath(), "FishingTests-" + Guid.NewGuid().ToString("N"));
		m_Server = new Server(Server.DEFAULT_PORT, Path.Combine(m_Folder, "GameServerState"));
		m_Server.Start();
		IslandSwitchScene.Register();
	}

	public void Dispose()
	{
		EngineHost.Reset();
		m_Server.Stop();
		Directory.Delete(m_Folder, true);
	}

	/// <summary>A new account at level 30 with three cats and 1,000 coins, the fishery released, its tutorials done but those kept.</summary>
	private static SaveDataModel_2 NewSave(params string[] keep)
	{
		IslandSwitchScene.NewDevice();
		SaveDataModel_2 save = IslandSwitchScene.PastTutorials(keep);
		save.m_commonData.user.level = 30;
		save.m_commonData.user.money = 1000;
		save.m_commonData.user.items = new int[0];
		save.m_commonData.functionNote.data["FISHERY"] = true;
		save.m_firstIslandData.drarivan.total = 3;
		return save;
	}

	private static void TapUI(Transform target)
	{
		IslandSwitchScene.TapUI(target);
		EngineHost.Step(3);
	}

	[Fact]
	public void LetsFishing_GivesItsRodInHandAndItsBaits_SoTheMendedPlaceFishes_AndABaitEndsIt()
	{
		IslandSwitchScene.StartIsland(NewSave("Tutorial_LetsFishing"));
		EngineHost.Step(30);
		IslandSwitchScene.TapOn(FishingController.sInstance.m_BrokenFishingPoint.transform);
		EngineHost.Step(5);
		Assert.Equal(ItemList.FISHROD1, FishingController.GetEquipRod());
		Assert.Equal(10, FishingController.GetRodCount("FISHROD1"));
		Assert.Equal(10, PlayerController.GetItemCount(ItemList.FISHBAIT1));

		FishingController.sInstance.m_BrokenFishingPoint.SkipTime();
		EngineHost.Step(2);
		IslandSwitchScene.TapOn(FishingController.sInstance.m_FishingPoint.transform);
		Assert.True(FishingPoint.IsActive);
		EngineHost.Step(10);
		TapUI(Array.Find(UnityEngine.Object.FindObjectOfType<FishingPopup>().GetComponentsInChildren<ButtonManager>(), b => b.name == "FISHBAIT1").transform);
		Assert.Equal(9, PlayerController.GetItemCount(ItemList.FISHBAIT1));
		EngineHost.Step(5);
		Assert.True(TutorialController.IsTutorialEnd("LetsFishing"));
	}

	[Fact]
	public void RodBoughtInTheShop_IsEquippedFromTheRodBox_WhileTheHarbourIsBroken()
	{
		SaveDataModel_2 save = NewSave();
		save.m_commonData.fishing.brokenInfo.hasExtended = true;
		save.m_commonData.fishing.level = 2;
		save.m_commonData.fishing.useRod = "FISHROD1";
		save.m_commonData.fishing.rod["FISHROD1"] = new FishingModel.RodInfo { isBuy = true, count = 10 };
		IslandSwitchScene.StartIsland(save);
		EngineHost.Step(30);
		IslandSwitchScene.StepUntil(() => ShopLayoutSettings.I.ShopLayoutData.ShopLayoutList != null);
		TapUI(UIController.sInstance.m_ShopIcon.transform);
		// The rod's shelf is the shop's last, out of the view: its item is tapped as the shelf takes it.
		UnityEngine.Object.FindObjectOfType<ShopShelfController>().OnTapItem((int)ItemList.FISHROD2);
		EngineHost.Step(10);
		TapUI(UIController.GetDialog<ShopAkindoDialog>("DialogSHOPAkindo").m_BuyButton.transform);
		Assert.Equal(20, FishingController.GetRodCount("FISHROD2"));
		Assert.Equal(700, PlayerController.GetMoney());
		EngineHost.Step(30);
		TapUI(Array.Find(ShopDialog.sInstance.GetComponentsInChildren<ButtonManager>(), b => b.name == "CloseButton").transform);
		EngineHost.Step(30);

		Assert.True(FisheryController.sInstance.transform.Find("HarborLocator/BrokenFisheryHarbor").gameObject.activeInHierarchy);
		IslandSwitchScene.TapOn(FishingController.sInstance.m_FishingPoint.transform.Find("RodBox"));
		FishingRodDialog dialog = FishingRodDialog.sInstance;
		EngineHost.Step(30);
		Assert.True(UIController.IsDialogOpened(FishingRodDialog.DIALOG_NAME));
		TapUI(dialog.m_Menu.m_FrontPage.Find("Button_1"));
		TapUI(dialog.m_Info.m_EquipButton.transform);
		Assert.Equal(ItemList.FISHROD2, FishingController.GetEquipRod());
	}

	/// <summary>The save with the fishing place repaired and FISHROD1 (10 uses) in hand.</summary>
	private static SaveDataModel_2 RodInHand(SaveDataModel_2 save)
	{
		save.m_commonData.fishing.brokenInfo.hasExtended = true;
		save.m_commonData.fishing.useRod = "FISHROD1";
		save.m_commonData.fishing.rod["FISHROD1"] = new FishingModel.RodInfo { isBuy = true, count = 10 };
		return save;
	}

	/// <summary>A bait cast at the fishing place, and the fight with the fish that bites: the player taps only while the
	/// fish is in the circle (strike) or only while it is out of it.</summary>
	private static void CastAndFight(bool strike)
	{
		PlayerController.AddItemCount(ItemList.FISHBAIT1, 1);
		IslandSwitchScene.EndSpeech();
		IslandSwitchScene.TapOn(FishingController.sInstance.m_FishingPoint.transform);
		EngineHost.Step(10);
		TapUI(Array.Find(UnityEngine.Object.FindObjectOfType<FishingPopup>().GetComponentsInChildren<ButtonManager>(), b => b.name == "FISHBAIT1").transform);
		FishingPoint point = FishingController.sInstance.m_FishingPoint;
		IslandSwitchScene.StepUntil(() => point.state == FishingPoint.State.Fighting);
		while (point.state == FishingPoint.State.Fighting)
		{
			EngineHost.Step();
			FishingCircleController circle = point.GetComponentInChildren<FishingCircleController>();
			if (circle != null && (circle.GetStarCount(FishingController.m_TargetFish.transform) > 0) == strike)
			{
				point.OnTapWater();
			}
		}
	}

	[Fact]
	public void FishGettingAway_AtTheNewRodLevel_BringsTheRodTutorialsToTheirSpeeches()
	{
		SaveDataModel_2 save = RodInHand(NewSave("Tutorial_FishingBuyRod", "Tutorial_FishingBuyBambooRod"));
		save.m_commonData.fishing.level = 2;
		IslandSwitchScene.StartIsland(save);
		EngineHost.Step(30);
		Assert.Equal(FishingController.GetLevel(), FishingController.sInstance.m_TutorialParam.NewRodLevel);
		CastAndFight(false);
		Tutorial_FishingBuyRod buyRod = TutorialController.GetTutorial<Tutorial_FishingBuyRod>();
		Tutorial_FishingBuyBambooRod bambooRod = TutorialController.GetTutorial<Tutorial_FishingBuyBambooRod>();
		IslandSwitchScene.StepUntil(() => buyRod.Progress >= (int)Tutorial_FishingBuyRod.StateList.SPEECH);
		IslandSwitchScene.StepUntil(() => bambooRod.Progress >= (int)Tutorial_FishingBuyBambooRod.StateList.SPEECH);
		Assert.False(FishingPoint.IsActive);
	}

	[Fact]
	public void FishLanded_RaisesTheFishingLevel_WhoseDialogItsCloseButtonClosesAfterItsOpening()
	{
		IslandSwitchScene.StartIsland(RodInHand(NewSave()));
		EngineHost.Step(30);
		FishingController.sInstance.m_FishingExp = FishingController.GetFishingLevelParam(1).Exp - 1;
		CastAndFight(true);
		IslandSwitchScene.StepUntil(() => UIController.IsDialogOpened("DialogLvUpFishing"));
		Assert.Equal(2, FishingController.GetLevel());
		EngineHost.Step(40);
		TapUI(UnityEngine.Object.FindObjectOfType<LvUpFishingDialog>().m_CloseButton);
		IslandSwitchScene.StepUntil(() => !UIController.IsDialogOpened("DialogLvUpFishing"));
	}

	private static void SetField(object target, string name, object value)
	{
		for (Type t = target.GetType(); t != null; t = t.BaseType)
		{
			FieldInfo f = t.GetField(name, BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly);
			if (f != null)
			{
				f.SetValue(target, value);
				return;
			}
		}
		throw new ArgumentException(name);
	}

	private static GameObject Child(string name, Transform parent)
	{
		GameObject go = new GameObject(name);
		go.transform.parent = parent;
		go.transform.localPosition = Vector3.zero;
		return go;
	}

	private static T Child<T>(string name, Transform parent) where T : Component
	{
		return Child(name, parent).AddComponent<T>();
	}

	/// <summary>The UI as the island's scene holds it: its managers, the displays DialogManager finds by name, and
	/// the fishing screen (UI/UIFishingFight) with the texts and gauges its prefab holds.</summary>
	private static void BuildUI(Camera uiCamera)
	{
		GameObject ui = new GameObject("UI");
		ui.AddComponent<DialogManager>();
		ui.AddComponent<BackGroundAnimation>();
		UIController controller = ui.AddComponent<UIController>();
		controller.m_UICamera = uiCamera;
		foreach (string display in new string[] { "Ruby", "Money", "CatCoin", "EventCurrency", "UIUpgradeEvent" })
		{
			Child(display, controller.m_DefaultUI.transform);
		}
		GameObject fight = Child("UIFishingFight", ui.transform);
		GameObject exp = Child("FishingExp", fight.transform);
		Child("FishIcon", exp.transform);
		GameObject gauge = Child("FishGauge", fight.transform);
		Child<exSpriteBorder>("MeterInner", gauge.transform);
		Child("FishIcon", gauge.transform);
		Child("CatIcon", gauge.transform);
		FishingFightUI fightUI = fight.AddComponent<FishingFightUI>();
		fightUI.m_usedMaterial = new Material[0];
		SetField(fightUI, "closeButton", Child("CloseButton", fight.transform));
		SetField(fightUI, "levelText", Child<TextMeshHelper>("Level", exp.transform));
		SetField(fightUI, "expText", Child<TextMeshHelper>("Exp", exp.transform));
		SetField(fightUI, "rankText", Child<TextMeshHelper>("Rank", exp.transform));
		SetField(fightUI, "meterSprite", Child<exSpriteBorder>("Meter", exp.transform));
		fight.SetActive(false);
	}

	/// <summary>A fish as its prefab holds it: movers, its shadow (a skinned picture with bones), its body picture, name plate and ripple.</summary>
	private Fish BuildFishPrefab()
	{
		GameObject root = Child("Fish", m_Prefabs);
		GameObject shadow = Child("Shadow", root.transform);
		shadow.AddComponent<MeshFilter>();
		FishShadowAnimeSprite shadowSprite = shadow.AddComponent<FishShadowAnimeSprite>();
		exAtlas atlas = ScriptableObject.CreateInstance<exAtlas>();
		atlas.elements = new exAtlas.Element[] { new exAtlas.Element() { name = "fish_shadow", coords = new Rect(0f, 0f, 1f, 1f), width = 1f, height = 1f } };
		SetField(shadowSprite, "atlas", atlas);
		SetField(shadowSprite, "textureName", "fish_shadow");
		SetField(shadowSprite, "widthPartition", 2);
		SetField(shadowSprite, "heightPartition", 4);
		FishShadow fishShadow = shadow.AddComponent<FishShadow>();
		Child<TextMeshHelper>("NamePlate", root.transform);
		GameObject ripple = Child("Ripple", root.transform);

		root.AddComponent<LookToFront>();
		root.AddComponent<FishMover2>();
		root.AddComponent<FishMover5>().enabled = false;
		FishMover7 fightMover = root.AddComponent<FishMover7>();
		SetField(fightMover, "rippleParticle", ripple.AddComponent<ParticleEmitter>());
		fightMover.enabled = false;
		FishShake shake = root.AddComponent<FishShake>();
		shake.enabled = false;
		Fish fish = root.AddComponent<Fish>();
		SetField(fish, "body", Child<exSprite>("Body", root.transform));
		fish.shadow = fishShadow;
		SetField(fish, "jump", root.AddComponent<FishJump>());
		SetField(fish, "shake", shake);
		SetField(fish, "ripple", ripple);
		SetField(fish, "anchorDefines", new Fish.AnchorDef[0]);
		return fish;
	}

	/// <summary>The fight circle's prefab: its rings, the point that flies to the gauge, its particles.</summary>
	private FishingCircleController BuildCirclePrefab()
	{
		GameObject root = Child("FishingCircle", m_Prefabs);
		GameObject list = Child("CircleList", root.transform);
		list.AddComponent<Animation>();
		Child("Ring", list.transform);
		GameObject points = Child("Points", root.transform);
		Child("Point", points.transform);
		Child("Circle", root.transform);
		Child<ParticleEmitter>("HitParticle", root.transform);
		FishingCircleController circle = root.AddComponent<FishingCircleController>();
		SetField(circle, "Points", points.transform);
		SetField(circle, "PointObject", Child<PointAnimation>("PointObject", m_Prefabs));
		Type difficultType = typeof(FishingCircleController).GetNestedType("FishDifficult", BindingFlags.NonPublic);
		Array difficults = Array.CreateInstance(difficultType, 1);
		difficults.SetValue(Activator.CreateInstance(difficultType, true), 0);
		SetField(circle, "difficults", difficults);
		circle.extendPointArea = new Vector3[0];
		return circle;
	}

	private static Character CreateCat(Transform island, Vector3 position)
	{
		// Built inactive and then shown, so that it wakes with all its components, as an instantiated prefab does.
		GameObject cat = Child("Cat", island);
		cat.SetActive(false);
		cat.transform.localPosition = position;
		cat.AddComponent<exSpriteAnimation>();
		cat.AddComponent<exSprite>();
		cat.AddComponent<CharacterAccessoryManager>();
		cat.AddComponent<CharacterAnimeManager>();
		Character chara = cat.AddComponent<Character>();
		chara.RandomMoveSpped = false;
		cat.SetActive(true);
		return chara;
	}

	[Fact]
	public void CastHooksAFish_ThatIsStruckLandedAndRecorded()
	{
		m_Prefabs = new GameObject("Prefabs").transform;
		m_Prefabs.gameObject.SetActive(false);
		Camera uiCamera = new GameObject("UICamera").AddComponent<Camera>();
		Camera mainCamera = new GameObject("MainCamera").AddComponent<Camera>();

		// The game's controllers (the game controller without its start-up: no login here, so the server's
		// clock, which the login brings, is set as it would be).
		GameObject gameControllerObject = new GameObject("GameController");
		gameControllerObject.SetActive(false);
		GameController game = gameControllerObject.AddComponent<GameController>();
		game.m_ItemList = Resources.Load<ItemListParam>("ItemListParam.param");
		game.m_CharaAnimeOptionParam = Resources.Load<CharaAnimeOptionParam>("CharaAnimeOptionParam.param");
		game.m_CharaAnimeOptionParamOld = game.m_CharaAnimeOptionParam;
		game.m_MainCamera = mainCamera;
		GameController.sInstance = game;
		ServerStatusController.SetServerTime(1700000000);
		BuildUI(uiCamera);
		new GameObject("SoundManager").AddComponent<SoundManager>();
		new GameObject("AchievementController").AddComponent<AchievementController>();
		GameObject playerObject = new GameObject("PlayerController");
		playerObject.SetActive(false);
		playerObject.AddComponent<PlayerController>().m_ItemList = game.m_ItemList;
		playerObject.SetActive(true);

		// The island's map and its cats' controller; the island with one free cat, and the fishing place with its
		// rod, line, float, fight and fish.
		new GameObject("MapController").AddComponent<MapController>();
		new GameObject("CatController").AddComponent<CatController>().characterPrefab = Child("CatPrefab", m_Prefabs);
		GameObject island = new GameObject("Game");
		Character cat = CreateCat(island.transform, new Vector3(4f, 1f, 0f));
		GameObject locater = Child("FishingPointLocater", island.transform);
		GameObject pointObject = Child("FishingPoint", locater.transform);
		FishingPoint point = pointObject.AddComponent<FishingPoint>();
		point.Routes = new Vector3[] { new Vector3(1f, 0f, 0f) };
		point.fishingPoint = new Vector3(0f, -4f, 0f);
		point.rod = Child<FishingRod>("Rod", pointObject.transform);
		GameObject line = Child("Line", pointObject.transform);
		line.AddComponent<LineRenderer>();
		point.line = line.AddComponent<FishingLine>();
		point.fishingFloat = Child<Float>("Float", pointObject.transform);
		FightController fight = Child<FightController>("Fight", pointObject.transform);
		SetField(fight, "m_CirclePrefab", BuildCirclePrefab());
		SetField(point, "m_FightController", fight);
		SetField(point, "m_FishPrefab", BuildFishPrefab());
		FishPath path = Child<FishPath>("FishPath", pointObject.transform);
		path.Points = new Vector3[] { new Vector3(-2f, -5f, 0f), new Vector3(2f, -5f, 0f) };
		SetField(point, "m_FishPaths", new FishPath[] { path });

		// The angler: level 3, the first rod with ten casts, three baits.
		GameObject fishingObject = new GameObject("FishingController");
		fishingObject.SetActive(false);
		FishingController fishing = fishingObject.AddComponent<FishingController>();
		SetField(fishing, "m_RodRepairer", fishingObject.AddComponent<FishingRodRepairer>());
		fishingObject.SetActive(true);
		fishing.m_FishingLevel = 3;
		fishing.m_RodList.Add("FISHROD1", new FishingModel.RodInfo() { isBuy = true, count = 10 });
		fishing.m_UsingRod = ItemList.FISHROD1;
		EngineHost.Step(2);
		point.Initialize();
		PlayerController.AddItemCount(ItemList.FISHBAIT1, 3);

		// The tap on the fishing place: the cat goes fishing and the fishing UI opens.
		point.OnTap();
		Assert.True(FishingPoint.IsActive);
		Assert.True(FishingPoint.IsEnabledQuitButton());
		Assert.Equal(CharacterState.Fishing2, cat.State);
		EngineHost.Step(2);
		Assert.Equal(1f, cat.transform.localPosition.x, 3);
		Assert.Equal(0f, cat.transform.localPosition.y, 3);

		// The cast uses a bait and one of the rod's casts.
		Assert.True(point.Cast(ItemList.FISHBAIT1));
		Assert.False(point.Cast(ItemList.FISHBAIT1));
		Assert.Equal(2, PlayerController.GetItemCount(ItemList.FISHBAIT1));
		Assert.Equal(9, FishingController.GetRodCount("FISHROD1"));
		Assert.True(FishingController.IsModeFishing());

		// A fish taking that bait comes and bites.
		for (int frame = 0; frame < 30 * 20 && point.state == FishingPoint.State.Fishing; frame++)
		{
			EngineHost.Step();
		}
		Assert.Equal(FishingPoint.State.Fighting, point.state);
		Fish fish = FishingController.m_TargetFish;
		Assert.NotNull(fish);
		Assert.Contains(ItemList.FISHBAIT1, fish.m_FishInfo.Bait);
		Assert.False(FishingPoint.IsEnabledQuitButton());

		// The player strikes whenever the fish's head is in the circle, as one watching the water would (a tap
		// is taken within a frame, as the touch controller takes it, after what the last one made has started).
		for (int frame = 0; frame < 30 * 30 && point.state == FishingPoint.State.Fighting; frame++)
		{
			EngineHost.Step();
			FishingCircleController circle = fight.GetComponentInChildren<FishingCircleController>();
			if (circle != null && circle.GetStarCount(fish.transform) > 0)
			{
				point.OnTapWater();
			}
		}
		Assert.Equal(FishingPoint.State.Catch, point.state);

		// It jumps to the cat and is recorded.
		ItemList caught = fish.m_FishInfo.Name;
		for (int frame = 0; frame < 30 * 3 && point.state == FishingPoint.State.Catch; frame++)
		{
			EngineHost.Step();
		}
		FishingModel.FishRecord record = FishingController.GetFishRecord(caught);
		Assert.NotNull(record);
		Assert.Equal(1, record.count);
		Assert.True(record.isNew);
		Assert.InRange(record.size, fish.m_FishInfo.MinSize, fish.m_FishInfo.MaxSize);
		Assert.Equal(1, PlayerController.GetItemCount(caught));
		Assert.Equal(fish.m_FishInfo.Exp, FishingController.GetExp());
		Assert.Null(FishingController.m_TargetFish);

		// Back to casting. A fish that is never struck gets away, and nothing throws while it goes.
		EngineHost.Step(40);
		Assert.Equal(FishingPoint.State.Ready, point.state);
		int exceptions = 0;
		Application.logMessageReceived += (message, stackTrace, type) =>
		{
			if (type == LogType.Exception)
			{
				exceptions++;
			}
		};
		Assert.True(point.Cast(ItemList.FISHBAIT1));
		for (int frame = 0; frame < 30 * 60 && point.state != FishingPoint.State.Ready; frame++)
		{
			EngineHost.Step();
		}
		Assert.Equal(FishingPoint.State.Ready, point.state);
		Assert.Equal(0, exceptions);

		// Quitting sends the cat back to its walk.
		FishingPoint.Quit();
		Assert.False(FishingPoint.IsActive);
		EngineHost.Step(2);
		Assert.Equal(CharacterState.Walk, cat.State);
	}

	[Fact]
	public void BoatRepairGoingOnAtLoad_ACatRepairsAboardUntilTheBoatIsMended_ThenWalksFreelyAgain()
	{
		GameObject camera = new GameObject("GameCamera");
		camera.AddComponent<Camera>();
		camera.AddComponent<GameCamera>();
		m_Prefabs = new GameObject("Prefabs").transform;
		m_Prefabs.gameObject.SetActive(false);
		GameObject island = new GameObject("Island");
		MapController map = island.AddComponent<MapController>();
		GameObject gameControllerObject = new GameObject("GameController");
		gameControllerObject.SetActive(false);
		GameController game = gameControllerObject.AddComponent<GameController>();
		game.m_ItemList = Resources.Load<ItemListParam>("ItemListParam.param");
		game.m_CharaAnimeOptionParam = Resources.Load<CharaAnimeOptionParam>("CharaAnimeOptionParam.param");
		game.m_CharaAnimeOptionParamOld = game.m_CharaAnimeOptionParam;
		GameController.sInstance = game;
		GameObject playerObject = new GameObject("PlayerController");
		playerObject.SetActive(false);
		playerObject.AddComponent<PlayerController>().m_ItemList = game.m_ItemList;
		playerObject.SetActive(true);
		new GameObject("CatController").AddComponent<CatController>().characterPrefab = Child("CatPrefab", m_Prefabs);
		Character cat = CreateCat(island.transform, CharacterStateBase.NormalizePosition(map.GetPositionByCoord(new Vector2Int(16, 9))));

		// The harbour: its way in from cell (16, 5), and the first boat beside it, with a repair route
		// of a walk to the bow and the place it is mended at.
		Vector3 entry = map.GetPositionByCoord(new Vector2Int(16, 5));
		GameObject harbour = Child("Harbor", island.transform);
		FisheryManager manager = Child<FisheryManager>("FisheryManager", harbour.transform);
		manager.m_EntryCoord = new Vector2Int(16, 5);
		manager.m_BoatRouteParam.entryPoint = entry;
		manager.m_BoatRouteParam.lastPoint = entry + new Vector3(-1f, 0f, 0f);
		FisheryBoat boat = Child<FisheryBoat>("FISHERYBOAT1", manager.transform);
		boat.transform.position = entry + new Vector3(-3f, -1f, 0f);
		boat.m_RepairRoute.actionPoint = new System.Collections.Generic.List<FisheryBoat.RepairPointData>
		{
			new FisheryBoat.RepairPointData(new Vector3(1f, 0f, 0f), FisheryBoat.RepairActionType.Route, false),
			new FisheryBoat.RepairPointData(new Vector3(1f, 0f, 0f), FisheryBoat.RepairActionType.REPAIR, false),
		};
		GameObject fisheryObject = new GameObject("FisheryController");
		fisheryObject.SetActive(false);
		FisheryController fishery = fisheryObject.AddComponent<FisheryController>();
		fishery.m_FisheryManager = manager;
		fisheryObject.SetActive(true);
		for (int frame = 0; frame < 30 && !CatController.IsFree(cat); frame++)
		{
			EngineHost.Step();
		}
		Assert.True(CatController.IsFree(cat));

		// The save holds the boat broken, its repair (600 s) begun nearly that long ago (the game's
		// clock runs with the frames).
		ServerStatusController.SetServerTime(1700000000);
		long start = GameController.GetAfterTime(-590f);
		fishery.SetSaveDataToBoatInfo("FISHERYBOAT1", new System.Collections.Generic.Dictionary<string, FisheryModel.BoatInfo>
		{
			{ "FISHERYBOAT1", new FisheryModel.BoatInfo() { isBuy = true, count = 0, time = start.ToString() } },
		});
		Assert.True(FisheryManager.IsUsingBoatRepairing());

		// A free cat goes on with the repair aboard, hammering at its place, until the boat is mended.
		bool aboard = true;
		bool atRepairPlace = false;
		for (int frame = 0; frame < 30 * 20 && FisheryManager.IsUsingBoatRepairing(); frame++)
		{
			EngineHost.Step();
			if (cat.State == CharacterState.BoatRepair)
			{
				Vector3 onBoat = cat.transform.localPosition - boat.transform.position;
				aboard &= Mathf.Abs(onBoat.y) < 0.001f && onBoat.x > -0.001f && onBoat.x < 1.001f;
				atRepairPlace |= ((Vector2)(onBoat - new Vector3(1f, 0f, 0f))).sqrMagnitude < 0.0001f;
				Assert.True(cat.IsWorking());
			}
		}
		Assert.False(FisheryManager.IsUsingBoatRepairing());
		Assert.True(aboard);
		Assert.True(atRepairPlace);
		Assert.Equal(5, FisheryController.GetUsingBoatCount());

		// Mended: it jumps ashore and goes back to its free walk by the harbour.
		for (int frame = 0; frame < 30 * 15 && cat.State != CharacterState.Walk; frame++)
		{
			EngineHost.Step();
		}
		Assert.Equal(CharacterState.Walk, cat.State);
		Assert.True(((Vector2)(cat.transform.localPosition - entry)).sqrMagnitude < 1f);
	}
}
