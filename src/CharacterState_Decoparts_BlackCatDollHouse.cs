/*
 * Runs one of four routines in the black cat doll house decoration, chosen by the parameter's
 * actionType: sitting on a chair, glancing at a book, sitting in a box, or sleeping while the door
 * and light are switched along the way. DecopartsRoutine stores the decoration, the parameter, the
 * entry point and one random duration in fields, and the action routines read them. Each routine
 * walks the parameter's actionRoute point by point, holds its pose, then walks the route backwards
 * and ends at the entry point. OnFinished and OnDecopartsMoving restore the shadow, and OnFinished
 * also passes useMask to the decoration's Finish.
 */
using UnityEngine;
using System.Collections;

/// <summary>
/// デコパーツ行動ステート/ブラックキャットドールハウス
/// </summary>
public class CharacterState_Decoparts_BlackCatDollHouse : CharacterState_DecopartsBase
{
    /** デコパーツ */
    private BlackCatDollHouse m_Decoparts;

    /** デコパーツルーチンパラメータ */
    private BlackCatDollHouse.RoutineParam m_Param = null;

    /** 乗っかってる時間 */
    private float m_ActionTime = 0.0f;

    /// <summary>
    /// 入り口
    /// </summary>
    private Vector3 m_EntryPos = Vector3.zero;

    /// <summary>
    /// コンストラクタ
    /// </summary>
    public CharacterState_Decoparts_BlackCatDollHouse(Character chara, CharacterAnimeManager anime, object param, bool resume)
        : base(chara, anime, CharacterState.Decoparts_BlackCatDollHouse)
    {
    }

    /// <summary>
    /// 終了
    /// </summary>
    public override void OnFinished()
    {
        base.OnFinished();

        RestoreShadow();

        if(m_Decoparts != null && m_Param != null )
        {
            m_Decoparts.Finish(m_Param.useMask);
        }
    }

    /// <summary>
    /// デコパーツ移動が割り込まれた
    /// </summary>
    protected override IEnumerator OnDecopartsMoving()
    {
        RestoreShadow();

        if (m_Decoparts != null)
        {
            // An interrupting move resets the decoration's scale and rotation to identity before
            // the base class handling runs.
            m_Decoparts.transform.localScale = Vector3.one;
            m_Decoparts.transform.localRotation = Quaternion.Euler(Vector3.zero);
        }
        RunAsyncAndBlockedResume(base.OnDecopartsMoving(), null);
        yield return null;
    }

    /// <summary>
    /// デコパーツルーチン
    /// </summary>
    protected override IEnumerator DecopartsRoutine(object param_, bool resumed)
    {
        m_Decoparts = (BlackCatDollHouse)decoparts;
        m_Param = (BlackCatDollHouse.RoutineParam)param_;
        // m_EntryPos takes entryPoint unchanged, with no offset from the decoration's position. It
        // is the final target of every action routine.
        m_EntryPos = m_Param.entryPoint;

        // One duration is drawn per visit and shared by whichever action runs. The chair, box and
        // book routines also stop holding early on RequestingAbort.
        m_ActionTime = Random.Range(m_Param.minActionTime, m_Param.maxActionTime);

        // An actionType outside these four cases runs no action, and the routine ends at once.
        switch (m_Param.actionType)
        {
            case BlackCatDollHouse.ActionType.CHAIR:
                RunAsyncAndBlockedResume(_ChairAction(), null);
                yield return null;
                break;

            case BlackCatDollHouse.ActionType.BOOK:
                RunAsyncAndBlockedResume(_BookAction(), null);
                yield return null;
                break;

            case BlackCatDollHouse.ActionType.BOX:
                RunAsyncAndBlockedResume(_BoxAction(), null);
                yield return null;
                break;
            case BlackCatDollHouse.ActionType.SLEEP:
                RunAsyncAndBlockedResume(_SleepAction(), null);
                yield return null;
                break;
        }
    }

    /// <summary>
    /// 椅子に座る表現
    /// </summary>
    private IEnumerator _ChairAction()
    {
        // Walks to every route point except the last, stopping at index Count-2. The last point is
        // the seat, reached by the sit motion below, so the route needs at least two points.
        for (int i = 0; i < m_Param.actionRoute.Count - 1; i++)
        {
            GotoRunningLinerNoNormalize(m_Param.actionRoute[i], true, 1f);
            yield return null;
        }
        // When the decoration is turned, the facing is mirrored: Left and Right swap, and Back and
        // BackRight swap. Any other direction leaves character.Direction as it was.
        if (!decoparts.IsTurned())
        {
            character.Direction = m_Param.direction;
        }
        else
        {
            if (m_Param.direction == Character.DIRECTION.Left)
            {
                character.Direction = Character.DIRECTION.Right;
            }
            if (m_Param.direction == Character.DIRECTION.Right)
            {
                character.Direction = Character.DIRECTION.Left;
            }
            if (m_Param.direction == Character.DIRECTION.Back)
            {
                character.Direction = Character.DIRECTION.BackRight;
            }
            if (m_Param.direction == Character.DIRECTION.BackRight)
            {
                character.Direction = Character.DIRECTION.Back;
            }
        }

        Vector3 fromPosition = m_Param.actionRoute[m_Param.actionRoute.Count - 2];
        Vector3 toPosition = m_Param.actionRoute[m_Param.actionRoute.Count - 1];
        // The sit motion starts at the point a quarter of the way from the last route stop to the
        // seat. For example, with stops at x=0 and x=4, it starts at x=1.
        Vector3 middlePosition = Vector3.Lerp(fromPosition, toPosition, 0.25f);

        // 座る前の挙動
        animeManager.Play(CharaAnime.Sitdown, null);
        float t = 0.0f;
        float sitTime = 0.2f;
        // Moves onto the seat over 0.2 s. Vector3.Lerp clamps its factor, and
        // SetPosition(toPosition) afterwards lands exactly on the seat.
        while (t < sitTime)
        {
            t += Time.deltaTime;
            SetPosition(Vector3.Lerp(middlePosition, toPosition, t / sitTime));
            yield return null;
        }
        SetPosition(toPosition);
        // The shadow stays hidden while seated. RestoreShadow brings it back after standing up, or
        // OnFinished and OnDecopartsMoving do if the stay is cut short.
        HideShadow();
        
        // 座ってるときの挙動
        if (character.IsFront()) 
        {
            animeManager.PlayLoop(CharaAnime.Sit);
        }
        else
        {
            animeManager.PlayLoop(CharaAnime.Sit2);
        }

        float actionTime = 0.0f;
        float totalTime = m_ActionTime;
        while (actionTime < totalTime && !RequestingAbort())
        {
            actionTime += Time.deltaTime;
            yield return null;
        }

        // 座ってる状態の解除
        animeManager.Play(CharaAnime.Situp, null);
        // Standing up reverses the sit motion over 0.25 s, from the seat back to the quarter
        // point.
        float sitTime2 = 0.0f;
        float sitTime3 = 0.25f;
        while (sitTime2 < sitTime3)
        {
            sitTime2 += Time.deltaTime;
            SetPosition(Vector3.Lerp(toPosition, middlePosition, sitTime2 / sitTime3));
            yield return null;
        }
        SetPosition(middlePosition);
        RestoreShadow();
        // The walk back runs from index Count-2 down to 0, then to the entry point.
        for (int i = m_Param.actionRoute.Count - 2; i >= 0; i--)
        {
            GotoRunningLinerNoNormalize(m_Param.actionRoute[i], true, 1f);
            yield return null;
        }
        GotoRunningLinerNoNormalize(m_EntryPos, true, 1f);
        yield return null;
    }

    /// <summary>
    /// ケーキの箱に入る表現
    /// </summary>
    private IEnumerator _BoxAction()
    {
        // Unlike the chair routine, the box routine walks all route points, including the last,
        // and holds its pose there.
        for (int i = 0; i < m_Param.actionRoute.Count; i++)
        {
            GotoRunningLinerNoNormalize(m_Param.actionRoute[i], true, 1f);
            yield return null;
        }
        if (!decoparts.IsTurned())
        {
            character.Direction = m_Param.direction;
        }
        else
        {
            if (m_Param.direction == Character.DIRECTION.Left)
            {
                character.Direction = Character.DIRECTION.Right;
            }
            if (m_Param.direction == Character.DIRECTION.Right)
            {
                character.Direction = Character.DIRECTION.Left;
            }
            if (m_Param.direction == Character.DIRECTION.Back)
            {
                character.Direction = Character.DIRECTION.BackRight;
            }
            if (m_Param.direction == Character.DIRECTION.BackRight)
            {
                character.Direction = Character.DIRECTION.Back;
            }
        }

        // 座ってるときの挙動
        if (character.IsFront())
        {
            // Both facing branches play the same loop, so the box pose does not depend on IsFront.
            animeManager.PlayLoop(CharaAnime.StarCake_Low_Front_01);
        }
        else
        {
            animeManager.PlayLoop(CharaAnime.StarCake_Low_Front_01);
        }

        float actionTime = 0.0f;
        float totalTime = m_ActionTime;
        while (actionTime < totalTime && !RequestingAbort())
        {
            actionTime += Time.deltaTime;
            yield return null;
        }

        // The return starts at Count-2 because the character already stands on the last point.
        for (int i = m_Param.actionRoute.Count - 2; i >= 0; i--)
        {
            GotoRunningLinerNoNormalize(m_Param.actionRoute[i], true, 1.0f);
            yield return null;
        }

        GotoRunningLinerNoNormalize(m_EntryPos, true, 1.0f);
        yield return null;
    }

    /// <summary>
    /// 書籍をチラ見する表現
    /// </summary>
    private IEnumerator _BookAction()
    {
        for (int i = 0; i < m_Param.actionRoute.Count; i++)
        {
            GotoRunningLinerNoNormalize(m_Param.actionRoute[i], true, 1.0f);
            yield return null;
        }

        // デコパーツが反転しているなら向きも反転する
        if (!decoparts.IsTurned())
        {
            character.Direction = m_Param.direction;
        }
        else
        {
            if (m_Param.direction == Character.DIRECTION.Left)
            {
                character.Direction = Character.DIRECTION.Right;
            }
            if (m_Param.direction == Character.DIRECTION.Right)
            {
                character.Direction = Character.DIRECTION.Left;
            }
            if (m_Param.direction == Character.DIRECTION.Back)
            {
                character.Direction = Character.DIRECTION.BackRight;
            }
            if (m_Param.direction == Character.DIRECTION.BackRight)
            {
                character.Direction = Character.DIRECTION.Back;
            }
        }

        animeManager.PlayLoop(CharaAnime.Wait);

        float actionTime = 0.0f;
        float totalTime = m_ActionTime;
        // waitTime counts down to the next Touch gesture. It is redrawn between 1 and 5 s after
        // each gesture.
        float waitTime = Random.Range(1.0f, 5.0f);
        while (actionTime < totalTime && !RequestingAbort())
        {
            if (waitTime <= 0)
            {
                waitTime = Random.Range(1.0f, 5.0f);
                // Each gesture adds a flat 0.5 s toward the stay, on top of the per-frame time.
                actionTime += 0.5f;
                PlayAnimeAsync(CharaAnime.Touch);
                yield return null;
                animeManager.PlayLoop(CharaAnime.Wait);
            }
            waitTime -= Time.deltaTime;
            actionTime += Time.deltaTime;
            yield return null;
        }
        for (int i = m_Param.actionRoute.Count - 2; i >= 0; i--)
        {
            GotoRunningLinerNoNormalize(m_Param.actionRoute[i], true, 1.0f);
            yield return null;
        }
        GotoRunningLinerNoNormalize(m_EntryPos, true, 1.0f);
        yield return null;

    }

    /// <summary>
    /// 就寝する表現
    /// </summary>
    private IEnumerator _SleepAction()
    {
        // 初めに部屋に入るまでのルートを進む
        for (int i = 0; i < m_Param.actionRoute.Count - 1; i++)
        {
            // Walks up to index Count-2. The last point is the bed, reached by the SleepBegin
            // motion below.
            GotoRunningLinerNoNormalize(m_Param.actionRoute[i], true, 1.0f);
            yield return null;

            // ドアを開ける
            if( i == 4)
            {
                m_Decoparts.OpenDoor();
            }
            // The door and light follow the route index: after point 4 the door opens, and after
            // point 6 the light turns on and the door closes. Both steps need a route of at least
            // eight points, since this loop stops at Count-2.
            if (i == 6)
            {
                m_Decoparts.ActiveLight(true);
                m_Decoparts.CloseDoor();
            }
        }
        Vector3 fromPosition = m_Param.actionRoute[m_Param.actionRoute.Count - 2];
        Vector3 toPosition = m_Param.actionRoute[m_Param.actionRoute.Count - 1];
        Vector3 middlePosition = Vector3.Lerp(fromPosition, toPosition, 0.25f);
        
        // FutonAct is switched off before SleepBegin moves the character to the bed, and on again
        // once sleeping begins. The same off/on pair wraps the SleepEnd motion below.
        m_Decoparts.FutonAct(false);

        // 座る前の挙動
        PlayAnimeAndMoveAsync(CharaAnime.SleepBegin, toPosition, -1f);
        yield return null;

        // 寝る
        m_Decoparts.FutonAct(true, false);
        PlayLoop(CharaAnime.Sleeping);
        float actionTime = m_ActionTime;
        while (actionTime > 0)
        {
            actionTime -= Time.deltaTime;
            yield return null;
        }

        // 起きる
        m_Decoparts.FutonAct(false);
        // SleepEnd carries the character back to the last route stop before the bed, where the
        // reverse walk starts.
        PlayAnimeAndMoveAsync(CharaAnime.SleepEnd, fromPosition);
        yield return null;
        m_Decoparts.FutonAct(true,true);

        // 部屋から退場するルート
        for (int i = m_Param.actionRoute.Count - 2; i >= 0; i--)
        {
            GotoRunningLinerNoNormalize(m_Param.actionRoute[i], true, 1.0f);
            yield return null;

            // Walking out reaches index 6 before 4, so the door opens first, then closes with the
            // light switched off.
            if (i == 4)
            {
                m_Decoparts.CloseDoor();
                m_Decoparts.ActiveLight(false);
            }
            if (i == 6)
            {
                m_Decoparts.OpenDoor();
            }
        }

        GotoRunningLinerNoNormalize(m_EntryPos, true, 1.0f);
        yield return null;

    }
}
