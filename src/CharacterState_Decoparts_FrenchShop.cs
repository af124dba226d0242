/*
 * Runs a character's visit to a shop decoration in one of three ways, chosen by the action type in
 * the parameter object. In the two entering modes the character runs to the door, goes inside
 * through the threshold, lingers with the shop's light and smog on, then walks the same points
 * back out. In the riding mode it jumps onto the shop, runs laps and jumps back down. Door use is
 * bracketed by RequestLockAnimation(true) and RequestLockAnimation(false) on the shop.
 * DecopartsRoutine fills the shop and parameter fields that OnFinished and the helpers read later.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 屋台を利用するキャラクターのステートです
/// </summary>
public class CharacterState_Decoparts_FrenchShop : CharacterState_DecopartsBase
{
    /* property ----------------------*/

    /* public, protected -------------*/

    /* private ----------------------*/
    FrenchShop m_Decoparts = null;
    /// <summary>
    /// Set in DecopartsRoutine; OnFinished only calls Finish on the shop if both this and
    /// m_Decoparts were set, so a state ended before the routine ran releases nothing.
    /// </summary>
    FrenchShop.RoutineParam m_Param = null;
    /// <summary>
    /// Stay position captured in the left-entering mode before its action loop, so every z offset
    /// applied by SetCurrentStateToOrder is measured from this fixed point and never builds up.
    /// </summary>
    Vector3 m_localPos;
    /// <summary>
    /// Point where the character started, taken from the parameters; the exits and
    /// OnDecopartsMoving return the character here.
    /// </summary>
    Vector3 m_EntryPos = Vector3.zero;

    // ウィンドウの表示向きの場合にz修正を行う際に利用する
    readonly float Z_BACK_WINDOW = -0.04f;

    /* method ------------------------*/

    /// <summary>
    /// コンストラクタ
    /// </summary>
    public CharacterState_Decoparts_FrenchShop( Character chara, CharacterAnimeManager anime, object param, bool resume ) : base( chara, anime, CharacterState.Decoparts_FrenchShop )
    {
    }

    /// <summary>
    /// ステートが終了するとき（OnFinished は外部から強制終了されても呼ばれます）
    /// </summary>
    public override void OnFinished()
    {
        // The shadow is restored on every exit, because the riding mode hides it and may be cut
        // short.
        base.OnFinished();
        RestoreShadow();

        if(m_Decoparts != null
        && m_Param != null)
        {
            // Hands useMask back to the shop, so the shop's Finish receives the same mask it was
            // given for this visit.
            m_Decoparts.Finish( m_Param.useMask);
        }
    }

    protected override IEnumerator OnDecopartsMoving()
    {
        // When the shop is moved mid-visit, the character snaps back to its entry point and the
        // shop is put back to unit scale, zero rotation, reset door and closed window before the
        // base handling runs.
        RestoreShadow();
        SetPosition( m_EntryPos);

        if(m_Decoparts != null)
        {
            m_Decoparts.transform.localScale = Vector3.one;
            m_Decoparts.transform.localRotation = Quaternion.Euler( Vector3.zero);
            m_Decoparts.ResetDoor();
            m_Decoparts.CloseWindow();
        }
        RunAsyncAndBlockedResume( base.OnDecopartsMoving(), null );

        yield return null;
    }

    /// <summary>
    /// 起動時に動作するルーチンです
    /// </summary>
    /// <param name="param_">コンストラクタで渡した最後のパラメータです</param>
    /// <param name="resumed">一時中断から復帰したときに true になります（この state は利用しません）</param>
    /// <returns>IEnumerator</returns>
    protected override IEnumerator DecopartsRoutine( object param_, bool resumed )
    {
        // Both casts throw if the decoration or the parameter object is of another type.
        m_Decoparts = (FrenchShop)decoparts;
        m_Param = (FrenchShop.RoutineParam)param_;

        m_EntryPos = m_Param.entryPoint;

        // Right and left riding share one routine, which works out facing from the point
        // coordinates. Any action type not listed here ends the state without doing anything.
        switch( m_Param.actionType)
        {
            case FrenchShop.ActionType.ENTERING_RIGHT:
                {
                    RunAsyncAndBlockedResume( _EnteringRightMode(), null );
                    yield return null;
                }
                break;
            case FrenchShop.ActionType.ENTERING_LEFT:
                {
                    RunAsyncAndBlockedResume( _EnteringLeftMode(), null );
                    yield return null;
                }
                break;
            case FrenchShop.ActionType.RIDE_RIGHT:
            case FrenchShop.ActionType.RIDE_LEFT:
                {
                    RunAsyncAndBlockedResume( _RigingMode(), null );
                    yield return null;
                }
                break;
        }
    }


    /// <summary>
    /// True means going in: back-facing, and left if the manager has turned, otherwise right. False
    /// means coming out: front-facing with the opposite side, so leaving always mirrors entering.
    /// </summary>
    private void UpdateCharacterDivision( bool IsEnteringRoom)
    {
        if(IsEnteringRoom)
        {
            character.SetBack();
            if(objManager.HasTurned)
            {
                character.SetLeft();
            }
            else
            {
                character.SetRight();
            }
        }
        else
        {
            character.SetFront();
            if(objManager.HasTurned)
            {
                character.SetRight();
            }
            else
            {
                character.SetLeft();
            }
        }
    }

    /// <summary>
    /// Pushes the character slightly along z according to the action animation. With Z_BACK_WINDOW
    /// at -0.04 and m_localPos.z = 1.0, FastTurn gives 1.04, other animations give 0.96, and Wait
    /// puts back the stored position exactly.
    /// </summary>
    private void SetCurrentStateToOrder( CharaAnime pAnime)
    {
        float z = m_localPos.z;

        if(pAnime == CharaAnime.Wait)
        {
            character.transform.localPosition = m_localPos;
            return;
        }
        else if(pAnime == CharaAnime.FastTurn)
        {
            z = m_localPos.z - Z_BACK_WINDOW;
        }
        else
        {
            z = m_localPos.z + Z_BACK_WINDOW;
        }
        character.transform.localPosition = new Vector3( m_localPos.x, m_localPos.y, z);
    }

    /// <summary>
    /// 戸を開けて店に入り、中で左右を見回すモード
    /// </summary>
    IEnumerator _EnteringRightMode()
    {
        // The three point lists come straight from the parameter object, and the exit below
        // reverses two of them in place.
        FrenchShop.EnteringAndToRight param = m_Param.enteringRightParams;

        List<Vector3> toDoorPositions = param.toDoorPoints;
        List<Vector3> thresholdPositions = param.thresholdPoints;
        List<Vector3> toStayPositions = param.toStayPoints;

        // 戸の前まで走る
        GotoRunningLinerNoNormalize( toDoorPositions.ToArray());
        yield return null;

        UpdateCharacterDivision( true);
        animeManager.Play( CharaAnime.Wait);

        yield return new WaitForSeconds( 0.5f);

        // Locks the shop's own animation, then waits for anything already playing to finish before
        // the door opens, so door animations do not overlap.
        m_Decoparts.RequestLockAnimation( true);
        while(m_Decoparts.IsAnimating())
        {
            yield return null;
        }

        // 戸を開ける
        m_Decoparts.OpenDoor();

        // 敷居まで移動して、待機位置まで移動する
        GotoRunningLinerNoNormalize( thresholdPositions.ToArray());
        yield return null;
        GotoRunningLinerNoNormalize( toStayPositions.ToArray());
        yield return null;

        // 戸を閉じる
        m_Decoparts.CloseDoor();
        // The lock is released only after the door has closed behind the character.
        m_Decoparts.RequestLockAnimation( false);

        playing = true;
        m_Decoparts.SetLight( true);
        m_Decoparts.SetSmog( true);
        float nowTime = 0.0f;
        // The action counts are scaled by ten seconds. For example, minActionCount 3 and
        // maxActionCount 6 give a stay of 30 to 60 seconds. An abort request ends the stay early.
        float waitTime = Random.Range( param.minActionCount * 10.0f, param.maxActionCount * 10.0f);
        float divisionTime = 0.0f;
        float divisionInterval = 1.0f;

        PlayLoop( CharaAnime.Wait);
        while(nowTime < waitTime
        &&    !RequestingAbort())
        {
            nowTime += Time.deltaTime;
            divisionTime += Time.deltaTime;
            // About once a second the character picks left or right at even odds. The sprite is
            // redrawn only when the facing actually changed.
            if(divisionInterval < divisionTime)
            {
                Character.DIRECTION beforeDirection = character.Direction;
                divisionTime = 0.0f;
                character.SetLeftOrRight( Random.Range( 0, 2) == 0 ? true : false);
                if(character.Direction != beforeDirection)
                {
                    animeManager.UpdateImage();
                }
            }
            yield return null;
        }


        // Leaving waits both for the shop's animation to end and for CanExitRoom, so the exit can
        // be held back by the shop.
        m_Decoparts.RequestLockAnimation( true);
        // アニメーションが終了し、退室できるようになるまで待つ
        while(m_Decoparts.IsAnimating()
        ||    !m_Decoparts.CanExitRoom())
        {
            yield return null;
        }

        playing = false;
        m_Decoparts.SetLight( false);
        m_Decoparts.SetSmog( false);

        // 戸を開ける
        m_Decoparts.OpenDoor();

        // 逆順で戸の外へ移動する
        thresholdPositions.Reverse();
        GotoRunningLinerNoNormalize( thresholdPositions.ToArray());
        yield return null;
        toDoorPositions.Reverse();
        GotoRunningLinerNoNormalize( toDoorPositions.ToArray());
        yield return null;

        // 入ってきた位置まで移動しなおす
        GotoRunningLinerNoNormalize( m_EntryPos);
        yield return null;
        // Movement above used the non-normalizing variants, so position is normalized only once
        // the character is back at its entry point.
        SetNormalizePosition();

        // 戸を閉じる
        m_Decoparts.CloseDoor();
        m_Decoparts.RequestLockAnimation( false);

        // 喜ぶアニメーションに移行
        switch(Random.Range( 0, 4))
        {
            case 0:
                {
                    PlayAnimeAsync( CharaAnime.Glad, false);
                    yield return null;
                }
                break;
            case 1:
                {
                    PlayAnimeAsync( CharaAnime.FarmCare, false);
                    yield return null;
                }
                break;
            case 2:
                {
                    PlayAnimeAsync( CharaAnime.Tumble, false);
                    yield return null;

                    PlayAnimeAsync( CharaAnime.Surprise, false);
                    yield return null;
                }
                break;
        }
    }

    /// <summary>
    /// Same door, stay and exit sequence as the right-entering mode. Inside, it cycles random
    /// actions instead of turning side to side.
    /// </summary>
    IEnumerator _EnteringLeftMode()
    {
        FrenchShop.EnteringAndToLeft param = m_Param.enteringLeftParams;

        List<Vector3> toDoorPositions = param.toDoorPoints;
        List<Vector3> thresholdPositions = param.thresholdPoints;
        List<Vector3> toStayPositions = param.toStayPoints;

        // 戸の前まで走る
        GotoRunningLinerNoNormalize( toDoorPositions.ToArray());
        yield return null;

        UpdateCharacterDivision( true);
        animeManager.Play( CharaAnime.Wait);

        yield return new WaitForSeconds( 0.5f);

        // 戸を開ける
        m_Decoparts.RequestLockAnimation( true);
        while(m_Decoparts.IsAnimating())
        {
            yield return null;
        }

        m_Decoparts.OpenDoor();

        // 敷居まで移動して、待機位置まで移動する
        GotoRunningLinerNoNormalize( thresholdPositions.ToArray());
        yield return null;
        GotoRunningLinerNoNormalize( toStayPositions.ToArray());
        yield return null;

        // 戸を閉じる
        m_Decoparts.CloseDoor();
        m_Decoparts.RequestLockAnimation( false);

        playing = true;
        m_Decoparts.SetLight( true);
        m_Decoparts.SetSmog( true);

        float nowTime = 0.0f;
        float waitTime = Random.Range( param.minActionCount * 10.0f, param.maxActionCount * 10.0f);

        float actionTime = 0.0f;
        float actionInterval = 0.0f;
        m_localPos = character.transform.localPosition;
        PlayLoop( CharaAnime.Wait);
        while(nowTime < waitTime
        &&    !RequestingAbort())
        {
            // An actionTime of zero means the last action has run its interval, so a new one is
            // picked. Each pick also shifts z through SetCurrentStateToOrder.
            if(actionTime == 0.0f)
            {
                switch( Random.Range( 0, 3))
                {
                    // 高速ターン
                    case 0:
                        {
                            // FastTurn runs for six animation lengths; for example, a 0.5 second
                            // clip gives 3 seconds. GladMute runs for four lengths, and Wait runs
                            // for a fixed 2 seconds.
                            actionInterval = animeManager.GetAnimeLength( CharaAnime.FastTurn) * 6.0f;
                            PlayLoop( CharaAnime.FastTurn);
                            SetCurrentStateToOrder( CharaAnime.FastTurn);
                        }
                        break;
                    // 喜ぶアニメーションに移行
                    case 1:
                        {
                            actionInterval = animeManager.GetAnimeLength( CharaAnime.GladMute) * 4.0f;
                            PlayLoop( CharaAnime.GladMute);
                            SetCurrentStateToOrder( CharaAnime.GladMute);
                        }
                        break;
                    // ぼーっとする
                    case 2:
                        {
                            actionInterval = 2.0f;
                            PlayLoop( CharaAnime.Wait);
                            SetCurrentStateToOrder( CharaAnime.Wait);
                        }
                        break;
                }
            }
            nowTime += Time.deltaTime;

            actionTime += Time.deltaTime;
            // Once the interval has passed, actionTime goes back to zero, so the next frame picks
            // a new action.
            if(actionInterval < actionTime)
            {
                actionTime = 0.0f;
            }

            yield return null;
        }

        m_Decoparts.RequestLockAnimation( true);
        // アニメーションが終了し、退室できるようになるまで待つ
        while(m_Decoparts.IsAnimating()
        ||    !m_Decoparts.CanExitRoom())
        {
            yield return null;
        }

        playing = false;
        m_Decoparts.SetLight( false);
        m_Decoparts.SetSmog( false);

        // 戸を開ける
        m_Decoparts.OpenDoor();

        // 逆順で戸の外へ移動する
        thresholdPositions.Reverse();
        GotoRunningLinerNoNormalize( thresholdPositions.ToArray());
        yield return null;
        toDoorPositions.Reverse();
        GotoRunningLinerNoNormalize( toDoorPositions.ToArray());
        yield return null;

        // 入ってきた位置まで移動しなおす
        GotoRunningLinerNoNormalize( m_EntryPos);
        yield return null;
        SetNormalizePosition();

        // 戸を閉じる
        m_Decoparts.CloseDoor();
        m_Decoparts.RequestLockAnimation( false);

        // 喜ぶアニメーションに移行
        switch(Random.Range( 0, 4))
        {
            case 0:
                {
                    PlayAnimeAsync( CharaAnime.Glad, false);
                    yield return null;
                }
                break;
            case 1:
                {
                    PlayAnimeAsync( CharaAnime.FarmCare, false);
                    yield return null;
                }
                break;
            case 2:
                {
                    PlayAnimeAsync( CharaAnime.Tumble, false);
                    yield return null;

                    PlayAnimeAsync( CharaAnime.Surprise, false);
                    yield return null;
                }
                break;
        }
    }

    /// <summary>
    /// 屋台の上に飛び乗って走り回るモード
    /// </summary>
    IEnumerator _RigingMode()
    {
        FrenchShop.Riding param = m_Param.ridingParams;

        Vector3 entryPosition = m_Param.entryPoint;
        List<Vector3> landingPositions = param.landingPoints;
        List<Vector3> runPositions = param.runPoints;

        // 影を消す
        HideShadow();

        // Each landing point is one jump from the current position. This code reads the count of
        // landing points with no check; the last point is where the character jumps down from.
        for( int i = 0; i < landingPositions.Count; ++i)
        {
            Vector3 landingPosition = landingPositions[i];

            Vector3 basePosition = GetPosition();
            // The quadratic curve's control point is the midpoint raised by twice
            // Character.JumpVector, which gives the jump its arc.
            Bezier2 bezier = new Bezier2( basePosition, (basePosition + landingPosition) * 0.5f + Character.JumpVector * 2, landingPosition);
            // Facing comes from the jump's direction: rising x gives BACK, otherwise FRONT, and
            // rising y gives LEFT, otherwise RIGHT. It is set again after Jump1, before Jump2
            // plays.
            character.Direction = (basePosition.x < landingPosition.x ? Character.DIRECTION.BACK : Character.DIRECTION.FRONT) | (basePosition.y < landingPosition.y ? Character.DIRECTION.LEFT : Character.DIRECTION.RIGHT);
            PlayAnimeAsync( CharaAnime.Jump1, false);
            yield return null;
            character.Direction = (basePosition.x < landingPosition.x ? Character.DIRECTION.BACK : Character.DIRECTION.FRONT) | (basePosition.y < landingPosition.y ? Character.DIRECTION.LEFT : Character.DIRECTION.RIGHT);
            animeManager.Play( CharaAnime.Jump2, null, false);
            float limit = animeManager.GetAnimeLength( CharaAnime.Jump2);
            float endTime = limit;
            // Moves along the curve for the Jump2 clip's length. The loop stops short of t = 1, so
            // the next line snaps the character onto the landing point.
            for( float t = 0; t < limit; t += Time.deltaTime)
            {
                SetPosition( bezier.GetPointAtTime( t / endTime));
                yield return null;
            }
            SetPosition( bezier.GetPointAtTime( 1.0f));

            // 屋台の上にいるので、座るアニメーションへ
            animeManager.PlayLoop( CharaAnime.HalfSitting, false);
            yield return null;

            yield return new WaitForSeconds( 0.2f);
        }

        // The int Random.Range excludes the maximum, so the number of laps runs from
        // minActionCount to maxActionCount - 1. If both are equal there are no laps.
        int count = Random.Range( param.minActionCount, param.maxActionCount);
        for( int i = 0; i < count; ++i)
        {
            GotoRunningLinerNoNormalize( runPositions.ToArray());
            yield return null;
        }

        SetLookDirection( landingPositions[landingPositions.Count - 1]);
        GotoWalkLinerNoNormalize( landingPositions[landingPositions.Count - 1]);
        yield return null;

        Vector3 lastLandingPoint = landingPositions[landingPositions.Count - 1];

        // ジャンプして地上に降りる
        Bezier2 endBezier = new Bezier2( lastLandingPoint, (lastLandingPoint + entryPosition) * 0.5f + Character.JumpVector * 2, entryPosition);
        // The comparison is the reverse of the upward jumps but gives the same rule: facing points
        // from the last landing point toward the entry point.
        character.Direction = (entryPosition.x < lastLandingPoint.x ? Character.DIRECTION.FRONT : Character.DIRECTION.BACK) | (entryPosition.y < lastLandingPoint.y ? Character.DIRECTION.RIGHT : Character.DIRECTION.LEFT);
        PlayAnimeAsync( CharaAnime.Jump1, false);
        yield return null;
        character.Direction = (entryPosition.x < lastLandingPoint.x ? Character.DIRECTION.FRONT : Character.DIRECTION.BACK) | (entryPosition.y < lastLandingPoint.y ? Character.DIRECTION.RIGHT : Character.DIRECTION.LEFT);
        animeManager.Play( CharaAnime.Jump2, null, false);
        float endLimit = animeManager.GetAnimeLength( CharaAnime.Jump2);
        float endEndTime = endLimit;
        for( float t = 0; t < endLimit; t += Time.deltaTime)
        {
            SetPosition( endBezier.GetPointAtTime( t / endEndTime));
            yield return null;
        }

        // Snaps to the entry point, since the curve loop never reaches its end.
        SetPosition( entryPosition);

        // 着地する
        PlayAnimeAsync( CharaAnime.Jump3, false);
        yield return null;

        // 転ぶ
        int dizzyCount = Random.Range( 0, 3);
        for( int i = 0; i < dizzyCount; ++i)
        {
            animeManager.Play( CharaAnime.Tumble1, null, false);
            WaitForSecond( Random.Range( 1.0f, 2.0f));
            yield return null;
            PlayAnimeAsync( CharaAnime.Tumble2, false);
            yield return null;
        }

        yield return null;
    }

}
