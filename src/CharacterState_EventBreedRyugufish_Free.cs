/*
 * Drives a character through a bounded series of guest actions at the Ryugufish event decoration.
 * DecopartsRoutine looks up the EventBreedManager, ObjectManager and RyugufishEventReward
 * components, runs the character to the decoration, then alternates an action picked by
 * GetNextAction (sit, sing or dance) with a wait back at the entry point. It stops after at most
 * five rounds, or earlier once an abort is requested. Each action is a coroutine of move and
 * animation steps whose targets come from the reward's ActionParam points, converted through its
 * TransformPoint. OnFinished and OnDecopartsMoving both restore the shadow and finish the reward
 * object.
 */
using UnityEngine;
using System.Collections;

public class CharacterState_EventBreedRyugufish_Free : CharacterState_DecopartsBase
{
    public CharacterState_EventBreedRyugufish_Free(Character chara, CharacterAnimeManager anime, object param, bool resume)
        : base(chara, anime, CharacterState.EventBreedRyugufish_Free)
    {
    }

    /// <summary>
    /// The null check matters because m_Decoparts is only assigned once DecopartsRoutine starts, so
    /// a state that ends earlier has nothing to finish.
    /// </summary>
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
    /// This method has no yield, so the shadow restore and Finish run as soon as the handler is
    /// requested, before the returned base enumerator is stepped.
    /// </summary>
    protected override IEnumerator OnDecopartsMoving()
    {
        RestoreShadow();

        if (null != m_Decoparts)
        {
            m_Decoparts.Finish();
        }

        return base.OnDecopartsMoving();
    }

    protected override IEnumerator DecopartsRoutine(object param_, bool resumed)
    {
        // The reward component is resolved here rather than in the constructor, which is why the
        // other handlers must tolerate a null m_Decoparts.
        m_EventBreed = decoparts.GetComponent<EventBreedManager>();
        m_IsWaitAction = false;
        m_ObjManager = m_EventBreed.GetComponent<ObjectManager>();
        m_Decoparts = m_EventBreed.GetComponent<RyugufishEventReward>();

        GotoRunning(m_Decoparts.GetObjectManager(), Vector3.zero, false);
        yield return null;

        // Opening wait: the character returns to the entry point and idles for about a second
        // before the first action is chosen.
        m_PreActionType = RyugufishEventReward.ACTION_TYPE.WAIT;
        m_NowActionType = RyugufishEventReward.ACTION_TYPE.WAIT;
        RunAsyncAndBlockedResume(
            _WaitAction(),
            null,
            null);
        yield return null;

        // The post-increment test passes for index values 0 to 4, so at most five rounds run; an
        // abort request is checked at the start of each round.
        int maxLoopIndex = 5;
        int nowLoopindex = 0;

        while (!RequestingAbort() && nowLoopindex++ < maxLoopIndex)
        {
            // Every wait step resets m_NowActionType to WAIT, so GetNextAction is handed WAIT on
            // every round.
            m_PreActionType = m_NowActionType;
            m_NowActionType = m_Decoparts.GetNextAction(m_PreActionType);

            // A result other than SIT, SING or DANCE matches no case, so that round only performs
            // the wait below.
            switch (m_NowActionType)
            {
                case RyugufishEventReward.ACTION_TYPE.SIT:
                    {
                        RunAsyncAndBlockedResume(
                            _GuestSitAction(),
                            null,
                            null);
                    } break;
                case RyugufishEventReward.ACTION_TYPE.SING:
                    {
                        RunAsyncAndBlockedResume(
                            _GuestSingAction(),
                            null,
                            null);
                    } break;
                case RyugufishEventReward.ACTION_TYPE.DANCE:
                    {
                        RunAsyncAndBlockedResume(
                            _GuestDanceAction(),
                            null,
                            null);
                    } break;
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

    /// <summary>
    /// Needs at least three action points. Runs start, then landing, sits down while moving to the
    /// sit point, and holds the sit for a random time between minActionTime and maxActionTime. It
    /// then stands onto landing and retraces to start and the entry point.
    /// </summary>
    private IEnumerator _GuestSitAction()
    {
        RyugufishEventReward.ActionParam param = m_Decoparts.GetActionParam(RyugufishEventReward.ACTION_TYPE.SIT);

        Vector3 basePoint = TransformPoint(Vector3.zero);
        Vector3 startPoint = TransformPoint(param.actionPointList[0]);
        Vector3 landingPoint = TransformPoint(param.actionPointList[1]);
        Vector3 sitPoint = TransformPoint(param.actionPointList[2]);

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

        // nowTime grows by a whole Sing clip per pass, so the last clip can overrun endTime. With
        // endTime 5.0 and a 2.0 clip, passes start at 0, 2 and 4, giving three clips and six
        // seconds. An endTime of zero or less plays none.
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

        // Even passes face LEFT_DOWN and odd ones RIGHT_UP, so the sixth clip faces RIGHT_UP and
        // the next call turns the character back.
        for (int i = 0; i < 6; ++i)
        {
            SetLookDirection((i % 2 == 0) ? m_Decoparts.LEFT_DOWN : m_Decoparts.RIGHT_UP);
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
    /// Unlike the action routes, this reaches the entry point with GotoRunningLiner rather than the
    /// NoNormalize variant.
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
    /// Subtracts each frame's Time.deltaTime and yields once per frame, so 1.0 lasts about 60
    /// frames at 60 fps. An abort ends the wait on the frame it is seen. A non-positive s returns
    /// without yielding.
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
        // Integer Random.Range excludes 80, so rnd is 0 to 79. CatVoice1 gets 21 values (0 to 20),
        // CatVoice2 and CatVoice3 get 20 each, and CatVoice4 gets the last 19.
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
    private bool m_IsWaitAction;
    private RyugufishEventReward.ACTION_TYPE m_PreActionType = RyugufishEventReward.ACTION_TYPE.NONE;
    private RyugufishEventReward.ACTION_TYPE m_NowActionType = RyugufishEventReward.ACTION_TYPE.NONE;
}
