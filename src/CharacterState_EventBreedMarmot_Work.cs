/*
 * Drives a character through an endless, randomized routine at the marmot event bench: waiting,
 * stroking in front of it, and sitting, sleeping or rejoicing on it, with the bench told of each
 * step. Routine asks MarmotEventBench.GetNextAction for each next action from the previous one. It
 * then uses that pair to pick the walk or jump between the wait spot, the stroke spot and the
 * bench top before running the action coroutine. Interrupts are registered only at house state
 * LEVEL1 to LEVEL3. They end the work when the state leaves LEVEL2/LEVEL3, or react when the
 * ObjectManager stops being fixed. Timed waits end early on an abort request.
 */
using System.Collections;
using UnityEngine;

public class CharacterState_EventBreedMarmot_Work : CharacterStateBase {

    /// <summary>
    /// Bench component on the same GameObject as m_EventBreed. It supplies positions, timing ranges
    /// and the next action, and is notified of each step. It stays null when the param has no
    /// EventBreedManager.
    /// </summary>
    MarmotEventBench m_Decoparts;
    EventBreedManager m_EventBreed;
    MarmotEventBench.RoutineParam m_Param;
    /// <summary>
    /// ObjectManager of the bench. Its IsFixed result drives the moving interrupt, and its m_Coord
    /// is the base cell for _ResetAction.
    /// </summary>
    ObjectManager m_ObjManager;

    /// <summary>
    /// Previous and current action. Each loop pass shifts the current one into previous, and the
    /// pair decides which transition path runs before the next action.
    /// </summary>
    MarmotEventBench.ACTION_TYPE m_PreActionType = MarmotEventBench.ACTION_TYPE.NONE;
    MarmotEventBench.ACTION_TYPE m_NowActionType = MarmotEventBench.ACTION_TYPE.NONE;

    /// <summary>
    /// Starts true so the first loop pass in Routine does a reset and a wait setup instead of
    /// asking for a next action. _WaitAction also reads it to skip its timed wait on that pass.
    /// </summary>
    bool m_IsDecopartsMoving = true;

    public CharacterState_EventBreedMarmot_Work(Character chara, CharacterAnimeManager anime, object param, bool resume)
    : base(chara, anime, CharacterState.EventBreedMarmot_Work, CharacterStateType.Work) {

        // param must be the event's GameObject. The EventBreedManager is read from it, and the
        // ObjectManager and MarmotEventBench are looked up on that same object.
        m_EventBreed = (param as GameObject).GetComponent<EventBreedManager>();
        m_IsDecopartsMoving = true;
        m_PreActionType = MarmotEventBench.ACTION_TYPE.NONE;
        m_NowActionType = MarmotEventBench.ACTION_TYPE.NONE;

        if (m_EventBreed != null) {
            m_ObjManager = m_EventBreed.GetComponent<ObjectManager>();
            m_Decoparts = m_EventBreed.GetComponent<MarmotEventBench>();
        }

        // Interrupts are registered only for LEVEL1, LEVEL2 and LEVEL3. In any other house state
        // neither IsRoutineCompleted nor IsDecopartsMoving is installed.
        var state = MarmotEventUtil.GetMarmotHouseState();
        if ((state == MarmotEventUtil.STATE.LEVEL1)
         || (state == MarmotEventUtil.STATE.LEVEL2)
         || (state == MarmotEventUtil.STATE.LEVEL3)) {
            RegisterInterrupt(IsRoutineCompleted, OnRoutineCompleted);
            RegisterInterrupt(IsDecopartsMoving, OnDecopartsMoving);
        }
    }

    /// <summary>
    /// Restores the shadow and lets the bench finish its side. The null check covers a param
    /// without an EventBreedManager.
    /// </summary>
    public override void OnFinished() {
        base.OnFinished();
        RestoreShadow();
        if (m_Decoparts != null) {
            m_Decoparts.Finish();
        }
    }

    /// <summary>
    /// True for every state other than LEVEL2 and LEVEL3. So at LEVEL1, where the interrupt is
    /// still registered, the work is reported as complete; LEVEL3, for example, gives false and the
    /// routine continues.
    /// </summary>
    bool IsRoutineCompleted() {
        var state = MarmotEventUtil.GetMarmotHouseState();
        if ((state == MarmotEventUtil.STATE.LEVEL2)
         || (state == MarmotEventUtil.STATE.LEVEL3)) {
            return false;
        } else {
            // マーモットの相手をやめる
            return true;
        }
    }

    /// <summary>
    /// Resets the marmot on the bench before running GladAndQuitRoutine, the exit path for a
    /// completed routine.
    /// </summary>
    IEnumerator OnRoutineCompleted() {
        RestoreShadow();

        m_Decoparts.MarmotReset();

        RunAsyncAndBlockedResume(GladAndQuitRoutine());

        yield return null;
    }

    /// <summary>
    /// Reports movement only when an ObjectManager exists and is not fixed. Without one, this check
    /// always returns false.
    /// </summary>
    bool IsDecopartsMoving() {
        if (m_ObjManager == null) {
            return false;
        }
        return !m_ObjManager.IsFixed();
    }

    /// <summary>
    /// At LEVEL1 the character leaves the state outright from a normalized position, and
    /// LastUseDecopartsTime is stamped. At higher levels the marmot is reset and the character is
    /// parked at the bench entry point in the wait loop. It then restarts from
    /// EventBreedMarmot_Init with the event GameObject, the same param type this constructor
    /// expects.
    /// </summary>
    IEnumerator OnDecopartsMoving() {
        RestoreShadow();

        var state = MarmotEventUtil.GetMarmotHouseState();
        if (state == MarmotEventUtil.STATE.LEVEL1) {
            // マーモットの相手をやめる
            SetPosition(NormalizePosition(GetPosition()));
            character.LastUseDecopartsTime = GameController.GetNowTime();
            QuitCurrentState();
            yield return null;
        } else {
            m_Decoparts.MarmotReset();

            SetPosition(m_Decoparts.GetEntryPoint());
            animeManager.PlayLoop(CharaAnime.Wait, false);

            yield return null;

            // Marmot初期化状態に戻る
            ChangeState(CharacterState.EventBreedMarmot_Init, m_EventBreed.gameObject);
            yield return null;
            yield return null;
        }

    }

    /// <summary>
    /// Starts with a reset walk and MarmotReady, then loops forever. Each pass is either the
    /// first-pass setup, while the flag is set, or one transition plus one action chosen by
    /// GetNextAction.
    /// </summary>
    public override IEnumerator Routine(object param, bool resumed) {

        RunAsyncAndBlockedResume(_ResetAction());
        yield return null;

        m_Decoparts.MarmotReady();

        while (true) {

            // First pass: both action types become WAIT, so the next GetNextAction call starts
            // from WAIT. _WaitAction clears the flag and skips its timed wait, so this pass is
            // only the reset walk.
            if (m_IsDecopartsMoving == true) {
                m_PreActionType = MarmotEventBench.ACTION_TYPE.WAIT;
                m_NowActionType = MarmotEventBench.ACTION_TYPE.WAIT;

                RunAsyncAndBlockedResume(_ResetAction());
                yield return null;

                RunAsyncAndBlockedResume(_WaitAction());
                yield return null;

                m_IsDecopartsMoving = false;
            } else {
                m_PreActionType = m_NowActionType;
                // GetNextAction decides from the previous action. A value matching none of the
                // cases skips straight to the yield at the end of the pass.
                m_NowActionType = m_Decoparts.GetNextAction(m_PreActionType);

                switch (m_NowActionType) {

                    case MarmotEventBench.ACTION_TYPE.WAIT: {
                            // Leaving any bench action, the bench is told first; the character
                            // then walks onto the bench top, jumps down and walks to the wait
                            // spot. From WAIT no move is needed.
                            if (m_PreActionType == MarmotEventBench.ACTION_TYPE.BENCH_SIT
                             || m_PreActionType == MarmotEventBench.ACTION_TYPE.BENCH_SLEEP
                             || m_PreActionType == MarmotEventBench.ACTION_TYPE.BENCH_GLAD) {
                                m_Decoparts.MarmotBenchToWait();
                                RunAsyncAndBlockedResume(_BenchToWaitPosition());
                                yield return null;

                            } else if (m_PreActionType == MarmotEventBench.ACTION_TYPE.FRONT_STROKE) {
                                // From the stroke spot the character only walks back to the wait
                                // spot.
                                m_Decoparts.MarmotStrokeToWait();
                                RunAsyncAndBlockedResume(_StrokeToWaitPosition());
                                yield return null;
                            }

                            RunAsyncAndBlockedResume(_WaitAction());
                            yield return null;

                            break;
                        }

                    case MarmotEventBench.ACTION_TYPE.FRONT_STROKE: {

                            // From the bench the character comes down to the wait spot and then
                            // walks to the stroke spot. From WAIT only the second walk runs, and a
                            // repeated FRONT_STROKE stays in place.
                            if (m_PreActionType == MarmotEventBench.ACTION_TYPE.BENCH_SIT
                             || m_PreActionType == MarmotEventBench.ACTION_TYPE.BENCH_SLEEP
                             || m_PreActionType == MarmotEventBench.ACTION_TYPE.BENCH_GLAD) {
                                m_Decoparts.MarmotBenchToStroke();
                                RunAsyncAndBlockedResume(_BenchToWaitPosition());
                                yield return null;

                                RunAsyncAndBlockedResume(_WaitToStrokePosition());
                                yield return null;

                            } else if (m_PreActionType == MarmotEventBench.ACTION_TYPE.WAIT) {
                                m_Decoparts.MarmotWaitToStroke();
                                RunAsyncAndBlockedResume(_WaitToStrokePosition());
                                yield return null;
                            }

                            // No yield follows this call; the yield at the end of the pass comes
                            // next.
                            RunAsyncAndBlockedResume(_FrontStrokeAction());

                            break;
                        }

                    case MarmotEventBench.ACTION_TYPE.BENCH_SIT: {

                            // The three bench cases share one approach. From the stroke spot the
                            // character walks back to the wait spot, then walks under the bench
                            // and jumps on. From WAIT only the second part runs, and after another
                            // bench action the character is already on the bench.
                            if (m_PreActionType == MarmotEventBench.ACTION_TYPE.FRONT_STROKE) {
                                m_Decoparts.MarmotStrokeToBench();
                                RunAsyncAndBlockedResume(_StrokeToWaitPosition());
                                yield return null;

                                RunAsyncAndBlockedResume(_WaitToBenchPosition());
                                yield return null;
                            } else if (m_PreActionType == MarmotEventBench.ACTION_TYPE.WAIT) {
                                m_Decoparts.MarmotWaitToBench();
                                RunAsyncAndBlockedResume(_WaitToBenchPosition());
                                yield return null;
                            }

                            RunAsyncAndBlockedResume(_BenchSitAction());
                            yield return null;

                            break;
                        }

                    case MarmotEventBench.ACTION_TYPE.BENCH_SLEEP: {

                            if (m_PreActionType == MarmotEventBench.ACTION_TYPE.FRONT_STROKE) {
                                m_Decoparts.MarmotStrokeToBench();
                                RunAsyncAndBlockedResume(_StrokeToWaitPosition());
                                yield return null;

                                RunAsyncAndBlockedResume(_WaitToBenchPosition());
                                yield return null;
                            } else if (m_PreActionType == MarmotEventBench.ACTION_TYPE.WAIT) {
                                m_Decoparts.MarmotWaitToBench();
                                RunAsyncAndBlockedResume(_WaitToBenchPosition());
                                yield return null;
                            }

                            RunAsyncAndBlockedResume(_BenchSleepAction());
                            yield return null;

                            break;
                        }

                    case MarmotEventBench.ACTION_TYPE.BENCH_GLAD: {

                            if (m_PreActionType == MarmotEventBench.ACTION_TYPE.FRONT_STROKE) {
                                m_Decoparts.MarmotStrokeToBench();
                                RunAsyncAndBlockedResume(_StrokeToWaitPosition());
                                yield return null;

                                RunAsyncAndBlockedResume(_WaitToBenchPosition());
                                yield return null;
                            } else if (m_PreActionType == MarmotEventBench.ACTION_TYPE.WAIT) {
                                m_Decoparts.MarmotWaitToBench();
                                RunAsyncAndBlockedResume(_WaitToBenchPosition());
                                yield return null;
                            }

                            RunAsyncAndBlockedResume(_BenchGladAction());
                            yield return null;

                            break;
                        }
                }
                yield return null;
            }
        }
    }


    /// <summary>
    /// Goes from the wait spot to under the bench, then jumps onto the bench top, turning to face
    /// each target before moving. It is the reverse of _BenchToWaitPosition.
    /// </summary>
    IEnumerator _WaitToBenchPosition() {
        SetLookDirection(TransformPoint(m_Decoparts.m_WaitParam.position));
        GotoRunningLinerNoNormalize(TransformPoint(m_Decoparts.m_WaitParam.position));
        yield return null;

        SetLookDirection(TransformPoint(m_Decoparts.m_BenchCommonParam.underBenchPosition));
        GotoRunningLinerNoNormalize(TransformPoint(m_Decoparts.m_BenchCommonParam.underBenchPosition));
        yield return null;

        SetLookDirection(TransformPoint(m_Decoparts.m_BenchCommonParam.onBenchPosition));
        PlayJumpMotionAsync(TransformPoint(m_Decoparts.m_BenchCommonParam.onBenchPosition));
        yield return null;
    }
    /// <summary>
    /// Starts by walking to onBenchPosition so the jump down always begins from the same point,
    /// then walks on to the wait spot.
    /// </summary>
    IEnumerator _BenchToWaitPosition() {
        SetLookDirection(TransformPoint(m_Decoparts.m_BenchCommonParam.onBenchPosition));
        GotoRunningLinerNoNormalize(TransformPoint(m_Decoparts.m_BenchCommonParam.onBenchPosition));
        yield return null;

        SetLookDirection(TransformPoint(m_Decoparts.m_BenchCommonParam.underBenchPosition));
        PlayJumpMotionAsync(TransformPoint(m_Decoparts.m_BenchCommonParam.underBenchPosition));
        yield return null;

        SetLookDirection(TransformPoint(m_Decoparts.m_WaitParam.position));
        GotoRunningLinerNoNormalize(TransformPoint(m_Decoparts.m_WaitParam.position));
        yield return null;
    }

    /// <summary>
    /// The stroke approach always passes through the wait spot, so Routine can chain it after the
    /// bench-to-wait walk.
    /// </summary>
    IEnumerator _WaitToStrokePosition() {
        SetLookDirection(TransformPoint(m_Decoparts.m_WaitParam.position));
        GotoRunningLinerNoNormalize(TransformPoint(m_Decoparts.m_WaitParam.position));
        yield return null;

        SetLookDirection(TransformPoint(m_Decoparts.m_FrontStrokeParam.position));
        GotoRunningLinerNoNormalize(TransformPoint(m_Decoparts.m_FrontStrokeParam.position));
        yield return null;
    }
    IEnumerator _StrokeToWaitPosition() {
        SetLookDirection(TransformPoint(m_Decoparts.m_FrontStrokeParam.position));
        GotoRunningLinerNoNormalize(TransformPoint(m_Decoparts.m_FrontStrokeParam.position));
        yield return null;

        SetLookDirection(TransformPoint(m_Decoparts.m_WaitParam.position));
        GotoRunningLinerNoNormalize(TransformPoint(m_Decoparts.m_WaitParam.position));
        yield return null;
    }

    /// <summary>
    /// Runs to a grid cell beside the bench's ObjectManager coordinate: offset (-1, 0) normally,
    /// (1, 2) when the bench is turned. For m_Coord (10, 5) that is (9, 5), or (11, 7) when turned.
    /// </summary>
    IEnumerator _ResetAction() {
        var correction = new Vector2Int(-1, 0);
        if (m_Decoparts.IsTurned() == false) {
            correction = new Vector2Int(-1, 0);
        } else {
            correction = new Vector2Int(1, 2);
        }

        GotoRunning(m_ObjManager.m_Coord + correction, true);
        yield return null;
    }

    /// <summary>
    /// Faces the bench's local origin. On the first pass the flag is cleared and no wait is played.
    /// Otherwise the wait loop runs for a random time between minTime and maxTime, cut short by an
    /// abort request.
    /// </summary>
    IEnumerator _WaitAction() {
        SetLookDirection(TransformPoint(new Vector3(0, 0)));
        if (m_IsDecopartsMoving) {
            m_IsDecopartsMoving = false;
        } else {
            animeManager.PlayLoop(CharaAnime.Wait);
            WaitForSecondWithRequestingAbort(Random.Range(m_Decoparts.m_WaitParam.minTime, m_Decoparts.m_WaitParam.maxTime));
            yield return null;
        }
    }

    /// <summary>
    /// Half-sits, waits halfSitTime, turns to the common look point and waits again. It then plays
    /// Sitdown while moving to sitPosition over the animation's length.
    /// </summary>
    IEnumerator _BenchSitAction() {
        animeManager.PlayLoop(CharaAnime.HalfSitting);
        yield return null;
        WaitForSecond(m_Decoparts.m_BenchCommonParam.halfSitTime);
        yield return null;

        SetLookDirection(TransformPoint(m_Decoparts.m_BenchCommonParam.lookPoint));
        WaitForSecond(m_Decoparts.m_BenchCommonParam.halfSitTime);
        yield return null;

        PlayAnimeAndMoveAsync(CharaAnime.Sitdown, TransformPoint(m_Decoparts.m_BenchSitParam.sitPosition), animeManager.GetAnimeLength(CharaAnime.Sitdown));
        yield return null;

        // Uses nested random counts: an outer number of rounds, each with its own sit count. So
        // loopCount 2 with sit counts 3 and 1 gives four MarmotBenchSit calls and four timed sits.
        var loopCount = Random.Range(m_Decoparts.m_BenchSitParam.minLoopCount, m_Decoparts.m_BenchSitParam.maxLoopCount);

        for (var loopIndex = 0; loopIndex < loopCount; loopIndex++) {
            var sitCount = Random.Range(m_Decoparts.m_BenchSitParam.minCount, m_Decoparts.m_BenchSitParam.maxCount);
            for (var sitIndex = 0; sitIndex < sitCount; sitIndex++) {
                m_Decoparts.MarmotBenchSit();
                animeManager.PlayLoop(CharaAnime.Sit);
                // After an abort request each remaining wait ends at its first check, but the
                // loops still run their remaining iterations.
                WaitForSecondWithRequestingAbort(Random.Range(m_Decoparts.m_BenchSitParam.minTime, m_Decoparts.m_BenchSitParam.maxTime));
                yield return null;
            }
        }

        // Sits up back to onBenchPosition, the point that _BenchToWaitPosition and the next bench
        // action start from.
        PlayAnimeAndMoveAsync(CharaAnime.Situp, TransformPoint(m_Decoparts.m_BenchCommonParam.onBenchPosition), animeManager.GetAnimeLength(CharaAnime.Situp));
        yield return null;
    }

    /// <summary>
    /// Uses the same half-sit approach as _BenchSitAction, then faces the sleep look point and
    /// plays SleepBegin. It loops Sleeping for a random abortable time, plays SleepEnd and turns
    /// back to the common look point.
    /// </summary>
    IEnumerator _BenchSleepAction() {

        animeManager.PlayLoop(CharaAnime.HalfSitting);
        yield return null;
        WaitForSecond(m_Decoparts.m_BenchCommonParam.halfSitTime);
        yield return null;

        SetLookDirection(TransformPoint(m_Decoparts.m_BenchCommonParam.lookPoint));
        WaitForSecond(m_Decoparts.m_BenchCommonParam.halfSitTime);
        yield return null;

        SetLookDirection(TransformPoint(m_Decoparts.m_BenchSleepParam.lookPoint));
        PlayAnimeAsync(CharaAnime.SleepBegin);
        yield return null;

        animeManager.PlayLoop(CharaAnime.Sleeping);
        WaitForSecondWithRequestingAbort(Random.Range(m_Decoparts.m_BenchSleepParam.minTime, m_Decoparts.m_BenchSleepParam.maxTime));
        yield return null;

        PlayAnimeAsync(CharaAnime.SleepEnd);
        yield return null;

        SetLookDirection(TransformPoint(m_Decoparts.m_BenchCommonParam.lookPoint));
    }

    /// <summary>
    /// Each round plays Glad once per count, notifying the bench each time, then rests in the wait
    /// loop for a random abortable time. The character does not move off the bench top here.
    /// </summary>
    IEnumerator _BenchGladAction() {
        SetLookDirection(TransformPoint(m_Decoparts.m_BenchCommonParam.lookPoint));

        var loopCount = Random.Range(m_Decoparts.m_BenchGladParam.minLoopCount, m_Decoparts.m_BenchGladParam.maxLoopCount);
        for (var loopIndex = 0; loopIndex < loopCount; loopIndex++) {
            var gladCount = Random.Range(m_Decoparts.m_BenchGladParam.minCount, m_Decoparts.m_BenchGladParam.maxCount);
            for (var gladIndex = 0; gladIndex < gladCount; gladIndex++) {
                m_Decoparts.MarmotBenchGlad();
                PlayAnimeAsync(CharaAnime.Glad, 1);
                yield return null;
            }
            animeManager.PlayLoop(CharaAnime.Wait);
            WaitForSecondWithRequestingAbort(Random.Range(m_Decoparts.m_BenchGladParam.minTime, m_Decoparts.m_BenchGladParam.maxTime));
            yield return null;
        }
    }

    /// <summary>
    /// The bench is notified once. Each round then faces strokeLookPoint for a random number of
    /// HalfSittingStrokeBack plays, and faces waitLookPoint for an abortable wait.
    /// </summary>
    IEnumerator _FrontStrokeAction() {

        m_Decoparts.MarmotStroke();

        var loopCount = Random.Range(m_Decoparts.m_FrontStrokeParam.minLoopCount, m_Decoparts.m_FrontStrokeParam.maxLoopCount);
        for (var index = 0; index < loopCount; index++) {
            SetLookDirection(TransformPoint(m_Decoparts.m_FrontStrokeParam.strokeLookPoint));
            PlayAnimeAsync(CharaAnime.HalfSittingStrokeBack, Random.Range(m_Decoparts.m_FrontStrokeParam.minCount, m_Decoparts.m_FrontStrokeParam.maxCount));
            yield return null;

            SetLookDirection(TransformPoint(m_Decoparts.m_FrontStrokeParam.waitLookPoint));
            animeManager.PlayLoop(CharaAnime.Wait);
            WaitForSecondWithRequestingAbort(Random.Range(m_Decoparts.m_FrontStrokeParam.minTime, m_Decoparts.m_FrontStrokeParam.maxTime));
            yield return null;
        }

    }

    /// <summary>
    /// Maps a point from the bench's parameter blocks through the bench's own TransformPoint before
    /// it is used as a move or look target.
    /// </summary>
    Vector3 TransformPoint(Vector3 p) {
        return m_Decoparts.TransformPoint(p);
    }

    void WaitForSecondWithRequestingAbort(float s) {
        RunAsyncAndBlockedResume(_WaitForSecondWithRequestingAbort(s));
    }

    /// <summary>
    /// Counts down by Time.deltaTime each frame, so 1.0 s at 60 fps lasts about 60 frames. A zero
    /// or negative s returns at once, and an abort request ends it before the next yield.
    /// </summary>
    IEnumerator _WaitForSecondWithRequestingAbort(float s) {
        while (s > 0.0f) {
            s -= Time.deltaTime;
            if (RequestingAbort()) {
                yield break;
            }
            yield return null;
        }
    }
}
