/*
 * Moves a character through one use of a Bench decoration: it walks to a staging point, then sits,
 * lies down or dives onto the bench. It stays there for a random time, gets up and walks back to
 * the entry point. DecopartsRoutine takes every point from a Bench.RoutineParam as an offset from
 * the decoration's local position. It stores that parameter in routineParam, and OnFinished later
 * passes the parameter's useFlag to the bench's Finish. For the Sit action a coin flip picks
 * sitting or lying down, while the Dive action follows a curved jump.
 */
using System;
using System.Collections;
using UnityEngine;

public class CharacterState_Decoparts_WoodBeachChair : CharacterState_DecopartsBase
{
  [SerializeField]
  private Transform front;
  private Bench.RoutineParam routineParam;

  public CharacterState_Decoparts_WoodBeachChair(Character chara, CharacterAnimeManager anime, object param, bool resume)
    : base(chara, anime, CharacterState.Decoparts_WoodBeachChair)
  {
  }

  public override void OnFinished()
  {
    base.OnFinished();
    // Finish is called only after DecopartsRoutine has stored routineParam and a decoration is
    // attached, so a state that finishes before the routine starts makes no Finish call.
    if (!(this.decoparts != null) || this.routineParam == null)
      return;
    ((Bench) this.decoparts).Finish(this.routineParam.useFlag);
  }

  protected override IEnumerator DecopartsRoutine(object param_, bool resumed)
  {
    this.routineParam = (Bench.RoutineParam) param_;
    Vector3 basePosition = this.decoparts.transform.localPosition;
    Bench bench = this.decoparts.GetComponent<Bench>();
    Vector3 fromPosition = basePosition + this.routineParam.entryPoint;
    Vector3 toPosition = basePosition + this.routineParam.actionPoint;
    Vector3 sleepPosition = basePosition + this.routineParam.sleepPoint;
    // These are the staging points on the entry side. With actionStartTiming 0.5, entry (0,0,0)
    // and action point (2,0,0) give middlePosition (1,0,0); sleepMiddlePosition uses the same
    // split toward the sleep point.
    Vector3 middlePosition = Vector3.Lerp(fromPosition, toPosition, this.routineParam.actionStartTiming);
    Vector3 sleepMiddlePosition = Vector3.Lerp(fromPosition, sleepPosition, this.routineParam.actionStartTiming);
    // Integer Range excludes its upper bound, so type is 0 or 1. For the Sit action 1 means sit
    // and 0 means lie down; the Dive action ignores it.
    int type = UnityEngine.Random.Range(0, 2);
    this.KeepGotoNoNormalize(middlePosition);
    yield return (object) null;
    if (this.routineParam.actionType == Bench.ActionType.Sit)
    {
      if (type != 0)
      {
        // Facing is DIRECTION value 1 when the entry point is at or to the right of the target in
        // x, otherwise 0.
        int entryOnRight = (double) fromPosition.x >= (double) toPosition.x ? 1 : 0;
        Character.DIRECTION dir = (Character.DIRECTION) (((entryOnRight != 0 ? 1 : 0) == 0 ? 0 : 1) | 0);
        this.character.Direction = dir;
        this.animeManager.Play(CharaAnime.Sitdown, (Action) null, false);
        float time = 0.0f;
        float actionTime = this.routineParam.actionTime;
        while ((double) time < (double) actionTime)
        {
          time += Time.deltaTime;
          // Vector3.Lerp clamps its factor, so a last frame that pushes time past actionTime still
          // lands exactly on toPosition.
          this.SetPosition(Vector3.Lerp(middlePosition, toPosition, time / actionTime));
          yield return (object) null;
        }
        this.animeManager.PlayLoop(CharaAnime.Sit, false);
      }
      else
      {
        int entryOnRight = (double) fromPosition.x >= (double) sleepPosition.x ? 1 : 0;
        Character.DIRECTION dir = (Character.DIRECTION) (((entryOnRight != 0 ? 1 : 0) == 0 ? 0 : 1) | 0);
        this.character.Direction = dir;
        this.animeManager.Play(CharaAnime.SleepChairBegin, (Action) null, false);
        float time = 0.0f;
        float actionTime = this.routineParam.actionTime;
        while ((double) time < (double) actionTime)
        {
          time += Time.deltaTime;
          this.SetPosition(Vector3.Lerp(sleepMiddlePosition, sleepPosition, time / actionTime));
          yield return (object) null;
        }
        this.animeManager.PlayLoop(CharaAnime.Sleeping, false);
      }
    }
    else if (this.routineParam.actionType == Bench.ActionType.Dive)
    {
      this.SetLookDirection(toPosition);
      // This is a quadratic curve from the staging point to the action point. Its control point is
      // the midpoint lifted by JumpVector times diveJumpHeight, so a larger height gives a higher
      // arc.
      Bezier2 bezier = new Bezier2(middlePosition, (toPosition + middlePosition) * 0.5f + Character.JumpVector * this.routineParam.diveJumpHeight, toPosition);
      this.PlayAnimeAsync(CharaAnime.Jump1, false);
      yield return (object) null;
      this.animeManager.Play(CharaAnime.Jump2, (Action) null, false);
      float time = 0.0f;
      float actionTime = this.routineParam.actionTime;
      bool changeAnime = false;
      while ((double) time < (double) actionTime)
      {
        time += Time.deltaTime;
        float progress = Mathf.Clamp01(time / actionTime);
        // changeAnime makes the Dive clip start only once, on the first frame whose progress
        // passes action2StartTiming.
        if (!changeAnime && (double) progress > (double) this.routineParam.action2StartTiming)
        {
          this.animeManager.Play(CharaAnime.Dive, (Action) null, false);
          changeAnime = true;
        }
        this.SetPosition(bezier.GetPointAtTime(progress));
        yield return (object) null;
      }
      if (bench != null)
        bench.EmmitDustParticle();
      // After a dive, the get-up move ends at diveLandingOffset from the entry point rather than
      // at the original staging point.
      middlePosition = fromPosition + this.routineParam.diveLandingOffset;
    }
    // This repeats the earlier branch choice so a character lying down gets up from the sleep
    // point, while sitting and diving both rise from toPosition.
    if (this.routineParam.actionType == Bench.ActionType.Sit && type == 0)
    {
      this.SetPosition(sleepPosition);
      // The stay lasts a random float between minSitTime and maxSitTime.
      this.WaitForSecondWithRequestingAbort(UnityEngine.Random.Range(this.routineParam.minSitTime, this.routineParam.maxSitTime));
      yield return (object) null;
      // The character turns back toward the entry before the get-up clip, so it leaves facing the
      // way it came.
      this.SetLookDirectionLR(fromPosition, false);
      this.animeManager.Play(CharaAnime.SleepEnd, (Action) null, false);
      float time = 0.0f;
      float situpTime = this.routineParam.situpTime;
      while ((double) time < (double) situpTime)
      {
        time += Time.deltaTime;
        this.SetPosition(Vector3.Lerp(sleepPosition, sleepMiddlePosition, time / situpTime));
        yield return (object) null;
      }
      this.SetPosition(middlePosition);
    }
    else
    {
      this.SetPosition(toPosition);
      this.WaitForSecondWithRequestingAbort(UnityEngine.Random.Range(this.routineParam.minSitTime, this.routineParam.maxSitTime));
      yield return (object) null;
      this.SetLookDirectionLR(fromPosition, false);
      this.animeManager.Play(CharaAnime.Situp, (Action) null, false);
      float time = 0.0f;
      float situpTime = this.routineParam.situpTime;
      while ((double) time < (double) situpTime)
      {
        time += Time.deltaTime;
        this.SetPosition(Vector3.Lerp(toPosition, middlePosition, time / situpTime));
        yield return (object) null;
      }
      this.SetPosition(middlePosition);
    }
    // The last move walks from the staging point back to the entry point.
    this.GotoWalkLinerNoNormalize(fromPosition, (TapReactionContext) null, 1f);
    yield return (object) null;
  }
}
