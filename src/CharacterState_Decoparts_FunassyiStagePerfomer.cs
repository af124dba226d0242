/*
 * Drives a character through an outdoor stage performance as one of several performers.
 * DecopartsRoutine registers the character with the stage. It then runs a wait phase (_Wait) and a
 * performance phase (_Performance), and repeats both while Encore has set the encore flag and no
 * abort is requested. The stage and the other performers steer this state from outside through
 * StartPerformance, which ends the wait, NotifyLeave, which breaks the performance off, Encore and
 * the public AbortPerformance field. PerformerState and QuitState are read back. The microphone
 * stand taken from the stage is handed back through _InactiveMicstand when the performance aborts
 * or ends, or when the decoration is moved.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 屋外ステージ　演奏者ステート.
/// </summary>
public class CharacterState_Decoparts_FunassyiStagePerfomer : CharacterState_DecopartsBase
{
    /// <summary>
    /// 演奏状態.
    /// </summary>
    public enum PerformState
    {
        /// <summary>
        /// The values are distinct single bits, but this class only ever assigns one state at a
        /// time and compares with ==.
        /// </summary>
        Wait = 1, /** 何もしていない.*/
        StartPerformance = 1 << 1, /** 演奏前.*/
        StandBy = 1 << 2, /** 開始位置まで移動してダッシュの準備中.*/
        NowPerformance = 1 << 3, /** 演奏中.*/
        EndPerformance = 1 << 4, /** 演奏が終わる.*/
        Move = 1 << 5, /** 指定位置まで移動中.*/
        Abort = 1 << 6, /** 中断.*/
    }

    private FunassyiStage stage; /** この状態で利用するデコレーション. */
    private FunassyiStage.RoutineParam param; /** デコレーションのパラメータ. */
    /// <summary>
    /// Handed out by stage.AssignPerformer; its index picks this character's start point, last
    /// point and per-performer animation arguments.
    /// </summary>
    private FunassyiStage.Performer performer; /** このキャラクターに与えられた演奏者のインスタンス.*/
    private FunassyiStage.Performance performance; /** このキャラクターに与えられた演奏.*/
    public PerformState PerformerState { get; private set; } /** 演奏者の状態.*/
    /// <summary>
    /// Public, and also set true here once the abort branch runs; the standby wait, the per-action
    /// loop and the abort check of _Performance all stop on it.
    /// </summary>
    public bool AbortPerformance; /** 中断されているかどうか*/
    /// <summary>
    /// Filled by NotifyLeave with the departing performer's character; once non-null, the current
    /// performance breaks off and this character faces the leaver while heartbroken.
    /// </summary>
    private Character leaveChara; /**　別にベースにいたはずのキャラクター.これが入ったら演奏離脱 */

    /// <summary>
    /// Set by Encore and cleared at the start of each _Performance, so only an Encore call made
    /// during the latest performance keeps DecopartsRoutine looping.
    /// </summary>
    private bool encore;

    /// <summary>
    /// Holds what stage.SetActiveMicstand returned; null means nothing is held, which makes
    /// _InactiveMicstand a no-op and lets it be called from several paths.
    /// </summary>
    private GameObject micstand;

    /// <summary>
    /// 演奏をスタートする.
    /// </summary>
    /// <param name="performance">Performance.</param>
    public void StartPerformance(FunassyiStage.Performance performance)
    {
        // Any state other than Wait or Move makes the loop in _Wait fail its condition on the next
        // check, which moves the routine on to _Performance.
        this.performance = performance;
        PerformerState = PerformState.StartPerformance;
    }

    /// <summary>
    /// 演奏から離脱.
    /// </summary>
    public void NotifyLeave(CharacterState_Decoparts_FunassyiStagePerfomer target)
    {
        leaveChara = target.character;
    }

    /// <summary>
    /// ステートを抜けるかどうか
    /// </summary>
    /// <value><c>true</c> if quit state; otherwise, <c>false</c>.</value>
    public bool QuitState { get; private set; }

    /// <summary>
    /// ベースキャラクター用ステートを生成する
    /// </summary>
    /// <param name="chara">Chara.</param>
    /// <param name="anime">Anime manager.</param>
    /// <param name="param">Parameter.</param>
    /// <param name="resume">If set to <c>true</c> resume.</param>
    public CharacterState_Decoparts_FunassyiStagePerfomer(Character chara, CharacterAnimeManager anime, object param, bool resume)
        : base(chara, anime, CharacterState.Decoparts_FunassyiStagePerfomer)
    {
    }

    /// <summary>
    /// ベースがバレた時等の処理.
    /// </summary>
    /// <returns>The decoparts moving.</returns>
    protected override IEnumerator OnDecopartsMoving()
    {
        // stage is only assigned inside DecopartsRoutine, so it is still null if the decoration
        // moves before the routine ran.
        if (stage != null)
        {
            stage.StopStageBGM();
        }
        _InactiveMicstand();
        PlayAngryOrHeartBrokenAnimeAsync();
        yield return null;
        RunAsyncAndBlockedResume(base.OnDecopartsMoving());
        yield return null;
    }

    /// <summary>
    /// デコレーションの用途そのものが終了したとき.
    /// </summary>
    public override void OnFinished()
    {
        // Raised before the slot is released; the release is skipped when stage was never
        // assigned.
        QuitState = true;
        if (stage != null)
        {
            _Release();
        }
        base.OnFinished();
    }

    /// <summary>
    /// 演奏用コルーチン
    /// </summary>
    /// <param name="_param">演奏用のパラメータ.</param>
    /// <param name="resumed">Decopartsがバレた時点でキャラクターがこのデコレーションを利用しているかどうか.</param>
    protected override IEnumerator DecopartsRoutine(object _param, bool resumed)
    {
        stage = (FunassyiStage)decoparts;
        param = (FunassyiStage.RoutineParam)_param;

        // 演奏の前に演奏者の存在を登録しておくことで必要な人だけが訪れるようにする.
        PerformerState = PerformState.Wait;
        // Registering before any waiting lets the stage count this character as a performer; a
        // null result means no performer slot was given.
        performer = stage.AssignPerformer(character, this);

        // 演奏者が確保できなかったらスマートでない.
        if (performer == null)
        {
            if (!RequestingAbort())
            {
                // このままだとデコレーションに居座る可能性がある.
                // GotoDecoparts に遷移したらこのコルーチンは終わるためこのデコレーションへの関与がなくなると考えている.
                ChangeState(CharacterState.GotoDecoparts,
                            new CharacterState_GotoDecoparts.TargetParam(objManager));
                yield return null;
            }
            // Both the no-slot path and the GotoDecoparts path end the current state here.
            QuitCurrentState(); // その「次」のステートへ移行する.
            yield return null;
        }
        // 行って待つの繰り返し
        do
        {
            // 演奏が始まるまで待つ.
            RunAsyncAndBlockedResume(_Wait());
            yield return null;

            // 演奏を行う.
            RunAsyncAndBlockedResume(_Performance());
            yield return null;

            // After an encore request the character runs the repeat route, returns to its wait
            // point and idles before the next round.
            if (encore == true)
            {
                GotoRunningLinerNoNormalize(TransformPoint(stage.perfomerRepeatRoute));
                yield return null;

                GotoRunningLinerNoNormalize(stage.GetPerformerWaitPoint(performer));
                yield return null;

                // 待機.
                PlayAnimeAsync(CharaAnime.FarmCare);
                yield return null;
            }

            _CheckFull(); // ステージが満杯なら移動を行う.
            yield return null;
        }
        while (encore == true && !RequestingAbort());
    }

    public void Encore()
    {
        encore = true;
    }

    /// <summary>
    /// 演奏者の後退判定.
    /// </summary>
    private void _CheckFull()
    {
        // When an abort is already requested, nothing is done here even if the stage is full.
        if (stage.FullPerformer(performer))
        {
            if (!RequestingAbort())
            {
                // このままだとデコレーションに居座る可能性がある.
                // GotoDecoparts に遷移したらこのコルーチンは終わるためこのデコレーションへの関与がなくなると考えている.
                ChangeState(CharacterState.GotoDecoparts,
                    new CharacterState_GotoDecoparts.TargetParam(objManager));
                QuitCurrentState(); // その「次」のステートへ移行する.
            }
        }
    }
    /// <summary>
    /// 演奏中の時間を管理.
    /// </summary>
    private IEnumerator _Performance()
    {
        //演奏しますフラグ
        encore = false;

        // ステージ入口まで移動.
        GotoRunningLinerNoNormalize(decoparts.TransformPoint(stage.perfomerInRoute), false, 1f);
        yield return null;

        // 演奏場所まで移動.
        int performerIndex = performer.index;
        // performance.startPoint is indexed by performer.index, so it needs an entry for every
        // index the stage hands out.
        GotoRunningLinerNoNormalize(TransformPoint(performance.startPoint[performerIndex]));
        yield return null;

        // 見物人の方を見て
        // うずうずする.
        // 時間が来るまで待つ.(必ず左)
        SetLookDirection(stage.GetVisitorCenter());

        // Captured once after facing the visitors; each action later calls
        // SetLeftOrRight(visitorIsLeft ^ pa.left), so with visitors on the left (true) an action
        // with left true faces right (false).
        bool visitorIsLeft = Character.IsLeft(character.Direction);

        // 待機状態で待つ.
        PlayLoop(CharaAnime.Wait);
        PerformerState = PerformState.StandBy;

        // 前の演奏が終わるまでまつ.
        stage.EntryPerformer = false;
        _ActiveMicstand();

        // Waits frame by frame until every performer stands by; an abort, a leaver or
        // AbortPerformance also end the wait, and those cases are caught by the abort check at the
        // top of the loop below.
        while (!stage.IsAllStandby() && !RequestingAbort() && leaveChara == null && !AbortPerformance)
        {
            yield return null;
        }

        // 次の瞬間から演奏時.
        yield return null;
        // A one second pause separates the end of standby from the first action and the start of
        // the BGM.
        WaitAsync(1.0f);
        yield return null;

        bool isSinger = stage.IsSinger(performer);

        // 演奏者の演奏アニメ.
        int actionIndex = 0;

        // Starts at -1 while the first actions play and is incremented on each wrap of the action
        // list.
        int loopCount = -1;
        List<FunassyiStage.PerformerAction> actions = isSinger ? performance.singerFirstActions : performance.firstActions;
        stage.PlayStageBGM();
        PerformerState = PerformState.NowPerformance;
        while (true)
        {
            // 誰か一人でも離脱していたら.
            if (leaveChara != null || AbortPerformance || RequestingAbort())
            {
                // 離脱.
                if (RequestingAbort())
                {
                    // Only a requested abort of this character notifies the stage; breaking off
                    // because another performer left does not.
                    stage.NotifyLeave(this);
                }
                stage.StopStageBGM();

                AbortPerformance = true;

                if (leaveChara != null)
                {
                    PlayLoop(CharaAnime.Heartbroken2);
                    // Faces the leaver for at most 5 seconds of accumulated frame time, or less if
                    // an abort is requested meanwhile.
                    float time = 0f;
                    while (time < 5f && !RequestingAbort())
                    {
                        time += Time.deltaTime;
                        SetLookDirection(leaveChara.transform.localPosition);
                        yield return null;
                    }
                }

                _InactiveMicstand();

                // デコレーションから脱出する.
                if (!RequestingAbort())
                {
                    PlayAnimeAsync(CharaAnime.Heartbroken, 5 + performerIndex);
                    yield return null;

                    foreach (Vector3 p in TransformPoint(stage.perfomerOutRoute))
                    {
                        SetLookDirection(p);
                        PlayLoop(CharaAnime.HeartbrokenWalk);
                        // Walk time is the 2D distance divided by WalkSpeed, ignoring z; a 3 unit
                        // step at WalkSpeed 1.5 takes 2 seconds.
                        float time = ((Vector2)(p - GetPosition())).magnitude / character.WalkSpeed;
                        MoveLinearAsyncWithTime(p, time);
                        yield return null;
                    }
                }
                else
                {
                    // Under a requested abort the out route is run through quickly instead of the
                    // slow heartbroken walk.
                    GotoRunningLinerNoNormalize(TransformPoint(stage.perfomerOutRoute));
                    yield return null;
                }

                // 休止符ステートに遷移する.
                QuitCurrentState();
                yield return null;
                break;
            }

            // ぎたぎたする.
            FunassyiStage.PerformerAction pa = actions[actionIndex];

            // 左右を正しくする.
            this.character.SetLeftOrRight(visitorIsLeft ^ pa.left);

            // loop
            for (int l = Math.Max(1, pa.loopCount);
                l > 0 && !RequestingAbort() && leaveChara == null && !AbortPerformance; l--)
            {
                // Math.Max makes each action play at least once, even when its loopCount is zero
                // or negative; the repetitions stop early on an abort or a leaver.
                PlayLoopOnlyOnce(pa.anime);
                yield return null;
            }

            // アクションをラップアラウンドする.
            if (++actionIndex == actions.Count)
            {
                // With performance.loopCount 2 the order is first (-1), loop (0), loop (1), last
                // (2), and the wrap to 3 ends the performance, so the loop actions repeat
                // loopCount times; with 0 it goes first, last, end.
                ++loopCount;
                actionIndex = 0;
                if (loopCount < performance.loopCount)
                {
                    actions = isSinger ? performance.singerLoopActions : performance.loopActions;
                }
                else if (loopCount == performance.loopCount)
                {
                    actions = isSinger ? performance.singerLastActions : performance.lastActions;
                }
                else
                {
                    // Ending: stop the BGM, idle, put the mic stand away, react to the audience,
                    // then leave through the out route to this performer's last point.
                    stage.StopStageBGM();
                    // 演奏終了.
                    PerformerState = PerformState.EndPerformance;
                    PlayAnimeAsync(CharaAnime.Wait);
                    yield return null;
                    
                    // Mic片付ける
                    _InactiveMicstand();
    
                    // 声援を送る
                    if (stage.GetVisitors() > 0)
                    {
                        // With visitors present the character cheers; with none it looks at
                        // another performer and plays GladMute2 instead.
                        PlayAnimeAsync(CharaAnime.Wait, 2 + performerIndex);
                        yield return null;
                    }
                    else
                    {
                        _LookAtherPerformer(); // 他の出演者を見る.
                        PlayAnimeAsync(CharaAnime.GladMute2, 5);
                        yield return null;
                    }

                    GotoRunningLinerNoNormalize(TransformPoint(stage.perfomerOutRoute));
                    yield return null;

                    // perfomerLastPoint is indexed like startPoint, so each performer ends at its
                    // own spot.
                    GotoRunningLinerNoNormalize(TransformPoint(stage.perfomerLastPoint[performerIndex]));
                    yield return null;

                    // The closing gesture is skipped when an encore was requested during this
                    // performance; otherwise FarmCare and Glad are each chosen with 50% chance.
                    if (encore == false && stage.GetVisitors() > 0)
                    {
                        // 終了を知らせる
                        if (UnityEngine.Random.Range(0, 100) < 50)
                        {
                            PlayAnimeAsync(CharaAnime.FarmCare);
                            yield return null;
                        }
                        else
                        {
                            PlayAnimeAsync(CharaAnime.Glad, 3);
                            yield return null;
                        }
                    }

                    break;
                }
            }
            yield return null;
        }

        // Set again here so the abort path also leaves the state at EndPerformance.
        PerformerState = PerformState.EndPerformance;
    }

    /// <summary>
    /// 演奏開始前の時間を管理.
    /// </summary>
    private IEnumerator _Wait()
    {
        PerformerState = PerformState.Wait;
        SetLookDirection(stage.GetVisitorCenter());

        // 待機状態で待つ.
        animeManager.PlayLoop(CharaAnime.Wait);

        // 時々挙動不審ｗ
        float actionInterval = 5.0f;
        // The timer keeps its overshoot after each 5 second interval, so a check at 5.2 s leaves
        // 0.2 s toward the next SurpriseMute.
        float actionTimer = 0f;

        // ３０秒待って誰も来なかったら演奏しない.
        float waitLimit = 30.0f;
        // After the 30 seconds run out, waiting continues only while stage.ExistVisitor() is true;
        // the loop also ends when an abort is requested or the state leaves Wait.
        while (!RequestingAbort() && PerformerState == PerformState.Wait && (waitLimit > 0f || stage.ExistVisitor()))
        {
            float dt = Time.deltaTime;
            actionTimer += dt;
            waitLimit -= dt;

            // Move is held across the yields below; if StartPerformance changes the state
            // meanwhile, the check further down leaves the new state alone and the loop ends.
            PerformerState = PerformState.Move;
            if (actionTimer > actionInterval)
            {
                PlayAnimeAsync(CharaAnime.SurpriseMute);
                yield return null;
                PlayLoop(CharaAnime.Wait);
                actionTimer -= actionInterval;
            }
            // 適切なポジションまで戻る.
            Vector3 waitPoint = stage.GetPerformerWaitPoint(performer);
            // 指定位置に移動する.
            if ((GetPosition() - waitPoint).sqrMagnitude > 0.01f) // すでにその地点にいるかどうかの判定
            {
                // Walks back only when more than 0.1 units away, since a sqrMagnitude of 0.01 is a
                // distance of 0.1.
                GotoWalkLiner(waitPoint);
                yield return null;
                PlayLoop(CharaAnime.Wait);
            }
            if (PerformerState == PerformState.Move)
            {
                PerformerState = PerformState.Wait;
            }
            // Run every waiting frame, so a full stage sends this character away while it waits.
            _CheckFull(); // ステージが満杯なら移動を行う.

            SetLookDirection(stage.GetVisitorCenter()); // 見物人のほうを向く.
            yield return null;
        }

        // 出演者が来なかった
        if (RequestingAbort() || (waitLimit < 0f && !stage.ExistVisitor()))
        {
            // 再び現れた猫が誘ってみたけど誰も現れなかったので立ち去る.
            PerformerState = PerformState.Abort;

            // 演奏母体から消えていただいて
            _Release();

            // 一人なら怒る.誰もいなかったら悲しむ.
            if (RequestingAbort())
            {
                // An abort plays the angry or heartbroken reaction; a timeout without visitors
                // plays Heartbroken.
                PlayAngryOrHeartBrokenAnimeAsync();
                yield return null;
            }
            else
            {
                PlayAnimeAsync(CharaAnime.Heartbroken, 5);
                yield return null;
            }

            // このままだとデコレーションに居座る可能性がある.
            // 自分（this）を破棄して次のステート(QueueNextState)に移行する.
            QuitCurrentState();
            yield return null;
        }
    }

    /// <summary>
    /// Decoparts から演奏者を削除する.
    /// </summary>
    private void _Release()
    {
        // Guards both references because this is reached from OnFinished as well as from the wait
        // timeout.
        if (null != performer && stage != null)
        {
            stage.ReleasePerformer(performer);
        }
    }

    private void _ActiveMicstand()
    {
        micstand = stage.SetActiveMicstand(performer);
    }
    private void _InactiveMicstand()
    {
        if (micstand == null)
        {
            return;
        }
        if (stage != null)
        {
            stage.SetInactiveMicstand(micstand);
        }
        micstand = null;
    }

    private void _LookAtherPerformer()
    {
        List<FunassyiStage.Performer> performers = stage.GetPerformers();
        // With fewer than two performers there is nobody else to look at.
        if (performers.Count < 2)
        {
            return;
        }

        // Up to five random picks; a pick of this performer is skipped, and the first other pick
        // ends the loop even without a character. With two performers, all five picks land on
        // itself with chance 1/32 and the direction stays as it was.
        for (int i = 0; i < 5; i++)
        {
            FunassyiStage.Performer pf = performers[UnityEngine.Random.Range(0, performers.Count)];
            if (pf == performer)
            {
                continue;
            }
            if (pf != null && pf.chara != null)
            {
                SetLookDirection(pf.chara.transform.localPosition);
            }
            break;
        }
    }

    private void _PlaySing()
    {
        // Starts the vocal SE only when it is not already playing, so repeated calls do not stack
        // it.
        SoundManager sm = EL_Singleton<SoundManager>.GetInstance();
        if (!sm.IsPlayingSE(SoundManager.SE.Vocal))
        {
            sm.Play(SoundManager.SE.Vocal);
        }
    }
}
