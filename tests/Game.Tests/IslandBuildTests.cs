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
/// Part P16: the island is built from the player's save by GameController's own start
/// (GameController.Start: SaveDataManager.Load, then CreateSceneObjects / MapSet) on the engine
/// stand-in, in a scene laid out the way the island scene holds its objects.
/// </summary>
public class IslandBuildTests
{
	private static void SetField(object target, string name, object value)
	{
		target.GetType().GetField(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).SetValue(target, value);
	}

	/// <summary>An item's prefab: the blank asset the engine gives for it, with the components the game's prefab has.</summary>
	private static GameObject Prefab(ItemList item, int sideDiamond)
	{
		GameObject prefab = (GameObject)Resources.Load(item.ToString());
		prefab.AddComponent<ObjectManager>().m_SideDiamond = sideDiamond;
		prefab.AddComponent<MeshCollider>();
		return prefab;
	}

	/// <summary>Stores a save whose first island holds the objects, as a restored account has it.</summary>
	private static void StoreSave(params SaveDataModel_2.ObjectData[] objects)
	{
		SaveDataModel_2 save = new SaveDataModel_2();
		save.m_firstIslandData.objects.AddRange(objects);
		SaveDataManager.WriteStringData(Drarivan.JSONSerializer.Serialize(save.m_commonData), new List<UserBackupIslandModel>
		{
			new UserBackupIslandModel { islandId = 1, data = Drarivan.JSONSerializer.Serialize(save.m_firstIslandData) },
		});
		PrefsAccessor.SetFirstActive(true);
	}

	/// <summary>The island scene: its camera, UI, network and server clock, and the game's controllers with the island's boxes.</summary>
	private static GameController BuildIslandScene()
	{
		GameObject camera = new GameObject("Main Camera");
		camera.AddComponent<Camera>();
		camera.AddComponent<GameCamera>();
		camera.transform.position = GameCamera.POSITION_DEFAULT;

		new GameObject("UI").AddComponent<UIController>();

		GameObject network = new GameObject("Network");
		network.SetActive(false);
		network.AddComponent<Credentials>().m_hostType = Credentials.HostType.LOCAL;
		network.AddComponent<HTTPRequest2>();
		network.AddComponent<ApiRequester>();
		network.AddComponent<Drarivan.Networking.HTTP>();
		network.AddComponent<ServerStatusController>();
		network.SetActive(true);
		ServerStatusController.SetServerTime(1500000000);

		GameObject controllers = new GameObject("GameController");
		controllers.SetActive(false);
		GameController game = controllers.AddComponent<GameController>();
		PlayerController player = controllers.AddComponent<PlayerController>();
		player.m_ItemList = Resources.Load<ItemListParam>("ItemListParam.param");
		player.m_LvController = Resources.Load<LevelController>("LevelController.param");
		controllers.AddComponent<FunctionController>();
		controllers.AddComponent<CatController>();
		MapController map = controllers.AddComponent<MapController>();
		TouchController touch = controllers.AddComponent<TouchController>();
		touch.m_GameController = game;
		touch.m_MapController = map;
		touch.m_GameCamera = camera.GetComponent<Camera>();

		GameObject firstMap = new GameObject("FirstMap");
		FirstMapManager firstMapManager = firstMap.AddComponent<FirstMapManager>();
		SetField(firstMapManager, "m_BrokenBridge", new GameObject("BrokenBridge").AddComponent<ExtendFieldManager>());
		SetField(firstMapManager, "m_BrokenStaircase", new GameObject("BrokenStaircase").AddComponent<ExtendFieldManager>());
		SetField(firstMapManager, "m_BrokenSandyBeach", new GameObject("BrokenSandyBeach").AddComponent<ExtendFieldManager>());
		SetField(map, "m_FirstMapManager", firstMapManager);

		game.m_MainCamera = camera.GetComponent<Camera>();
		game.m_TouchController = touch;
		game.m_Game = new GameObject("Game");
		foreach (FieldInfo field in typeof(GameController).GetFields(BindingFlags.Instance | BindingFlags.Public))
		{
			if (field.FieldType == typeof(GameObject) && field.Name.EndsWith("Box"))
			{
				GameObject box = new GameObject(field.Name);
				box.transform.parent = game.m_Game.transform;
				field.SetValue(game, box);
			}
		}
		game.CDPBox = new GameObject("CDPBox").AddComponent<CustomDecoPartsController>();
		game.m_ConnectDecoPart = new GameObject("ConnectDecoPart").AddComponent<DecoPartConnectManager>();
		game.m_UnderConnectDecoPart = new GameObject("UnderConnectDecoPart").AddComponent<DecoPartConnectManager>();
		game.m_ConnectTileDecoPart = new GameObject("ConnectTileDecoPart").AddComponent<DecoPartConnectManager>();
		game.m_easelTrans = new GameObject("Easel").transform;
		controllers.SetActive(true);
		return game;
	}

	[Fact]
	public void StartBuildsTheSavedIslandWithDecorationsOnTheirCells()
	{
		EngineHost.Reset();
		GameObject fieldPrefab = Prefab(ItemList.FIELD, 4);
		fieldPrefab.AddComponent<FieldManager>();
		Prefab(ItemList.WHITEBENCH, 1);
		StoreSave(
			new SaveDataModel_2.ObjectData { x = 12, y = 3, item = (int)ItemList.FIELD },
			new SaveDataModel_2.ObjectData { x = 15, y = 5, item = (int)ItemList.WHITEBENCH });

		GameController game = null;
		EngineHost.RegisterScene("game_newIsland", () => game = BuildIslandScene());
		EngineHost.LoadScene("game_newIsland");
		EngineHost.Step();

		// The field (a building) is built at once, over its four cells, in the field box.
		ObjectManager field = game.ObjectList.Find(c => c.m_Item == ItemList.FIELD);
		Assert.NotNull(field);
		Assert.Equal(new Vector2Int(12, 3), field.m_Coord);
		Assert.Same(game.m_FieldBox.transform, field.transform.parent);
		MapController map = MapController.sInstance;
		Assert.Equal((int)ItemList.FIELD, map.GetMapGrid(new Vector2Int(12, 3)).m_ObjectType);
		Assert.Equal(-(int)ItemList.FIELD, map.GetMapGrid(new Vector2Int(11, 4)).m_ObjectType);
		Vector3 point = map.GetMapGrid(new Vector2Int(12, 3)).m_MapPoint;
		Assert.Equal(new Vector3(point.x, point.y - 1f, point.y + 1f), field.transform.localPosition);

		// The decoration waits for the late actions of the following frames; its cell is held meanwhile.
		Assert.Equal((int)ItemList.WHITEBENCH, map.GetMapGrid(new Vector2Int(15, 5)).m_ObjectType);
		EngineHost.Step(3);
		ObjectManager bench = System.Array.Find(game.m_Game.GetComponentsInChildren<ObjectManager>(), c => c.m_Item == ItemList.WHITEBENCH);
		Assert.NotNull(bench);
		Assert.Equal(new Vector2Int(15, 5), bench.m_Coord);

		// What was built is what the save gets back.
		GameController.SaveAll();
		Dictionary<Vector2Int, int> saved = SaveDataManager.GetObjectList(MAP_TYPE.FIRST_MAP);
		Assert.Equal(2, saved.Count);
		Assert.Equal((int)ItemList.WHITEBENCH, saved[new Vector2Int(15, 5)]);
		EngineHost.Reset();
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

	/// <summary>The island as the host builds it, loaded under the island switch (as the game moves between islands).</summary>
	private static void LoadIsland()
	{
		EngineHost.LoadScene(Scenes.SWITCH_ISLAND);
		StepUntil(IslandSwitchScene.IslandLoaded);
		EngineHost.Step(5);
	}

	[Fact]
	public void PlayerProgressCatsAndTheRepairedFishingPlace_OutliveASaveAndANewLoadOfTheIsland()
	{
		string folder = Path.Combine(Path.GetTempPath(), "IslandBuildTests-" + Guid.NewGuid().ToString("N"));
		Server server = new Server(Server.DEFAULT_PORT, folder);
		server.Start();
		try
		{
			IslandSwitchScene.NewDevice();
			Scenes.Register();
			LoadIsland();

			// Two cats join the island and the fishing place is mended (its repair's time skipped).
			int cats = PlayerController.GetAllCatCount();
			PlayerController.AddAllCatCount(2);
			Assert.False(FishingController.sInstance.HasExtended());
			FishingController.sInstance.m_BrokenFishingPoint.SkipTime();
			// The player earns coins and a banana and reaches level 3.
			PlayerController.SetLevel(3);
			PlayerController.SetMoney(1234);
			PlayerController.AddItemCount(ItemList.BANANA);
			// Fishing experience past level 1's cost brings fishing level 2; three farm crops count toward FARM.
			FishingController.sInstance.AddExp(FishingController.GetFishingLevelParam(1).Exp + 5);
			AchievementController.sInstance.CountUp("FARM", 3);

			GameController.SaveAll();
			// A restart starts achievements afresh (they are held across islands, not by the island's controller).
			AchievementController.SetSaveData(new AchievementSaveData());
			LoadIsland();
			Assert.Equal(2, FishingController.GetLevel());
			Assert.Equal(5, FishingController.GetExp());
			Assert.Equal(3L, AchievementController.GetSaveData().records["FARM"].c);
			Assert.Equal(cats + 2, PlayerController.GetAllCatCount());
			Assert.Equal(3, PlayerController.GetLevel());
			Assert.Equal(1234L, (long)PlayerController.sInstance.m_Money);
			Assert.Equal(1, PlayerController.GetItemCount(ItemList.BANANA));
			Assert.True(FishingController.sInstance.HasExtended());
			Assert.True(FishingController.sInstance.m_FishingPoint.gameObject.activeSelf);
			Assert.False(FishingController.sInstance.m_BrokenFishingPoint.gameObject.activeSelf);
		}
		finally
		{
			EngineHost.Reset();
			server.Stop();
			Directory.Delete(folder, true);
		}
	}
}
