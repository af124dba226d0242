/*
 * Walks a character to an Xmas16Snowman decoration and faces it according to its slot. The
 * character holds the BambooBack_NoTool loop for 9.69 seconds, then ChangeFacial is called on the
 * snowman. After a 1.5 second Wait and a GladMute2 clip, the character walks to the parameter's
 * end point. m_deco and m_param are stored at the start so OnFinished and OnDecopartsMoving can
 * pass the slot index to the snowman's Finish.
 */
using System;
using System.Collections;
using UnityEngine;

public class CharacterState_Decoparts_Xmas16Snowman : CharacterState_DecopartsBase
{
  private Xmas16Snowman m_deco;
  private Xmas16Snowman.RoutineParam m_param;
  private Vector3 defaultPosition = Vector3.zero;

  public CharacterState_Decoparts_Xmas16Snowman(Character chara, CharacterAnimeManager anime, object param, bool resume)
    : base(chara, anime, CharacterState.Decoparts_Xmas16Snowman)
  {
  }

  protected override IEnumerator OnDecopartsMoving()
  {
    // When the snowman is moved, the base moving routine is run, playing is cleared and the slot
    // is released here, without waiting for OnFinished.
    this.RunAsyncAndBlockedResume(base.OnDecopartsMoving(), (TapReactionContext) null, (Action) null);
    this.playing = false;
    if (this.m_deco != null)
      this.m_deco.Finish(this.m_param.index);
    yield return (object) null;
  }

  public override void OnFinished()
  {
    base.OnFinished();
    // The routine assigns m_deco just after m_param, so a non-null m_deco means m_param has
    // already been assigned.
    if (!(this.m_deco != null))
      return;
    this.m_deco.Finish(this.m_param.index);
  }

  protected override IEnumerator DecopartsRoutine(object param_, bool resumed)
  {
    this.m_param = (Xmas16Snowman.RoutineParam) param_;
    this.m_deco = this.decoparts.GetComponent<Xmas16Snowman>();
    this.GotoRunningLinerNoNormalize(this.m_param.movePoint, false, 1f, false);
    yield return (object) null;
    // Slot 1 faces BackRight on an unturned snowman and Back on a turned one; other slots take the
    // opposite pair.
    if (!this.m_deco.IsTurned())
      this.character.Direction = this.m_param.index == 1 ? Character.DIRECTION.BackRight : Character.DIRECTION.Back;
    else
      this.character.Direction = this.m_param.index == 1 ? Character.DIRECTION.Back : Character.DIRECTION.BackRight;
    this.PlayLoop(CharaAnime.BambooBack_NoTool);
    this.WaitForSecondWithRequestingAbort(9.69f);
    yield return (object) null;
    this.m_deco.ChangeFacial();
    this.PlayLoop(CharaAnime.Wait);
    this.WaitForSecondWithRequestingAbort(1.5f);
    yield return (object) null;
    this.PlayAnimeAsync(CharaAnime.GladMute2, 4, false);
    yield return (object) null;
    // The walk goes to endPoint, not back to movePoint, so the character leaves by a different
    // spot than it stood at.
    this.GotoWalkLinerNoNormalize(this.m_param.endPoint, (TapReactionContext) null, 1f);
    yield return (object) null;
  }
}
