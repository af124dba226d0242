/*
 * Runs one character's turn at a toy train. The character runs to a move point and faces the
 * train. Each time the train's animation number reaches a target, it plays a glad reaction; this
 * repeats 5 to 9 times, and then the character runs to an end point. The routine parameter's index
 * picks the slot: index 0 starts the train's BGM, and the index also chooses the facing and the
 * target animation number. DecopartsRoutine stores the decoration and parameter in fields, so
 * OnDecopartsMoving and OnFinished can call Finish with the same index.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Random = UnityEngine.Random;
using ex2D;

/// <summary>
/// キャラクターがおもちゃの電車を動かすためのキャラステート
/// </summary>
public class CharacterState_Decoparts_ToyTrain : CharacterState_DecopartsBase
{
    #region Member Variables
    /// <summary>
    /// Set by DecopartsRoutine; it stays null until the routine runs, which is why both teardown
    /// methods check it.
    /// </summary>
    private ToyTrain m_deco;
    private ToyTrain.RoutineParam m_param;
    private Vector3 defaultPosition = Vector3.zero;
    #endregion // Member Variables


    #region Public Methods

    /// <summary>
    /// コンストラクタ
    /// </summary>
    /// <param name="chara"></param>
    /// <param name="anime"></param>
    /// <param name="param"></param>
    public CharacterState_Decoparts_ToyTrain(Character chara, CharacterAnimeManager anime, object param, bool resume)
        : base(chara, anime, CharacterState.Decoparts_ToyTrain)
    {
    }

    /// <summary>
    /// After the base move handling, clears playing and finishes this character's slot.
    /// </summary>
    protected override IEnumerator OnDecopartsMoving()
    {
        RunAsyncAndBlockedResume(base.OnDecopartsMoving());
        playing = false;

        if (m_deco != null)
        {
            m_deco.Finish(m_param.index);
        }

        yield return null;
    }

    public override void OnFinished()
    {
        base.OnFinished();

        if (m_deco != null)
        {
            m_deco.Finish(m_param.index);
        }
    }

    /// <summary>
    /// デコパーツの動作ループ
    /// </summary>
    /// <param name="param"></param>
    /// <param name="resumed"></param>
    /// <returns></returns>
    protected override IEnumerator DecopartsRoutine(object param_, bool resumed)
    {
        m_param = (ToyTrain.RoutineParam)param_;

        m_deco = decoparts.GetComponent<ToyTrain>();

        // Only slot 0 starts the BGM, so a character in another slot does not start it again.
        if (m_param.index == 0)
        {
            m_deco.playBGM();
        }

        GotoRunningLinerNoNormalize(m_param.movePoint, false, 1f, false);
        yield return null;

        // IsTurned swaps the two facings between slot 0 and the other slot.
        if (m_deco.IsTurned())
        {
            character.Direction = (m_param.index == 0) ? Character.DIRECTION.BackRight : Character.DIRECTION.Back;
        }

        else
        {
            character.Direction = (m_param.index == 0) ? Character.DIRECTION.Back : Character.DIRECTION.BackRight;
        }

        m_deco.PlayAnime();
        // Slot 0 reacts when the train's animation number is 0, any other slot when it is 3.
        int animeNo = (m_param.index == 0) ? 0 : 3;

        // The integer Range excludes its upper bound, so cnt is 5 to 9.
        int cnt = UnityEngine.Random.Range(5, 10);

        while (cnt > 0)
        {
            PlayLoop(CharaAnime.Wait);
            yield return null;

            // Polls the train every frame until its animation number matches; each match plays a
            // glad reaction and uses up one count.
            while (true)
            {
                if (m_deco.GetAnimeNo() == animeNo)
                {
                    PlayAnimeAsync(CharaAnime.GladMute2, 2);
                    yield return null;
                    cnt -= 1;
                    break;
                }

                yield return null;
            }
        }

        PlayLoop(CharaAnime.Wait);
        yield return null;

        // A short pause, cut short by an abort request, before running to the end point.
        WaitForSecondWithRequestingAbort(0.2f);
        yield return null;

        GotoRunningLinerNoNormalize(m_param.endPoint, false, 1f, false);
        yield return null;
    }

    #endregion // Public Methods
}
