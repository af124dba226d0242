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
/// Farming, obstacles and star rocks on the island as the host program builds it (its scene builders, loaded
/// under the island switch) against the game-server stand-in on this machine. The trees, fields and the goddess
/// statue are the island's own, built from the save out of the host's prefabs; the player's taps go through the
/// island's touch path.
/// </summary>
public class FarmTests : IDisposable
{
	private readonly string m_Folder;
	private readonly Server m_Server;

	public FarmTests()
	{
		m_Folder = Path.Combine(Path.GetTempPath(), "FarmTests-" + Guid.NewGuid().ToString("N"));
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
			Assert.True(watch.ElapsedMilliseconds < 30000, "stalled");
			EngineHost.Step();
			Thread.Sleep(1);
		}
	}

	/// <summary>The island's clock (the server's time) moves on by the seconds.</summary>
	private static void Later(int seconds)
	{
		long now = new DateTimeOffset(ServerStatusController.GetCurrentServerTime()).ToUnixTimeSeconds();
		ServerStatusController.SetServerTime((int)now + seconds);
	}

	/// <summary>
	/// A new device makes its account and starts on its first island, the way the island switch starts it; with
	/// objects, its save is a player's past the tutorials whose island holds them (built by the island from the save,
	/// out of the host's prefabs) and a cat.
	/// </summary>
	private static void StartIsland(params SaveDataModel_2.ObjectData[] objects)
	{
		IslandSwitchScene.ForgetServerClock();
		IslandSwitchScene.NewDevice();
		if (objects.Length > 0)
		{
			SaveDataModel_2 save = IslandSwitchScene.PastTutorials();
			save.m_firstIslandData.objects.AddRange(objects);
			save.m_firstIslandData.drarivan.total = 1;
			IslandSwitchScene.WriteSave(save);
		}

		EngineHost.LoadScene(Scenes.SWITCH_ISLAND);
		StepUntil(IslandSwitchScene.IslandLoaded);
		LoginBonusTests.CloseStartDialogs();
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

	/// <summary>Taps the item of the popup open over the island.</summary>
	private static void TapPopupItem(string name)
	{
		IslandSwitchScene.TapUI(Array.Find(UIController.sInstance.GetComponentsInChildren<Transform>(), t => t.name == name));
		EngineHost.Step(3);
	}

	private static bool Offered(string name)
	{
		return Array.Exists(UIController.sInstance.GetComponentsInChildren<Transform>(), t => t.name == name);
	}

	[Fact]
	public void FruitTree_GrowsInItsTime_AndItsTappedFruitsGoToThePlayer()
	{
		StartIsland(25, "", new ItemList[0], On(ItemList.BANANATREE, 15, 5));
		TreeManager tree = Placed<TreeManager>(ItemList.BANANATREE, 15, 5);
		Assert.Equal(TreeManager.TreeState.WAIT, tree.m_State);
		Assert.False(tree.m_Fruits[0].gameObject.activeSelf);

		// Watered (the tree's popup has the can), it grows: the flowers come on the way, the fruits at its time (600 s).
		tree.SetGrowStart();
		Assert.Contains(tree, TreeManager.GetGrowingTree(ItemList.BANANA));
		Later(420);
		EngineHost.Step(5);
		Assert.Equal(TreeManager.TreeState.Step3, tree.m_State);
		Assert.False(tree.m_Fruits[0].GetComponent<BoxCollider>().enabled);
		Later(200);
		EngineHost.Step(5);
		Assert.Equal(TreeManager.TreeState.FINISH, tree.m_State);
		Assert.DoesNotContain(tree, TreeManager.GetGrowingTree(ItemList.BANANA));

		// Each tapped fruit goes to the player with its experience; the last one leaves the tree waiting for its next
		// watering.
		int exp = PlayerController.GetExperience();
		for (int i = 0; i < tree.m_Fruits.Length; i++)
		{
			Tap(tree.m_Fruits[i].transform);
			Assert.Equal(i + 1, PlayerController.GetItemCount(ItemList.BANANA));
			Assert.Equal(exp + (i + 1) * GameController.GetItemParam(ItemList.BANANA).ExperiencePoint, PlayerController.GetExperience());
			Assert.False(tree.m_Fruits[i].gameObject.activeSelf);
		}
		Assert.Equal(1, tree.m_HarvestCount);
		Assert.Equal(TreeManager.TreeState.WAIT, tree.m_State);
		Assert.Equal(0L, tree.m_PlantTime);
	}

	[Fact]
	public void EmptyField_Tapped_OffersTheCropsOfTheLevel_AndIsSownWithTheOneChosen_WhichTheSaveOnQuitKeeps()
	{
		StartIsland(2, "", new ItemList[0], On(ItemList.FIELD, 12, 3));
		FieldManager field = Placed<FieldManager>(ItemList.FIELD, 12, 3);

		// Level 2 unlocks wheat and corn, not yet carrots.
		Tap(field.transform);
		Assert.True(Offered("WHEAT"));
		Assert.False(Offered("CARROT"));
		TapPopupItem("CORN");
		Assert.Equal(FieldManager.FieldState.Grow, field.m_State);
		Assert.Equal(ItemList.CORN, field.m_GrowItem);
		Assert.Contains(field, FieldManager.GetGrowingField(ItemList.CORN));
		Assert.False(Offered("CORN"));
		// The engine's quit message saves the island.
		EngineHost.Quit();
		SaveDataModel_2.ObjectData saved = SaveDataManager.GetSaveData().m_firstIslandData.objects.Find(o => o.item == (int)ItemList.FIELD);
		Assert.Equal(field.m_PlantTime, saved.plantTime);
	}

	[Fact]
	public void FruitTreeAndField_PartGrown_GoOnGrowingAfterASaveAndANewLoadOfTheIsland()
	{
		StartIsland(On(ItemList.BANANATREE, 15, 5), On(ItemList.FIELD, 12, 3));
		TreeManager tree = Placed<TreeManager>(ItemList.BANANATREE, 15, 5);
		FieldManager field = Placed<FieldManager>(ItemList.FIELD, 12, 3);

		// The tree (600 s) and the carrots (300 s) grow for a while, then the game is saved and the island loaded anew.
		tree.SetGrowStart();
		Assert.True(field.SetGrowStart(ItemList.CARROT));
		Later(250);
		EngineHost.Step(5);
		Assert.Equal(TreeManager.TreeState.Step2, tree.m_State);
		GameController.SaveAll();
		EngineHost.LoadScene(Scenes.SWITCH_ISLAND);
		StepUntil(IslandSwitchScene.IslandLoaded);
		LoginBonusTests.CloseStartDialogs();

		// They go on from where they were.
		tree = GameController.sInstance.m_ValuableTreeBox.GetComponentInChildren<TreeManager>();
		field = GameController.sInstance.m_FieldBox.GetComponentInChildren<FieldManager>();
		Assert.Equal(TreeManager.TreeState.Step2, tree.m_State);
		Assert.InRange(tree.GetRemainingTime(), 1, 350);
		Assert.Contains(tree, TreeManager.GetGrowingTree(ItemList.BANANA));
		Assert.Equal(FieldManager.FieldState.Grow, field.m_State);
		Assert.InRange(field.GetRemainingTime(), 1, 50);
		Assert.Contains(field, FieldManager.GetGrowingField(ItemList.CARROT));
		Later(360);
		EngineHost.Step(5);
		Assert.Equal(TreeManager.TreeState.FINISH, tree.m_State);
		Assert.True(tree.m_Fruits[0].gameObject.activeSelf);
		Assert.Equal(ItemList.CARROT, field.Harvest());
	}

	[Fact]
	public void ObstacleTree_TappedWithTheAx_IsFelledByACat_AndItsCellFreed_NotWithoutTheAx()
	{
		StartIsland(On(ItemList.TREE1, 15, 8));
		Vector2Int cell = new Vector2Int(15, 8);
		ObstacleTreeManager tree = Placed<ObstacleTreeManager>(ItemList.TREE1, 15, 8);
		MapController map = MapController.sInstance;
		// The island's cat walks free.
		StepUntil(() => Character.GetCharaList().Exists(c => c != null && c.State == CharacterState.Walk));

		// Without an ax the tap only tells what is missing.
		PlayerController.SetItemCount(ItemList.AX, 0);
		Tap(tree.transform);
		TapPopupItem("AX");
		Assert.Equal((int)ItemList.TREE1, map.GetMapGrid(cell).m_ObjectType);
		Assert.NotNull(UnityEngine.Object.FindObjectOfType<FieldText>());

		// With one, the ax is used up, a free cat goes to chop the tree and it falls: its cell is free again.
		PlayerController.SetItemCount(ItemList.AX, 1);
		TapPopupItem("AX");
		Assert.Equal(0, PlayerController.GetItemCount(ItemList.AX));
		Assert.Contains(Character.GetCharaList(), c => c.State == CharacterState.TreeDestroy);
		Assert.Equal(MapControllerConstant.DESTROYING_OBJECT, map.GetMapGrid(cell).m_ObjectType);
		StepUntil(() => tree == null);
		Assert.Equal(-1, map.GetMapGrid(cell).m_ObjectType);
	}

	[Fact]
	public void GoddessStatue_TenTapsCallAStarRock_WhichThePickaxeBreaksForItsPresent()
	{
		StartIsland(On(ItemList.GODDESSSTATUES, 14, 8));
		RockStarGenerator statue = Placed<RockStarGenerator>(ItemList.GODDESSSTATUES, 14, 8);

		// Ten taps in a row: the statue asks the server for the star rocks' table and one falls on a free cell.
		for (int i = 0; i < 10; i++)
		{
			Tap(statue.transform);
		}
		Assert.False(TouchController.m_TouchableFlag);
		StepUntil(() => GameController.sInstance.m_StarRockBox.transform.childCount > 0 && TouchController.m_TouchableFlag);
		RockManager rock = GameController.sInstance.m_StarRockBox.GetComponentInChildren<RockManager>();
		Assert.Equal(3, GameController.sInstance.ROCKSTAR_MAX_COUNT);
		Assert.Contains(rock.m_RockStarItem, new[] { ItemList.WHITEBENCH, ItemList.STREETLIGHT, ItemList.TRAMPOLINE });
		Vector2Int cell = rock.GetComponent<ObjectManager>().m_Coord;
		Assert.Equal((int)ItemList.ROCKSTAR, MapController.sInstance.GetMapGrid(cell).m_ObjectType);
		Assert.True(GameController.IsFirstStarRockExisting());

		// The island started again from its save has the rock with the present it was given (not the default tile).
		ItemList given = rock.m_RockStarItem;
		int givenCount = rock.m_RockStarItemCount;
		GameController.SaveAll();
		EngineHost.LoadScene(Scenes.SWITCH_ISLAND);
		StepUntil(IslandSwitchScene.IslandLoaded);
		LoginBonusTests.CloseStartDialogs();
		rock = Placed<RockManager>(ItemList.ROCKSTAR, cell.x, cell.y);
		Assert.Equal(given, rock.m_RockStarItem);
		Assert.Equal(givenCount, rock.m_RockStarItemCount);

		// The pickaxe breaks it open; a tap on its present puts the present in the box and the rock goes.
		PlayerController.SetItemCount(ItemList.PICKAX, 1);
		// A cat walking or resting over the rock takes a tap meant for it: the tap is given again, a moment later.
		for (int i = 0; i < 20 && !Offered("PICKAX"); i++)
		{
			EngineHost.Step(i * 10);
			Tap(rock.transform);
		}
		TapPopupItem("PICKAX");
		Assert.True(rock.m_IsBroken);
		Assert.Equal(0, PlayerController.GetItemCount(ItemList.PICKAX));
		Assert.False(GameController.IsFirstStarRockExisting());
		ItemList present = rock.m_RockStarItem;
		int count = rock.m_RockStarItemCount;
		RockStarItemDialog dialog = UIController.GetDialog<RockStarItemDialog>("DialogRockStarItem");
		Tap(rock.m_LocalPresent.transform);
		Assert.Equal(count, PlayerController.GetCountInBox(present));
		Assert.True(dialog.gameObject.activeSelf);
		Assert.Equal(-1, MapController.sInstance.GetMapGrid(cell).m_ObjectType);
		StepUntil(() => rock == null);
	}

	[Fact]
	public void GoddessStatue_SlowTapsStartOver_AndNoSecondStarRockFallsBesideAnUnbrokenOne()
	{
		StartIsland(On(ItemList.GODDESSSTATUES, 14, 8));
		RockStarGenerator statue = Placed<RockStarGenerator>(ItemList.GODDESSSTATUES, 14, 8);
		GameObject rocks = GameController.sInstance.m_StarRockBox;

		// Nine taps, then a pause of more than three seconds: the tenth tap counts as a first one.
		for (int i = 0; i < 9; i++)
		{
			Tap(statue.transform);
		}
		EngineHost.Step(100);
		Tap(statue.transform);
		Assert.True(TouchController.m_TouchableFlag);

		// Ten in a row call a star rock; ten more, while it stands unbroken, call none.
		for (int i = 0; i < 9; i++)
		{
			Tap(statue.transform);
		}
		StepUntil(() => rocks.transform.childCount > 0 && TouchController.m_TouchableFlag);
		for (int i = 0; i < 10; i++)
		{
			Tap(statue.transform);
		}
		Assert.False(TouchController.m_TouchableFlag);
		StepUntil(() => TouchController.m_TouchableFlag);
		EngineHost.Step(2);
		Assert.NotNull(UnityEngine.Object.FindObjectOfType<FieldText>());
		EngineHost.Step(300);
		Assert.Equal(1, rocks.transform.childCount);
	}

	/// <summary>The island started on a save past the tutorials but those kept, at the level, holding the items and objects.</summary>
	private static void StartIsland(int level, string keep, ItemList[] items, params SaveDataModel_2.ObjectData[] objects)
	{
		IslandSwitchScene.ForgetServerClock();
		IslandSwitchScene.NewDevice();
		SaveDataModel_2 save = IslandSwitchScene.PastTutorials(keep);
		save.m_commonData.user.level = level;
		save.m_commonData.user.money = 500;
		save.m_commonData.user.items = new int[(int)ItemList.NORMALFLOWERSEEDA + 1];
		foreach (ItemList item in items)
		{
			save.m_commonData.user.items[(int)item] = 1;
		}
		save.m_firstIslandData.objects.AddRange(objects);
		save.m_firstIslandData.drarivan.total = 1;
		IslandSwitchScene.StartIsland(save);
	}

	[Fact]
	public void Level25Save_IsApplied_AndAFlowerSeedHeldIsSownFromTheFlowerBedsPopup()
	{
		StartIsland(25, "", new[] { ItemList.NORMALFLOWERSEEDA }, On(ItemList.FLOWERBED, 12, 3));
		Assert.Equal(25, PlayerController.GetLevel());
		Assert.Equal(500, PlayerController.GetMoney());
		FlowerBedManager bed = Placed<FlowerBedManager>(ItemList.FLOWERBED, 12, 3);

		Tap(bed.transform);
		Assert.False(Offered("NORMALFLOWERSEEDB"));
		TapPopupItem("NORMALFLOWERSEEDA");
		Assert.Equal(FlowerBedManager.GrowState.Empty, bed.m_GrowState);
		Assert.Equal(ItemList.NORMALFLOWERSEEDA, bed.m_GrowItem);
		Assert.Equal(0, PlayerController.GetItemCount(ItemList.NORMALFLOWERSEEDA));
	}

	[Fact]
	public void Butterfly_OverTheFlowerBed_TappedGivesASeedOfItsTable_AndLogsIt()
	{
		// The server stand-in's lines (each request it answered).
		StringWriter server = new StringWriter();
		TextWriter console = Console.Out;
		Console.SetOut(TextWriter.Synchronized(server));
		StartIsland(25, "", new ItemList[0], On(ItemList.FLOWERBED, 12, 3));
		Placed<FlowerBedManager>(ItemList.FLOWERBED, 12, 3);

		// With no seed held, a butterfly comes over the bed; tapped, it flies off and its seed goes to the player.
		ButterflyAnimationManager butterfly = null;
		StepUntil(() => (butterfly = AnimalController.sInstance.m_ButterflyBox.GetComponentInChildren<ButterflyAnimationManager>()) != null);
		Tap(butterfly.transform);
		Assert.Equal(ButterflyAnimationManager.AnimeState.TOUCH, butterfly.State);
		Assert.Contains(FlowerBedSettings.NORMAL_BUTTERFLY_PARAM, drop => PlayerController.GetItemCount(drop.Item) == drop.Qua);
		StepUntil(() => server.ToString().Contains("/actionlog/tapbutterfly"));
		Console.SetOut(console);
	}

	[Fact]
	public void NewIsland_HoldsTheAxTutorialsTreeAndRock_OnTheOpenLand()
	{
		StartIsland();
		Assert.True(Placed<ObstacleTreeManager>(ItemList.TREE1, 16, 7).GetComponent<Collider>().enabled);
		Assert.True(Placed<RockManager>(ItemList.ROCK, 19, 7).GetComponent<Collider>().enabled);
	}

	[Fact]
	public void AxTutorial_GoesThroughTheTreesAndTheRocksPopups_ToItsEnd()
	{
		StartIsland(6, "Tutorial_Ax", new[] { ItemList.AX, ItemList.PICKAX }, On(ItemList.TREE1, 16, 7), On(ItemList.ROCK, 19, 7));
		ObstacleTreeManager tree = Placed<ObstacleTreeManager>(ItemList.TREE1, 16, 7);
		RockManager rock = Placed<RockManager>(ItemList.ROCK, 19, 7);
		Tutorial_Ax ax = null;
		StepUntil(() => (ax = TutorialController.GetTutorial<Tutorial_Ax>()) != null);
		// The first step waits for an ax to come (the tutorial counts the axes before the new one is added).
		PlayerController.AddItemCount(ItemList.AX, 1);
		StepUntil(() => ax.Progress == 2 && !GameCamera.IsMoved());

		// The tree's popup (AX0), its ax (AX1): a cat fells the tree and the pickaxe's steps follow.
		Tap(tree.transform);
		Assert.Equal(3, ax.Progress);
		// With the island's one cat asleep, no cat can fell the tree: the axe is kept, the popup stays.
		Character cat = Character.GetCharaList().Find(c => c != null);
		cat.ForceChangeState(CharacterState.Sleep);
		TapPopupItem("AX");
		Assert.Equal(2, PlayerController.GetItemCount(ItemList.AX));
		cat.ForceChangeState(CharacterState.Walk);
		EngineHost.Step();
		TapPopupItem("AX");
		// The step is given a second before it runs.
		StepUntil(() => ax.Progress == 6);
		EngineHost.Step(45);
		StepUntil(() => !GameCamera.IsMoved());
		Tap(rock.transform);
		Assert.Equal(7, ax.Progress);
		TapPopupItem("PICKAX");
		StepUntil(() => TutorialController.IsTutorialEnd("Ax"));
		Assert.Equal(0, PlayerController.GetItemCount(ItemList.PICKAX));
	}

	[Fact]
	public void BananaWateringTutorial_GoesThroughTheTreesPopup_ToItsEnd()
	{
		StartIsland(4, "Tutorial_BananaWatering", new ItemList[0], On(ItemList.BANANATREE, 15, 5));
		TreeManager tree = Placed<TreeManager>(ItemList.BANANATREE, 15, 5);
		Tutorial_BananaWatering watering = null;
		StepUntil(() => (watering = TutorialController.GetTutorial<Tutorial_BananaWatering>()) != null);

		// Its picture's dialog, then the tree's popup (WATERING0) and its watering can (WATERING1).
		for (int frame = 1; watering.Progress != 2 || GameCamera.IsMoved(); frame++)
		{
			Assert.True(frame < 3000, "stalled");
			if (frame % 30 == 0)
			{
				EngineHost.Tap(new Vector2(10f, 10f));
			}
			EngineHost.Step();
		}
		EngineHost.Step(45);
		StepUntil(() => !GameCamera.IsMoved());
		Tap(tree.transform);
		Assert.Equal(3, watering.Progress);
		TapPopupItem("WateringCan");
		Assert.NotEqual(TreeManager.TreeState.WAIT, tree.m_State);
		StepUntil(() => TutorialController.IsTutorialEnd("BananaWatering"));
	}
}
