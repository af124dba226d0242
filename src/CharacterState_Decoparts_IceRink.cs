/*
 * Drives a character on an ice-rink decoration according to the parameter's action. SKATE glides
 * from fromPoint to toPoint. PANIC picks at random among a stepwise panic walk, a jump, a tumble
 * and a slide. Any other action only yields. The points are used as given, not offset from the
 * decoration. The decoration and parameter are cached in fields, so OnFinished can call Finish
 * with useMask and GetExtraUseInterval can report the PANIC interval. The panic variants share a
 * run-then-slip pattern built from SetLookDirection, PlayLoop, timed Lerp moves and
 * PlayAnimeAsync.
 */
using System;
using System.Collections;
using ex2D;
using UnityEngine;

public class CharacterState_Decoparts_IceRink : CharacterState_DecopartsBase
{
    IceRink m_Decoparts;

    IceRink.RoutineParam m_Param;

    public CharacterState_Decoparts_IceRink(Character chara, CharacterAnimeManager anime, object param, bool resume) : base(chara, anime, CharacterState.Decoparts_IceRink)
    {
    }

    public override void OnFinished()
    {
        // The base finish runs first here; then the decoration is released with useMask and the
        // shadow is restored.
        base.OnFinished();
        if (this.m_Decoparts != null && this.m_Param != null)
        {
            this.m_Decoparts.Finish(this.m_Param.useMask);
        }

        this.RestoreShadow();
    }

    protected override IEnumerator DecopartsRoutine(object param_, bool resumed)
    {
        this.m_Decoparts = (IceRink)this.decoparts;
        this.m_Param = (IceRink.RoutineParam)param_;
        if (this.m_Param.action == IceRink.Action.SKATE)
        {
            this.RunAsyncAndBlockedResume(this._RoutineSkate(), null);
            // Set to 3 right after the skate routine is started.
            this.character.ForceTryUseDcopartsFrame = 3;
            yield return null;
        }
        else if (this.m_Param.action == IceRink.Action.PANIC)
        {
            // r is 0..99. Below 70 gives the panic walk (70%); 70–79, 80–89 and 90–99 give jump,
            // tumble and slide at 10% each.
            int r = UnityEngine.Random.Range(0, 100);
            if (r < 70)
            {
                this.RunAsyncAndBlockedResume(this._RoutinePanic(), null);
            }
            else if (r < 80)
            {
                this.RunAsyncAndBlockedResume(this._RoutineJump(), null);
            }
            else if (r < 90)
            {
                this.RunAsyncAndBlockedResume(this._RoutineTumble(), null);
            }
            else if (r < 100)
            {
                this.RunAsyncAndBlockedResume(this._RoutineSlide(), null);
            }

            yield return null;
        }
        else
        {
            // Any other action ends after one frame without moving the character.
            yield return null;
        }

        yield break;
    }

    IEnumerator _RoutineSkate()
    {
        this.SetLookDirection(this.m_Param.toPoint);
        this.PlayLoop(CharaAnime.Wait);
        yield return null;
        Tween.EasingFunctionVector3 lerpEaseOutCubic = Tween.GetEasingFunctionVector3(iTween.EaseType.easeOutCubic);
        float now = 0f;
        // The duration scales with path length: e.g. minActionTime 0.5 and toPointLength 4 give a
        // 2 s glide. If either is 0 the loop body never runs.
        float limit = this.m_Param.minActionTime * this.m_Param.toPointLength;
        while (now < limit)
        {
            now += Time.deltaTime;
            this.SetPosition(lerpEaseOutCubic(this.m_Param.fromPoint, this.m_Param.toPoint, now / limit));
            yield return null;
        }

        yield return null;
        yield break;
    }

    IEnumerator _RoutinePanic()
    {
        bool isEnableLoop = true;
        int walkIndex = 0;
        // Each step covers 1/maxWalkIndex of the path. With maxWalkIndex 4, steps go to the 25%,
        // 50%, 75% and 100% points of the line from fromPoint to toPoint.
        float walkWait = 1f / (float)this.m_Param.maxWalkIndex;
        while (isEnableLoop)
        {
            // While an abort is requested, the random reactions are skipped and only walk steps
            // are taken, so the loop still advances to its end.
            if (this.RequestingAbort())
            {
                walkIndex++;
                this.GotoWalkLiner(Vector3.Lerp(this.m_Param.fromPoint, this.m_Param.toPoint, (float)walkIndex * walkWait), null);
                yield return null;
            }
            else
            {
                // r is 0..99. 0–19 slips in place, 20–39 runs and slips in place, 40–59 runs and
                // slides to the next step, and 60–99 walks to it. Only the branches that increment
                // walkIndex move the character along the path.
                int r = UnityEngine.Random.Range(0, 100);
                if (r < 10)
                {
                    this.RunAsyncAndBlockedResume(this._SlipShort(), null);
                    yield return null;
                }
                else if (r < 20)
                {
                    this.RunAsyncAndBlockedResume(this._SlipShort(), null);
                    yield return null;
                }
                else if (r < 30)
                {
                    this.RunAsyncAndBlockedResume(this._RunSlip(), null);
                    yield return null;
                }
                else if (r < 40)
                {
                    this.RunAsyncAndBlockedResume(this._RunSlip(), null);
                    yield return null;
                }
                else if (r < 50)
                {
                    walkIndex++;
                    this.RunAsyncAndBlockedResume(this._RunMoveSlip(Vector3.Lerp(this.m_Param.fromPoint, this.m_Param.toPoint, (float)walkIndex * walkWait)), null);
                    yield return null;
                }
                else if (r < 60)
                {
                    walkIndex++;
                    this.RunAsyncAndBlockedResume(this._RunMoveSlip(Vector3.Lerp(this.m_Param.fromPoint, this.m_Param.toPoint, (float)walkIndex * walkWait)), null);
                    yield return null;
                }
                else if (r < 70)
                {
                    walkIndex++;
                    this.GotoWalkLiner(Vector3.Lerp(this.m_Param.fromPoint, this.m_Param.toPoint, (float)walkIndex * walkWait), null);
                    yield return null;
                }
                else if (r < 80)
                {
                    walkIndex++;
                    this.GotoWalkLiner(Vector3.Lerp(this.m_Param.fromPoint, this.m_Param.toPoint, (float)walkIndex * walkWait), null);
                    yield return null;
                }
                else if (r < 90)
                {
                    walkIndex++;
                    this.GotoWalkLiner(Vector3.Lerp(this.m_Param.fromPoint, this.m_Param.toPoint, (float)walkIndex * walkWait), null);
                    yield return null;
                }
                else
                {
                    walkIndex++;
                    this.GotoWalkLiner(Vector3.Lerp(this.m_Param.fromPoint, this.m_Param.toPoint, (float)walkIndex * walkWait), null);
                    yield return null;
                }
            }

            // The loop ends once walkIndex reaches maxWalkIndex, which leaves the character at
            // toPoint after the last advancing step.
            if (walkIndex == this.m_Param.maxWalkIndex)
            {
                isEnableLoop = false;
            }
        }

        yield return null;
        yield break;
    }

    IEnumerator _SlipShort()
    {
        // Plays Tumble, then Wait, without any movement.
        this.SetLookDirection(this.m_Param.toPoint);
        this.PlayAnimeAsync(CharaAnime.Tumble, false);
        yield return null;
        this.PlayAnimeAsync(CharaAnime.Wait, false);
        yield return null;
        yield break;
    }

    IEnumerator _RunSlip()
    {
        this.SetLookDirection(this.m_Param.toPoint);
        this.PlayLoop(CharaAnime.Run);
        yield return null;
        // Runs in place for 1 s before tumbling; the position does not change.
        this.WaitForSecondWithRequestingAbort(1f);
        yield return null;
        this.PlayAnimeAsync(CharaAnime.Tumble, false);
        yield return null;
        this.PlayAnimeAsync(CharaAnime.Wait, false);
        yield return null;
        yield break;
    }

    IEnumerator _RunMoveSlip(Vector3 toPosition)
    {
        this.SetLookDirection(this.m_Param.toPoint);
        this.PlayLoop(CharaAnime.Run);
        yield return null;
        this.WaitForSecondWithRequestingAbort(0.5f);
        yield return null;
        float now = 0f;
        float limit = 1f;
        // Moves linearly from wherever the character stands to the given step point in 1 s.
        Vector3 fromPosition = this.GetPosition();
        while (now < limit)
        {
            now += Time.deltaTime;
            this.SetPosition(Vector3.Lerp(fromPosition, toPosition, now / limit));
            yield return null;
        }

        this.PlayAnimeAsync(CharaAnime.Tumble, false);
        yield return null;
        this.PlayAnimeAsync(CharaAnime.Wait, false);
        yield return null;
        yield break;
    }

    IEnumerator _RoutineJump()
    {
        this.SetLookDirection(this.m_Param.toPoint);
        {
            Vector3 fromPosition = this.GetPosition();
            // The run-up covers 30% of the way from the current position to toPoint, over 1 s,
            // after a 0.5 s wait.
            Vector3 runEndPosition = Vector3.Lerp(fromPosition, this.m_Param.toPoint, 0.3f);
            this.PlayLoop(CharaAnime.Run);
            yield return null;
            this.WaitForSecondWithRequestingAbort(0.5f);
            yield return null;
            float now = 0f;
            float limit = 1f;
            while (now < limit)
            {
                now += Time.deltaTime;
                this.SetPosition(Vector3.Lerp(fromPosition, runEndPosition, now / limit));
                yield return null;
            }
        }

        Vector3 jumpFromPosition = this.GetPosition();
        Vector3 target = this.m_Param.toPoint;
        float height = 1f;
        // The shadow child is moved separately, so it slides along a straight line while the body
        // follows the arc.
        Transform shadow = this.character.transform.FindChild("Shadow");
        Vector3 shadowLocalPosition = shadow.localPosition;
        Vector3 shadowBeginPositon = this.character.transform.position + shadowLocalPosition;
        // The shadow's end is its start shifted by the same displacement as the jump, so it
        // finishes under the character.
        Vector3 shadowEndPosition = this.character.transform.position + (target - jumpFromPosition) + shadow.localPosition;
        // A quadratic curve whose middle control point is the midpoint of start and target, raised
        // by JumpVector × height.
        Bezier2 bezier = new Bezier2(jumpFromPosition, (jumpFromPosition + target) * 0.5f + Character.JumpVector * height, target);
        this.animeManager.Play(CharaAnime.FastTurn, null, false);
        float speed = 9.748491f;
        // Airtime is the curve length over a fixed speed, so the character moves at a constant
        // rate along the arc; a curve of length 4.87 takes about 0.5 s.
        float time = bezier.GetLength() / speed;
        for (float now = 0f; now <= time; now += Time.deltaTime)
        {
            float t = Mathf.Clamp01(now / time);
            this.character.transform.localPosition = bezier.GetPointAtTime(t);
            shadow.position = Vector3.Lerp(shadowBeginPositon, shadowEndPosition, t);
            yield return null;
        }

        // The loop can stop before t reaches 1, so the shadow's local offset and the character's
        // final position are set directly afterwards.
        shadow.localPosition = shadowLocalPosition;
        this.character.transform.localPosition = target;
        yield return null;
        this.PlayAnimeAndWaitTime(CharaAnime.SigPoseReserve, false, null);
        yield return null;
        this.animeManager.PlayLoop(CharaAnime.SigPose, false);
        this.WaitForSecondWithRequestingAbort(2f);
        yield return null;
        this.PlayAnimeAndWaitTime(CharaAnime.SigPoseReserve, false, null);
        yield return null;
        yield return null;
        yield break;
    }

    IEnumerator _RoutineTumble()
    {
        this.SetLookDirection(this.m_Param.toPoint);
        {
            Vector3 fromPosition = this.GetPosition();
            // Same 30% run-up as the jump. It is followed by an ease-out cubic slide to toPoint
            // over 1.5 s while the Wait loop plays.
            Vector3 runEndPosition = Vector3.Lerp(fromPosition, this.m_Param.toPoint, 0.3f);
            this.PlayLoop(CharaAnime.Run);
            yield return null;
            this.WaitForSecondWithRequestingAbort(0.5f);
            yield return null;
            {
                float now = 0f;
                {
                    float limit = 1f;
                    while (now < limit)
                    {
                        now += Time.deltaTime;
                        this.SetPosition(Vector3.Lerp(fromPosition, runEndPosition, now / limit));
                        yield return null;
                    }
                }
            }
        }

        {
            Vector3 fromPosition = this.GetPosition();
            Vector3 endPosition = this.m_Param.toPoint;
            this.PlayLoop(CharaAnime.Wait);
            yield return null;
            Tween.EasingFunctionVector3 lerpEaseOutCubic = Tween.GetEasingFunctionVector3(iTween.EaseType.easeOutCubic);
            {
                float now = 0f;
                {
                    float limit = 1.5f;
                    while (now < limit)
                    {
                        now += Time.deltaTime;
                        this.SetPosition(lerpEaseOutCubic(fromPosition, endPosition, now / limit));
                        yield return null;
                    }
                }
            }
        }

        yield return null;
        yield return null;
        yield break;
    }

    IEnumerator _RoutineSlide()
    {
        this.SetLookDirection(this.m_Param.toPoint);
        Vector3 fromPosition = this.GetPosition();
        // Same 30% run-up, after which Tumble1 carries the character toward toPoint over 1.5 s
        // through _GetTumbleSkateToPosition.
        Vector3 runEndPosition = Vector3.Lerp(fromPosition, this.m_Param.toPoint, 0.3f);
        this.PlayLoop(CharaAnime.Run);
        yield return null;
        this.WaitForSecondWithRequestingAbort(0.5f);
        yield return null;
        float now = 0f;
        {
            float limit = 1f;
            while (now < limit)
            {
                now += Time.deltaTime;
                this.SetPosition(Vector3.Lerp(fromPosition, runEndPosition, now / limit));
                yield return null;
            }
        }

        {
            float limit = 1.5f;
            this.PlayAnimeAndMoveAsync(CharaAnime.Tumble1, new GetBasePositionDelegate(this._GetTumbleSkateToPosition), Vector3.zero, iTween.EaseType.easeOutCubic, limit);
        }

        yield return null;
        this.PlayAnimeAsync(CharaAnime.Tumble2, false);
        yield return null;
        this.PlayAnimeAsync(CharaAnime.Surprise, false);
        yield return null;
        this.PlayAnimeAsync(CharaAnime.Wait, false);
        yield return null;
        this.WaitForSecondWithRequestingAbort(0.5f);
        yield return null;
        yield return null;
        yield break;
    }

    Vector3 _GetTumbleSkateToPosition()
    {
        return this.m_Param.toPoint;
    }

    public override int GetExtraUseInterval()
    {
        // No extra interval until DecopartsRoutine has cached the decoration and the parameter.
        if (this.m_Decoparts == null || this.m_Param == null)
        {
            return 0;
        }

        if (this.m_Param.action == IceRink.Action.SKATE)
        {
            return 0;
        }

        if (this.m_Param.action == IceRink.Action.PANIC)
        {
            // Only PANIC adds an extra interval, of 5; SKATE and any other action add none.
            return 5;
        }

        return 0;
    }
}
