/*
 * Shows a paged popup of item icons anchored to a world point. Subclasses supply the items through
 * GetUnlockedItemList and drive it with OpenByWorldPosition and SetUpItem. SetUpItem hides every
 * cached item, reparents the current ones under per-page holder transforms, then shows one page,
 * toggles the arrows and lays the icons out from the m_Position table. Item objects and page
 * holders are created on demand and kept for reuse, keyed by ItemList. Every frame the popup is
 * moved so it stays over the stored world point as the game camera moves.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

public abstract class BeanPopupBase : MonoBehaviour
{
	/// <summary>
	/// Icons per page; it is also the slot count of the largest layout in m_Position, so the slot
	/// index i % 8 fits that layout.
	/// </summary>
	private const int MAX_ITEM_COUNT_IN_PAGE = 8;

	[SerializeField]
	private BeanPopupItem				m_BeanPopupItemPrefab;

	[SerializeField]
	private Transform					m_BeanPopupItemBox;

	[SerializeField]
	private exSprite					m_Background;

	[SerializeField]
	private Vector2						m_CameraMoveOffset;

	[SerializeField]
	private exSprite					m_ArrowBack;

	[SerializeField]
	private exSprite					m_ArrowNext;

	[System.Serializable]
	public struct PositionSet
	{
		public float background;
		public Vector2[] icon;

		public PositionSet(float background, Vector2[] icon)
		{
			this.background = background;
			this.icon = icon;
		}
	}

	/// <summary>
	/// Page holder objects indexed by page number; they are created in SetUpPopupItem and never
	/// removed, so the list can be longer than m_PageMax.
	/// </summary>
	private List<Transform>					m_PageTransform = new List<Transform>();

	/// <summary>
	/// One reusable icon per item; entries persist across openings and are hidden, not destroyed.
	/// </summary>
	private Dictionary<ItemList, BeanPopupItem> m_BeanPopupItemList = new Dictionary<ItemList, BeanPopupItem>();

	/// <summary>
	/// World point the popup tracks; OpenByWorldPosition sets it and UpdatePopupPosition reads it
	/// every frame.
	/// </summary>
	private Vector3							m_WorldPosition;

	private Animation						m_Animation;

	private int								m_PageNow;

	private int								m_PageMax;


	void Awake()
	{
		// Starts hidden; because the object is inactive, Start and its registration with
		// UIController run only once the popup is first activated.
		gameObject.SetActive(false);
	}

	/// <summary>
	/// Layouts by item count: entries 0 to 3 serve 1 to 4 items and entry 4 serves 5 or more, each
	/// giving a background scale and a local position for every icon slot.
	/// </summary>
	private PositionSet[]					m_Position = new PositionSet[]
	{
		// 1
		new PositionSet(0.800f, new Vector2[]{new Vector2(-137,130)}),

		// 2
		new PositionSet(1.000f, new Vector2[]{new Vector2(-117,192),
											new Vector2(-206,130)}),

		// 3
		new PositionSet(1.200f, new Vector2[]{new Vector2(-124,238),
											new Vector2(-203,198),
											new Vector2(-261,137)}),

		// 4
		new PositionSet(1.400f, new Vector2[]{new Vector2(-95 ,290),
											new Vector2(-189,257),
											new Vector2(-276,199),
											new Vector2(-330,118)}),

		// 8
		new PositionSet(1.800f, new Vector2[]{new Vector2(-101,330),
											new Vector2(-223,284),
											new Vector2(-327,207),
											new Vector2(-399,107),
											new Vector2(-166,430),
											new Vector2(-297,400),
											new Vector2(-402,325),
											new Vector2(-467,210)})
	};

	void Start()
	{
		UIController.sInstance.RegisterPopup(this);
	}

	void Update()
	{
		UpdatePopupPosition();
	}

	public bool IsOpened()
	{
		return gameObject.activeSelf;
	}

	public virtual void Close()
	{
		this.gameObject.SetActive(false);
	}

	protected abstract List<ItemList> GetUnlockedItemList();

	private void SetUpPopupItem()
	{
		List<ItemList> unlockedItemList		= GetUnlockedItemList();

		// Ceiling division: 9 items give 9 / 8 = 1 plus 1 for the remainder, so 2 pages; 8 items
		// give exactly 1; 0 items give 0.
		m_PageMax								= unlockedItemList.Count() / MAX_ITEM_COUNT_IN_PAGE + (0 >= unlockedItemList.Count() % MAX_ITEM_COUNT_IN_PAGE ? 0 : 1);

		for (int i = 0; i < m_PageMax; i++)
		{
			// Holders from earlier openings are reused, and only missing ones are created.
			if (m_PageTransform.Count <= i)
			{
				GameObject page		= new GameObject();

				page.transform.parent		= m_BeanPopupItemBox;
				page.transform.localPosition	= Vector3.zero;
				page.transform.localScale	= Vector3.one;
				page.name					= i.ToString();

				m_PageTransform.Add(page.transform);
			}
		}

		for (int i = 0; i < unlockedItemList.Count; i++)
		{
			ItemList item		= unlockedItemList[i];

			if (!m_BeanPopupItemList.ContainsKey(item))
			{
				BeanPopupItem popupItem		= GameObject.Instantiate(m_BeanPopupItemPrefab) as BeanPopupItem;

				popupItem.transform.name	= ItemNameCache.ToStringCache(item);

				m_BeanPopupItemList.Add(item, popupItem);
			}

			// Item i goes to page i / 8, so item 9 lands on page 1, the second page.
			m_BeanPopupItemList[item].transform.parent	= m_PageTransform[i / MAX_ITEM_COUNT_IN_PAGE];
			m_BeanPopupItemList[item].gameObject.SetActive(true);

			// The popup's own GameObject is handed over as the button callback target.
			m_BeanPopupItemList[item].Set(item, gameObject);
		}
	}

	private void UpdatePage()
	{
		for (int i = 0; i < m_PageTransform.Count; i++)
		{
			if (m_PageNow == i)
			{
				m_PageTransform[i].gameObject.SetActive(true);
			}
			else
			{
				m_PageTransform[i].gameObject.SetActive(false);
			}
		}
	}

	private void UpdateArrow()
	{
		// The back arrow is hidden on the first page and the next arrow on the last, so with one
		// page both are hidden.
		if (0 >= m_PageNow)
		{
			m_ArrowBack.gameObject.SetActive(false);
		}
		else
		{
			m_ArrowBack.gameObject.SetActive(true);
		}

		if (m_PageNow < m_PageMax - 1)
		{
			m_ArrowNext.gameObject.SetActive(true);
		}
		else
		{
			m_ArrowNext.gameObject.SetActive(false);
		}
	}

	private void UpdatePosition()
	{
		// Clamped to the last layout: 3 items pick entry 2 (scale 1.2), and 6 items pick entry 4,
		// the eight-slot layout.
		int positionSetNo		= Mathf.Min(GetUnlockedItemList().Count - 1, m_Position.Length - 1);

		m_Background.scale		= new Vector2(m_Position[positionSetNo].background, m_Position[positionSetNo].background);

		List<ItemList> unlockedItemList		= GetUnlockedItemList();

		for (int i = 0; i < unlockedItemList.Count; i++)
		{
			ItemList item			= unlockedItemList[i];

			BeanPopupItem popup		= m_BeanPopupItemList[item];

			// Slot within its page, so every page reuses the same slot positions; a z of -1 keeps
			// the icons in front of the background.
			int positionNo			= (i % MAX_ITEM_COUNT_IN_PAGE);

			popup.transform.localPosition	= new Vector3(
				m_Position[positionSetNo].icon[positionNo].x,
				m_Position[positionSetNo].icon[positionNo].y,
				-1f);
			popup.transform.localScale		= Vector3.one;
		}
	}

	private void OnTapArrow(ButtonManager button)
	{
		if (0 == button.ButtonNo)
		{
			// Button 0 steps back and button 1 steps forward, each clamped to the valid page
			// range.
			m_PageNow			= Mathf.Max(m_PageNow - 1, 0);
		}

		if (1 == button.ButtonNo)
		{
			m_PageNow			= Mathf.Min(m_PageNow + 1, m_PageMax - 1);
		}

		UpdatePage();
		UpdateArrow();

		EL_Singleton<SoundManager>.GetInstance().Play(SoundManager.SE.CommonTap);
	}

	protected virtual void SetUpItem()
	{
		// Hiding first keeps items that have left the unlocked list hidden, since SetUpPopupItem
		// only reactivates current ones.
		HidePopupItem();

		SetUpPopupItem();
		UpdatePage();
		UpdateArrow();
		UpdatePosition();
	}

	protected virtual void OpenByWorldPosition(Vector3 worldPosition, bool isMoveEnable)
	{
		m_WorldPosition		= worldPosition;

		if (isMoveEnable)
		{
			// The camera aims at the point plus the serialized offset rather than at the point
			// itself.
			GameCamera.MoveHighSpeed(worldPosition + (Vector3)m_CameraMoveOffset, -1);
		}

		this.gameObject.SetActive(true);

		if (null == m_Animation)
		{
			m_Animation		= this.gameObject.GetComponent<Animation>();
		}

		m_Animation.Play("OpenPopUp");

		// Positioned immediately so the popup is in the right place on the frame it opens, before
		// Update runs.
		UpdatePopupPosition();
	}

	private void UpdatePopupPosition()
	{
		// Projects through the game camera to screen space, then back through the UI camera,
		// keeping the popup's own z so its depth does not change.
		Vector3 screenPoisition		= GameCamera.Get().WorldToScreenPoint(m_WorldPosition);
		Vector3 worldPosition		= UICamera.Get().ScreenToWorldPoint(screenPoisition);

		transform.position			= new Vector3(worldPosition.x, worldPosition.y, transform.position.z);
	}

	private void HidePopupItem()
	{
		foreach (var item in m_BeanPopupItemList.Values)
		{
			item.gameObject.SetActive(false);
		}
	}
}
