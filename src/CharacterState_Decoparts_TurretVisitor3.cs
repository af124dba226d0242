/*
 * Like the second turret visitor, but built for Turret3 parameters. The character walks to the
 * action point instead of jumping, and runs to the exit point instead of jumping. The failed
 * ending goes through _Exit, which plays Angry and runs out every time, with no 70% roll.
 * LastUseDecopartsTime is recorded whether or not the visit succeeded.
 */
using System.Collections;
using UnityEngine;

public class CharacterState_Decoparts_TurretVisitor3 : CharacterStateBase
{
	private Turret3 m_Decoparts;

	public CharacterState_Decoparts_TurretVisitor3(Character chara, CharacterAnimeManager anime, object param, bool resume)
		: base(chara, anime, CharacterState.Decoparts_TurretVisitor3, CharacterStateType.Play)
	{
		RoutineTraits = Character.ROUTINE_TRAITS.DelayMovedState;
	}

	private bool _IsContinued()
	{
		return m_Decoparts != null && m_Decoparts.Playing && !RequestingAbort();
	}

	public override IEnumerator Routine(object param_, bool resumed)
	{
		Turret3.VisitorParam m_Param = (Turret3.VisitorParam)param_;
		m_Decoparts = m_Param.m_Instance;
		// The entry, action and exit points are fixed here from the decoration's local position
		// plus the param offsets.
		Vector3 basePosition = m_Decoparts.transform.localPosition;
		Vector3 entryPosition = basePosition + m_Param.m_Offset;
		Vector3 actionPosition = basePosition + m_Param.m_ActionPoint;
		Vector3 exitPosition = basePosition + m_Param.m_ExitPoint;
		GotoRunning(m_Decoparts.GetComponent<ObjectManager>(), m_Param.m_Offset);
		yield return null;
		character.Direction = ((entryPosition.x > actionPosition.x) ? Character.DIRECTION.Back : Character.DIRECTION.BackRight) | Character.DIRECTION.Left;
		// Moves to the action point with the non-normalizing goto, in place of the jump used by
		// the Turret2 visitor.
		KeepGotoNoNormalize(actionPosition);
		yield return null;
		if (m_Decoparts == null)
		{
			PlayAnimeAsync(CharaAnime.Angry);
			yield return null;
			QuitCurrentState();
			yield return null;
		}
		bool played = false;
		while (_IsContinued())
		{
			int rate = Random.Range(0, 100);
			played = true;
			if (rate < 80)
			{
				// DrumNoTool on 80 of 100 values, Glad otherwise. The second argument, 2, is the
				// same value passed to GladMute at the happy ending.
				PlayAnimeAsync(CharaAnime.DrumNoTool, 2);
			}
			else
			{
				PlayAnimeAsync(CharaAnime.Glad);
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
		if (m_Decoparts != null && !isAbort)
		{
			PlayAnimeAsync(CharaAnime.GladMute, 2);
			yield return null;
			character.Direction = ((!(entryPosition.x > actionPosition.x)) ? Character.DIRECTION.Back : Character.DIRECTION.BackRight) | Character.DIRECTION.Back;
			// followLookDirection is passed as true for the run out. This call is repeated in
			// _Exit.
			GotoRunningLiner(exitPosition, false, followLookDirection: true);
			yield return null;
		}
		else if (isAbort || m_Decoparts == null)
		{
			RunAsyncAndBlockedResume(_Exit(entryPosition, actionPosition, exitPosition));
		}
		// Set after both endings, unlike the other turret visitors, which set it only after a
		// successful visit.
		character.LastUseDecopartsTime = GameController.GetNowTime();
		QuitCurrentState();
		yield return null;
	}

	/// <summary>
	/// The angry ending: plays Angry, faces away from the action point using the same flag logic as
	/// the happy ending, then runs to the exit point.
	/// </summary>
	private IEnumerator _Exit(Vector3 entryPosition, Vector3 actionPosition, Vector3 exitPosition)
	{
		PlayAnimeAsync(CharaAnime.Angry);
		yield return null;
		character.Direction = ((!(entryPosition.x > actionPosition.x)) ? Character.DIRECTION.Back : Character.DIRECTION.BackRight) | Character.DIRECTION.Back;
		GotoRunningLiner(exitPosition, false, followLookDirection: true);
		yield return null;
	}
}
