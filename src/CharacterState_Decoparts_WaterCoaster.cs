/*
 * Runs a water-coaster ride as a state machine held in currentState. GO_RIDING_POINT runs to the
 * ride point, RIDING slides the character and the assigned boat along each route segment, and
 * FINISH waits 2 s. ABORT ends the loop, and the character runs to the exit. Each step sets the
 * next state itself at its end. OnFinished and OnDecopartsMoving stop the splash, reset and
 * release the boat, and restore the shadow hidden during the ride.
 */
using UnityEngine;

public class CharacterState_Decoparts_WaterCoaster : CharacterState_DecopartsBase
{
    private WaterCoaster coaster;
    private WaterCoaster.RoutineParam routineParam;
    /// <summary>
    /// OnFinished reads this to decide whether the ride must be reopened with CanRide.
    /// </summary>
    private WaterCoaster.MoveState currentState;

    public CharacterState_Decoparts_WaterCoaster(Character chara, CharacterAnimeManager anime, object param, bool resume)
        : base(chara, anime, CharacterState.Decoparts_WaterCoaster)
    {
    }

    public override void OnFinished()
    {
        base.OnFinished();

        RestoreShadow();

        if (coaster != null && routineParam != null)
        {
            coaster.StopSplashAnimation();
            coaster.ResetBoat();
            coaster.ReleaseBoat(routineParam);
            // CanRide is called here only if the character stopped before FINISH; a completed ride
            // already called it on the segment flagged isEnd.
            if (currentState == WaterCoaster.MoveState.GO_RIDING_POINT || currentState == WaterCoaster.MoveState.RIDING)
            {
                coaster.CanRide(routineParam.useMask);
            }
        }
    }

    protected override System.Collections.IEnumerator OnDecopartsMoving()
    {
        RestoreShadow();

        if (coaster != null && routineParam != null)
        {
            coaster.StopSplashAnimation();
            coaster.ResetBoat();
            coaster.ReleaseBoat(routineParam);
            coaster.CanRide(routineParam.useMask);
        }

        return base.OnDecopartsMoving();
    }

    protected override System.Collections.IEnumerator DecopartsRoutine(object param_, bool resumed)
    {
        coaster = decoparts.GetComponent<WaterCoaster>();
        // Assign supplies the boat, route and points used by every later step.
        routineParam = coaster.Assign(character);
        currentState = WaterCoaster.MoveState.GO_RIDING_POINT;

        //状態ごとの処理
        while (true)
        {
            switch (currentState)
            {
                case WaterCoaster.MoveState.GO_RIDING_POINT:

                    RunAsyncAndBlockedResume(_GoRidingPoint());
                    yield return null;
                    break;

                case WaterCoaster.MoveState.RIDING:

                    RunAsyncAndBlockedResume(_Riding());
                    yield return null;
                    break;

                case WaterCoaster.MoveState.FINISH:

                    RunAsyncAndBlockedResume(_Finish());
                    yield return null;
                    break;

                // Any other state just waits a frame and loops again.
                default:
                    yield return null;
                    break;
            }

            if (currentState == WaterCoaster.MoveState.ABORT)
            {
                break;
            }
        }

        GotoRunningLinerNoNormalize(routineParam.exitPoint, false, 1f);
        yield return null;
    }

    //乗り口に向かう
    System.Collections.IEnumerator _GoRidingPoint()
    {
        GotoRunningLinerNoNormalize(routineParam.ridePoint, false, 1f);
        yield return null;

        currentState = WaterCoaster.MoveState.RIDING;
        yield return null;
    }

    //ウォーターコースターに乗る
    System.Collections.IEnumerator _Riding()
    {
        HideShadow();

        // Chosen once per ride as 0 or 1, so every segment with several animations uses the same
        // slot. A single-animation segment uses index 0, the only value Range(0, 1) returns.
        int animNum = Random.Range(0, 2);

        foreach (WaterCoaster.Route route in routineParam.slidingPoints)
        {
            //移動開始、終了地点と移動時間
            Vector3 fromPosition = GetPosition();
            Vector3 toPosition = route.position;
            Vector3 offset = new Vector3(0, 0, 500.0f);

            float fromRotate = GetRotate();
            // When the coaster is turned, the character and boat rotations are negated and the sit
            // offset's x is mirrored.
            float toRotate = !coaster.IsTurned() ? route.charaRotate : -route.charaRotate;

            float fromBoatRotate = 0.0f;
            float toBoatRotate = !coaster.IsTurned() ? route.boatRotate : -route.boatRotate;


            //移動
            character.SetLeftOrRight((fromPosition.x > toPosition.x) ^ route.isRight);
            character.SetFrontOrBack(route.isFront);

            int animCount = Random.Range(0, route.animes.Length);
    
            if (route.animes.Length > 1)
                animeManager.PlayLoop(route.animes[animNum]);
            else
                animeManager.PlayLoop(route.animes[animCount]);

            coaster.SetLogBoat(routineParam, route);

            if (route.isAnimation)
                coaster.PlayLogAnimations(routineParam.boat);

            if (route.isSplash)
            {
                coaster.PlaySpray();
                coaster.PlaySplashAnimation();
                EL_Singleton<SoundManager>.GetInstance().Play(SoundManager.SE.WATERCOASTER, -1);
            }

            if (route.isEnd)
                coaster.CanRide(routineParam.useMask);

            if (route.isRattle)
            {
                EL_Singleton<SoundManager>.GetInstance().Play(SoundManager.SE.ROLLERCOASTER, -1);
            }

            if (route.isCatVoice)
            {
                EL_Singleton<SoundManager>.GetInstance().Play(SoundManager.SE.FishRating1, -1);
            }

            if (route.isStart)
            {
                EL_Singleton<SoundManager>.GetInstance().Play(SoundManager.SE.ROLLERCOASTER2, -1);
            }

            // Duration is the xy distance divided by slideSpeed, e.g. 3 units at 1.5 gives 2 s;
            // the Vector2 cast drops z. The boat follows the same path shifted 500 along z. On the
            // last frame rate can exceed 1, which Lerp and LerpAngle clamp.
            for (float t = 0f, time = ((Vector2)(toPosition - fromPosition)).magnitude / route.slideSpeed; t < time;)
            {
                t += Time.deltaTime;
                float rate = t / time;
                routineParam.boat.transform.position = Vector3.Lerp(fromPosition + offset, toPosition + offset, rate);
                // The boat angle restarts from 0 on each segment, not from the previous segment's
                // end.
                routineParam.boat.transform.localRotation = Quaternion.Euler(0f, 0f, Mathf.LerpAngle(fromBoatRotate, toBoatRotate, rate));

                Vector3 sitOffset = !coaster.IsTurned() ? route.sitOffset :
                                    new Vector3(-route.sitOffset.x, route.sitOffset.y, route.sitOffset.z);

                SetPosition(Vector3.Lerp(fromPosition + sitOffset, toPosition + sitOffset, rate));
                SetRotate(Mathf.LerpAngle(fromRotate, toRotate, rate));
                yield return null;
            }

            // Ends exactly on route.position, which the next segment reads back as its start.
            SetPosition(toPosition);
        }

        currentState = WaterCoaster.MoveState.FINISH;
        yield return null;
    }

    System.Collections.IEnumerator _Finish()
    {
        // After this wait, ABORT is the normal way out of the state loop.
        WaitForSecondWithRequestingAbort(2f);
        yield return null;

        currentState = WaterCoaster.MoveState.ABORT;
        yield return null;
    }
}
