/*
 * Drives a character through a cookie-tower decoration. DecopartsRoutine stores the routine
 * parameter and the ProdCookieTower component, then runs the character to movePoint. It then picks
 * a branch by the parameter's index: the sitting, leg-swinging ActionSit, or ActionRunninng, which
 * celebrates and then runs laps over subPoint. Afterwards the character walks to a point built
 * from entryPoint's x and y with movePoint's z. m_deco and m_param are read by every routine, and
 * both OnDecopartsMoving and OnFinished pass m_param.index back to the deco's Finish.
 */
using System.Collections;
using UnityEngine;

public class CharacterState_Decoparts_ProdCookieTower : CharacterState_DecopartsBase
{
	private ProdCookieTower m_deco;

	private ProdCookieTower.RoutineParam m_param;

	private Vector3 defaultPosition = Vector3.zero;

	public CharacterState_Decoparts_ProdCookieTower (Character chara, CharacterAnimeManager anime, object param, bool resume)
		: base(chara, anime, CharacterState.Decoparts_ProdCookieTower)
	{
	}

	/// <summary>
	/// Runs the base moving routine, clears playing, and calls Finish with the stored index when a
	/// deco component was found.
	/// </summary>
	protected override IEnumerator OnDecopartsMoving()
	{
		RunAsyncAndBlockedResume(base.OnDecopartsMoving(), null, null);
		playing = false;
		if (m_deco != null)
		{
			m_deco.Finish(m_param.index);
		}
		yield return null;
	}

	public override void OnFinished()
	{
		base.OnFinished();
		if (m_deco != null)
		{
			m_deco.Finish(m_param.index);
		}
	}

	protected override IEnumerator DecopartsRoutine(object param_, bool resumed)
	{
		// m_param is set here first, and ActionSit, ActionRunninng, OnFinished and
		// OnDecopartsMoving all read it.
		m_param = (ProdCookieTower.RoutineParam)param_;
		m_deco = base.decoparts.GetComponent<ProdCookieTower>();
		// The walk-back target keeps movePoint's depth (z) but takes entryPoint's x and y.
		Vector3 endPos = new Vector3(m_param.entryPoint.x, m_param.entryPoint.y, m_param.movePoint.z);
		GotoRunningLinerNoNormalize(m_param.movePoint, false, 1f, false);
		yield return null;
		// Example: index 0 or 1 goes to ActionSit, and index 2 or higher goes to ActionRunninng.
		if (m_param.index <= 1)
		{
			RunAsyncAndBlockedResume(ActionSit(), null, null);
		}
		else
		{
			RunAsyncAndBlockedResume(ActionRunninng(), null, null);
		}
		yield return null;
		GotoWalkLinerNoNormalize(endPos, null, 1f);
		yield return null;
	}

	private IEnumerator ActionSit()
	{
		// Facing is mirrored when the deco is turned: the index-0 seat gets direction 2 when
		// turned and 3 otherwise, and other seats get the reverse.
		if (m_deco.IsTurned())
		{
			base.character.Direction = (Character.DIRECTION)((m_param.index != 0) ? 3 : 2);
		}
		else
		{
			base.character.Direction = (Character.DIRECTION)((m_param.index != 0) ? 2 : 3);
		}
		PlayJumpMotionAsync(m_param.subPoint[0], DEFAULT_JUMP_SPEED, DEFAULT_JUMP_HEIGHT, null);
		yield return null;
		if (m_deco.IsTurned())
		{
			base.character.Direction = (Character.DIRECTION)((m_param.index != 0) ? 0 : 1);
		}
		else
		{
			Character character = base.character;
			int i;
			if (m_param.index == 0)
			{
				i = 0;
			}
			else
			{
				i = 1;
			}
			character.Direction = (Character.DIRECTION)i;
		}
		// The 0.33 vertical offset is applied in pairs. Starting at height P, Sitdown moves to
		// P-0.33 and SetPosition lifts back to P for the leg-swing loop. The next SetPosition
		// drops to P-0.33 again, and Situp returns to P.
		Vector3 sitOffset = new Vector3(0f, 0.33f, 0f);
		PlayAnimeAndMoveAsync(CharaAnime.Sitdown, GetPosition() - sitOffset, -1f);
		yield return null;
		// For the leg-swing phase, the turned and unturned direction choices are swapped compared
		// with the sit-down step above.
		if (m_deco.IsTurned())
		{
			Character character2 = base.character;
			int l;
			if (m_param.index == 0)
			{
				l = 0;
			}
			else
			{
				l = 1;
			}
			character2.Direction = (Character.DIRECTION)l;
		}
		else
		{
			base.character.Direction = (Character.DIRECTION)((m_param.index != 0) ? 0 : 1);
		}
		SetPosition(GetPosition() + sitOffset);
		PlayLoop(CharaAnime.LegSwing);
		yield return null;
		// The sitting time is a random float between 10 and 25 seconds.
		WaitForSecondWithRequestingAbort(UnityEngine.Random.Range(10f, 25f));
		yield return null;
		SetPosition(GetPosition() - sitOffset);
		if (m_deco.IsTurned())
		{
			base.character.Direction = (Character.DIRECTION)((m_param.index != 0) ? 0 : 1);
		}
		else
		{
			Character standingCharacter = base.character;
			int direction;
			if (m_param.index == 0)
			{
				direction = 0;
			}
			else
			{
				direction = 1;
			}
			standingCharacter.Direction = (Character.DIRECTION)direction;
		}
		PlayAnimeAndMoveAsync(CharaAnime.Situp, GetPosition() + sitOffset, -1f);
		yield return null;
		// Ends by jumping back to movePoint, so DecopartsRoutine's walk to endPos starts from
		// there.
		PlayJumpMotionAsync(m_param.movePoint, DEFAULT_JUMP_SPEED, DEFAULT_JUMP_HEIGHT, null);
		yield return null;
	}

	private IEnumerator ActionRunninng()
	{
		if (m_deco.IsTurned())
		{
			// Index 2 faces the opposite way from the other running indexes, and the choice is
			// mirrored again when the deco is turned.
			base.character.Direction = (Character.DIRECTION)((m_param.index != 2) ? 3 : 2);
		}
		else
		{
			base.character.Direction = (Character.DIRECTION)((m_param.index != 2) ? 2 : 3);
		}
		PlayAnimeAsync(CharaAnime.GladMute2, 3, false);
		yield return null;
		// Integer Random.Range excludes its maximum, so this gives 3, 4 or 5 laps over subPoint.
		int repeatCount = UnityEngine.Random.Range(3, 6);
		for (int i = 0; i < repeatCount; i++)
		{
			GotoRunningLinerNoNormalize(m_param.subPoint, true, 1f, false);
			yield return null;
		}
	}
}
