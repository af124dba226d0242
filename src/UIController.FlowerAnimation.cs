/*
 * Raises a flower event sprite 300 units while scaling it toward m_GoalScale, hides it once
 * progress passes 1, and after progress passes 2 hands the registered item to the callback and
 * destroys itself. RegisterCallback must be called before the end for the callback to run.
 */
using UnityEngine;

public class UIFlowerEventAnimation : MonoBehaviour {

    [SerializeField]
    private ParticleEmitter m_Spark1;

    [SerializeField]
    private ParticleEmitter m_Spark2;

    exSprite m_ThisSprite;

    float m_DeltaTime;
	float m_AddTime, m_AddTimeLimit;
	Vector3 m_StartPos, m_GoalPos;
	bool m_DisableFlag;

	float m_RandomY;
	Vector2 m_DefaultScale;

    [SerializeField]
    private Vector2 m_GoalScale = new Vector2(2f, 2f);

    bool m_WaitAnimationFlag;
	float m_AddTime_W;
    ItemList m_Item;
    System.Action<ItemList> m_OnFinish;

    public void RegisterCallback(ItemList item, System.Action<ItemList> onFinish)
    {
        m_Item = item;
        m_OnFinish = onFinish;
    }

	void Start() {

		m_ThisSprite = this.GetComponent<exSprite>();

		m_StartPos = this.transform.localPosition;
		m_RandomY = Random.Range (-0.1f, 0.1f);
		// Goal is straight above the start point; m_RandomY does not enter it.
		m_GoalPos = new Vector3 ( m_StartPos.x , m_StartPos.y + 300f, m_StartPos.z);
		m_AddTime = 0.001f;
		m_AddTimeLimit = 0.02f;

		m_WaitAnimationFlag = true;
		m_AddTime_W = 0.05f;

	}

	void Update () {

        InAnimation();	
	}

	// 待機アニメーション
	void WaitAnimation(){
		// Fixed 0.05 step per call, done after 20 calls; the end point becomes the new start and
		// progress restarts at 0.
		m_DeltaTime += m_AddTime_W;
		this.transform.localPosition = Vector3.Slerp (m_StartPos, new Vector3(m_StartPos.x - 20 , m_StartPos.y - 5, m_StartPos.z), m_DeltaTime);
		if (m_DeltaTime >= 1f) {
			m_DeltaTime = 0f;
			m_WaitAnimationFlag = false;
			m_StartPos = this.transform.localPosition;
		}
	}

	// アニメーション関数
	void InAnimation(){
			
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
			this.transform.localPosition = Vector3.Slerp (m_StartPos, m_GoalPos, m_DeltaTime);
			// m_GoalScale defaults to 2 x 2 and can be changed in the Inspector.
			m_ThisSprite.scale = Vector2.Lerp (m_DefaultScale, m_GoalScale, m_DeltaTime);

			if (m_DeltaTime > 1.0f && !m_DisableFlag) {

				m_DisableFlag = true;
				this.GetComponent<exSprite> ().color = Color.clear;

			} 
			else if (m_DeltaTime > 2.0f) {

				m_DeltaTime = 0f;

                // A missing callback is skipped; the item passed is the one from RegisterCallback.
                if (m_OnFinish != null)
                {
                    m_OnFinish(m_Item);
                }

				Destroy (this.gameObject);

			}


	}

}
