/*
 * Seats a character at a four-seat table with no extra action. It walks them to sitStartPoint,
 * sits them at sitPoint facing lookPoint for a random time, stands them up and sends them back to
 * entryPoint. The parameters stored by DecopartsRoutine let OnFinished and OnDecopartsMoving call
 * Finish on the table.
 */
using UnityEngine;
using System.Collections;

/** @class   CharacterState_Decoparts_TableFourNonAction
 *  @brief   4人掛けテーブルにキャラがアクションを起こさない
 */
public class CharacterState_Decoparts_TableFourNonAction : CharacterState_DecopartsBase
{
    const int SEATCOUNT = 4;

    TableFourNonAction m_Table = null;
    TableFourNonAction.RoutineParam m_Param = null;

    public CharacterState_Decoparts_TableFourNonAction(
        Character chara, CharacterAnimeManager anime, object param, 
        bool resume)
        : base(chara, anime, CharacterState.Decoparts_TableFourNonAction)
    {
    }

    public override void OnFinished()
    {
        // Finish runs only if DecopartsRoutine has already stored both the table and its
        // parameters.
        if (m_Table != null && m_Param != null)
        {
            m_Table.Finish(m_Param);
        }
        base.OnFinished();
    }

    protected override IEnumerator OnDecopartsMoving()
    {
        if (m_Table != null && m_Param != null)
        {
            m_Table.Finish(m_Param);
        }
        return base.OnDecopartsMoving();
    }

    /// <summary>
    /// Both casts throw if the state receives a different parameter or deco part type.
    /// </summary>
    protected override IEnumerator DecopartsRoutine(object param_, bool resumed)
    {
        m_Param = (TableFourNonAction.RoutineParam)param_;
        m_Table = (TableFourNonAction)decoparts;

        // 大テーブル表示位置に移動
        KeepGotoNoNormalize(m_Param.sitStartPoint);
        yield return null;

        // 移動完了して少しだけ待ってからイスに座る
        character.Direction = character.GetDirectionByVector(m_Param.sitStartPoint - m_Param.sitPoint);
        PlayAnimeAndMoveAsync(CharaAnime.Sitdown2, m_Param.sitPoint, m_Table.sittingTime);
        yield return null;

        // 座卓を見る
        SetLookDirection(m_Param.lookPoint);

        PlayLoop(CharaAnime.Sit2);

        // イスに座る時間
        float sitTime = Random.Range(m_Table.minSitTime, m_Table.maxSitTime);
        WaitForSecondWithRequestingAbort(sitTime);
        yield return null;

        // 元の場所に戻る
        SetLookDirection(m_Param.sitStartPoint);
        PlayAnimeAndMoveAsync(CharaAnime.Situp2, m_Param.sitStartPoint, m_Table.sittingTime);
        yield return null;

        GotoRunningOrWalkNoNormalizeIfAbort(m_Param.entryPoint);

        yield return null;
    }
}
