/*
 * Moves a ruby icon along an arc to a random point, then hides it and shakes the ruby icon, and
 * destroys itself after progress passes 2. Its size depends on m_AddRubyCount, which Start reads.
 */
using UnityEngine;

public class UIGetRubyAnimation : MonoBehaviour {

	float m_DeltaTime;
	float m_AddTime = 0.001f, m_AddTimeLimit;
	Vector3 m_UICoinFirstPos;
	Vector3 m_UICoinGoalPos;
	bool m_DisableFlag;

	float m_RandomX;
	float m_RandomSpeed;

	public int m_AddRubyCount;

	void Start() {
		
		m_UICoinFirstPos = this.transform.localPosition;
		m_RandomX = Random.Range (-0.8f, 0f);
		m_UICoinGoalPos = new Vector3 ( m_RandomX  , -2f , 0f);
		m_RandomSpeed = Random.Range (0.01f, 0.03f);

		m_AddTimeLimit = 0.02f;

		// m_AddRubyCount must be set before Start: 100 gives scale 1.5, anything else 1.
		switch (m_AddRubyCount) {
		case 100:
			this.GetComponent<exSprite> ().scale = new Vector2 (1.5f, 1.5f);
			break;
		case 10:
			this.GetComponent<exSprite> ().scale = new Vector2 (1f, 1f);
			break;
		default:
			this.GetComponent<exSprite> ().scale = new Vector2 (1f, 1f);
			break;
		}
	}

	void Update () {

		CoinAnimation ();

	}

	// アニメーション関数
	public void CoinAnimation(){

		// 一定時間経過したら
		if (m_DeltaTime > 0.1f) {
			// 現地での加速速度が早くなる
			m_AddTime *= 1.3f;

		}
		// 加算値が上限を超えないように抑える
		if (m_AddTime > m_AddTimeLimit) {
			m_AddTime = m_AddTimeLimit;
		}


		m_DeltaTime += Time.deltaTime * 1.2f + m_AddTime;
		this.transform.localPosition = Vector3.Slerp (m_UICoinFirstPos, m_UICoinGoalPos, m_DeltaTime);

		if (m_DeltaTime > 1.0f && !m_DisableFlag) {

			m_DisableFlag = true;
			this.GetComponent<exSprite> ().color = Color.clear;
			// Runs once via m_DisableFlag; it shares the clip name used for coins.
			UIController.sInstance.m_RubyIcon.Play ("CoinShake");

		} 
		else if (m_DeltaTime > 2.0f) {

			m_DeltaTime = 0f;
			DestroyThis ();

		}

	}

	// UI破棄
	void DestroyThis(){
		
		Destroy (this.gameObject);

	}




}
