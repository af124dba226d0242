/*
 * Sits a character on a bench. It walks to a point partway between entry and seat, then slides
 * onto the seat over sitTime while playing Sitdown. It then either sleeps at sleepPoint or sits
 * for a random time, slides back, and walks to the entry point. OnFinished calls Finish with
 * useMask once routineParam is set.
 */
using System.Collections;
using UnityEngine;

public class CharacterState_Decoparts_WhiteBench : CharacterState_DecopartsBase
{
    private WhiteBench.RoutineParam routineParam;

    public CharacterState_Decoparts_WhiteBench(Character chara, CharacterAnimeManager anime, object param, bool resume)
        : base(chara, anime, CharacterState.Decoparts_WhiteBench)
    {
    }

    public override void OnFinished()
    {
        base.OnFinished();

        if (decoparts != null && routineParam != null)
        {
            ((WhiteBench)decoparts).Finish(routineParam.useMask);
        }
    }

    protected override IEnumerator DecopartsRoutine(object param_, bool resumed)
    {
        routineParam = (WhiteBench.RoutineParam)param_;
        Vector3 basePosition = decoparts.transform.localPosition;
        Vector3 fromPosition = basePosition + routineParam.entryPoint;
        Vector3 toPosition = basePosition + routineParam.sitPoint;
        // sitStartTiming sets where walking stops along the entry-to-seat line, e.g. 0.5 stops
        // halfway.
        Vector3 middlePosition = Vector3.Lerp(fromPosition, toPosition, routineParam.sitStartTiming);

        KeepGotoNoNormalize(middlePosition);
        yield return null;

        SetDirection(false);
        animeManager.Play(CharaAnime.Sitdown);

        // t / time can pass 1 on the last frame; Lerp clamps it, and the SetPosition after the
        // loop snaps to the seat. That snap also covers a sitTime of 0, when the loop never runs.
        for (float t = 0f, time = routineParam.sitTime; t < time;)
        {
            t += Time.deltaTime;
            SetPosition(Vector3.Lerp(middlePosition, toPosition, t / time));
            yield return null;
        }

        SetPosition(toPosition);

        if (routineParam.sleep)
        {
            // playing is true only while asleep, when the character sits at sleepPoint with
            // SetDirection(true); the flag and direction are reset before sitting up.
            playing = true;
            SetDirection(true);
            SetPosition(basePosition + routineParam.sleepPoint);

            PlayAnimeAsync(CharaAnime.SleepChairBegin, false);
            yield return null;

            PlaySleepingAnimeWithRequestingAbort(Random.Range(routineParam.minActionTime, routineParam.maxActionTime), null);
            yield return null;

            PlayAnimeAsync(CharaAnime.SleepChairEnd, false);
            yield return null;

            SetDirection(false);
            playing = false;
        }
        else
        {
            animeManager.PlayLoop(CharaAnime.Sit);
            WaitForSecondWithRequestingAbort(Random.Range(routineParam.minActionTime, routineParam.maxActionTime));
            yield return null;
        }

        animeManager.Play(CharaAnime.Situp);

        for (float t = 0f, time = routineParam.sitTime; t < time;)
        {
            t += Time.deltaTime;
            SetPosition(Vector3.Lerp(toPosition, middlePosition, t / time));
            yield return null;
        }

        SetPosition(middlePosition);

        GotoWalkLinerNoNormalize(fromPosition);
        yield return null;
    }
}
