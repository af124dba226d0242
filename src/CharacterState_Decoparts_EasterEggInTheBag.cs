/*
 * Runs a character through one visit to an EasterEggInTheBag decoration. It jumps from the entry
 * point to the first action point, then either sleeps there or sits at the second action point for
 * a random time, and finally jumps out to the exit point. DecopartsRoutine turns the offsets into
 * positions and keeps running _Sleep while actionType_ is SLEEP. _Sleep sets it to END when done,
 * which ends that loop. OnDecopartsMoving and OnFinished use the stored routineParam_ to call
 * Finish with the entry index and restore the shadow.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Random = UnityEngine.Random;

public class CharacterState_Decoparts_EasterEggInTheBag : CharacterState_DecopartsBase
{
    Vector3 DEFAULT_POSITION = Vector3.zero;

    EasterEggInTheBag.RoutineParam routineParam_;

    /// <summary>
    /// Shared between DecopartsRoutine and _Sleep. The routine loop keeps starting _Sleep until
    /// _Sleep sets END.
    /// </summary>
    EasterEggInTheBag.ActionType actionType_;

    public CharacterState_Decoparts_EasterEggInTheBag(Character chara, CharacterAnimeManager anime, System.Object param, bool resume)
        : base(chara, anime, CharacterState.Decoparts_EasterEggInTheBag) {
    }

    public override void OnFinished() {
        base.OnFinished();
        if (decoparts != null && routineParam_ != null) {
            ((EasterEggInTheBag)decoparts).Finish(routineParam_.entryIndex);
        }
        RestoreShadow();
    }

    /// <summary>
    /// Snaps the character to the entry point and resets the bag's scale and rotation before the
    /// base moving behaviour. Like OnFinished, it calls Finish with entryIndex, but only once
    /// routineParam_ exists.
    /// </summary>
    protected override IEnumerator OnDecopartsMoving() {
        if (decoparts != null && routineParam_ != null) {
            SetPosition(decoparts.transform.localPosition + routineParam_.entryPoint);
        }
        if (decoparts != null) {
            decoparts.transform.localScale = Vector3.one;
            decoparts.transform.localRotation = Quaternion.Euler(Vector3.zero);
            if (routineParam_ != null) {
                ((EasterEggInTheBag)decoparts).Finish(routineParam_.entryIndex);
            }
        }
        //影つける
        RestoreShadow();
        RunAsyncAndBlockedResume(base.OnDecopartsMoving());
        yield return null;
    }

    protected override IEnumerator DecopartsRoutine(System.Object param_, bool resumed) {
        routineParam_ = (EasterEggInTheBag.RoutineParam)param_;
        DEFAULT_POSITION = GetPosition();
        Vector3 entryPosition = decoparts.transform.localPosition + routineParam_.entryPoint;
        List<Vector3> actionPosition = routineParam_.actionPoint;
        // Adds the decoration's position to each action point in place, so
        // routineParam_.actionPoint itself holds absolute positions afterwards. _Sleep reads index
        // 0, and index 1 when it sits, so the list needs two entries.
        for (int actionNum = actionPosition.Count, i = 0; i < actionNum; ++i) {
            actionPosition[i] = decoparts.transform.localPosition + actionPosition[i];
        }
        Vector3 exitPosition = decoparts.transform.localPosition + routineParam_.exitPoint;

        // entryIndex 0 and 1 both choose SLEEP; any other value leaves actionType_ as it was.
        switch (routineParam_.entryIndex) {
            case 0:
                actionType_ = EasterEggInTheBag.ActionType.SLEEP;
                break;
            case 1:
                actionType_ = EasterEggInTheBag.ActionType.SLEEP;
                break;
        }
        while (true) {
            if (actionType_ == EasterEggInTheBag.ActionType.SLEEP) {
                // sleepMinTime and sleepMaxTime are floats, so the sleep length can be any value
                // in that range, both ends included.
                RunAsyncAndBlockedResume(_Sleep(entryPosition, actionPosition, exitPosition, Random.Range(routineParam_.sleepMinTime, routineParam_.sleepMaxTime)));
            } else if (actionType_ == EasterEggInTheBag.ActionType.END) {
                break;
            }
            yield return null;
        }
    }

    protected IEnumerator _Sleep(Vector3 entryPosition, List<Vector3> actionPosition, Vector3 exitPosition, float sleepTime) {
        SetLookDirection(actionPosition[0]);

        Vector3 jumpStartPosition = entryPosition;
        Vector3 jumpEndPosition = actionPosition[0];
        PlayJumpMotionAsync(jumpEndPosition, DEFAULT_JUMP_SPEED, DEFAULT_JUMP_HEIGHT);
        yield return null;

        bool sleep = false;
        if (Random.Range(0.0f, 1.0f) > 0.5f) //50%で平和寝
        {
            sleep = true;
        }

        if (sleep) {
            //寝る場合
            animeManager.PlayLoop(CharaAnime.Wait);
            SetDirection(true);
            character.SetFront();
            yield return null;

            SetDirection(true);
            character.SetFront();
            PlayAnimeAsync(CharaAnime.SleepBegin, false);
            yield return null;
            animeManager.PlayLoop(CharaAnime.Sleeping);
            float time_sleep = sleepTime;
            float t_sleep = 0;
            // Counts frame deltas until sleepTime has passed; a sleepTime of zero or less skips
            // the wait.
            while (time_sleep > t_sleep) {
                t_sleep += Time.deltaTime;
                yield return null;
            }
            yield return null;
            PlayAnimeAsync(CharaAnime.SleepEnd, false);
            yield return null;
        } else {
            //座る場合
            animeManager.PlayLoop(CharaAnime.Wait);
            SetLookDirection(entryPosition);
            yield return null;
            animeManager.PlayLoop(CharaAnime.HalfSitting);
            yield return null;

            animeManager.PlayLoop(CharaAnime.Sit);
            // Sitting moves the character to the second action point; it is put back on the first
            // before leaving.
            SetPosition(actionPosition[1]);
            float time_sleep = sleepTime;
            float t_sleep = 0;
            while (time_sleep > t_sleep) {
                t_sleep += Time.deltaTime;
                yield return null;
            }
            yield return null;
            animeManager.PlayLoop(CharaAnime.HalfSitting);
            yield return null;
        }

        SetPosition(actionPosition[0]);
        SetLookDirection(exitPosition);
        animeManager.PlayLoop(CharaAnime.Wait);
        float t_wait = 0;
        // Half-second pause facing the exit before the exit jump.
        while (0.5f > t_wait) {
            t_wait += Time.deltaTime;
            yield return null;
        }

        SetPosition(actionPosition[0]);
        SetLookDirection(exitPosition);
        yield return null;
        SetLookDirection(exitPosition);
        jumpStartPosition = actionPosition[0];
        jumpEndPosition = exitPosition;
        PlayJumpMotionAsync(jumpEndPosition, DEFAULT_JUMP_SPEED, DEFAULT_JUMP_HEIGHT);
        yield return null;

        // Setting END is what lets DecopartsRoutine's loop break on its next pass.
        actionType_ = EasterEggInTheBag.ActionType.END;
    }

}
