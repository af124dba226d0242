/*
 * Moves a character through one of two scenes at a snow brick house, picked by the state in the
 * routine parameter. In the entering scene it runs through the door, sits inside while the house
 * plays its animations, then runs back out. In the sliding scene it goes behind the house, jumps
 * onto the roof, waits its turn, slides down a route and jumps off. DecopartsRoutine stores the
 * parameter and the house in fields that every other coroutine reads, so it must run first.
 * OnDecopartsMoving uses the position saved at the start of the entering scene to put the
 * character back and reset the house; OnFinished restores the shadow and finishes the house.
 */
using UnityEngine;
using System.Collections;

//
// 雪レンガのお家に入る椀子
//

public class CharacterState_Decoparts_SnowBrickHouse : CharacterState_DecopartsBase
{
    /// <summary>
    /// Set from the routine parameter in DecopartsRoutine and null until then; the entering scene
    /// reads its points, times and counts from it.
    /// </summary>
    private SnowBrickHouse.RoutineParam routineParam = null;
    private SnowBrickHouse decoHouse = null;

    /// <summary>
    /// Saved at the start of DecopartsEnteringHouse and used by OnDecopartsMoving to put the
    /// character back; it stays Vector3.zero if only the sliding scene has run.
    /// </summary>
    private Vector3 defaultPosition = Vector3.zero;

    public CharacterState_Decoparts_SnowBrickHouse(Character chara, CharacterAnimeManager anime, object param, bool resume)
        : base(chara, anime, CharacterState.Decoparts_DecoHouse)
    {
    }

    /// <summary>
    /// The shadow is restored before the base state finishes, and the house is finished only while
    /// a deco part is still attached.
    /// </summary>
    public override void OnFinished()
    {
        RestoreShadow();

        base.OnFinished();

        if (decoparts != null)
        {
            ((SnowBrickHouse)decoparts).Finish();
        }
    }

    /// <summary>
    /// Runs when the deco part is moved in the middle of a scene: the character goes back to its
    /// saved start and the house is reset before the base moving routine is started.
    /// </summary>
    protected override IEnumerator OnDecopartsMoving()
    {
        SetPosition(defaultPosition);
        RestoreShadow();

        if (decoparts != null)
        {
            // The house's scale, rotation, door, slide semaphore and light are reset so a move in
            // mid-scene does not leave the house scaled, turned, open, locked for sliding or lit.
            decoparts.transform.localScale = Vector3.one;
            decoparts.transform.localRotation = Quaternion.Euler(Vector3.zero);

            ((SnowBrickHouse)decoparts).ResetDoor();
            ((SnowBrickHouse)decoparts).SemaphoreForSlide(false);
            ((SnowBrickHouse)decoparts).SetLight(false, true);
        }
        RunAsyncAndBlockedResume(base.OnDecopartsMoving());

        yield return null;
    }

    /// <summary>
    /// The cast throws InvalidCastException if the parameter is not a SnowBrickHouse.RoutineParam,
    /// and the cast to SnowBrickHouse fails in the same way if the part is another type.
    /// </summary>
    protected override IEnumerator DecopartsRoutine(object param_, bool resumed)
    {
        routineParam = (SnowBrickHouse.RoutineParam)param_;

        decoHouse = (SnowBrickHouse)decoparts;

        // Any state other than EnteringHouse or Sliding starts nothing, and the routine ends after
        // one yield.
        if (routineParam.state == SnowBrickHouse.AnimeState.EnteringHouse)
        {
            RunAsyncAndBlockedResume(DrarivanEnteringHouse(resumed));
        }
        else if (routineParam.state == SnowBrickHouse.AnimeState.Sliding)
        {
            RunAsyncAndBlockedResume(DrarivanSlidingAtRoof(resumed));
        }

        yield return null;
    }

    //
    // かまくらの上を駆け上がる
    //
    IEnumerator DrarivanSlidingAtRoof(bool resumed)
    {
        Vector3 basePosition = decoHouse.transform.localPosition;

        // playing stays true through the whole slide sequence and is cleared only after the final
        // jump off the slider.
        playing = true;

        RunAsyncAndBlockedResume(GoBehindTheHouse());
        yield return null;

        // かまくらの上に飛び乗る
        Vector3 jumpPos = decoHouse.GetRoofPoint();
        // The character faces right when it stands to the left of the roof point and faces left
        // otherwise.
        character.Direction = character.transform.localPosition.x < jumpPos.x ? Character.DIRECTION.RIGHT : Character.DIRECTION.LEFT;

        // The shadow is hidden during the jump onto the roof and shown again once the jump has
        // been started and yielded on.
        animeManager.SetActiveShadow(false);
        PlayJumpMotionAsync(jumpPos, DEFAULT_JUMP_SPEED, DEFAULT_JUMP_HEIGHT);

        yield return null;

        animeManager.SetActiveShadow(true);

        RunAsyncAndBlockedResume(LetsSliding());
        yield return null;

        // 滑っている最中にスライダから落ちる
        Vector3 exitPosition = decoHouse.GetExitPoint();
        // After the slide the character turns toward the exit point and jumps there with the
        // default jump speed and height.
        SetLookDirection(exitPosition);

        PlayJumpMotionAsync(exitPosition, DEFAULT_JUMP_SPEED, DEFAULT_JUMP_HEIGHT);
        yield return null;

        playing = false;
    }

    //
    // かまくらの奥の経路へ
    //
    IEnumerator GoBehindTheHouse()
    {
        // Runs to each waypoint in array order; an empty route does nothing.
        Vector3[] route = decoHouse.GetRouteForBehindTheHouse();

        foreach (Vector3 pos in route)
        {
            GotoRunningLinerNoNormalize(pos, false, 1.0f, false);
            yield return null;
        }

        yield break;
    }

    //
    // スライダでたっすらする
    //
    IEnumerator LetsSliding()
    {
        // slideTime[i - 1] is the duration of the leg from route[i - 1] to route[i], so slideTime
        // needs at least route.Length - 1 entries, and route must hold at least one point because
        // route[0] is read later.
        Vector3[] route = decoHouse.GetSLideRoute();
        float[] slideTime = decoHouse.GetSlideTime();

        // The character moves to the wait point and plays the wait loop until the house grants the
        // slide semaphore.
        KeepGotoNoNormalize(decoHouse.GetWaitPoint());
        yield return null;

        animeManager.PlayLoop(CharaAnime.Wait);

        bool addSemaphore = false;
        while (addSemaphore == false)
        {
            // addSemaphore is always false inside this loop, so the character is set to face front
            // each frame while it waits.
            UpdateCharacterDivision(addSemaphore);
            addSemaphore = decoHouse.SemaphoreForSlide(true);
            yield return null;
        }

        // The character snaps to the start of the slide once it holds the semaphore.
        SetPosition(route[0]);

        for (int i = 1; i < route.Length; i++)
        {
            float now = 0.0f;
            animeManager.PlayLoop(CharaAnime.Sit);
            SetLookDirection(route[i]);
            // Each leg is interpolated linearly by elapsed time; for example, with a leg time of 2
            // seconds, after 1 second the character stands halfway between the two points. A leg
            // whose time is zero or negative is skipped.
            while (now < slideTime[i - 1])
            {
                Vector3 pos = Vector3.Lerp(route[i - 1], route[i], now / slideTime[i - 1]);
                SetPosition(pos);
                now += Time.deltaTime;

                yield return null;
            }
        }

        // The semaphore is released when the last leg ends, so the next character can slide.
        addSemaphore = decoHouse.SemaphoreForSlide(false);
        yield break;
    }

    //
    // カマクラにダッシュで入る
    //
    IEnumerator DrarivanEnteringHouse(bool resumed)
    {
        // The position here is saved so OnDecopartsMoving can return the character to it.
        defaultPosition = GetPosition();
        Vector3 basePosition = decoHouse.transform.localPosition;
        // The entry, threshold and stay points are offsets from the house's local position, so
        // they follow the house when it is placed elsewhere.
        Vector3 entryPosition = basePosition + routineParam.entryPoint;
        Vector3 thresholdPosition = basePosition + routineParam.thresholdPoint;
        Vector3 stayPosition = basePosition + routineParam.stayPoint;

        // The character is set to face back, with its side chosen by objManager.HasTurned.
        UpdateCharacterDivision(true);

        animeManager.Play(CharaAnime.Wait);

        // 待機
        yield return new WaitForSeconds(0.5f);

        // The lock is requested first, and the door opens only once the house has stopped
        // animating.
        decoHouse.RequestLockAnimation(true);
        while (decoHouse.IsAnimating()) yield return null;

        decoHouse.OpenDoor(); // 戸を開ける

        // しきいまで移動
        animeManager.Play(CharaAnime.Run);
        {
            float now = 0.0f;
            float limit = routineParam.thresholdPointReachTime;
            // now is advanced before Lerp, and Vector3.Lerp clamps t to 1, so the last frame lands
            // exactly on the threshold; for example, a limit of 0.5 with 0.2-second frames gives t
            // = 0.4, 0.8 and then 1. A limit of zero or less skips the move entirely.
            while (now < limit)
            {
                now += Time.deltaTime;
                Vector3 position = Vector3.Lerp(entryPosition, thresholdPosition, now / limit);
                SetPosition(position);

                yield return null;
            }
        }
        yield return null;

        // かまくらの中に入る
        animeManager.Play(CharaAnime.Run);
        {
            float now = 0.0f;
            float limit = routineParam.stayPointReachTime;
            while (now < limit)
            {
                now += Time.deltaTime;
                Vector3 position = Vector3.Lerp(thresholdPosition, stayPosition, now / limit);
                SetPosition(position);

                yield return null;
            }
        }
        yield return null;

        // Once the character is inside, the door closes and the lock is released so the house can
        // animate again while it sits.
        decoHouse.CloseDoor();
        decoHouse.RequestLockAnimation(false);

        playing = true;

        decoHouse.SetLight(true);

        // 座る
        animeManager.Play(CharaAnime.Sit);
        // Sitting shifts the character 0.1 along Vector3.forward, and standing later shifts it
        // back by the same amount.
        Vector3 sitDownPosition = character.transform.localPosition;
        sitDownPosition = sitDownPosition + Vector3.forward * 0.1f;
        SetPosition(sitDownPosition);

        // The character is set to face front, with its side mirrored from the entering pose.
        UpdateCharacterDivision(false);

        // 滞在モーション
        RunAsyncAndBlockedResume(_FirstStayAnimation(routineParam.stayAnimTime));
        // The first stay animation always plays, even when an abort is requested.
        yield return null;

        // Random.Range with int arguments excludes the maximum, so there are minStayCount to
        // maxStayCount - 1 further stays, or exactly minStayCount when the two are equal; an abort
        // request stops the loop early.
        int stayCount = Random.Range(routineParam.minStayCount, routineParam.maxStayCount);
        while (stayCount > 0 && !RequestingAbort())
        {
            RunAsyncAndBlockedResume(_StayAnimation(routineParam.stayAnimTime));

            yield return null;
            stayCount--;
        }

        // The house is locked again, and the character leaves only after the house stops animating
        // and reports that the room may be exited.
        decoHouse.RequestLockAnimation(true);

        while (decoHouse.IsAnimating() || decoHouse.CanExitRoom() == false)
        {
            yield return null;
        }

        // 立つ
        Vector3 sitUpPosition = character.transform.localPosition;
        sitUpPosition = sitUpPosition + Vector3.back * 0.1f;
        SetPosition(sitUpPosition);

        playing = false;
        decoHouse.SetLight(false);

        // Leaving runs the entering path in reverse, from the stay point to the threshold and then
        // to the entry point, using the same reach times.
        decoHouse.OpenDoor(); // 戸を開ける

        // 中を向いて出ていく
        animeManager.Play(CharaAnime.Run);
        {
            float now = 0.0f;
            float limit = routineParam.stayPointReachTime;
            while (now < limit)
            {
                now += Time.deltaTime;
                Vector3 position = Vector3.Lerp(stayPosition, thresholdPosition, now / limit);
                SetPosition(position);

                yield return null;
            }
        }
        yield return null;

        SetNormalizePosition();
        animeManager.Play(CharaAnime.Run);
        {
            float now = 0.0f;
            float limit = routineParam.thresholdPointReachTime;
            while (now < limit)
            {
                now += Time.deltaTime;
                Vector3 position = Vector3.Lerp(thresholdPosition, entryPosition, now / limit);
                SetPosition(position);

                yield return null;
            }
        }
        yield return null;

        // The door is closed and the lock released only after the character is back at the entry
        // point.
        decoHouse.CloseDoor();
        decoHouse.RequestLockAnimation(false);

        // Random.Range(0, 4) returns 0 to 3; case 3 has no branch, so one time in four there is no
        // reaction. Case 2 plays Tumble and then Surprise.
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

        yield break;
    }

    /// <summary>
    /// Starts the house's tap animation, waits animTime seconds frame by frame and then one second
    /// more.
    /// </summary>
    protected IEnumerator _FirstStayAnimation(float animTime)
    {
        SnowBrickHouse decoHouse = (SnowBrickHouse)decoparts;
        float now = 0.0f;
        float limit = animTime;

        decoHouse.PlayTapAnimation();

        while (now < limit)
        {
            now += Time.deltaTime;
            yield return null;
        }

        yield return new WaitForSeconds(1.0f);

    }
    
    /// <summary>
    /// Starts the house's animation, waits animTime seconds and then a random 0.1 to 0.5 seconds,
    /// which varies the gap between repeated stays.
    /// </summary>
    protected IEnumerator _StayAnimation(float animTime)
    {
        SnowBrickHouse decoHouse = (SnowBrickHouse)decoparts;
        float now = 0.0f;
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
    /// When IsEnteringRoom is true the character faces back, and left when objManager.HasTurned is
    /// true or right otherwise. When it is false the character faces front and the sides are
    /// swapped.
    /// </summary>
    private void UpdateCharacterDivision(bool IsEnteringRoom)
    {
        if (IsEnteringRoom)
        {
            character.SetBack();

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
            character.SetFront();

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
