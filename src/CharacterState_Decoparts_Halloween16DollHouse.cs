/*
 * Plays one of three scripted doll-house scenes (rocking chair, bed or table) for a character,
 * picked by the routine parameter's action type. The house is put back at rest when the state ends
 * or the decoration is moved. DecopartsRoutine first stores the decoration, the parameter and its
 * index in fields and turns the character to face backward. It then hands control to one action
 * coroutine through RunAsyncAndBlockedResume. The stored index picks entry and exit points and
 * tells ResetAnimation which house animation to stop, so OnFinished and OnDecopartsMoving depend
 * on DecopartsRoutine having filled those fields.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class CharacterState_Decoparts_Halloween16DollHouse : CharacterState_DecopartsBase
{
	private Halloween16DollHouse m_Decoparts;

	private Halloween16DollHouse.RoutineParam m_Param;

	/// <summary>
	/// Slot index copied from the parameter. ResetAnimation reads 0 as the rocking chair, 1 as the
	/// bed and any other value as a table, and _EatAction subtracts 2 to reach its table list.
	/// </summary>
	private int m_Index;

	/// <summary>
	/// Tumble target, written just before each tumble and read back through _GetTumbleToPosition
	/// while the tumble move runs.
	/// </summary>
	private Vector3 m_TumbleToPoint;

	public CharacterState_Decoparts_Halloween16DollHouse(Character chara, CharacterAnimeManager anime, object param, bool resume)
		: base(chara, anime, CharacterState.Decoparts_Halloween16DollHouse)
	{
	}

	public override void OnFinished()
	{
		base.OnFinished();
		RestoreShadow();
		// Both fields stay null until DecopartsRoutine runs, and ResetAnimation dereferences
		// m_Decoparts without a check of its own, so a state that ends before the routine starts
		// skips the reset.
		if (m_Decoparts != null && m_Param != null)
		{
			ResetAnimation();
			m_Decoparts.Finish(m_Param.useMask);
		}
	}

	protected override IEnumerator OnDecopartsMoving()
	{
		RestoreShadow();
		ResetAnimation();
		if (m_Decoparts != null)
		{
			// Returns the house to identity scale and rotation before the base class moves it.
			m_Decoparts.transform.localScale = Vector3.one;
			m_Decoparts.transform.localRotation = Quaternion.Euler(Vector3.zero);
		}
		RunAsyncAndBlockedResume(base.OnDecopartsMoving(), null, null);
		yield return null;
	}

	private void ResetAnimation()
	{
		if (m_Index == 0)
		{
			// The rocking scene tilts the character around Z, so it is stood upright again here.
			character.transform.localRotation = Quaternion.Euler(new Vector3(0f, 0f, 0f));
			m_Decoparts.StopAnimeRockingChair();
		}
		else if (m_Index == 1)
		{
			m_Decoparts.StopAnimeBed();
			m_Decoparts.DisableLamp();
		}
		else
		{
			m_Decoparts.StopAnimeTable();
		}
	}

	protected override IEnumerator DecopartsRoutine(object param_, bool resumed)
	{
		m_Decoparts = (Halloween16DollHouse)decoparts;
		m_Param = (Halloween16DollHouse.RoutineParam)param_;
		m_Index = m_Param.index;
		// A turned house is approached facing BackRight instead of straight Back.
		if (m_Decoparts.IsTurned())
		{
			character.Direction = Character.DIRECTION.BackRight;
		}
		else
		{
			character.Direction = Character.DIRECTION.Back;
		}
		character.SetBack();
		yield return null;
		switch (m_Param.actionType)
		{
		case Halloween16DollHouse.ACTION_TYPE.ROCKINGCHAIR:
			RunAsyncAndBlockedResume(_RockingChairAction(), null, null);
			break;
		case Halloween16DollHouse.ACTION_TYPE.SLEEPBED:
			RunAsyncAndBlockedResume(_SleepBedAction(), null, null);
			yield return null;
			break;
		case Halloween16DollHouse.ACTION_TYPE.TABLE1:
		case Halloween16DollHouse.ACTION_TYPE.TABLE2:
		case Halloween16DollHouse.ACTION_TYPE.TABLE3:
			RunAsyncAndBlockedResume(_EatAction(), null, null);
			yield return null;
			break;
		}
	}

	private IEnumerator _RockingChairAction()
	{
		// Enters at the slot's entry point, follows the chair route in order, then stops at
		// SitPointList[0], the standing spot beside the seat; SitPointList[1] is the seat itself.
		GotoRunningLinerNoNormalize(m_Decoparts.EntryPointList[m_Index]);
		yield return null;
		foreach (Vector3 p in m_Decoparts.m_RockingChairParam.RoutePointList)
		{
			GotoRunningLinerNoNormalize(p);
			yield return null;
		}
		GotoRunningLinerNoNormalize(m_Decoparts.m_RockingChairParam.SitPointList[0]);
		yield return null;
		SetLookDirection(m_Decoparts.RIGHT_DOWN);
		HideShadow();
		yield return null;
		PlayAnimeAndMoveAsync(CharaAnime.Sitdown2, m_Decoparts.m_RockingChairParam.SitPointList[1], 0.3f);
		yield return null;
		PlayAnimeAndMoveAsync(CharaAnime.Sit2, m_Decoparts.m_RockingChairParam.SitPointList[1], 0.3f);
		yield return null;
		PlayLoop(CharaAnime.Sit2);
		WaitAsync(1f);
		yield return null;
		// Rocks ten times. Each pass starts the chair animation and, while it runs, copies the
		// angle of the first keyframe whose time is still ahead of the elapsed time. Example:
		// times [0.5, 1.0] and angles [5, -5] at 0.7 s give -5°, or +5° on a turned house. Once
		// the elapsed time passes every keyframe, the last angle set stays until the pass ends.
		for (int loopCountIndex = 0; loopCountIndex < 10; loopCountIndex++)
		{
			float nowTime = 0f;
			m_Decoparts.StartAnimeRockingChair();
			while (m_Decoparts.IsAnimatingRockingChair())
			{
				nowTime += Time.deltaTime;
				for (int animationIndex = 0; animationIndex < m_Decoparts.m_RockingChairParam.m_AnimationTimes.Count; animationIndex++)
				{
					if (nowTime < m_Decoparts.m_RockingChairParam.m_AnimationTimes[animationIndex])
					{
						float angle = ((!m_Decoparts.IsTurned()) ? m_Decoparts.m_RockingChairParam.m_AnimationAngles[animationIndex] : (m_Decoparts.m_RockingChairParam.m_AnimationAngles[animationIndex] * -1f));
						character.transform.localRotation = Quaternion.Euler(new Vector3(0f, 0f, angle));
						break;
					}
				}
				yield return null;
			}
			// Uprights the character between rocks so each pass starts from zero tilt.
			character.transform.localRotation = Quaternion.Euler(new Vector3(0f, 0f, 0f));
			yield return null;
		}
		PlayAnimeAndMoveAsync(CharaAnime.Situp2, m_Decoparts.m_RockingChairParam.SitPointList[0], 0.4f);
		yield return null;
		PlayAnimeAsync(CharaAnime.GladMute2, 3);
		yield return null;
		m_Decoparts.StartAnimeBooks();
		PlayLoop(CharaAnime.Wait);
		WaitAsync(0.5f);
		yield return null;
		PlayAnimeAsync(CharaAnime.Surprise);
		yield return null;
		GotoRunningLinerNoNormalize(m_Decoparts.m_RockingChairParam.SitPointList[0]);
		yield return null;
		// The exit route needs at least three points. The first two are run without the window,
		// the middle ones with the window enabled, and the last is reached by a jump. Example with
		// five points: run to 0 and 1, window on, run to 2 and 3, window off, jump to 4.
		int exitRoutePointIndex = 0;
		GotoRunningLinerNoNormalize(m_Decoparts.m_RockingChairParam.ExitRoutePointList[exitRoutePointIndex++]);
		yield return null;
		GotoRunningLinerNoNormalize(m_Decoparts.m_RockingChairParam.ExitRoutePointList[exitRoutePointIndex++]);
		yield return null;
		m_Decoparts.EnableWindow();
		while (exitRoutePointIndex < m_Decoparts.m_RockingChairParam.ExitRoutePointList.Count - 1)
		{
			GotoRunningLinerNoNormalize(m_Decoparts.m_RockingChairParam.ExitRoutePointList[exitRoutePointIndex++]);
			yield return null;
		}
		m_Decoparts.DisableWindow();
		SetLookDirection(m_Decoparts.m_RockingChairParam.ExitRoutePointList[exitRoutePointIndex]);
		PlayJumpMotionAsync(m_Decoparts.m_RockingChairParam.ExitRoutePointList[exitRoutePointIndex++]);
		yield return null;
		GotoRunningLinerNoNormalize(m_Decoparts.ExitPointList[m_Index]);
		yield return null;
		PlayAnimeAsync(CharaAnime.FarmCare, 1);
		yield return null;
	}

	private IEnumerator _SleepBedAction()
	{
		// SleepPointList needs three points: beside the bed, sitting on it, and lying down. The
		// character passes through them in that order going in and in reverse coming out.
		GotoRunningLinerNoNormalize(m_Decoparts.EntryPointList[m_Index]);
		yield return null;
		foreach (Vector3 p in m_Decoparts.m_SleepBedParam.RoutePointList)
		{
			GotoRunningLinerNoNormalize(p);
			yield return null;
		}
		GotoRunningLinerNoNormalize(m_Decoparts.m_SleepBedParam.SleepPointList[0]);
		yield return null;
		SetLookDirection(m_Decoparts.LEFT_DOWN);
		HideShadow();
		PlayAnimeAndMoveAsync(CharaAnime.Sitdown2, m_Decoparts.m_SleepBedParam.SleepPointList[1], 0.3f);
		yield return null;
		SetLookDirection(m_Decoparts.RIGHT_DOWN);
		PlayAnimeAndMoveAsync(CharaAnime.SleepChairBegin, m_Decoparts.m_SleepBedParam.SleepPointList[2], 0.3f);
		yield return null;
		m_Decoparts.EnableLamp();
		PlayLoop(CharaAnime.Sleeping);
		WaitAsync(3f);
		yield return null;
		// Sequence after lying down: 3 s of sleep, 10 s of bed animation, then 3 s more of sleep
		// before getting up.
		m_Decoparts.StartAnimeBed();
		WaitAsync(10f);
		yield return null;
		m_Decoparts.StopAnimeBed();
		WaitAsync(3f);
		yield return null;
		SetLookDirection(m_Decoparts.RIGHT_DOWN);
		PlayAnimeAndMoveAsync(CharaAnime.SleepChairEnd, m_Decoparts.m_SleepBedParam.SleepPointList[1], 0.3f);
		yield return null;
		SetLookDirection(m_Decoparts.LEFT_DOWN);
		PlayAnimeAndMoveAsync(CharaAnime.Situp2, m_Decoparts.m_SleepBedParam.SleepPointList[0], 0.3f);
		yield return null;
		m_Decoparts.DisableLamp();
		PlayAnimeAsync(CharaAnime.FarmCare, 2);
		yield return null;
		// Runs the bed route backwards to leave. With three route points the indices visited are
		// 2, 1, 0.
		for (int index = 0; index < m_Decoparts.m_SleepBedParam.RoutePointList.Count; index++)
		{
			GotoRunningLinerNoNormalize(m_Decoparts.m_SleepBedParam.RoutePointList[m_Decoparts.m_SleepBedParam.RoutePointList.Count - index - 1]);
			yield return null;
		}
		GotoRunningLinerNoNormalize(m_Decoparts.ExitPointList[m_Index]);
		yield return null;
		yield return null;
	}

	private IEnumerator _EatAction()
	{
		// Table slots start at index 2, so index 2 maps to m_EatParamList[0].
		int eatIndex = m_Index - 2;
		GotoRunningLinerNoNormalize(m_Decoparts.EntryPointList[m_Index]);
		yield return null;
		for (int index = 0; index < m_Decoparts.m_EatParamList[eatIndex].RoutePointList.Count; index++)
		{
			// The final route point is the seat, reached with a sit-down move instead of a run.
			if (index == m_Decoparts.m_EatParamList[eatIndex].RoutePointList.Count - 1)
			{
				SetLookDirection(m_Decoparts.RIGHT_DOWN);
				PlayAnimeAndMoveAsync(CharaAnime.Sitdown2, m_Decoparts.m_EatParamList[eatIndex].RoutePointList[index], 0.3f);
				yield return null;
				SetLookDirection(m_Decoparts.LEFT_DOWN);
			}
			else
			{
				GotoRunningLinerNoNormalize(m_Decoparts.m_EatParamList[eatIndex].RoutePointList[index]);
				yield return null;
			}
		}
		// Up to ten idle steps, each with an even chance of a shake or a one-second sit. The table
		// animation starts at step 5, and the check right after it can end the loop on that same
		// step.
		for (int index = 0; index < 10; index++)
		{
			if (index == 5)
			{
				m_Decoparts.StartAnimeTable();
			}
			if (m_Decoparts.IsAnimatingTable())
			{
				break;
			}
			if (UnityEngine.Random.Range(0, 100) < 50)
			{
				PlayAnimeAsync(CharaAnime.SitShake, 2);
				yield return null;
				continue;
			}
			PlayLoop(CharaAnime.Sit2);
			WaitAsync(1f);
			yield return null;
		}
		// When the table is animating the exit starts with a surprise, and only TABLE1 can tumble
		// on the way out.
		if (m_Decoparts.IsAnimatingTable())
		{
			WaitAsync(1f);
			yield return null;
			PlayAnimeAsync(CharaAnime.Surprise);
			yield return null;
			// After reversing, the seat is at 0 and the point before it at 1, so the loop starts
			// at 2 with a jump down. Example: [A,B,C,D] becomes [D,C,B,A]; the character jumps to
			// B and then runs to A.
			List<Vector3> route = m_Decoparts.m_EatParamList[eatIndex].RoutePointList;
			route.Reverse();
			for (int index = 2; index < route.Count; index++)
			{
				if (index == 2)
				{
					SetLookDirection(m_Decoparts.RIGHT_UP);
					PlayJumpMotionAsync(route[index]);
					yield return null;
				}
				else if (m_Param.actionType == Halloween16DollHouse.ACTION_TYPE.TABLE1 && UnityEngine.Random.Range(0, 100) < 50)
				{
					SetLookDirection(route[index]);
					m_TumbleToPoint = route[index];
					// The target is passed as a getter, which returns the point stored in
					// m_TumbleToPoint just above.
					PlayAnimeAndMoveAsync(CharaAnime.Tumble1, _GetTumbleToPosition, Vector3.zero, iTween.EaseType.easeOutCubic, 1.5f);
					yield return null;
					PlayLoop(CharaAnime.TumbleNow);
					WaitAsync(0.5f);
					yield return null;
					// A tumble uses up the next point as well: the character crawls to it instead
					// of running. If no point is left, the crawl is skipped.
					index++;
					if (index < route.Count)
					{
						GotoCrawalLinerNoNomalize(route[index], 0.1f);
						yield return null;
					}
				}
				else
				{
					GotoRunningLinerNoNormalize(route[index]);
					yield return null;
				}
			}
		}
		else
		{
			List<Vector3> route = m_Decoparts.m_EatParamList[eatIndex].RoutePointList;
			route.Reverse();
			for (int index = 2; index < route.Count; index++)
			{
				if (index == 2)
				{
					SetLookDirection(m_Decoparts.RIGHT_UP);
					PlayJumpMotionAsync(route[index]);
					yield return null;
				}
				else
				{
					GotoRunningLinerNoNormalize(route[index]);
					yield return null;
				}
			}
		}
		GotoRunningLinerNoNormalize(m_Decoparts.ExitPointList[m_Index]);
		yield return null;
		// Stops the table animation only after the character has reached the exit point.
		m_Decoparts.StopAnimeTable();
	}

	private Vector3 _GetTumbleToPosition()
	{
		return m_TumbleToPoint;
	}
}
