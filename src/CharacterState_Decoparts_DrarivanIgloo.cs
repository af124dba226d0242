/*
 * Moves a character into an igloo decoration and back out. All points are offsets from the igloo's
 * local position. The character crawls from entry to middle over crawlTime, turns the light on,
 * then slides to the action point over actionTime while sitting down. It sits for a random time,
 * slides back over situpTime, turns the light off and crawls out to the entry point.
 * OnDecopartsMoving resets the igloo's transform and forces its light off, and OnFinished passes
 * the param's useFlag to Finish.
 */
using System.Collections;
using UnityEngine;

public class CharacterState_Decoparts_DrarivanIgloo : CharacterState_DecopartsBase
{
    private DrarivanIgloo igloo = null;
    private DrarivanIgloo.RoutineParam routineParam = null;

    public CharacterState_Decoparts_DrarivanIgloo(Character chara, CharacterAnimeManager anime, object param, bool resume)
        : base(chara, anime, CharacterState.Decoparts_DrarivanIgloo)
    {
    }

    public override void OnFinished()
    {
        base.OnFinished();

        // routineParam is set only inside DecopartsRoutine, so Finish runs only after the routine
        // has started.
        if (decoparts != null && routineParam != null)
        {
            ((DrarivanIgloo)decoparts).Finish(routineParam.useFlag);
        }
    }

    protected override IEnumerator OnDecopartsMoving()
    {
        if (igloo != null)
        {
            igloo.transform.localScale = Vector3.one;
            igloo.transform.localRotation = Quaternion.Euler(Vector3.zero);
            igloo.SetLightForce(false);
        }

        RunAsyncAndBlockedResume(base.OnDecopartsMoving());
        yield return null;
    }

    protected override IEnumerator DecopartsRoutine(object param_, bool resumed)
    {
        igloo = (DrarivanIgloo)decoparts;
        routineParam = (DrarivanIgloo.RoutineParam)param_;

        var decopartsPosition = decoparts.transform.localPosition;

        var fromPosition = decopartsPosition + routineParam.entryPoint;
        var middlePosition = decopartsPosition + routineParam.middlePoint;
        var toPosition = decopartsPosition + routineParam.actionPoint;

        // The crawl in uses CrawlBack, facing RIGHT when the middle point lies to the right of the
        // entry.
        character.Direction = fromPosition.x < middlePosition.x ? Character.DIRECTION.RIGHT : Character.DIRECTION.LEFT;
        animeManager.PlayLoop(CharaAnime.CrawlBack);
        var t = 0f;
        var time = routineParam.crawlTime;
        while (t < time)
        {
            t += Time.deltaTime;
            SetPosition(Vector3.Lerp(fromPosition, middlePosition, t / time));
            yield return null;
        }

        igloo.SetLight(true);

        // Example: middle (0,0) and action point (0.5,0.2) give RIGHT|BACK; here a higher target y
        // means BACK.
        var sitDirection =
            (middlePosition.x < toPosition.x ? Character.DIRECTION.RIGHT : Character.DIRECTION.LEFT) |
            (middlePosition.y < toPosition.y ? Character.DIRECTION.BACK : Character.DIRECTION.FRONT);

        character.Direction = sitDirection;
        animeManager.Play(CharaAnime.Sitdown);

        t = 0f;
        time = routineParam.actionTime;
        while (t < time)
        {
            t += Time.deltaTime;
            SetPosition(Vector3.Lerp(middlePosition, toPosition, t / time));
            yield return null;
        }

        animeManager.PlayLoop(CharaAnime.Sit);

        SetPosition(toPosition);
        WaitForSecondWithRequestingAbort(Random.Range(routineParam.minSitTime, routineParam.maxSitTime));
        yield return null;

        // Turns left or right toward the entry before standing, so the slide back faces the way
        // out.
        SetLookDirectionLR(fromPosition);
        animeManager.Play(CharaAnime.Situp);
        t = 0f;
        time = routineParam.situpTime;
        while (t < time)
        {
            t += Time.deltaTime;
            SetPosition(Vector3.Lerp(toPosition, middlePosition, t / time));
            yield return null;
        }
        SetPosition(middlePosition);
        igloo.SetLight(false);

        animeManager.PlayLoop(CharaAnime.CrawlFront);
        t = 0f;
        time = routineParam.crawlTime;
        while (t < time)
        {
            t += Time.deltaTime;
            SetPosition(Vector3.Lerp(middlePosition, fromPosition, t / time));
            // Once t passes adjustExitPoint.time times crawlTime (with 2 s and 0.6, after 1.2 s),
            // z is replaced by fromPosition.z times zValue for the rest of the crawl.
            if (igloo.EnableAdjustPoint && time * igloo.adjustExitPoint.time < t)
            {
                var p = GetPosition();
                p.z = fromPosition.z * igloo.adjustExitPoint.zValue;
                SetPosition(p);
            }
            yield return null;
        }

        // After the crawl the character is already at or near the entry; this walk completes the
        // move there.
        GotoWalkLinerNoNormalize(fromPosition);
        yield return null;
    }
}
