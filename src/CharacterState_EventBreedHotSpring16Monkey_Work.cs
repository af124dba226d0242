/*
 * Runs the hot-spring sitting sequence as a work state, taking a GameObject that carries
 * EventBreedManager as its parameter. The walk, jump and sit steps match the free variant, but
 * here sitting has no time limit and ends only when an abort is requested. The interrupts are
 * registered only when the reward state is LEVEL1, LEVEL2 or LEVEL3. One interrupt ends the
 * routine through GladAndQuitRoutine. The other reacts to the decoparts being moved, either
 * quitting (LEVEL1) or resetting the event and passing to the Init state, which sends the
 * character back here.
 */
using System.Collections;
using UnityEngine;

public class CharacterState_EventBreedHotSpring16Monkey_Work : CharacterStateBase
{
	private HotSpring16MonkeyEvent m_Decoparts;
	private EventBreedManager m_EventBreed;
	private ObjectManager m_ObjManager;

	public CharacterState_EventBreedHotSpring16Monkey_Work(Character chara, CharacterAnimeManager anime, object param, bool resume) : base(chara, anime, CharacterState.EventBreedHotSpring16Monkey_Work, CharacterStateType.Work)
	{
		// param must be a GameObject, or the cast throws. The components are looked up only when
		// an EventBreedManager is found.
		m_EventBreed = ((GameObject)param).GetComponent<EventBreedManager>();
		if (m_EventBreed != null)
		{
			m_ObjManager = m_EventBreed.GetComponent<ObjectManager>();
			m_Decoparts = m_EventBreed.GetComponent<HotSpring16MonkeyEvent>();
		}
		HotSpring16MonkeyEventUtil.STATE rewardState = HotSpring16MonkeyEventUtil.GetRewardState();
		if (rewardState == HotSpring16MonkeyEventUtil.STATE.LEVEL1 ||
			rewardState == HotSpring16MonkeyEventUtil.STATE.LEVEL2 ||
			rewardState == HotSpring16MonkeyEventUtil.STATE.LEVEL3)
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
	/// Returns true for every reward state except LEVEL2 and LEVEL3, so under LEVEL1 the completion
	/// interrupt fires.
	/// </summary>
	private bool IsRoutineCompleted()
	{
		HotSpring16MonkeyEventUtil.STATE rewardState = HotSpring16MonkeyEventUtil.GetRewardState();
		if (rewardState == HotSpring16MonkeyEventUtil.STATE.LEVEL2 ||
			rewardState == HotSpring16MonkeyEventUtil.STATE.LEVEL3)
		{
			return false;
		}
		return true;
	}

	private IEnumerator OnRoutineCompleted()
	{
		RestoreShadow();
		// The event object is reset and the character snapped to the entry point before
		// GladAndQuitRoutine plays.
		m_Decoparts.ObjectReset(true);
		SetPosition(m_Decoparts.GetEntryPoint());
		RunAsyncAndBlockedResume(GladAndQuitRoutine());
		yield return null;
	}

	private bool IsDecopartsMoving()
	{
		// Without an ObjectManager the object counts as fixed, so this interrupt never fires.
		if (m_ObjManager == null)
		{
			return false;
		}
		return !m_ObjManager.IsFixed();
	}

	private IEnumerator OnDecopartsMoving()
	{
		RestoreShadow();
		HotSpring16MonkeyEventUtil.STATE rewardState = HotSpring16MonkeyEventUtil.GetRewardState();
		// At LEVEL1 the character leaves the event: its position is normalized, the use time
		// recorded, and the state quits.
		if (rewardState == HotSpring16MonkeyEventUtil.STATE.LEVEL1)
		{
			SetPosition(CharacterStateBase.NormalizePosition(GetPosition()));
			character.LastUseDecopartsTime = GameController.GetNowTime();
			QuitCurrentState();
			yield return null;
			yield break;
		}
		// Otherwise the event is reset and the character waits one frame at the entry point.
		// Control then passes to Init with the event's GameObject, and Init re-enters this state.
		m_Decoparts.ObjectReset(false);
		SetPosition(m_Decoparts.GetEntryPoint());
		animeManager.PlayLoop(CharaAnime.Wait, false);
		yield return null;
		ChangeState(CharacterState.EventBreedHotSpring16Monkey_Init, m_EventBreed.gameObject);
		yield return null;
	}

	public override IEnumerator Routine(object param, bool resumed)
	{
		GotoRunning(m_Decoparts.GetObjectManager(), Vector3.zero, false);
		yield return null;
		RunAsyncAndBlockedResume(_GuestKineAction());
		yield return null;
	}

	private IEnumerator _GuestKineAction()
	{
		HotSpring16MonkeyEvent.ActionParam actionParam = m_Decoparts.GetActionParam(HotSpring16MonkeyEvent.ACTION_TYPE.SIT);
		GotoRunningLiner(m_Decoparts.GetEntryPoint(), false, true);
		yield return null;
		GotoRunningLinerNoNormalize(TransformPoint(actionParam.actionPointList[0]), true, 1f, false);
		yield return null;
		if (!m_Decoparts.IsTurned())
		{
			character.Direction = Character.DIRECTION.Back;
		}
		else
		{
			character.Direction = Character.DIRECTION.BackRight;
		}
		m_Decoparts.CreateRipple(TransformPoint(actionParam.actionPointList[1]));
		PlayJumpMotionAsync(TransformPoint(actionParam.actionPointList[1]), DEFAULT_JUMP_SPEED, DEFAULT_JUMP_HEIGHT, null);
		yield return null;
		if (!m_Decoparts.IsTurned())
		{
			character.Direction = Character.DIRECTION.Left;
		}
		else
		{
			character.Direction = Character.DIRECTION.Right;
		}
		PlayAnimeAndMoveAsync(CharaAnime.Sitdown, TransformPoint(actionParam.actionPointList[2]), -1f);
		yield return null;
		m_Decoparts.StartVisible();
		animeManager.PlayLoop(CharaAnime.Sit, false);
		float waitTime = UnityEngine.Random.Range(0.5f, 1f);
		// No timer limits this loop; sitting lasts until an abort is requested. Each frame has a
		// 2% chance (values 0 and 1 of 0..99) to splash and shake.
		while (!RequestingAbort())
		{
			if (UnityEngine.Random.Range(0, 100) <= 1)
			{
				m_Decoparts.DrarivanSplashEmit();
				PlayAnimeAsync(CharaAnime.SitShake, 2, false);
				yield return null;
				animeManager.PlayLoop(CharaAnime.Sit, false);
			}
			yield return null;
		}
		PlayAnimeAndMoveAsync(CharaAnime.Situp, TransformPoint(actionParam.actionPointList[1]), -1f);
		yield return null;
		if (!m_Decoparts.IsTurned())
		{
			character.Direction = Character.DIRECTION.Right;
		}
		else
		{
			character.Direction = Character.DIRECTION.Left;
		}
		PlayJumpMotionAsync(TransformPoint(actionParam.actionPointList[0]), DEFAULT_JUMP_SPEED, DEFAULT_JUMP_HEIGHT, null);
		yield return null;
	}

	private Vector3 TransformPoint(Vector3 p)
	{
		return m_Decoparts.TransformPoint(p);
	}

	private void WaitForSecondWithRequestingAbort(float s)
	{
		RunAsyncAndBlockedResume(_WaitForSecondWithRequestingAbort(s));
	}

	private IEnumerator _WaitForSecondWithRequestingAbort(float s)
	{
		// Counts frame time down and exits on the first frame an abort is requested.
		while (s > 0f)
		{
			s -= Time.deltaTime;
			if (RequestingAbort())
			{
				break;
			}
			yield return null;
		}
		yield break;
	}

	private void CatVoice()
	{
		// Same split over 0..79 as in the free variant: 21, 20, 20 and 19 chances for the four
		// voices.
		int index = UnityEngine.Random.Range(0, 80);
		if (index <= 20)
		{
			EL_Singleton<SoundManager>.GetInstance().Play(SoundManager.SE.CatVoice1, -1);
		}
		else if (index <= 40)
		{
			EL_Singleton<SoundManager>.GetInstance().Play(SoundManager.SE.CatVoice2, -1);
		}
		else if (index <= 60)
		{
			EL_Singleton<SoundManager>.GetInstance().Play(SoundManager.SE.CatVoice3, -1);
		}
		else
		{
			EL_Singleton<SoundManager>.GetInstance().Play(SoundManager.SE.CatVoice4, -1);
		}
	}
}
