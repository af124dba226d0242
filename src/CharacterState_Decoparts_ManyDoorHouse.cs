/*
 * Runs a character through a ManyDoorHouse decoration as a scripted sequence of Route steps.
 * DecopartsRoutine runs to the entry point and waits WaitTimeOnTop seconds. It then plays
 * StartRoute and, unless an abort is requested, ReverseRoute through _GoRoute, which opens and
 * closes doors and windows around each step and moves the character according to the step's
 * ActionState. A step marked end sets the shared exit flag: with it the routine plays a random
 * animation and walks to EndPoint, and without it the character is sent to another decoration via
 * GotoDecoparts. Shutdown restores shadow and rotation and either calls Finish with useFlag and
 * index or stops the decoration with KillPlay.
 */
using System.Collections;
using UnityEngine;

/// <summary>
/// 所属する施設の行動
/// </summary>
[System.Serializable]
public class CharacterState_Decoparts_ManyDoorHouse : CharacterState_DecopartsBase
{
    private ManyDoorHouse m_Decoparts;

    private ManyDoorHouse.RoutineParam m_Param;

    /// <summary>
    /// _GoRoute sets this when it reaches a step with end, and DecopartsRoutine clears it before
    /// the exit animation. It is not reset between StartRoute and ReverseRoute, so an end step in
    /// either route selects the exit branch.
    /// </summary>
    private bool exit;//抜ける判定

    // 複数扉の民家ステート
    public CharacterState_Decoparts_ManyDoorHouse(
        Character chara,
        CharacterAnimeManager anime,
        object param,
        bool resume)
        : base(chara, anime, CharacterState.Decoparts_ManyDoorHouse)
    {
    }

    public override void OnFinished()
    {
        RestoreShadow();

        base.OnFinished();

        SetRotate(0f);

        // m_Param stays null until DecopartsRoutine starts, so Finish is only called once a visit
        // has begun.
        if(decoparts != null && m_Param != null)
        {
            ((ManyDoorHouse)decoparts).Finish(m_Param.useFlag, m_Param.index);
        }
    }

    /// <summary>
    /// This method contains no yield, so its body runs as soon as it is called; only the base
    /// enumerator it returns is iterated later.
    /// </summary>
    protected override IEnumerator OnDecopartsMoving()
    {
        RestoreShadow();

        SetRotate(0f);

        // キャラクター影を有効にする
        animeManager.SetActiveShadow(true);

        if (decoparts != null)
        {
            ((ManyDoorHouse)decoparts).KillPlay();
        }

        return base.OnDecopartsMoving();
    }

    /// <summary>
    /// デコパーツの挙動
    /// </summary>
    protected override IEnumerator DecopartsRoutine(object param_, bool resumed)
    {
        m_Decoparts = (ManyDoorHouse)decoparts;

        m_Param = (ManyDoorHouse.RoutineParam)param_;

        // EntryPoint and EndPoint are offsets from the decoration's local position, while
        // Route.Point values are used as given.
        Vector3 entryPoint = m_Decoparts.transform.localPosition + m_Param.EntryPoint;

        Vector3 endPoint = m_Decoparts.transform.localPosition + m_Param.EndPoint;

        GotoRunningLiner(entryPoint, false, true);

        animeManager.PlayLoop(CharaAnime.Wait, false);

        yield return new WaitForSeconds(m_Decoparts.WaitTimeOnTop);

        //ここでルート移動
        RunAsyncAndBlockedResume(_GoRoute(m_Param.StartRoute, false));

        yield return null;

        //処理が途中で中断されてなければ
        if (!RequestingAbort())
        {
            RunAsyncAndBlockedResume(_GoRoute(m_Param.ReverseRoute, false));

            yield return null;

            // No end step was reached in either route. The character is handed to the
            // GotoDecoparts state with objManager as target, and this routine then ends its own
            // visit with Exit.
            if (!exit)
            {
                // 指定のデコパートに行く
                character.ChangeState(
                    CharacterState.GotoDecoparts,
                    new CharacterState_GotoDecoparts.TargetParam(objManager, null),
                    false);

                yield return null;

                // 指定のデコパートを終了する
                Exit();

                yield return null;
            }

            if (exit)
            {
                exit = false;
                //ランダムで一つアニメーションさせてから行動を終了させる
                RunAsyncAndBlockedResume(_RandomAnimation());

                yield return null;

                //見る
                SetLookDirection(endPoint);

                //次の行動先へ歩いて行く
                base.GotoWalkLiner(endPoint);

                yield return null;

            }
        }
    }

    //ルートを指定して移動する
    private IEnumerator _GoRoute(ManyDoorHouse.Route[] pRoutes, bool reverse = false)
    {
        //指定ルートの移動
        for (int index = 0; index < pRoutes.Length; index++)
        {
            ManyDoorHouse.Route route = pRoutes[index];

            ManyDoorHouse.ActionState state = route.State;

            // Each step starts from wherever the previous step left the character, so a step's
            // motion depends on the one before it.
            Vector3 fromPosition = GetPosition();

            Vector3 toPosition = route.Point;

            CharaAnime baseAnime = CharaAnime.Run;

            bool afterMove = true;

            #region 移動前の処理

            //方向を向かせる
            character.Direction = _GetDirection(fromPosition, toPosition);

            //前向き指定
            if (route.IsSetFront)
            {
                // IsSetFront overrides the direction computed from the positions with a
                // front-facing one mirrored by IsTurned.
                character.Direction = m_Decoparts.IsTurned() ? Character.DIRECTION.FrontRight : Character.DIRECTION.FrontLeft;
                yield return null;
            }

            //扉関係処理
            if (route.DoorOpen)
            {
                m_Decoparts.DoorEvents(route.DoorIndex, false);
                yield return null;
            }

            if (route.AnimeDoorOpen)
            {
                // The opening wait runs only while the door at DoorIndex reports CLOSE.
                // _SimpleWait holds for twice the clip length, so a 0.5 s clip waits 1 s.
                float _time = m_Decoparts.GetAnimationClip(route.DoorIndex, false);
                if (m_Decoparts.GetCurrentDoor(route.DoorIndex).DoorState == ManyDoorHouse.Door.State.CLOSE)
                {
                    m_Decoparts.DoorAnimeEvents(route.DoorIndex, false);

                    RunAsyncAndBlockedResume(_SimpleWait(_time));
                }
                yield return null;
            }

            //窓関係処理
            if (route.AnimeWindowOpen)
            {
                float _time = m_Decoparts.GetAnimationWindowClip(route.DoorIndex, false);
                // The window animation is also gated on the DoorState of the door at the same
                // DoorIndex.
                if (m_Decoparts.GetCurrentDoor(route.DoorIndex).DoorState == ManyDoorHouse.Door.State.CLOSE)
                {
                    m_Decoparts.WindowAnimeEvents(route.DoorIndex, false);

                    RunAsyncAndBlockedResume(_SimpleWait(_time));
                }
                yield return null;
            }

            //アニメーションで扉が開かない場合は光を照らす
            if (!m_Decoparts.UseAnimationDoor)
            {
                // LightUp runs on every step while UseAnimationDoor is false, whatever the step's
                // door flags.
                m_Decoparts.LightUp();
            }
            #endregion

            yield return null;

            #region 移動する処理

            switch (state)
            {
                case ManyDoorHouse.ActionState.RUN:
                case ManyDoorHouse.ActionState.CRAWL:
                case ManyDoorHouse.ActionState.WALK:

                    if (state == ManyDoorHouse.ActionState.CRAWL)
                    {
                        // Crawling picks the side animation only when Direction equals Left or
                        // Right exactly. RUN keeps the default Run animation.
                        baseAnime = character.Direction == Character.DIRECTION.Left || character.Direction == Character.DIRECTION.Right ? CharaAnime.CrawlLeft : CharaAnime.CrawlFront;
                    }
                    else if (state == ManyDoorHouse.ActionState.WALK)
                    {
                        baseAnime = CharaAnime.Walk;
                    }

                    animeManager.PlayLoop(baseAnime);

                    float _now = 0f;

                    float _limit = route.ReachTime;

                    while (_now < _limit)
                    {
                        _now += Time.deltaTime;

                        //線形補間移動
                        Vector3 _pos = Vector3.Lerp(fromPosition, toPosition, _now / _limit);

                        // Vector3.Lerp clamps its factor to 0..1, so the last frame lands on
                        // toPosition even when _now overshoots. With ReachTime 1 and 0.4 s frames
                        // the factors are 0.4, 0.8 and 1.2, the last clamped to 1. A ReachTime of
                        // 0 or less skips the loop and leaves the character at fromPosition.
                        SetPosition(_pos);

                        yield return null;
                    }

                    yield return null;
                    break;

                case ManyDoorHouse.ActionState.SIT:
                case ManyDoorHouse.ActionState.OUTSIDE_SIT:
                    baseAnime = CharaAnime.Sit;
                    animeManager.PlayLoop(baseAnime);
                    // Sitting and ACTION steps stay in place for GetPlayTime seconds, blocking
                    // until the helper coroutine completes.
                    RunAsyncAndBlockedResume(_SitAction(m_Decoparts.GetPlayTime(), baseAnime));
                    yield return null;
                    break;

                case ManyDoorHouse.ActionState.ACTION:
                    baseAnime = CharaAnime.Wait;
                    animeManager.PlayLoop(baseAnime);
                    RunAsyncAndBlockedResume(_WaitAction(m_Decoparts.GetPlayTime()));
                    yield return null;
                    break;

                case ManyDoorHouse.ActionState.NORMAL_JUMP:

                    Vector3 _Offset = Vector3.zero;

                    // The jump motion is handed to PlayJumpMotionAsync. afterMove is cleared so
                    // the door and window closing below is skipped for this step.
                    PlayJumpMotionAsync(toPosition + _Offset, route.JumpSpeed);

                    yield return null;

                    afterMove = false;

                    break;

                case ManyDoorHouse.ActionState.SLEEP:

                    // Unlike _GetDirection, the vertical part picks FrontLeft when the target is
                    // not more than 0.3 below, and BackLeft otherwise.
                    Character.DIRECTION sitDirection =
                        ((fromPosition.x < toPosition.x) ? Character.DIRECTION.FrontRight : Character.DIRECTION.FrontLeft) |
                        ((fromPosition.y < toPosition.y + .3f) ? Character.DIRECTION.FrontLeft : Character.DIRECTION.BackLeft);

                    character.Direction = sitDirection;

                    animeManager.Play(CharaAnime.SleepBegin);

                    float t = 0f;

                    while (t < route.ReachTime)
                    {
                        t += Time.deltaTime;

                        SetPosition(Vector3.Lerp(fromPosition, toPosition, t / route.ReachTime));

                        yield return null;
                    }

                    animeManager.PlayLoop(CharaAnime.Sleeping);

                    SetPosition(toPosition);

                    WaitForSecondWithRequestingAbort(m_Decoparts.GetPlayTime());

                    yield return null;

                    yield return null;

                    afterMove = false;

                    break;

                case ManyDoorHouse.ActionState.JUMP:
                    Vector3 jOffset = m_Decoparts.JumpOffset;


                    // Builds a quadratic Bezier whose control point is the midpoint of the two
                    // positions plus half of JumpOffset, raised by twice JumpVector. From (0,0,0)
                    // to (4,0,0) with JumpOffset (0,2,0), the control point is (2,1,0) + 2 ×
                    // JumpVector.
                    Bezier2 bezier = new Bezier2(
                    fromPosition,
                    (fromPosition + toPosition + jOffset) * .5f + Character.JumpVector * 2f,
                    toPosition);

                    character.Direction = m_Decoparts.IsTurned() ? Character.DIRECTION.Left : Character.DIRECTION.Right;

                    animeManager.Play(CharaAnime.Jump1);

                    // Waits for the take-off animation to finish before the character starts
                    // moving along the curve.
                    while (animeManager.IsPlaying())
                    {
                        yield return null;
                    }

                    animeManager.PlayLoop(CharaAnime.JumpThrough);

                    animeManager.SetActiveShadow(false);

                    {
                        // The flight lasts exactly one length of the JumpThrough animation, with
                        // the shadow hidden throughout.
                        float time = animeManager.GetAnimeLength(CharaAnime.JumpThrough);

                        {
                            float timeElapsed = 0f;

                            while (timeElapsed < time)
                            {
                                float timeRate = Mathf.Clamp01(timeElapsed / time);

                                Vector3 point = bezier.GetPointAtTime(timeRate);

                                SetPosition(point);

                                timeElapsed += Time.deltaTime;

                                yield return null;
                            }
                        }
                    }

                    // The loop stops before its factor reaches 1, so the character is placed on
                    // the end point explicitly before landing.
                    SetPosition(bezier.GetPointAtTime(1f));

                    animeManager.Play(CharaAnime.Jump3);

                    while (animeManager.IsPlaying())
                    {
                        yield return null;
                    }

                    animeManager.SetActiveShadow(true);

                    yield return null;

                    break;
            }

            #endregion

            #region 移動した後の処理

            // Closing events use the same DoorIndex as the opening ones. NORMAL_JUMP and SLEEP
            // steps skip them.
            if (afterMove)
            {
                if (route.DoorClose)
                {
                    m_Decoparts.DoorEvents(route.DoorIndex, true);
                    yield return null;
                }

                if (route.AnimeDoorClose)
                {
                    m_Decoparts.DoorAnimeEvents(route.DoorIndex, true);
                    yield return null;
                }

                if (route.AnimeWindowClose)
                {
                    m_Decoparts.WindowAnimeEvents(route.DoorIndex, true);
                    yield return null;
                }
            }
            #endregion

            //終了判定
            if (route.end)
            {
                // Stops this route at once, skipping any later steps in the array.
                exit = true;

                yield break;
            }
        }
    }

    /// <summary>
    /// 座標から方向を割り出す
    /// </summary>
    private Character.DIRECTION _GetDirection(Vector3 from, Vector3 to)
    {
        // The horizontal part comes from x, and the vertical part from y with 0.3 of slack,
        // combined with a bitwise OR. For example, from.y 1.0 and to.y 0.8 still satisfy 1.0 <
        // 1.1, so the target counts as upward and BackLeft is used.
        Character.DIRECTION direction =
                ((from.x < to.x) ? Character.DIRECTION.FrontRight : Character.DIRECTION.FrontLeft) |
                ((from.y < to.y + .3f) ? Character.DIRECTION.BackLeft : Character.DIRECTION.FrontLeft);

        return direction;
    }
    /// <summary>
    /// ランダムでモーション再生
    /// </summary>
    private IEnumerator _RandomAnimation()
    {
        // Random.Range with int bounds excludes 3, so each of the three animations has an equal
        // chance.
        switch (Random.Range(0, 3))
        {
            case 0:
                PlayAnimeAsync(CharaAnime.Glad);
                yield return null;
                break;
            case 1:
                PlayAnimeAsync(CharaAnime.FarmCare);
                yield return null;
                break;
            case 2:
                PlayAnimeAsync(CharaAnime.Surprise);
                yield return null;
                break;
        }
        yield return null;
    }
    /// <summary>
    /// 指定した時間立ち止まる
    /// </summary>
    private IEnumerator _SimpleWait(float time)
    {
        float _t = 0f;
        animeManager.PlayLoop(CharaAnime.Wait);
        // Loops Wait for twice the given time; the door and window opening steps use it to let
        // their clips play.
        while (_t < time * 2)
        {
            _t += Time.deltaTime;
            yield return null;
        }
    }
    /// <summary>
    /// 待機中の行動
    /// </summary>
    private IEnumerator _WaitAction(float pInterval)
    {
        float _playTime = pInterval;

        float _nowTime = 0f;

        float _actionTime = 0f;

        float _actionInterval = 0f;

        // Runs for pInterval seconds in total. Whenever _actionTime is 0, a new looping animation
        // is drawn from four and kept for four times its length. _actionTime then resets, and the
        // next frame draws again.
        while (_nowTime < _playTime)
        {
            if (_actionTime == 0f)
            {
                switch (Random.Range(0, 4))
                {
                    case 0:
                        _actionInterval = animeManager.GetAnimeLength(CharaAnime.FastTurn) * 4f;
                        animeManager.PlayLoop(CharaAnime.FastTurn);
                        break;

                    case 1:
                        _actionInterval = animeManager.GetAnimeLength(CharaAnime.SigPose) * 4f;
                        animeManager.PlayLoop(CharaAnime.SigPose);
                        break;

                    case 2:
                        _actionInterval = animeManager.GetAnimeLength(CharaAnime.FishingSuccess) * 4f;
                        animeManager.PlayLoop(CharaAnime.FishingSuccess);
                        break;

                    case 3:
                        _actionInterval = animeManager.GetAnimeLength(CharaAnime.Dance) * 4f;
                        animeManager.PlayLoop(CharaAnime.Dance);
                        break;

                    default:
                        break;
                }
            }

            _nowTime += Time.deltaTime;

            _actionTime += Time.deltaTime;

            if (_actionInterval < _actionTime)
            {
                _actionTime = 0f;
            }

            yield return null;
        }

        yield return null;
    }
    /// <summary>
    /// 椅子に座っている時間
    /// </summary>
    private IEnumerator _SitAction(float interval, CharaAnime pAnime)
    {
        float waitTime = interval;

        float nowTime = 0f;

        float defTime = 0f;

        // Waits interval seconds. defTime wraps to 0 each time it passes one length of the sit
        // animation.
        float defMotionTime = animeManager.GetAnimeLength(pAnime);
        while (nowTime < waitTime)
        {
            defTime += Time.deltaTime;

            nowTime += Time.deltaTime;

            if (defMotionTime < defTime)
            {
                defTime = 0f;
            }
            yield return null;
        }
    }
    /// <summary>
    /// When entering through a door the character faces back, toward the left if
    /// objManager.HasTurned and the right otherwise. When leaving it faces front toward the
    /// opposite side.
    /// </summary>
    private void UpdateCharacterDivision(bool IsEnteringRoom)
    {
        //扉から入室
        if (IsEnteringRoom)
        {
            character.SetBack();

            if (objManager.HasTurned)
            {
                character.SetLeft();
            }
            else
            {
                character.SetRight();
            }
        }
        //扉から退室
        else
        {
            character.SetFront();

            if (objManager.HasTurned)
            {
                character.SetRight();
            }
            else
            {
                character.SetLeft();
            }
        }
    }
}
