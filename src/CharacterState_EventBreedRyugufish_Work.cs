/*
 * Runs the character's open-ended guest routine at the Ryugufish event decoration. After an
 * opening wait, it loops an action picked by GetNextAction (sit, sing or dance) followed by a wait
 * at the entry point. The constructor resolves the event components from the GameObject param. For
 * reward levels 1 to 3 it registers two interrupts: one for a completed routine and one for the
 * decoration's ObjectManager no longer being fixed. The moving handler either quits (level 1) or
 * resets the decoration and restarts through the Init state. OnFinished restores the shadow and
 * finishes the reward object.
 */
using UnityEngine;
using System.Collections;

public class CharacterState_EventBreedRyugufish_Work : CharacterStateBase
{
    public CharacterState_EventBreedRyugufish_Work(Character chara, CharacterAnimeManager anime, object param, bool resume)
        : base(chara, anime, CharacterState.EventBreedRyugufish_Work, CharacterStateType.Work)
    {
        m_EventBreed = ((GameObject)param).GetComponent<EventBreedManager>();
        m_IsFirstAction = true;
        m_PreActionType = RyugufishEventReward.ACTION_TYPE.NONE;
        m_NowActionType = RyugufishEventReward.ACTION_TYPE.NONE;

        if (m_EventBreed != null)
        {
            m_ObjManager = m_EventBreed.GetComponent<ObjectManager>();
            m_Decoparts = m_EventBreed.GetComponent<RyugufishEventReward>();
        }

        // Both interrupts are registered only for LEVEL1 to LEVEL3; under any other reward state
        // this constructor registers neither.
        RyugufishEventUtil.STATE rewardState = RyugufishEventUtil.GetRewardState();
        if (RyugufishEventUtil.STATE.LEVEL1 == rewardState ||
            RyugufishEventUtil.STATE.LEVEL2 == rewardState ||
            RyugufishEventUtil.STATE.LEVEL3 == rewardState)
        {
            RegisterInterrupt(IsRoutineCompleted, OnRoutineCompleted);
            RegisterInterrupt(IsDecopartsMoving, OnDecopartsMoving);
        }
    }

    public override void OnFinished()
    {
        base.OnFinished();
        RestoreShadow();

        if (null != m_Decoparts)
        {
            m_Decoparts.Finish();
        }
    }

    /// <summary>
    /// Returns true unless the reward state is LEVEL2 or LEVEL3. Since registration needs levels 1
    /// to 3, it reports completion only under LEVEL1.
    /// </summary>
    private bool IsRoutineCompleted()
    {
        RyugufishEventUtil.STATE rewardState = RyugufishEventUtil.GetRewardState();
        if (rewardState == RyugufishEventUtil.STATE.LEVEL2 ||
            rewardState == RyugufishEventUtil.STATE.LEVEL3)
        {
            return false;
        }

        return true;
    }

    /// <summary>
    /// Resets the decoration's objects and moves the character to the entry point before the
    /// glad-and-quit sequence, so it leaves from a fixed spot.
    /// </summary>
    private IEnumerator OnRoutineCompleted()
    {
        RestoreShadow();
        m_Decoparts.ObjectReset();

        SetPosition(m_Decoparts.GetEntryPoint());
        RunAsyncAndBlockedResume(GladAndQuitRoutine());
        yield return null;
    }

    /// <summary>
    /// Without an ObjectManager, the decoration is treated as never moving.
    /// </summary>
    private bool IsDecopartsMoving()
    {
        if(m_ObjManager == null)
        {
            return false;
        }

        return !(m_ObjManager.IsFixed());
    }

    /// <summary>
    /// Level 1 snaps the character to a normalized position, stamps LastUseDecopartsTime with the
    /// current time and quits. Other levels reset the decoration, park the character at the entry
    /// point playing Wait, then restart through Init.
    /// </summary>
    private IEnumerator OnDecopartsMoving()
    {
        RestoreShadow();

        RyugufishEventUtil.STATE state = RyugufishEventUtil.GetRewardState();
        if (state == RyugufishEventUtil.STATE.LEVEL1)
        {
            SetPosition(CharacterStateBase.NormalizePosition(GetPosition()));
            character.LastUseDecopartsTime = GameController.GetNowTime();
            QuitCurrentState();
            yield return null;
        }
        else
        {
            m_Decoparts.ObjectReset();
            SetPosition(m_Decoparts.GetEntryPoint());
            animeManager.PlayLoop(CharaAnime.Wait);
            yield return null;

            // Init's constructor casts its param to GameObject, so the GameObject of m_EventBreed
            // is passed rather than the component.
            ChangeState(CharacterState.EventBreedRyugufish_Init, m_EventBreed.gameObject);
            yield return null;
        }
    }

    public override IEnumerator Routine(object param, bool resumed)
    {
        // Starts the small fish, large fish, bubble and anemone effects each time the routine
        // begins, before the character moves onto the decoration.
        m_Decoparts.SmallFishPlay();
        m_Decoparts.LargeFishPlay();
        m_Decoparts.BubblePlay();
        m_Decoparts.AnemonPlay();

        GotoRunning(m_Decoparts.GetObjectManager(), Vector3.zero, false);
        yield return null;

        // This loop has no exit condition of its own; the routine ends only when the state is left
        // through an interrupt or state change.
        while (true)
        {
            // The first pass only waits, so the character settles at the entry point before any
            // action is chosen.
            if (m_IsFirstAction)
            {
                m_PreActionType = RyugufishEventReward.ACTION_TYPE.WAIT;
                m_NowActionType = RyugufishEventReward.ACTION_TYPE.WAIT;
                RunAsyncAndBlockedResume(
                    _WaitAction(),
                    null,
                    null);
                yield return null;
                m_IsFirstAction = false;
            }
            else
            {
                m_PreActionType = m_NowActionType;
                // After the first pass m_NowActionType is always WAIT here, because each wait step
                // resets it, so GetNextAction is asked from WAIT every time.
                m_NowActionType = m_Decoparts.GetNextAction(m_PreActionType);

                // Any other result, such as WAIT or NONE, runs no action; that pass goes straight
                // to the wait below.
                switch (m_NowActionType)
                {
                    case RyugufishEventReward.ACTION_TYPE.SIT:
                        {
                            RunAsyncAndBlockedResume(
                                _GuestSitAction(),
                                null,
                                null);
                        }
                        break;
                    case RyugufishEventReward.ACTION_TYPE.SING:
                        {
                            RunAsyncAndBlockedResume(
                                _GuestSingAction(),
                                null,
                                null);
                        }
                        break;
                    case RyugufishEventReward.ACTION_TYPE.DANCE:
                        {
                            RunAsyncAndBlockedResume(
                                _GuestDanceAction(),
                                null,
                                null);
                        }
                        break;
                }

                yield return null;

                m_PreActionType = RyugufishEventReward.ACTION_TYPE.WAIT;
                m_NowActionType = RyugufishEventReward.ACTION_TYPE.WAIT;
                RunAsyncAndBlockedResume(
                    _WaitAction(),
                    null,
                    null);
                yield return null;
            }
        }
    }

    /// <summary>
    /// Needs actionPointList entries 0 to 2 (start, landing, sit). The sit lasts a random time from
    /// minActionTime to maxActionTime, then the route is retraced to start and the entry point.
    /// </summary>
    private IEnumerator _GuestSitAction()
    {
        RyugufishEventReward.ActionParam param = m_Decoparts.GetActionParam(RyugufishEventReward.ACTION_TYPE.SIT);

        Vector3 basePoint   = TransformPoint(Vector3.zero);
        Vector3 startPoint  = TransformPoint(param.actionPointList[0]);
        Vector3 landingPoint= TransformPoint(param.actionPointList[1]);
        Vector3 sitPoint    = TransformPoint(param.actionPointList[2]);

        GotoRunningLinerNoNormalize(startPoint, false, 1.0f);
        yield return null;
        GotoRunningLinerNoNormalize(landingPoint, false, 1.0f);
        yield return null;

        SetLookDirection(m_Decoparts.LEFT_DOWN);
        PlayAnimeAndMoveAsync(CharaAnime.Sitdown, sitPoint, animeManager.GetAnimeLength(CharaAnime.Sitdown));
        yield return null;

        // Sit
        animeManager.PlayLoop(CharaAnime.Sit);
        WaitForSecondWithRequestingAbort(Random.Range(param.minActionTime, param.maxActionTime));
        yield return null;

        PlayAnimeAndMoveAsync(CharaAnime.Situp, landingPoint, animeManager.GetAnimeLength(CharaAnime.Situp));
        yield return null;

        // Goto start
        GotoRunningLinerNoNormalize(startPoint, false, 1.0f);
        yield return null;

        // Goto entry
        GotoRunningLinerNoNormalize(m_Decoparts.GetEntryPoint(), false, 1.0f);
        yield return null;
    }

    private IEnumerator _GuestSingAction()
    {
        RyugufishEventReward.ActionParam param = m_Decoparts.GetActionParam(RyugufishEventReward.ACTION_TYPE.SING);

        Vector3 singPoint = TransformPoint(param.actionPointList[0]);

        // Goto sing point
        GotoRunningLinerNoNormalize(singPoint, false, 1.0f);
        yield return null;

        // Sing
        SetLookDirection(m_Decoparts.RIGHT_DOWN);
        float nowTime = 0.0f;
        float endTime = Random.Range(param.minActionTime, param.maxActionTime);

        // Counts whole clips, not elapsed time. With endTime 3.5 and a 1.5 clip, passes start at
        // 0, 1.5 and 3.0, giving three clips totalling 4.5 seconds.
        while (nowTime < endTime)
        {
            nowTime += animeManager.GetAnimeLength(CharaAnime.Sing);

            CatVoice();
            PlayAnimeAsync(CharaAnime.Sing);
            yield return null;
        }

        // Goto entry
        GotoRunningLinerNoNormalize(m_Decoparts.GetEntryPoint(), false, 1.0f);
        yield return null;
    }

    private IEnumerator _GuestDanceAction()
    {
        RyugufishEventReward.ActionParam param = m_Decoparts.GetActionParam(RyugufishEventReward.ACTION_TYPE.DANCE);

        Vector3 basePoint = TransformPoint(Vector3.zero);
        Vector3 startPoint = TransformPoint(param.actionPointList[0]);
        Vector3 landingPoint = TransformPoint(param.actionPointList[1]);

        GotoRunningLinerNoNormalize(startPoint, false, 1.0f);
        yield return null;
        GotoRunningLinerNoNormalize(landingPoint, false, 1.0f);
        yield return null;

        // Dance
        SetLookDirection(m_Decoparts.LEFT_DOWN);
        PlayLoop(CharaAnime.Wait);
        WaitAsync(1.0f);
        yield return null;

        // Odd passes face RIGHT_UP and even ones LEFT_DOWN, so pass 5 ends facing RIGHT_UP and the
        // following call resets the facing before FarmCare.
        for (int i = 0; i < 6; ++i)
        {
            SetLookDirection((i % 2 != 0) ? m_Decoparts.RIGHT_UP : m_Decoparts.LEFT_DOWN);
            PlayAnimeAsync(CharaAnime.HipDance, 2);
            yield return null;
        }

        SetLookDirection(m_Decoparts.LEFT_DOWN);
        PlayAnimeAsync(CharaAnime.FarmCare, 2);
        yield return null;

        // Goto start
        GotoRunningLinerNoNormalize(startPoint, false, 1.0f);
        yield return null;

        // Goto entry
        GotoRunningLinerNoNormalize(m_Decoparts.GetEntryPoint(), false, 1.0f);
        yield return null;
    }

    /// <summary>
    /// Wait step: runs to the entry point with GotoRunningLiner, loops the Wait animation, then
    /// idles for about one second, cut short by an abort.
    /// </summary>
    private IEnumerator _WaitAction()
    {
        GotoRunningLiner(m_Decoparts.GetEntryPoint(), false, true);
        yield return null;

        animeManager.PlayLoop(CharaAnime.Wait);
        yield return null;

        WaitForSecondWithRequestingAbort(1.0f);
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

    /// <summary>
    /// Decrements s by Time.deltaTime each frame, so 1.0 lasts roughly 60 frames at 60 fps. The
    /// abort check follows the decrement, and a non-positive s ends immediately.
    /// </summary>
    private IEnumerator _WaitForSecondWithRequestingAbort(float s)
    {
        while (s > 0.0f)
        {
            s -= Time.deltaTime;

            if (RequestingAbort())
            {
                yield break;
            }

            yield return null;
        }
    }

    private void CatVoice()
    {
        // rnd spans 0 to 79, so the voices are weighted 21, 20, 20 and 19 values for CatVoice1 to
        // CatVoice4.
        int rnd = Random.Range(0, 80);
        if (rnd <= 20)
        {
            EL_Singleton<SoundManager>.GetInstance().Play(SoundManager.SE.CatVoice1);
        }
        else if (rnd <= 40)
        {
            EL_Singleton<SoundManager>.GetInstance().Play(SoundManager.SE.CatVoice2);
        }
        else if (rnd <= 60)
        {
            EL_Singleton<SoundManager>.GetInstance().Play(SoundManager.SE.CatVoice3);
        }
        else
        {
            EL_Singleton<SoundManager>.GetInstance().Play(SoundManager.SE.CatVoice4);
        }
    }

    private RyugufishEventReward m_Decoparts;
    private EventBreedManager m_EventBreed;
    private ObjectManager m_ObjManager;
    private RyugufishEventReward.ACTION_TYPE m_PreActionType = RyugufishEventReward.ACTION_TYPE.NONE;
    private RyugufishEventReward.ACTION_TYPE m_NowActionType = RyugufishEventReward.ACTION_TYPE.NONE;
    /// <summary>
    /// Set in the constructor and cleared after the opening wait in Routine, so only the first loop
    /// pass skips action selection.
    /// </summary>
    private bool m_IsFirstAction = true;

}
