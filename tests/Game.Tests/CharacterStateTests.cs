using System;
using System.Reflection;
using UnityEngine;
using Xunit;

/// <summary>
/// The character state machine as the game joins it: a cat is given a state through Character
/// (here a traveler that is spoken to is sent to its speech balloon by TravelerParam), Character
/// runs the state's routine in the frame loop, the routine's helpers move the cat over the frames,
/// and when the routine ends the cat is handed back to its free walk.
/// </summary>
public class CharacterStateTests : IDisposable
{
	public CharacterStateTests()
	{
		EngineHost.Reset();
	}

	public void Dispose()
	{
		EngineHost.Reset();
	}

	/// <summary>
	/// The island's controllers as the game's scene holds them: the game controller (its tables and the
	/// box the cats live in) and the cat controller with the cat prefab (a blank asset with the cat's
	/// parts) it makes each cat from.
	/// </summary>
	private static void LoadIsland()
	{
		GameObject prefab = Resources.Load<GameObject>("CharacterStateTests/Drarivan");
		prefab.AddComponent<exSpriteAnimation>();
		prefab.AddComponent<exSprite>();
		prefab.AddComponent<CharacterAnimeManager>();
		prefab.AddComponent<Character>().RandomMoveSpped = false;
		EngineHost.RegisterScene("CharacterStateTests", () =>
		{
			new GameObject("GameController").AddComponent<GameController>().m_Game = new GameObject("Game");
			new GameObject("CatController").AddComponent<CatController>().characterPrefab = prefab;
		});
		EngineHost.LoadScene("CharacterStateTests");
	}

	/// <summary>A serialized field as the prefab sets it.</summary>
	private static void Set(object target, string name, object value)
	{
		target.GetType().GetField(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).SetValue(target, value);
	}

	[Fact]
	public void GotoUI_WalksToTheAnchorInItsTime_AndEndsWhenTheTalkIsOver()
	{
		// A traveler from another island, spoken to by the player as it arrives.
		LoadIsland();
		Character chara = CatController.CreateTraveler(Vector3.zero, new TravelerCharaModel { leaveTime = 600f }, false, 0);
		TravelerParam traveler = (TravelerParam)chara.SubParam;
		GameObject anchor = new GameObject("CatAnchor");
		anchor.transform.position = new Vector3(3f, 2f, 0f);
		traveler.SetSpeechState(anchor.transform, 1f);

		// Half of the second (at 1/30 s a frame): about half of the way.
		EngineHost.Step(15);
		Assert.IsType<CharacterState_GotoUI>(chara.CurrentState);
		Vector3 halfway = chara.transform.localPosition;
		Assert.InRange(halfway.x, 1.2f, 1.8f);
		Assert.InRange(halfway.y, 0.8f, 1.2f);

		// Arrived, and it waits there while the talk goes on.
		EngineHost.Step(20);
		Vector3 arrived = chara.transform.localPosition;
		Assert.Equal(3f, arrived.x, 3);
		Assert.Equal(2f, arrived.y, 3);
		Assert.IsType<CharacterState_GotoUI>(chara.CurrentState);
		Assert.False(chara.HasNextState());

		// The talk is over: the routine ends and the cat goes back to its free walk.
		traveler.EndSpeech();
		EngineHost.Step();
		Assert.True(chara.HasNextState());
		Assert.Equal(3f, chara.transform.localPosition.x, 3);
	}

	[Fact]
	public void Spring_AnEntryWithoutASeat_TakesTheCatAndIsFreeWhenItLeaves()
	{
		// The island (its camera and grid) and the cats' controllers, on the server's clock (a cat
		// waits after a use before it takes a decoration again).
		LoadIsland();
		ServerStatusController.SetServerTime(1500000000);
		GameObject camera = new GameObject("GameCamera");
		camera.AddComponent<Camera>();
		camera.AddComponent<GameCamera>();
		GameObject island = new GameObject("Island");
		MapController map = island.AddComponent<MapController>();

		// A spring placed on cell (15, 5), two entries, one each side, and a seat only for the first;
		// its swing plays at full speed to keep the test short.
		GameObject springObject = new GameObject("Spring");
		springObject.transform.parent = island.transform;
		ObjectManager placed = springObject.AddComponent<ObjectManager>();
		Spring spring = springObject.AddComponent<Spring>();
		GameObject body = new GameObject("Body");
		body.transform.parent = springObject.transform;
		spring.springBody = new GameObject("SpringBody");
		spring.springBody.transform.parent = body.transform;
		springObject.AddComponent<SpringView>().body = spring.springBody;
		spring.entryPoints = new Vector3[] { new Vector3(2f, 0f, 0f), new Vector3(-2f, 0f, 0f) };
		spring.jumpPoints = new Vector3[] { new Vector3(1f, 0.5f, -0.1f), new Vector3(-1f, 0.5f, -0.1f) };
		spring.exitPoints = spring.entryPoints;
		spring.sitPoints = new Vector3[] { new Vector3(0.5f, 0.5f, -0.1f) };
		Set(spring, "sitTimes", new float[] { 1f });
		Set(spring, "sitStartTimings", new float[] { 1f });
		spring.timeScale = 8f;
		EngineHost.Step();
		placed.SetOnMap(new Vector2Int(15, 5));
		placed.SpriteLoad();

		// A free cat with its shadow.
		GameObject catObject = (GameObject)UnityEngine.Object.Instantiate(CatController.sInstance.characterPrefab);
		catObject.transform.parent = island.transform;
		catObject.transform.localPosition = CharacterStateBase.NormalizePosition(map.GetPositionByCoord(new Vector2Int(16, 9)));
		new GameObject("Shadow").transform.parent = catObject.transform;
		Character cat = catObject.GetComponent<Character>();
		for (int frame = 0; frame < 30 && !(placed.IsReady() && CatController.IsFree(cat)); frame++)
		{
			EngineHost.Step();
		}
		Assert.True(CatController.IsFree(cat));

		// The cat stands on the seatless entry and the spring takes it, as TryUseDecoparts does.
		cat.transform.localPosition = springObject.transform.localPosition + spring.GetEntryPoints()[1];
		DecopartsManager.Param param = spring.TryUse(cat);
		Assert.NotNull(param);
		Assert.True(spring.IsBusyByEntryPoint(1));
		cat.ChangeState(param.state, param);

		// It jumps on, swings and jumps off at its own side; the entry is free again.
		bool played = false;
		for (int frame = 0; frame < 30 * 60 && !(played && cat.State == CharacterState.Walk); frame++)
		{
			EngineHost.Step();
			played |= cat.State == CharacterState.Decoparts_Spring;
		}
		Assert.True(played);
		Assert.Equal(CharacterState.Walk, cat.State);
		Assert.False(spring.IsBusyByEntryPoint(1));
		Vector3 offset = cat.transform.localPosition - springObject.transform.localPosition;
		Assert.True(((Vector2)(offset - spring.GetEntryPoints()[1])).sqrMagnitude < 0.25f);
	}
}
