/*
 * A decoparts character state whose routine waits one frame and then ends, so it adds no movement
 * or animation to the shared base-class flow.
 */
using UnityEngine;

using System;
using System.Collections;

using ex2D;
using ex2D.Math;
using ex2D.Detail;

public class CharacterState_Decoparts_SigPose_Reserve : CharacterState_DecopartsBase {
  public CharacterState_Decoparts_SigPose_Reserve(Character chara, CharacterAnimeManager anime, System.Object param, bool resume) : base(chara, anime, CharacterState.Decoparts_SigPose_Reserve) {}

  protected override System.Collections.IEnumerator DecopartsRoutine(System.Object param_, bool resumed) {
    yield return null;
  }
}
