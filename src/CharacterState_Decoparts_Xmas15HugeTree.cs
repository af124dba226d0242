/*
 * Runs a character's visit to the Xmas15HugeTree decoration. It runs to the entry point, plays the
 * GladMute loop, then follows one of three routes chosen by the parameter's CType, and ends with
 * one random reaction clip. The routes are a tips route that sits or plays Fishing with optional
 * rotation and spawned effects, a plain sit, and a sing. Each route rebuilds its entry, middle and
 * action points as offsets from the tree's local position, moves in, holds for the tree's play
 * time with playing set, and moves back to the entry. m_Param and m_EndPoint are kept so
 * OnFinished and OnDecopartsMoving can reset the character and hand the tree useFlag and index.
 */
using System;
using System.Collections;
using UnityEngine;

public class CharacterState_Decoparts_Xmas15HugeTree : CharacterState_DecopartsBase
{
  private Xmas15HugeTree.RoutineParam m_Param;
  private Xmas15HugeTree m_Decoparts;
  /// <summary>
  /// This holds the raw endPoint offset from the parameter, which is added to the tree's position
  /// when the tree is moved mid-visit.
  /// </summary>
  private Vector3 m_EndPoint = Vector3.zero;

  public CharacterState_Decoparts_Xmas15HugeTree(Character chara, CharacterAnimeManager anime, object param, bool resume)
    : base(chara, anime, CharacterState.Decoparts_Xmas15HugeTree)
  {
  }

  public override void OnFinished()
  {
    // Shadow, rotation and shadow visibility are restored before the tree is told the visit ended,
    // which undoes what the tips route may have changed.
    this.RestoreShadow();
    base.OnFinished();
    this.SetRotate(0.0f);
    this.animeManager.SetActiveShadow(true);
    if (!(this.decoparts != null) || this.m_Param == null)
      return;
    ((Xmas15HugeTree) this.decoparts).Finish(this.m_Param.useFlag, this.m_Param.index);
  }

  protected override IEnumerator OnDecopartsMoving()
  {
    // This override contains no yield, so its body runs as soon as it is called, before the base
    // enumerator it returns is iterated. The tree is reset to unit scale and no rotation, its play
    // is stopped, and the character is snapped to the tree position plus m_EndPoint.
    this.RestoreShadow();
    this.SetRotate(0.0f);
    this.animeManager.SetActiveShadow(true);
    if (this.decoparts != null)
    {
      this.decoparts.transform.localScale = Vector3.one;
      this.decoparts.transform.localRotation = Quaternion.Euler(Vector3.zero);
      ((Xmas15HugeTree) this.decoparts).KillPlay();
      this.SetPosition(this.decoparts.transform.localPosition + this.m_EndPoint);
    }
    return base.OnDecopartsMoving();
  }

  protected override IEnumerator DecopartsRoutine(object param_, bool resumed)
  {
    this.m_Decoparts = (Xmas15HugeTree) this.decoparts;
    this.m_Param = (Xmas15HugeTree.RoutineParam) param_;
    Vector3 entryPoint = this.m_Decoparts.transform.localPosition + this.m_Param.entryPoint;
    this.m_EndPoint = this.m_Param.endPoint;
    this.GotoRunningLiner(entryPoint, false, true);
    this.animeManager.PlayLoop(CharaAnime.GladMute, false);
    // The wait is twice the tree's waitTimeOnTop, counted from when the run starts and the
    // GladMute loop begins.
    yield return (object) new WaitForSeconds(this.m_Decoparts.waitTimeOnTop * 2f);
    Xmas15HugeTree.ActionType cType = this.m_Param.CType;
    // ActionType values other than these three skip straight to the random reaction.
    switch (cType)
    {
      case Xmas15HugeTree.ActionType.SIT_ADDTIPS:
        this.RunAsyncAndBlockedResume(this._HugeTreeRoute(this.m_Param, this.m_Decoparts), (TapReactionContext) null, (Action) null);
        yield return (object) null;
        break;
      case Xmas15HugeTree.ActionType.SIT_NORMAL:
        this.RunAsyncAndBlockedResume(this._NormalSitRoute(this.m_Param, this.m_Decoparts), (TapReactionContext) null, (Action) null);
        yield return (object) null;
        break;
      case Xmas15HugeTree.ActionType.SING:
        this.RunAsyncAndBlockedResume(this._NormalSingRoute(this.m_Param, this.m_Decoparts), (TapReactionContext) null, (Action) null);
        yield return (object) null;
        break;
    }
    // Every visit ends with this reaction, whichever route ran or if none did.
    this.RunAsyncAndBlockedResume(this._RandomAnimation(), (TapReactionContext) null, (Action) null);
    yield return (object) null;
  }

  private IEnumerator _HugeTreeRoute(
    Xmas15HugeTree.RoutineParam pParam,
    Xmas15HugeTree decoparts)
  {
    // The routes reassign m_Decoparts and m_Param from their arguments, which are the same objects
    // DecopartsRoutine passes in.
    CharacterState_Decoparts_Xmas15HugeTree state = this;
    state.m_Decoparts = decoparts;
    state.m_Param = pParam;
    Vector3 entryPoint = state.m_Decoparts.transform.localPosition + state.m_Param.entryPoint;
    Vector3 middlePoint = state.m_Decoparts.transform.localPosition + state.m_Param.middlePoint;
    Vector3 actionPoint = state.m_Decoparts.transform.localPosition + state.m_Param.actionPoint;
    Xmas15HugeTree.Xmas15Tips pTips = state.m_Param.Tips;
    Xmas15HugeTree.HugeTreeTipsType type = pTips.PType;
    state.SetLookDirection(middlePoint);
    state.PlayJumpMotionAsync(middlePoint, DEFAULT_JUMP_SPEED, DEFAULT_JUMP_HEIGHT, (Action) null);
    yield return (object) null;
    float rotTime = state.m_Decoparts.RotateTime;
    bool IgnoreRotate = pTips.IgnoreRotate;
    state.m_Decoparts.HugeTreePlayBGM();
    pTips.TargetRotateClear();
    // Direction bits are 1 when the entry is left of the action point in x, and 2 when the entry
    // is at least 0.3 above it in y. For example, entry (0,1) and action (1,0.5) give 1|2 = 3.
    state.character.Direction = (Character.DIRECTION) ((entryPoint.x >= (double) actionPoint.x ? 0 : 1) | ((double) entryPoint.y < (double) actionPoint.y + 0.30000001192092896 ? 0 : 2));
    // BOOT tips use the Fishing loop; other tips types use Sit.
    state.animeManager.PlayLoop(type != Xmas15HugeTree.HugeTreeTipsType.BOOT ? CharaAnime.Sit : CharaAnime.Fishing, false);
    {
      float t = 0.0f;
      float timer = state.m_Decoparts.SitTime;
      while ((double) t < (double) timer)
      {
        t += Time.deltaTime;
        state.SetPosition(Vector3.Lerp(middlePoint, actionPoint, t / timer));
        // For BOOT tips without IgnoreRotate, the z angle grows by rotTime per second of the move
        // and is negated on a turned tree. For example, rotTime 30 at t 0.5 gives 15, or -15 when
        // turned.
        if (type == Xmas15HugeTree.HugeTreeTipsType.BOOT && !IgnoreRotate)
          state.character.transform.rotation = Quaternion.Euler(0.0f, 0.0f, !state.m_Decoparts.IsTurned() ? 0.0f + t * rotTime : 0.0f - t * rotTime);
        yield return (object) null;
      }
    }
    // The character snaps to the final RotateZ, mirrored when turned, even when IgnoreRotate
    // skipped the gradual turn.
    if (type == Xmas15HugeTree.HugeTreeTipsType.BOOT)
      state.character.transform.rotation = Quaternion.Euler(0.0f, 0.0f, !state.m_Decoparts.IsTurned() ? pTips.RotateZ : -pTips.RotateZ);
    state.animeManager.PlayLoop(type != Xmas15HugeTree.HugeTreeTipsType.BOOT ? CharaAnime.GetItemBegin : CharaAnime.Fishing, false);
    state.SetPosition(actionPoint);
    // The tips object holds this character as its Actor only while playing is true; both are
    // cleared after the loop.
    pTips.Actor = state.character;
    state.playing = true;
    float max = state.m_Decoparts.GetPlayTime();
    {
      float time = 0.0f;
      float interval = 0.0f;
      // Effects are spaced by a tenth of the play time. With a play time of 5 seconds, interval
      // resets once it passes 0.5 and the next pass spawns a new effect.
      float timer = max / 10f;
      // The loop also stops early when an abort is requested, and in that case the tree's play is
      // stopped below.
      while ((double) time < (double) max && !state.RequestingAbort())
      {
        time += Time.deltaTime;
        if ((double) interval == 0.0)
        {
          state.m_Decoparts.CreateEffect();
          yield return (object) null;
        }
        interval += Time.deltaTime;
        if ((double) interval > (double) timer)
          interval = 0.0f;
        yield return (object) null;
      }
    }
    yield return (object) null;
    state.playing = false;
    if (state.RequestingAbort())
      state.m_Decoparts.KillPlay();
    pTips.Actor = (Character) null;
    state.character.Direction = (Character.DIRECTION) ((entryPoint.x >= (double) actionPoint.x ? 0 : 1) | ((double) entryPoint.y < (double) actionPoint.y + 0.30000001192092896 ? 0 : 2));
    state.animeManager.PlayLoop(type != Xmas15HugeTree.HugeTreeTipsType.BOOT ? CharaAnime.GetItemEnd : CharaAnime.Carry, false);
    {
      float t = 0.0f;
      float timer = state.m_Decoparts.SitTime;
      while ((double) t < (double) timer)
      {
        t += Time.deltaTime;
        state.SetPosition(Vector3.Lerp(actionPoint, middlePoint, t / timer));
        if (type == Xmas15HugeTree.HugeTreeTipsType.BOOT && !IgnoreRotate)
          state.character.transform.rotation = Quaternion.Euler(0.0f, 0.0f, !state.m_Decoparts.IsTurned() ? pTips.RotateZ - t * rotTime : pTips.RotateZ + t * rotTime);
        yield return (object) null;
      }
    }
    state.SetRotate(0.0f);
    state.SetPosition(middlePoint);
    state.SetLookDirection(entryPoint);
    // The character jumps from the middle point back to the entry point, mirroring the jump in.
    state.PlayJumpMotionAsync(entryPoint, DEFAULT_JUMP_SPEED, DEFAULT_JUMP_HEIGHT, (Action) null);
    yield return (object) null;
  }

  private IEnumerator _NormalSitRoute(
    Xmas15HugeTree.RoutineParam pParam,
    Xmas15HugeTree decoparts)
  {
    CharacterState_Decoparts_Xmas15HugeTree state = this;
    state.m_Decoparts = decoparts;
    state.m_Param = pParam;
    Vector3 entryPoint = state.m_Decoparts.transform.localPosition + state.m_Param.entryPoint;
    Vector3 middlePoint = state.m_Decoparts.transform.localPosition + state.m_Param.middlePoint;
    Vector3 actionPoint = state.m_Decoparts.transform.localPosition + state.m_Param.actionPoint;
    state.SetLookDirection(middlePoint);
    state.GotoRunningLiner(middlePoint, false, true);
    yield return (object) null;
    state.character.Direction = (Character.DIRECTION) ((entryPoint.x >= (double) actionPoint.x ? 0 : 1) | ((double) entryPoint.y < (double) actionPoint.y + 0.30000001192092896 ? 0 : 2));
    state.animeManager.PlayLoop(CharaAnime.Sitdown, false);
    {
      float t = 0.0f;
      float timer = state.m_Decoparts.SitTime;
      while ((double) t < (double) timer)
      {
        t += Time.deltaTime;
        state.SetPosition(Vector3.Lerp(middlePoint, actionPoint, t / timer));
        yield return (object) null;
      }
    }
    state.animeManager.PlayLoop(CharaAnime.Sit, false);
    state.SetPosition(actionPoint);
    state.m_Decoparts.HugeTreePlayBGM();
    state.playing = true;
    // The character holds the Sit loop for the tree's GetPlayTime, with playing set around the
    // wait.
    state.WaitForSecondWithRequestingAbort(state.m_Decoparts.GetPlayTime());
    yield return (object) null;
    state.playing = false;
    state.character.Direction = (Character.DIRECTION) ((entryPoint.x >= (double) actionPoint.x ? 0 : 1) | ((double) entryPoint.y < (double) actionPoint.y + 0.30000001192092896 ? 0 : 2));
    state.animeManager.PlayLoop(CharaAnime.Situp, false);
    {
      float t = 0.0f;
      float timer = state.m_Decoparts.SitTime;
      while ((double) t < (double) timer)
      {
        t += Time.deltaTime;
        state.SetPosition(Vector3.Lerp(actionPoint, middlePoint, t / timer));
        yield return (object) null;
      }
    }
    state.SetPosition(middlePoint);
    state.SetLookDirection(entryPoint);
    state.GotoRunningLiner(entryPoint, false, true);
    yield return (object) null;
  }

  private IEnumerator _NormalSingRoute(
    Xmas15HugeTree.RoutineParam pParam,
    Xmas15HugeTree decoparts)
  {
    CharacterState_Decoparts_Xmas15HugeTree state = this;
    state.m_Decoparts = decoparts;
    state.m_Param = pParam;
    Vector3 entryPoint = state.m_Decoparts.transform.localPosition + state.m_Param.entryPoint;
    Vector3 middlePoint = state.m_Decoparts.transform.localPosition + state.m_Param.middlePoint;
    Vector3 actionPoint = state.m_Decoparts.transform.localPosition + state.m_Param.actionPoint;
    state.SetLookDirection(middlePoint);
    state.GotoRunningLiner(middlePoint, false, true);
    yield return (object) null;
    Character.DIRECTION _direction = (Character.DIRECTION) ((entryPoint.x >= (double) actionPoint.x ? 0 : 1) | ((double) entryPoint.y < (double) actionPoint.y + 0.30000001192092896 ? 0 : 2));
    state.character.Direction = _direction;
    state.animeManager.PlayLoop(CharaAnime.Sing, false);
    // Singing has no sit-down move, so the character is placed straight on the action point and
    // later runs back to the entry from there.
    state.SetPosition(actionPoint);
    state.m_Decoparts.HugeTreePlayBGM();
    state.playing = true;
    state.WaitForSecondWithRequestingAbort(state.m_Decoparts.GetPlayTime());
    yield return (object) null;
    state.playing = false;
    state.SetLookDirection(entryPoint);
    state.GotoRunningLiner(entryPoint, false, true);
    yield return (object) null;
  }

  private IEnumerator _RandomAnimation()
  {
    // Integer Range gives 0, 1 or 2, so exactly one of the three clips plays.
    switch (UnityEngine.Random.Range(0, 3))
    {
      case 0:
        this.PlayAnimeAsync(CharaAnime.Glad, false);
        yield return (object) null;
        break;
      case 1:
        this.PlayAnimeAsync(CharaAnime.FarmCare, false);
        yield return (object) null;
        break;
      case 2:
        this.PlayAnimeAsync(CharaAnime.Surprise, false);
        yield return (object) null;
        break;
    }
    yield return (object) null;
  }
}
