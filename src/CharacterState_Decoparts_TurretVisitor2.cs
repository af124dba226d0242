/*
 * Like the first turret visitor, but the character jumps from the entry offset onto an action
 * point before cheering and jumps off to an exit point afterwards. All three points are turret2's
 * local position plus offsets from the param, captured once at the start. The happy ending always
 * jumps out to the exit point. The angry ending jumps out only in the 70% of cases where Angry
 * plays. In the remaining 30% the state quits in place.
 */
using System.Collections;
using UnityEngine;

public class CharacterState_Decoparts_TurretVisitor2 : CharacterStateBase
{
	private Turret2 turret2;

	public CharacterState_Decoparts_TurretVisitor2(Character chara, CharacterAnimeManager anime, object param, bool resume)
		: base(chara, anime, CharacterState.Decoparts_TurretVisitor2, CharacterStateType.Play)
	{
		RoutineTraits = Character.ROUTINE_TRAITS.DelayMovedState;
	}

	private bool _IsContinued()
	{
		return turret2 != null && turret2.Playing && !RequestingAbort();
	}

	public override IEnumerator Routine(object param_, bool resumed)
	{
		Turret2.VisitorParam param = (Turret2.VisitorParam)param_;
		turret2 = param.turret2;
		// Captured once, so later movement of turret2 does not change these three points.
		Vector3 basePosition = turret2.transform.localPosition;
		Vector3 entryPosition = basePosition + param.offset;
		Vector3 actionPosition = basePosition + param.actionPoint;
		Vector3 exitPosition = basePosition + param.exitPoint;
		GotoRunning(turret2.GetComponent<ObjectManager>(), param.offset);
		yield return null;
		// Chooses Back or BackRight depending on whether the entry point lies right of the action
		// point, then ORs in Left before jumping on.
		character.Direction = ((entryPosition.x > actionPosition.x) ? Character.DIRECTION.Back : Character.DIRECTION.BackRight) | Character.DIRECTION.Left;
		PlayJumpMotionAsync(actionPosition);
		yield return null;
		if (turret2 == null)
		{
			PlayAnimeAsync(CharaAnime.Angry);
			yield return null;
			QuitCurrentState();
			yield return null;
		}
		bool played = false;
		while (_IsContinued())
		{
			// Values 0 to 79 out of 0 to 99 give DrumNoTool, which is 80% of passes.
			int rate = Random.Range(0, 100);
			played = true;
			if (rate < 80)
			{
				PlayAnimeAsync(CharaAnime.DrumNoTool);
			}
			else
			{
				PlayAnimeAsync(CharaAnime.GladMute);
			}
			yield return null;
			character.SetFront();
			if (Random.Range(0, 2) == 0)
			{
				character.SetLeft();
			}
			else
			{
				character.SetRight();
			}
		}
		// A state that never entered the loop counts as aborted, even if no abort was requested.
		bool isAbort = RequestingAbort() || !played;
		if (turret2 != null && !isAbort)
		{
			PlayAnimeAsync(CharaAnime.GladMute, 5);
			yield return null;
			// Uses the reverse of the comparison made for the jump on, ORed with Back, to face
			// away before jumping to the exit point.
			character.Direction = ((!(entryPosition.x > actionPosition.x)) ? Character.DIRECTION.Back : Character.DIRECTION.BackRight) | Character.DIRECTION.Back;
			PlayJumpMotionAsync(exitPosition);
			yield return null;
			character.LastUseDecopartsTime = GameController.GetNowTime();
		}
		else if (Random.Range(0, 100) < 70)
		{
			PlayAnimeAsync(CharaAnime.Angry);
			yield return null;
			character.Direction = ((!(entryPosition.x > actionPosition.x)) ? Character.DIRECTION.Back : Character.DIRECTION.BackRight) | Character.DIRECTION.Back;
			PlayJumpMotionAsync(exitPosition);
			yield return null;
		}
		QuitCurrentState();
		yield return null;
	}
}
