/*
 * Puts a character on a ride decoration. DrarivanRide.Assign hands out a slot param, and null
 * means no slot, so the character plays an angry or heartbroken animation and quits. When Dancing
 * is true, it jumps along thresholdPoints to actionPoint, dances until an abort or GetOff, then
 * jumps back in reverse order and to the nearest exit. Otherwise it walks the get-on path and
 * jumps onto its seat. _Sit then copies the ride's per-character position and animation every
 * frame until an abort or GetOff, and the character gets off, sometimes tumbling. OnFinished
 * resets scale, releases the slot, leaves the ride and restores the shadow.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class CharacterState_Decoparts_DrarivanRide : CharacterState_DecopartsBase
{
    public bool Dancing { get; private set; }
    /// <summary>
    /// Set false at the start of the routine and true once the character is on its seat or at the
    /// dance point.
    /// </summary>
    public bool DoesGetOn { get; private set; }

    private DrarivanRide.RoutineParam param = null;
    private DrarivanRide DrarivanRide = null;
    private Ride ride = null;
    /// <summary>
    /// Set by GetOff and checked by the _Sit and _Dance loops, which stop at their next check.
    /// </summary>
    private bool getoff = false;

    public CharacterState_Decoparts_DrarivanRide(Character chara, CharacterAnimeManager anime, object param, bool resume)
        : base(chara, anime, CharacterState.Decoparts_DrarivanRide)
    {
    }

    public override void OnFinished()
    {
        base.OnFinished();

        playing = false;

        _ResetCharaSize();
        // param is non-null only after Assign succeeded, so a character that never got a slot
        // releases nothing.
        if (param != null)
        {
            if (DrarivanRide != null)
            {
                DrarivanRide.Release(param);
                DrarivanRide.Dancing = false;
            }
            if (ride != null)
            {
                ride.Leave(param);
            }
        }

        RestoreShadow();
    }

    private void _ResetCharaSize()
    {
        character.transform.localScale = Vector3.one;
    }

    protected override IEnumerator DecopartsRoutine(object param_, bool resumed)
    {
        DoesGetOn = false;
        DrarivanRide = (DrarivanRide)decoparts;
        param = DrarivanRide.Assign(this);
        if (param == null)
        {
            PlayAngryOrHeartBrokenAnimeAsync();
            yield return null;
            QuitCurrentState();
            yield break;
        }

        ride = param.ride;

        playing = true;

        if (Dancing)
        {
            // Jumps through every threshold point in order before the final jump to actionPoint.
            for (var index = 0; index < param.thresholdPoints.Length; index++)
            {
                SetLookDirection(param.thresholdPoints[index]);
                PlayJumpMotionAsync(param.thresholdPoints[index], DEFAULT_JUMP_SPEED, DEFAULT_JUMP_HEIGHT);
                yield return null;
            }

            SetLookDirection(param.actionPoint);
            PlayJumpMotionAsync(param.actionPoint, DEFAULT_JUMP_SPEED, DEFAULT_JUMP_HEIGHT);
            yield return null;

            DoesGetOn = true;

            RunAsyncAndBlockedResume(_Dance());
            yield return null;

            // The list constructor copies the array, so reversing the copy leaves
            // param.thresholdPoints in its original order.
            var path = new List<Vector3>(param.thresholdPoints);
            path.Reverse();
            for (var index = 0; index < path.Count; index++)
            {
                SetLookDirection(path[index]);
                PlayJumpMotionAsync(path[index], DEFAULT_JUMP_SPEED, DEFAULT_JUMP_HEIGHT);
                yield return null;
            }

            var exitPoint = _GetExitPoint();
            SetLookDirection(exitPoint);
            PlayJumpMotionAsync(exitPoint, DEFAULT_JUMP_SPEED, DEFAULT_JUMP_HEIGHT);
            yield return null;
        }
        else
        {
            RunAsyncAndBlockedResume(_GetOn());
            yield return null;

            RunAsyncAndBlockedResume(_Sit());
            yield return null;

            // The normal get-off routine runs only without an abort; both branches release the
            // slot.
            if (!RequestingAbort())
            {
                RunAsyncAndBlockedResume(_GetOff());
                yield return null;

                DrarivanRide.Release(param);
            }
            else
            {
                DrarivanRide.Release(param);
                _ResetCharaSize();
                // On abort the character returns to full size and jumps from its seat position to
                // the nearest exit point, starting 0.5 higher; both points are passed as methods.
                PlayJumpMotionToGroundAsync(_GetExitPoint, _GetPositionOnride, new Vector3(0f, 0.5f, 0f), DEFAULT_JUMP_SPEED, DEFAULT_JUMP_HEIGHT);
                yield return null;
            }
        }
    }

    public void GetOff()
    {
        getoff = true;
    }

    private IEnumerator _GetOn()
    {
        MovePathAsync(DrarivanRide.GetGetOnPath(param), 0.7f);
        yield return null;

        // Enter comes before GetCharaInfo so the ride has a seat entry for this param.
        ride.Enter(param);

        {
            // The character is shrunk by charaScaleInride while riding; _ResetCharaSize sets it
            // back to one.
            character.transform.localScale = Vector3.one * DrarivanRide.charaScaleInride;
            var info = ride.GetCharaInfo(param);
            SetLookDirection(info.position);
            var p = info.position;
            p = _RevisionTorideCenter(p);
            p += new Vector3(0f, 0.3f, 0f);
            PlayJumpMotionAsync(p, DEFAULT_JUMP_SPEED, 1.5f);
        }
        yield return null;

        DoesGetOn = true;
    }

    private Vector3 _RevisionTorideCenter(Vector3 p)
    {
        // Example: center (1,0,0) and p (0,0,0) give direction (1,0,0), so p becomes (0.2,0,0);
        // callers then add 0.3 in y.
        var d = ride.GetrideCenter() - p;
        p += d.normalized * 0.2f;

        return p;
    }

    private IEnumerator _Tumble()
    {
        animeManager.Play(CharaAnime.Tumble1);

        WaitForSecond(Random.Range(1f, 2f));
        yield return null;

        PlayAnimeAsync(CharaAnime.Tumble2);
        yield return null;
    }

    private IEnumerator _GetOff()
    {
        var path = DrarivanRide.GetGetOffPath(param);

        // Random delay of 0 to 1 s so riders do not all get off at once.
        WaitForSecond(Random.Range(0f, 1f));

        yield return null;
        SetLookDirection(path.points[0].position);
        _ResetCharaSize();
        var p = _RevisionTorideCenter(GetPosition());
        p += new Vector3(0f, 0.3f, 0f);
        SetPosition(p);
        PlayJumpMotionAsync(path.points[0].position, DEFAULT_JUMP_SPEED, 1.5f);
        yield return null;

        ride.Leave(param);

        // && binds tighter than ||, so a tumble happens when the ride is fast (|velocity| of 120
        // or more) and a 70% roll passes, or else on a separate 20% roll.
        var tumble = Mathf.Abs(ride.velocity) >= 120.0f;
        if (tumble && Util.Percent(70) || Util.Percent(20))
        {
            RunAsyncAndBlockedResume(_Tumble());
            yield return null;
        }

        if (!RequestingAbort())
        {
            PlayAnimeAsync(CharaAnime.GladMute, Random.Range(3, 5));
            yield return null;
        }

        // Slow rides always walk the path normally; after a fast ride there is only a 10% chance
        // of that.
        if (!tumble || Util.Percent(10))
        {
            MovePathAsync(path, 0.7f);
            yield return null;
        }
        else
        {
            foreach (var point in path.points)
            {
                var to = point.position;
                while (true)
                {
                    var current = GetPosition();
                    var move = to - current;
                    var length = move.magnitude;
                    if (length < 0.01f)
                    {
                        break;
                    }

                    // Each step is at most 1 unit: length 3 gives factor 1/3 and a 1-unit step,
                    // while length 0.5 gives factor 1 and reaches the point; stepping ends within
                    // 0.01 of the point.
                    var next = current + move * Mathf.Min(1f, 1f / length);
                    GotoRunningLinerNoNormalize(next);
                    yield return null;

                    // After each step there is a 30% chance of another tumble.
                    if (Util.Percent(30))
                    {
                        RunAsyncAndBlockedResume(_Tumble());
                        yield return null;
                    }
                }
            }
        }
    }

    private IEnumerator _Sit()
    {
        // Read once, so changes to HandshakeEnable during the ride are not seen.
        var handshake = ride.HandshakeEnable;
        var judgedChangeAnime = false;

        while (!RequestingAbort() && !getoff)
        {
            var info = ride.GetCharaInfo(param);
            var p = info.position;
            var anime = info.anime;

            var current = animeManager.CurrentAnime;
            // While the seat calls for SitSide_WithoutTail on a working decoration, one roll
            // against handShakePersent2 out of 100 picks the handshake. judgedChangeAnime stops a
            // new roll every frame, and the choice holds while the current animation is the
            // handshake. It is reset once the condition lapses.
            if (handshake && anime == CharaAnime.SitSide_WithoutTail && decoparts.Working)
            {
                if (!judgedChangeAnime)
                {
                    if (Random.Range(0, 100) < DrarivanRide.handShakePersent2)
                    {
                        current = CharaAnime.SitSide_ShakeHandWithoutTail;
                    }
                    judgedChangeAnime = true;
                }

                if (current == CharaAnime.SitSide_ShakeHandWithoutTail)
                {
                    anime = CharaAnime.SitSide_ShakeHandWithoutTail;
                }
            }
            else
            {
                judgedChangeAnime = false;
            }

            // Position, facing and animation are all copied from the ride every frame, so the
            // character moves with its seat.
            PlayLoop(anime);

            SetPosition(p);
            character.SetLeftOrRight(info.turn);
            character.SetFrontOrBack(info.front);
            animeManager.UpdateImage();

            yield return null;
        }
    }

    private IEnumerator _Dance()
    {
        character.SetFront();
        while (!RequestingAbort() && !getoff)
        {
            // Random.value > 0.4 gives a turn about 60% of the time, and only on a working
            // decoration.
            var turn = Random.value > 0.4f;
            if (turn && Dancing && decoparts.Working)
            {
                // Each dance round is two turns, a glad animation, and then four sing loops.
                for (int turnCount = 2, count = 0; count < turnCount; count++)
                {
                    PlayLoopOnlyOnce(CharaAnime.Turn);
                    yield return null;
                }
            }

            PlayAnimeAsync(CharaAnime.GladMute2, 2);
            yield return null;

            for (int singCount = 4, loopCount = 0; loopCount < singCount; loopCount++)
            {
                PlayLoopOnlyOnce(CharaAnime.Sing);
                yield return null;
            }

            yield return null;
        }
    }

    private Vector3 _GetExitPoint()
    {
        // Finds the nearest exitPoints entry in the decoration's local space, then converts it
        // back with TransformPoint.
        return TransformPoint(Util.GetNearPoint(InverseTransformPoint(GetPosition()), DrarivanRide.exitPoints));
    }

    private Vector3 _GetPositionOnride()
    {
        var info = ride.GetCharaInfo(param);
        return info.position;
    }
}
