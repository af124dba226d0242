/*
 * Seats a character at an oden stand. If closeOdenStand is set, the character plays Angry, clears
 * the flag and ends the visit. Otherwise it goes to a point part way from entry to seat and sits
 * down over sitTime. It stays while cooking is under way and items are waiting, up to a random
 * time, then stands up and walks back to the entry. OnFinished passes useMask to Finish.
 */
using System.Collections;
using UnityEngine;

public class CharacterState_Decoparts_OdenStand : CharacterState_DecopartsBase
{
    private OdenStand.RoutineParam routineParam = null;
    private OdenStand odenStand = null;

    public CharacterState_Decoparts_OdenStand(Character chara, CharacterAnimeManager anime, object param, bool resume)
        : base(chara, anime, CharacterState.Decoparts_OdenStand)
    {
    }

    public override void OnFinished()
    {
        base.OnFinished();

        if (decoparts != null && routineParam != null)
        {
            ((OdenStand)decoparts).Finish(routineParam.useMask);
        }
    }

    protected override IEnumerator DecopartsRoutine(object param_, bool resumed)
    {
        routineParam = (OdenStand.RoutineParam)param_;
        odenStand = (OdenStand)decoparts;

        var decopartsPosition = decoparts.transform.localPosition;

        var fromPosition = decopartsPosition + routineParam.entryPoint;
        var toPosition = decopartsPosition + routineParam.sitPoint;
        // sitStartTiming is the fraction of the way from entry to seat; for example, 0.5 starts
        // the sit halfway.
        var middlePosition = Vector3.Lerp(fromPosition, toPosition, routineParam.sitStartTiming);

        if (odenStand.closeOdenStand)
        {
            PlayAnimeAsync(CharaAnime.Angry);
            yield return null;
            // Cleared after the angry animation, so the next visit goes ahead normally.
            odenStand.closeOdenStand = false;
            yield break;
        }

        KeepGotoNoNormalize(middlePosition);
        yield return null;

        SetLookDirection(fromPosition);
        PlayAnimeAndMoveAsync(CharaAnime.Sitdown2, toPosition, routineParam.sitTime);
        yield return null;

        SetPosition(toPosition);
        SetLookDirection(decoparts.GetCenter());
        animeManager.PlayLoop(CharaAnime.Sit2);

        var t = Random.Range(routineParam.minActionTime, routineParam.maxActionTime);
        var deltaTime = 0f;
        // The loop ends on an abort, when m_CookingStartTime is 0 or less, when the wait list
        // empties, or once the random time t has passed.
        while (!RequestingAbort() && routineParam.facility.m_CookingStartTime > 0
            && routineParam.facility.GetWaitItemList().Count > 0 && t > deltaTime)
        {
            deltaTime += Time.deltaTime;
            yield return null;
        }

        SetLookDirection(fromPosition);
        PlayAnimeAndMoveAsync(CharaAnime.Situp2, middlePosition, routineParam.sitTime);
        yield return null;
        SetPosition(middlePosition);

        GotoWalkLinerNoNormalize(fromPosition);
        yield return null;
    }
}
