/*
 * Drives one character as a parade-stage performer. The character claims a performer slot from the
 * stage, waits at its wait point, and runs in to its start point. It then loops through scripted
 * actions in step with the other performers and walks out. Another performer leaving, an abort
 * request or the public AbortPerformance flag ends the show early with a heartbroken exit. The
 * slot is released on finish or on a timed-out wait. Calling Encore before a show ends sends the
 * character back to its wait point to perform again. The stage moves the character forward by
 * calling StartPerformance, which changes the state that the wait loop watches.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class CharacterState_Decoparts_ThemeParkParadeStagePerfomer : CharacterState_DecopartsBase
{
    /// <summary>
    /// Values are powers of two but are only ever assigned one at a time through PerformerState.
    /// </summary>
    public enum PerformerStatus
    {
        Wait = 1,
        StartPerformance = 2,
        StandBy = 4,
        NowPerformance = 8,
        EndPerformance = 16,
        Move = 32,
        Abort = 64,
    }

    private ThemeParkParadeStage stage;
    private ThemeParkParadeStage.RoutineParam param;

    private ThemeParkParadeStage.Performer performer;
    private ThemeParkParadeStage.Performance performance;

    /// <summary>
    /// Public and also set internally when the show breaks off; any true value stops the standby
    /// wait and the action loops.
    /// </summary>
    public bool AbortPerformance;

    /// <summary>
    /// Set by NotifyLeave to the character that left; once non-null, the show stops and this
    /// performer looks at that character before exiting.
    /// </summary>
    private Character leaveChara;

    /// <summary>
    /// Set by Encore and cleared at the start of each _Performance; if it is still true afterwards,
    /// DecopartsRoutine repeats the wait-and-perform cycle.
    /// </summary>
    private bool encore;

    public CharacterState_Decoparts_ThemeParkParadeStagePerfomer(Character chara, CharacterAnimeManager anime, object param, bool resume)
        : base(chara, anime, CharacterState.Decoparts_ThemeParkParadeStagePerfomer)
    {
    }

    /// <summary>
    /// When the decoparts is moved mid-state, the stage music is cut and the character reacts
    /// before the base moving behaviour runs.
    /// </summary>
    protected override IEnumerator OnDecopartsMoving()
    {
        if (stage != null)
        {
            stage.StopStageBGM();
        }
        PlayAngryOrHeartBrokenAnimeAsync();
        yield return null;
        RunAsyncAndBlockedResume(base.OnDecopartsMoving());
        yield return null;
    }

    /// <summary>
    /// QuitState is raised first, and the performer slot is handed back only if a stage was ever
    /// assigned.
    /// </summary>
    public override void OnFinished()
    {
        QuitState = true;

        if (stage != null)
        {
            _Release();
        }

        base.OnFinished();
    }

    public PerformerStatus PerformerState
    {
        get;
        private set;
    }

    public void StartPerformance(ThemeParkParadeStage.Performance performance)
    {
        this.performance = performance;
        PerformerState = PerformerStatus.StartPerformance;
    }

    public void NotifyLeave(CharacterState_Decoparts_ThemeParkParadeStagePerfomer target)
    {
        this.leaveChara = target.character;
    }

    public bool QuitState
    {
        get;
        private set;
    }

    /// <summary>
    /// If the stage reports its performers as full for this slot, a character that is not aborting
    /// is sent back to GotoDecoparts and this state ends.
    /// </summary>
    private void _CheckFull()
    {
        if (!stage.FullPerformer(performer))
        {
            return;
        }

        if (!RequestingAbort())
        {
            ChangeState(CharacterState.GotoDecoparts, new CharacterState_GotoDecoparts.TargetParam(objManager));
            QuitCurrentState();
        }
    }

    protected override IEnumerator DecopartsRoutine(object param_, bool resumed)
    {
        this.stage = (ThemeParkParadeStage)decoparts;
        this.param = (ThemeParkParadeStage.RoutineParam)param_;

        PerformerState = PerformerStatus.Wait;

        // Takes a slot on the stage; its index later selects this performer's start point, end
        // point and animation variations.
        performer = stage.AssignPerformer(character, this);
        if(performer == null)
        {
            if (!RequestingAbort())
            {
                ChangeState(CharacterState.GotoDecoparts, new CharacterState_GotoDecoparts.TargetParam(objManager));
                yield return null;
            }
            QuitCurrentState();
            yield return null;
        }

        // Each pass waits, performs and then checks the stage; only an encore set during the show,
        // with no abort, leads to another pass.
        do
        {
            RunAsyncAndBlockedResume(_Wait());
            yield return null;

            RunAsyncAndBlockedResume(_Performance());
            yield return null;

            // For an encore, the character runs the repeat route back to its wait point and plays
            // a short animation before waiting again.
            if (encore)
            {
                GotoRunningLinerNoNormalize(TransformPoint(stage.perfomerRepeatRoute));
                yield return null;

                GotoRunningLinerNoNormalize(stage.GetPerformerWaitPoint(performer));
                yield return null;

                PlayAnimeAsync(CharaAnime.FarmCare);
                yield return null;
            }

            _CheckFull();
            yield return null;
        } while (encore && !RequestingAbort());
    }

    public void Encore()
    {
        encore = true;
    }

    /// <summary>
    /// Runs in along the entry route to this slot's start point, faces the visitors and holds a
    /// standby pose until every performer is ready.
    /// </summary>
    private IEnumerator _Performance()
    {
        encore = false;
        GotoRunningLinerNoNormalize(decoparts.TransformPoint(stage.perfomerInRoute));
        yield return null;

        int performerIndex = performer.index;
        GotoRunningLinerNoNormalize(TransformPoint(performance.startPoint[performerIndex]));
        yield return null;

        SetLookDirection(stage.GetVisitorCenter());

        bool visitorIsLeft = Character.IsLeft(character.Direction);

        PlayLoop(CharaAnime.Wait);
        PerformerState = PerformerStatus.StandBy;

        // Every performer is at its start point at this stage of the show, so the entry flag is
        // cleared.
        stage.EntryPerformer = false;
        // Any of an abort, a departed performer or the AbortPerformance flag also ends the standby
        // wait, so the show loop below can run its exit branch.
        while (!stage.IsAllStandby() && !RequestingAbort() && leaveChara == null && !AbortPerformance)
        {
            yield return null;
        }
 
        yield return null;
        WaitAsync(1.0f);
        yield return null;

        bool isSinger = stage.IsSinger(performer);

        // loopCount starts at -1 so finishing firstActions brings it to 0. With
        // performance.loopCount 2, the sets run first, loop, loop, last, then the show ends. With
        // 0, last follows first directly.
        int actionIndex = 0;
        int loopCount = -1;

        List<ThemeParkParadeStage.PerformerAction> actions = !isSinger ? performance.firstActions : performance.singerFirstActions;

        stage.PlayStageBGM();
        PerformerState = PerformerStatus.NowPerformance;
        while (true)
        {
            // The break-off branch is checked once per action step, so a running action finishes
            // its current iteration before the exit begins.
            if (leaveChara != null || AbortPerformance || RequestingAbort())
            {
                if (RequestingAbort())
                {
                    stage.NotifyLeave(this);
                }

                stage.StopStageBGM();

                AbortPerformance = true;

                if (leaveChara != null)
                {
                    PlayLoop(CharaAnime.Heartbroken2);

                    // Looks toward the leaving character for up to 5 seconds, and stops sooner if
                    // an abort is requested.
                    float time = 0.0f;
                    while (time < 5 && !RequestingAbort())
                    {
                        time += Time.deltaTime;

                        SetLookDirection(leaveChara.transform.localPosition);
                        yield return null;
                    }
                }

                if (!RequestingAbort())
                {
                    // Passing 5 plus the slot index gives each performer a different argument for
                    // the heartbroken animation.
                    PlayAnimeAsync(CharaAnime.Heartbroken, 5 + performerIndex);
                    yield return null;

                    foreach (Vector3 p in TransformPoint(stage.perfomerOutRoute))
                    {
                        SetLookDirection(p);
                        PlayLoop(CharaAnime.HeartbrokenWalk);
                        // Duration is the 2D distance divided by walk speed, so a leg of 3 units
                        // at WalkSpeed 1.5 takes 2 seconds; z is ignored.
                        var time = ((Vector2)(p - GetPosition())).magnitude / character.WalkSpeed;
                        MoveLinearAsyncWithTime(p, time);
                        yield return null;
                    }
                }
                else
                {
                    // While aborting, the character runs out directly and skips the slow
                    // heartbroken walk.
                    GotoRunningLinerNoNormalize(TransformPoint(stage.perfomerOutRoute));
                    yield return null;
                }
                QuitCurrentState();
                yield return null;
                break;
            }

            ThemeParkParadeStage.PerformerAction action = actions[actionIndex];
            // visitorIsLeft is captured once after facing the visitors, and an action's left flag
            // inverts it, so actions mirror relative to the audience.
            character.SetLeftOrRight(visitorIsLeft ^ action.left);
            // An action's loopCount below 1 still plays once, and the loop checks the stop
            // conditions between repetitions.
            for (int loop = Mathf.Max(1, action.loopCount); loop > 0 && !RequestingAbort() && leaveChara == null && !AbortPerformance; loop--)
            {
                PlayLoopOnlyOnce(action.anime);
                yield return null;

            }

            // Moving past the last action of the current set advances loopCount and chooses the
            // next set as traced above.
            if (++actionIndex == actions.Count)
            {
                ++loopCount;
                actionIndex = 0;
                if (loopCount < performance.loopCount)
                {
                    actions = !isSinger ? performance.loopActions : performance.singerLoopActions;
                }
                else if (loopCount == performance.loopCount)
                {
                    actions = !isSinger ? performance.lastActions : performance.singerLastActions;
                }
                else
                {
                    stage.StopStageBGM();
                    PerformerState = PerformerStatus.EndPerformance;
                    PlayAnimeAsync(CharaAnime.Wait);
                    yield return null;

                    // With an audience, the performer bows in place; with none, it glances at a
                    // random fellow performer and plays a muted glad animation.
                    if (stage.GetVisitors() > 0)
                    {
                        PlayAnimeAsync(CharaAnime.Wait, 2 + performerIndex);
                        yield return null;
                    }
                    else
                    {
                        _LookAtherPerformer();
                        PlayAnimeAsync(CharaAnime.GladMute2, 5);
                        yield return null;
                    }
                    
                    GotoRunningLinerNoNormalize(TransformPoint(stage.perfomerOutRoute));
                    yield return null;

                    GotoRunningLinerNoNormalize(TransformPoint(stage.perfomerLastPoint[performerIndex]));
                    yield return null;

                    // The closing reaction is skipped if an encore was requested while the
                    // character walked off; otherwise it is a coin flip between two animations.
                    if (!encore && stage.GetVisitors() > 0)
                    {
                        if (Random.Range(0, 100) < 50)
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
        PerformerState = PerformerStatus.EndPerformance;
    }

    /// <summary>
    /// Keeps the character at its slot's wait point, facing the visitors and fidgeting every 5
    /// seconds. It leaves when StartPerformance changes the state, or on an abort. It also leaves
    /// after 30 seconds if no visitor is present.
    /// </summary>
    private IEnumerator _Wait()
    {
        PerformerState = PerformerStatus.Wait;
        SetLookDirection(stage.GetVisitorCenter());
        animeManager.PlayLoop(CharaAnime.Wait);

        float actionInterval = 5.0f;
        float actionTimer = 0.0f;
        float waitLimit = 30.0f;

        // After the 30 seconds have run out, the wait continues only while stage.ExistVisitor
        // stays true.
        while (!RequestingAbort() && PerformerState == PerformerStatus.Wait && (waitLimit > 0 || stage.ExistVisitor()))
        {
            var dt = Time.deltaTime;
            actionTimer += dt;
            waitLimit -= dt;

            // The state is set to Move across the yields below, so a StartPerformance call during
            // them replaces it and is not undone by the reset to Wait.
            PerformerState = PerformerStatus.Move;
            if (actionTimer > actionInterval)
            {
                PlayAnimeAsync(CharaAnime.SurpriseMute);
                yield return null;

                PlayLoop(CharaAnime.Wait);

                actionTimer -= actionInterval;
            }

            // Walks back only when more than 0.1 units from the wait point (squared distance over
            // 0.01), since the point is fetched again each frame.
            var waitPoint = stage.GetPerformerWaitPoint(performer);
            if ((GetPosition() - waitPoint).sqrMagnitude > 0.01f)
            {
                GotoWalkLiner(waitPoint);
                yield return null;

                PlayLoop(CharaAnime.Wait);
            }

            if (PerformerState == PerformerStatus.Move)
            {
                PerformerState = PerformerStatus.Wait;
            }

            _CheckFull();
            SetLookDirection(stage.GetVisitorCenter());

            yield return null;
        }

        // A StartPerformance exit skips this block and falls through to _Performance. Abort or
        // timeout releases the slot and ends the state.
        if (RequestingAbort() || (waitLimit < 0 && !stage.ExistVisitor()))
        {
            PerformerState = PerformerStatus.Abort;
            _Release();
            if(RequestingAbort())
            {
                PlayAngryOrHeartBrokenAnimeAsync();
                yield return null;
            }
            else
            {
                PlayAnimeAsync(CharaAnime.Heartbroken, 5);
                yield return null;
            }

            QuitCurrentState();
            yield return null;
        }
    }

    private void _Release()
    {
        if (performer != null && stage != null)
        {
            stage.ReleasePerformer(performer);
        }
    }

    /// <summary>
    /// Up to five random picks are made; picks of this performer are skipped, and the first other
    /// pick ends the search. If all five hit itself, the facing is unchanged.
    /// </summary>
    private void _LookAtherPerformer()
    {
        var all = stage.GetPerformers();

        if (all.Count <= 1)
        {
            return;
        }

        for(int i=0; i<5; i++)
        {
            var target = all[Random.Range(0, all.Count)];
            if (target == performer)
            {
                continue;
            }
            
            if (target != null && target.chara != null)
            {
                SetLookDirection(target.chara.transform.localPosition);
            }

            break;
        }
    }

    private void _PlaySing()
    {
        var se = EL_Singleton<SoundManager>.GetInstance();
        if(!se.IsPlayingSE(SoundManager.SE.Vocal))
        {
            se.Play(SoundManager.SE.Vocal);
        }
    }
}
