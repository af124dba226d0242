/*
 * Moves a coin icon along an arc to a random point, then hides it, shakes the coin icon and shows
 * the added-money counter, and destroys itself after progress passes 2. m_AddMoneyCount must be
 * set before arrival.
 */
using UnityEngine;

public class UIGetCoinAnimation : MonoBehaviour {

	float m_DeltaTime;
	float m_AddTime = 0.001f, m_AddTimeLimit;
	Vector3 m_UICoinFirstPos;
	Vector3 m_UICoinGoalPos;
	bool m_DisableFlag;

	float m_RandomX;
	float m_RandomSpeed;

	public int m_AddMoneyCount;

	void Start() {

		m_UICoinFirstPos = this.transform.localPosition;
		m_RandomX = Random.Range (-0.8f, 0f);
		m_UICoinGoalPos = new Vector3 ( m_RandomX  , -2f , 0f);
		m_RandomSpeed = Random.Range (0.01f, 0.03f);

		m_AddTimeLimit = 0.02f;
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


		// Frame time counts 1.2 times here against 0.8 for stars, so coins arrive sooner.
		m_DeltaTime += Time.deltaTime * 1.2f + m_AddTime;
		this.transform.localPosition = Vector3.Slerp (m_UICoinFirstPos, m_UICoinGoalPos, m_DeltaTime);

		if (m_DeltaTime > 1.0f && !m_DisableFlag) {

			m_DisableFlag = true;
			this.GetComponent<exSprite> ().color = Color.clear;
			ItemListParam itemData = GameController.sInstance.m_ItemList;
			Transform coinIcon = UIController.sInstance.m_CoinIcon.transform;
			UIController.sInstance.m_CoinIcon.Play ("CoinShake");
			// The counter is a sibling of the coin icon; it is activated before its shake starts
			// with the amount.
			GameObject addCounter = coinIcon.parent.FindChild ("AddMoneyCounter").gameObject;
			addCounter.SetActive (true);
			addCounter.GetComponent<ShakeFontAnimation> ().StartShakeAnimation (m_AddMoneyCount);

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
