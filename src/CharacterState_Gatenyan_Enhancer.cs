/*
 * Drives a character attached to a facility enhancer object through a random cycle of hammering,
 * farm care and sitting. Positions and timing ranges come from the parent's FacilityEnhancer.
 * Routine starts with a hammer action and then draws a different action each time. The before and
 * now action types decide whether a walk between the hammer spot and the farm-care spot is needed
 * first. While the parent object is not fixed in place, the interrupt parks the character at the
 * hammer position and switches to the moving state.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class CharacterState_Gatenyan_Enhancer : CharacterStateBase
{
    /// <summary>
    /// MAX is the count of real actions and the exclusive bound for the random draw.
    /// </summary>
    enum ActionType
    {
        HAMMER = 0,
        FARMCARE = 1,
        SIT = 2,
        MAX = 3
    }

    private FacilityEnhancer m_Enhancer = null;
    private ObjectManager m_ObjManager = null;
    private ActionType m_BeforeActionType = default(ActionType);
    private ActionType m_NowActionType = default(ActionType);

    public CharacterState_Gatenyan_Enhancer(Character chara, CharacterAnimeManager anime, object param, bool resume)
        : base(chara, anime, CharacterState.Gatenyan_Enhancer, CharacterStateType.Free)
    {
        // Both components come from the parent transform, so the character has to be parented to
        // the facility object before this state is built.
        m_Enhancer = chara.transform.parent.GetComponent<FacilityEnhancer>();
        m_ObjManager = chara.transform.parent.GetComponent<ObjectManager>();
        RegisterInterrupt(IsDecopartsMoving, OnDecopartsMoving);
    }

    private bool IsDecopartsMoving()
    {
        return !m_ObjManager.IsFixed();
    }

    private IEnumerator OnDecopartsMoving()
    {
        // Before handing over to the moving state, the character is parked at the hammer spot,
        // facing left and idling.
        RestoreShadow();
        SetLookDirection(m_Enhancer.Left);
        SetPosition(m_Enhancer.HammerPosition);
        animeManager.PlayLoop(CharaAnime.Wait);
        yield return null;

        ChangeState(CharacterState.Gatenyan_Enhancer_Moving);
        yield return null;
    }

    public override IEnumerator Routine(object param_, bool resumed)
    {
        m_NowActionType = ActionType.HAMMER;
        RunAsyncAndBlockedResume(_HammerAction());
        yield return null;

        while (true)
        {
            // The previous action is kept so the switch below knows which walk, if any, to make
            // first.
            m_BeforeActionType = m_NowActionType;
            m_NowActionType = LotNextActionType(m_BeforeActionType);
            switch (m_NowActionType)
            {
                case ActionType.HAMMER:
                    {
                        // Farm care and sitting both end at FarmCarePosition, so only a switch to
                        // or from hammering needs a walk. That walk always goes through
                        // TurnPosition.
                        if (m_BeforeActionType == ActionType.FARMCARE ||
                            m_BeforeActionType == ActionType.SIT)
                        {
                            RunAsyncAndBlockedResume(_ToHammerPosition());
                            yield return null;
                        }

                        RunAsyncAndBlockedResume(_HammerAction());
                        break;
                    }
                case ActionType.FARMCARE:
                    {
                        if (m_BeforeActionType == ActionType.HAMMER)
                        {
                            RunAsyncAndBlockedResume(_ToFarmCarePosition());
                            yield return null;
                        }

                        RunAsyncAndBlockedResume(_FarmCareAction());
                        break;
                    }
                case ActionType.SIT:
                    {
                        if (m_BeforeActionType == ActionType.HAMMER)
                        {
                            RunAsyncAndBlockedResume(_ToSitPosition());
                            yield return null;
                        }

                        RunAsyncAndBlockedResume(_SitAction());
                        break;
                    }
            }

            yield return null;
        }
    }

    /// <summary>
    /// Rerolls until the result differs from now. Each of the other two actions therefore comes up
    /// with probability 1/2, and no action repeats back to back.
    /// </summary>
    private ActionType LotNextActionType(ActionType now)
    {
        while (true)
        {
            var next = (ActionType)UnityEngine.Random.Range(0, (int)ActionType.MAX);
            if (next != now)
            {
                return next;
            }
        }
    }

    private IEnumerator _ToHammerPosition()
    {
        GotoWalkLinerNoNormalize(m_Enhancer.TurnPosition, null, 1.0f);
        yield return null;

        GotoWalkLinerNoNormalize(m_Enhancer.HammerPosition, null, 1.0f);
        yield return null;
    }

    private IEnumerator _ToFarmCarePosition()
    {
        GotoWalkLinerNoNormalize(m_Enhancer.TurnPosition, null, 1.0f);
        yield return null;

        GotoWalkLinerNoNormalize(m_Enhancer.FarmCarePosition, null, 1.0f);
        yield return null;
        
    }
    
    private IEnumerator _ToSitPosition()
    {
        GotoWalkLinerNoNormalize(m_Enhancer.TurnPosition, null, 1.0f);
        yield return null;

        // Sitting also starts from FarmCarePosition; _SitAction then moves on to the chair itself.
        GotoWalkLinerNoNormalize(m_Enhancer.FarmCarePosition, null, 1.0f);
        yield return null;
    }

    private IEnumerator _HammerAction()
    {
        SetLookDirection(m_Enhancer.Left);
        // The position is set outright, so the first hammer action starts here without a walk.
        SetPosition(m_Enhancer.HammerPosition);
        animeManager.PlayLoop(CharaAnime.Hammer);
        yield return null;

        // Each timer adds Time.deltaTime on every pass until it reaches a float Random.Range pick
        // between the enhancer's min and max, both ends included.
        float nowTime = 0.0f;
        {
            float maxTime = UnityEngine.Random.Range(m_Enhancer.m_HammerMinTime, m_Enhancer.m_HammerMaxTime);
            while (nowTime < maxTime)
            {
                nowTime += Time.deltaTime;
                yield return null;
            }
        }

        animeManager.PlayLoop(CharaAnime.Wait);
        yield return null;

        nowTime = 0.0f;
        {
            float maxTime = UnityEngine.Random.Range(m_Enhancer.m_NextActionWaitMinTime, m_Enhancer.m_NextActionWaitMaxTime);
            while (nowTime < maxTime)
            {
                nowTime += Time.deltaTime;
                yield return null;
            }
        }
    }

    private IEnumerator _FarmCareAction()
    {
        SetLookDirection(m_Enhancer.Left);
        // Farm care plays once, then the character idles for a next-action wait.
        PlayAnimeAsync(CharaAnime.FarmCare, 1, false);
        yield return null;

        animeManager.PlayLoop(CharaAnime.Wait);
        yield return null;

        float nowTime = 0.0f;
        float maxTime = UnityEngine.Random.Range(m_Enhancer.m_NextActionWaitMinTime, m_Enhancer.m_NextActionWaitMaxTime);
        while (nowTime < maxTime)
        {
            nowTime += Time.deltaTime;
            yield return null;
        }
    }

    private IEnumerator _SitAction()
    {
        SetLookDirection(m_Enhancer.Right);
        // The move to the chair lasts as long as the Sitdown animation. Situp later carries the
        // character back to FarmCarePosition over the Situp length.
        PlayAnimeAndMoveAsync(CharaAnime.Sitdown, m_Enhancer.SitChairPosition, animeManager.GetAnimeLength(CharaAnime.Sitdown));
        yield return null;

        animeManager.PlayLoop(CharaAnime.Sit);
        yield return null;

        float nowTime = 0.0f;
        {
            float maxTime = UnityEngine.Random.Range(m_Enhancer.m_SitMinTime, m_Enhancer.m_SitMaxTime);
            while (nowTime < maxTime)
            {
                nowTime += Time.deltaTime;
                yield return null;
            }
        }

        PlayAnimeAndMoveAsync(CharaAnime.Situp, m_Enhancer.FarmCarePosition, animeManager.GetAnimeLength(CharaAnime.Situp));
        yield return null;

        animeManager.PlayLoop(CharaAnime.Wait);
        yield return null;

        nowTime = 0.0f;
        {
            float maxTime = UnityEngine.Random.Range(m_Enhancer.m_NextActionWaitMinTime, m_Enhancer.m_NextActionWaitMaxTime);
            while (nowTime < maxTime)
            {
                nowTime += Time.deltaTime;
                yield return null;
            }
        }
    }
}
