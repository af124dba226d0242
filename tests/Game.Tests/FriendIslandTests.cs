using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Threading;
using Drarivan.Models;
using Drarivan.Networking;
using GameServer;
using UnityEngine;
using Xunit;

/// <summary>
/// Part P09: visiting a friend's island, as the game joins it: FriendIslandController.MoveIsland loads the
/// SwitchFriendIsland scene, whose FriendIslandSwitch fetches the friend's save from the game-server
/// stand-in and starts the island scene on it; BackToHome brings the player's own island back. Each user
/// is a device of its own (an engine reset: no session cookie, no prefs).
/// </summary>
public class FriendIslandTests : IDisposable
{
	private readonly string m_Folder;
	private readonly Server m_Server;

	public FriendIslandTests()
	{
		m_Folder = Path.Combine(Path.GetTempPath(), "FriendIslandTests-" + Guid.NewGuid().ToString("N"));
		m_Server = new Server(Server.DEFAULT_PORT, m_Folder);
		m_Server.Start();
		IslandSwitchScene.Register();
	}

	public void Dispose()
	{
		EngineHost.Reset();
		SaveDataManager.SetFriendSaveData(false);
		m_Server.Stop();
		Directory.Delete(m_Folder, true);
	}

	private static void StepUntil(Func<bool> done)
	{
		Stopwatch watch = Stopwatch.StartNew();
		while (!done() && watch.ElapsedMilliseconds < 20000)
		{
			EngineHost.Step();
			Thread.Sleep(5);
		}
		Assert.True(done());
	}

	/// <summary>An item's prefab: the blank asset the engine gives for it, with the components the game's prefab has.</summary>
	private static void Prefab(ItemList item)
	{
		GameObject prefab = (GameObject)Resources.Load(item.ToString());
		if (prefab.GetComponent<ObjectManager>() == null)
		{
			prefab.AddComponent<ObjectManager>().m_SideDiamond = 1;
			prefab.AddComponent<MeshCollider>();
		}
	}

	/// <summary>
	/// A new device makes its account (/user/create) and plays an island that holds item on cell; the save is
	/// backed up to the server (/save/backupdivided).
	/// </summary>
	private static int NewPlayer(ItemList item, Vector2Int cell)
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
		save.m_firstIslandData.objects.Add(new SaveDataModel_2.ObjectData { x = cell.x, y = cell.y, item = (int)item });
		SaveDataManager.WriteStringData(Drarivan.JSONSerializer.Serialize(save.m_commonData), new List<UserBackupIslandModel>
		{
			new UserBackupIslandModel { islandId = 1, data = Drarivan.JSONSerializer.Serialize(save.m_firstIslandData) },
		});
		PrefsAccessor.SetFirstActive(true);
		SaveDataManager.Backup(SaveDataManager.GetAllSaveData());
		StepUntil(() => !UIController.sInstance.m_NetworkConnectPanel.activeSelf);
		return PlayerController.GetUserId();
	}

	/// <summary>The island shows item on cell (decorations are placed over the frames after the start).</summary>
	private static bool OnIsland(ItemList item, Vector2Int cell)
	{
		EngineHost.Step(5);
		return Array.Exists(GameController.sInstance.m_Game.GetComponentsInChildren<ObjectManager>(), o => o.m_Item == item && o.m_Coord == cell);
	}

	[Fact]
	public void VisitAFriendsIsland_ShowsTheirSave_AndBackHomeTheOwnIslandIsIntact()
	{
		Vector2Int friendCell = new Vector2Int(15, 5);
		Vector2Int myCell = new Vector2Int(14, 4);
		int friendId = NewPlayer(ItemList.TULIP, friendCell);
		int myId = NewPlayer(ItemList.WHITEBENCH, myCell);
		Prefab(ItemList.TULIP);
		Prefab(ItemList.WHITEBENCH);

		// The player's own island, loaded the way the island switch loads it.
		EngineHost.LoadScene(IslandSwitchScene.SWITCH);
		StepUntil(IslandSwitchScene.IslandLoaded);
		Assert.False(FriendIslandController.In());
		Assert.True(OnIsland(ItemList.WHITEBENCH, myCell));

		// To the friend's island: its save (fetched from the server) is the one built.
		FriendListDetailModel detail = new FriendListDetailModel { userId = friendId, name = "friend" };
		FriendIslandController.MoveIsland(friendId.ToString(), detail, false);
		EngineHost.Step();
		StepUntil(IslandSwitchScene.IslandLoaded);
		Assert.True(FriendIslandController.In());
		Assert.True(SaveDataManager.IsFriendSaveData());
		Assert.Equal(friendId, FriendIslandController.GetFriendUserId());
		Assert.True(OnIsland(ItemList.TULIP, friendCell));
		Assert.False(OnIsland(ItemList.WHITEBENCH, myCell));
		Assert.Equal(myId, PlayerController.GetUserId());

		// Nothing of the friend's island is saved as the player's; the player's own waits aside.
		GameController.SaveAll();
		Assert.Contains(FriendIslandController.GetMyIslandData().m_firstIslandData.objects, o => o.item == (int)ItemList.WHITEBENCH);

		// Back home: the player's own island, as it was saved.
		FriendIslandController.BackToHome();
		EngineHost.Step();
		StepUntil(IslandSwitchScene.IslandLoaded);
		Assert.False(FriendIslandController.In());
		Assert.Equal(0, FriendIslandController.GetFriendUserId());
		Assert.True(OnIsland(ItemList.WHITEBENCH, myCell));
		Assert.False(OnIsland(ItemList.TULIP, friendCell));
		Dictionary<Vector2Int, int> saved = SaveDataManager.GetObjectList(MAP_TYPE.FIRST_MAP);
		Assert.Equal((int)ItemList.WHITEBENCH, saved[myCell]);
		Assert.False(saved.ContainsKey(friendCell));
	}
}

/// <summary>
/// The scenes of the island switch as the tests lay them out (no scene files exist): SwitchFriendIsland
/// holds the services the client talks to the server with (Credentials set to LOCAL, on a root of their
/// own, since the loader goes when the island is up) and FriendIslandSwitch with its loading meter;
/// game_newIsland, loaded under it, holds the island: its camera, UI, the game's controllers and the
/// island's boxes, laid out as the island scene has them.
/// </summary>
internal static class IslandSwitchScene
{
	public const string SWITCH = "SwitchFriendIsland";
	public const string ISLAND = "game_newIsland";

	private const BindingFlags FIELDS = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;

	public static void Register()
	{
		EngineHost.RegisterScene(SWITCH, Switch);
		EngineHost.RegisterScene(ISLAND, Island);
	}

	/// <summary>The switch scene has gone and the island it loaded has started.</summary>
	public static bool IslandLoaded()
	{
		return UnityEngine.Object.FindObjectOfType<FriendIslandSwitch>() == null && GameController.sInstance != null && SaveDataManager.LoadFinishFlag;
	}

	private static void Set(object target, string name, object value)
	{
		target.GetType().GetField(name, FIELDS).SetValue(target, value);
	}

	private static T Child<T>(GameObject parent, string name) where T : Component
	{
		GameObject child = new GameObject(name);
		child.transform.parent = parent.transform;
		return child.AddComponent<T>();
	}

	private static void Switch()
	{
		GameObject services = new GameObject("Services");
		services.SetActive(false);
		services.AddComponent<Credentials>().m_hostType = Credentials.HostType.LOCAL;
		services.AddComponent<Drarivan.Networking.HTTP>();
		services.AddComponent<ApiRequester>();
		services.AddComponent<CookieManager>();
		services.AddComponent<HTTPRequest2>();
		services.AddComponent<WebRequest>();
		services.AddComponent<ServerStatusController>();
		services.SetActive(true);

		// The meter stands apart and is made first, so that it wakes (its blank parts made) before the
		// loader that sets it.
		LoadingMeter meter = new GameObject("LoadingMeter").AddComponent<LoadingMeter>();
		GameObject root = new GameObject("SwitchFriendIsland");
		root.AddComponent<BackGroundAnimation>();
		Camera camera = Child<Camera>(root, "LoadCamera");
		ShootingStarManager stars = Child<ShootingStarManager>(root, "ShootingStars");
		stars.gameObject.AddComponent<ScreenPlacement>().m_Camera = camera;
		stars.emit = false;
		FriendIslandSwitch loader = root.AddComponent<FriendIslandSwitch>();
		Set(loader, "useMaterials", new Material[0]);
		Set(loader, "loadingMeter", meter);
		Set(loader, "shootingStar", stars);
		Set(loader, "m_loadCamera", camera);
	}

	private static void Island()
	{
		Camera camera = new GameObject("Main Camera").AddComponent<Camera>();
		camera.gameObject.AddComponent<GameCamera>();
		camera.transform.position = GameCamera.POSITION_DEFAULT;

		Camera uiCamera = new GameObject("UICamera").AddComponent<Camera>();
		GameObject ui = new GameObject("UI");
		ui.SetActive(false);
		ui.AddComponent<DialogManager>();
		ui.AddComponent<BackGroundAnimation>();
		UIController controller = ui.AddComponent<UIController>();
		controller.m_UICamera = uiCamera;
		controller.m_DefaultUI = Child<Transform>(ui, "DefaultUI").gameObject;
		foreach (string display in new string[] { "Ruby", "Money", "CatCoin", "EventCurrency", "UIUpgradeEvent" })
		{
			Child<Transform>(controller.m_DefaultUI, display);
		}
		ui.SetActive(true);

		GameObject controllers = new GameObject("GameController");
		controllers.SetActive(false);
		GameController game = controllers.AddComponent<GameController>();
		PlayerController player = controllers.AddComponent<PlayerController>();
		player.m_ItemList = Resources.Load<ItemListParam>("ItemListParam.param");
		player.m_LvController = Resources.Load<LevelController>("LevelController.param");
		controllers.AddComponent<FunctionController>();
		controllers.AddComponent<SoundManager>();
		controllers.AddComponent<GameService>();
		controllers.AddComponent<AchievementController>();
		controllers.AddComponent<EventController>();
		controllers.AddComponent<ResourceManager>();
		controllers.AddComponent<ServerParamManager>();
		Set(controllers.AddComponent<TravelerController>(), "m_masterData", Resources.Load<TravelerTreasureParam>("TravelerTreasureParam.param"));
		CatController cats = controllers.AddComponent<CatController>();
		GameObject prefabs = new GameObject("Prefabs");
		prefabs.SetActive(false);
		GameObject cat = Child<Transform>(prefabs, "Drarivan").gameObject;
		cat.AddComponent<exSprite>();
		cat.AddComponent<exSpriteAnimation>();
		cat.AddComponent<MeshRenderer>();
		cat.AddComponent<BoxCollider>();
		cat.AddComponent<CharacterAccessoryManager>();
		cat.AddComponent<CharacterAnimeManager>();
		cat.AddComponent<Character>();
		cats.characterPrefab = cat;
		MapController map = controllers.AddComponent<MapController>();
		TouchController touch = controllers.AddComponent<TouchController>();
		touch.m_GameController = game;
		touch.m_MapController = map;
		touch.m_GameCamera = camera;
		touch.m_UICamera = uiCamera;
		touch.m_TouchAssistCamera = new GameObject("TouchAssistCamera").AddComponent<Camera>();

		GameObject firstMap = new GameObject("FirstMap");
		FirstMapManager firstMapManager = firstMap.AddComponent<FirstMapManager>();
		Set(firstMapManager, "m_BrokenBridge", Child<ExtendFieldManager>(firstMap, "BrokenBridge"));
		Set(firstMapManager, "m_BrokenStaircase", Child<ExtendFieldManager>(firstMap, "BrokenStaircase"));
		Set(firstMapManager, "m_BrokenSandyBeach", Child<ExtendFieldManager>(firstMap, "BrokenSandyBeach"));
		Set(map, "m_FirstMapManager", firstMapManager);

		game.m_MainCamera = camera;
		game.m_TouchController = touch;
		game.m_Game = new GameObject("Game");
		foreach (FieldInfo field in typeof(GameController).GetFields(BindingFlags.Instance | BindingFlags.Public))
		{
			if (field.FieldType == typeof(GameObject) && field.Name.EndsWith("Box"))
			{
				field.SetValue(game, Child<Transform>(game.m_Game, field.Name).gameObject);
			}
		}
		game.CDPBox = new GameObject("CDPBox").AddComponent<CustomDecoPartsController>();
		game.m_ConnectDecoPart = new GameObject("ConnectDecoPart").AddComponent<DecoPartConnectManager>();
		game.m_UnderConnectDecoPart = new GameObject("UnderConnectDecoPart").AddComponent<DecoPartConnectManager>();
		game.m_ConnectTileDecoPart = new GameObject("ConnectTileDecoPart").AddComponent<DecoPartConnectManager>();
		game.m_easelTrans = new GameObject("Easel").transform;
		controllers.SetActive(true);
	}
}
