/*
 * Puts the character to sleep, then wakes it up and leaves the state. Routine plays SleepBegin and
 * runs sleep passes of a random length between Param.MinSleepTime and Param.MaxSleepTime. It
 * repeats a pass while backToSleeping is set and no abort is requested, then plays SleepEnd and
 * calls QuitCurrentState. A tap switches the state to Focus, but only when no next state is
 * already working. An interrupt sends the character to JumpToSpaceRoutine whenever
 * IsNotMovableLight holds.
 */
using System;
using System.Collections;
using UnityEngine;

public class CharacterState_Sleep : CharacterStateBase
{
    /// <summary>
    /// Set by the first tap that gets through, so further taps in the same state do not call
    /// ChangeState again.
    /// </summary>
    private bool m_isAlreadTapped = false;
    private bool backToSleeping;

    public CharacterState_Sleep(Character chara, CharacterAnimeManager anime, object param, bool resume) :
        base(chara, anime, CharacterState.Sleep, CharacterStateType.Play)
    {
        RoutineTraits = Character.ROUTINE_TRAITS.DelayMovedState;
        DefaultTapReaction = TapReactionContext.CreateImmediate(() =>
        {
            if (!chara.IsNextStateWorking())
            {
                if (m_isAlreadTapped == false)
                {
                    m_isAlreadTapped = true;
                    ChangeState(CharacterState.Focus, null);
                }
            }
        });
        RegisterInterrupt(IsNotMovableLight, JumpToSpaceRoutine);
    }

    /// <summary>
    /// 睡眠状態に遷移する / 中断された時点で終了する
    /// </summary>
    public override IEnumerator Routine(object param, bool resumed)
    {
        PlayAnimeAsync(CharaAnime.SleepBegin, false);
        yield return null;

        do
        {
            // Cleared before each pass. The lambda reads the field when it is called, so a later
            // assignment is seen by whoever polls it.
            backToSleeping = false;
            PlaySleepingAnimeWithRequestingAbort(UnityEngine.Random.Range(Param.MinSleepTime, Param.MaxSleepTime), () =>
            {
                return backToSleeping;
            });
            yield return null;
        } while (backToSleeping && !RequestingAbort());

        PlayAnimeAsync(CharaAnime.SleepEnd, false);
        yield return null;
        QuitCurrentState();

    }

    private IEnumerator _TapReaction()
    {
        CharaAnime currentAnime = animeManager.CurrentAnime;
        // Once the wake animation is playing, a tap does nothing.
        if (currentAnime == CharaAnime.SleepEnd)
        {
            yield break;
        }

        // Random.Range(0, 100) yields 0..99, so AngryInSleeping works as a percentage: a value of
        // 30 gives Angry on 30 of the 100 outcomes.
        if (UnityEngine.Random.Range(0, 100) < (Param.AngryInSleeping))
        {
            PlayAnimeAsync(CharaAnime.Angry, true);
            yield return null;
        }
        else
        {
            PlayAnimeAsync(CharaAnime.Surprise, true);
            yield return null;
        }

        if (RequestingAbort())
        {
            QuitCurrentState();
            yield break;
        }

        // ReSleep is also a percentage. Setting backToSleeping makes the do-while in Routine run
        // another sleep pass.
        if (UnityEngine.Random.Range(0, 100) < (Param.ReSleep))
        {
            PlayAnimeAsync(CharaAnime.SleepBegin, false);
            backToSleeping = true;
            yield return null;
        }
        else
        {
            QuitCurrentState();
            yield return null;
        }
    }
}
