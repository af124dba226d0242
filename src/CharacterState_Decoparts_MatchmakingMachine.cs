/*
 * Seats a character at one desk of a MatchmakingMachine decoration and reacts to the machine's
 * state until it finishes. The character runs to a grid cell near the machine and walks to its
 * desk, with desks 3, 4 and 5 passing one extra waypoint. It sits, calls SetSitDown with useMask,
 * then polls GetState every frame. READY counts toward a ten-second timeout, APPEAL plays random
 * reactions, RESULT plays a love outcome and FINISH ends the loop. Both the READY timeout and
 * FINISH leave the character at sitStartPoint, and OnFinished calls Finish with useMask once a
 * visit has begun.
 */
using System.Collections;
using UnityEngine;


/// <summary>
/// 恋愛相談機
/// </summary>
[System.Serializable]
public class CharacterState_Decoparts_MatchmakingMachine : CharacterState_DecopartsBase
{
    // デコパーツのパラメータ
    private MatchmakingMachine.RoutineParam m_Param;

    // デコパーツ
    private MatchmakingMachine m_Decoparts;

    //　デコパーツの位置
    private Vector3 m_BasePosition = Vector3.zero;

    // 始点の座標
    private Vector3 m_EntryPosition = Vector3.zero;
    // 最終座標
    private Vector3 m_SitPosition = Vector3.zero;
    // 待機場所の座標
    private Vector3 m_SitStartPosition = Vector3.zero;


    /// <summary>
    /// 恋愛相談機（のステート）
    /// </summary>
    public CharacterState_Decoparts_MatchmakingMachine(Character chara, CharacterAnimeManager anime, object param, bool resume) :
        base(chara,
             anime,
             CharacterState.Decoparts_MatchmakingMachine)
    {
    }

    public override void OnFinished()
    {
        base.OnFinished();

        // m_Param is only set when DecopartsRoutine starts, so Finish is skipped for a state whose
        // routine never began.
        if ((decoparts != null) && (m_Param != null))
        {
            ((MatchmakingMachine)decoparts).Finish(m_Param.useMask);
        }
    }

    /// <summary>
    /// デコパーツの挙動
    /// </summary>
    protected override IEnumerator DecopartsRoutine(object _param, bool resumed)
    {
        m_Param = (MatchmakingMachine.RoutineParam)_param;

        // ギミックの中心付近まで移動
        m_BasePosition = decoparts.transform.localPosition;

        m_EntryPosition = m_BasePosition + m_Param.entryPoint;

        m_SitStartPosition = m_BasePosition + m_Param.sitStartPoint;

        m_SitPosition = m_BasePosition + m_Param.sitPoint;

        m_Decoparts = (MatchmakingMachine)decoparts;

        // The machine's position is turned into a nearby map grid coordinate, so GotoRunning can
        // path there before the straight-line moves to the desk.
        Vector2Int coord = MapController.sInstance.GetNearCoord(m_BasePosition, 0.5f, 0.5f);

        GotoRunning(coord);

        yield return null;

        // どの机か
        if ((m_Param.index == 3) ||
            (m_Param.index == 4) ||
            (m_Param.index == 5))
        {
            // Desks 3 to 5 first pass a fixed offset from the machine, run through RevisionTurn.
            GotoRunningLinerNoNormalize(m_BasePosition + m_Decoparts.RevisionTurn(new Vector3(-3.73f, 1.91f, 0)));
            yield return null;
        }

        // 机の後ろから座る
        GotoRunningLinerNoNormalize(m_SitStartPosition);
        yield return null;

        // 机の後ろから座る
        GotoRunningLinerNoNormalize(m_SitPosition);
        yield return null;

        SetDirection();

        //座標と方向を決定
        if (m_Decoparts.IsTurned())
        {
            // Desks 3 to 5 face sideways: Left when turned, Right otherwise. The other desks face
            // BackRight when turned and Back otherwise. The same table is applied again on RESULT.
            if ((m_Param.index == 3) ||
                (m_Param.index == 4) ||
                (m_Param.index == 5))
            {
                character.Direction = Character.DIRECTION.Left;
            }
            else
            {
                character.Direction = Character.DIRECTION.BackRight;
            }
        }
        else
        {
            if ((m_Param.index == 3) ||
                (m_Param.index == 4) ||
                (m_Param.index == 5))
            {
                character.Direction = Character.DIRECTION.Right;
            }
            else
            {
                character.Direction = Character.DIRECTION.Back;
            }
        }

        PlayLoop(CharaAnime.Wait);

        yield return null;

        // 座る
        m_Decoparts.SetSitDown(m_Param.useMask, true);

        yield return null;

        float waitTime = 0f;
        // The state checks below run in order within one pass, and each can yield, so a state
        // change during one reaction can be handled later in the same pass.
        while (true)
        {
            // 待機中の行動
            if (m_Decoparts.GetState() == MatchmakingMachine.STATE.READY)
            {
                // waitTime only grows on READY frames and is never reset, so READY time
                // accumulates across separate READY spells until it reaches 10 s.
                waitTime += Time.deltaTime;
                if (waitTime >= 10f)
                {
                    m_Decoparts.SetSitDown(m_Param.useMask, false);

                    // 机の後ろから座る
                    GotoRunningLinerNoNormalize(m_SitStartPosition);
                    yield return null;

                    // Ends the routine here, skipping the final walk below since the character is
                    // already at sitStartPoint.
                    yield break;
                }
            }

            // キャラの反応
            if (m_Decoparts.GetState() == MatchmakingMachine.STATE.APPEAL)
            {
                // rnd is 0..99. Values 0–20 (21 values) look left, 21–40 look right, 41–60 sing
                // for 5 s, 61–80 dance for 5 s and 81–99 (19 values) face front, giving 21, 20,
                // 20, 20 and 19 percent. A new roll is made on each pass while the state stays
                // APPEAL.
                int rnd = Random.Range(0, 100);
                if (rnd <= 20)
                {
                    character.SetLeft();
                    PlayLoop(CharaAnime.Wait);
                    WaitForSecondWithRequestingAbort(0.5f);
                    yield return null;
                }
                else if (rnd <= 40)
                {
                    character.SetRight();
                    PlayLoop(CharaAnime.Wait);
                    WaitForSecondWithRequestingAbort(0.5f);
                    yield return null;
                }
                else if (rnd <= 60)
                {
                    character.SetFront();
                    animeManager.PlayLoop(CharaAnime.Sing);
                    WaitForSecondWithRequestingAbort(5.0f);
                    yield return null;

                    PlayLoop(CharaAnime.Wait);
                    yield return null;
                }
                else if (rnd <= 80)
                {
                    character.SetFront();
                    animeManager.PlayLoop(CharaAnime.Dance);
                    WaitForSecondWithRequestingAbort(5.0f);
                    yield return null;

                    PlayLoop(CharaAnime.Wait);
                    yield return null;
                }
                else
                {
                    character.SetFront();
                    PlayLoop(CharaAnime.Wait);
                    WaitForSecondWithRequestingAbort(0.5f);
                    yield return null;
                }
            }

            // キャラの結果報告
            if (m_Decoparts.GetState() == MatchmakingMachine.STATE.RESULT)
            {
                //座標と方向を決定
                if (m_Decoparts.IsTurned())
                {
                    if ((m_Param.index == 3) || (m_Param.index == 4) || (m_Param.index == 5))
                    {
                        character.Direction = Character.DIRECTION.Left;
                    }
                    else
                    {
                        character.Direction = Character.DIRECTION.BackRight;
                    }
                }
                else
                {
                    if ((m_Param.index == 3) || (m_Param.index == 4) || (m_Param.index == 5))
                    {
                        character.Direction = Character.DIRECTION.Right;
                    }
                    else
                    {
                        character.Direction = Character.DIRECTION.Back;
                    }
                }

                PlayLoop(CharaAnime.Wait);

                yield return null;

                // 座っているかで処理をわける
                if (!m_Decoparts.GetSitDown(m_Param.useMask))
                {
                    // Reached when GetSitDown reports false for this mask. CheckTrueLove on the
                    // desk index then chooses between two outcomes: a heart effect at offset (0,
                    // 2, -1) from the seat with five Glad animations, or a 50/50 Heartbroken or
                    // Angry reaction.
                    if (m_Decoparts.CheckTrueLove(m_Param.index))
                    {
                        // 座っていて、キス
                        m_Decoparts.CreateHeartEffect(m_SitPosition + new Vector3(0.0f, 2.0f, -1.0f));

                        // 喜ぶ
                        PlayAnimeAsync(CharaAnime.Glad);
                        yield return null;
                        PlayAnimeAsync(CharaAnime.Glad);
                        yield return null;
                        PlayAnimeAsync(CharaAnime.Glad);
                        yield return null;
                        PlayAnimeAsync(CharaAnime.Glad);
                        yield return null;
                        PlayAnimeAsync(CharaAnime.Glad);
                        yield return null;
                    }
                    else
                    {
                        if (Random.Range(0, 100) < 50)
                        {
                            // 座っていて、ダメ
                            PlayAnimeAsync(CharaAnime.Heartbroken);
                        }
                        else
                        {
                            // 座っていて、ダメ
                            PlayAnimeAsync(CharaAnime.Angry);
                        }
                        yield return null;
                    }
                }
                else
                {
                    // When GetSitDown reports true, the outcome is only a 50/50 choice of
                    // Heartbroken or Angry. Range(0,100) < 50 matches exactly half of its 100
                    // values.
                    if (Random.Range(0, 100) < 50)
                    {
                        // 座ってない
                        PlayAnimeAsync(CharaAnime.Heartbroken);
                    }
                    else
                    {
                        // 座ってない
                        PlayAnimeAsync(CharaAnime.Angry);
                    }
                    yield return null;
                }
            }

            // 終了
            if (m_Decoparts.GetState() == MatchmakingMachine.STATE.FINISH)
            {
                // Only FINISH leaves the loop. While the state stays RESULT, the outcome reaction
                // repeats on each pass.
                break;
            }

            yield return null;
        }

        // 机の後ろから立ち上がる
        GotoRunningLinerNoNormalize(m_SitStartPosition);
        yield return null;
    }
}
