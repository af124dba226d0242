/*
 * Drives a character through a tree house visit as a coroutine state: it climbs into the house,
 * sits for a random number of stay cycles, climbs out and plays a random reaction.
 * DecopartsRoutine stores the parameters and the starting position in fields that OnFinished and
 * OnDecopartsMoving read later. Each request to lock the house's animation is paired with an
 * unlock once the door has closed again.
 */
using UnityEngine;
using System.Collections;

public class CharacterState_Decoparts_TreeHouse : CharacterState_DecopartsBase
{
    private TreeHouse.RoutineParam routineParam;

    /// <summary>
    /// Set when DecopartsRoutine starts and restored by OnDecopartsMoving; until then it is
    /// Vector3.zero.
    /// </summary>
    private Vector3 defaultPosition = Vector3.zero;

    public CharacterState_Decoparts_TreeHouse(Character chara, CharacterAnimeManager anime, object param, bool resume)
        : base(chara, anime, CharacterState.Decoparts_TreeHouse)
    {
    }

    public override void OnFinished()
    {
        base.OnFinished();

        if (decoparts != null)
        {
            // routineParam is assigned only in DecopartsRoutine, so a state finished before the
            // routine started skips Finish.
            if (routineParam != null)
            {
                (decoparts as TreeHouse).Finish(routineParam.useFlag);
            }

            animeManager.SetActiveShadow(true);
        }
    }

    protected override IEnumerator OnDecopartsMoving()
    {
        // Returns the character to its pre-visit spot and resets the house's scale, rotation and
        // door before the base move logic runs.
        SetPosition(defaultPosition);

        if (decoparts != null)
        {
            decoparts.transform.localScale = Vector3.one;

            decoparts.transform.localRotation = Quaternion.Euler(Vector3.zero);

            (decoparts as TreeHouse).ResetDoor();
        }

        RunAsyncAndBlockedResume(base.OnDecopartsMoving());

        animeManager.SetActiveShadow(true);

        yield return null;
    }

    protected override IEnumerator DecopartsRoutine(object param_, bool resumed)
    {
        routineParam = param_ as TreeHouse.RoutineParam;

        TreeHouse decoHouse = decoparts as TreeHouse;

        defaultPosition = GetPosition();

        // Entry and stay points are offsets from the house's local position: a house at (2, 0, 0)
        // with stayPoint (0, 1, 0) gives (2, 1, 0).
        Vector3 entryPosition = decoparts.transform.localPosition + routineParam.entryPoint;

        Vector3 stayPosition = decoparts.transform.localPosition + routineParam.stayPoint;

        UpdateCharacterDivision(true);

        animeManager.Play(CharaAnime.Wait);

        yield return new WaitForSeconds(0.5f);

        decoHouse.RequestLockAnimation(true);

        while (decoHouse.IsAnimating()) { yield return null; }

        decoHouse.OpenDoor();

        animeManager.SetActiveShadow(false);

        Vector3[] stairs = decoHouse.getStairsPos();

        // With more than one stair, 50% of visits hop up every stair, 80% of the rest (40%
        // overall) jump straight to the last stair, and the other 10% jump to the landing point;
        // with zero or one stair only the landing jump is used. That branch stops at the middle
        // position, so the snap to stayPosition below is what brings it to the seat.
        if ((Random.Range(0, 100) < 50) && stairs.Length > 1)
        {
            for (int i = 0; i < stairs.Length; i++)
            {
                PlayJumpMotionAsync(stairs[i], 14.4f, 0.3f, null);

                yield return null;
            }

            GotoRunningLinerNoNormalize(decoHouse.getMiddlePosition(), false);

            yield return null;

            GotoRunningLinerNoNormalize(stayPosition, false);

            yield return null;
        }
        else if ((Random.Range(0, 100) < 80) && stairs.Length > 1)
        {
            PlayJumpMotionAsync(stairs[stairs.Length - 1], 10.8f, 0.4f, null);

            yield return null;

            GotoRunningLinerNoNormalize(decoHouse.getMiddlePosition(), false);

            yield return null;

            GotoRunningLinerNoNormalize(stayPosition, false);

            yield return null;
        }
        else
        {
            PlayJumpMotionAsync(decoHouse.getLandingPosition(), 10.8f, 0.1f, null);

            yield return null;

            GotoRunningLinerNoNormalize(decoHouse.getMiddlePosition(), false);

            yield return null;
        }

        decoHouse.CloseDoor();

        decoHouse.RequestLockAnimation(false);

        if (character.transform.localPosition != stayPosition)
        {
            SetPosition(stayPosition);
        }

        playing = true;

        animeManager.Play(CharaAnime.Sit);

        // Shifts the seated character 0.1 forward on z; the 0.1 backward step before leaving
        // undoes it.
        Vector3 sitDownPosition = character.transform.localPosition;

        sitDownPosition += Vector3.forward * 0.1f;

        SetPosition(sitDownPosition);

        UpdateCharacterDivision(false);

        RunAsyncAndBlockedResume(_FirstStayAnimation(routineParam.stayAnimTime));

        yield return null;

        // Int Random.Range excludes the maximum, so minStayCount 2 and maxStayCount 5 give 2 to 4
        // cycles after the first one. The loop also stops as soon as an abort is requested.
        for (int stayCount = Random.Range(routineParam.minStayCount, routineParam.maxStayCount); stayCount > 0 && RequestingAbort() == false; stayCount--)
        {
            RunAsyncAndBlockedResume(_StayAnimation(routineParam.stayAnimTime));

            yield return null;
        }

        decoHouse.RequestLockAnimation(true);

        // Leaving waits until the house has stopped animating and reports that the room can be
        // exited.
        while (decoHouse.IsAnimating() || (!decoHouse.CanExitRoom())) { yield return null; }

        Vector3 sitUpPosition = character.transform.localPosition;

        sitUpPosition += Vector3.back * 0.1f;

        SetPosition(sitUpPosition);

        playing = false;

        decoHouse.OpenDoor();

        GotoWalkLinerNoNormalize(decoHouse.getMiddlePosition());

        yield return null;

        SetPosition(decoHouse.getMiddlePosition() + new Vector3(0, 0, NORMALIZE_POSITION_REVISION));

        SetLookDirection(entryPosition);

        animeManager.SetActiveShadow(false);

        PlayJumpMotionAsync(entryPosition, DEFAULT_JUMP_SPEED, 0.01f, null);

        yield return null;

        animeManager.SetActiveShadow(true);

        decoHouse.CloseDoor();

        decoHouse.RequestLockAnimation(false);

        // Range(0, 4) yields 0 to 3; the value 3 has no case, so no reaction plays then.
        switch (Random.Range(0, 4))
        {
            case 0:

                PlayAnimeAsync(CharaAnime.Glad);

                yield return null;

                break;

            case 1:

                PlayAnimeAsync(CharaAnime.FarmCare);

                yield return null;

                break;

            case 2:

                PlayAnimeAsync(CharaAnime.Tumble);

                yield return null;

                PlayAnimeAsync(CharaAnime.Surprise);

                yield return null;

                break;
        }
    }

    /// <summary>
    /// Plays the house's tap animation, counts animTime seconds of frame time, then waits one more
    /// second.
    /// </summary>
    protected IEnumerator _FirstStayAnimation(float animTime)
    {
        TreeHouse decoHouse = decoparts as TreeHouse;

        float now = 0;
        float limit = animTime;

        decoHouse.PlayTapAnimation();

        while (now < limit)
        {
            now += Time.deltaTime;

            yield return null;
        }

        yield return new WaitForSeconds(1f);
    }

    /// <summary>
    /// Same timing as the first cycle but with the house's regular animation and a random 0.1 to
    /// 0.5 second gap afterwards.
    /// </summary>
    protected IEnumerator _StayAnimation(float animTime)
    {
        TreeHouse decoHouse = decoparts as TreeHouse;

        float now = 0;
        float limit = animTime;

        decoHouse.PlayAnimation();

        while (now < limit)
        {
            now += Time.deltaTime;

            yield return null;
        }

        yield return new WaitForSeconds(Random.Range(0.1f, 0.5f));
    }

    /// <summary>
    /// Entering shows the character's back, facing left when objManager.HasTurned and right
    /// otherwise; false shows the front with the sides swapped.
    /// </summary>
    private void UpdateCharacterDivision(bool IsEnteringRoom)
    {
        if (IsEnteringRoom)
        {
			character.SetBack ();
            if (objManager.HasTurned)
            {
                character.SetLeft();
            }
            else
            {
                character.SetRight();
            }
        }
        else
        {
			character.SetFront ();
            if (objManager.HasTurned)
            {
                character.SetRight();
            }
            else
            {
                character.SetLeft();
            }
        }
    }
}
