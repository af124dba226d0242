/*
 * Drives a character along a straight water slide decoration. It walks, runs or jumps along the
 * decoration's route points up to the top, can wait there, then slides down sitting. At the end it
 * either hands off to the GotoDecoparts state or jumps down to the entry point. DecopartsRoutine
 * is the main coroutine and calls _GoRoutes for each leg; _GoRoutes reports where it stopped by
 * setting the exit or slideTurn fields. beforeActionType is shared between legs, so the sit-down,
 * sound and stand-up transitions happen only when the kind of movement changes. OnFinished resets
 * the rotation, releases the decoration and clears the standBy flag on each slide route.
 */
using UnityEngine;
using System.Collections;
using ActionType = WaterSlideStraight.ActionType;

//! 直線型ウォータースライダー
public class CharacterState_Decoparts_WaterSlideStraight : CharacterState_DecopartsBase
{
    WaterSlideStraight.RoutineParam m_Param = null;
    WaterSlideStraight m_Decoparts = null;
    /// <summary>
    /// Holds the kind of the last completed route segment and carries over between _GoRoutes calls.
    /// Its JUMP start value means a jump on the very first segment gets no extra offset.
    /// </summary>
    ActionType beforeActionType = ActionType.JUMP;   //< 移動条件の調整用
    ActionType convertType = ActionType.SLIDE;       //< 移動条件を変換する場合

    /// <summary>
    /// Set by _GoRoutes when it reaches a route marked end. DecopartsRoutine uses it to choose the
    /// jump-down exit over the hand-off to GotoDecoparts.
    /// </summary>
    public bool exit = false;                 //< 退場移動に切り替え
    /// <summary>
    /// Set by _GoRoutes when it stops at a route marked slidePoint, and cleared by DecopartsRoutine
    /// once the top-of-slide sequence begins.
    /// </summary>
    public bool slideTurn = false;            //< 頂上移動に切り替え
    public bool standBy = false;              //< すべって待機だったら

    //! コンストラクタ
    public
    CharacterState_Decoparts_WaterSlideStraight
    (
        Character chara,
        CharacterAnimeManager anime,
        object param,
        bool resume
    )
    : base(chara, anime, CharacterState.Decoparts_WaterSlideStraight)
    {
    }

    //! 終了処理
    public override void OnFinished()
    {
        base.OnFinished();

        // 向き調整
        SetRotate(0);

        // m_Param is only set inside DecopartsRoutine, so a state that finishes before its routine
        // ran leaves the decoration and the slide routes untouched.
        if (decoparts != null && m_Param != null)
        {
            ((WaterSlideStraight)decoparts).Finish(m_Param.useFlag);
        }

        if (m_Param != null)
        {
            for (int i = 0 ; i < m_Param.slide.Length ; i ++)
            {
                // Clears the per-route standBy flag on every slide segment, so these flags do not
                // stay set after this character leaves.
                m_Param.slide[i].standBy = false;
            }
        }
    }
    
    //! 画面中央に移動完了時の処理
    protected override
    System.Collections.IEnumerator
    OnDecopartsMoving()
    {
        // 影は戻す
        RestoreShadow();

        // 向き調整
        SetRotate(0);

        // 影は表示
        this.animeManager.SetActiveShadow(true);

        // Returns the base class enumerator itself, so the base moving sequence runs right after
        // the shadow and rotation have been reset.
        return base.OnDecopartsMoving();
    }

    //! メイン処理
    protected override
    System.Collections.IEnumerator
    DecopartsRoutine
    (
        object param_,
        bool    resumed
    )
    {
        // パラメータを取り出してセット
        m_Decoparts = (WaterSlideStraight)decoparts;
        // Both casts expect the water slide's own types; any other decoration or parameter object
        // throws InvalidCastException here.
        m_Param     = (WaterSlideStraight.RoutineParam)param_;

        // ここから移動開始
        RunAsyncAndBlockedResume(_GoRoutes(m_Param.routes));
        // _GoRoutes climbs and stops at the first route marked slidePoint or end, setting
        // slideTurn or exit; if neither flag appears it walks every route.
        yield return null;

        // 頂上演出あり？
        if (!RequestingAbort())
        {
            // This whole block is skipped when an abort was requested during the climb. Inside it,
            // the top sequence runs only if the climb stopped at the slide point.
            if (slideTurn)
            {
                slideTurn = false;

                // 昇りならあわてさせる
                RunAsyncAndBlockedResume(_WaitRoutes(m_Param.routes));
                // The character fidgets at the top until _WaitRoutes ends. That happens when the
                // decoration no longer reports these routes as standing by, or when the shared
                // timer reaches waitTime.
                yield return null;

                // 立ち待機
                this.animeManager.PlayLoop(CharaAnime.Wait, false);

                // 最頂上待機
                yield return new WaitForSeconds(m_Decoparts.waitTimeOnTop);
                yield return null;

                // 滑り移動開始
                RunAsyncAndBlockedResume(_GoRoutes(m_Param.slide));

                var directionOnTop = character.Direction;
                character.Direction = directionOnTop;
                yield return null;
            }

            // Reached with exit still false when no leg hit an end route. The character is sent to
            // the GotoDecoparts state and Exit is called before the celebration below.
            if (!exit)
            {
                // 移動完了まで呼ぶ
                character.ChangeState
                    (
                     CharacterState.GotoDecoparts,
                     new CharacterState_GotoDecoparts.TargetParam(objManager, null),
                     false
                    );
                yield return null;

                // 退場
                Exit();
                yield return null;
            }

            // 演出待機する前に影OFF
            this.animeManager.SetActiveShadow(false);
            {
                // Random.Range with int arguments excludes the upper bound, so this picks 0 or 1.
                // That gives Glad and FarmCare an even chance, each played with a count of 2.
                switch (Random.Range (0, 2))
                {
                    case 0: PlayAnimeAsync(CharaAnime.Glad, 2);         yield return null; break;
                    default:PlayAnimeAsync(CharaAnime.FarmCare, 2);     yield return null; break;
                }
            }

            // 退場
            if (exit)
            {
                // 最後に影ON
                this.animeManager.SetActiveShadow(true);

                // entryPointに対して視線を向ける
                SetLookDirection(m_Param.entryPoint);

                // 地面の退場地点に降りる
                // ジャンプで移動
                PlayJumpMotionAsync(m_Param.entryPoint, DEFAULT_JUMP_SPEED, DEFAULT_JUMP_HEIGHT);
                // Runs only when a route ended the run: the shadow comes back, the character faces
                // the entry point and jumps down to it at the default speed and height.
                yield return null;
            }
        }
    }

    //! トップで待機アニメーション専用
    IEnumerator _WaitRoutes(WaterSlideStraight.Route[] routes)
    {
        // こちらも本体の待機合わせる
        float n_time = m_Param.timer;
        // n_time starts from the routine parameter's timer, so time already counted there shortens
        // the wait. The loop ends once n_time reaches the decoration's waitTime.
        float p_time = m_Decoparts.waitTime;
        float interval = m_Decoparts.GetStartTimer(routes);
        float actionTime = 0;

        // Chosen once per call from 0, 1 or 2. Two of the three values give Left with Glad and one
        // gives Right with FarmCare, so Left with Glad comes up about two thirds of the time.
        int type = UnityEngine.Random.Range(0, 3);
        while
        (
            m_Decoparts.CharacterStandBy(routes) &&
            n_time < p_time
        )
        {
            // The animation starts only while actionTime is zero, which is the first frame and
            // again each time the interval below elapses.
            if (actionTime == 0)
            {
                switch (type)
                {
                    case 0:
                    case 1:
                        character.Direction = global::Character.DIRECTION.Left; animeManager.PlayLoop(CharaAnime.Glad, false);
                        break;
                    case 2:
                        character.Direction = global::Character.DIRECTION.Right; animeManager.PlayLoop(CharaAnime.FarmCare, false);
                        break;
                }
            }

            n_time += UnityEngine.Time.deltaTime;
            actionTime += UnityEngine.Time.deltaTime;

            // はしゃぎ終わったら
            if (interval < actionTime)
            {
                // Resetting here restarts the chosen animation on the next frame. For example,
                // with an interval of 1.5 it replays roughly every 1.5 seconds, counted in whole
                // frames.
                actionTime = 0;
            }

            yield return null;
        }

        yield return null;

        yield break;
    }

    //! 順方向の移動処理
    IEnumerator _GoRoutes(WaterSlideStraight.Route[] routes, bool reverse = false)
    {
        // Each segment moves from wherever the character currently is to the route point plus the
        // decoration's baseOffset, so segments chain without a stored start position.
        for (int i = 0 ; i < routes.Length; i ++)
        {
            var route = routes[i];

            Vector3 fromPosition    = GetPosition();
            Vector3 toPosition      = route.p + m_Decoparts.baseOffset;
            // The rotation is mirrored when the decoration is turned; for example, a route value
            // of 15 becomes -15.
            float   charaRotate     = (!decoparts.IsTurned())?route.charaRotate:-route.charaRotate;
            float   moveSpeed       = character.WalkSpeed;
            CharaAnime animeType    = CharaAnime.Walk;
            ActionType moveType     = route.actionType;
            bool    skipAnimation   = false;

            // Adds a single frame's deltaTime to the route's startTimer as the segment begins.
            route.startTimer += UnityEngine.Time.deltaTime;

            // Jumps use the inverted vertical facing of _GetJumpDirection; every other movement
            // uses _GetDirection.
            if (moveType != ActionType.JUMP)
            {
                character.Direction = _GetDirection(fromPosition, toPosition);
            }
            else
            {
                character.Direction = _GetJumpDirection(fromPosition, toPosition);
            }

            switch (moveType)
            {
                case ActionType.WALK:
                    break;
                case ActionType.RUN:
                    // Run speed is the character's running speed scaled by the route; for example,
                    // 2.0 × 1.5 gives 3.0 units per second.
                    moveSpeed   = character.RunningSpeed * route.runningSpeed;
                    animeType   = CharaAnime.Run;
                    break;
                case ActionType.JUMP:
                    // A jump that follows a non-jump segment lands on the target plus the
                    // turn-adjusted jumpOffset. A jump right after another jump lands exactly on
                    // the target.
                    Vector3 jOffset = (
                                        beforeActionType == ActionType.JUMP
                                      )?(Vector3.zero):(m_Decoparts.RevisionTurn(m_Decoparts.jumpOffset));
                    PlayJumpMotionAsync(toPosition+jOffset, m_Decoparts.jumpSpeed, DEFAULT_JUMP_HEIGHT);
                    yield return null;
                    skipAnimation = true;
                    break;
                case ActionType.SLIDE:
                    {
                        // True only on the first slide segment of a run of slides, so the slide
                        // sound plays once per run.
                        bool soundPlaying = (beforeActionType != ActionType.SLIDE);

                        // Sitting down and hiding the shadow happen only when entering the slide
                        // from another kind of movement. Consecutive slide segments go straight to
                        // the sitting glide.
                        if (
                            beforeActionType != ActionType.SLIDE
                        )
                        {
                            // 影OFF
                            this.animeManager.SetActiveShadow(false);

                            // 1回座る
                            PlayAnimeAndTransformAsync
                                (
                                 CharaAnime.Sitdown,
                                 fromPosition + m_Decoparts.RevisionTurn(m_Decoparts.sitdownOffset),
                                 charaRotate,
                                 m_Decoparts.sitdownTime
                                );
                            yield return null;
                        }

                        // さすがにSEはここに入れたくないの
                        PlayAnimeAndTransformAsync
                            (
                             CharaAnime.Sit,
                             toPosition + m_Decoparts.RevisionTurn(m_Decoparts.sitdownOffset),
                             charaRotate,
                             ((Vector2)(toPosition - fromPosition)).magnitude / route.slideSpeed
                            );

                        // The glide above lasts the 2D distance divided by the route's slideSpeed;
                        // for example, 3 units at 6 per second takes 0.5 s. A ripple is spawned
                        // only if the route has one.
                        _RippleAnimation(GetPosition(), route.ripple);

                        if (soundPlaying)
                        {
                            soundPlaying = false; m_Decoparts.PlaySE();
                        }

                        yield return null;
                    }
                    skipAnimation = true;
                    break;
            }

            // For walk and run segments that follow a slide, the character is first stood up from
            // the sitting pose and its shadow is turned back on.
            if (!skipAnimation)
            {
                if (beforeActionType == ActionType.SLIDE)
                {
                    // 座り状態から立たせる
                    this.animeManager.SetFrame(CharaAnime.Situp, 1);
                    yield return null;

                    // 影ON
                    this.animeManager.SetActiveShadow(true);
                }

                // 接水済みだったら
                if (route.swimGrounded)
                {
                    _RippleAnimation(GetPosition(), route.ripple);
                }

                // Running loops its animation for the whole move, while walking plays it once.
                // Both last the XY distance divided by the speed, so z does not affect timing.
                if (animeType == CharaAnime.Run)
                {
                    PlayLoopAnimeAndTransformAsync
                        (
                         animeType,
                         toPosition,
                         charaRotate,
                         ((Vector2)(toPosition - fromPosition)).magnitude / moveSpeed
                        );
                }
                else
                {
                    PlayAnimeAndTransformAsync
                        (
                         animeType,
                         toPosition,
                         charaRotate,
                         ((Vector2)(toPosition - fromPosition)).magnitude / moveSpeed
                        );
                }
                yield return null;
            }

            // 頂上ポイント
            if (route.slidePoint)
            {
                // Leaves before beforeActionType is updated, so the next leg still sees the kind
                // of segment that came before the slide point.
                slideTurn = true;
                yield break;
            }

            if (route.end)
            {
                // Marks the exit and stops; any routes listed after an end route are never walked.
                exit = true;
                yield break;
            }

            beforeActionType = moveType;
        }

        // 念のため
        this.animeManager.SetActiveShadow(true);

        yield break;
    }

    //! 通常移動の方向取得関数
    Character.DIRECTION _GetDirection(Vector3 from, Vector3 to)
    {
        // Combines a horizontal flag and a vertical flag with bitwise OR. Up wins unless the
        // target is more than 0.3 below: from.y 1.0 to to.y 0.8 gives Up, while to.y 0.5 gives
        // Down.
        Character.DIRECTION dir =
            (
                (from.x < to.x)?Character.DIRECTION.Right:Character.DIRECTION.Left
            )|
            (
                (from.y < to.y + 0.3f)?Character.DIRECTION.Up:Character.DIRECTION.Down
            );

        return dir;
    }

    //! ジャンプ時の方向取得関数
    Character.DIRECTION _GetJumpDirection(Vector3 from, Vector3 to)
    {
        // Uses the same test as _GetDirection with Up and Down swapped, so jumping to a target
        // that is level or higher faces Down.
        Character.DIRECTION dir =
            (
                (from.x < to.x)?Character.DIRECTION.Right:Character.DIRECTION.Left
            )|
            (
                (from.y < to.y + 0.3f)?Character.DIRECTION.Down:Character.DIRECTION.Up
            );

        return dir;
    }

    //! パーティクル再生演出
    void _RippleAnimation(Vector3 point, GameObject go)
    {
        // A route without a ripple prefab spawns nothing. Otherwise a copy is placed at the point
        // with no rotation, parented under effectRoot and activated.
        if (go != null)
        {
            var ripple = Object.Instantiate(go);
            ripple.transform.position = point;
            ripple.transform.rotation = Quaternion.identity;
            ripple.SetParent(m_Decoparts.effectRoot);
            ripple.SetActive(true);
        }
    }
}
