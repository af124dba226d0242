/*
 * Walks a character under a wedding arch. It is placed at the entry point, walks straight to the
 * threshold, starts the arch's bell and requests a heart on the left or right side. It then
 * cheers, walks to the exit point and is snapped there. OnFinished and OnDecopartsMoving both stop
 * the bell, so it does not keep running when the routine is cut short.
 */
using UnityEngine;
using System.Collections;

public class CharacterState_Decoparts_WeddingArch : CharacterState_DecopartsBase
{
    WeddingArch m_Decoparts     = null;
    WeddingArch.RoutineParam m_Param = null;

    Vector3     m_EntryPoint;
    Vector3     m_ThrethouldPoint;
    Vector3     m_ExitPoint;


    public
    CharacterState_Decoparts_WeddingArch
    (
        Character chara,
        CharacterAnimeManager anime,
        object param,
        bool resume
    )
    : base(chara, anime, CharacterState.Decoparts_WeddingArch)
    {
    }

    //! 終了処理
    public override void OnFinished()
    {
        base.OnFinished();

        if (m_Decoparts != null)
        {
            if (m_Param != null)
            {
                // Finish runs only once the routine has stored its parameters. The bell stop below
                // runs whenever the arch reference is set.
                m_Decoparts.Finish(m_Param.index, m_Param.useMask);
            }

            // 念のため
            m_Decoparts.ForceStopBellAction();
        }
    }

    //! 出しっぱなしで演出終了
    protected override
    System.Collections.IEnumerator
    OnDecopartsMoving()
    {
        if (m_Decoparts != null)
        {
            // Puts the arch back to unit scale and zero rotation before the base moving sequence
            // runs.
            m_Decoparts.transform.localScale      = Vector3.one;
            m_Decoparts.transform.localRotation   = Quaternion.Euler(Vector3.zero);

            m_Decoparts.ForceStopBellAction();
        }

        RunAsyncAndBlockedResume(base.OnDecopartsMoving());
        yield return null;
    }

    //! メインルーチン
    protected override
    System.Collections.IEnumerator
    DecopartsRoutine
    (
        object param_,
        bool    resumed
    )
    {
        // パラメータを取り出してセット
        m_Decoparts = (WeddingArch)decoparts;
        m_Param     = (WeddingArch.RoutineParam)param_;

        m_EntryPoint        = m_Param.entryPoint;
        m_ThrethouldPoint   = m_Param.thresholdPoint;
        m_ExitPoint         = m_Param.exitPoint;

        // ここから移動開始
        SetPosition(m_EntryPoint);

        GotoWalkLinerNoNormalize(m_ThrethouldPoint);
        yield return null;

        // The bell starts only after the walk to the threshold completes, and the heart side comes
        // from the parameter's isLeft.
        m_Decoparts.StartBellAction();

        // 飛ばすハートの位置違えるよー
        if(m_Param.isLeft)
        {
            m_Decoparts.RequestLeftHeartAnimation();
        }
        else
        {
            m_Decoparts.RequestRightHeartAnimation();
        }

        PlayAnimeAsync(CharaAnime.Glad, 3);
        yield return null;

        GotoWalkLinerNoNormalize(m_ExitPoint);
        yield return null;

        // The final SetPosition places the character exactly on the exit point once the walk
        // finishes.
        SetPosition(m_ExitPoint);
    }

}
