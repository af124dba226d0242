using System;
using UnityEngine;

/// <summary>
/// The fight with a hooked fish (FishingPoint starts it). A circle (a copy of m_CirclePrefab, put under
/// this object) lies on the water and the fish swims round it (Fish.Behave, FishMover7). A tap while the
/// fish's head is inside the circle is a hit worth one to three stars by ring (FishingCircleController.
/// InFish) and takes m_AttackPoint a star off the fish's strength; a tap with the head outside is a miss
/// (Fish.m_MissCount) and costs the line m_MissPenalty. The line's limit also runs down by
/// FishingController.LimitGaugeDec every frame. The fish is landed when its strength is gone (the
/// circle's points then fly to the fight gauge) and gets away when the line's limit is.
/// </summary>
public class FightController : MonoBehaviour
{
	[SerializeField]
	private FishingCircleController m_CirclePrefab;

	[SerializeField]
	private float m_AttackPoint = 0.2f;

	[SerializeField]
	private float m_MissPenalty = 0.1f;

	private Fish m_Fish;
	private FishingCircleController m_Circle;
	private float m_FishStrength;
	private float m_LineLimit;
	private bool m_IsFighting;
	private Action<bool> m_OnFinish;

	public bool IsFighting { get { return m_IsFighting; } }

	/// <summary>Starts the fight at position (the float's place); onFinish(true) when the fish is landed, (false) when it got away.</summary>
	public void Begin(Fish fish, FishingRod rod, Vector3 position, Action<bool> onFinish)
	{
		m_Fish = fish;
		m_OnFinish = onFinish;
		m_FishStrength = 1f;
		m_LineLimit = 1f;
		m_IsFighting = true;

		m_CirclePrefab.Init(this, transform, position);
		m_Circle = transform.GetChild(transform.childCount - 1).GetComponent<FishingCircleController>();
		fish.Behave(m_Circle, rod);

		FishingFightUI.sInstance.OpenFightGauge();
		FishingFightUI.sInstance.SetFishGauge(m_FishStrength);
	}

	/// <summary>The player's tap on the water during the fight.</summary>
	public void Tap()
	{
		if (!m_IsFighting)
		{
			return;
		}
		int stars = m_Circle.GetStarCount(m_Fish.transform);
		if (stars <= 0)
		{
			m_Fish.m_MissCount++;
			m_LineLimit -= m_MissPenalty;
			if (m_LineLimit <= 0f)
			{
				_Finish(false);
			}
			return;
		}
		m_Fish.StartShake();
		m_FishStrength -= m_AttackPoint * stars;
		FishingFightUI.sInstance.SetFishGauge(Mathf.Max(m_FishStrength, 0f));
		if (m_FishStrength > 0f)
		{
			m_Circle.HitAnimation(stars + 1);
			return;
		}
		m_Circle.HitCircleAction(null);
		_Finish(true);
	}

	/// <summary>Ends the fight at once: landed, or got away.</summary>
	public void Finish(bool landed)
	{
		if (m_IsFighting)
		{
			_Finish(landed);
		}
	}

	void Update()
	{
		if (!m_IsFighting)
		{
			return;
		}
		m_LineLimit -= FishingController.sInstance.LimitGaugeDec;
		if (m_LineLimit <= 0f)
		{
			_Finish(false);
		}
	}

	private void _Finish(bool landed)
	{
		m_IsFighting = false;
		// A landed fish's circle goes by itself (HitCircleAction) and its points fly to the gauge,
		// which stays until the catch is over (FishingPoint closes it).
		if (!landed)
		{
			if (m_Circle != null)
			{
				Destroy(m_Circle.gameObject);
			}
			FishingFightUI.sInstance.CloseFightGauge();
		}
		m_Circle = null;
		if (m_OnFinish != null)
		{
			m_OnFinish(landed);
		}
	}
}
