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
/// under the island switch) against the game-server stand-in on this machine. A tree or a rock is put on its cell
/// the way the island places its objects, with the parts its prefab holds; the goddess statue is built by the
/// island from the save; the player's taps go through the island's touch path.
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

	/// <summary>A prefab (an asset, not in the scene) with the components.</summary>
	private static GameObject Prefab(string name, params Type[] components)
	{
		GameObject prefab = Resources.Load<GameObject>("FarmTests/" + name);
		foreach (Type component in components)
		{
			prefab.AddComponent(component);
		}
		return prefab;
	}

	/// <summary>A new device makes its account and starts on its first island, the way the island switch starts it.</summary>
	private static void StartIsland(bool pastTutorials = false)
	{
		IslandSwitchScene.ForgetServerClock();
		IslandSwitchScene.NewDevice();
		if (pastTutorials)
		{
			// A player past the first tutorials (the order tutorial holds the island's touches).
			IslandSwitchScene.WriteSave(IslandSwitchScene.PastTutorials());
		}

		EngineHost.LoadScene(Scenes.SWITCH_ISLAND);
		StepUntil(IslandSwitchScene.IslandLoaded);
		LoginBonusTests.CloseStartDialogs();
	}

	/// <summary>An object of the island on its cell, in its box, as GameController places it (its parts built before it wakes).</summary>
	private static GameObject PlaceObject(ItemList item, GameObject box, Vector2Int coord, int sideDiamond, Action<GameObject> parts)
	{
		GameObject obj = new GameObject(item.ToString());
		obj.SetActive(false);
		obj.transform.parent = box.transform;
		ObjectManager objManager = obj.AddComponent<ObjectManager>();
		objManager.m_Item = item;
		objManager.m_SideDiamond = sideDiamond;
		parts(obj);
		obj.SetActive(true);
		objManager.m_ObjectType = (int)item;
		objManager.SetOnMap(coord);
		return obj;
	}

	private static T Part<T>(GameObject parent, string name) where T : Component
	{
		GameObject part = new GameObject(name);
		part.transform.parent = parent.transform;
		part.transform.localPosition = Vector3.zero;
		return part.AddComponent<T>();
	}

	/// <summary>A sprite of an atlas, as the prefab's sprites are.</summary>
	private static exSprite Sprite(GameObject obj)
	{
		exSprite sprite = obj.AddComponent<exSprite>();
		obj.AddComponent<MeshRenderer>();
		sprite.SetSprite(ScriptableObject.CreateInstance<exAtlas>(), -1, false);
		return sprite;
	}

	/// <summary>A collider the island's camera hits, of the size given, around the object.</summary>
	private static void Tappable(GameObject obj, Vector3 size)
	{
		MeshCollider collider = obj.GetComponent<MeshCollider>() ?? obj.AddComponent<MeshCollider>();
		collider.sharedMesh = new Mesh { bounds = new Bounds(Vector3.zero, size) };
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

	/// <summary>A banana tree with the prefab's trunk, root and shadow sprites and its eight fruits.</summary>
	private static TreeManager BananaTree(Vector2Int coord)
	{
		TreeManager tree = null;
		PlaceObject(ItemList.BANANATREE, GameController.sInstance.m_ValuableTreeBox, coord, 4, obj => tree = BananaTreeParts(obj));
		return tree;
	}

	private static TreeManager BananaTreeParts(GameObject obj)
	{
		TreeManager tree = obj.AddComponent<TreeManager>();
		tree.m_TreeId = (int)TreeManager.ID.BANANA;
		tree.m_GrowItem = ItemList.BANANA;
		tree.m_Texture1Name = "banana_tree01";
		tree.m_Texture2Name = "banana_tree02";
		tree.m_Texture3Name = "banana_tree03";
		tree.m_RootDieTextureName = "banana_root_die";
		tree.m_FlowerTextureName = "banana_flower";
		tree.m_FruitTextureName = "banana_fruit";
		tree.m_ThisSprite = Sprite(obj);
		tree.m_Root = Sprite(Part<Transform>(obj, "Root").gameObject);
		tree.m_Shadow = Sprite(Part<Transform>(obj, "Shadow").gameObject);
		tree.m_StarEmitter = Part<ParticleEmitter>(obj, "Star");
		// The harvested fruit's icon flying to the shutter, with its parts.
		GameObject getItem = Prefab("GetItem", typeof(exSprite), typeof(ItemIconSprite));
		Part<exSprite>(getItem, "UIGetItemOption");
		Part<exSprite>(getItem, "BackLight");
		Part<Transform>(getItem, "Particle");
		getItem.AddComponent<UIGetItemAnimation>();
		for (int i = 0; i < tree.m_Fruits.Length; i++)
		{
			GameObject fruit = Part<Transform>(obj, "Fruit" + i).gameObject;
			fruit.transform.localPosition = new Vector3(i - 3.5f, 2f, -1f);
			tree.m_Fruits[i] = Sprite(fruit);
			fruit.AddComponent<BoxCollider>().size = new Vector3(0.8f, 0.8f, 1f);
			FruitManager fruitManager = fruit.AddComponent<FruitManager>();
			fruitManager.m_GrowItem = ItemList.BANANA;
			fruitManager.m_GetItem = getItem;
		}
		return tree;
	}

	[Fact]
	public void FruitTree_GrowsInItsTime_AndItsTappedFruitsGoToThePlayer()
	{
		StartIsland();
		new GameObject("EventController").AddComponent<EventController>();
		TreeManager tree = BananaTree(new Vector2Int(15, 5));
		EngineHost.Step();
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

		// Each tapped fruit goes to the player; the last one leaves the tree waiting for its next watering.
		for (int i = 0; i < tree.m_Fruits.Length; i++)
		{
			Tap(tree.m_Fruits[i].transform);
			Assert.Equal(i + 1, PlayerController.GetItemCount(ItemList.BANANA));
			Assert.False(tree.m_Fruits[i].gameObject.activeSelf);
		}
		Assert.Equal(1, tree.m_HarvestCount);
		Assert.Equal(TreeManager.TreeState.WAIT, tree.m_State);
		Assert.Equal(0L, tree.m_PlantTime);
	}

	[Fact]
	public void EmptyField_Tapped_IsSownWithTheFirstCropOfTheLevel_AndTheSaveOnQuitKeepsIt()
	{
		StartIsland();
		FieldManager field = PlaceObject(ItemList.FIELD, GameController.sInstance.m_FieldBox, new Vector2Int(12, 3), 4, obj =>
		{
			Tappable(obj, new Vector3(2f, 2f, 1f));
			obj.AddComponent<FieldManager>();
		}).GetComponent<FieldManager>();
		EngineHost.Step();

		Tap(field.transform);
		Assert.Equal(FieldManager.FieldState.Grow, field.m_State);
		Assert.Equal(ItemList.WHEAT, field.m_GrowItem);
		Assert.Contains(field, FieldManager.GetGrowingField(ItemList.WHEAT));
		// The engine's quit message saves the island.
		EngineHost.Quit();
		SaveDataModel_2.ObjectData saved = SaveDataManager.GetSaveData().m_firstIslandData.objects.Find(o => o.item == (int)ItemList.FIELD);
		Assert.Equal(field.m_PlantTime, saved.plantTime);
	}

	[Fact]
	public void FruitTreeAndField_PartGrown_GoOnGrowingAfterASaveAndANewLoadOfTheIsland()
	{
		StartIsland();
		new GameObject("EventController").AddComponent<EventController>();
		// The tree's and the field's prefabs, as the island builds them from the save.
		GameObject treePrefab = (GameObject)Resources.Load(ItemList.BANANATREE.ToString());
		treePrefab.AddComponent<ObjectManager>().m_SideDiamond = 4;
		BananaTreeParts(treePrefab);
		GameObject fieldPrefab = (GameObject)Resources.Load(ItemList.FIELD.ToString());
		fieldPrefab.AddComponent<ObjectManager>().m_SideDiamond = 4;
		fieldPrefab.AddComponent<MeshCollider>();
		fieldPrefab.AddComponent<FieldManager>();
		TreeManager tree = BananaTree(new Vector2Int(15, 5));
		FieldManager field = PlaceObject(ItemList.FIELD, GameController.sInstance.m_FieldBox, new Vector2Int(12, 3), 4, obj => obj.AddComponent<FieldManager>()).GetComponent<FieldManager>();
		EngineHost.Step();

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

	/// <summary>An obstacle tree as the island strews them: trunk, root, shadow, dust and the spot its stars rise from.</summary>
	private static ObstacleTreeManager ObstacleTree(Vector2Int coord)
	{
		ObstacleTreeManager tree = null;
		PlaceObject(ItemList.TREE1, GameController.sInstance.m_TreeBox, coord, 1, obj =>
		{
			tree = obj.AddComponent<ObstacleTreeManager>();
			tree.m_ThisSprite = Sprite(obj);
			tree.m_Root = Sprite(Part<Transform>(obj, "Root").gameObject);
			tree.m_Shadow = Sprite(Part<Transform>(obj, "Shadow").gameObject);
			tree.m_CloudOfDustForward = Part<ParticleEmitter>(obj, "DustForward");
			tree.m_CloudOfDustBack = Part<ParticleEmitter>(obj, "DustBack");
			tree.m_StarSpawnPoint = Part<Transform>(obj, "StarSpawnPoint").gameObject;
			Tappable(obj, new Vector3(2f, 3f, 1f));
		});
		return tree;
	}

	[Fact]
	public void ObstacleTree_TappedWithTheAx_IsFelledByACat_AndItsCellFreed_NotWithoutTheAx()
	{
		StartIsland();
		Vector2Int cell = new Vector2Int(15, 8);
		ObstacleTreeManager tree = ObstacleTree(cell);
		MapController map = MapController.sInstance;
		GameObject cat = (GameObject)UnityEngine.Object.Instantiate(CatController.sInstance.characterPrefab);
		cat.transform.parent = GameController.sInstance.m_Game.transform;
		cat.transform.localPosition = CharacterStateBase.NormalizePosition(map.GetPositionByCoord(new Vector2Int(17, 10)));
		EngineHost.Step(3);

		// Without an ax the tap only tells what is missing.
		PlayerController.SetItemCount(ItemList.AX, 0);
		Tap(tree.transform);
		Assert.Equal((int)ItemList.TREE1, map.GetMapGrid(cell).m_ObjectType);
		Assert.NotNull(UnityEngine.Object.FindObjectOfType<FieldText>());

		// With one, the ax is used up, a free cat goes to chop the tree and it falls: its cell is free again.
		PlayerController.SetItemCount(ItemList.AX, 1);
		Tap(tree.transform);
		Assert.Equal(0, PlayerController.GetItemCount(ItemList.AX));
		Assert.Contains(Character.GetCharaList(), c => c.State == CharacterState.TreeDestroy);
		Assert.Equal(MapControllerConstant.DESTROYING_OBJECT, map.GetMapGrid(cell).m_ObjectType);
		StepUntil(() => tree == null);
		Assert.Equal(-1, map.GetMapGrid(cell).m_ObjectType);
	}

	/// <summary>
	/// A player past the tutorials whose island holds the goddess statue on the cell: the island builds it from the
	/// save, out of the host's prefab.
	/// </summary>
	private static RockStarGenerator StartWithGoddessStatue(Vector2Int coord)
	{
		IslandSwitchScene.ForgetServerClock();
		IslandSwitchScene.NewDevice();
		SaveDataModel_2 save = IslandSwitchScene.PastTutorials();
		save.m_firstIslandData.objects.Add(new SaveDataModel_2.ObjectData { x = coord.x, y = coord.y, item = (int)ItemList.GODDESSSTATUES });
		IslandSwitchScene.StartIsland(save);
		RockStarGenerator statue = null;
		StepUntil(() => (statue = UnityEngine.Object.FindObjectOfType<RockStarGenerator>()) != null);
		EngineHost.Step(2);
		return statue;
	}

	[Fact]
	public void GoddessStatue_TenTapsCallAStarRock_WhichThePickaxeBreaksForItsPresent()
	{
		RockStarGenerator statue = StartWithGoddessStatue(new Vector2Int(14, 8));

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

		// The pickaxe breaks it open; a tap on its present puts the present in the box and the rock goes.
		PlayerController.SetItemCount(ItemList.PICKAX, 1);
		Tap(rock.transform);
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
		RockStarGenerator statue = StartWithGoddessStatue(new Vector2Int(14, 8));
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
}
