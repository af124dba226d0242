/*
 * Moves a character across a pond decoration along one of two paths chosen by the entry index. One
 * walks a bridge through every action point; the other runs to the first stone and jumps from
 * stone to stone. Both then walk to the exit. Points in the parameters are offsets that become
 * positions once the decoration's local position is added. When the decoration is moved, the
 * character is snapped to the entry point and the decoration's Finish is called.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class CharacterState_Decoparts_SakuraAndPond : CharacterState_DecopartsBase
{
	private SakuraAndPond.RoutineParam routineParam;

	private SakuraAndPond.ActionType actionType;

	private Vector3 defaultPosition = Vector3.zero;

	public CharacterState_Decoparts_SakuraAndPond(Character chara, CharacterAnimeManager anime, object param, bool resume)
		: base(chara, anime, CharacterState.Decoparts_SakuraAndPond)
	{
	}

	public override void OnFinished()
	{
		base.OnFinished();
		if (decoparts != null && routineParam != null)
		{
			((SakuraAndPond)decoparts).Finish(routineParam.entryIndex);
		}
		RestoreShadow();
	}

	protected override IEnumerator OnDecopartsMoving()
	{
		// Snapping to the entry position needs routineParam, which exists only after the routine
		// has started.
		if (decoparts != null && routineParam != null)
		{
			SetPosition(decoparts.transform.localPosition + routineParam.entryPoint);
		}
		if (decoparts != null)
		{
			decoparts.transform.localScale = Vector3.one;
			decoparts.transform.localRotation = Quaternion.Euler(Vector3.zero);
			if (routineParam != null)
			{
				((SakuraAndPond)decoparts).Finish(routineParam.entryIndex);
			}
		}
		RestoreShadow();
		RunAsyncAndBlockedResume(base.OnDecopartsMoving(), null, null);
		yield return null;
	}

	protected override IEnumerator DecopartsRoutine(object param_, bool resumed)
	{
		routineParam = (SakuraAndPond.RoutineParam)param_;
		defaultPosition = GetPosition();
		Vector3 entryPosition = decoparts.transform.localPosition + routineParam.entryPoint;
		List<Vector3> actionPosition = routineParam.actionPoint;
		int actionNum = actionPosition.Count;
		for (int i = 0; i < actionNum; i++)
		{
			// actionPosition is the list held by routineParam, so the offsets are turned into
			// positions inside that object itself.
			actionPosition[i] = decoparts.transform.localPosition + actionPosition[i];
		}
		Vector3 exitPosition = decoparts.transform.localPosition + routineParam.exitPoint;
		switch (routineParam.entryIndex)
		{
		// Entry indices 0 and 1 both take the bridge, and index 2 the stones; no other index sets
		// actionType here.
		case 0:
		case 1:
			actionType = SakuraAndPond.ActionType.WALK_BRIDGE;
			break;
		case 2:
			actionType = SakuraAndPond.ActionType.JUMP_STONE;
			break;
		}
		// Each action sets END as its last step, and the next pass through this loop then breaks
		// out.
		while (true)
		{
			if (actionType == SakuraAndPond.ActionType.WALK_BRIDGE)
			{
				RunAsyncAndBlockedResume(_ActionWalkBridge(entryPosition, actionPosition, exitPosition), null, null);
			}
			else if (actionType == SakuraAndPond.ActionType.JUMP_STONE)
			{
				RunAsyncAndBlockedResume(_ActionJumpStone(entryPosition, actionPosition, exitPosition), null, null);
			}
			else if (actionType == SakuraAndPond.ActionType.END)
			{
				break;
			}
			yield return null;
		}
	}

	protected IEnumerator _ActionWalkBridge(Vector3 entryPosition, List<Vector3> actionPosition, Vector3 exitPosition)
	{
		foreach (Vector3 actionPoint in actionPosition)
		{
			SetLookDirection(actionPoint);
			GotoWalkLinerNoNormalize(actionPoint, null, 1f);
			yield return null;
		}
		GotoWalkLinerNoNormalize(exitPosition, null, 1f);
		yield return null;
		actionType = SakuraAndPond.ActionType.END;
	}

	protected IEnumerator _ActionJumpStone(Vector3 entryPosition, List<Vector3> actionPosition, Vector3 exitPosition)
	{
		// Needs at least one action point, since index 0 is read directly.
		SetLookDirection(actionPosition[0]);
		GotoRunningLinerNoNormalize(actionPosition[0], false, 1f, false);
		yield return null;
		SetDirection(true);
		character.SetFront();
		// Makes one jump per neighbouring pair of stones. With four action points, the character
		// runs to stone 0 and makes three jumps, ending on stone 3.
		for (int i = 0; i < actionPosition.Count - 1; i++)
		{
			Vector3 jumpStartPosition = actionPosition[i];
			Vector3 jumpEndPosition = actionPosition[i + 1];
			PlayJumpMotionAsync(jumpEndPosition, DEFAULT_JUMP_SPEED, DEFAULT_JUMP_HEIGHT, null);
			yield return null;
		}
		GotoWalkLinerNoNormalize(exitPosition, null, 1f);
		yield return null;
		actionType = SakuraAndPond.ActionType.END;
	}
}
