/*
 * Keeps a character at an Xmas16Block decoration for a short wait. For the IN action it runs to
 * the entry point, faces the block according to its slot, plays the Wait loop for a random time,
 * then ends. OnFinished restores the shadow and passes useFlag, the character and the slot index
 * to the block's Finish before the base cleanup. OnDecopartsMoving resets the block's scale and
 * rotation before running the base moving routine.
 */
using System;
using System.Collections;
using UnityEngine;

public class CharacterState_Decoparts_Xmas16Block : CharacterState_DecopartsBase
{
  private Xmas16Block m_Decoparts;
  private Xmas16Block.RoutineParam routineParam;
  private Xmas16Block.RouteParam routeParam;
  private Xmas16Block.ActionType actionType = Xmas16Block.ActionType.NUM;

  public CharacterState_Decoparts_Xmas16Block(Character chara, CharacterAnimeManager anime, object param, bool resume)
    : base(chara, anime, CharacterState.Decoparts_Xmas16Block)
  {
  }

  public override void OnFinished()
  {
    this.RestoreShadow();
    if (this.decoparts != null && this.routineParam != null)
    {
      ((Xmas16Block) this.decoparts).Finish(this.routineParam.useFlag, this.character, this.routineParam.index);
    }
    base.OnFinished();
  }

  protected override IEnumerator OnDecopartsMoving()
  {
    RestoreShadow();
    if (this.decoparts != null)
    {
      this.decoparts.transform.localScale = Vector3.one;
      this.decoparts.transform.localRotation = Quaternion.Euler(Vector3.zero);
    }
    RunAsyncAndBlockedResume(base.OnDecopartsMoving(), null, null);
    yield return (object) null;
  }

  protected override IEnumerator DecopartsRoutine(object param_, bool resumed)
  {
    this.routineParam = (Xmas16Block.RoutineParam) param_;
    this.m_Decoparts = this.decoparts.GetComponent<Xmas16Block>();
    // Only the IN action has a route; any other action type ends the routine at once.
    if (this.routineParam.actionType == Xmas16Block.ActionType.IN)
    {
      RunAsyncAndBlockedResume((IEnumerator) this.InRoutine(this.routineParam, resumed), null, null);
      yield return (object) null;
    }
  }

  private IEnumerator InRoutine(Xmas16Block.RoutineParam param, bool resumed)
  {
    this.GotoRunningLiner(param.entryPoint, true, true);
    yield return (object) null;
    // Slot 0 faces BackRight on an unturned block and Back on a turned one. Other slots take the
    // opposite pair, so the two visitors face mirrored ways.
    if (param.index == 0)
    {
      if (!this.m_Decoparts.IsTurned())
        this.character.Direction = Character.DIRECTION.BackRight;
      else
        this.character.Direction = Character.DIRECTION.Back;
    }
    else if (!this.m_Decoparts.IsTurned())
      this.character.Direction = Character.DIRECTION.Back;
    else
      this.character.Direction = Character.DIRECTION.BackRight;
    this.animeManager.PlayLoop(CharaAnime.Wait, false);
    yield return (object) null;
    // The stay is a random time between timeMin and timeMax, counted down by frame time.
    float time = UnityEngine.Random.Range(param.timeMin, param.timeMax);
    while ((double) time > 0.0)
    {
      time -= Time.deltaTime;
      yield return (object) null;
    }
  }
}
