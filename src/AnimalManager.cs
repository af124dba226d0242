using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// One animal in a pen (a child of its DomesticAnimalManager, which updates it through
/// UpdateInternal). A hungry animal (NONE) shows its pop-up; fed (Feed takes one of its feed from
/// the player) it grows its pen's item for that item's WaitTime (GROW), then the item waits in the
/// pen to be taken (FINISH; the pen sets the animal back to NONE when the player takes it). While
/// shown on screen it wanders between the pen's points.
///
/// The ANIMAL popup (AnimalPopup) feeds by the feed dragged over the animals: it calls Feed().
/// </summary>
public class AnimalManager : CreatureManager
{
	public enum AnimalState
	{
		NONE,
		GROW,
		FINISH,
	}

	public AnimalState m_State = AnimalState.NONE;
	/// <summary>The animal's number in its pen (0 to 2 come with a new pen).</summary>
	public int m_ProperId;
	/// <summary>When the animal was fed (GameController.GetNowTime); 0 while hungry.</summary>
	public long m_CareTime;
	/// <summary>The "feed me" pop-up.</summary>
	public GameObject m_PopUp;
	[SerializeField]
	private ItemList m_FeedItem = ItemList.WHEAT;
	[SerializeField]
	private GameObject m_Effect;
	[SerializeField]
	private float m_MoveSpeed = 0.5f;
	[SerializeField]
	private float m_StayTime = 3f;

	private DomesticAnimalManager m_Pen;
	private int m_PointIndex = -1;
	private Vector3 m_Target;
	private float m_StayTimer;

	/// <summary>What the animal eats (the ANIMAL popup offers it).</summary>
	public ItemList FeedItem
	{
		get { return m_FeedItem; }
	}

	private DomesticAnimalManager Pen
	{
		get
		{
			if (m_Pen == null)
			{
				m_Pen = GetComponentInParent<DomesticAnimalManager>();
			}
			return m_Pen;
		}
	}

	/// <summary>
	/// One frame of the animal, from its pen; show: the pen is on screen, so the animal moves.
	/// </summary>
	public void UpdateInternal(bool show)
	{
		if (m_State == AnimalState.GROW && GetRemainingTime() <= 0)
		{
			m_State = AnimalState.FINISH;
			Pen.SetCompletionItem();
		}
		if (show)
		{
			Wander();
		}
	}

	private void Wander()
	{
		if (m_PointIndex < 0)
		{
			NextPoint();
			return;
		}
		if (transform.localPosition != m_Target)
		{
			transform.localPosition = Vector3.MoveTowards(transform.localPosition, m_Target, m_MoveSpeed * Time.deltaTime);
			return;
		}
		m_StayTimer -= Time.deltaTime;
		if (m_StayTimer <= 0f)
		{
			NextPoint();
		}
	}

	private void NextPoint()
	{
		KeyValuePair<Vector3, int> point = Pen.GetMovePoint(m_PointIndex);
		m_PointIndex = point.Value;
		m_Target = new Vector3(point.Key.x, point.Key.y, transform.localPosition.z);
		m_StayTimer = m_StayTime;
	}

	/// <summary>
	/// Feeds a hungry animal one of its feed; false when it is not hungry or the player has none.
	/// </summary>
	public bool Feed()
	{
		if (m_State != AnimalState.NONE || PlayerController.GetItemCount(m_FeedItem) <= 0)
		{
			return false;
		}
		PlayerController.AddItemCount(m_FeedItem, -1);
		m_State = AnimalState.GROW;
		m_CareTime = GameController.GetNowTime();
		if (m_PopUp != null)
		{
			m_PopUp.SetActive(false);
		}
		TutorialController.OnFeed(this);
		return true;
	}

	/// <summary>
	/// Seconds until the fed animal's item is ready (0 when not growing).
	/// </summary>
	public int GetRemainingTime()
	{
		if (m_State != AnimalState.GROW)
		{
			return 0;
		}
		float growTime = GameController.sInstance.m_ItemList.Param[(int)Pen.m_GrowItem].WaitTime;
		return Mathf.Max(0, Mathf.CeilToInt(growTime - GameController.GetDiffTime(m_CareTime)));
	}

	/// <summary>
	/// The animal joins its pen (bought): hungry, at a free point of the pen.
	/// </summary>
	public void SetStart()
	{
		m_State = AnimalState.NONE;
		m_CareTime = 0;
		if (m_PointIndex >= 0)
		{
			Pen.ResetMovePoint(m_PointIndex);
		}
		m_PointIndex = -1;
		NextPoint();
		transform.localPosition = m_Target;
	}

	/// <summary>
	/// The first animal of a new pen.
	/// </summary>
	public void FirstStartSet()
	{
		SetStart();
	}

	/// <summary>
	/// The effect of an animal coming into the pen.
	/// </summary>
	public void CreateEffect()
	{
		if (m_Effect != null)
		{
			// On the pen, not among its animals (the pen counts the children of its animal box).
			GameObject effect = Instantiate(m_Effect);
			effect.transform.parent = Pen.transform;
			effect.transform.position = transform.position + new Vector3(0f, 0f, -1f);
		}
	}
}
