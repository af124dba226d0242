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
/// Building the island, on the island as the host program builds it (its scene builders, loaded under the island
/// switch, from the player's save backed up on the game-server stand-in): the edit mode (a long press lifts a
/// placed decoration, it follows the finger cell by cell, the assist buttons turn it and put it down or send it
/// back) and the extension of the island's land from its signboards.
/// </summary>
public class IslandEditTests : IDisposable
{
	private readonly string m_Folder;
	private readonly Server m_Server;

	public IslandEditTests()
	{
		m_Folder = Path.Combine(Path.GetTempPath(), "IslandEditTests-" + Guid.NewGuid().ToString("N"));
		m_Server = new Server(Server.DEFAULT_PORT, Path.Combine(m_Folder, "GameServerState"));
		m_Server.Start();
		Scenes.Register();
	}

	public void Dispose()
	{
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

	/// <summary>
	/// A device with its account and its save (the first island with the objects, every tutorial done) starts on
	/// the island the way the island switch starts it.
	/// </summary>
	private static void StartIsland(params SaveDataModel_2.ObjectData[] objects)
	{
		IslandSwitchScene.ForgetServerClock();
		IslandSwitchScene.NewDevice();

		// A player past the tutorials.
		SaveDataModel_2 save = IslandSwitchScene.PastTutorials();
		save.m_firstIslandData.objects.AddRange(objects);
		IslandSwitchScene.StartIsland(save);
	}

	private static Vector2 Screen(Camera camera, Vector3 world)
	{
		Vector3 screen = camera.WorldToScreenPoint(world);
		return new Vector2(screen.x, screen.y);
	}

	/// <summary>The island's camera is brought over the point (its depth kept).</summary>
	private static Camera LookAt(Vector3 world)
	{
		Camera camera = GameController.sInstance.m_MainCamera;
		GameCamera.InstantMove(new Vector3(world.x, world.y, camera.transform.position.z));
		EngineHost.Step();
		return camera;
	}

	/// <summary>A cell's point on the island (world).</summary>
	private static Vector3 CellPoint(Vector2Int coord)
	{
		return GameController.sInstance.m_Game.transform.TransformPoint(MapController.sInstance.GetMapGrid(coord).m_MapPoint);
	}

	//===================================================================
	// J37 EDIT MODE
	//===================================================================
	/// <summary>
	/// The buttons beside a moved object (UI's ObjectMoveAssistButtons, as the host builds them): decide, cancel,
	/// in box, custom and turn, each a button of the screen, by name.
	/// </summary>
	private static Dictionary<string, GameObject> AssistButtons()
	{
		Dictionary<string, GameObject> buttons = new Dictionary<string, GameObject>();
		foreach (Transform button in UIController.sInstance.m_ObjectMoveAssistButtons.transform)
		{
			buttons[button.name] = button.gameObject;
		}
		return buttons;
	}

	/// <summary>A placed object of the island, tappable on its picture (as its art makes it).</summary>
	private static ObjectManager Placed(ItemList item, Vector2Int coord)
	{
		ObjectManager obj = GameController.sInstance.ObjectList.Find(c => c != null && c.m_Item == item && c.m_Coord == coord);
		obj.GetComponent<MeshCollider>().sharedMesh = new Mesh { bounds = new Bounds(new Vector3(0f, 1f, 0f), new Vector3(1.5f, 2f, 1f)) };
		return obj;
	}

	/// <summary>A long press on the object, then the finger drags it to the cell and lets go.</summary>
	private static void LiftAndDrag(ObjectManager obj, Vector2Int to)
	{
		Camera camera = LookAt(obj.transform.position);
		Vector2 from = Screen(camera, obj.transform.position + new Vector3(0f, 1f, 0f));
		EngineHost.QueueTouch(from, TouchPhase.Began);
		for (int i = 0; i < 15; i++)
		{
			EngineHost.QueueTouch(from, TouchPhase.Stationary);
		}
		Vector2 target = Screen(camera, CellPoint(to));
		EngineHost.QueueTouch(target, TouchPhase.Moved);
		EngineHost.QueueTouch(target, TouchPhase.Moved);
		EngineHost.QueueTouch(target, TouchPhase.Ended);
		EngineHost.Step(20);
	}

	/// <summary>A tap on a button of the screen (through the UI's camera).</summary>
	private static void Press(GameObject button)
	{
		EngineHost.Tap(Screen(UIController.sInstance.m_UICamera, button.transform.position));
		EngineHost.Step(3);
	}

	[Fact]
	public void Decoration_LongPressLiftsIt_TheFingerMovesIt_TurnAndDecidePutItOnItsNewCell()
	{
		Vector2Int from = new Vector2Int(15, 5);
		Vector2Int to = new Vector2Int(17, 6);
		StartIsland(new SaveDataModel_2.ObjectData { x = from.x, y = from.y, item = (int)ItemList.WHITEBENCH });
		Dictionary<string, GameObject> buttons = AssistButtons();
		MapController map = MapController.sInstance;
		ObjectManager bench = Placed(ItemList.WHITEBENCH, from);
		Assert.Equal((int)ItemList.WHITEBENCH, map.GetMapGrid(from).m_ObjectType);

		// Lifted off its cell, it follows the finger; the buttons beside it wait.
		LiftAndDrag(bench, to);
		Assert.True(TouchController.IsMovingMode());
		Assert.Equal(to, bench.m_Coord);
		Assert.Equal(-1, map.GetMapGrid(from).m_ObjectType);
		Assert.Same(bench, ObjectMoveAssistButtons.sInstance.TargetObject);
		Assert.True(buttons["TurnButton"].activeSelf);

		// Turned, and put down where it is.
		Press(buttons["TurnButton"]);
		Assert.True(bench.HasTurned);
		Press(buttons["DecideButton"]);
		Assert.False(TouchController.IsMovingMode());
		Assert.Equal((int)ItemList.WHITEBENCH, map.GetMapGrid(to).m_ObjectType);
		Assert.Equal(-1, map.GetMapGrid(from).m_ObjectType);
		Assert.Contains(to, PlayerController.GetTurnObjectMapId());

		// The save has it on its new cell, turned; the island built from it again has it so.
		GameController.SaveAll();
		SaveDataModel_2.ObjectData saved = SaveDataManager.GetSaveData().m_firstIslandData.objects.Find(o => o.item == (int)ItemList.WHITEBENCH);
		Assert.Equal(to, new Vector2Int(saved.x, saved.y));
		Assert.True(saved.turn);
		EngineHost.LoadScene(Scenes.SWITCH_ISLAND);
		StepUntil(IslandSwitchScene.IslandLoaded);
		LoginBonusTests.CloseStartDialogs();
		ObjectManager rebuilt = GameController.sInstance.ObjectList.Find(c => c != null && c.m_Item == ItemList.WHITEBENCH);
		Assert.Equal(to, rebuilt.m_Coord);
		Assert.True(rebuilt.HasTurned);
	}

	[Fact]
	public void DecorationTappedOnTheShopsShelf_IsPlacedWithDecide_PaidFor_AndSaved()
	{
		StartIsland();
		PlayerController.SetLevel(10);
		PlayerController.SetMoney(500);
		PlayerController.SetDummyMoney(500, false);
		// The shop's shelves are laid out as the server's parameters say.
		StepUntil(() => ShopLayoutSettings.I.ShopLayoutData.ShopLayoutList != null);
		Dictionary<string, GameObject> buttons = AssistButtons();

		// A field first, decided where it came up: the coins shown go down by its price.
		Press(UIController.sInstance.m_ShopIcon);
		EngineHost.Step(5);
		Press(Array.Find(ShopDialog.sInstance.GetComponentsInChildren<ShopItem>(), i => i.ItemId == (int)ItemList.FIELD).transform.Find("unlockedObject/ShopItemIcon").gameObject);
		EngineHost.Step(5);
		Press(UIController.GetDialog<ShopAkindoDialog>("DialogSHOPAkindo").m_BuyButton);
		EngineHost.Step(3);
		Press(buttons["DecideButton"]);
		ObjectManager field = GameController.sInstance.ObjectList.Find(c => c != null && c.m_Item == ItemList.FIELD);
		Assert.Equal((int)ItemList.FIELD, MapController.sInstance.GetMapGrid(field.m_Coord).m_ObjectType);
		int price = GameController.GetCoinPrice(ItemList.FIELD);
		Assert.Equal(500 - price, PlayerController.GetDummyMoney());
		Press(UIController.sInstance.m_ShopIcon);
		EngineHost.Step(5);

		// The bench's shelf is below the screen: a drag on the shelves' back brings it up.
		Transform bench = Array.Find(ShopDialog.sInstance.GetComponentsInChildren<ShopItem>(), i => i.ItemId == (int)ItemList.WHITEBENCH)
			.transform.Find("unlockedObject/ShopItemIcon");
		Camera ui = UIController.sInstance.m_UICamera;
		Assert.True(Screen(ui, bench.position).y < 0f);
		EngineHost.Drag(new Vector2(568f, 40f), new Vector2(568f, 600f), 20);
		EngineHost.Step(60);
		Vector2 at = Screen(ui, bench.position);
		Assert.InRange(at.y, 0f, 640f);
		EngineHost.Tap(at);
		EngineHost.Step(3);
		EngineHost.Step(5);
		Press(UIController.GetDialog<ShopAkindoDialog>("DialogSHOPAkindo").m_BuyButton);
		Assert.True(TouchController.IsMovingMode());
		EngineHost.Step(3);
		Assert.False(UIController.IsDialogOpened("DialogSHOP"));

		// It comes up on a free cell, not on the field; decided where it stands: paid for (the coins shown too), on
		// the map, and in the save.
		ObjectManager placed = ObjectMoveAssistButtons.sInstance.TargetObject;
		Assert.True(MapController.sInstance.IsSpaced(placed.m_Coord, placed.EdgeLength(), placed));
		Press(buttons["DecideButton"]);
		Assert.False(TouchController.IsMovingMode());
		price += GameController.GetCoinPrice(ItemList.WHITEBENCH);
		Assert.Equal(500 - price, PlayerController.GetMoney());
		Assert.Equal(500 - price, PlayerController.GetDummyMoney());
		Assert.Equal((int)ItemList.WHITEBENCH, MapController.sInstance.GetMapGrid(placed.m_Coord).m_ObjectType);
		EngineHost.Step(3);
		Assert.Contains("\"item\":" + (int)ItemList.WHITEBENCH + ",", PlayerPrefs.GetString("savedata_island1"));
	}

	[Fact]
	public void DecorationPutInTheBox_ComesBackOutOfItThroughTheShop_Unpaid()
	{
		Vector2Int from = new Vector2Int(15, 5);
		StartIsland(new SaveDataModel_2.ObjectData { x = from.x, y = from.y, item = (int)ItemList.WHITEBENCH });
		PlayerController.SetLevel(1);
		PlayerController.SetMoney(500);
		StepUntil(() => ShopLayoutSettings.I.ShopLayoutData.ShopLayoutList != null);
		Dictionary<string, GameObject> buttons = AssistButtons();
		LiftAndDrag(Placed(ItemList.WHITEBENCH, from), from);
		Press(buttons["InBoxButton"]);
		Assert.Equal(1, PlayerController.GetCountInBox(ItemList.WHITEBENCH));
		Assert.Equal(-1, MapController.sInstance.GetMapGrid(from).m_ObjectType);

		// The box is kept in the save: the island started again from it still has the bench in the box.
		GameController.SaveAll();
		PlayerController.GetBox().Clear();
		EngineHost.LoadScene(Scenes.SWITCH_ISLAND);
		StepUntil(IslandSwitchScene.IslandLoaded);
		LoginBonusTests.CloseStartDialogs();
		StepUntil(() => ShopLayoutSettings.I.ShopLayoutData.ShopLayoutList != null);
		Assert.Equal(1, PlayerController.GetCountInBox(ItemList.WHITEBENCH));
		Assert.Equal(500, PlayerController.GetMoney());
		buttons = AssistButtons();

		// On the shop's shelf it is the one in the box: tapped, it comes out to be put down, and costs nothing.
		Press(UIController.sInstance.m_ShopIcon);
		EngineHost.Step(5);
		Transform bench = Array.Find(ShopDialog.sInstance.GetComponentsInChildren<ShopItem>(), i => i.ItemId == (int)ItemList.WHITEBENCH)
			.transform.Find("unlockedObject/ShopItemIcon");
		Press(bench.gameObject);
		EngineHost.Step(5);
		Press(UIController.GetDialog<ShopAkindoDialog>("DialogSHOPAkindo").m_BuyButton);
		Assert.True(TouchController.IsMovingMode());
		EngineHost.Step(3);
		Press(buttons["DecideButton"]);
		Assert.False(TouchController.IsMovingMode());
		Assert.Equal(500, PlayerController.GetMoney());
		Assert.Equal(0, PlayerController.GetCountInBox(ItemList.WHITEBENCH));
		ObjectManager placed = GameController.sInstance.ObjectList.Find(c => c != null && c.m_Item == ItemList.WHITEBENCH);
		Assert.Equal((int)ItemList.WHITEBENCH, MapController.sInstance.GetMapGrid(placed.m_Coord).m_ObjectType);
	}

	[Fact]
	public void ArchPutInTheBox_FliesToTheShopIcon_AndIsInTheBox()
	{
		// A decoration of no class of its own (the balloon arch's prefab holds only what every placed item has).
		Vector2Int from = new Vector2Int(15, 5);
		StartIsland(new SaveDataModel_2.ObjectData { x = from.x, y = from.y, item = (int)ItemList.BALLOONARCH });
		Dictionary<string, GameObject> buttons = AssistButtons();
		LiftAndDrag(Placed(ItemList.BALLOONARCH, from), from);
		Press(buttons["InBoxButton"]);
		Assert.NotNull(UIController.sInstance.m_ShopIcon.GetComponentInChildren<UIGetItemAnimation>(true));
		Assert.Equal(1, PlayerController.GetCountInBox(ItemList.BALLOONARCH));
		Assert.Equal(-1, MapController.sInstance.GetMapGrid(from).m_ObjectType);
	}

	[Fact]
	public void MovedDecoration_IsNotPutOnATakenCell_AndCancelSendsItBackAsItWas()
	{
		Vector2Int from = new Vector2Int(15, 5);
		Vector2Int taken = new Vector2Int(17, 6);
		StartIsland(
			new SaveDataModel_2.ObjectData { x = from.x, y = from.y, item = (int)ItemList.WHITEBENCH },
			new SaveDataModel_2.ObjectData { x = taken.x, y = taken.y, item = (int)ItemList.STREETLIGHT });
		Dictionary<string, GameObject> buttons = AssistButtons();
		MapController map = MapController.sInstance;
		ObjectManager bench = Placed(ItemList.WHITEBENCH, from);

		// Over the street light's cell it can't be put down: it stays in the finger's hold.
		LiftAndDrag(bench, taken);
		Press(buttons["TurnButton"]);
		Press(buttons["DecideButton"]);
		Assert.True(TouchController.IsMovingMode());
		Assert.Equal((int)ItemList.STREETLIGHT, map.GetMapGrid(taken).m_ObjectType);
		Assert.Equal("There is no room here.", UnityEngine.Object.FindObjectOfType<FieldText>().GetComponentInChildren<TextMeshHelper>().text);

		// Cancelled, it is back on its own cell, unturned.
		Press(buttons["CancelButton"]);
		Assert.False(TouchController.IsMovingMode());
		Assert.Equal(from, bench.m_Coord);
		Assert.False(bench.HasTurned);
		Assert.Equal((int)ItemList.WHITEBENCH, map.GetMapGrid(from).m_ObjectType);
		Assert.Equal((int)ItemList.STREETLIGHT, map.GetMapGrid(taken).m_ObjectType);
	}

	//===================================================================
	// J15 EXTENSION
	//===================================================================
	/// <summary>
	/// The island's clock (the server's time) moves on by the seconds.
	/// </summary>
	private static void Later(int seconds)
	{
		long now = new DateTimeOffset(ServerStatusController.GetCurrentServerTime()).ToUnixTimeSeconds();
		ServerStatusController.SetServerTime((int)now + seconds);
	}

	/// <summary>The signboard of the first land's back side (signboard 0), as the island scene holds it.</summary>
	private static ExtendFieldManager Signboard()
	{
		ExtendFieldManager[] kanbans = (ExtendFieldManager[])typeof(FirstMapManager).GetField("m_KanbanList", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(MapController.sInstance.GetFirstMapManager());
		return kanbans[0];
	}

	[Fact]
	public void Signboard_BelowItsLevelOrWithoutTheCoins_StartsNoExtension()
	{
		StartIsland();
		ExtendFieldManager signboard = Signboard();
		EngineHost.Step();

		// Below level 10 the board only tells the level.
		PlayerController.SetLevel(9);
		PlayerController.SetMoney(5000);
		signboard.SetExtendParam();
		EngineHost.Step(3);
		Assert.False(UIController.GetDialog<YesNoDialog>("DialogYesNo").gameObject.activeSelf);
		Assert.True(UIController.GetDialog<OkDialog>("DialogOk").gameObject.activeSelf);

		// At its level but short of its price, agreeing says how many coins are missing.
		PlayerController.SetLevel(10);
		PlayerController.SetMoney(500);
		signboard.SetExtendParam();
		EngineHost.Step(3);
		UIController.GetDialog<YesNoDialog>("DialogYesNo").ButtonReleased(new GameObject("ButtonOK").AddComponent<ButtonManager>());
		EngineHost.Step(8);
		Assert.True(UIController.GetDialog<CautionDialog>("DialogCaution").gameObject.activeSelf);
		Assert.Equal(500, PlayerController.GetMoney());
		Assert.False(signboard.m_IsExtending);
	}

	[Fact]
	public void Signboard_TappedAndAgreed_PaysForTheExtension_WhichOpensItsLandInItsTime()
	{
		StartIsland();
		PlayerController.SetLevel(10);
		PlayerController.SetMoney(5000);
		ExtendFieldManager signboard = Signboard();
		EngineHost.Step();
		MapController map = MapController.sInstance;
		Vector2Int land = new Vector2Int(8, 5);
		Assert.False(map.GetMapGrid(land).m_IsExtended);

		// A tap on the board asks for the price; agreed, it is paid and the gate cats come out to work.
		Camera camera = LookAt(signboard.transform.position);
		EngineHost.Tap(Screen(camera, signboard.transform.position));
		EngineHost.Step(3);
		YesNoDialog dialog = UIController.GetDialog<YesNoDialog>("DialogYesNo");
		Assert.True(dialog.gameObject.activeSelf);
		dialog.ButtonReleased(new GameObject("ButtonOK").AddComponent<ButtonManager>());
		EngineHost.Step(8);
		Assert.Equal(4000, PlayerController.GetMoney());
		Assert.True(signboard.m_IsExtending);
		Assert.InRange(signboard.GetDiffTime(), 59, 60);

		// Tapped again while under way, it offers only to finish now for rubies: no coins go, the time runs on.
		EngineHost.Tap(Screen(camera, signboard.transform.position));
		EngineHost.Step(3);
		Assert.False(dialog.gameObject.activeSelf);
		UseRubyDialog skip = UIController.GetDialog<UseRubyDialog>("DialogUseRuby");
		Assert.True(skip.gameObject.activeSelf);
		skip.ButtonReleased(new GameObject("NoButton").AddComponent<ButtonManager>());
		EngineHost.Step(8);
		Assert.Equal(4000, PlayerController.GetMoney());
		Assert.InRange(signboard.GetDiffTime(), 58, 60);
		EngineHost.Step(45);
		Assert.Contains(Character.GetCharaList(), c => c.CurrentState is CharacterState_ExtendCat);

		// A minute on, the land is open and the board stands on its next line (two columns on), taking taps for it.
		Vector3 from = signboard.transform.position;
		Later(61);
		EngineHost.Step(2);
		Assert.False(signboard.m_IsExtending);
		Assert.True(signboard.HasExtended(0));
		Assert.True(map.GetMapGrid(land).m_IsExtended);
		Assert.Equal(from + new Vector3(-4f, 2f, 2f), signboard.transform.position);
		camera = LookAt(signboard.transform.position);
		EngineHost.Tap(Screen(camera, signboard.transform.position));
		EngineHost.Step(3);
		Assert.True(dialog.gameObject.activeSelf);
		Assert.Equal(10000, signboard.GetPrice());
		GameController.SaveAll();
		Assert.Contains(0, SaveDataManager.GetSaveData().m_firstIslandData.map.extend_area);
	}
}
