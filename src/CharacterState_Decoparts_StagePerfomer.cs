/*
 * Runs one performer at the stage decoration. DecopartsRoutine takes a performer slot, or leaves
 * for GotoDecoparts when none is free, then repeats a round: _Wait keeps the character at its wait
 * point until PerformerState is moved off Wait (StartPerformance does this) or 30 s pass with no
 * visitors, and _Performance walks it on stage, waits for every performer to stand by and steps
 * through its first, loop and last action lists before walking off. Encore() makes
 * DecopartsRoutine run another round. AbortPerformance, NotifyLeave or an abort request cut the
 * show short with a sulk and exit, and the slot and micstand are handed back through _Release and
 * _InactiveMicstand.
 */
using UnityEngine;
using EL;
using System.Collections;
using System.Collections.Generic;
using System;
using ObjectModel;

//臨時ライブ会場にいるチャラの状態
public class CharacterState_Decoparts_StagePerfomer : CharacterState_DecopartsBase
{
    //演者の状態
    public enum PerformerStateType
    {
        Wait = 1 << 0,      //演者を募集中and満席だった場合Waitから抜ける
        StartPerformance = 1 << 1,  //席に向かって移動中
        StandBy = 1 << 2,   //全員がスタンバイOKなら演技開始
        NowPerformance = 1 << 3,    //演技中
        EndPerformance = 1 << 4,    //演技終了
        Move = 1 << 5,      //他人の演技順が回ってきて移動開始タイミングを待っている
        Abort = 1 << 6,     //中断処理中
    }

    Stage stage;
    Stage.RoutineParam param;
    Stage.Performer performer;
    Stage.Performance performance;
    /// <summary>
    /// Public so other code can cut this show short; _Performance also sets it itself on abort, and
    /// the stand-by wait and action loops check it.
    /// </summary>
    public bool AbortPerformance;
    public CharacterState_Decoparts_StagePerfomer.PerformerStateType PerformerState { get; private set; }
    /// <summary>
    /// Set by NotifyLeave; when non-null during the show, this performer stares at that character
    /// for up to 5 s before leaving.
    /// </summary>
    Character leaveChara;
    public bool QuitState { get; private set; }
    /// <summary>
    /// Cleared at the start of each _Performance and set by Encore(); DecopartsRoutine repeats only
    /// if it is still set when the performance returns.
    /// </summary>
    bool encore;
    GameObject micstand;

    public CharacterState_Decoparts_StagePerfomer(Character chara, CharacterAnimeManager anime, object param, bool resume) : base(chara, anime, CharacterState.Decoparts_StagePerfomer)
    {
    }

    /// <summary>
    /// When the decoration is moved mid-show, music, lights and micstand are switched off and the
    /// sulk plays before the base handling.
    /// </summary>
    protected override IEnumerator OnDecopartsMoving()
    {
        if (stage != null)
        {
            stage.StopStageBGM();
            stage.SetLight(false);
        }

        _InactiveMicstand();
        
        //べそかき
        PlayAngryOrHeartBrokenAnimeAsync();
        yield return null;

        RunAsyncAndBlockedResume(base.OnDecopartsMoving());
        yield return null;
    }
    
    /// <summary>
    /// Moving PerformerState off Wait is what lets _Wait's loop end; the round then carries on into
    /// _Performance.
    /// </summary>
    public void StartPerformance(Stage.Performance performance)
    {
        this.performance = performance;
        PerformerState = PerformerStateType.StartPerformance;
    }

    public override void OnFinished()
    {
        QuitState = true;

        if (stage != null)
        {
            _Release();
        }

        base.OnFinished();
    }

    public void NotifyLeave(CharacterState_Decoparts_StagePerfomer target)
    {
        leaveChara = target.character;
    }

    /// <summary>
    /// Acts only when the stage reports FullPerformer for this slot; without an abort request it
    /// switches to GotoDecoparts with no target position, then quits.
    /// </summary>
    void _CheckFull()
    {
        if (!stage.FullPerformer(performer))
        {
            return;
        }

        if (!RequestingAbort())
        {
            //席数が全ていっぱいならべそかきで立ち去る
            ChangeState(CharacterState.GotoDecoparts, new CharacterState_GotoDecoparts.TargetParam(objManager, default(Vector3?)));
            QuitCurrentState();
        }
    }

    protected override IEnumerator DecopartsRoutine(object param_, bool resumed)
    {
        stage = (Stage)decoparts;
        param = (Stage.RoutineParam)param_;
        PerformerState = PerformerStateType.Wait;

        //演者になろうとしたが満席だった場合
        performer = stage.AssignPerformer(character, this);
        // No slot means the performer seats are full; the character leaves for GotoDecoparts
        // unless an abort is already pending.
        if(performer == null)
        {
            if(!RequestingAbort())
            {
                //演者席に席数が満席なので断念
                ChangeState(CharacterState.GotoDecoparts, new CharacterState_GotoDecoparts.TargetParam(objManager, default(Vector3?)));
                yield return null;
            }

            QuitCurrentState();
            yield return null;
        }

        //演者希望
        do
        {
            //列に並んで順番が来たら次の台詞フレーズに移動するまでの間、待機
            RunAsyncAndBlockedResume(_Wait());
            yield return null;

            //演目へ
            RunAsyncAndBlockedResume(_Performance());
            yield return null;

            // An encore walks the repeat route back to the wait point before queueing again.
            if (encore)
            {
                //アンコールで次の順番に
                GotoRunningLinerNoNormalize(TransformPoint(stage.perfomerRepeatRoute), false);
                yield return null;

                GotoRunningLinerNoNormalize(stage.GetPerformerWaitPoint(performer), false);
                yield return null;

                PlayAnimeAsync(CharaAnime.FarmCare, false);
                yield return null;
            }

            _CheckFull();
            yield return null;
        }
        while (encore && !RequestingAbort());
    }

    public void Encore()
    {
        encore = true;
    }

    IEnumerator _Performance()
    {
        // Clearing encore here means Encore() must be called during this performance to earn
        // another round.
        encore = false;

        GotoRunningLinerNoNormalize(decoparts.TransformPoint(stage.perfomerInRoute), false);
        yield return null;

        //席につく
        int performerIndex = performer.index;
        // performer.index picks this character's start point, last point and stagger counts, so it
        // must be within performance.startPoint and stage.perfomerLastPoint.
        GotoRunningLinerNoNormalize(TransformPoint(performance.startPoint[performerIndex]), false);
        yield return null;
        SetLookDirection(stage.GetVisitorCenter());

        //着席
        bool visitorIsLeft = Character.IsLeft(character.Direction);
        PlayLoop(CharaAnime.Wait);

        //準備完了
        PerformerState = PerformerStateType.StandBy;
        // Clears the stage flag that makes seated visitors clap (see the visitor state).
        stage.EntryPerformer = false;

        _ActiveMicstand();

        //他の演者の準備ができるのを待つ
        while (!stage.IsAllStandby() && !RequestingAbort() && leaveChara == null && !AbortPerformance)
        {
            yield return null;
        }

        //返事をするタイミングが他のキャラと同時だと違和感あるので、少し返事をさせるタイミングをずらす
        yield return null;

        WaitAsync(1.0f);

        yield return null;

        bool isSinger = stage.IsSinger(performer);
        int actionIndex = 0;
        int loopCount = -1;
        // Singers use the singer variant of each list; every list must be non-empty, since
        // actions[0] is read at once.
        List<Stage.PerformerAction> actions = isSinger? performance.singerFirstActions : performance.firstActions;

        stage.PlayStageBGM();

        PerformerState = PerformerStateType.NowPerformance;

        while (true)
        {
            //他の演者に怒られる
            if (leaveChara != null || AbortPerformance || RequestingAbort())
            {
                if(RequestingAbort())
                {
                    stage.NotifyLeave(this);
                }

                stage.StopStageBGM();
                AbortPerformance = true;

                if (leaveChara != null)
                {
                    PlayLoop(CharaAnime.Heartbroken2);

                    float time = 0.0f;
                    while (time < 5.0f && !RequestingAbort())
                    {
                        time += Time.deltaTime;
                        SetLookDirection(leaveChara.transform.localPosition);
                        yield return null;
                    }
                }

                //ベソをかく
                _InactiveMicstand();

                if(!RequestingAbort())
                {
                    // The sulk count is 5 plus the performer index, so performers finish at
                    // different times.
                    PlayAnimeAsync(CharaAnime.Heartbroken, 5 + performerIndex ,false);
                    yield return null;

                    //途中でぐちりながらステージからフレームアウト
                    foreach (Vector3 p in TransformPoint(stage.perfomerOutRoute))
                    {
                        SetLookDirection(p);
                        PlayLoop(CharaAnime.HeartbrokenWalk);

                        // Each leg of the out route is timed from its 2D length over WalkSpeed;
                        // for example 3 units at speed 1.5 takes 2 s.
                        float distance = ((Vector2)(p - GetPosition())).magnitude;
                        float time = distance / character.WalkSpeed;
                        MoveLinearAsyncWithTime(p, time);
                        yield return null;
                    }
                }
                else
                {
                    // A forced abort skips the sulk and runs the whole out route at once.
                    GotoRunningLinerNoNormalize(TransformPoint(stage.perfomerOutRoute), false);
                    yield return null;
                }
                
                QuitCurrentState();
                yield return null;
                break;
            }

            //演目に沿う
            Stage.PerformerAction action = actions[actionIndex];

            //観客と向き合う
            character.SetLeftOrRight(visitorIsLeft ^ action.left);

            // A loopCount of zero or less still plays the action once; the light is switched on
            // before each repeat and off when a list finishes.
            int loop = Mathf.Max(1, action.loopCount);
            while (loop > 0 && !RequestingAbort() && leaveChara == null && !AbortPerformance)
            {
                stage.SetLight(true);

                PlayLoopOnlyOnce(action.anime);
                yield return null;

                --loop;
            }

            //次のアクションへ

            if (++actionIndex == actions.Count)
            {
                //最後まで終わったら演目ループ
                //light off
                stage.SetLight(false);
                //次ループへ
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
                    //演目終了

                    stage.StopStageBGM();

                    PerformerState = PerformerStateType.EndPerformance;
                    
                    PlayAnimeAsync(CharaAnime.Wait, false);
                    yield return null;
                    
                    _InactiveMicstand();

                    //観客がいるうちは余韻を待つ
                    if (stage.GetVisitors() > 0)
                    {
                        PlayAnimeAsync(CharaAnime.Wait, 2 + performerIndex, false);
                        yield return null;
                    }
                    else
                    {
                        _LookAtherPerformer();

                        PlayAnimeAsync(CharaAnime.GladMute2, 5, false);
                        yield return null;
                    }

                    //お客さんに拍手されながらドヤりながらステージオフ
                    GotoRunningLinerNoNormalize(TransformPoint(stage.perfomerOutRoute), false);
                    yield return null;

                    //待機場所まで移動
                    GotoRunningLinerNoNormalize(TransformPoint(stage.perfomerLastPoint[performerIndex]), false);
                    yield return null;

                    // Only without a pending encore and with visitors present: a roll below 50 of
                    // 0 to 99 (50%) plays FarmCare, otherwise Glad three times.
                    if (!encore && stage.GetVisitors() > 0)
                    {
                        //再度舞台に戻りたい
                        if (UnityEngine.Random.Range(0, 100) < 50)
                        {
                            PlayAnimeAsync(CharaAnime.FarmCare, false);
                            yield return null;
                        }
                        else
                        {
                            PlayAnimeAsync(CharaAnime.Glad, 3, false);
                            yield return null;
                        }
                    }
                    break;
                }
            }

            //アクションの間を一呼吸空ける
            yield return null;
        }

        // Both the abort branch and the normal end break out to here.
        PerformerState = PerformerStateType.EndPerformance;
    }

    /// <summary>
    /// waitLimit counts down 30 s, but the loop keeps going past it while the stage has visitors.
    /// </summary>
    IEnumerator _Wait()
    {
        PerformerState = PerformerStateType.Wait;

        SetLookDirection(stage.GetVisitorCenter());
        animeManager.PlayLoop(CharaAnime.Wait, false);

        float actionInterval = 5.0f;
        float actionTimer = 0.0f;

        float waitLimit = 30;
        
        while (!RequestingAbort() && PerformerState == PerformerStateType.Wait && (waitLimit > 0.0f || stage.ExistVisitor()))
        {
            float dt = Time.deltaTime;

            actionTimer += dt;
            waitLimit -= dt;

            // Set to Move for this pass and put back to Wait only if still Move afterwards, so a
            // StartPerformance call made during the yields below is not overwritten.
            PerformerState = PerformerStateType.Move;
            
            if(actionTimer > actionInterval)
            {
                //たまに、きょろきょろしながらソワソワする
                PlayAnimeAsync(CharaAnime.SurpriseMute, false);
                yield return null;
                PlayLoop(CharaAnime.Wait);

                // Subtracting the interval keeps the overshoot, so the fidget plays about every 5
                // s.
                actionTimer -= actionInterval;
            }

            //自分の場所に移動
            Vector3 waitPoint = stage.GetPerformerWaitPoint(performer);
            if ((GetPosition() - waitPoint).sqrMagnitude > 0.01f)
            {
                GotoWalkLiner(waitPoint);
                yield return null;
                PlayLoop(CharaAnime.Wait);
            }

            if(PerformerState == PerformerStateType.Move)
            {
                PerformerState = PerformerStateType.Wait;
            }

            _CheckFull();

            SetLookDirection(stage.GetVisitorCenter());
            yield return null;
        }

        // Gives up when forced, or when the 30 s ran out with no visitor; the slot is released
        // before the sulk plays.
        if(RequestingAbort() || (waitLimit < 0.0f && !stage.ExistVisitor()))
        {
            PerformerState = PerformerStateType.Abort;

            _Release();

            if (RequestingAbort())
            {
                PlayAngryOrHeartBrokenAnimeAsync();
                yield return null;
            }
            else
            {
                //べそかき
                PlayAnimeAsync(CharaAnime.Heartbroken, 5, false);
                yield return null;
            }

            QuitCurrentState();
            yield return null;
        }
    }

    void _Release()
    {
        if (performer != null && stage != null)
        {
            stage.ReleasePerformer(performer);
        }
    }

    void _ActiveMicstand()
    {
        micstand = stage.SetActiveMicstand(performer);
    }

    /// <summary>
    /// micstand is cleared even when stage is null, so repeat calls from the abort, end and move
    /// paths do nothing.
    /// </summary>
    void _InactiveMicstand()
    {
        if(micstand == null)
        {
            return;
        }

        if(stage != null)
        {
            stage.SetInactiveMicstand(micstand);
        }
        micstand = null;
    }

    /// <summary>
    /// Tries up to five random picks, skipping itself, and looks at the first other performer
    /// drawn. With two performers each pick is itself half the time, so all five miss with
    /// probability 1/32 and the facing stays unchanged.
    /// </summary>
    void _LookAtherPerformer()
    {
        List<Stage.Performer> performers = stage.GetPerformers();
        if(performers.Count <= 1)
        {
            return;
        }

        for(int i = 0; i < 5; ++i)
        {
            Stage.Performer otherPerformer = performers[UnityEngine.Random.Range(0, performers.Count)];
            if(otherPerformer == performer)
            {
                continue;
            }

            if(otherPerformer != null && otherPerformer.chara != null)
            {
                SetLookDirection(otherPerformer.chara.transform.localPosition);
            }
            break;
        }
    }

    /// <summary>
    /// Starts the vocal SE only when it isn't already playing, so repeated calls don't stack it.
    /// </summary>
    void _PlaySing()
    {
        SoundManager mgr = EL_Singleton<SoundManager>.GetInstance();
        if (!mgr.IsPlayingSE(SoundManager.SE.Vocal))
        {
            mgr.Play(SoundManager.SE.Vocal, -1);
        }
    }
}
