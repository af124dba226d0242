using System;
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
}
