/*
 * Walks a character through a school gate. An entryIndex of 0 or 1 selects a walk, and any other
 * value ends the routine at once. DecopartsRoutine loops and dispatches on the actionType field.
 * _ActionWalk opens the gate, walks to the first action point and then the exit, and finally sets
 * actionType to END, which stops the loop. OnFinished returns entryIndex to the gate, and
 * OnDecopartsMoving puts the character back at the entry point before the base moving routine
 * runs.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class CharacterState_Decoparts_SchoolGate : CharacterState_DecopartsBase
{
	private SchoolGate.RoutineParam routineParam;

	private SchoolGate.ActionType actionType;

	private Vector3 defaultPosition = Vector3.zero;

	public CharacterState_Decoparts_SchoolGate(Character chara, CharacterAnimeManager anime, object param, bool resume)
		: base(chara, anime, CharacterState.Decoparts_SchoolGate)
	{
	}

	public override void OnFinished()
	{
		base.OnFinished();
		if (decoparts != null && routineParam != null)
		{
			((SchoolGate)decoparts).Finish(routineParam.entryIndex);
		}
		RestoreShadow();
	}

	protected override IEnumerator OnDecopartsMoving()
	{
		if (decoparts != null && routineParam != null)
		{
			SetPosition(decoparts.transform.localPosition + routineParam.entryPoint);
		}
		if (decoparts != null)
		{
			decoparts.transform.localScale = Vector3.one;
			decoparts.transform.localRotation = Quaternion.Euler(Vector3.zero);
			((SchoolGate)decoparts).Finish();
		}
		RestoreShadow();
		RunAsyncAndBlockedResume(base.OnDecopartsMoving());
		yield return null;
	}

	protected override IEnumerator DecopartsRoutine(object param_, bool resumed)
	{
		routineParam = (SchoolGate.RoutineParam)param_;
		defaultPosition = GetPosition();
		Vector3 entryPosition = decoparts.transform.localPosition + routineParam.entryPoint;
		List<Vector3> actionPosition = routineParam.actionPoint;
		int actionNum = actionPosition.Count;
		for (int i = 0; i < actionNum; i++)
		{
			// Overwrites the parameter's own list in place, so after this its entries hold
			// absolute positions rather than offsets.
			actionPosition[i] = decoparts.transform.localPosition + actionPosition[i];
		}
		Vector3 exitPosition = decoparts.transform.localPosition + routineParam.exitPoint;
		switch (routineParam.entryIndex)
		{
		case 0:
			actionType = SchoolGate.ActionType.WALK;
			break;
		case 1:
			actionType = SchoolGate.ActionType.WALK;
			break;
		default:
			actionType = SchoolGate.ActionType.END;
			break;
		}
		// actionType is read again on every pass, so the END set at the end of _ActionWalk stops
		// the loop on the next pass.
		while (true)
		{
			switch (actionType)
			{
			case SchoolGate.ActionType.WALK:
				RunAsyncAndBlockedResume(_ActionWalk(entryPosition, actionPosition, exitPosition));
				break;
			case SchoolGate.ActionType.END:
				yield break;
			}
			yield return null;
		}
	}

	protected IEnumerator _ActionWalk(Vector3 entryPosition, List<Vector3> actionPosition, Vector3 exitPosition)
	{
		((SchoolGate)decoparts).GateOpen();
		// Only the first action point is visited.
		if (actionPosition != null)
		{
			SetLookDirection(actionPosition[0]);
			GotoWalkLinerNoNormalize(actionPosition[0]);
			yield return null;
		}
		SetLookDirection(exitPosition);
		GotoWalkLinerNoNormalize(exitPosition);
		yield return null;
		actionType = SchoolGate.ActionType.END;
	}
}
