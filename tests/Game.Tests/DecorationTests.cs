using System;
using System.Reflection;
using System.Threading.Tasks;
using UnityEngine;
using Xunit;

/// <summary>
/// Parts P03/P04: a placed decoration (DecopartsManager) used by a cat through the game's own code.
/// CatController sends the nearest free cat to the decoration (CharacterState_GotoDecoparts), the
/// cat runs over the island's grid to the decoration's entry point, the decoration hands it its
/// own state (TryUse → IsUsable → CharacterState_Decoparts_*), the cat plays it, and when that
/// routine ends the decoration is free again and the cat is back on its free walk.
/// </summary>
public class DecorationTests : IDisposable
{
	public DecorationTests()
	{
		EngineHost.Reset();
	}

	public void Dispose()
	{
		EngineHost.Reset();
	}

	private static Character CreateCat(Transform island, Vector3 position)
	{
		if (CatController.sInstance == null)
		{
			GameObject prefab = Resources.Load<GameObject>("CharacterTests/Drarivan");
			prefab.AddComponent<exSprite>();
			prefab.AddComponent<exSpriteAnimation>();
			prefab.AddComponent<Character>();
			prefab.AddComponent<CharacterAnimeManager>();
			GameController game = new GameObject("GameController").AddComponent<GameController>();
			game.m_CharaAnimeOptionParam = Resources.Load<CharaAnimeOptionParam>("CharaAnimeOptionParam.param");
			game.m_CharaAnimeOptionParamOld = game.m_CharaAnimeOptionParam;
			CatController cats = new GameObject("CatController").AddComponent<CatController>();
			cats.characterPrefab = prefab;
			ServerStatusController.SetServerTime(1500000000);
		}
		GameObject cat = (GameObject)UnityEngine.Object.Instantiate(CatController.sInstance.characterPrefab);
		cat.name = "Cat";
		cat.transform.parent = island;
		cat.transform.localPosition = position;
		Character chara = cat.GetComponent<Character>();
		chara.RandomMoveSpped = false;
		return chara;
	}

	[Fact]
	public void FreeCatSentToABeachChair_SleepsOnIt_ThenWalksFreelyAgain()
	{
		// The island: its camera and its grid (the first island with nothing on it).
		GameObject camera = new GameObject("GameCamera");
		camera.AddComponent<Camera>();
		camera.AddComponent<GameCamera>();
		GameObject island = new GameObject("Island");
		MapController map = island.AddComponent<MapController>();

		// A beach chair placed on cell (15, 5) and loaded, the way the island places its objects.
		Vector2Int chairCell = new Vector2Int(15, 5);
		GameObject chairObject = new GameObject("BeachChair");
		chairObject.transform.parent = island.transform;
		ObjectManager placed = chairObject.AddComponent<ObjectManager>();
		BeachChair chair = chairObject.AddComponent<BeachChair>();
		EngineHost.Step();
		placed.SetOnMap(chairCell);
		placed.SpriteLoad();

		// Its entry is the centre of the next cell to the front right (cell (16, 5)), at the depth
		// a cat standing there has; it sits and sleeps a little further in. A short nap keeps the
		// test quick.
		Vector3 entryCell = CharacterStateBase.NormalizePosition(map.GetPositionByCoord(new Vector2Int(16, 5)));
		chair.entryPoint = entryCell - chairObject.transform.localPosition;
		chair.sitPoint = chair.entryPoint + new Vector3(-0.6f, 0.1f, 0f);
		chair.sleepPoint = chair.sitPoint + new Vector3(0f, 0.2f, 0f);
		chair.minSleepTime = 1f;
		chair.maxSleepTime = 1f;

		// A free cat walking a few cells away.
		Character cat = CreateCat(island.transform, CharacterStateBase.NormalizePosition(map.GetPositionByCoord(new Vector2Int(16, 9))));
		for (int frame = 0; frame < 30 && !(placed.IsReady() && CatController.IsFree(cat)); frame++)
		{
			EngineHost.Step();
		}
		Assert.True(placed.IsReady());
		Assert.True(CatController.IsFree(cat));
		Assert.False(chair.IsBusy());

		// The island calls a free cat over to the chair: the cat leaves its walk for the chair.
		CatController.GotoFreeCatToDecoparts(placed, true, 1);
		Assert.True(cat.HasNextState());
		Assert.False(CatController.IsFree(cat));

		// It runs there and takes the chair: the chair's own state starts and the chair is busy.
		bool wentToChair = false;
		bool reachedChair = false;
		for (int frame = 0; frame < 20 * 30 && !reachedChair; frame++)
		{
			EngineHost.Step();
			if (cat.State == CharacterState.GotoDecoparts && chair.GetGotoDecopartsChara() == 1)
			{
				wentToChair = true;
			}
			reachedChair = cat.State == CharacterState.Decoparts_BeachChair;
		}
		Assert.True(wentToChair);
		Assert.True(reachedChair);
		Assert.IsType<CharacterState_Decoparts_BeachChair>(cat.CurrentState);
		Assert.True(chair.IsBusy());
		Assert.Equal(0, chair.GetGotoDecopartsChara());
		Assert.Same(chair, cat.LastUseDecoparts);
		Assert.False(CatController.IsFree(cat));

		// It lies on the chair (at the sleep point) for its nap.
		bool slept = false;
		for (int frame = 0; frame < 10 * 30 && cat.State == CharacterState.Decoparts_BeachChair; frame++)
		{
			EngineHost.Step();
			Vector3 offset = cat.transform.localPosition - chairObject.transform.localPosition;
			if (((Vector2)(offset - chair.sleepPoint)).sqrMagnitude < 0.0001f)
			{
				slept = true;
			}
		}
		Assert.True(slept);

		// Up again and off the chair: the chair is free and the cat is back on its free walk.
		EngineHost.Step(2);
		Assert.Equal(CharacterState.Walk, cat.State);
		Assert.False(chair.IsBusy());
		Vector3 left = cat.transform.localPosition - chairObject.transform.localPosition;
		Assert.True(((Vector2)(left - chair.entryPoint)).sqrMagnitude < 0.5f);
	}

	[Fact]
	public void CatOnATrampoline_BouncesAndJumpsOff_SetsUsedAndWalksFreelyAgain()
	{
		GameObject camera = new GameObject("GameCamera");
		camera.AddComponent<Camera>();
		camera.AddComponent<GameCamera>();
		GameObject island = new GameObject("Island");
		MapController map = island.AddComponent<MapController>();

		// A trampoline placed on cell (15, 5), with a springy surface: gravity, spring, push-back
		// and how far it squashes.
		GameObject trampolineObject = new GameObject("Trampoline");
		trampolineObject.transform.parent = island.transform;
		ObjectManager placed = trampolineObject.AddComponent<ObjectManager>();
		Trampoline trampoline = trampolineObject.AddComponent<Trampoline>();
		EngineHost.Step();
		placed.SetOnMap(new Vector2Int(15, 5));
		placed.SpriteLoad();
		trampoline.param1 = -20f;
		trampoline.param2 = -400f;
		trampoline.param3 = 60f;
		trampoline.param4 = -1f;
		trampoline.param5 = 0.3f;
		trampoline.param6 = 0.5f;

		// A free cat with its shadow and a jump clip (the jumps on and off last one play of it).
		Character cat = CreateCat(island.transform, CharacterStateBase.NormalizePosition(map.GetPositionByCoord(new Vector2Int(16, 9))));
		new GameObject("Shadow").transform.parent = cat.transform;
		foreach (string clipName in new string[] { "jumpFront02", "jumpBack02" })
		{
			exSpriteAnimClip clip = new exSpriteAnimClip();
			clip.name = clipName;
			clip.frameInfos.Add(new exSpriteAnimClip.FrameInfo { length = 0.3f });
			cat.GetComponent<exSpriteAnimation>().animations.Add(clip);
		}
		for (int frame = 0; frame < 30 && !(placed.IsReady() && CatController.IsFree(cat)); frame++)
		{
			EngineHost.Step();
		}
		Assert.True(CatController.IsFree(cat));
		CharacterState_Decoparts_Trampoline.Used = false;

		// The cat walks onto the front right entry (at a walking cat's depth) and the trampoline takes it, as TryUseDecoparts does.
		Vector3[] entries = trampoline.GetEntryPoints();
		cat.transform.localPosition = CharacterStateBase.NormalizePosition(trampolineObject.transform.localPosition + entries[0]);
		DecopartsManager.Param param = trampoline.TryUse(cat);
		Assert.NotNull(param);
		Assert.True(trampoline.IsBusy());
		cat.ChangeState(param.state, param);

		bool played = false;
		bool jumping = false;
		bool squashed = false;
		bool bouncedUp = false;
		float restY = float.MaxValue;
		for (int frame = 0; frame < 30 * 30 && !(played && cat.State == CharacterState.Walk); frame++)
		{
			EngineHost.Step();
			played |= cat.State == CharacterState.Decoparts_Trampoline;
			if (trampoline.Jumping)
			{
				jumping = true;
				float y = cat.transform.localPosition.y;
				restY = Mathf.Min(restY, y);
				bouncedUp |= y > restY + 0.5f;
				squashed |= trampolineObject.transform.localScale.y < 0.99f;
			}
		}
		Assert.True(played);
		Assert.True(jumping);
		Assert.True(squashed);
		Assert.True(bouncedUp);

		// Off again at one of its entries, the trampoline free and unsquashed, the review tutorial told.
		Assert.Equal(CharacterState.Walk, cat.State);
		Assert.True(CharacterState_Decoparts_Trampoline.Used);
		Assert.False(trampoline.IsBusy());
		Assert.False(trampoline.Jumping);
		Assert.Equal(Vector3.one, trampolineObject.transform.localScale);
		Vector3 offset = cat.transform.localPosition - trampolineObject.transform.localPosition;
		Assert.Contains(entries, e => ((Vector2)(offset - e)).sqrMagnitude < 0.25f);
	}

	[Fact]
	public void CatSentToAStatue_TakesTheNearEntryItRunsTo_WhileAnEarlierEntryIsFreeAndFar()
	{
		GameObject camera = new GameObject("GameCamera");
		camera.AddComponent<Camera>();
		camera.AddComponent<GameCamera>();
		GameObject island = new GameObject("Island");
		MapController map = island.AddComponent<MapController>();

		// A statue to ride on cell (15, 5) with two entries on opposite sides: entry 0 at the back
		// left (cell (14, 5)), entry 1 at the front right (cell (16, 5)), far apart.
		GameObject statueObject = new GameObject("StatueRide");
		statueObject.transform.parent = island.transform;
		ObjectManager placed = statueObject.AddComponent<ObjectManager>();
		StatueRide statue = statueObject.AddComponent<StatueRide>();
		EngineHost.Step();
		placed.SetOnMap(new Vector2Int(15, 5));
		placed.SpriteLoad();
		Vector3 back = CharacterStateBase.NormalizePosition(map.GetPositionByCoord(new Vector2Int(14, 5))) - statueObject.transform.localPosition;
		Vector3 front = CharacterStateBase.NormalizePosition(map.GetPositionByCoord(new Vector2Int(16, 5))) - statueObject.transform.localPosition;
		statue.entryPoints = new Vector3[] { back, front };
		StatueRide.RouteParam route = new StatueRide.RouteParam();
		route.type = StatueRide.ActionType.IN;
		route.path = new Vector3[] { front, front + new Vector3(-0.6f, 0.5f, 0f) };
		statue.routeParam = new StatueRide.RouteParam[] { route };

		// A free cat in front of the statue: entry 1 is the nearer one.
		Character cat = CreateCat(island.transform, CharacterStateBase.NormalizePosition(map.GetPositionByCoord(new Vector2Int(16, 9))));
		for (int frame = 0; frame < 30 && !(placed.IsReady() && CatController.IsFree(cat)); frame++)
		{
			EngineHost.Step();
		}
		Assert.True(CatController.IsFree(cat));

		// Called over, it runs to entry 1 and rides the statue from there.
		CatController.GotoFreeCatToDecoparts(placed, true, 1);
		bool reached = false;
		for (int frame = 0; frame < 20 * 30 && !reached; frame++)
		{
			EngineHost.Step();
			reached = cat.State == CharacterState.Decoparts_StatueRide;
		}
		Assert.True(reached);
		Assert.True(statue.IsActive(1));
		Assert.False(statue.IsActive(0));
	}

	[Fact]
	public void CatShutsAHouseDoorWithNoLitGlass_WhileTheGameIsPaused_TheGameGoesOn_AndTheCatLeavesOnResume()
	{
		GameObject camera = new GameObject("GameCamera");
		camera.AddComponent<Camera>();
		camera.AddComponent<GameCamera>();
		GameObject island = new GameObject("Island");
		MapController map = island.AddComponent<MapController>();

		// A house with doors placed on cell (15, 5); its one door opens and shuts by its clips and has no lit glass.
		GameObject houseObject = new GameObject("ManyDoorHouse");
		houseObject.transform.parent = island.transform;
		ObjectManager placed = houseObject.AddComponent<ObjectManager>();
		ManyDoorHouse house = houseObject.AddComponent<ManyDoorHouse>();
		EngineHost.Step();
		placed.SetOnMap(new Vector2Int(15, 5));
		placed.SpriteLoad();
		GameObject doorObject = new GameObject("Door");
		doorObject.transform.parent = houseObject.transform;
		ManyDoorHouse.Door door = new ManyDoorHouse.Door();
		door.OpenAnime = doorObject.AddComponent<Animation>();
		door.OpenAnime.clip = new AnimationClip { length = 0.3f };
		door.CloseAnime = door.OpenAnime;
		typeof(ManyDoorHouse).GetField("m_DoorLists", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(house, new ManyDoorHouse.Door[] { door });
		house.UseAnimationDoor = true;
		house.WaitTimeOnTop = 0.1f;

		// Its entry is the front right cell (16, 5): the cat goes in through the door, shuts it behind it and walks
		// on in, then opens it again, comes out and shuts it.
		Vector3 entry = CharacterStateBase.NormalizePosition(map.GetPositionByCoord(new Vector2Int(16, 5))) - houseObject.transform.localPosition;
		Vector3 inside = entry + new Vector3(-0.6f, 0.3f, 0f);
		house.EntryPoints = new Vector3[] { entry };
		house.EndPoints = new Vector3[] { entry };
		ManyDoorHouse.RoutineParam routes = new ManyDoorHouse.RoutineParam();
		routes.StartRoute = new ManyDoorHouse.Route[]
		{
			new ManyDoorHouse.Route { Point = inside, AnimeDoorOpen = true, AnimeDoorClose = true, ReachTime = 0.5f },
			new ManyDoorHouse.Route { Point = inside + new Vector3(-0.3f, 0.2f, 0f), State = ManyDoorHouse.ActionState.WALK, ReachTime = 0.5f }
		};
		routes.ReverseRoute = new ManyDoorHouse.Route[] { new ManyDoorHouse.Route { Point = entry, AnimeDoorOpen = true, AnimeDoorClose = true, ReachTime = 0.5f, end = true } };
		house.DecoRoutes = new ManyDoorHouse.RoutineParam[] { routes };

		Character cat = CreateCat(island.transform, CharacterStateBase.NormalizePosition(houseObject.transform.localPosition + entry));
		for (int frame = 0; frame < 30 && !(placed.IsReady() && CatController.IsFree(cat)); frame++)
		{
			EngineHost.Step();
		}
		Assert.True(CatController.IsFree(cat));
		DecopartsManager.Param param = house.TryUse(cat);
		Assert.NotNull(param);
		cat.ChangeState(param.state, param);

		// In through the open door; the game is paused (time scale 0) as the cat stands inside, before it shuts it.
		Vector3 insideOnMap = houseObject.transform.localPosition + inside;
		bool inWithDoorOpen = false;
		for (int frame = 0; frame < 10 * 30 && !inWithDoorOpen; frame++)
		{
			EngineHost.Step();
			inWithDoorOpen = ((Vector2)(cat.transform.localPosition - insideOnMap)).sqrMagnitude < 1E-08f && door.DoorState == ManyDoorHouse.Door.State.OPEN;
		}
		Assert.True(inWithDoorOpen);
		Time.timeScale = 0f;

		// The paused frames go on: the cat shuts the door and the game still runs (the frames run on their own thread,
		// so that one that never ends fails the test and doesn't hang it).
		Assert.True(Task.Run(() => EngineHost.Step(10)).Wait(TimeSpan.FromSeconds(10)));
		Assert.Equal(ManyDoorHouse.Door.State.CLOSE, door.DoorState);

		// Resumed, it comes out through the door, shuts it, and the house is free again.
		Time.timeScale = 1f;
		for (int frame = 0; frame < 20 * 30 && cat.State == CharacterState.Decoparts_ManyDoorHouse; frame++)
		{
			EngineHost.Step();
		}
		Assert.NotEqual(CharacterState.Decoparts_ManyDoorHouse, cat.State);
		Assert.False(house.IsBusy());
		Assert.Equal(ManyDoorHouse.Door.State.CLOSE, door.DoorState);
		Assert.Equal(0, door.OpenDoorRequestCount);
	}
}
