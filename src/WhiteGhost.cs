/*
 * Shows a ghost decoration whose sprites slowly cycle between visible and faded. The countdown
 * time sets how long each state lasts, then drives a fade of disappearTime seconds. The fade
 * blends each sprite's colour and scale between the values captured in Start. While the object is
 * not fixed in place, the cycle resets to fully visible. Tapping plays optional animations, and
 * IsUsable refuses characters while the ghost is hidden.
 */
using UnityEngine;


public class WhiteGhost : DecopartsManager {
	public class RoutineParam {
		public Vector3 entryPoint;
	}
	
	private enum VisiableState {
		Visiable,
		Invisiable,
	}
	
	[SerializeField]
	private Vector3 entryPoint;
	
	[SerializeField] // ターンで動作するアニメ
	private bool EnableTurnAnimation;
	[SerializeField] // タップするとアニメ
	private bool EnableTapAnimation;
	[SerializeField] // 透明になるときのスプライトたち
	private bool EnableInvisiable;
	[SerializeField]
	private exSprite[] invisiableSprites;
	[SerializeField]
	private bool forceUnusual;
	
	// インスペクタで指定する時用の値
	[SerializeField]
	private CharacterState changeState = CharacterState.Decoparts_WhiteGhost;
	[SerializeField]
	private string turnAnimationName = string.Empty;
	[SerializeField]
	private string tapAnimationName = string.Empty;
	
	[SerializeField] // 消えまたは現れる時間
	private float disappearTime = 1f;
	[SerializeField] // 消えた時のアルファ
	private float disappearAlpha = 0.15f;
	
	[SerializeField] // 透明状態の最低時間
	private float minInvisiableTime = 2f;
	[SerializeField] // 透明状態の最大時間
	private float maxInvisiableTime = 5f;
	[SerializeField] // 現れている状態の最低時間
	private float minVisiableTime = 10f;
	[SerializeField] // 現れている状態の最大時間
	private float maxVisiableTime = 15f;
	
	
	[SerializeField]
	private Animation tappedAnimation;
	
	public float time = 0;
	private VisiableState state = VisiableState.Visiable;
	
	private Vector2[] defaultScale;
	private Vector2[] targetScale;
	private Color[] defaultColor;
	private Color[] targetColor;
	
	public override Vector3[] GetEntryPoints() {
		return RevisionTurn(new Vector3[]{ entryPoint });
	}
	
	private Animation decoAnimation;
	private void Start() {
		// The first fade starts after a random visible spell.
		time = Random.Range(minVisiableTime, maxVisiableTime);
		defaultColor = new Color[invisiableSprites.Length];
		targetColor = new Color[invisiableSprites.Length];
		defaultScale = new Vector2[invisiableSprites.Length];
		targetScale = new Vector2[invisiableSprites.Length];
		for (int i = 0; i < invisiableSprites.Length; ++i) {
			exSprite sprite = invisiableSprites[i];
			Vector2 baseScale = RevisionTurn(sprite.scale);
			defaultScale[i] = baseScale;
			// Each sprite fades toward 1.25 times its turned scale, and its alpha is multiplied by
			// disappearAlpha; for example, alpha 1 with 0.15 becomes 0.15.
			targetScale[i] = baseScale * 1.25f;
			Color color = sprite.color;
			defaultColor[i] = color;
			color.a *= disappearAlpha;
			targetColor[i] = color;
		}
		
		if (EnableTapAnimation || EnableTurnAnimation) {
			decoAnimation = transform.GetComponent<Animation>();
			PlayTurnAnimation();
		}
	}
	
	public override void TapAction() {
		base.TapAction();
		if (EnableTapAnimation) {
			if (decoAnimation != null) {
				if (IsTurned()) {
					// While turned, the clip with the ___turn suffix is played instead.
					decoAnimation.Play(tapAnimationName + "___turn");
				}
				else {
					decoAnimation.Play(tapAnimationName);
				}
			}
		}
		if (tappedAnimation != null) {
			if (!tappedAnimation.isPlaying) {
				// The tap effect starts only if it is not already playing, and Update hides it
				// again once it stops.
				tappedAnimation.gameObject.SetActive(true);
				tappedAnimation.Play();
			}
		}
	}

	public void PlayTurnAnimation() {
		if (EnableTurnAnimation) {
			if (decoAnimation != null) {
				if (IsTurned()) {
					decoAnimation.Play(turnAnimationName + "___turn");
				}
				else {
					decoAnimation.Play(turnAnimationName);
				}
			}
		}
	}
	
	protected override void Update() {
		base.Update();
		if (tappedAnimation != null && !tappedAnimation.isPlaying) {
			tappedAnimation.gameObject.SetActive(false);
			tappedAnimation.Stop();
		}
		
		if (EnableInvisiable == false || invisiableSprites.Length == 0) {
			return;
		}
		// While the object is not fixed in place, any fade is cancelled: sprites return to their
		// default look and a fresh visible spell begins.
		if (objManager.IsFixed() == false) {
			// ターン動作に限って、キャラが移動してないのに方向が変わる問題があるので変更
			if (EnableTurnAnimation) {
				PlayTurnAnimation();
			}
			_SetDefaultColor();
			state = VisiableState.Visiable;
			time = Random.Range(minVisiableTime, maxVisiableTime);
			return;
		}
		
		time -= Time.deltaTime;
		if (time > 0) {
			return;
		}
		// Once time drops below zero, -time measures progress through the fade. With disappearTime
		// 1 and time -0.25, fading out gives a = 0.75 (still three quarters toward default), while
		// fading in gives a = 0.25.
		float a = 0f;
		if (state == VisiableState.Visiable) {
			a = (disappearTime + time) / disappearTime;
		}
		else {
			a = (- time) / disappearTime;
		}
		a = Mathf.Clamp01(a);
		
		_SetColor(a);
		// After the fade has run its full length, the state flips and a new random duration for
		// the other state begins.
		if (- time > disappearTime) {
			if (state == VisiableState.Visiable) {
				state = VisiableState.Invisiable;
				time = Random.Range(minInvisiableTime, maxInvisiableTime);
			}
			else {
				state = VisiableState.Visiable;
				time = Random.Range(minVisiableTime, maxVisiableTime);
			}
		}
	}
	
	private void _SetDefaultColor() {
		for (int i = 0; i < invisiableSprites.Length; ++i) {
			exSprite sprite = invisiableSprites[i];
			sprite.color = defaultColor[i];
			sprite.scale = RevisionTurn(defaultScale[i]);
		}
	}
	private void _SetColor(float a) {
		for (int i = 0; i < invisiableSprites.Length; ++i) {
			exSprite sprite = invisiableSprites[i];
			sprite.color = Color.Lerp(targetColor[i], defaultColor[i], a);
			Vector2 scale = Vector2.Lerp(targetScale[i], defaultScale[i], a);
			sprite.scale = RevisionTurn(scale);
		}
	}
	
	protected override Param IsUsable(Character chara) {
		if (forceUnusual) {
			return null;
		}
		// A character arriving while the ghost is hidden shortens the remaining hidden time to at
		// most one second and is refused. During the fade-in, time is no longer positive, so the
		// ghost can be used.
		if(state == VisiableState.Invisiable && time > 0) {
			time = Mathf.Min(time, 1);
			return null;
		}
		
		Vector3 entryPointRev = RevisionTurn(entryPoint);
		// The character must be within ENTRY_DISTANCE_LIMIT_SQR of the turned entry point,
		// measured relative to this object.
		if ((entryPointRev - (chara.transform.localPosition - transform.localPosition)).sqrMagnitude > ENTRY_DISTANCE_LIMIT_SQR) {
			return null;
		}
		RoutineParam routineParam = new RoutineParam();
		routineParam.entryPoint = entryPointRev;
		return CreateParam(changeState, routineParam);
	}
	
}
