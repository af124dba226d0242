/*
 * Plays a character's visit to an Xmas16SantaBox decoration. For the IN action it runs to the
 * entry point, waits, and turns on the box's lid and Santa animations. It then plays GladMute2 and
 * Surprise, turns sideways and switches both box animations off. OnFinished restores the shadow
 * and passes useFlag, the character and the slot index to the box's Finish before the base
 * cleanup. OnDecopartsMoving resets the box's scale and rotation and then runs the base moving
 * routine.
 */
using System;
using System.Collections;
using UnityEngine;

public class CharacterState_Decoparts_Xmas16SantaBox : CharacterState_DecopartsBase
{
  private Xmas16SantaBox m_Decoparts;
  private Xmas16SantaBox.RoutineParam routineParam;
  private Xmas16SantaBox.RouteParam routeParam;
  private Xmas16SantaBox.ActionType actionType = Xmas16SantaBox.ActionType.NUM;

  public CharacterState_Decoparts_Xmas16SantaBox(Character chara, CharacterAnimeManager anime, object param, bool resume)
    : base(chara, anime, CharacterState.Decoparts_Xmas16SantaBox)
  {
  }

  public override void OnFinished()
  {
    this.RestoreShadow();
    if (this.decoparts != null && this.routineParam != null)
    {
      ((Xmas16SantaBox) this.decoparts).Finish(this.routineParam.useFlag, this.character, this.routineParam.index);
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
    this.routineParam = (Xmas16SantaBox.RoutineParam) param_;
    this.m_Decoparts = this.decoparts.GetComponent<Xmas16SantaBox>();
    // Only the IN action has a route; any other action type ends the routine at once.
    if (this.routineParam.actionType == Xmas16SantaBox.ActionType.IN)
    {
      RunAsyncAndBlockedResume((IEnumerator) this.InRoutine(this.routineParam, resumed), null, null);
      yield return (object) null;
    }
  }

  private IEnumerator InRoutine(Xmas16SantaBox.RoutineParam param, bool resumed)
  {
    this.GotoRunningLiner(param.entryPoint, true, true);
    yield return (object) null;
    // Facing here depends only on whether the box is turned, not on the slot index.
    if (!this.m_Decoparts.IsTurned())
      this.character.Direction = Character.DIRECTION.BackRight;
    else
      this.character.Direction = Character.DIRECTION.Back;
    this.animeManager.PlayLoop(CharaAnime.Wait, false);
    yield return (object) null;
    // The wait before the box animations start is a random 1.5 to 2 seconds.
    float time = UnityEngine.Random.Range(1.5f, 2f);
    while ((double) time > 0.0)
    {
      time -= Time.deltaTime;
      yield return (object) null;
    }
    // The lid animation starts first and the Santa animation one frame later, followed by a 0.2
    // second pause before the character's clips.
    this.m_Decoparts.SetLidAnim(true);
    yield return (object) null;
    this.m_Decoparts.SantaAnim(true);
    time = 0.2f;
    while ((double) time > 0.0)
    {
      time -= Time.deltaTime;
      yield return (object) null;
    }
    this.PlayAnimeAsync(CharaAnime.GladMute2, false);
    yield return (object) null;
    this.PlayAnimeAsync(CharaAnime.Surprise, false);
    yield return (object) null;
    // After the two clips the character turns sideways: Right on an unturned box, Left on a turned
    // one.
    if (!this.m_Decoparts.IsTurned())
      this.character.Direction = Character.DIRECTION.Right;
    else
      this.character.Direction = Character.DIRECTION.Left;
    this.animeManager.PlayLoop(CharaAnime.Wait, false);
    yield return (object) null;
    // Both box animations are switched off together, then a 0.5 second pause ends the routine.
    this.m_Decoparts.SantaAnim(false);
    this.m_Decoparts.SetLidAnim(false);
    yield return (object) null;
    time = 0.5f;
    while ((double) time > 0.0)
    {
      time -= Time.deltaTime;
      yield return (object) null;
    }
  }
}
