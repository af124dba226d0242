/*
 * Runs one performer on the stage decoration. The routine claims a performer slot, then repeats a
 * cycle: wait near the stage (_Wait), perform (_Performance), and, after an Encore call, walk back
 * round to the wait point. PerformerState is the handshake with the stage. _Wait holds it at Wait
 * until StartPerformance changes it, _Performance reports StandBy and then NowPerformance, and
 * EndPerformance or Abort mark the end. NotifyLeave, AbortPerformance and the base abort request
 * are polled to break off a show, and exit paths return the slot and hide the mic stand that
 * _ActiveMicstand fetched.
 */
using UnityEngine;
using System;
using System.Linq;
using System.Collections;
using System.Collections.Generic;

public class CharacterState_Decoparts_PKidsStagePerfomer : CharacterState_DecopartsBase
{
    //------------------------------------------------
    // routine

    public enum PerformerStateType
    {
        Wait = 1 << 0,
        StartPerformance = 1 << 1,
        StandBy = 1 << 2,
        NowPerformance = 1 << 3,
        EndPerformance = 1 << 4,
        Move = 1 << 5,
        Abort = 1 << 6,
    }
    PKidsStage stage;     // 親ステートの現在のPKidsStage
    PKidsStage.RoutineParam param;       // 親ステートの受け取った多くのデコパーツで使われている固有のパラメーター
    PKidsStage.Performer performer; // 親が割り当てた演者
    PKidsStage.Performance performance;
    /// <summary>
    /// Set from outside to break off a show. _Performance also sets it itself once it starts
    /// leaving, and nothing in this class clears it.
    /// </summary>
    public bool AbortPerformance;
    /// <summary>
    /// Character whose departure ended the show. While it is non-null, the performer turns toward
    /// it for up to five seconds before leaving.
    /// </summary>
    Character leaveChara;
    /// <summary>
    /// Cleared at the start of each _Performance, so only an Encore call made after that point
    /// keeps the outer do-while cycling.
    /// </summary>
    bool encore = false;

    /// <summary>
    /// Mic stand handed out by the stage for this performer; it is null when none is shown.
    /// </summary>
    GameObject micstand;

    public CharacterState_Decoparts_PKidsStagePerfomer(Character chara, CharacterAnimeManager anime, object param, bool resume)
        : base(chara, anime, CharacterState.Decoparts_PKidsStagePerfomer)
    {
    }

    protected override IEnumerator OnDecopartsMoving()
    {
        // Leaving because the decoration is moving: stage music stops, the mic stand goes back,
        // and a displeased reaction plays before the base handling runs.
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

    public override void OnFinished()
    {
        // Marks the state as quitting and returns the performer slot before the base cleanup.
        QuitState = true;
        if (stage != null)
        {
            _Release();
        }
        base.OnFinished();
    }

    public PerformerStateType PerformerState { get; private set; }

    public void StartPerformance(PKidsStage.Performance performance)
    {
        // Called by the stage to start a show. Moving PerformerState away from Wait/Move is what
        // ends the _Wait loop.
        this.performance = performance;
        PerformerState = PerformerStateType.StartPerformance;
    }

    public void NotifyLeave(CharacterState_Decoparts_PKidsStagePerfomer target)
    {
        leaveChara = target.character;
    }

    public bool QuitState { get; private set; }

    private void _CheckFull()
    {
        // When the stage reports it is full for this performer, the character is sent to
        // GotoDecoparts. If an abort is already requested, nothing changes here.
        if (!stage.FullPerformer(performer))
        {
            return;
        }

        if (!RequestingAbort())
        {
            ChangeState(CharacterState.GotoDecoparts, new CharacterState_GotoDecoparts.TargetParam(objManager, null));
            QuitCurrentState();
        }
    }

    protected override IEnumerator DecopartsRoutine(object param_, bool resumed)
    {
        stage = (PKidsStage)decoparts; // StateBaseが保持しているdecopartsをstageにするだけ
        param = (PKidsStage.RoutineParam)param_;
        PerformerState = PerformerStateType.Wait;

        performer = stage.AssignPerformer(character, this);
        // A null slot means none was free. Without a pending abort, the character is redirected to
        // GotoDecoparts before quitting.
        if (performer == null)
        {
            if (!RequestingAbort())
            {
                ChangeState(CharacterState.GotoDecoparts, new CharacterState_GotoDecoparts.TargetParam(objManager, null));
                yield return null;
            }
            QuitCurrentState();
            yield return null;
        }

        // One pass per show. The loop repeats only when encore was set during the show and no
        // abort is requested.
        do
        {
            RunAsyncAndBlockedResume(_Wait());
            yield return null;
            RunAsyncAndBlockedResume(_Performance());
            yield return null;

            if (encore)
            {
                // Encore path: run along the repeat route, then back to this performer's wait
                // point, then play a short motion before the next _Wait.
                GotoRunningLinerNoNormalize(TransformPoint(stage.perfomerRepeatRoute), false);
                yield return null;
                GotoRunningLinerNoNormalize(stage.GetPerformerWaitPoint(performer), false);
                yield return null;
                PlayAnimeAsync(CharaAnime.FarmCare, false);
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

    IEnumerator _Performance()
    {
        encore = false;
        GotoRunningLinerNoNormalize(decoparts.TransformPoint(stage.perfomerInRoute), false);
        yield return null;

        // performer.index selects this performer's start point and last point, and lengthens some
        // reactions. For example, index 1 plays the closing Wait motion 3 times and the leaving
        // heartbroken motion 6 times.
        int performerIndex = performer.index;
        GotoRunningLinerNoNormalize(TransformPoint(performance.startPoint[performerIndex]), false);
        yield return null;
        SetLookDirection(stage.GetVisitorCenter());
        // Facing is sampled once, after turning to the audience centre, and is reused to mirror
        // the side of every action below.
        bool visitorIsLeft = Character.IsLeft(character.Direction);
        PlayLoop(CharaAnime.Wait);
        PerformerState = PerformerStateType.StandBy;
        // Clearing EntryPerformer stops the visitors' cheering branch once this performer stands
        // ready.
        stage.EntryPerformer = false;

        _ActiveMicstand();

        // Waits frame by frame until every performer is in StandBy. It gives up early on an abort
        // request, a leaving character or AbortPerformance, and those cases are handled at the top
        // of the show loop.
        while (!stage.IsAllStandby())
        {
            if (RequestingAbort())
            {
                break;
            }
            if (leaveChara != null || AbortPerformance)
            {
                break;
            }
            yield return null;
        }
        yield return null;
        WaitAsync(1.0f);
        yield return null;

        bool isSinger = stage.IsSinger(performer);
        int actionIndex = 0;
        // Phase counter, -1 while the first list plays. Example with performance.loopCount 2:
        // after the first list it becomes 0 and the loop list plays, then 1 and the loop list
        // again, then 2 and the last list, then 3 ends the show. With loopCount 0 the last list
        // follows the first directly.
        int loopCount = -1;
        List<PKidsStage.PerformerAction> actions = isSinger ? performance.singerFirstActions : performance.firstActions;

        stage.PlayStageBGM();
        PerformerState = PerformerStateType.NowPerformance;
        while (true)
        {
            // Any break-off condition ends the show: music stops, and AbortPerformance is set so
            // the action loop and the standby wait see it too.
            if (leaveChara != null || AbortPerformance || RequestingAbort())
            {
                if (RequestingAbort())
                {
                    stage.NotifyLeave(this);  // Leave用のフラグ保持
                }
                stage.StopStageBGM();
                AbortPerformance = true;
                if (leaveChara != null)
                {
                    PlayLoop(CharaAnime.Heartbroken2);
                    // Time advances by deltaTime each frame, giving about five seconds of watching
                    // the leaving character unless an abort is requested.
                    for (float time = 0.0f; time < 5.0f && RequestingAbort() == false; time += UnityEngine.Time.deltaTime)
                    {
                        SetLookDirection(leaveChara.transform.localPosition);
                        yield return null;
                    }
                }
                _InactiveMicstand();

                // Without an abort request, the performer walks out point by point at walk speed.
                // Under an abort request, it runs the out route instead.
                if (!RequestingAbort())
                {
                    PlayAnimeAsync(CharaAnime.Heartbroken, 5 + performerIndex, false);
                    yield return null;
                    foreach (var p in TransformPoint(stage.perfomerOutRoute))
                    {
                        SetLookDirection(p);
                        PlayLoop(CharaAnime.HeartbrokenWalk);
                        // The duration is the XY distance divided by WalkSpeed; for example, 2
                        // units at speed 1 takes 2 seconds.
                        float time = ((Vector2)(p - GetPosition())).magnitude / character.WalkSpeed;
                        MoveLinearAsyncWithTime(p, time);
                        yield return null; // 次のステートになるとGotoRunningLinerNoNormalizeでは移動できない
                    }
                }
                else
                {
                    GotoRunningLinerNoNormalize(TransformPoint(stage.perfomerOutRoute), false);
                    yield return null;
                }
                QuitCurrentState();
                yield return null;
                break;
            }
            // actionIndex wraps to 0 when it reaches the count, so each action list must hold at
            // least one entry for this lookup.
            PKidsStage.PerformerAction action = actions[actionIndex];
            // 視聴者が下手ならperformerは上手あり向きを上手に片寄せ
            character.SetLeftOrRight(visitorIsLeft ^ action.left);
            // Mathf.Max makes every action play at least once, even with a loopCount of 0 or
            // below. A break-off condition stops the repeats and is handled at the next pass.
            for (int loop = Mathf.Max(1, action.loopCount); loop > 0; loop--)
            {
                if (RequestingAbort())
                {
                    break;
                }
                if (leaveChara != null || AbortPerformance)
                {
                    break;
                }
                PlayLoopOnlyOnce(action.anime);
                yield return null;
            }
            if (++actionIndex == actions.Count)
            {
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
                    stage.StopStageBGM();
                    // Only the performer with index 0 plays the closing sound effect.
                    if (performerIndex == 0)
                    {
                        stage.PlayActionSE();
                    }
                    PerformerState = PerformerStateType.EndPerformance;
                    PlayAnimeAsync(CharaAnime.Wait, false);
                    yield return null;
                    _InactiveMicstand();

                    // With visitors present, the performer plays the thank-you motion. With none,
                    // it glances at another performer and plays a glad motion instead.
                    if (stage.GetVisitors() > 0)
                    {
                        PlayAnimeAsync(CharaAnime.Wait, 2 + performerIndex, false); // ありがとうございました
                        yield return null;
                    }
                    else
                    {
                        _LookAtherPerformer();
                        PlayAnimeAsync(CharaAnime.GladMute2, 5, false);
                        yield return null;
                    }
                    GotoRunningLinerNoNormalize(TransformPoint(stage.perfomerOutRoute), false);
                    yield return null;

                    GotoRunningLinerNoNormalize(TransformPoint(stage.perfomerLastPoint[performerIndex]), false);
                    yield return null;
                    // A closing reaction plays only when no encore was requested and visitors
                    // remain. It is split evenly at random between two motions.
                    if (!encore && stage.GetVisitors() > 0)
                    {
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
            yield return null;
        }
        // Reached through either break, so EndPerformance is also set for the break-off path.
        PerformerState = PerformerStateType.EndPerformance;
    }

    IEnumerator _Wait()
    {
        PerformerState = PerformerStateType.Wait;
        SetLookDirection(stage.GetVisitorCenter());
        animeManager.PlayLoop(CharaAnime.Wait, false);
        // Every 5 seconds of waiting, a surprise motion plays; subtracting the interval keeps the
        // leftover time.
        float actionInterval = 5.0f;
        float actionTimer = 0.0f;

        // The wait continues while any of the 30 seconds remain or visitors exist. After 30
        // seconds with no visitor, the performer gives up.
        float waitLimit = 30.0f;
        while (RequestingAbort() == false && PerformerState == PerformerStateType.Wait && (waitLimit > 0.0f || stage.ExistVisitor()))
        {
            float dt = Time.deltaTime;
            actionTimer += dt;
            waitLimit -= dt;

            // Move is a marker. If StartPerformance changes the state during the yields below, the
            // check after moving leaves the new state alone and the loop condition ends the wait.
            PerformerState = PerformerStateType.Move;
            if (actionTimer > actionInterval)
            {
                PlayAnimeAsync(CharaAnime.SurpriseMute, false);
                yield return null;
                PlayLoop(CharaAnime.Wait);
                actionTimer -= actionInterval;
            }
            Vector3 waitPoint = stage.GetPerformerWaitPoint(performer);
            // A squared distance of 0.01 means the performer walks back only when it is more than
            // 0.1 units from its wait point.
            if ((GetPosition() - waitPoint).sqrMagnitude > 0.01f)
            {
                GotoWalkLiner(waitPoint);
                yield return null;
                PlayLoop(CharaAnime.Wait);
            }
            if (PerformerState == PerformerStateType.Move)
            {
                PerformerState = PerformerStateType.Wait;
            }

            _CheckFull();

            SetLookDirection(stage.GetVisitorCenter());
            yield return null;
        }
        // Give-up path: PerformerState becomes Abort, the slot is freed, a reaction matching the
        // cause plays, and the state quits. A normal start skips this block.
        if (RequestingAbort() || (waitLimit < 0.0f && !stage.ExistVisitor()))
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

    void _InactiveMicstand()
    {
        // Repeat calls do nothing once micstand is null, so each exit path can call this; the
        // field is cleared even without a stage.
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

    void _LookAtherPerformer()
    {
        // Tries up to five random picks to find another performer, skipping picks of itself. With
        // two performers, all five picks miss one time in 32 and the facing stays unchanged. A
        // null entry, or one without a character, ends the search without turning.
        List<PKidsStage.Performer> performers = stage.GetPerformers();
        if (performers.Count <= 1)
        {
            return;
        }
        for (int i = 0; i < 5; ++i)
        {
            PKidsStage.Performer p = performers[UnityEngine.Random.Range(0, performers.Count)];
            if (p == performer)
            {
                continue;
            }
            if (p != null && p.chara != null)
            {
                SetLookDirection(p.chara.transform.localPosition);
            }
            break;
        }
    }

    void _PlaySing()
    {
        SoundManager sound = EL_Singleton<SoundManager>.GetInstance();
        // Starts the Vocal sound effect only when it is not already playing, so repeated calls do
        // not stack it.
        if (sound.IsPlayingSE(SoundManager.SE.Vocal) == false)
        {
            sound.Play(SoundManager.SE.Vocal, -1);
        }
    }
}
