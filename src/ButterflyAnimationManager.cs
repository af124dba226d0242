using UnityEngine;

/// <summary>
/// A butterfly over a flower bed (AnimalController.AppearButterfly...): it flits from spot to spot
/// around where it came in, and after its moves (SetMinMoveCount; int.MaxValue keeps it) flies
/// off. A tap (OnTouch) startles it away, leaving an experience star and giving the flower seed it holds.
/// </summary>
public class ButterflyAnimationManager : MonoBehaviour
{
	public enum AnimeState
	{
		MOVE,
		STAY,
		TOUCH,
		END,
	}

	[SerializeField] private float m_Range = 1.5f;
	[SerializeField] private float m_Speed = 1f;
	[SerializeField] private int m_MinMoveCount = 3;

	public AnimeState State { get; private set; }

	private Vector3 m_Center;
	private Vector3 m_Target;
	private float m_Timer;
	private int m_MoveCount;

	public void SetMinMoveCount(int count)
	{
		m_MinMoveCount = count;
	}

	void Start()
	{
		// Its coming starts the wait before the next one and counts in the term's butterflies.
		AnimalController.sInstance.m_ButterFlyLastSpawnTime = Time.time;
		FlowerBedSettingsUtil.I.CountButterfly();
		m_Center = transform.localPosition;
		_NextTarget();
	}

	void Update()
	{
		float dt = Time.deltaTime;
		switch (State)
		{
		case AnimeState.MOVE:
			transform.localPosition = Vector3.MoveTowards(transform.localPosition, m_Target, m_Speed * dt);
			if (transform.localPosition == m_Target)
			{
				State = AnimeState.STAY;
				m_Timer = Random.Range(0.5f, 2f);
			}
			break;
		case AnimeState.STAY:
			m_Timer -= dt;
			if (m_Timer <= 0f)
			{
				if (++m_MoveCount >= m_MinMoveCount && Random.Range(0, 100) < 30)
				{
					_FlyAway(AnimeState.END);
				}
				else
				{
					_NextTarget();
				}
			}
			break;
		case AnimeState.TOUCH:
		case AnimeState.END:
			transform.localPosition += new Vector3(0f, m_Speed * 3f * dt, 0f);
			m_Timer -= dt;
			if (m_Timer <= 0f)
			{
				Destroy(gameObject);
			}
			break;
		}
	}

	public void OnTouch()
	{
		if (State == AnimeState.TOUCH || State == AnimeState.END)
		{
			return;
		}
		GameController.CreateExpStar(gameObject, ItemList.WHEAT);
		_GiveSeed();
		_FlyAway(AnimeState.TOUCH);
	}

	/// <summary>The seed (and how many), drawn by the weights of NORMAL_BUTTERFLY_PARAM, goes to the player and the log.</summary>
	void _GiveSeed()
	{
		int total = 0;
		foreach (DropPerItem drop in FlowerBedSettings.NORMAL_BUTTERFLY_PARAM)
		{
			total += drop.Per;
		}
		int lot = Random.Range(0, total);
		foreach (DropPerItem drop in FlowerBedSettings.NORMAL_BUTTERFLY_PARAM)
		{
			if (lot < drop.Per)
			{
				ItemUtility.AddItem(drop.Item, drop.Qua);
				WebRequest.sInstance.sendTapButterflyActionLog(GameController.GetItemParam(drop.Item).ObjectId, drop.Qua);
				return;
			}
			lot -= drop.Per;
		}
	}

	void _FlyAway(AnimeState state)
	{
		State = state;
		m_Timer = 3f;
	}

	void _NextTarget()
	{
		m_Target = m_Center + new Vector3(Random.Range(-m_Range, m_Range), Random.Range(-m_Range, m_Range) * 0.5f, 0f);
		State = AnimeState.MOVE;
	}
}
