/*
 * Plays a petal-particle effect for a sub-decoration and, where one exists, carries it up to the
 * main decoration that owns it, driven by a three-state machine. ReqEffect checks that a request
 * is allowed, looks for the FacilityDecoMain whose GetSubDeco list holds this object's item,
 * prepares the particle emitter and sets EFFECT. Update then moves to EFFECT_WAIT and starts the
 * Effect coroutine. Effect sets m_EffectFinish when it ends, and Update returns to WAIT. While
 * Effect runs it holds TouchController.m_TouchableFlag at false.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/** 施設装飾サブクラス */
public class FacilityDecoSub : MonoBehaviour {
	/** パーティクル */
	public GameObject TraceParticlePrefab = null;

	/** オブジェクトマネージャ */
	ObjectManager m_ObjectManager = null;
	/** エフェクトの終了判定 */
	bool m_EffectFinish = false;
	/** 状態 */
	public enum STATE {
		/// <summary>
		/// WAIT is the only state in which ReqEffect accepts a request.
		/// </summary>
		WAIT = 0,		/**< 待機 */
		EFFECT,			/**< エフェクト実行 */
		EFFECT_WAIT,	/**< エフェクト完了待ち */
		NUM
	};
	STATE m_State = STATE.WAIT;

	/** 施設装飾メインクラス */
	FacilityDecoMain m_FacilityDecoMain = null;
	/** 花びらのパーティクルのオブジェクト */
	ParticleEmitter m_TraceParticle = null;



	/** 初期化. */
	void Awake() {
		// オブジェクトマネージャを取得
		m_ObjectManager = GetComponent<ObjectManager>();
	}
	/** 更新 */
	void Update() {
		switch(m_State) {
			/* 待機 */
			case STATE.WAIT:
				break;

			/* エフェクト実行 */
			case STATE.EFFECT:
				// The state changes before StartCoroutine, so the next frame's Update cannot start
				// a second Effect coroutine.
				m_State = STATE.EFFECT_WAIT;
				StartCoroutine(Effect());
				break;

			/* エフェクト完了待ち */
			case STATE.EFFECT_WAIT:
				// Only Effect sets m_EffectFinish. Clearing it here makes the next request wait
				// for its own coroutine.
				if(m_EffectFinish == true) {
					m_State = STATE.WAIT;
					m_EffectFinish = false;
				}
				break;
		}
	}
	/** エフェクトをリクエストする */
	public bool ReqEffect() {
		// 待機以外中断
		if(m_State != STATE.WAIT) {
			// Refuses while an earlier effect is still queued or running.
			return false;
		}

		// オブジェクトマネージャの取得失敗
		if(m_ObjectManager == null) {
			return false;
		}

		// 装飾本体を取得
		foreach(Transform trans in GameController.GetFacilityDecoTransforms()) {
			FacilityDecoMain deco = trans.GetComponent<FacilityDecoMain>();
			if(deco == null) {
				continue;
			}

			// サブ装飾取得
			ItemList[] subs = deco.GetSubDeco();
			if(subs == null) {
				continue;
			}

			// サブと一致する本体を見つける
			for(int j = 0; j < subs.Length; j++) {
				// Sub-decorations are matched by ItemList value, not by object identity.
				if(subs[j] == m_ObjectManager.m_Item) {
					m_FacilityDecoMain = deco;
					break;
				}
			}

			// 一致する装飾が見つかった
			if(m_FacilityDecoMain != null) {
				break;
			}
		}

		// 本体装飾取得成功
		if(m_FacilityDecoMain != null) {
			// 最大レベルならエフェクトしない
			if(m_FacilityDecoMain.CheckMaxLevel() == true) {
				// A main decoration already at its maximum level gets no effect.
				return false;
			}
		} else {
			// 本体装飾のパラメータを取得
			FacilityDecoCsv.InnerClass param = GameController.GetFacilityDecoParam(m_ObjectManager.m_Item);

			// 他の島に本体装飾が無いならエフェクトしない
			if(param != null && GameController.CheckAnotherIslandDeco(param.MainDeco) == false) {
				return false;
			}
		}
		
		// パーティクルが取得できてない時
		if(m_TraceParticle == null && TraceParticlePrefab != null) {
			// パーティクルを生成
			GameObject go_particle = Instantiate(TraceParticlePrefab);
			// The particle instance is created once, on the first allowed request, and later
			// requests reuse it.
			if(go_particle != null) {
				m_TraceParticle = go_particle.GetComponent<ParticleEmitter>();
				if(m_TraceParticle != null) {
					m_TraceParticle.transform.position = Vector3.zero;
					m_TraceParticle.transform.localPosition = Vector3.zero;
				}
			}
		}

		// パーティクルは取得できてる
		if(m_TraceParticle != null) {
			// パーティクルを初期化
			m_TraceParticle.emit = false;
			// Stops emission and clears any leftover particles, so nothing shows until Effect
			// turns emission back on.
			m_TraceParticle.ClearParticles();
		}

		// エフェクトを実行
		m_State = STATE.EFFECT;
		// The effect itself is deferred; Update picks up EFFECT on the next frame.
		return true;
	}
	/** エフェクト */
	IEnumerator Effect() {
		// タッチ判定が有効になるまで待機
		while(TouchController.m_TouchableFlag == false) {
			// Waits until touch is enabled, then takes it. Every exit from Effect sets it back to
			// true.
			yield return null;
		}
		// タッチ無効
		TouchController.m_TouchableFlag = false;

		// パーティクル移動処理用
		float timeMax = 0.7f;
		float time = 0;
		Vector3 start = Vector3.zero;
		Vector3 end = Vector3.zero;
		Vector3 temp = Vector3.zero;

		// 本体装飾を取得できてない
		if(m_FacilityDecoMain == null) {
			// 装飾データを取得
			FacilityDecoCsv.InnerClass param = GameController.GetFacilityDecoParam(m_ObjectManager.m_Item);
			if(param != null) {
				// 現在の最大レベルを取得
				int level = GameController.GetFacilityDecoSubCount(param.MainDeco, false);

				// 最大まで育ってる
				if(level >= 4) {
					// タッチ有効
					TouchController.m_TouchableFlag = true;
					// エフェクト終了通知
					m_EffectFinish = true;
					// A main decoration whose sub count is already 4 or more ends the effect at
					// once. The finish flags are set first, so Update still returns to WAIT.
					yield break;
				}
			}

			// 生成位置を調整
			temp = this.transform.position + (Vector3.up * 3);
			// The particle starts 3 units above this object and 1 unit further toward negative z.
			temp.z = temp.z - 1;
			// パーティクルを表示させる
			if(m_TraceParticle != null) {
				m_TraceParticle.emit = true;
				m_TraceParticle.transform.position = temp;
			}

			// カメラをパーティクルのところまで移動させる
			GameCamera.MoveAndSpeed(temp, -1.0f, 8.0f, null);

			// 花吹雪SE再生
			EL_Singleton<SoundManager>.GetInstance().Play(SoundManager.SE.Goddess10Tap);

			// 移動前
			start = temp + (Vector3.up * 0);
			// 移動後
			end = temp + (Vector3.up * 20);

			// 移動
			for(; ; ) {
				// time is clamped, so the final frame lerps with a ratio of exactly 1 and the
				// particle stops exactly on end. For example, 0.69 + 0.02 gives 0.71, which is
				// clamped to 0.7, so the ratio is 1 and the loop then breaks.
				time += Time.deltaTime;
				if(time >= timeMax) {
					time = timeMax;
				}
				if(m_TraceParticle != null) {
					m_TraceParticle.transform.position = Vector3.Lerp(start, end, time / timeMax);
				}
				if(time >= timeMax) {
					break;
				}
				yield return null;
			}

			int prevLevel = 0;
			int nowLevel = 0;
			bool finishFlag = false;

			if(param != null) {
				// 現在の最大レベルを取得
				nowLevel = GameController.GetFacilityDecoSubCount(param.MainDeco, false);
				// The previous level is taken as one below the current sub count. The dialog shows
				// only when prevLevel is under 3, so a count of 4 shows none.
				prevLevel = nowLevel - 1;

				// 装飾のレベルアップ演出
				if(prevLevel < 3) {
					UIController.OpenDialogFacilityDecoLevelUp(param.MainDeco, prevLevel, nowLevel, () => {finishFlag = true;});
					// The dialog callback sets finishFlag, so Effect waits here until the dialog
					// finishes.
					while(finishFlag == false) {
						yield return null;
					}
				}
			}
		}
		// 本体装飾を取得できている
		else {
			// 生成位置を調整
			temp = this.transform.position + (Vector3.up * 3);
			temp.z = temp.z - 1;
			// パーティクルを表示させる
			if(m_TraceParticle != null) {
				m_TraceParticle.emit = true;
				m_TraceParticle.transform.position = temp;
			}

			// 移動前
			start = temp;
			// 移動後
			end = temp + (Vector3.up * 20);

			// 花吹雪SE再生
			EL_Singleton<SoundManager>.GetInstance().Play(SoundManager.SE.Goddess10Tap);

			// カメラを三割移動したところまで移動させる
			GameCamera.MoveAndSpeed(Vector3.Lerp(start, end, 0.30f), -1.0f, 8.0f, null);

			// 移動
			for(; ; ) {
				time += Time.deltaTime;
				if(time >= timeMax) {
					time = timeMax;
				}
				if(m_TraceParticle != null) {
					m_TraceParticle.transform.position = Vector3.Lerp(start, end, time / timeMax);
				}
				if(time >= timeMax) {
					break;
				}
				yield return null;
			}

			// カメラが動いてるなら待機
			while(GameCamera.IsMoved() == true) {
				// Waits for the camera to stop before the particle comes down onto the main
				// decoration.
				yield return null;
			}

			// 次の移動用に初期化
			time = 0;

			// 生成位置を調整
			temp = m_FacilityDecoMain.transform.position + (Vector3.up * 7);
			// The descent runs from 20 units above to 7 units above the main decoration, offset 1
			// unit toward negative z.
			temp.z = temp.z - 1;

			// 移動
			start = temp + (Vector3.up * 20);
			end = temp;

			// パーティクルを初期化
			if(m_TraceParticle != null) {
				m_TraceParticle.ClearParticles();

				m_TraceParticle.emit = true;
				// Larger particles are used for the descent.
				m_TraceParticle.minSize = 8.75f;
				m_TraceParticle.maxSize = 10.0f;
				m_TraceParticle.transform.position = start;
			}

			// カメラを動かす
			GameCamera.MoveAndSpeed(end, -1.0f, 8.0f, null);

			// 一回Nullが必要
			yield return null;


			// 移動
			for(; ; ) {
				time += Time.deltaTime;
				if(time >= timeMax) {
					time = timeMax;
				}
				if(m_TraceParticle != null) {
					m_TraceParticle.transform.position = Vector3.Lerp(start, end, time / timeMax);
				}
				if(time >= timeMax) {
					break;
				}
				yield return null;
			}

			// カメラが動いてるなら待機
			while(GameCamera.IsMoved() == true) {
				yield return null;
			}

			// スターが降ってくるSE再生
			EL_Singleton<SoundManager>.GetInstance().Play(SoundManager.SE.StarDrop);

			int prevLevel = 0;
			int nowLevel = 0;
			bool finishFlag = false;
			// レベルアップ時の前と後のオブジェクト作成
			m_FacilityDecoMain.CreateEffectLevelObject(out prevLevel, out nowLevel);
			yield return null;

			// オブジェクトのレベルを上げる
			m_FacilityDecoMain.UpdateLevelObject(true);
			yield return null;

			// オブジェクトの削除
			m_FacilityDecoMain.CreateEffectLevelObject();
			yield return null;

			if(m_TraceParticle != null) {
				// パーティクルを非表示
				m_TraceParticle.emit = false;
			}
			// After emission stops, a one-second pause comes before the level-up dialog.
			yield return new WaitForSeconds(1.0f);

			// 装飾のレベルアップ演出
			if(prevLevel < nowLevel) {
				UIController.OpenDialogFacilityDecoLevelUp(m_FacilityDecoMain.FacilityDecoID, prevLevel, nowLevel, () => {finishFlag = true;});
				while(finishFlag == false) {
					yield return null;
				}
			}
		}

		// Both branches end here: emission turned off, touch re-enabled and completion reported to
		// Update.
		if(m_TraceParticle != null) {
			// パーティクルを非表示
			m_TraceParticle.emit = false;
		}
		// タッチ有効
		TouchController.m_TouchableFlag = true;
		// エフェクト終了通知
		m_EffectFinish = true;
	}
}
