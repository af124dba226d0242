/*
 * Animates a fishing experience star like the other pickup stars, but credits experience through
 * FishingController, plays a sound and shakes the fishing panel's fish icon on arrival. The amount
 * comes from the fish given to SetFish or, without one, the value given to SetAddExp; both must be
 * set before progress reaches 1.
 */
using UnityEngine;

public class UIExpFishingAnimation : MonoBehaviour {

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

    /// <summary>
    /// 釣った魚（経験値を参照したい）
    /// </summary>
    Fish m_targetFish;
    int m_addExp;

    public string m_AddExpItemSpecial;

    public ParticleEmitter m_Spark1;

    void Start() {
		
		m_UIStarFirstPos = this.transform.localPosition;
		m_RandomX = Random.Range (-0.8f, 0f);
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

            // 経験値加算
            if (m_targetFish != null)
            {
                // A fish set by SetFish wins; otherwise m_addExp is used, which stays 0 if
                // SetAddExp was never called.
                FishingController.sInstance.AddExpWithUpdateUI(m_targetFish.m_FishInfo.Exp);
            }
            else
            {
                FishingController.sInstance.AddExpWithUpdateUI(m_addExp);
            }

			EL_Singleton<SoundManager>.GetInstance ().Play (SoundManager.SE.ExperienceEnter);

			// Resolved by path from the object named UI at arrival time, so that hierarchy must
			// exist then.
			Transform experienceGauge = GameObject.Find("UI").transform.FindChild("UIFishingFight/FishingExp/FishIcon");
			experienceGauge.GetComponent<Animation> ().Play ("ExpStarShake");

		} else if (m_DeltaTime > 2.0f) {

			m_DeltaTime = 0f;
			DestroyThis ();

		}

	}

    /// <summary>
    /// 魚トリガー
    /// </summary>
    /// <param name="fish"></param>
    public void SetFish(Fish fish)
    {
        // Only a reference is stored; its Exp is read when the star arrives.
        m_targetFish = fish;
    }
    /// <summary>
    /// 獲得経験値上書き
    /// </summary>
    /// <param name="exp"></param>
    public void SetAddExp(int exp)
    {
        m_addExp = exp;
    }

	// UI破棄
	void DestroyThis(){
		
		Destroy (this.gameObject);
	}


}
