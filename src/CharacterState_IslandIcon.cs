using System.Collections;
using UnityEngine;

/// <summary>
/// A small cat on a friend island's icon: it walks from one of the icon's points to another at
/// random, resting a little at each.
/// </summary>
public class CharacterState_IslandIcon : CharacterStateBase
{
	public class RoutineParam
	{
		/// <summary>The points it walks between, in the icon's space.</summary>
		public Vector3[] MovePoint;
		public int BeginPointIndex;
	}

	private const float MIN_REST_TIME = 1f;
	private const float MAX_REST_TIME = 3f;

	public CharacterState_IslandIcon(Character chara, CharacterAnimeManager anime, object param, bool resume)
		: base(chara, anime, CharacterState.IslandIcon, CharacterStateType.Free)
	{
		RoutineTraits = Character.ROUTINE_TRAITS.Menu | Character.ROUTINE_TRAITS.MapView | Character.ROUTINE_TRAITS.VisiterMode;
	}

	public override IEnumerator Routine(object param_, bool resumed)
	{
		RoutineParam param = (RoutineParam)param_;
		int index = param.BeginPointIndex;
		SetPosition(param.MovePoint[index]);

		while (true)
		{
			PlayLoop(CharaAnime.Wait);
			WaitForSecond(Random.Range(MIN_REST_TIME, MAX_REST_TIME));
			yield return null;

			if (param.MovePoint.Length > 1)
			{
				// Any point but the one it stands on.
				int next = Random.Range(0, param.MovePoint.Length - 1);
				index = next < index ? next : next + 1;
				GotoWalkLinerNoNormalize(param.MovePoint[index]);
				yield return null;
			}
		}
	}
}
