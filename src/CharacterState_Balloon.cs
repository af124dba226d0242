/*
 * Moves a character along an optional waypoint path and then to a grid cell. With a non-empty
 * outPosList, it teleports to the first point, runs through all of them and waits until it settles
 * on the last. It then runs to lastPoint and yields each frame until it settles at that cell's
 * position.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class CharacterState_Balloon : CharacterStateBase
{
	/// <summary>
	/// routine param.
	/// </summary>
	public class Parameter
	{
		public Vector2Int lastPoint;
		public List<Vector3> outPosList = new List<Vector3>();
	}

	static TapReactionContext.ImmediateTapReactionDelegate din;

	public CharacterState_Balloon(Character chara, CharacterAnimeManager anime, System.Object param, bool resume)
		: base(chara, anime, CharacterState.Balloon, CharacterStateType.Work)
	{
		RoutineTraits = Character.ROUTINE_TRAITS.DelayMovedState;
		DefaultTapReaction = TapReactionContext.CreateImmediate(() => { });
	}

	public override IEnumerator Routine(System.Object param, bool resumed)
	{
		// param must be a Parameter, or the cast throws; an empty outPosList skips the waypoint
		// leg entirely.
		Parameter p = (Parameter)param;
		if (0 < p.outPosList.Count)
		{
			SetPosition(p.outPosList[0]);
			var nearPos = p.outPosList[p.outPosList.Count - 1];
			GotoRunningLiner(p.outPosList.ToArray());
			while (!IsAdjusted(nearPos))
			{
				yield return null;
			}
		}
		GotoRunning(p.lastPoint);
		yield return null;
		var lastPos = GetPositionByCoord(p.lastPoint);
		for (; ; )
		{
			if (IsAdjusted(lastPos))
			{
				break;
			}
			yield return null;
		}
	}
}
