/*
 * Runs a single-entry well decoration that shares the ghost fade cycle and adds an Animation
 * component for the well itself. While the object is fixed, Update fades invisiableSprites out and
 * back on random timers. IsUsable refuses characters while the ghost is invisible; otherwise it
 * takes the one slot for the changeState routine, and Finish frees it. PlayDecoAnimation,
 * ResetDecoAnimation and ResetGhost are public controls for the clip and the ghost object.
 */
using UnityEngine;

public class GhostWell : DecopartsManager {

  public new class RoutineParam {
    public Vector3 entryPoint;
    public Vector3 actionPoint;
    public float waitTime;
    public int useFlag;
  }

  public enum VisiableState {
    Visiable,
    Invisiable
  }

  [SerializeField] CharacterState changeState = CharacterState.Decoparts_GhostWell;

  [SerializeField] float disappearTime = 1f;
  [SerializeField] float disappearAlpha = 0.15f;

  [SerializeField] float minInvisiableTime = 2f;
  [SerializeField] float maxInvisiableTime = 5f;

  [SerializeField] float minVisiableTime = 10f;
  [SerializeField] float maxVisiableTime = 15f;

  [SerializeField] Vector3 entryPoint;

  [SerializeField] Vector3 actionPoint;

  [SerializeField] float waitTime;

  /// <summary>
  /// Index 0 is the clip played by PlayDecoAnimation and index 1 the one played by
  /// ResetDecoAnimation, so at least two names are needed; in turned placement the name with a
  /// ___turn suffix plays.
  /// </summary>
  [SerializeField] string[] animNames;

  [SerializeField]
  private GameObject ghost;

  [SerializeField] bool EnableInvisiable;
  [SerializeField] exSprite[] invisiableSprites;

  public float time;

  private VisiableState state;

  /// <summary>
  /// There is only one slot, so every busy query reduces to this flag.
  /// </summary>
  private bool isUsed;

  private Vector2[] defaultScale;
  private Vector2[] targetScale;

  private Color[] defaultColor;
  private Color[] targetColor;

  private Animation decoAnimation;

  public override Vector3[] GetEntryPoints() {
    return RevisionTurn(new Vector3[]{entryPoint});
  }
  public override bool IsBusy() {
    return isUsed;
  }
  public override bool IsAllBusy() {
    return IsBusy();
  }
  public override bool IsBusyByEntryPoint(int entryPointIndex) {
    return IsAllBusy();
  }

  public override bool IsPlayingAnimation() {
    return IsAllBusy();
  }

  protected override void Awake() {
    base.Awake();
    isUsed = false;
  }

  public VisiableState GetGhostWellState() {
    return state;
  }

  public void PlayDecoAnimation() {
    if (decoAnimation != null) {
      // Stop is called first so a clip that is already running is restarted rather than continued.
      decoAnimation.Stop();
      if(IsTurned())
        decoAnimation.Play(animNames[0]+"___turn");
      else
        decoAnimation.Play(animNames[0]);
    }
  }

  public void ResetGhost() {
    if(decoAnimation != null && decoAnimation.isPlaying) {
      decoAnimation.Stop();
    }
    // The ghost object is hidden whether or not the clip was playing.
    ghost.SetActive(false);
  }

  public void ResetDecoAnimation() {
    if (decoAnimation != null) {
      decoAnimation.Stop();
      if(IsTurned())  
        decoAnimation.Play(animNames[1]+"___turn");
      else
        decoAnimation.Play(animNames[1]);
    }
  }

  public bool IsDecoAnimationPlaying() {
    // Relies on Start having found the Animation component.
    return decoAnimation.isPlaying;
  }

  void Start() {
    time = UnityEngine.Random.Range(minVisiableTime, maxVisiableTime);

    defaultColor = new Color[invisiableSprites.Length];
    targetColor = new Color[invisiableSprites.Length];

    defaultScale = new Vector2[invisiableSprites.Length];
    targetScale = new Vector2[invisiableSprites.Length];

    for (int i = 0; i < invisiableSprites.Length; i++) {
      var spr = invisiableSprites[i];
      var s = (Vector2)RevisionTurn(spr.scale);
      defaultScale[i] = s;
      targetScale[i] = s * 1.25f;
      var c = spr.color;
      defaultColor[i] = c;
      c.a = c.a * disappearAlpha;
      targetColor[i] = c;
    }

    // Filled after the sprite setup; PlayDecoAnimation and ResetDecoAnimation skip their work
    // while it is null.
    decoAnimation = this.transform.GetComponent<Animation>();
  }

  public void Finish(int useFlag) {
    // useFlag is ignored because there is only the one slot.
    isUsed = false;
  }

  protected override void Update() {
    base.Update();
    if (!EnableInvisiable || (invisiableSprites.Length == 0)) return;
    if (!objManager.IsFixed()) {
      _SetDefaultColor();
      state = VisiableState.Visiable;
      time = UnityEngine.Random.Range(minVisiableTime, maxVisiableTime);
      return;
    }
    time -= Time.deltaTime;
    if (time > 0) return;

    var colorRate = 0f;
    if (state == VisiableState.Visiable) {
      // Same cross-fade as the pond: with disappearTime 1 and time -0.5, the rate is 0.5 in either
      // direction.
      colorRate = (disappearTime + time) / disappearTime;
    } else {
      colorRate = -time / disappearTime;
    }
    colorRate = Mathf.Clamp01(colorRate);
    _SetColor(colorRate);

    // The phase flips only once the whole fade has run; the new duration comes from the range of
    // the state being entered.
    if (-time > disappearTime) {
      if (state == VisiableState.Visiable) {
        state = VisiableState.Invisiable;
        time = UnityEngine.Random.Range(minInvisiableTime, maxInvisiableTime);
      } else {
        state = VisiableState.Visiable;
        time = UnityEngine.Random.Range(minVisiableTime, maxVisiableTime);
      }
    }
  }

  void _SetDefaultColor() {
    for (int i = 0; i < invisiableSprites.Length; i++) {
      var spr = invisiableSprites[i];
      spr.color = defaultColor[i];
      spr.scale = (Vector2)RevisionTurn(defaultScale[i]);
    }
  }

  void _SetColor(float a) {
    for (int i = 0; i < invisiableSprites.Length; i++) {
      var spr = invisiableSprites[i];
      spr.color = Color.Lerp(targetColor[i], defaultColor[i], a);
      var s = Vector2.Lerp(targetScale[i], defaultScale[i], a);
      spr.scale = (Vector2)this.RevisionTurn(s);
    }
  }

  protected override Param IsUsable(Character chara) {
    // While invisible, the ghost refuses characters but cuts its remaining wait to at most one
    // second, so repeated requests bring it back quickly.
    if (state == VisiableState.Invisiable && time > 0) {
      time = Mathf.Min(time, 1f);
      return null;
    }
    // This is checked after the visibility test, so the timer is shortened even when the slot is
    // taken.
    if (isUsed) {
      return null;
    }
    Vector3 charaPos = chara.transform.localPosition - transform.localPosition;
    Vector3 entPos = RevisionTurn(entryPoint);
    if ((entPos - charaPos).sqrMagnitude > ENTRY_DISTANCE_LIMIT_SQR) {
      return null;
    }
    RoutineParam p = new RoutineParam();
    p.entryPoint = RevisionTurn(entryPoint);
    p.actionPoint = RevisionTurn(actionPoint);
    p.waitTime = waitTime;
    p.useFlag = 1;
    // The slot is taken only after all checks pass, just before the param is returned.
    isUsed = true;
    return CreateParam(changeState, p);
  }
}
