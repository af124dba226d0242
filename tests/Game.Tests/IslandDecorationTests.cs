using System;
using System.IO;
using System.Reflection;
using GameServer;
using UnityEngine;
using Xunit;

/// <summary>
/// A decoration on the island as the host program builds it (its prefab's points by Scenes.FillEntryPoints), used by
/// a walking cat of the island's own: CharacterState_Walk tries the decorations (TryUseDecoparts), the one whose entry
/// point the cat steps on hands it its state, and the use ends.
/// </summary>
public class IslandDecorationTests : IDisposable
{
	private readonly string m_Folder;
	private readonly Server m_Server;

	public IslandDecorationTests()
	{
		m_Folder = Path.Combine(Path.GetTempPath(), "IslandDecorationTests-" + Guid.NewGuid().ToString("N"));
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

	[Fact]
	public void WalkingCat_NextToTheWhiteBench_SitsOnIt_AndGetsUpAndWalksOn()
	{
		IslandSwitchScene.NewDevice();
		SaveDataModel_2 save = IslandSwitchScene.PastTutorials();
		save.m_firstIslandData.objects.Add(new SaveDataModel_2.ObjectData { x = 15, y = 5, item = (int)ItemList.WHITEBENCH });
		save.m_firstIslandData.drarivan.total = 1;
		IslandSwitchScene.StartIsland(save);
		WhiteBench bench = null;
		IslandSwitchScene.StepUntil(() => (bench = GameController.sInstance.m_Game.GetComponentInChildren<WhiteBench>()) != null);
		Character cat = null;
		IslandSwitchScene.StepUntil(() => (cat = Array.Find(GameController.sInstance.m_Game.GetComponentsInChildren<Character>(), c => CatController.IsFree(c))) != null);

		// The cat walks in the cell in front of the bench's right side, in view (kept there until it tries the
		// decorations: its random steps would take it off).
		GameCamera.InstantMove(bench.transform.position);
		Vector3 cell = CharacterStateBase.NormalizePosition(MapController.sInstance.GetPositionByCoord(new Vector2Int(16, 5)));
		IslandSwitchScene.StepUntil(() =>
		{
			if (cat.State == CharacterState.Walk)
			{
				cat.transform.localPosition = cell;
			}
			return cat.State == CharacterState.Decoparts_WhiteBench;
		});
		Assert.True(bench.IsBusy());

		// It sits or naps, gets up and walks on; it doesn't take the bench again from the entry point it leaves on.
		IslandSwitchScene.StepUntil(() => cat.State == CharacterState.Walk);
		Assert.False(bench.IsBusy());
		EngineHost.Step(60);
		Assert.NotEqual(CharacterState.Decoparts_WhiteBench, cat.State);
	}

	[Fact]
	public void WalkingCat_FarFromTheGrave_LeavesIt_AndAtItsEntryWaitsThere()
	{
		Character cat = IslandWithOneCat(null);

		// A grave beside the cats on cell (15, 5), as its prefab is: its entry on the cell in front of its right side,
		// a second's wait, no fading.
		Vector3 at = CellPosition(15, 5);
		Vector3 cell = CellPosition(16, 5);
		Vector3 far = CellPosition(12, 5);
		GameObject graveObject = Placed("Grave", cat, at);
		Grave grave = graveObject.AddComponent<Grave>();
		Set(grave, "entryPoint", cell - at);
		Set(grave, "waitTime", 1f);
		Set(grave, "invisiableSprites", new exSprite[0]);
		graveObject.SetActive(true);

		// The cat walks four cells off: it doesn't take the grave from there.
		GameCamera.InstantMove(graveObject.transform.position);
		WalkOn(cat, far, 90, CharacterState.Decoparts_Grave);
		Assert.False(grave.IsBusy());

		// At its entry it takes it, waits and walks on; the grave is free again.
		WalkOn(cat, cell, -1, CharacterState.Decoparts_Grave);
		Assert.True(grave.IsBusy());
		IslandSwitchScene.StepUntil(() => cat.State == CharacterState.Walk);
		Assert.False(grave.IsBusy());
	}

	[Fact]
	public void WalkingCat_FarFromTheWhiteGhost_IsNotStartled_AndAtItsEntryIs()
	{
		Character cat = IslandWithOneCat(new SaveDataModel_2.ObjectData { x = 15, y = 5, item = (int)ItemList.WHITEGHOST });
		WhiteGhost ghost = GameController.sInstance.m_Game.GetComponentInChildren<WhiteGhost>();

		// The cat walks three cells off: the ghost doesn't startle it from there; at its entry it does.
		GameCamera.InstantMove(ghost.transform.position);
		Vector3 far = CellPosition(12, 5);
		WalkOn(cat, far, 90, CharacterState.Decoparts_WhiteGhost);
		WalkOn(cat, ghost.transform.localPosition + ghost.GetEntryPoints()[0], -1, CharacterState.Decoparts_WhiteGhost);
	}

	[Fact]
	public void CatAtATurnedJumpToSitsSecondEntry_GetsThatEntrysPoints_EachTimeItTakesIt()
	{
		// A jump-to-sit part on a turned placed object (a white bench on cell (15, 5)), with two entries, each with
		// its own points.
		Character cat = IslandWithOneCat(new SaveDataModel_2.ObjectData { x = 15, y = 5, item = (int)ItemList.WHITEBENCH, turn = true });
		WhiteBench bench = GameController.sInstance.m_Game.GetComponentInChildren<WhiteBench>();
		JumpToSit jump = bench.gameObject.AddComponent<JumpToSit>();
		Assert.True(jump.IsTurned());
		jump.entryPoints = new Vector3[] { new Vector3(-2f, 0f, 0f), new Vector3(2f, 0f, 0f) };
		jump.m_Param = new JumpToSit.RoutineParam[]
		{
			new JumpToSit.RoutineParam { entryPoint = new Vector3(-2f, 0f, 0f), landingPoint = new Vector3(-1f, 1f, 0f), actionPoint = new Vector3(-0.5f, 1f, 0f) },
			new JumpToSit.RoutineParam { entryPoint = new Vector3(2f, 0f, 0f), landingPoint = new Vector3(1f, 1f, 0f), actionPoint = new Vector3(0.5f, 1f, 0f) },
		};

		// The cat on the second entry (mirrored with the object) takes the part twice: each time with the second
		// entry's points, mirrored.
		cat.transform.localPosition = bench.transform.localPosition + new Vector3(-2f, 0f, 0f);
		for (int use = 0; use < 2; use++)
		{
			JumpToSit.RoutineParam param = (JumpToSit.RoutineParam)jump.TryUse(cat).param;
			Assert.Equal(new Vector3(-2f, 0f, 0f), param.entryPoint);
			Assert.Equal(new Vector3(-1f, 1f, 0f), param.landingPoint);
			Assert.Equal(new Vector3(-0.5f, 1f, 0f), param.actionPoint);
			jump.Finish(param.useFlag);
		}
	}

	[Fact]
	public void CatAtTheTightRopesEntry_TakesIt_ForAPlayTimeOfTenToTwentySeconds()
	{
		Character cat = IslandWithOneCat(null);

		// A tightrope beside the cats on cell (15, 5), as its prefab is: one entry (the actor's) in front of its right
		// side, its bar, rope and pulley.
		Vector3 at = CellPosition(15, 5);
		Vector3 cell = CellPosition(16, 5);
		GameObject ropeObject = Placed("CircusTightRope", cat, at);
		CircusTightRope rope = ropeObject.AddComponent<CircusTightRope>();
		Set(rope, "m_Bar", new GameObject("Bar"));
		Set(rope, "m_RopeList", new GameObject[] { new GameObject("Rope") });
		Set(rope, "m_CycleList", new exSprite[] { new GameObject("Cycle").AddComponent<exSprite>() });
		Set(rope, "m_Anime", ropeObject.AddComponent<exSpriteAnimation>());
		Set(rope, "m_EntryPoints", new Vector3[] { cell - at });
		Set(rope, "m_TumblePoints", new Vector3[1]);
		Set(rope, "m_VisitPoints", new Vector3[1]);
		Set(rope, "m_Ctype", new CircusTightRope.CharacterType[] { CircusTightRope.CharacterType.ACTOR });
		rope.m_param = new CircusTightRope.RoutineParam[] { new CircusTightRope.RoutineParam { routes = new CircusTightRope.Route[0], slides = new CircusTightRope.Route[0] } };
		ropeObject.SetActive(true);

		// The cat on the entry takes it; its play lasts the play time (10 to 20 seconds), not a tumble's.
		cat.transform.localPosition = cell;
		Assert.NotNull(rope.TryUse(cat));
		Assert.InRange(rope.PlayingTime, rope.minPlayTime, rope.maxPlayTime);
	}

	[Fact]
	public void IslandCats_BeforeTheBridgeIsBuilt_StartOnTheFirstLand()
	{
		// The cats start on the open cells (those past the unbuilt bridge are not), near the view and its decorations.
		IslandSwitchScene.NewDevice();
		SaveDataModel_2 save = IslandSwitchScene.PastTutorials();
		save.m_firstIslandData.drarivan.total = 20;
		IslandSwitchScene.StartIsland(save);
		Character[] cats = GameController.sInstance.m_Game.GetComponentsInChildren<Character>();
		Assert.True(cats.Length >= 20);
		foreach (Character cat in cats)
		{
			Assert.True(MapController.sInstance.Position2NearCoord(cat.transform.localPosition).y < MapControllerConstant.FIRST_LAND_ROW_MIN[1]);
		}
	}

	/// <summary>
	/// The island of a player past the tutorials with one cat and, when given, a placed object (ready); its free cat.
	/// </summary>
	private static Character IslandWithOneCat(SaveDataModel_2.ObjectData placed)
	{
		IslandSwitchScene.NewDevice();
		SaveDataModel_2 save = IslandSwitchScene.PastTutorials();
		if (placed != null)
		{
			save.m_firstIslandData.objects.Add(placed);
		}
		save.m_firstIslandData.drarivan.total = 1;
		IslandSwitchScene.StartIsland(save);
		IslandSwitchScene.StepUntil(() => placed == null || Array.Exists(GameController.sInstance.m_Game.GetComponentsInChildren<ObjectManager>(),
			o => o.m_Coord == new Vector2Int(placed.x, placed.y) && o.IsReady()));
		Character cat = null;
		IslandSwitchScene.StepUntil(() => (cat = Array.Find(GameController.sInstance.m_Game.GetComponentsInChildren<Character>(), c => CatController.IsFree(c))) != null);
		return cat;
	}

	/// <summary>
	/// The cat walks on the spot (kept there while it walks; its random steps would take it off): for frames
	/// frames, never taking the state, or (frames -1) until it takes the state.
	/// </summary>
	private static void WalkOn(Character cat, Vector3 spot, int frames, CharacterState state)
	{
		for (int frame = 0; frame != frames && cat.State != state; frame++)
		{
			Assert.True(frame < 3000, "no answer");
			if (cat.State == CharacterState.Walk)
			{
				cat.transform.localPosition = spot;
			}
			EngineHost.Step();
		}
		Assert.Equal(frames < 0, cat.State == state);
	}

	[Fact]
	public void CatInTheMagicShop_DoesItsActions_AndGoesBackOutOfTheDoorAndWalksOn()
	{
		Character cat;
		MagicShop shop = MagicShopEntered(out cat);

		// It goes from spot to spot, back to the door and out, and walks on; the shop is free again.
		IslandSwitchScene.StepUntil(() => cat.State == CharacterState.Walk);
		Assert.False(shop.IsBusy());
	}

	[Fact]
	public void CatInTheMagicShop_ItsShopLiftedOnTheWayToASpot_LeavesThatSpotFree()
	{
		Character cat;
		MagicShop shop = MagicShopEntered(out cat);
		MagicShop.ActionType spot = Array.Find(new MagicShop.ActionType[] { MagicShop.ActionType.Magic, MagicShop.ActionType.Pot, MagicShop.ActionType.Shelf, MagicShop.ActionType.Scroll }, t => shop.IsAction(t));
		Assert.True(shop.IsAction(spot));

		// The player lifts the shop to move it (the move buttons show beside it and take it) before the cat is there:
		// the cat leaves, and its spot is free for the next cat.
		UIController.MoveObjectMoveAssistButtons(shop.transform.position);
		ObjectMoveAssistButtons.sInstance.TargetObject = shop.GetComponent<ObjectManager>();
		IslandSwitchScene.StepUntil(() => cat.State != CharacterState.Decoparts_MagicShop);
		Assert.False(shop.IsAction(spot));
		Assert.False(shop.IsBusy());
	}

	/// <summary>
	/// A magic shop placed on cell (15, 5) beside the island's one cat, which steps on its entry (the cell in front of
	/// its right side), goes in and sets off to the spot of its first action. The shop has a spot (node) for each
	/// action (Start, Magic, Pot, Shelf, Scroll), each one linked to the others, a row a little behind it; a cat that
	/// has used it waits ten seconds before it takes a decoration again.
	/// </summary>
	private static MagicShop MagicShopEntered(out Character cat)
	{
		Character free = IslandWithOneCat(null);
		Vector3 at = CellPosition(15, 5);
		Vector3 cell = CellPosition(16, 5);
		GameObject shopObject = Placed("MagicShop", free, at);
		ObjectManager placed = shopObject.AddComponent<ObjectManager>();
		System.Collections.Generic.List<TransNode> nodes = new System.Collections.Generic.List<TransNode>();
		for (int i = 0; i < 5; i++)
		{
			GameObject node = new GameObject("Node" + i);
			node.transform.parent = shopObject.transform;
			node.transform.localPosition = new Vector3(i - 2f, 1f, 0f);
			nodes.Add(node.AddComponent<TransNode>());
		}
		foreach (TransNode node in nodes)
		{
			node.m_connectNode = nodes.FindAll(n => n != node);
		}
		GameObject wand = new GameObject("MagicWand");
		wand.transform.parent = shopObject.transform;
		MagicShop shop = shopObject.AddComponent<MagicShop>();
		shop.extraUseInterval = 10;
		Set(shop, "m_entryPoints", new Vector3[] { cell - at });
		Set(shop, "m_nodeList", nodes);
		Set(shop, "m_magicWand", wand);
		Set(shop, "m_animeObjs", new Transform[0]);
		shopObject.SetActive(true);
		placed.RequestLoad();

		GameCamera.InstantMove(shopObject.transform.position);
		WalkOn(free, cell, -1, CharacterState.Decoparts_MagicShop);
		cat = free;
		return shop;
	}

	[Fact]
	public void ActorCatOnTheTightRope_JumpingDown_FadesTheCycleOutBeforeItIsHidden()
	{
		Character cat = IslandWithOneCat(null);

		// A tightrope for one actor on cell (15, 5): its entry on the cell in front of its right side, a run up to the
		// top (where the cycle is shown), a run along the rope that ends the act, and the point it jumps down to; the
		// cycle is two pictures.
		Vector3 at = CellPosition(15, 5);
		Vector3 cell = CellPosition(16, 5);
		Vector3 far = CellPosition(14, 5);
		GameObject ropeObject = Placed("CircusTightRope", cat, at);
		exSprite[] cycles = new exSprite[2];
		for (int i = 0; i < cycles.Length; i++)
		{
			GameObject cycle = new GameObject("Cycle" + i);
			cycle.transform.parent = ropeObject.transform;
			cycles[i] = cycle.AddComponent<exSprite>();
			cycles[i].enabled = false;
		}
		GameObject rope = new GameObject("Rope");
		rope.transform.parent = ropeObject.transform;
		GameObject bar = new GameObject("Bar");
		bar.transform.parent = ropeObject.transform;
		CircusTightRope tightRope = ropeObject.AddComponent<CircusTightRope>();
		CircusTightRope.RoutineParam route = new CircusTightRope.RoutineParam();
		route.routes = new CircusTightRope.Route[] { new CircusTightRope.Route { type = CircusTightRope.ActionType.RUN, point = new Vector3(0f, 2f, 0f), cycleTurn = true } };
		route.slides = new CircusTightRope.Route[] { new CircusTightRope.Route { type = CircusTightRope.ActionType.RUN, point = new Vector3(-1f, 2f, 0f), end = true } };
		tightRope.m_param = new CircusTightRope.RoutineParam[] { route };
		Set(tightRope, "m_EntryPoints", new Vector3[] { cell - at });
		Set(tightRope, "m_TumblePoints", new Vector3[] { far - at });
		Set(tightRope, "m_VisitPoints", new Vector3[] { far - at });
		Set(tightRope, "m_Ctype", new CircusTightRope.CharacterType[] { CircusTightRope.CharacterType.ACTOR });
		Set(tightRope, "m_Anime", cycles[0].gameObject.AddComponent<exSpriteAnimation>());
		Set(tightRope, "m_CycleList", cycles);
		Set(tightRope, "m_RopeList", new GameObject[] { rope });
		Set(tightRope, "m_Bar", bar);
		Set(tightRope, "maxCharacterCount", 1);
		ropeObject.SetActive(true);

		// The cat steps on the entry, runs up, shows the cycle and runs along the rope.
		GameCamera.InstantMove(ropeObject.transform.position);
		WalkOn(cat, cell, -1, CharacterState.Decoparts_CircusTightRope);
		IslandSwitchScene.StepUntil(() => tightRope.HasRoute.Count == 1 && tightRope.HasRoute[0].State == CircusTightRope.ActionState.CYCLEEND);

		// Before it jumps down, the cycle fades out where it is seen: each picture is hidden only when it has faded.
		IslandSwitchScene.StepUntil(() => cycles[0].color.a < 0.5f);
		Assert.True(cycles[0].enabled);
		IslandSwitchScene.StepUntil(() => !cycles[1].enabled);
		Assert.False(cycles[0].enabled);
		Assert.True(cycles[1].color.a < 0.1f);
	}

	[Fact]
	public void WalkingCat_AtTheRockingReindeersSecondEntry_RidesIt_AndGetsOffAndWalksOn()
	{
		IslandSwitchScene.NewDevice();
		SaveDataModel_2 save = IslandSwitchScene.PastTutorials();
		save.m_firstIslandData.drarivan.total = 1;
		IslandSwitchScene.StartIsland(save);
		Character cat = null;
		IslandSwitchScene.StepUntil(() => (cat = Array.Find(GameController.sInstance.m_Game.GetComponentsInChildren<Character>(), c => CatController.IsFree(c))) != null);

		// A rocking reindeer beside the cats on cell (15, 5), as its prefab is: its head and body pictures under its
		// rocking part, two entries (the second on the cell in front of its right side), one frame of rocking.
		Vector3 at = CharacterStateBase.NormalizePosition(MapController.sInstance.GetPositionByCoord(new Vector2Int(15, 5)));
		Vector3 cell = CharacterStateBase.NormalizePosition(MapController.sInstance.GetPositionByCoord(new Vector2Int(16, 5)));
		Vector3 far = CharacterStateBase.NormalizePosition(MapController.sInstance.GetPositionByCoord(new Vector2Int(14, 5)));
		GameObject reindeerObject = new GameObject("RockingReindeer");
		reindeerObject.SetActive(false);
		reindeerObject.transform.parent = cat.transform.parent;
		reindeerObject.transform.localPosition = at;
		GameObject rocking = new GameObject("Rocking");
		rocking.transform.parent = reindeerObject.transform;
		GameObject head = new GameObject("head");
		head.transform.parent = rocking.transform;
		head.AddComponent<exSprite>().SetSprite(ScriptableObject.CreateInstance<exAtlas>(), -1);
		GameObject body = new GameObject("body");
		body.transform.parent = rocking.transform;
		body.AddComponent<exSprite>();
		RockingReindeerManager manager = rocking.AddComponent<RockingReindeerManager>();
		manager.frames = new RockingReindeerManager.FrameDef[] { new RockingReindeerManager.FrameDef() };
		manager.rotateDefs = new RockingReindeerManager.RotateDef[] { new RockingReindeerManager.RotateDef() };
		Set(manager, "charaAnchor", new Vector3[2]);
		Set(manager, "charaPositions", new Vector3[1]);
		Set(manager, "charaRotations", new float[1]);
		RockingReindeer reindeer = reindeerObject.AddComponent<RockingReindeer>();
		reindeer.entryPoints = new Vector3[] { far - at, cell - at };
		reindeer.sitPoints = new Vector3[2];
		reindeer.jumpPoints = new Vector3[2];
		reindeer.exitPoints = new Vector3[] { far - at, cell - at };
		Set(reindeer, "head", head);
		Set(reindeer, "body", body);
		Set(reindeer, "sitTimes", new float[] { 1f, 1f });
		Set(reindeer, "sitStartTimings", new float[] { 1f, 1f });
		Set(reindeer, "minSitTime", 1f);
		Set(reindeer, "maxSitTime", 1f);
		reindeerObject.SetActive(true);

		// The cat steps on the second entry and gets on.
		GameCamera.InstantMove(reindeerObject.transform.position);
		IslandSwitchScene.StepUntil(() =>
		{
			if (cat.State == CharacterState.Walk)
			{
				cat.transform.localPosition = cell;
			}
			return cat.State == CharacterState.Decoparts_RockingReindeer;
		});
		Assert.True(reindeer.IsBusy());

		// It rides, gets off and walks on; the reindeer is free again.
		IslandSwitchScene.StepUntil(() => cat.State == CharacterState.Walk);
		IslandSwitchScene.StepUntil(() => !reindeer.IsBusy());
	}

	[Fact]
	public void WalkingCat_AtTheKotatsu_SitsInIt_AndWalksOutFromWhereItGotUp()
	{
		Character cat = IslandWithOneCat(null);

		// A kotatsu on cell (15, 5) with one seat in its middle, entered from the cell in front of its right side; its
		// cats only sit, for a second.
		Vector3 at = CellPosition(15, 5);
		Vector3 cell = CellPosition(16, 5);
		GameObject kotatsuObject = Placed("Kotatsu", cat, at);
		Kotatsu kotatsu = kotatsuObject.AddComponent<Kotatsu>();
		kotatsu.entryPoints = new Vector3[] { cell - at };
		kotatsu.routes = new Kotatsu.Route[] { new Kotatsu.Route { sitStartPoint = (cell - at) * 0.5f, sitPointIndex = 0 } };
		kotatsu.sitPoints = new Vector3[1];
		kotatsu.sitEndPoints = new Vector3[1];
		kotatsu.sitLookPoints = new Vector3[1];
		kotatsu.sleepPoints = new Vector3[1];
		kotatsu.layPoints = new Vector3[1];
		kotatsu.minSitTime = 1f;
		kotatsu.maxSitTime = 1f;
		kotatsu.layParsent = 0f;
		kotatsu.sleepParsent = 0f;
		kotatsuObject.SetActive(true);

		GameCamera.InstantMove(kotatsuObject.transform.position);
		WalkOn(cat, cell, -1, CharacterState.Decoparts_Kotatsu);
		Assert.True(kotatsu.IsBusy());

		// It sits, gets up in the middle and walks out to the entry point, a step a frame (it isn't put there at once).
		float longest = 0f;
		Vector3 last = cat.transform.localPosition;
		IslandSwitchScene.StepUntil(() =>
		{
			longest = Mathf.Max(longest, (cat.transform.localPosition - last).magnitude);
			last = cat.transform.localPosition;
			return cat.State != CharacterState.Decoparts_Kotatsu;
		});
		Assert.True(longest < (cell - at).magnitude * 0.5f);
		IslandSwitchScene.StepUntil(() => !kotatsu.IsBusy());
	}

	[Fact]
	public void WalkingCat_AtTheCafe_LooksAtItsScriptsPoint_AndWalksOn()
	{
		Character cat = IslandWithOneCat(null);

		// A cafe on cell (15, 5) entered from the cell in front of its right side, whose first script has the cat look
		// at its point 0 (down to the left of the entry, as the cafe's points are offsets from it), wait and end.
		Vector3 at = CellPosition(15, 5);
		Vector3 cell = CellPosition(16, 5);
		GameObject cafeObject = Placed("CafeHouse", cat, at);
		CafeHouse cafe = cafeObject.AddComponent<CafeHouse>();
		CharaScriptData script = ScriptableObject.CreateInstance<CharaScriptData>();
		script.data.Add(new CharaScriptData.Data(CharaScript.Type.LOOK_POS, new int[] { 0 }));
		script.data.Add(new CharaScriptData.Data(CharaScript.Type.WAIT, null, new float[] { 1f }));
		script.data.Add(new CharaScriptData.Data(CharaScript.Type.END));
		Set(cafe, "m_entryPoint", cell - at);
		Set(cafe, "m_posList", new System.Collections.Generic.List<Vector3> { cell - at + new Vector3(-3f, -1f, 0f) });
		Set(cafe, "m_terraceRightParam", script);
		cafeObject.SetActive(true);

		GameCamera.InstantMove(cafeObject.transform.position);
		WalkOn(cat, cell, -1, CharacterState.Decoparts_Script);
		Assert.True(cafe.IsBusy());

		// It faces down to the left, towards the point, while it waits; then it walks on and the cafe is free.
		EngineHost.Step(10);
		Assert.Equal(CharacterState.Decoparts_Script, cat.State);
		Assert.Equal(Character.DIRECTION.Left, cat.Direction);
		IslandSwitchScene.StepUntil(() => cat.State != CharacterState.Decoparts_Script);
		IslandSwitchScene.StepUntil(() => !cafe.IsBusy());
	}

	[Fact]
	public void WalkingCat_AtTheParadeAnimal_JumpsOnFacingItsSeat_RidesAndWalksOn()
	{
		Character cat = IslandWithOneCat(null);

		// A parade animal on cell (15, 5) with one seat, boarded from the cell in front of its right side by a jump up
		// to the left (back left).
		Vector3 at = CellPosition(15, 5);
		Vector3 cell = CellPosition(16, 5);
		GameObject vehicleObject = Placed("VehicleAnimal", cat, at);
		GameObject carObject = new GameObject("Animal");
		carObject.transform.parent = vehicleObject.transform;
		carObject.transform.localPosition = Vector3.zero;
		new GameObject("front").transform.parent = carObject.transform;
		new GameObject("back").transform.parent = carObject.transform;
		ParadeAnimal car = carObject.AddComponent<ParadeAnimal>();
		car.frontObj = carObject.transform.Find("front").gameObject;
		car.backObj = carObject.transform.Find("back").gameObject;
		car.spriteAnim = new exSpriteAnimation[0];
		car.drarivanPos = new Vector3[1];
		VehicleAnimal vehicle = vehicleObject.AddComponent<VehicleAnimal>();
		vehicle.paradeCars = new ParadeCarBase[] { car };
		vehicle.entryPoints = new Vector3[] { cell - at };
		Set(vehicle, "m_jumpStartPos", new System.Collections.Generic.List<Vector3> { cell - at });
		Set(vehicle, "m_jumpEndPos", new System.Collections.Generic.List<Vector3> { cell - at + new Vector3(-1f, 0.5f, 0f) });
		vehicleObject.SetActive(true);

		GameCamera.InstantMove(vehicleObject.transform.position);
		WalkOn(cat, cell, -1, CharacterState.Decoparts_VehicleAnimal);

		// Through the jump it faces back left, where it jumps; it sits, rides the lap and walks on.
		System.Collections.Generic.List<Character.DIRECTION> jumping = new System.Collections.Generic.List<Character.DIRECTION>();
		IslandSwitchScene.StepUntil(() =>
		{
			if (cat.animeManager.CurrentAnime == CharaAnime.Jump2)
			{
				jumping.Add(cat.Direction);
			}
			return cat.State != CharacterState.Decoparts_VehicleAnimal;
		});
		Assert.NotEmpty(jumping);
		Assert.All(jumping, d => Assert.Equal(Character.DIRECTION.Back, d));
		IslandSwitchScene.StepUntil(() => !vehicle.IsBusy());
	}

	/// <summary>Where a cat stands on the cell, at its depth.</summary>
	private static Vector3 CellPosition(int x, int y)
	{
		return CharacterStateBase.NormalizePosition(MapController.sInstance.GetPositionByCoord(new Vector2Int(x, y)));
	}

	/// <summary>An inactive object on the cat's island at the point, to take a decoration's prefab parts.</summary>
	private static GameObject Placed(string name, Character cat, Vector3 at)
	{
		GameObject placed = new GameObject(name);
		placed.SetActive(false);
		placed.transform.parent = cat.transform.parent;
		placed.transform.localPosition = at;
		return placed;
	}

	private static void Set(object target, string name, object value)
	{
		target.GetType().GetField(name, BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance).SetValue(target, value);
	}
}
