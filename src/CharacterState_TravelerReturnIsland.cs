using System.Collections;
using UnityEngine;

/// <summary>
/// A traveler leaves: it walks to the island's edge near the travel base (nearGrid), then to its place
/// in the base's queue (returnPos, the no-th place), and goes (TravelerController.RequestRemove). The
/// player's own traveler leaves the same way on a trip.
/// </summary>
public class CharacterState_TravelerReturnIsland : CharacterStateBase
{
	/// <summary>Where and in which place of the queue the traveler leaves.</summary>
	public class au
	{
		public Vector2Int nearGrid;
		public Vector3 returnPos;
		public int no;
	}

	/// <summary>The queue at the base: its places, side by side.</summary>
	private const int QUEUE_SIZE = 4;
	private static readonly Vector3 QUEUE_STEP = new Vector3(0.5f, 0.0f, 0.0f);

	public CharacterState_TravelerReturnIsland(Character chara, CharacterAnimeManager anime, object param, bool resume)
		: base(chara, anime, CharacterState.TravelerReturnIsland, CharacterStateType.Work)
	{
	}

	public override IEnumerator Routine(object param_, bool resumed)
	{
		au param = (au)param_;

		GotoWalkLiner(GetPositionByCoord(param.nearGrid));
		yield return null;

		GotoWalkLiner(param.returnPos + QUEUE_STEP * (param.no % QUEUE_SIZE));
		yield return null;

		character.SetFront();
		PlayAnimeAsync(CharaAnime.Glad);
		yield return null;

		EL_Singleton<TravelerController>.GetInstance().RequestRemove(character);
		while (true)
		{
			yield return null;
		}
	}
}
