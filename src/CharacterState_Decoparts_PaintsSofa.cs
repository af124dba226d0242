/*
 * Walks a character into a paint sofa decoration and optionally sits it down with a paint effect.
 * It keeps the character there for a random time, then walks it out again. Positions come from the
 * routine parameter as offsets from the decoration's local position. OnFinished reports the use
 * flag back to the sofa, and leaving during a move runs the same finish first.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class CharacterState_Decoparts_PaintsSofa : CharacterState_DecopartsBase
{
    //------------------------------------------------
    // routine

    PaintsSofa.RoutineParam routineParam;

    public CharacterState_Decoparts_PaintsSofa(Character chara, CharacterAnimeManager anime, object param, bool resume)
        : base(chara, anime, CharacterState.Decoparts_PaintsSofa)
    {
    }

    public override void OnFinished()
    {
        base.OnFinished();
        if (decoparts != null && routineParam != null)
        {
            (decoparts as PaintsSofa).Finish(routineParam.useFlag);
        }
    }

    protected override IEnumerator OnDecopartsMoving()
    {
        OnFinished();
        return base.OnDecopartsMoving();
    }

    protected override IEnumerator DecopartsRoutine(object param_, bool resumed)
    {
        routineParam = (PaintsSofa.RoutineParam)param_;
        Vector3 basePosition = decoparts.transform.localPosition;
        var paintsSofa = decoparts.GetComponent<PaintsSofa>();

        var fromPosition = basePosition + routineParam.entryPoint;
        var toPosition = basePosition + routineParam.actionPoint;
        // The approach stops part way: an actionStartTiming of 0.5 gives the midpoint between the
        // entry and action points, and the sit and stand motions cover the rest.
        var middlePosition = Vector3.Lerp(fromPosition, toPosition, routineParam.actionStartTiming);

        KeepGotoNoNormalize(middlePosition);
        yield return null;
        if (routineParam.actionType == 0)
        {
            var sitDirection = fromPosition.x < toPosition.x ? Character.DIRECTION.Right : Character.DIRECTION.Left;

            character.Direction = sitDirection;
            animeManager.Play(CharaAnime.Sitdown);
            // Vector3.Lerp clamps its factor, so a final frame that overshoots the time still
            // lands exactly on the seat. An actionTime of 0 skips the slide, and the SetPosition
            // below still places the character.
            for (float t = 0.0f, time = routineParam.actionTime; t < time; )
            {
                t += Time.deltaTime;
                SetPosition(Vector3.Lerp(middlePosition, toPosition, t / time));
                yield return null;
            }
            animeManager.PlayLoop(CharaAnime.Sit, false);

            paintsSofa.PlayOpenCapAnimation();
            paintsSofa.PlayPaintsParticle();
        }
        SetPosition(toPosition);

        WaitForSecondWithRequestingAbort(UnityEngine.Random.Range(routineParam.minSitTime, routineParam.maxSitTime));
        yield return null;
        // Faces back toward the entry before standing, so the walk out starts toward the entry
        // point.
        SetLookDirectionLR(fromPosition, false);
        animeManager.Play(CharaAnime.Situp);
        for (float t = 0.0f, time = routineParam.situpTime; t < time; )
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
