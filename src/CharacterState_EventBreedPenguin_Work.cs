/*
 * Drives a penguin character that works at a penguin event reward object. The GameObject passed as
 * param supplies the EventBreedManager, and through it the ObjectManager and the
 * PenguinEventReward that every action routine drives. Routine first waits once at the entry
 * point, then loops: it asks the reward for the next action, plays a push or jump routine, and
 * goes back to waiting. For reward states LEVEL1 to LEVEL3 two interrupts are registered: one
 * leaves through GladAndQuitRoutine, and the other reacts when the object is no longer fixed.
 * OnFinished restores the shadow and calls Finish on the reward.
 */
using UnityEngine;

public class CharacterState_EventBreedPenguin_Work : CharacterStateBase
{
	/// <summary>
	/// Reward component found next to the event manager. Routine and the action coroutines use it
	/// without a null check, so they need that component to be present.
	/// </summary>
	private PenguinEventReward m_Decoparts;

	private EventBreedManager m_EventBreed;

	private ObjectManager m_ObjManager;

	/// <summary>
	/// Previous action, passed to GetNextAction so the reward can choose the next action from it.
	/// </summary>
	private PenguinEventReward.ACTION_TYPE m_PreActionType = PenguinEventReward.ACTION_TYPE.NONE;

	private PenguinEventReward.ACTION_TYPE m_NowActionType = PenguinEventReward.ACTION_TYPE.NONE;

	/// <summary>
	/// While true, a Routine pass plays only a wait and then clears the flag.
	/// </summary>
	private bool m_IsFirstAction = true;

	public CharacterState_EventBreedPenguin_Work(Character chara, CharacterAnimeManager anime, object param, bool resume)
		: base(chara, anime, CharacterState.EventBreedPenguin_Work, CharacterStateType.Work)
	{
		// param is cast to GameObject, so param must be the event object.
		m_EventBreed = ((GameObject)param).GetComponent<EventBreedManager>();
		m_IsFirstAction = true;
		m_PreActionType = PenguinEventReward.ACTION_TYPE.NONE;
		m_NowActionType = PenguinEventReward.ACTION_TYPE.NONE;
		if (m_EventBreed != null)
		{
			m_ObjManager = m_EventBreed.GetComponent<ObjectManager>();
			m_Decoparts = m_EventBreed.GetComponent<PenguinEventReward>();
		}
		// The interrupts are registered only for these three states, so in any other state neither
		// the completion check nor the move check runs for this state.
		PenguinEventUtil.STATE rewardState = PenguinEventUtil.GetRewardState();
		if (rewardState == PenguinEventUtil.STATE.LEVEL1 || rewardState == PenguinEventUtil.STATE.LEVEL2 || rewardState == PenguinEventUtil.STATE.LEVEL3)
		{
			RegisterInterrupt(IsRoutineCompleted, OnRoutineCompleted);
			RegisterInterrupt(IsDecopartsMoving, OnDecopartsMoving);
		}
	}

	public override void OnFinished()
	{
		base.OnFinished();
		RestoreShadow();
		if (m_Decoparts != null)
		{
			m_Decoparts.Finish();
		}
	}

	/// <summary>
	/// Returns true for LEVEL1 and for every other state except LEVEL2 and LEVEL3.
	/// </summary>
	private bool IsRoutineCompleted()
	{
		PenguinEventUtil.STATE rewardState = PenguinEventUtil.GetRewardState();
		if (rewardState == PenguinEventUtil.STATE.LEVEL2 || rewardState == PenguinEventUtil.STATE.LEVEL3)
		{
			return false;
		}
		return true;
	}

	private System.Collections.IEnumerator OnRoutineCompleted()
	{
		// The object is reset and the character placed on its entry point before the glad-and-quit
		// routine runs.
		RestoreShadow();
		m_Decoparts.ObjectReset();
		SetPosition(m_Decoparts.GetEntryPoint());
		RunAsyncAndBlockedResume(GladAndQuitRoutine(), null);
		yield return null;
	}

	/// <summary>
	/// Without an ObjectManager this never reports movement; otherwise it is true while the manager
	/// says the object is not fixed.
	/// </summary>
	private bool IsDecopartsMoving()
	{
		if (m_ObjManager == null)
		{
			return false;
		}
		return !m_ObjManager.IsFixed();
	}

	private System.Collections.IEnumerator OnDecopartsMoving()
	{
		RestoreShadow();
		PenguinEventUtil.STATE state = PenguinEventUtil.GetRewardState();
		// At LEVEL1 the character snaps to a normalized cell, records LastUseDecopartsTime and
		// quits. Other levels reset the object and restart from the penguin init state with the
		// same GameObject.
		if (state == PenguinEventUtil.STATE.LEVEL1)
		{
			SetPosition(NormalizePosition(GetPosition()));
			character.LastUseDecopartsTime = GameController.GetNowTime();
			QuitCurrentState();
			yield return null;
			yield break;
		}
		m_Decoparts.ObjectReset();
		SetPosition(m_Decoparts.GetEntryPoint());
		animeManager.PlayLoop(CharaAnime.Wait);
		yield return null;
		ChangeState(CharacterState.EventBreedPenguin_Init, m_EventBreed.gameObject);
		yield return null;
	}

	public override System.Collections.IEnumerator Routine(object param, bool resumed)
	{
		// The work sprite is shown and the character runs to the object before the action loop
		// starts.
		m_Decoparts.PenguinSpriteWorkShow();
		GotoRunning(m_Decoparts.GetObjectManager(), Vector3.zero);
		yield return null;
		while (true)
		{
			if (m_IsFirstAction)
			{
				m_PreActionType = PenguinEventReward.ACTION_TYPE.WAIT;
				m_NowActionType = PenguinEventReward.ACTION_TYPE.WAIT;
				RunAsyncAndBlockedResume(_WaitAction(), null);
				yield return null;
				m_IsFirstAction = false;
				continue;
			}
			// Both fields are set back to WAIT after every action, so GetNextAction is always
			// called with WAIT as the previous action.
			m_PreActionType = m_NowActionType;
			m_NowActionType = m_Decoparts.GetNextAction(m_PreActionType);
			// Only PUSH and JUMP start an action routine; any other returned type goes straight on
			// to the wait below.
			switch (m_NowActionType)
			{
				case PenguinEventReward.ACTION_TYPE.PUSH:
					RunAsyncAndBlockedResume(_GuestPushAction(), null);
					break;
				case PenguinEventReward.ACTION_TYPE.JUMP:
					RunAsyncAndBlockedResume(_GuestJumpAction(), null);
					break;
			}
			yield return null;
			m_PreActionType = PenguinEventReward.ACTION_TYPE.WAIT;
			m_NowActionType = PenguinEventReward.ACTION_TYPE.WAIT;
			RunAsyncAndBlockedResume(_WaitAction(), null);
			yield return null;
		}
	}

	private System.Collections.IEnumerator _GuestPushAction()
	{
		PenguinEventReward.ActionParam param = m_Decoparts.GetActionParam(PenguinEventReward.ACTION_TYPE.PUSH);
		// The route is walked point by point, with each point mapped through the reward's
		// TransformPoint.
		for (int j = 0; j < param.actionPointList.Count; j++)
		{
			GotoRunningLinerNoNormalize(TransformPoint(param.actionPointList[j]), false);
			yield return null;
		}
		SetLookDirection(m_Decoparts.RIGHT_DOWN);
		WaitAsync(1f);
		yield return null;
		m_Decoparts.PenguinPosGoPush();
		WaitAsync(1f);
		yield return null;
		// Random.Range with floats includes both ends, and the loop runs while count < maxcount.
		// For example, a maxcount of 2.3 gives the counts 0, 1 and 2, which is three rounds.
		float maxcount = Random.Range(param.minActionTime, param.maxActionTime);
		for (int count = 0; (float)count < maxcount; count++)
		{
			// Each round has an even chance of two push and hip-dance steps facing left-down, or
			// one sing facing right-down.
			if (Random.value < 0.5f)
			{
				SetLookDirection(m_Decoparts.LEFT_DOWN);
				m_Decoparts.PenguinPosPush();
				PlayAnimeAndWaitTime(CharaAnime.HipDance, m_Decoparts.m_HipDanceTime);
				yield return null;
				m_Decoparts.PenguinPosPush();
				PlayAnimeAndWaitTime(CharaAnime.HipDance, m_Decoparts.m_HipDanceTime);
				yield return null;
			}
			else
			{
				SetLookDirection(m_Decoparts.RIGHT_DOWN);
				PlayAnimeAsync(CharaAnime.Sing);
				yield return null;
			}
		}
		m_Decoparts.PenguinPosBackPush();
		GotoRunningLinerNoNormalize(m_Decoparts.GetEntryPoint(), false);
		yield return null;
	}

	private System.Collections.IEnumerator _GuestJumpAction()
	{
		PenguinEventReward.ActionParam param = m_Decoparts.GetActionParam(PenguinEventReward.ACTION_TYPE.JUMP);
		// The points are recorded as they are walked, so after jumping the character retraces the
		// same route in reverse before returning to the entry point.
		System.Collections.Generic.List<Vector3> revers = new System.Collections.Generic.List<Vector3>();
		for (int j = 0; j < param.actionPointList.Count; j++)
		{
			revers.Add(param.actionPointList[j]);
			GotoRunningLinerNoNormalize(TransformPoint(param.actionPointList[j]), false);
			yield return null;
		}
		SetLookDirection(m_Decoparts.LEFT_DOWN);
		float maxcount = Random.Range(param.minActionTime, param.maxActionTime);
		for (int count = 0; (float)count < maxcount; count++)
		{
			m_Decoparts.PenguinRandomJump();
			// The integer Random.Range excludes its upper bound, so Glad plays 1 or 2 times.
			PlayAnimeAsync(CharaAnime.Glad, Random.Range(1, 3));
			yield return null;
			WaitAsync(Random.Range(0.5f, 1f));
			yield return null;
		}
		revers.Reverse();
		for (int i = 0; i < revers.Count; i++)
		{
			GotoRunningLinerNoNormalize(TransformPoint(revers[i]), false);
			yield return null;
		}
		GotoRunningLinerNoNormalize(m_Decoparts.GetEntryPoint(), false);
		yield return null;
	}

	private System.Collections.IEnumerator _WaitAction()
	{
		// Walks back to the entry point, loops the Wait animation, and waits one second, ending
		// early if an abort is requested.
		GotoRunningLiner(m_Decoparts.GetEntryPoint(), false);
		yield return null;
		animeManager.PlayLoop(CharaAnime.Wait);
		yield return null;
		WaitForSecondWithRequestingAbort(1f);
		yield return null;
	}

	private Vector3 TransformPoint(Vector3 p)
	{
		return m_Decoparts.TransformPoint(p);
	}

	private void WaitForSecondWithRequestingAbort(float s)
	{
		RunAsyncAndBlockedResume(_WaitForSecondWithRequestingAbort(s), null);
	}

	private System.Collections.IEnumerator _WaitForSecondWithRequestingAbort(float s)
	{
		// Counts s down by frame time. For example, 1 second at 60 frames per second takes about
		// 60 frames, and the loop stops at once when RequestingAbort returns true.
		while (s > 0f)
		{
			s -= Time.deltaTime;
			if (RequestingAbort())
			{
				break;
			}
			yield return null;
		}
	}
}
