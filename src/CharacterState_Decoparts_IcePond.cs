/*
 * Drives a character through an ice-pond decoration. DecopartsRoutine reads the routine parameter
 * and works out entry, exit and path points as offsets from the decoration's local position. It
 * then either picks one of four skating variants at random or runs a sit-down variant. Each
 * variant goes to a start point, moves along a path by setting the position every frame, and ends
 * by heading to the exit point. These points are stored in fields that the variants and OnFinished
 * read, so DecopartsRoutine must run first. When the state finishes or the decoration moves, the
 * decoration's Finish is called with the parameter's useFlag.
 */
using System;
using System.Collections;
using ex2D;
using UnityEngine;

public class CharacterState_Decoparts_IcePond : CharacterState_DecopartsBase
{
    /// <summary>
    /// Set in DecopartsRoutine from the base decoparts reference and null until then. OnFinished
    /// and OnDecopartsMoving check for null before calling Finish.
    /// </summary>
    IcePond m_IcePond;

    IcePond.RoutineParam m_Param;

    /// <summary>
    /// The decoration's local position, read when the routine starts; every point in the parameter
    /// is an offset added to it.
    /// </summary>
    Vector3 m_BasePosition;

    Vector3 m_EntryPoint;

    Vector3 m_ExitPoint;

    /// <summary>
    /// Written by _TumbleSkateMode before the tumble starts and read back through
    /// _GetTumbleSkateToPosition, because the tumble move takes a delegate rather than a point.
    /// </summary>
    Vector3 m_TumbleToPoint;

    /// <summary>
    /// Fraction of the skate path where the first leg of _TripleAxelSkateMode ends; with 0.5 that
    /// is the path's midpoint, and the leg's time is also scaled by 0.5.
    /// </summary>
    float first = 0.5f;

    /// <summary>
    /// Fraction of the path where the second leg starts; that leg's time is scaled by 1 - 0.7 =
    /// 0.3, matching the remaining 30% of the distance.
    /// </summary>
    float second = 0.7f;

    public CharacterState_Decoparts_IcePond(Character chara, CharacterAnimeManager anime, object param, bool resume) : base(chara, anime, CharacterState.Decoparts_IcePond)
    {
    }

    public override void OnFinished()
    {
        // Walks back toward the entry point before releasing the decoration; the base finish runs
        // last.
        this.GotoWalkLiner(this.m_EntryPoint, null);
        if (this.m_IcePond != null && this.m_Param != null)
        {
            this.m_IcePond.Finish(this.m_Param.useFlag);
        }

        base.OnFinished();
    }

    protected override IEnumerator OnDecopartsMoving()
    {
        // Runs the base handling first. Afterwards the routine is marked not playing, the shadow
        // is shown again, and the decoration's Finish is called with the same useFlag as in
        // OnFinished.
        this.RunAsyncAndBlockedResume(base.OnDecopartsMoving(), null);
        this.playing = false;
        if (this.m_IcePond != null)
        {
            this.animeManager.SetActiveShadow(true);
            if (this.m_Param != null)
            {
                this.m_IcePond.Finish(this.m_Param.useFlag);
            }
        }

        yield return null;
        yield break;
    }

    bool IsLeftPosition()
    {
        // True when the character stands left of the decoration's base on x; the tumble and slip
        // variants use it to choose the sign of their offset.
        return this.GetPosition().x < this.m_BasePosition.x;
    }

    protected override IEnumerator DecopartsRoutine(object param_, bool resumed)
    {
        this.m_Param = (IcePond.RoutineParam)param_;
        this.m_IcePond = (IcePond)this.decoparts;
        this.m_BasePosition = this.decoparts.transform.localPosition;
        // Entry and exit are kept for OnFinished and for the final move of every variant.
        this.m_EntryPoint = this.m_BasePosition + this.m_Param.entryPoint;
        this.m_ExitPoint = this.m_BasePosition + this.m_Param.exitPoint;
        this.playing = true;
        if (this.m_Param.isSkateMode)
        {
            // Random.Range with int arguments excludes the upper bound, so r is 0..99. Each of the
            // four ranges below covers 25 values, a 25% chance per variant; e.g. r = 49 picks
            // _TurnSkateMode.
            int r = UnityEngine.Random.Range(0, 100);
            if (0 <= r && r < 25)
            {
                this.RunAsyncAndBlockedResume(this._SkateMode(), null);
            }
            else if (25 <= r && r < 50)
            {
                this.RunAsyncAndBlockedResume(this._TurnSkateMode(), null);
            }
            else if (50 <= r && r < 75)
            {
                this.RunAsyncAndBlockedResume(this._TumbleSkateMode(), null);
            }
            else
            {
                this.RunAsyncAndBlockedResume(this._SlipSkateMode(), null);
            }

            yield return null;
        }
        else
        {
            // Outside skate mode the character only sits; this path makes no random choice here.
            this.RunAsyncAndBlockedResume(this._SitMode(), null);
            yield return null;
        }

        this.playing = false;
        yield return null;
        yield break;
    }

    IEnumerator _SkateMode()
    {
        // Both ends of the glide are offsets from the base position.
        Vector3 skateFromPoint = this.m_BasePosition + this.m_Param.skateFromPoint;
        Vector3 skateToPoint = this.m_BasePosition + this.m_Param.skateToPoint;
        this.character.SetFront();
        this.GotoRunningLinerNoNormalize(skateFromPoint, false, 1f, false);
        yield return null;
        this.PlayLoop(CharaAnime.Wait);
        yield return null;
        Tween.EasingFunctionVector3 lerpEaseOutCubic = Tween.GetEasingFunctionVector3(iTween.EaseType.easeOutCubic);
        {
            float now = 0f;
            // The duration is drawn once, between the parameter's min and max action times, and
            // now / limit runs from 0 toward 1. With limit = 2 s at 60 fps the glide takes about
            // 120 frames and slows down under ease-out cubic.
            float limit = UnityEngine.Random.Range(this.m_Param.minActionTime, this.m_Param.maxActionTime);
            while (now < limit)
            {
                now += Time.deltaTime;
                this.SetPosition(lerpEaseOutCubic(skateFromPoint, skateToPoint, now / limit));
                yield return null;
            }
        }

        this.PlayAnimeAsync(CharaAnime.Glad, 3, false);
        yield return null;
        this.GotoRunningLinerNoNormalize(this.m_ExitPoint, false, 1f, false);
        yield return null;
        yield break;
    }

    IEnumerator _TurnSkateMode()
    {
        Vector3 skateFromPoint = this.m_BasePosition + this.m_Param.skateFromPoint;
        Vector3 skateToPoint = this.m_BasePosition + this.m_Param.skateToPoint;
        this.character.SetFront();
        this.GotoRunningLinerNoNormalize(skateFromPoint, false, 1f, false);
        yield return null;
        this.PlayLoop(CharaAnime.FastTurn);
        yield return null;
        Tween.EasingFunctionVector3 lerpEaseOutCubic = Tween.GetEasingFunctionVector3(iTween.EaseType.easeOutCubic);
        float now = 0f;
        float limit = UnityEngine.Random.Range(this.m_Param.minActionTime, this.m_Param.maxActionTime);
        bool isFastTurn = true;
        while (now < limit)
        {
            now += Time.deltaTime;
            this.SetPosition(lerpEaseOutCubic(skateFromPoint, skateToPoint, now / limit));
            // Switches from FastTurn to Turn once, on the first frame past half the glide's
            // duration; the flag stops PlayLoop being called again on later frames.
            if (isFastTurn && 0.5f < now / limit)
            {
                this.PlayLoop(CharaAnime.Turn);
                isFastTurn = false;
            }

            yield return null;
        }

        this.PlayAnimeAsync(CharaAnime.Wait, false);
        yield return null;
        // Half-second pause after the glide, before the Glad animation.
        this.WaitForSecondWithRequestingAbort(0.5f);
        yield return null;
        this.PlayAnimeAsync(CharaAnime.Glad, 3, false);
        yield return null;
        this.GotoRunningLinerNoNormalize(this.m_ExitPoint, false, 1f, false);
        yield return null;
        yield break;
    }

    IEnumerator _TumbleSkateMode()
    {
        Vector3 skateFromPoint = this.m_BasePosition + this.m_Param.skateFromPoint;
        // From the left the offset is used as given; at or right of the base it is negated. For
        // example, an offset of (0.5,0,0) becomes (-0.5,0,0) when the character's x is not less
        // than the base's.
        Vector3 offset = !this.IsLeftPosition() ? this.m_Param.tumbleModeOffset * -1f : this.m_Param.tumbleModeOffset;
        this.m_TumbleToPoint = this.m_BasePosition + this.m_Param.skateToPoint + offset;
        this.character.SetFront();
        this.GotoRunningLinerNoNormalize(skateFromPoint, false, 1f, false);
        yield return null;
        float limit = UnityEngine.Random.Range(this.m_Param.minActionTime, this.m_Param.maxActionTime);
        // Tumble1 plays while the character moves with ease-out cubic toward the point the
        // delegate returns, over the randomly drawn time.
        this.PlayAnimeAndMoveAsync(CharaAnime.Tumble1, new GetBasePositionDelegate(this._GetTumbleSkateToPosition), Vector3.zero, iTween.EaseType.easeOutCubic, limit);
        yield return null;
        this.PlayAnimeAsync(CharaAnime.Tumble2, false);
        yield return null;
        this.PlayAnimeAsync(CharaAnime.Surprise, false);
        yield return null;
        this.PlayAnimeAsync(CharaAnime.Wait, false);
        yield return null;
        this.WaitForSecondWithRequestingAbort(0.5f);
        yield return null;
        this.GotoRunningLinerNoNormalize(this.m_ExitPoint, false, 1f, false);
        yield return null;
        yield break;
    }

    Vector3 _GetTumbleSkateToPosition()
    {
        return this.m_TumbleToPoint;
    }

    IEnumerator _SlipSkateMode()
    {
        // Same side rule as in _TumbleSkateMode, but here the offset is subtracted from the start
        // point instead of added to the end point.
        Vector3 offset = !this.IsLeftPosition() ? this.m_Param.slipModeOffset * -1f : this.m_Param.slipModeOffset;
        Vector3 skateFromPoint = this.m_BasePosition + this.m_Param.skateFromPoint - offset;
        Vector3 skateToPoint = this.m_BasePosition + this.m_Param.skateToPoint;
        // The glide is split at the halfway point into an accelerating run and a shorter linear
        // slide.
        Vector3 skateMiddlePoint = Vector3.Lerp(skateFromPoint, skateToPoint, 0.5f);
        this.character.SetFront();
        this.GotoWalkLinerNoNormalize(skateFromPoint, null);
        yield return null;
        this.PlayAnimeAsync(CharaAnime.Wait, false);
        yield return null;
        this.WaitForSecondWithRequestingAbort(1f);
        yield return null;
        this.SetLookDirection(this.m_ExitPoint);
        this.character.SetFront();
        this.PlayLoop(CharaAnime.Run);
        yield return null;
        float moveLimit = UnityEngine.Random.Range(this.m_Param.minActionTime, this.m_Param.maxActionTime);
        // easeInQuart starts slowly and speeds up, so the first leg accelerates into the midpoint.
        Tween.EasingFunctionVector3 ease = Tween.GetEasingFunctionVector3(iTween.EaseType.easeInQuart);
        {
            float now = 0f;
            while (now < moveLimit)
            {
                now += Time.deltaTime;
                this.SetPosition(ease(skateFromPoint, skateMiddlePoint, now / moveLimit));
                yield return null;
            }
        }

        this.PlayLoop(CharaAnime.Wait);
        yield return null;
        {
            float now = 0f;
            // The second leg lasts moveLimit / 2.5, e.g. 2 s becomes 0.8 s. It covers the other
            // half of the distance faster and at constant speed.
            float halfLimit = moveLimit / 2.5f;
            while (now < halfLimit)
            {
                now += Time.deltaTime;
                this.SetPosition(Vector3.Lerp(skateMiddlePoint, skateToPoint, now / halfLimit));
                yield return null;
            }
        }

        // The tumble move lasts three times the Tumble1 clip length. It heads toward the skate end
        // point from _GetSlipSkateTumbleToPosition, where the second leg already ended.
        float tumbleLimit = this.animeManager.GetAnimeLength(CharaAnime.Tumble1);
        this.PlayAnimeAndMoveAsync(CharaAnime.Tumble1, new GetBasePositionDelegate(this._GetSlipSkateTumbleToPosition), Vector3.zero, tumbleLimit * 3f);
        yield return null;
        this.PlayAnimeAsync(CharaAnime.Tumble2, false);
        yield return null;
        this.PlayAnimeAsync(CharaAnime.Angry, false);
        yield return null;
        // Faces the exit again after the tumble and angry animations.
        this.SetLookDirection(this.m_ExitPoint);
        this.character.SetFront();
        this.WaitForSecondWithRequestingAbort(0.7f);
        yield return null;
        this.GotoRunningLinerNoNormalize(this.m_ExitPoint, false, 1f, false);
        yield return null;
        yield break;
    }

    Vector3 _GetSlipSkateTumbleToPosition()
    {
        return this.m_BasePosition + this.m_Param.skateToPoint;
    }

    IEnumerator _TripleAxelSkateMode()
    {
        Vector3 skateFromPoint = this.m_BasePosition + this.m_Param.skateFromPoint;
        Vector3 skateToPoint = this.m_BasePosition + this.m_Param.skateToPoint;
        // The first leg starts at the same point as skateFromPoint.
        Vector3 skateFromPointFirst = this.m_BasePosition + this.m_Param.skateFromPoint;
        Vector3 skateToPointFirst = Vector3.Lerp(skateFromPoint, skateToPoint, this.first);
        Vector3 skateFromPointSecond = Vector3.Lerp(skateFromPoint, skateToPoint, this.second);
        Vector3 skateToPointSecond = this.m_BasePosition + this.m_Param.skateToPoint;
        this.GotoRunningLinerNoNormalize(skateFromPoint, false, 1f, false);
        yield return null;
        this.PlayLoop(CharaAnime.Wait);
        yield return null;
        {
            Tween.EasingFunctionVector3 lerpEaseOutCubic = Tween.GetEasingFunctionVector3(iTween.EaseType.easeOutCubic);
            {
                float now = 0f;
                {
                    // A fresh random duration is drawn for each leg. This one is scaled by first,
                    // e.g. 3 s × 0.5 = 1.5 s, to cover the first half.
                    float limit = UnityEngine.Random.Range(this.m_Param.minActionTime, this.m_Param.maxActionTime) * this.first;
                    while (now < limit)
                    {
                        now += Time.deltaTime;
                        Vector3 pos = lerpEaseOutCubic(skateFromPointFirst, skateToPointFirst, now / limit);
                        this.SetPosition(pos);
                        yield return null;
                    }
                }
            }
        }

        {
            Tween.EasingFunctionVector3 lerpEaseOutCubic = Tween.GetEasingFunctionVector3(iTween.EaseType.easeOutCubic);
            {
                float now = 0f;
                {
                    // The second leg starts at the 0.7 point and runs to the path end. Its own
                    // random duration is scaled by 0.3, e.g. 3 s × 0.3 = 0.9 s.
                    float limit = UnityEngine.Random.Range(this.m_Param.minActionTime, this.m_Param.maxActionTime) * (1f - this.second);
                    while (now < limit)
                    {
                        now += Time.deltaTime;
                        Vector3 pos = lerpEaseOutCubic(skateFromPointSecond, skateToPointSecond, now / limit);
                        this.SetPosition(pos);
                        yield return null;
                    }
                }
            }
        }

        Vector3 lowPos = Vector3.zero;
        this.PlayAnimeAsync(CharaAnime.Glad, 3, false);
        yield return null;
        this.GotoRunningLinerNoNormalize(this.m_ExitPoint, false, 1f, false);
        yield return null;
        yield break;
    }

    IEnumerator _SitMode()
    {
        // Sit points are offsets from the base, like the skate points.
        Vector3 sitFromPoint = this.m_BasePosition + this.m_Param.sitFromPoint;
        Vector3 sitToPoint = this.m_BasePosition + this.m_Param.sitToPoint;
        this.GotoWalkLinerNoNormalize(sitFromPoint, null);
        yield return null;
        this.GotoWalkLinerNoNormalize(sitToPoint, null);
        yield return null;
        this.PlayLoop(CharaAnime.Crouch);
        // Crouches for a random time between the parameter's min and max action times, then stands
        // in Wait for 1 s.
        this.WaitForSecondWithRequestingAbort(UnityEngine.Random.Range(this.m_Param.minActionTime, this.m_Param.maxActionTime));
        yield return null;
        this.PlayLoop(CharaAnime.Wait);
        this.WaitForSecondWithRequestingAbort(1f);
        yield return null;
        // Goes back to the sit start point before walking to the exit, retracing the approach.
        this.GotoWalkLinerNoNormalize(sitFromPoint, null);
        yield return null;
        this.GotoWalkLinerNoNormalize(this.m_ExitPoint, null);
        yield return null;
        yield break;
    }
}
