/*
 * Moves an experience star along an arc to a random point, then hides it, credits the experience
 * and shakes the gauge, and destroys it once progress passes 2; progress speeds up with the same
 * capped per-frame increment as the other pickup animations.
 */
using UnityEngine;

public class UIExpStarAnimation : MonoBehaviour {

	float m_DeltaTime;
	float m_AddTime = 0.001f, m_AddTimeLimit;
	Vector3 m_UIStarFirstPos;
	Vector3 m_UIStarGoalPos;
	bool m_DisableFlag;

	float m_RandomX;

    // 獲得経験値
    public int m_AddExpPoint;
    // 獲得アイテム
    public ItemList m_AddExpItem;

    // アイテム順序
    public bool m_OrderFlag = false;
    public int m_OrderId = 0;

    public ParticleEmitter m_Spark1;

    void Start() {
		
		m_UIStarFirstPos = this.transform.localPosition;
		m_RandomX = Random.Range (-0.8f, 0f);
		// Goal x is random between -0.8 and 0, so several stars spread out.
		m_UIStarGoalPos = new Vector3 ( m_RandomX  , -2f , -5f);

        m_AddTimeLimit = 0.02f;
    }

	void Update () {
		
		StarAnimation ();

	}

	// アニメーション関数
	public void StarAnimation(){
		
		// 一定時間経過したら
		if (m_DeltaTime > 0.1f) {
			// 現地での加速速度が早くなる
			m_AddTime *= 1.3f;

		}
		// 加算値が上限を超えないように抑える
		if (m_AddTime > m_AddTimeLimit) {
			m_AddTime = m_AddTimeLimit;
		}

		m_DeltaTime += Time.deltaTime * 0.8f + m_AddTime;
		this.transform.localPosition = Vector3.Slerp (m_UIStarFirstPos, m_UIStarGoalPos, m_DeltaTime);

		if (m_DeltaTime > 1.0f && !m_DisableFlag) {

			m_DisableFlag = true;
			this.GetComponent<exSprite> ().color = Color.clear;

			// Runs once, guarded by m_DisableFlag: experience is added before the display refresh,
			// so the refresh shows the new total.
			PlayerController.AddDummyExperience (m_AddExpPoint);
			UIController.UpdateDisplayExp ();
			Transform experienceGauge = UIController.sInstance.m_ExperienceGauge.transform.FindChild ("Experience");
			experienceGauge.GetComponent<Animation> ().Play ("ExpStarShake");

		} else if (m_DeltaTime > 2.0f) {

			m_DeltaTime = 0f;
			DestroyThis ();

		}

	}

	// UI破棄
	void DestroyThis(){
		
		Destroy (this.gameObject);
	}


}
