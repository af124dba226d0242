using System.Reflection;
using UnityEngine;
using Xunit;

/// <summary>
/// Part P01: the cats' Character component and its state machine, run by the game's own code in a
/// scene built the way the engine loads one.
/// </summary>
public class CharacterTests
{
	/// <summary>A traveler's data (Character.SubParam) for a cat that visits from another island.</summary>
	private class VisitorParam : OtherParamBase
	{
		public override void Initialize(Character parent, object param)
		{
		}

		public override object GetParam()
		{
			return null;
		}
	}

	private static void SetField(object target, string name, object value)
	{
		target.GetType().GetField(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).SetValue(target, value);
	}

	/// <summary>
	/// The cat prefab (a blank asset with the cat's components) and a scene with the game's controller
	/// (holding the animation option tables) and the cat controller; build adds the rest.
	/// </summary>
	private static GameObject LoadCatScene(System.Action<GameObject> build)
	{
		EngineHost.Reset();
		GameObject prefab = Resources.Load<GameObject>("CharacterTests/Drarivan");
		prefab.AddComponent<exSprite>();
		prefab.AddComponent<exSpriteAnimation>();
		prefab.AddComponent<Character>();
		prefab.AddComponent<CharacterAnimeManager>();
		EngineHost.RegisterScene("CharacterTests", () =>
		{
			GameController game = new GameObject("GameController").AddComponent<GameController>();
			game.m_CharaAnimeOptionParam = Resources.Load<CharaAnimeOptionParam>("CharaAnimeOptionParam.param");
			game.m_CharaAnimeOptionParamOld = game.m_CharaAnimeOptionParam;
			CatController cats = new GameObject("CatController").AddComponent<CatController>();
			cats.characterPrefab = prefab;
			build(prefab);
		});
		EngineHost.LoadScene("CharacterTests");
		return prefab;
	}

	[Fact]
	public void IslandIconCatsWalkBetweenTheirPointsAndStopWhileHidden()
	{
		FriendIslandIconCharacterManager icon = null;
		Vector3[] points = new Vector3[] { new Vector3(0f, 0f, 0f), new Vector3(0.5f, 0f, 0f) };
		LoadCatScene(prefab =>
		{
			icon = new GameObject("IslandIcon").AddComponent<FriendIslandIconCharacterManager>();
			SetField(icon, "drarivanPrefab", prefab);
			SetField(icon, "CatCount", 2);
			icon.MovePoint = points;
		});
		EngineHost.Step(2);

		Character[] cats = icon.GetComponentsInChildren<Character>();
		Assert.Equal(2, cats.Length);
		foreach (Character cat in cats)
		{
			Assert.Equal(CharacterState.IslandIcon, cat.State);
			Assert.IsType<CharacterState_IslandIcon>(cat.CurrentState);
		}

		// A rest is 1 to 3 seconds; the walk to the other point at the scaled walking speed takes
		// well under the rest of 8 seconds, after which each cat has stood on both points.
		Character first = cats[0];
		bool[] visited = new bool[points.Length];
		for (int frame = 0; frame < 8 * 30; frame++)
		{
			EngineHost.Step();
			for (int i = 0; i < points.Length; i++)
			{
				if ((first.transform.localPosition - points[i]).sqrMagnitude < 0.0001f)
				{
					visited[i] = true;
				}
			}
		}
		Assert.True(visited[0] && visited[1]);

		// Hidden, the cats stop; shown again, they start their walk again.
		icon.gameObject.SetActive(false);
		EngineHost.Step();
		Assert.Null(first.CurrentState);
		icon.gameObject.SetActive(true);
		EngineHost.Step();
		Assert.IsType<CharacterState_IslandIcon>(first.CurrentState);
	}

	[Fact]
	public void TravelerSpokenToWaitsForTheTalkThenGoesBackToItsWalk()
	{
		Character cat = null;
		LoadCatScene(prefab =>
		{
			cat = ((GameObject)Object.Instantiate(prefab)).GetComponent<Character>();
		});
		cat.SetSubParam(new VisitorParam(), false);
		var icon = new CharacterState_IslandIcon.RoutineParam();
		icon.MovePoint = new Vector3[] { Vector3.zero };
		cat.SetStartState(CharacterState.IslandIcon, icon);
		EngineHost.Step(2);
		Assert.Equal(CharacterState.IslandIcon, cat.State);

		// What TravelerParam.SetSpeechState does when the player talks to a traveler.
		bool talkOver = false;
		cat.ForceChangeState(CharacterState.GotoUI, new CharacterState_GotoUI.Parameter()
		{
			isComplete = () => talkOver,
			time = 0.01f,
			target = null,
		});
		Assert.Equal(CharacterState.GotoUI, cat.State);
		Assert.True(cat.IsWorking());
		EngineHost.Step(30);
		Assert.Equal(CharacterState.GotoUI, cat.State);
		Assert.True(cat.IsFront());
		Assert.Equal(CharaAnime.Wait, cat.animeManager.CurrentAnime);

		// A like from the dialog makes it glad while it waits.
		cat.SetStateParam(CharacterState_GotoUI.ActionType.Good);
		EngineHost.Step();
		Assert.Equal(CharaAnime.Glad, cat.animeManager.CurrentAnime);

		// The talk ends: the state's routine ends and the cat is handed back to its free walk.
		talkOver = true;
		EngineHost.Step(3);
		Assert.Equal(CharacterState.Walk, cat.State);
		Assert.False(cat.IsWorking());
	}
}
