/*
 * Drives a character through a visit to a MagicShop decoration. It plays the door animation,
 * performs three to five randomly drawn shop actions by walking A* paths between action nodes,
 * walks back to the start node and the entry point, then stops the door animation. m_actType
 * records the action node the character currently holds, so both shutdown paths (OnDecopartsMoving
 * and OnFinished) can reset that action and call Finish with the param's useIndex. m_deco and
 * m_param are only assigned when DecopartsRoutine starts, so shutdown does nothing while m_deco is
 * still null.
 */
using System.Collections;
using UnityEngine;

/// <summary>
/// 魔法屋のデコパーツ
/// </summary>
[System.Serializable]
public class CharacterState_Decoparts_MagicShop : CharacterState_DecopartsBase
{
    private MagicShop m_deco = null;
    private MagicShop.RoutineParam m_param = null;
    private Vector3 m_entryPos = Vector3.zero;
    /// <summary>
    /// None means no action is held. The routine sets Start as soon as it begins and never sets
    /// None again, so after that both shutdown paths reset some action.
    /// </summary>
    private MagicShop.ActionType m_actType = MagicShop.ActionType.None;

    // 魔法屋ステート
    public CharacterState_Decoparts_MagicShop(
        Character chara,
        CharacterAnimeManager anime,
        object param,
        bool resume)
        : base(chara, anime, CharacterState.Decoparts_MagicShop)
    {
    }

    /// <summary>
    /// デコパーツの移動中の挙動
    /// </summary>
    protected override IEnumerator OnDecopartsMoving()
    {
        // Runs the base class moving behaviour to completion first, then restores the shadow and
        // releases the shop.
        RunAsyncAndBlockedResume(base.OnDecopartsMoving());

        playing = false;

        animeManager.SetActiveShadow(true);

        // 終了処理
        if (m_deco != null)
        {
            if (m_actType != MagicShop.ActionType.None)
            {
                m_deco.ResetAction(m_actType);
            }

            // m_param is assigned right after m_deco in DecopartsRoutine, so it is expected to be
            // non-null whenever m_deco is.
            m_deco.Finish(m_param.useIndex);
        }

        yield return null;
    }

    public override void OnFinished()
    {
        base.OnFinished();

        // 終了処理
        if (m_deco != null)
        {
            if (m_actType != MagicShop.ActionType.None)
            {
                m_deco.ResetAction(m_actType);
            }

            m_deco.Finish(m_param.useIndex);
        }
    }

    /// <summary>
    /// デコパーツの挙動
    /// </summary>
    protected override IEnumerator DecopartsRoutine(object param_, bool resumed)
    {
        m_deco = decoparts.GetComponent<MagicShop>();
        m_param = (MagicShop.RoutineParam)param_;

        Vector3 basePos = m_deco.transform.localPosition;
        // entryPoint is an offset from the decoration's local position, and every path node is
        // offset by the same basePos.
        m_entryPos = basePos + m_param.entryPoint;

        //扉のアニメーション
        m_deco.PlayAnime();

        //接客開始
        m_actType = MagicShop.ActionType.Start;

        //行動する回数
        int cnt = Random.Range(3, 6);
        // Random.Range with int arguments excludes the upper bound, so cnt is 3, 4 or 5. Turns
        // skipped by the IsAction check still count, so fewer actions can run.
        for (int i = 0; i < cnt; i++)
        {
            // By the same rule this draws 1, 2 or 3 before the cast.
            var next = (MagicShop.ActionType)Random.Range(1, 4);//0:None 4:Startは選ばれない
            // When IsAction is true for the drawn action the turn is skipped. Otherwise SetAction
            // is called before walking and ResetAction after the action, and the shutdown paths
            // call ResetAction if the routine is interrupted in between.
            if (m_deco.IsAction(next))
            {
                continue;
            }

            m_deco.SetAction(next);

            // Node ids are the enum values cast to int, so the path runs from the previous
            // action's node (Start on the first turn) to the drawn one.
            var result = SearchPathUtil.SearchPath_AStar(m_param.nodeList, (int)m_actType, (int)next);

            // Set before the walk, because the shutdown paths reset whatever m_actType holds
            // when the routine is interrupted.
            m_actType = next;

            foreach (var p in result.path)
            {
                GotoWalkLinerNoNormalize(p.transform.localPosition + basePos);
                yield return null;
            }

            // 振る舞い
            RunAsyncAndBlockedResume(OnAction(m_actType));

            //振る舞いが完了するまで待つ
            yield return null;

            //振る舞い完了
            m_deco.ResetAction(m_actType);
        }

        //入り口に戻る
        if (m_actType != MagicShop.ActionType.None)
        {
            // The Start node is where the walks began, so the path leads from the last action back
            // toward the door; the last action is no longer this character's to reset.
            var result = SearchPathUtil.SearchPath_AStar(m_param.nodeList, (int)m_actType, (int)MagicShop.ActionType.Start);
            // Holding Start again means an interruption on the way back resets Start. If every
            // turn was skipped, the search above ran from Start to Start.
            m_actType = MagicShop.ActionType.Start;
            foreach (var p in result.path)
            {
                GotoWalkLinerNoNormalize(p.transform.localPosition + basePos);
                yield return null;
            }
        }

        //入り口に戻る
        GotoWalkLinerNoNormalize(m_entryPos);
        yield return null;

        //扉のアニメーション
        m_deco.StopAnime();
    }

    /// <summary>
    /// 会話
    /// </summary>
    private IEnumerator OnAction(MagicShop.ActionType _type)
    {
        // Dispatches to the per-action coroutine. An ActionType without a case here, such as None
        // or Start, only yields a frame.
        switch (_type)
        {
            case MagicShop.ActionType.Magic: RunAsyncAndBlockedResume(ActionMagic()); break;
            case MagicShop.ActionType.Pot: RunAsyncAndBlockedResume(ActionPot()); break;
            case MagicShop.ActionType.Scroll: RunAsyncAndBlockedResume(ActionScroll()); break;
            case MagicShop.ActionType.Shelf: RunAsyncAndBlockedResume(ActionShelf()); break;
        }
        yield return null;
    }
    private IEnumerator ActionMagic()
    {
        // Hides the decoration's wand while the Witch animation plays and shows it again
        // afterwards.
        m_deco.ShowMagicWand(false);

        //座標と方向を決定
        if (m_deco.IsTurned())
        {
            // Magic and Pot face left on a turned decoration and right otherwise; Scroll and Shelf
            // use the mirror of this choice.
            character.SetLeft();
        }
        else
        {
            character.SetRight();
        }
        character.SetFront();

        PlayAnimeAsync(CharaAnime.Witch, 4, false);
        yield return null;

        m_deco.ShowMagicWand(true);
    }
    private IEnumerator ActionPot()
    {
        //座標と方向を決定
        if (m_deco.IsTurned())
        {
            character.SetLeft();
        }
        else
        {
            character.SetRight();
        }
        character.SetBack();

        PlayAnimeAsync(CharaAnime.HalfSitting, false);
        yield return null;

        // Pot, Scroll and Shelf each hold their pose for 8 seconds after their animation starts.
        WaitForSecondWithRequestingAbort(8f);
        yield return null;
    }
    private IEnumerator ActionScroll()
    {
        //座標と方向を決定
        if (m_deco.IsTurned())
        {
            character.SetRight();
        }
        else
        {
            character.SetLeft();
        }
        character.SetFront();

        PlayAnimeAsync(CharaAnime.StarCake_Low_Front_01, false);
        yield return null;

        WaitForSecondWithRequestingAbort(8f);
        yield return null;
    }
    private IEnumerator ActionShelf()
    {
        //座標と方向を決定
        if (m_deco.IsTurned())
        {
            character.SetRight();
        }
        else
        {
            character.SetLeft();
        }
        character.SetBack();

        PlayLoop(CharaAnime.Wait);
        yield return null;

        WaitForSecondWithRequestingAbort(8f);
        yield return null;
    }
}
