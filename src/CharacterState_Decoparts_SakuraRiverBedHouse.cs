/*
 * Plays a visit to a riverbank house decoration in one of two modes chosen by the routine
 * parameters. In one the character sleeps inside for a random while; in the other it sits down at
 * the tea point with the house's light and smog switched on. Both modes enter through EnterHouse,
 * which waits for the house's animation to stop, opens the door and walks in past the threshold.
 * Both leave through ExitHouse, which walks back out to the stored entry point and closes the
 * door. Moving the decoration resets its door and window and puts the character back at that entry
 * point.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class CharacterState_Decoparts_SakuraRiverBedHouse : CharacterState_DecopartsBase
{
	private SakuraRiverBedHouse m_Decoparts;

	private SakuraRiverBedHouse.RoutineParam m_Param;

	private Vector3 m_EntryPos = Vector3.zero;

	public CharacterState_Decoparts_SakuraRiverBedHouse(Character chara, CharacterAnimeManager anime, object param, bool resume)
		: base(chara, anime, CharacterState.Decoparts_SakuraRiverBedHouse)
	{
	}

	public override void OnFinished()
	{
		base.OnFinished();
		RestoreShadow();
		if (m_Decoparts != null && m_Param != null)
		{
			m_Decoparts.Finish(m_Param.useMask);
		}
	}

	protected override IEnumerator OnDecopartsMoving()
	{
		RestoreShadow();
		// m_EntryPos is still Vector3.zero if DecopartsRoutine has not run.
		SetPosition(m_EntryPos);
		if (m_Decoparts != null)
		{
			m_Decoparts.transform.localScale = Vector3.one;
			m_Decoparts.transform.localRotation = Quaternion.Euler(Vector3.zero);
			m_Decoparts.ResetDoor();
			m_Decoparts.CloseWindow();
		}
		RunAsyncAndBlockedResume(base.OnDecopartsMoving(), null, null);
		yield return null;
	}

	protected override IEnumerator DecopartsRoutine(object param_, bool resumed)
	{
		m_Decoparts = (SakuraRiverBedHouse)decoparts;
		m_Param = (SakuraRiverBedHouse.RoutineParam)param_;
		m_EntryPos = m_Param.entryPoint;
		// Action types other than SLEEP and SIT leave the routine with nothing to do.
		switch (m_Param.actionType)
		{
		case SakuraRiverBedHouse.ActionType.SLEEP:
			RunAsyncAndBlockedResume(_SleepMode(), null, null);
			yield return null;
			break;
		case SakuraRiverBedHouse.ActionType.SIT:
			RunAsyncAndBlockedResume(_SitMode(), null, null);
			yield return null;
			break;
		}
	}

	/// <summary>
	/// Sets back facing when entering and front facing when leaving. HasTurned mirrors the side,
	/// and leaving uses the opposite side to entering.
	/// </summary>
	private void UpdateCharacterDivision(bool IsEnteringRoom)
	{
		if (IsEnteringRoom)
		{
			character.SetBack();
			if (objManager.HasTurned)
			{
				character.SetLeft();
			}
			else
			{
				character.SetRight();
			}
		}
		else
		{
			character.SetFront();
			if (objManager.HasTurned)
			{
				character.SetRight();
			}
			else
			{
				character.SetLeft();
			}
		}
	}

	private IEnumerator _SleepMode()
	{
		SakuraRiverBedHouse.SleepParam param = m_Param.sleepParams;
		Vector3 fromPosition = m_Param.entryPoint;
		Vector3 toPosition = param.sleepPoint;
		// The stopping point lies 30% of the way from the threshold to the bed. For example,
		// threshold (0,0,0) and sleep point (10,0,0) give (3,0,0).
		Vector3 enterPos = Vector3.Lerp(param.thresholdPoint, param.sleepPoint, 0.3f);
		RunAsyncAndBlockedResume(EnterHouse(param.thresholdPoint, enterPos), null, null);
		yield return null;
		int sitDirectionIndex;
		if (fromPosition.x < toPosition.x)
		{
			sitDirectionIndex = 0;
		}
		else
		{
			sitDirectionIndex = 1;
		}
		// OR with 0 leaves the index unchanged: 0 when the entry point lies left of the sleep
		// point in x, otherwise 1.
		Character.DIRECTION sitDirection = (Character.DIRECTION)(sitDirectionIndex | 0);
		character.Direction = sitDirection;
		GotoWalkLinerNoNormalize(toPosition, null, 1f);
		yield return null;
		SetPosition(toPosition);
		Character sleepingCharacter = character;
		int direction;
		if (fromPosition.x < toPosition.x)
		{
			direction = 0;
		}
		else
		{
			direction = 1;
		}
		sleepingCharacter.Direction = (Character.DIRECTION)(direction | 0);
		PlayAnimeAsync(CharaAnime.SleepBegin, false);
		yield return null;
		// Random.Range with float arguments gives a sleep length between 10 and 20 seconds.
		PlaySleepingAnimeWithRequestingAbort(Random.Range(10f, 20f), null);
		yield return null;
		PlayAnimeAsync(CharaAnime.SleepEnd, false);
		yield return null;
		GotoWalkLinerNoNormalize(enterPos, null, 1f);
		yield return null;
		RunAsyncAndBlockedResume(ExitHouse(param.thresholdPoint, m_EntryPos), null, null);
		yield return null;
	}

	private IEnumerator _SitMode()
	{
		SakuraRiverBedHouse.Entering param = m_Param.enteringParams;
		Vector3 thresholdPosition = param.thresholdPoint;
		Vector3 stayPosition = param.stayPoint;
		Vector3 teaPosition = param.teaPoint;
		// The middle point lies 70% of the way from the stay point to the tea point in x and y,
		// but at the stay point's depth. For example, stay (0,0,5) and tea (10,2,1) give
		// (7,1.4,5).
		Vector3 tempMiddlePos = Vector3.Lerp(stayPosition, teaPosition, 0.7f);
		Vector3 middlePosition = new Vector3(tempMiddlePos.x, tempMiddlePos.y, stayPosition.z);
		RunAsyncAndBlockedResume(EnterHouse(thresholdPosition, stayPosition), null, null);
		yield return null;
		playing = true;
		m_Decoparts.SetLight(true);
		m_Decoparts.SetSmog(true);
		// The index is 1 when the stay point lies left of the tea point in x. This is the reverse
		// of the rule used when walking back to the stay point below.
		character.Direction = (Character.DIRECTION)((!(stayPosition.x < teaPosition.x)) ? 0 : 1);
		GotoWalkLinerNoNormalize(middlePosition, null, 1f);
		yield return null;
		SetDirection(true);
		animeManager.Play(CharaAnime.Sitdown, null, false);
		float t = 0f;
		float time = param.sitTime;
		float tempZ = teaPosition.z;
		// Slides toward the tea point over sitTime seconds while holding the tea point's z. Lerp
		// clamps t/time at 1, so an overshooting last frame lands on the tea point, and a sitTime
		// of 0 skips the slide.
		while (t < time)
		{
			t += Time.deltaTime;
			Vector3 _tempPos = Vector3.Lerp(middlePosition, teaPosition, t / time);
			SetPosition(new Vector3(_tempPos.x, _tempPos.y, tempZ));
			yield return null;
		}
		animeManager.PlayLoop(CharaAnime.Sit, false);
		WaitForSecondWithRequestingAbort(Random.Range(param.minStaySec, param.maxStaySec));
		yield return null;
		animeManager.Play(CharaAnime.Situp, null, false);
		t = 0f;
		time = param.sitTime;
		while (t < time)
		{
			t += Time.deltaTime;
			SetPosition(Vector3.Lerp(teaPosition, middlePosition, t / time));
			yield return null;
		}
		// Snaps to the middle point at the stay depth, whatever t reached on the last frame.
		SetPosition(new Vector3(middlePosition.x, middlePosition.y, stayPosition.z));
		// Keeps the house's animation locked until the character is outside again. It first waits
		// for any running animation and for CanExitRoom before walking out.
		m_Decoparts.RequestLockAnimation(true);
		while (m_Decoparts.IsAnimating() || !m_Decoparts.CanExitRoom())
		{
			yield return null;
		}
		Character exitingCharacter = character;
		int direction;
		if (stayPosition.x < teaPosition.x)
		{
			direction = 0;
		}
		else
		{
			direction = 1;
		}
		exitingCharacter.Direction = (Character.DIRECTION)direction;
		GotoWalkLinerNoNormalize(stayPosition, null, 1f);
		yield return null;
		playing = false;
		m_Decoparts.SetLight(false);
		m_Decoparts.SetSmog(false);
		RunAsyncAndBlockedResume(ExitHouse(thresholdPosition, m_EntryPos), null, null);
		yield return null;
		m_Decoparts.RequestLockAnimation(false);
		// The integer Random.Range excludes 4, so the result is 0 to 3; a 3 plays no extra
		// reaction.
		switch (Random.Range(0, 4))
		{
		case 0:
			PlayAnimeAsync(CharaAnime.Glad, false);
			yield return null;
			break;
		case 1:
			PlayAnimeAsync(CharaAnime.FarmCare, false);
			yield return null;
			break;
		case 2:
			PlayAnimeAsync(CharaAnime.Tumble, false);
			yield return null;
			PlayAnimeAsync(CharaAnime.Surprise, false);
			yield return null;
			break;
		}
	}

	private IEnumerator EnterHouse(Vector3 waitPos, Vector3 targetPos)
	{
		UpdateCharacterDivision(true);
		animeManager.Play(CharaAnime.Wait, null, false);
		yield return new WaitForSeconds(0.5f);
		m_Decoparts.RequestLockAnimation(true);
		while (m_Decoparts.IsAnimating())
		{
			yield return null;
		}
		m_Decoparts.OpenDoor();
		GotoWalkLinerNoNormalize(waitPos, null, 1f);
		yield return null;
		GotoWalkLinerNoNormalize(targetPos, null, 1f);
		yield return null;
		m_Decoparts.CloseDoor();
		m_Decoparts.RequestLockAnimation(false);
		yield return null;
	}

	private IEnumerator ExitHouse(Vector3 outPos, Vector3 entryPos)
	{
		m_Decoparts.OpenDoor();
		GotoWalkLinerNoNormalize(outPos, null, 1f);
		yield return null;
		GotoWalkLinerNoNormalize(entryPos, null, 1f);
		yield return null;
		// Called once the character is back at the entry point; every move in this file uses the
		// NoNormalize variants.
		SetNormalizePosition();
		m_Decoparts.CloseDoor();
	}
}
