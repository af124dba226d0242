using UnityEngine;

/// <summary>
/// A crab on the beach (AnimalController.AppearCrab): it scuttles sideways to and fro for a while,
/// then goes off and is gone. A tap (OnTouch) makes it hurry away, leaving an experience star.
/// </summary>
public class CrabAnimationManager : MonoBehaviour
{
	[SerializeField] private float m_Speed = 0.5f;
	[SerializeField] private float m_MinStayTime = 30f;
	[SerializeField] private float m_MaxStayTime = 90f;

	private float m_StayTime;
	private float m_TurnTimer;
	private float m_Direction = 1f;
	private bool m_Leaving;
	private float m_LeaveTime = 2f;

	void Start()
	{
		m_StayTime = Random.Range(m_MinStayTime, m_MaxStayTime);
		m_Direction = Random.Range(0, 2) == 0 ? -1f : 1f;
	}

	void Update()
	{
		float dt = Time.deltaTime;
		if (m_Leaving)
		{
			transform.localPosition += new Vector3(m_Direction * m_Speed * 3f * dt, -m_Speed * dt, 0f);
			m_LeaveTime -= dt;
			if (m_LeaveTime <= 0f)
			{
				AnimalController.sInstance.DecrementCrabCount();
				Destroy(gameObject);
			}
			return;
		}
		m_StayTime -= dt;
		m_TurnTimer -= dt;
		if (m_TurnTimer <= 0f)
		{
			m_TurnTimer = Random.Range(1f, 3f);
			m_Direction = -m_Direction;
		}
		transform.localPosition += new Vector3(m_Direction * m_Speed * dt, 0f, 0f);
		if (m_StayTime <= 0f)
		{
			m_Leaving = true;
		}
	}

	public void OnTouch()
	{
		if (m_Leaving)
		{
			return;
		}
		GameController.CreateExpStar(gameObject, ItemList.WHEAT);
		EL_Singleton<SoundManager>.GetInstance().Play(SoundManager.SE.CommonTap);
		m_Leaving = true;
	}
}
