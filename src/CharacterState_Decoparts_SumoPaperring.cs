/*
 * Plays one wrestler of a two-player sumo decoration, choosing the routine from the routine
 * parameter's action type. Each routine runs the character to its spot, faces it, and drops one
 * lock reference. It then waits for the decoration to reach the play state and unlock before the
 * wrestling loop. When play ends, it polls the result state for its own side's outcome (red for
 * player 1, blue for player 2), shows a win or loss reaction, and runs back to the entry point.
 * OnFinished and OnDecopartsMoving both restore the shadow, and moving also resets the
 * decoration's scale and rotation.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class CharacterState_Decoparts_SumoPaperring : CharacterState_DecopartsBase
{
    private SumoPaperring m_Decoparts;

    private SumoPaperring.RoutineParam routineParam;

    private SumoPaperring.RouteParam routeParam;

    private SumoPaperring.ActionType actionType = SumoPaperring.ActionType.NUM;

    public CharacterState_Decoparts_SumoPaperring(Character chara, CharacterAnimeManager anime, object param, bool resume) : base(chara, anime, CharacterState.Decoparts_SumoPaperring)
    {
    }

    public override void OnFinished()
    {
        RestoreShadow();
        // Finish receives useFlag, the character and the slot index from the routine parameter,
        // and it runs before the base cleanup. It is skipped if the routine never set
        // routineParam.
        if (decoparts != null && routineParam != null)
        {
            ((SumoPaperring)decoparts).Finish(routineParam.useFlag, character, routineParam.index);
        }
        base.OnFinished();
    }

    protected override IEnumerator OnDecopartsMoving()
    {
        RestoreShadow();
        if (decoparts != null)
        {
            // Scale and rotation go back to identity before the base move routine runs.
            decoparts.transform.localScale = Vector3.one;
            decoparts.transform.localRotation = Quaternion.Euler(Vector3.zero);
        }
        RunAsyncAndBlockedResume(base.OnDecopartsMoving());
        yield return null;
    }

    protected override IEnumerator DecopartsRoutine(object param_, bool resumed)
    {
        routineParam = (SumoPaperring.RoutineParam)param_;
        m_Decoparts = decoparts.GetComponent<SumoPaperring>();
        // END and any other action type just yield once and end.
        switch (routineParam.actionType)
        {
            case SumoPaperring.ActionType.PLAYER1:
                RunAsyncAndBlockedResume(Player1Routine(routineParam, resumed));
                yield return null;
                break;
            case SumoPaperring.ActionType.PLAYER2:
                RunAsyncAndBlockedResume(Player2Routine(routineParam, resumed));
                yield return null;
                break;
            case SumoPaperring.ActionType.END:
                yield return null;
                break;
            default:
                yield return null;
                break;
        }
    }

    private IEnumerator Player1Routine(SumoPaperring.RoutineParam param, bool resumed)
    {
        GotoRunningLiner(TransformPoint(param.param.path), false, true);
        yield return null;
        // While waiting, Player1 faces BackRight on a turned decoration and Back otherwise. The
        // two facings swap during play.
        if (decoparts.IsTurned())
        {
            character.Direction = Character.DIRECTION.BackRight;
        }
        else
        {
            character.Direction = Character.DIRECTION.Back;
        }
        yield return null;
        PlayLoop(CharaAnime.Wait);
        yield return null;
        if (m_Decoparts != null)
        {
            // Gives up one lock reference now that this character is in place. CheckLock is then
            // polled below until it reports the decoration unlocked.
            m_Decoparts.DecLockRefCount();
        }
        // Every wait in this routine ends the routine at once on an abort request, leaving without
        // the run back to the entry.
        while (!m_Decoparts.IsState(SumoPaperring.STATE.PLAY))
        {
            if (RequestingAbort())
            {
                yield break;
            }
            yield return null;
        }

        while (true)
        {
            if (!m_Decoparts.CheckLock())
            {
                break;
            }
            if (RequestingAbort())
            {
                yield break;
            }
            yield return null;
        }
        if (decoparts.IsTurned())
        {
            character.Direction = Character.DIRECTION.Back;
        }
        else
        {
            character.Direction = Character.DIRECTION.BackRight;
        }
        PlayLoop(CharaAnime.TontonBack);
        yield return null;
        // Loops TontonBack until the decoration leaves the play state, then falls back to Wait.
        while (true)
        {
            if (!m_Decoparts.IsState(SumoPaperring.STATE.PLAY))
            {
                PlayLoop(CharaAnime.Wait);
                break;
            }
            if (RequestingAbort())
            {
                yield break;
            }
            yield return null;
        }
        if (decoparts.IsTurned())
        {
            character.Direction = Character.DIRECTION.BackRight;
        }
        else
        {
            character.Direction = Character.DIRECTION.Back;
        }
        PlayLoop(CharaAnime.Wait);
        yield return null;
        // If the state is no longer RESULT here, the loop is skipped and no reaction plays.
        // Otherwise it polls each frame until CheckSumouRedAction reports an outcome, and loseFlag
        // chooses between GladMute2 and Angry.
        while (m_Decoparts.IsState(SumoPaperring.STATE.RESULT))
        {
            bool loseFlag = false;
            if (m_Decoparts.CheckSumouRedAction(ref loseFlag))
            {
                if (!loseFlag)
                {
                    PlayAnimeAsync(CharaAnime.GladMute2, 2);
                    yield return null;
                }
                else
                {
                    PlayAnimeAsync(CharaAnime.Angry);
                    yield return null;
                }
                break;
            }
            yield return null;
        }
        // Player1 runs straight to the entry point.
        GotoRunningLiner(param.entryPoint, false, true);
        yield return null;
    }

    private IEnumerator Player2Routine(SumoPaperring.RoutineParam param, bool resumed)
    {
        GotoRunningLiner(TransformPoint(param.param.path), false, true);
        yield return null;
        if (decoparts.IsTurned())
        {
            character.Direction = Character.DIRECTION.Left;
        }
        else
        {
            character.Direction = Character.DIRECTION.Right;
        }
        yield return null;
        PlayLoop(CharaAnime.Wait);
        yield return null;
        if (m_Decoparts != null)
        {
            m_Decoparts.DecLockRefCount();
        }
        // Unlike in Player1Routine, these waits do not check RequestingAbort, so they end only
        // when the decoration's state or lock changes.
        while (!m_Decoparts.IsState(SumoPaperring.STATE.PLAY))
        {
            yield return null;
        }

        while (true)
        {
            if (!m_Decoparts.CheckLock())
            {
                break;
            }
            yield return null;
        }
        // Player2 keeps its sideways facing and loops this animation for the whole of play.
        PlayLoop(CharaAnime.StarCake_Low_Front_01);
        yield return null;
        while (true)
        {
            if (!m_Decoparts.IsState(SumoPaperring.STATE.PLAY))
            {
                PlayLoop(CharaAnime.Wait);
                break;
            }
            yield return null;
        }

        PlayLoop(CharaAnime.Wait);
        yield return null;

        while (m_Decoparts.IsState(SumoPaperring.STATE.RESULT))
        {
            bool loseFlag = false;
            // Blue side's result: a win plays Glad, a loss plays Angry.
            if (m_Decoparts.CheckSumouBlueAction(ref loseFlag))
            {
                if (!loseFlag)
                {
                    PlayAnimeAsync(CharaAnime.Glad, 2);
                    yield return null;
                }
                else
                {
                    PlayAnimeAsync(CharaAnime.Angry);
                    yield return null;
                }
                break;
            }
            yield return null;
        }
        // Player2 returns through the second and then the first route point before reaching the
        // entry, so path needs at least two points.
        GotoRunningLiner(TransformPoint(param.param.path[1]), false, true);
        yield return null;
        GotoRunningLiner(TransformPoint(param.param.path[0]), false, true);
        yield return null;
        GotoRunningLiner(param.entryPoint, false, true);
        yield return null;
    }
}
