/*
 * Takes a character onto a step ladder decoration and back. The routine works out the entry, step
 * and sit positions from the ladder's local position and hides the shadow. It then jumps along a
 * curve to the step, idles there, jumps back, and walks off from the entry point. The jump helpers
 * and the idle routine run in that fixed order, and all of them read the position fields set at
 * the start of DecopartsRoutine. OnDecopartsMoving and OnFinished both bring back the shadow
 * hidden at the start, and OnFinished also finishes the ladder.
 */
using System;
using System.Collections;
using UnityEngine;

public class CharacterState_Decoparts_StepLadder : CharacterState_DecopartsBase
{
	/// <summary>
	/// Kept so OnFinished can finish the ladder. It stays null if the routine never started, which
	/// is why OnFinished checks it.
	/// </summary>
	private StepLadder m_Deco;
	private StepLadder.RoutineParam m_Param;
	private Vector3 m_BasePos;
	private Vector3 m_EntryPos;
	/// <summary>
	/// Step position the character stands on. Every facing choice compares its x with m_EntryPos.x.
	/// </summary>
	private Vector3 m_ActionPos;

	private Vector3 m_SitPos;
	public CharacterState_Decoparts_StepLadder(Character chara, CharacterAnimeManager anime, object param, bool resume) : base(chara, anime, CharacterState.Decoparts_StepLadder)
	{
	}

	protected override IEnumerator OnDecopartsMoving()
	{
		RunAsyncAndBlockedResume(base.OnDecopartsMoving());
		// Clears the flag set at the start of the routine and brings back the shadow hidden there,
		// because moving the decoration takes the character off the ladder.
		playing = false;
		RestoreShadow();
		yield return null;
	}

	public override void OnFinished()
	{
		base.OnFinished();
		RestoreShadow();
		if (m_Deco != null)
		{
			m_Deco.Finish();
		}
	}

	protected override IEnumerator DecopartsRoutine(object param_, bool resumed)
	{
		m_Deco = (StepLadder)decoparts;
		m_Param = (StepLadder.RoutineParam)param_;
		m_BasePos = decoparts.transform.localPosition;
		// All three targets are offsets from the ladder's local position, so they follow the
		// ladder wherever it is placed.
		m_EntryPos = m_BasePos + m_Param.entryPoint;
		m_ActionPos = m_BasePos + m_Param.stepPoint;
		m_SitPos = m_BasePos + m_Param.sitPoint;
		SetDirection(false);
		// Stays hidden for the whole visit and is turned back on after the return jump, before
		// walking away.
		animeManager.SetActiveShadow(flag: false);
		playing = true;
		RunAsyncAndBlockedResume((IEnumerator)_JumpTo());
		yield return null;
		RunAsyncAndBlockedResume((IEnumerator)_MainRoutine());
		yield return null;
		RunAsyncAndBlockedResume((IEnumerator)_JumpFrom());
		yield return null;
		playing = false;
		animeManager.SetActiveShadow(flag: true);
		GotoWalkLinerNoNormalize(m_EntryPos);
		yield return null;
	}

	private IEnumerator _MainRoutine()
	{
		PlayLoop(CharaAnime.Wait);
		yield return null;
		WaitForSecondWithRequestingAbort(1f);
		yield return null;
		PlayAnimeAsync(CharaAnime.GladMute, 2);
		yield return null;
		// The sit branch is taken when the roll is at least sitParsent. With sitParsent 0.3,
		// roughly 70% of visits sit.
		if (UnityEngine.Random.value >= m_Param.sitParsent)
		{
			SetDirection(true);
			// When sitting, the character faces FrontRight if the step lies to the right of the
			// entry (larger x), otherwise FrontLeft.
			Character.DIRECTION direction2 = ((!(m_EntryPos.x < m_ActionPos.x)) ? Character.DIRECTION.FrontLeft : Character.DIRECTION.FrontRight);
			character.Direction = direction2;
			PlayAnimeAndMoveAsync(CharaAnime.Sitdown, m_SitPos);
			yield return null;
			WaitForSecondWithRequestingAbort(UnityEngine.Random.Range(m_Param.minSitTime, m_Param.maxSitTime));
			yield return null;
			PlayAnimeAndMoveAsync(CharaAnime.Situp, m_ActionPos);
			yield return null;
		}
		else
		{
			LookAround(UnityEngine.Random.Range(m_Param.lookAroundMinTime, m_Param.lookAroundMaxTime), true);
			yield return null;
			PlayLoop(CharaAnime.Wait);
			yield return null;
			WaitForSecond(0.5f);
			yield return null;
			PlayAnimeAsync(CharaAnime.FarmCare, 2);
			yield return null;
		}
	}

	private IEnumerator _JumpTo()
	{
		// Quadratic curve from entry to step whose control point is the midpoint lifted by twice
		// JumpVector. For entry (0,0,0) and step (2,0,0), the control point is (1,0,0) plus
		// 2×JumpVector, which arcs the jump over the gap.
		Bezier2 bezier = new Bezier2(m_EntryPos, (m_EntryPos + m_ActionPos) * 0.5f + Character.JumpVector * 2f, m_ActionPos);
		// On an unturned ladder the character faces BackRight when the step is right of the entry,
		// otherwise FrontLeft. On a turned ladder it faces Back when the entry is right of the
		// step, otherwise FrontRight.
		if (m_Deco.IsTurned())
		{
			Character character = this.character;
			Character.DIRECTION direction = ((!(m_EntryPos.x > m_ActionPos.x)) ? Character.DIRECTION.FrontRight : Character.DIRECTION.Back);
			character.Direction = direction;
		}
		else
		{
			character.Direction = ((!(m_EntryPos.x < m_ActionPos.x)) ? Character.DIRECTION.FrontLeft : Character.DIRECTION.BackRight);
		}
		PlayAnimeAsync(CharaAnime.Jump1);
		yield return null;
		if (m_Deco.IsTurned())
		{
			Character character = this.character;
			Character.DIRECTION direction = ((!(m_EntryPos.x > m_ActionPos.x)) ? Character.DIRECTION.FrontRight : Character.DIRECTION.Back);
			character.Direction = direction;
		}
		else
		{
			character.Direction = ((!(m_EntryPos.x < m_ActionPos.x)) ? Character.DIRECTION.FrontLeft : Character.DIRECTION.BackRight);
		}
		animeManager.Play(CharaAnime.Jump2, null);
		float limit = animeManager.GetAnimeLength(CharaAnime.Jump2);
		float now = 0f;
		// The curve parameter is elapsed time divided by the Jump2 length, so the flight lasts as
		// long as that animation. With limit 0.5 and 0.2-second frames it samples t = 0, 0.4 and
		// 0.8.
		while (now < limit)
		{
			SetPosition(bezier.GetPointAtTime(now / limit));
			now += Time.deltaTime;
			yield return null;
		}
		// The loop stops before t reaches 1, so this line snaps the character onto the step. If
		// the animation length is zero, the loop is skipped and only this line runs.
		SetPosition(bezier.GetPointAtTime(1f));
		yield return null;
		animeManager.PlayLoop(CharaAnime.HalfSitting);
		yield return null;
		WaitForSecond(0.2f);
		yield return null;
	}

	private IEnumerator _JumpFrom()
	{
		// Same arc as _JumpTo, traversed backwards from the step to the entry.
		Bezier2 bezier = new Bezier2(m_ActionPos, (m_ActionPos + m_EntryPos) * 0.5f + Character.JumpVector * 2f, m_EntryPos);
		// The facings are the reverse of _JumpTo's for the same layout, so the character looks
		// back toward the entry while jumping.
		if (m_Deco.IsTurned())
		{
			character.Direction = ((!(m_EntryPos.x > m_ActionPos.x)) ? Character.DIRECTION.Back : Character.DIRECTION.FrontRight);
		}
		else
		{
			Character character = this.character;
			Character.DIRECTION direction = ((!(m_EntryPos.x < m_ActionPos.x)) ? Character.DIRECTION.BackRight : Character.DIRECTION.FrontLeft);
			character.Direction = direction;
		}
		PlayAnimeAsync(CharaAnime.Jump1);
		yield return null;
		if (m_Deco.IsTurned())
		{
			character.Direction = ((!(m_EntryPos.x > m_ActionPos.x)) ? Character.DIRECTION.Back : Character.DIRECTION.FrontRight);
		}
		else
		{
			Character character = this.character;
			Character.DIRECTION direction = ((!(m_EntryPos.x < m_ActionPos.x)) ? Character.DIRECTION.BackRight : Character.DIRECTION.FrontLeft);
			character.Direction = direction;
		}
		animeManager.Play(CharaAnime.Jump2, null);
		float limit = animeManager.GetAnimeLength(CharaAnime.Jump2);
		float now = 0f;
		while (now < limit)
		{
			SetPosition(bezier.GetPointAtTime(now / limit));
			now += Time.deltaTime;
			yield return null;
		}
		// Lands exactly on the entry point, the curve's end, because the last loop sample falls
		// short of t = 1.
		SetPosition(m_EntryPos);
		PlayAnimeAsync(CharaAnime.Jump3);
		yield return null;
	}
}
