/*
 * Runs a character's climb up a rope decoration, a pose at the top, and a jump back down.
 * DecopartsRoutine copies the waypoints from RopeClimbing.RoutineParam into fields and runs to the
 * first climb point. It then steps through the rest with random slips back, poses at the action
 * point with a sound, and hands over to _JumpFrom. _JumpFrom hides the shadow along a Bezier arc
 * to the entry point. OnFinished and OnDecopartsMoving restore the shadow, and OnFinished also
 * releases the decoration by useFlag. These points are used as given, not offset from the
 * decoration's position.
 */
using System.Collections;
using System.Linq;
using UnityEngine;

public class CharacterState_Decoparts_RopeClimbing : CharacterState_DecopartsBase
{
	/// <summary>
	/// Cast with "as", so it is null for any other decoration type. OnFinished checks that before
	/// calling Finish.
	/// </summary>
	private RopeClimbing m_Decoparts;

	private RopeClimbing.RoutineParam m_Param;

	private Vector3 m_EntryPosition;

	/// <summary>
	/// Point 0 is reached by running, and the later points by climbing steps.
	/// </summary>
	private Vector3[] m_ToActionPositions;

	private Vector3 m_ActionPosition;

	private Vector3[] m_ToExitPositions;

	private Vector3 m_StartSlidePosition;

	private Vector3 m_ExitPosition;

	public CharacterState_Decoparts_RopeClimbing(Character chara, CharacterAnimeManager anime, object param, bool resume)
		: base(chara, anime, CharacterState.Decoparts_RopeClimbing)
	{
	}

	public override void OnFinished()
	{
		RestoreShadow();
		base.OnFinished();
		// Finish runs only once DecopartsRoutine has set both the decoration and the parameter.
		if (m_Decoparts != null && m_Param != null)
		{
			m_Decoparts.Finish(m_Param.useFlag);
		}
	}

	protected override IEnumerator OnDecopartsMoving()
	{
		RestoreShadow();
		if (m_Decoparts != null)
		{
			m_Decoparts.transform.localScale = Vector3.one;
			m_Decoparts.transform.localRotation = Quaternion.Euler(Vector3.zero);
			// The decoration's own moving handler runs after its scale and rotation are reset.
			m_Decoparts.OnDecopartsMoving();
		}
		RunAsyncAndBlockedResume(base.OnDecopartsMoving());
		yield return null;
	}

	protected override IEnumerator DecopartsRoutine(object param_, bool resumed)
	{
		m_Decoparts = decoparts as RopeClimbing;
		m_Param = (RopeClimbing.RoutineParam)param_;
		m_EntryPosition = m_Param.entryPoint;
		m_ToActionPositions = m_Param.toActionPoints;
		m_ActionPosition = m_Param.actionPoint;
		m_StartSlidePosition = m_Param.startSlidePoint;
		m_ExitPosition = m_Param.exitPoint;
		RopeClimbing.CLIMBING_DIRECTION m_direction = m_Param.direction;
		playing = true;
		bool climbed = false;
		int index = 0;
		// LEFT faces BackRight, or Back when the rope is turned. Any other direction gets the
		// reverse, so turning swaps the two facings.
		if (m_direction == RopeClimbing.CLIMBING_DIRECTION.LEFT)
		{
			if (!m_Decoparts.IsTurned())
			{
				character.Direction = Character.DIRECTION.BackRight;
			}
			else
			{
				character.Direction = Character.DIRECTION.Back;
			}
		}
		else if (!m_Decoparts.IsTurned())
		{
			character.Direction = Character.DIRECTION.Back;
		}
		else
		{
			character.Direction = Character.DIRECTION.BackRight;
		}
		// The success and failure steps differ only in the animation played while moving to the
		// point.
		System.Action<Vector3> climbSuccess = delegate(Vector3 x)
		{
			GotoLinerAssignedCharaAnime(x, CharaAnime.RopeClimbing);
		};
		System.Action<Vector3> climbFailed = delegate(Vector3 x)
		{
			GotoLinerAssignedCharaAnime(x, CharaAnime.FunassyiWaitBack);
		};
		GotoRunningLiner(m_ToActionPositions[index], false, true);
		yield return null;
		index++;
		System.Action<Vector3> action = climbSuccess;
		while (!climbed)
		{
			// The character's height above the decoration lowers the target's z by a tenth of it.
			// For example, 2 units up moves z back by 0.2.
			Vector3 charaTrans = character.transform.localPosition - decoparts.transform.localPosition;
			// ElementAtOrDefault returns the zero vector past the end, and a zero vector also
			// stops the climb. A waypoint at exactly the origin ends climbing too.
			Vector3 pos = m_ToActionPositions.ElementAtOrDefault(index);
			if (pos != default(Vector3))
			{
				pos.z -= charaTrans.y * 0.1f;
				action(pos);
				yield return null;
			}
			else
			{
				climbed = true;
			}
			// Reaching the last index ends the loop, so the index change below no longer has any
			// effect.
			if (index >= m_ToActionPositions.Length - 1)
			{
				climbed = true;
			}
			// Once past point 1 there is a 30% chance that the next step slips back one point with
			// the failure animation. For example, at index 3 a slip targets 2 and a success
			// targets 4. Because the slip needs an index above 1, the climb never slips below
			// point 1.
			if (Random.Range(0f, 100f) < 30f && index > 1)
			{
				action = climbFailed;
				index--;
			}
			else
			{
				action = climbSuccess;
				index++;
			}
		}
		// Lifts the character 0.3 in y before walking to the action point.
		Vector3 offset = new Vector3(0f, 0.3f, 0f);
		SetPosition(GetPosition() + offset);
		GotoWalkLinerNoNormalize(m_ActionPosition, null, 1f);
		yield return null;
		SetPosition(m_ActionPosition);
		PlayAnimeAndWaitTime(CharaAnime.SigPoseReserve);
		yield return null;
		EL_Singleton<SoundManager>.GetInstance().Play(m_Decoparts.m_actionSE);
		animeManager.PlayLoop(CharaAnime.GachaMukPose);
		WaitForSecond(animeManager.GetAnimeLength(CharaAnime.GachaMukPose));
		yield return null;
		character.SetFront();
		animeManager.PlayLoop(CharaAnime.Wait);
		WaitForSecond(5f);
		yield return null;
		// A second pose with its sound plays half the time.
		if (Random.Range(0f, 100f) < 50f)
		{
			EL_Singleton<SoundManager>.GetInstance().Play(m_Decoparts.m_actionSE);
			animeManager.PlayLoop(CharaAnime.GachaMukPose);
			WaitForSecond(animeManager.GetAnimeLength(CharaAnime.GachaMukPose));
			yield return null;
		}
		WaitForSecondWithRequestingAbort(2f);
		yield return null;
		RunAsyncAndBlockedResume(_JumpFrom());
		yield return null;
	}

	private IEnumerator _JumpFrom()
	{
		HideShadow();
		SetPosition(m_ActionPosition);
		// The arc peaks at the midpoint raised by three times Character.JumpVector.
		Bezier2 bezier = new Bezier2(m_ActionPosition, (m_ActionPosition + m_EntryPosition) * 0.5f + Character.JumpVector * 3f, m_EntryPosition);
		// Turned ropes give 1 when the entry has greater x than the action point. Unturned ropes
		// give 1 when the entry's x is the same or greater, so the two cases differ only at equal
		// x. It is set again after Jump1.
		if (m_Decoparts.IsTurned())
		{
			character.Direction = (Character.DIRECTION)((m_EntryPosition.x > m_ActionPosition.x) ? 1 : 0);
		}
		else
		{
			character.Direction = (Character.DIRECTION)((((!(m_EntryPosition.x < m_ActionPosition.x)) ? 1u : 0u) & 1u) | 0u);
		}
		PlayAnimeAsync(CharaAnime.Jump1);
		yield return null;
		if (m_Decoparts.IsTurned())
		{
			character.Direction = (Character.DIRECTION)((m_EntryPosition.x > m_ActionPosition.x) ? 1 : 0);
		}
		else
		{
			character.Direction = (Character.DIRECTION)((((!(m_EntryPosition.x < m_ActionPosition.x)) ? 1u : 0u) & 1u) | 0u);
		}
		animeManager.Play(CharaAnime.Jump2);
		float limit = animeManager.GetAnimeLength(CharaAnime.Jump2);
		float t = 0f;
		// The loop stops before t/limit reaches 1, so the exact entry point is set after it.
		while (t < limit)
		{
			SetPosition(bezier.GetPointAtTime(t / limit));
			t += Time.deltaTime;
			yield return null;
		}
		SetPosition(m_EntryPosition);
		RestoreShadow();
		PlayAnimeAsync(CharaAnime.Jump3);
		yield return null;
	}
}
