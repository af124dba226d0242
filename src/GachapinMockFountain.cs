/*
 * Lets characters use a decoration through several entry points, tracking each claimed point as
 * one bit of the int used. IsUsable finds a free entry point near the character, sets its bit and
 * packs that point's settings and the shared timing values into a RoutineParam for the
 * Decoparts_GachaMukFountain state. Finish later clears the bit the routine was handed. With
 * simultaneousUse off, one claim blocks the whole decoration.
 */
using UnityEngine;
using System.Collections.Generic;

public class GachapinMockFountain : DecopartsManager {
  /// <summary>
  /// Settings handed to the character state; useFlag is the single bit that must come back through
  /// Finish.
  /// </summary>
  public new class RoutineParam {
    public Vector3 entryPoint;
    public Vector3 middlePoint;
    public Vector3 actionPoint;
    public ActionType actionType;
    public float actionTime;
    public float actionStartTiming;
    public GameObject ripple;
    public int useFlag;
    public float minActionTime;
    public float maxActionTime;
    public float minPlayTime;
    public float maxPlayTime;
    public float poseProbability;
    public Vector3 jumpOffset;
  }

  public enum ActionType {
    SitAround,
    RandomPose
  }

  [SerializeField] bool simultaneousUse;
  [SerializeField] public Vector3[] entryPoints;
  [SerializeField] public Vector3[] middlePoints;
  [SerializeField] public Vector3[] actionPoints;
  [SerializeField] ActionType[] ActionTypes;
  [SerializeField] float[] sitTimes;
  [SerializeField] float[] sitStartTimings;

  [SerializeField] GameObject m_Ripple;

  [SerializeField] Vector3 jumpOffset;

  [SerializeField]
  protected List<SoundManager.SE> tapSE;

  [SerializeField]
  protected List<SoundManager.SE> actionSE;

  [SerializeField]
  private float minActionTime = 5;

  [SerializeField]
  private float maxActionTime = 10;

  [SerializeField]
  private float minPlayTime = 3;

  [SerializeField]
  private float maxPlayTime = 10;

  [SerializeField]
  private float poseProbability = 0.1f;

  [SerializeField]
  Renderer objectRenderer;

  int used;
  public override Vector3[] GetEntryPoints() {
    return RevisionTurn(entryPoints);
  }
  public override bool IsBusy() {
    return used != 0;
  }
  public override bool IsAllBusy() {
    // With simultaneousUse, every bit must be set: for three entry points the full mask is (1 <<
    // 3) - 1 = 7, so used == 5 (points 0 and 2) is not all busy.
    return ((!simultaneousUse) && used != 0) || (simultaneousUse && used == ((1 << entryPoints.Length) - 1));
  }

  public override bool IsPlayingAnimation() {
    return (!simultaneousUse ? IsBusy() : IsAllBusy());
  }
  public override bool IsBusyByEntryPoint(int entryPointIndex) {
    if (simultaneousUse) {
      return (1 << entryPointIndex & used) != 0;
    } else {
      return used != 0;
    }
  }
  protected override void Awake() {
    base.Awake();
    used = 0;
  }

  public override void TapAction() {
    // The int overload of Random.Range excludes the upper bound, so any index can be drawn; the
    // list must hold at least one sound.
    int se_no = UnityEngine.Random.Range(0, tapSE.Count);
    EL_Singleton<SoundManager>.GetInstance().Play(tapSE[se_no], -1);
  }

  public void PlaySE() {
    int se_no = UnityEngine.Random.Range(0, actionSE.Count);
    // The index is drawn first, but the sound plays only while the renderer is visible to some
    // camera.
    if (objectRenderer.isVisible) {
      EL_Singleton<SoundManager>.GetInstance().Play(actionSE[se_no], -1);
    }
  }

  public void Finish(int useFlag) {
    // Clears only the given bits, so a bit that is already clear, or 0, leaves other users
    // untouched.
    used &= ~useFlag;
  }

  protected override Param IsUsable(Character chara) {
    if ((!simultaneousUse) && used != 0) {
      return null;
    }
    Vector3 charaPos = chara.transform.localPosition - transform.localPosition;
    // The first free point within ENTRY_DISTANCE_LIMIT_SQR wins; the middle, action, type and
    // timing arrays are read at the same index, so they need at least as many elements as
    // entryPoints.
    for (int i = 0; i < entryPoints.Length; i++) {
      Vector3 entPos = RevisionTurn(entryPoints[i]);
      int useBit = 1 << i;
      if ((useBit & used) != 0) {
        continue;
      }
      if ((entPos - charaPos).sqrMagnitude > ENTRY_DISTANCE_LIMIT_SQR) {
        continue;
      }
      // The bit is claimed before the param is built, so a later request skips this point until
      // Finish clears it.
      used |= useBit;
      RoutineParam p = new RoutineParam();
      p.entryPoint = TransformPoint(entryPoints[i]);
      p.middlePoint = TransformPoint(middlePoints[i]);
      p.actionPoint = TransformPoint(actionPoints[i]);
      p.actionType = ActionTypes[i];
      p.actionTime = sitTimes[i];
      p.actionStartTiming = sitStartTimings[i];
      p.ripple = m_Ripple;
      p.useFlag = useBit;
      p.minActionTime = minActionTime;
      p.maxActionTime = maxActionTime;
      p.minPlayTime = minPlayTime;
      p.maxPlayTime = maxPlayTime;
      p.poseProbability = poseProbability;
      p.jumpOffset = jumpOffset;
      return CreateParam(CharacterState.Decoparts_GachaMukFountain, p);
    }
    return null;
  }
}
