/*
 * Runs a pond decoration whose ghost sprites fade out and back on random timers while characters
 * use its entry points, each claimed as one bit of used. Update counts time down, cross-fades
 * sprite color and scale once it expires, then flips the visible state and draws a new duration.
 * TapAction makes the sprites vanish at once. IsUsable claims a free nearby entry point for the
 * changeState routine, and Finish releases its bit.
 */
using UnityEngine;

public class GhostPond : DecopartsManager {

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

  [SerializeField] CharacterState changeState = CharacterState.Decoparts_GhostPond;

  [SerializeField] float disappearTime = 1f;
  [SerializeField] float disappearAlpha = 0.15f;

  [SerializeField] float minInvisiableTime = 2f;
  [SerializeField] float maxInvisiableTime = 5f;

  [SerializeField] float minVisiableTime = 10f;
  [SerializeField] float maxVisiableTime = 15f;

  [SerializeField]
  private Vector3[] entryPoints;

  [SerializeField]
  private Vector3[] actionPoints;

  [SerializeField]
  private float waitTime;

  [SerializeField] bool EnableInvisiable;

  [SerializeField] exSprite[] invisiableSprites;

  public bool isInvisible = true;

  /// <summary>
  /// Seconds left in the current visible or invisible phase; once it passes zero, the next
  /// disappearTime seconds are the fade.
  /// </summary>
  public float time;

  private VisiableState state;

  private int used;

  private Vector2[] defaultScale;
  private Vector2[] targetScale;

  private Color[] defaultColor;
  private Color[] targetColor;
  private Color invisibleColor;

  public override Vector3[] GetEntryPoints() {
    return RevisionTurn(entryPoints);
  }
  public override bool IsBusy() {
    return used != 0;
  }
  public override bool IsAllBusy() {
    return used == ((1 << entryPoints.Length) - 1);
  }
  public override bool IsBusyByEntryPoint(int entryPointIndex) {
    return (1 << entryPointIndex & used) != 0;
  }

  public override bool IsPlayingAnimation() {
    return IsAllBusy();
  }

  protected override void Awake() {
    base.Awake();
    used = 0;
  }

  public override void TapAction() {
    base.TapAction();
    _SetInvisibleColor();
    state = VisiableState.Invisiable;

    // Sprites go fully transparent now and stay so until this timer ends, after which the
    // invisible branch of Update fades them back in from the faded target.
    time = UnityEngine.Random.Range(minVisiableTime, maxVisiableTime);
  }

  public VisiableState GetGhostState() {
    return state;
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
      // The faded target is 25% larger, with alpha scaled by disappearAlpha, e.g. alpha 1 becomes
      // 0.15 at the default setting.
      targetScale[i] = s * 1.25f;
      var c = spr.color;
      defaultColor[i] = c;
      c.a = c.a * disappearAlpha;
      targetColor[i] = c;
    }
    invisibleColor = new Color(1, 1, 1, 0);
  }

  public void Finish(int useFlag) {
    used &= ~useFlag;
  }

  protected override void Update() {
    base.Update();
    if (!EnableInvisiable || (invisiableSprites.Length == 0)) return;
    // While the object is not fixed, the sprites are held at their defaults and the visible timer
    // restarts every frame.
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
      // Fading out, the rate runs from 1 to 0: with disappearTime 1 and time -0.25, the rate is
      // 0.75, still mostly the default look.
      colorRate = (disappearTime + time) / disappearTime;
    } else {
      // Fading in, the rate runs from 0 to 1, so time -0.25 gives 0.25.
      colorRate = -time / disappearTime;
    }
    colorRate = Mathf.Clamp01(colorRate);
    _SetColor(colorRate);

    // The phase switches only after the full fade has passed, e.g. time -1.1 with disappearTime 1.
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

  void _SetInvisibleColor() {
    for (int i = 0; i < invisiableSprites.Length; i++) {
      var spr = invisiableSprites[i];
      spr.color = invisibleColor;
      spr.scale = (Vector2)RevisionTurn(defaultScale[i]);
    }
  }
  void _SetColor(float a) {
    for (int i = 0; i < invisiableSprites.Length; i++) {
      var spr = invisiableSprites[i];
      // A rate of 1 gives the default look, and 0 gives the faded, enlarged target.
      spr.color = Color.Lerp(targetColor[i], defaultColor[i], a);
      var s = Vector2.Lerp(targetScale[i], defaultScale[i], a);
      spr.scale = (Vector2)this.RevisionTurn(s);
    }
  }

  protected override Param IsUsable(Character chara) {
    // Cuts a remaining invisible phase to at most one second so the ghost returns soon, without
    // refusing the character.
    if (state == VisiableState.Invisiable && time > 0) {
      time = Mathf.Min(time, 1f);
    }
    Vector3 charaPos = chara.transform.localPosition - transform.localPosition;
    for (int i = 0; i < entryPoints.Length; i++) {
      Vector3 entPos = RevisionTurn(entryPoints[i]);
      int useBit = 1 << i;
      if ((useBit & used) != 0) {
        continue;
      }
      if ((entPos - charaPos).sqrMagnitude > ENTRY_DISTANCE_LIMIT_SQR) {
        continue;
      }
      used |= useBit;
      RoutineParam p = new RoutineParam();
      // Entry and action points are handed over as RevisionTurn offsets, not passed through
      // TransformPoint.
      p.entryPoint = entPos;
      p.actionPoint = RevisionTurn(actionPoints[i]);
      p.waitTime = waitTime;
      p.useFlag = useBit;
      return CreateParam(changeState, p);
    }
    return null;
  }
}
