/*
 * Shows the waiting order line for two islands as two tabs of cards laid out horizontally, keeps
 * one pooled card list per island, and lets the player send island-1 customers away.
 * UpdateIsland1List and UpdateIsland2List build the cards from the shop line and customer
 * managers, visitors first and then wait-time entries, spaced 380 units apart. ShowIsland1List and
 * ShowIsland2List switch the visible tab, the header look, the scroll limit and the delete
 * buttons. SetupOrderLine runs on every opening and picks the tab, keeping the last shown tab
 * after the first opening. The delete handlers send matching island-1 customers away and then
 * close the dialog.
 */
using System.Collections.Generic;
using UnityEngine;

public class OrderLineDialog : DialogBase
{
	/// <summary>
	/// Parts of one tab header: the Show methods scale m_Rocater to mark the selected tab, tint
	/// m_Button and recolor m_Text.
	/// </summary>
	[System.Serializable]
	public class HeaderButton
	{
		public Transform m_Rocater;
		public exSprite m_Button;
		public exSprite m_Icon;
		public TextMeshHelper m_Text;
	}

	private const int ISLAND1_MAX_CAT_COUNT = 17;

	private const int ISLAND2_MAX_CAT_COUNT = 17;

	/// <summary>
	/// Number of cards that fit in the visible area.
	/// </summary>
	private const int ORDER_MENU_IN = 3;

	[SerializeField]
	private GameObject m_InformationBadge;

	[SerializeField]
	private List<GameObject> m_Island1Objects;

	[SerializeField]
	private OrderLineDialogIsland1Cat m_OrderLineDialogCat1Prefab;

	[SerializeField]
	private Transform m_Island1ListPanel;

	[SerializeField]
	private HeaderButton m_Island1Header;

	[SerializeField]
	private List<GameObject> m_Island2Objects;

	[SerializeField]
	private OrderLineDialogIsland2Cat m_OrderLineDialogCat2Prefab;

	[SerializeField]
	private Transform m_Island2ListPanel;

	[SerializeField]
	private HeaderButton m_Island2Header;

	/// <summary>
	/// Pooled cards for island 1. UpdateIsland1List creates entries on demand and never removes
	/// them, so surplus cards are only deactivated.
	/// </summary>
	public List<OrderLineDialogIsland1Cat> m_Island1List;

	/// <summary>
	/// Number of cards beyond the three that fit, set as the card count minus ORDER_MENU_IN. It
	/// goes negative with fewer than three cards, and the Show methods treat that as no scrolling.
	/// </summary>
	public int m_Island1OverCount;

	public List<OrderLineDialogIsland2Cat> m_Island2List;

	public int m_Island2OverCount;

	private ParticleEmitter[] m_ParticleEmitters;

	private bool m_IsIsland1Showing;

	/// <summary>
	/// MAX means no tab has been chosen yet, which makes SetupOrderLine pick the tab from the
	/// player's current map.
	/// </summary>
	private MAP_TYPE m_ShowingMapType = MAP_TYPE.MAX;

	/// <summary>
	/// Horizontal spacing between cards. The layout and scroll-limit code use the same value as the
	/// literal 380f.
	/// </summary>
	private const float CHILD_POSITION = 380f;

	/// <summary>
	/// Tint for the header button of the tab that is not selected.
	/// </summary>
	private static Color COLOR_DARK = new Color32(232, 192, 183, byte.MaxValue);

	/// <summary>
	/// Holds the delete buttons. SwitchDeleteGroup shows it only on the island-1 tab, and every
	/// delete handler works on the island-1 list.
	/// </summary>
	[SerializeField]
	protected GameObject m_deleteOrderGroup;

	/// <summary>
	/// Caches the child particle emitters once, so SwitchEmmitter can turn emission on when opening
	/// and off when closing.
	/// </summary>
	private void Awake()
	{
		m_ParticleEmitters = base.transform.GetComponentsInChildren<ParticleEmitter>();
	}

	/// <summary>
	/// Rebuilds both card lists from current manager data without changing the selected tab, the
	/// headers or the scroll limit.
	/// </summary>
	public override bool UpdateOrderLine()
	{
		UpdateIsland1List(ShopLineManager.sInstance.m_VisitCats, ShopLineManager.sInstance.m_CatWaitTimeList);
		UpdateIsland2List(CustomerManager.customerData, CustomerManager.sInstance.m_CustomerWaitTimeList);
		return true;
	}

	public void TextureRelease()
	{
		CustomerManager.ReleaseCustomerPartsTexture();
	}

	public override void ButtonReleased(ButtonManager iButton)
	{
		switch (iButton.name)
		{
		case "CloseButton":
			UIController.CloseDialog(name, null);
			break;
		case "ChangeIsland1Button":
			ShowIsland1List();
			break;
		// Selecting the island-2 tab also clears the information badge and tells the unlock
		// tutorial, if it is running, that the panel was tapped.
		case "ChangeIsland2Button":
			ShowIsland2List();
			DisableInformationBadge();
			TutorialNotify();
			break;
		case "DeleteAllButton":
			ClickDeleteAllButton();
			break;
		case "DeleteSelectButton":
			ClickDeleteSelectButton();
			break;
		case "DeleteFlowerButton":
			ClickDeleteFlowerButton();
			break;
		case "DeleteFruitButton":
			ClickDeleteFruitButton();
			break;
		case "DeleteFishButton":
			ClickDeleteFishButton();
			break;
		}
	}

	private void SwitchDeleteGroup()
	{
		bool dispFlag = m_ShowingMapType == MAP_TYPE.FIRST_MAP;
		m_deleteOrderGroup.SetActive(dispFlag);
	}

	/// <summary>
	/// Sends every waiting cat away through the shop line manager, then closes the dialog.
	/// </summary>
	private void ClickDeleteAllButton()
	{
		ShopLineManager.sInstance.ByeByeAllCat();
		UIController.CloseDialog("DialogOrderLine");
	}

	/// <summary>
	/// Sends away each island-1 customer whose card is selected, walking the cards from last to
	/// first. A null card, or a card without a manager, logs an error and returns at once, so the
	/// dialog stays open and the cards still ahead in the walk are not handled.
	/// </summary>
	private void ClickDeleteSelectButton()
	{
		int count = m_Island1List.Count;
		for (int i = count - 1; i >= 0; i--)
		{
			OrderLineDialogIsland1Cat orderLineDialogIsland1Cat = m_Island1List[i];
			if (orderLineDialogIsland1Cat == null)
			{
				Debug.LogError("orderCat is null. i=" + i);
				return;
			}
			OrderIsland1CatManager island1CharaManager = orderLineDialogIsland1Cat.Island1CharaManager;
			if (island1CharaManager == null)
			{
				Debug.LogError("catManager is null. i=" + i);
				return;
			}
			if (orderLineDialogIsland1Cat.SelectFlag)
			{
				ShopLineManager.sInstance.ByeBye(island1CharaManager);
			}
		}
		UIController.CloseDialog("DialogOrderLine");
	}

	/// <summary>
	/// Same walk as ClickDeleteSelectButton, but it picks the cards whose customer needs a flower
	/// item.
	/// </summary>
	private void ClickDeleteFlowerButton()
	{
		int count = m_Island1List.Count;
		for (int i = count - 1; i >= 0; i--)
		{
			OrderLineDialogIsland1Cat orderLineDialogIsland1Cat = m_Island1List[i];
			if (orderLineDialogIsland1Cat == null)
			{
				Debug.LogError("orderCat is null. i=" + i);
				return;
			}
			OrderIsland1CatManager island1CharaManager = orderLineDialogIsland1Cat.Island1CharaManager;
			if (island1CharaManager == null)
			{
				Debug.LogError("catManager is null. i=" + i);
				return;
			}
			if (orderLineDialogIsland1Cat.IsNeedFlowerItem())
			{
				ShopLineManager.sInstance.ByeBye(island1CharaManager);
			}
		}
		UIController.CloseDialog("DialogOrderLine");
	}

	/// <summary>
	/// Same walk as ClickDeleteSelectButton, but it picks the cards whose customer needs a fruit
	/// item.
	/// </summary>
	private void ClickDeleteFruitButton()
	{
		int count = m_Island1List.Count;
		for (int i = count - 1; i >= 0; i--)
		{
			OrderLineDialogIsland1Cat orderLineDialogIsland1Cat = m_Island1List[i];
			if (orderLineDialogIsland1Cat == null)
			{
				Debug.LogError("orderCat is null. i=" + i);
				return;
			}
			OrderIsland1CatManager island1CharaManager = orderLineDialogIsland1Cat.Island1CharaManager;
			if (island1CharaManager == null)
			{
				Debug.LogError("catManager is null. i=" + i);
				return;
			}
			if (orderLineDialogIsland1Cat.IsNeedFruitItem())
			{
				ShopLineManager.sInstance.ByeBye(island1CharaManager);
			}
		}
		UIController.CloseDialog("DialogOrderLine");
	}

	/// <summary>
	/// Same walk as ClickDeleteSelectButton, but it picks the cards whose customer needs a fish
	/// item.
	/// </summary>
	private void ClickDeleteFishButton()
	{
		int count = m_Island1List.Count;
		for (int i = count - 1; i >= 0; i--)
		{
			OrderLineDialogIsland1Cat orderLineDialogIsland1Cat = m_Island1List[i];
			if (orderLineDialogIsland1Cat == null)
			{
				Debug.LogError("orderCat is null. i=" + i);
				return;
			}
			OrderIsland1CatManager island1CharaManager = orderLineDialogIsland1Cat.Island1CharaManager;
			if (island1CharaManager == null)
			{
				Debug.LogError("catManager is null. i=" + i);
				return;
			}
			if (orderLineDialogIsland1Cat.IsNeedFishItem())
			{
				ShopLineManager.sInstance.ByeBye(island1CharaManager);
			}
		}
		UIController.CloseDialog("DialogOrderLine");
	}

	private void ShowIsland1List()
	{
		m_ShowingMapType = MAP_TYPE.FIRST_MAP;
		m_IsIsland1Showing = true;
		foreach (GameObject island1Object in m_Island1Objects)
		{
			island1Object.SetActive(true);
		}
		foreach (GameObject island2Object in m_Island2Objects)
		{
			island2Object.SetActive(false);
		}
		// The scroll limit is minus 380 for each card beyond the visible three. With 5 cards,
		// m_Island1OverCount is 2 and the limit is -760; with 3 or fewer cards the limit is 0.
		if (0 < m_Island1OverCount)
		{
			SetLimit((float)m_Island1OverCount * 380f * -1f);
		}
		else
		{
			SetLimit(0f);
		}
		// The selected header is enlarged to 1.15 and left untinted, while the other is shrunk to
		// 0.9 and tinted COLOR_DARK.
		m_Island1Header.m_Rocater.localScale = new Vector3(1.15f, 1.15f, 1f);
		m_Island1Header.m_Button.color = Color.white;
		m_Island1Header.m_Text.SetColor(new Color32(192, 129, 66, byte.MaxValue));
		m_Island2Header.m_Rocater.localScale = new Vector3(0.9f, 0.9f, 1f);
		m_Island2Header.m_Button.color = COLOR_DARK;
		m_Island2Header.m_Text.SetColor(new Color32(145, 83, 0, byte.MaxValue));
		SwitchDeleteGroup();
	}

	private void ShowIsland2List()
	{
		m_ShowingMapType = MAP_TYPE.SECOND_MAP;
		m_IsIsland1Showing = false;
		foreach (GameObject island1Object in m_Island1Objects)
		{
			island1Object.SetActive(false);
		}
		foreach (GameObject island2Object in m_Island2Objects)
		{
			island2Object.SetActive(true);
		}
		// Same scroll-limit rule as ShowIsland1List, using the island-2 count.
		if (0 < m_Island2OverCount)
		{
			SetLimit((float)m_Island2OverCount * 380f * -1f);
		}
		else
		{
			SetLimit(0f);
		}
		m_Island1Header.m_Rocater.localScale = new Vector3(0.9f, 0.9f, 1f);
		m_Island1Header.m_Button.color = COLOR_DARK;
		m_Island1Header.m_Text.SetColor(new Color32(145, 83, 0, byte.MaxValue));
		m_Island2Header.m_Rocater.localScale = new Vector3(1.15f, 1.15f, 1f);
		m_Island2Header.m_Button.color = Color.white;
		m_Island2Header.m_Text.SetColor(new Color32(192, 129, 66, byte.MaxValue));
		SwitchDeleteGroup();
	}

	/// <summary>
	/// The header buttons are shown only once the second order line is unlocked. Customer part
	/// textures are loaded in that case and released in FinishClose under the same check.
	/// </summary>
	protected override void StartOpen()
	{
		if (CustomerManager.sInstance.m_IsSecondOrderLineUnlocked)
		{
			CustomerManager.LoadCustomerPartsTexture();
			m_Island1Header.m_Button.gameObject.SetActive(true);
			m_Island2Header.m_Button.gameObject.SetActive(true);
		}
		else
		{
			m_Island1Header.m_Button.gameObject.SetActive(false);
			m_Island2Header.m_Button.gameObject.SetActive(false);
		}
		SetupOrderLine();
		// Returns the scroll object to x and y zero on each opening, whatever position it had when
		// last closed.
		m_ScrollObj.transform.localPosition = new Vector3(0f, 0f, -1f);
		SwitchEmmitter(true);
	}

	protected override void Opened()
	{
		CheckTouch();
		UpdateReverb();
		OverLimitCheck();
	}

	/// <summary>
	/// If the shop order dialog is open with a cat selected, it is made the front panel again
	/// before this dialog hides.
	/// </summary>
	protected override void FinishClose()
	{
		ShopOrderDialog dialog = UIController.GetDialog<ShopOrderDialog>("DialogShopOrder");
		if (dialog.gameObject.activeSelf && dialog.m_SelectCatName != string.Empty)
		{
			Singleton<DialogManager>.I.ForefrontPanel = dialog;
		}
		SwitchEmmitter(false);
		base.gameObject.SetActive(false);
		if (CustomerManager.sInstance.m_IsSecondOrderLineUnlocked)
		{
			CustomerManager.ReleaseCustomerPartsTexture();
		}
	}

	/// <summary>
	/// Tab choice: a tab shown before is kept. On the first opening the tab matches the player's
	/// map, and if the player is on neither map, no Show method runs.
	/// </summary>
	public void SetupOrderLine()
	{
		UpdateIsland1List(ShopLineManager.sInstance.m_VisitCats, ShopLineManager.sInstance.m_CatWaitTimeList);
		UpdateIsland2List(CustomerManager.customerData, CustomerManager.sInstance.m_CustomerWaitTimeList);
		if (m_ShowingMapType == MAP_TYPE.FIRST_MAP || (m_ShowingMapType == MAP_TYPE.MAX && PlayerController.sInstance.IsFirstMap()))
		{
			ShowIsland1List();
		}
		else if (m_ShowingMapType == MAP_TYPE.SECOND_MAP || (m_ShowingMapType == MAP_TYPE.MAX && PlayerController.sInstance.IsSecondMap()))
		{
			ShowIsland2List();
		}
		DisableInformationBadge();
		// The badge is cleared first and turned back on only when the player is on the first map,
		// the second order line is unlocked and at least one island-2 customer is waiting for a
		// welcome. Null or unset cards only log a warning.
		if (!PlayerController.sInstance.IsFirstMap() || !CustomerManager.sInstance.m_IsSecondOrderLineUnlocked)
		{
			return;
		}
		foreach (OrderLineDialogIsland2Cat item in m_Island2List)
		{
			if (item == null)
			{
				Debug.LogWarning("Invalid Order. Cat information is null.");
			}
			else if (item.GetCustomerId() == Customer.CUSTOMER_ID.NONE)
			{
				Debug.LogWarning("Order dialog hasn't set cat information.");
			}
			else if (CustomerManager.sInstance.IsCustomerWaitingWelcome(item.GetCustomerId()))
			{
				EnableInformationBadge();
				break;
			}
		}
	}

	private void SwitchEmmitter(bool visible)
	{
		ParticleEmitter[] particleEmitters = m_ParticleEmitters;
		foreach (ParticleEmitter particleEmitter in particleEmitters)
		{
			particleEmitter.emit = visible;
		}
	}

	/// <summary>
	/// Fills the island-1 cards: indices below the visitor count show visitors, the next waitCount
	/// indices show wait entries, and any further pooled cards are hidden. Example: 2 visitors, 1
	/// wait entry and 5 pooled cards give visitors at x 0 and 380, a wait card at 760, and cards 3
	/// and 4 deactivated. Returns without changes while on a friend's island.
	/// </summary>
	private void UpdateIsland1List(List<OrderIsland1CatManager> visitorCatList, List<long> waitCatTimeList)
	{
		if (FriendIslandController.In())
		{
			return;
		}
		int visitorCount = visitorCatList.Count;
		int waitCount = waitCatTimeList.Count;
		int cardCount = visitorCount + waitCount;
		// Looping to the larger of the two counts both creates missing cards and reaches surplus
		// ones so they can be hidden.
		int loopCount = Mathf.Max(cardCount, m_Island1List.Count);
		for (int i = 0; i < loopCount; i++)
		{
			if (m_Island1List.Count < i + 1)
			{
				m_Island1List.Add(GenerateIsland1Cat());
			}
			if (i < waitCount + visitorCount)
			{
				m_Island1List[i].gameObject.SetActive(true);
				m_Island1List[i].transform.localScale = Vector3.one;
				if (i < visitorCount)
				{
					m_Island1List[i].transform.localPosition = new Vector3((float)i * 380f, 0f, 0f);
					OrderIsland1CatManager orderIsland1CatManager = visitorCatList[i];
					// ReLottery is called for each visitor on every refresh while the order
					// present event runs.
					if (EventController.IsOrderPresentEvent())
					{
						orderIsland1CatManager.ReLottery();
					}
					// On the first map a card shows the menu only when the cat is in the WAITSHOP
					// state, and the moving view otherwise. The continue skips the menu call used
					// when the player is on another map.
					if (PlayerController.sInstance.IsFirstMap())
					{
						if (orderIsland1CatManager.m_Character.m_CharaState == OrderIsland1Character.State.WAITSHOP)
						{
							m_Island1List[i].SetOrderLineMenu(orderIsland1CatManager);
						}
						else
						{
							m_Island1List[i].SetOrderLineMove();
						}
						continue;
					}
					m_Island1List[i].SetOrderLineMenu(orderIsland1CatManager);
				}
				else
				{
					m_Island1List[i].transform.localPosition = new Vector3((float)i * 380f, 0f, 0f);
					// The index into the wait list is i minus the visitor count. For example, with
					// 2 visitors and i = 3, the index is 1. The check allows an index equal to
					// Count, but that cannot occur because i is less than visitorCount + waitCount.
					int waitIndex = i - visitorCatList.Count;
					if (waitIndex <= waitCatTimeList.Count)
					{
						long revisitTime = waitCatTimeList[waitIndex];
						m_Island1List[i].SetOrderLineWait(waitIndex, revisitTime, 300L);
					}
				}
			}
			else if (i < m_Island1List.Count)
			{
				m_Island1List[i].gameObject.SetActive(false);
			}
		}
		m_Island1OverCount = cardCount - ORDER_MENU_IN;
	}

	/// <summary>
	/// Same card layout as UpdateIsland1List, for island 2, fed from the customer data and the
	/// customer wait-time list.
	/// </summary>
	private void UpdateIsland2List(List<OrderShopModel.CustomerData> visitorCatList, List<long> waitCatTimeList)
	{
		if (FriendIslandController.In())
		{
			return;
		}
		int visitorCount = visitorCatList.Count;
		int waitCount = waitCatTimeList.Count;
		int cardCount = visitorCount + waitCount;
		int loopCount = Mathf.Max(cardCount, m_Island2List.Count);
		for (int i = 0; i < loopCount; i++)
		{
			if (m_Island2List.Count < i + 1)
			{
				m_Island2List.Add(GenerateIsland2Cat());
			}
			if (i < waitCount + visitorCount)
			{
				m_Island2List[i].gameObject.SetActive(true);
				m_Island2List[i].transform.localScale = Vector3.one;
				if (i < visitorCount)
				{
					m_Island2List[i].transform.localPosition = new Vector3((float)i * 380f, 0f, 0f);
					// A customer that the lookup does not find shows the moving view while the
					// player is on the second map and the menu elsewhere. A customer that is found
					// shows the menu only when CheckOrder passes.
					Customer customerID = CustomerManager.sInstance.GetCustomerID(visitorCatList[i].CustomerId);
					if (customerID == null)
					{
						if (PlayerController.sInstance.GetMapType() == MAP_TYPE.SECOND_MAP)
						{
							m_Island2List[i].SetOrderLineMove();
						}
						else
						{
							m_Island2List[i].SetOrderLineMenu(visitorCatList[i]);
						}
					}
					else if (customerID.CheckOrder())
					{
						m_Island2List[i].SetOrderLineMenu(visitorCatList[i]);
					}
					else
					{
						m_Island2List[i].SetOrderLineMove();
					}
				}
				else
				{
					m_Island2List[i].transform.localPosition = new Vector3((float)i * 380f, 0f, 0f);
					// The wait index works as in UpdateIsland1List: the visitor count is
					// subtracted from the card index.
					int waitIndex = i - visitorCatList.Count;
					if (waitIndex <= waitCatTimeList.Count)
					{
						long revisitTime = waitCatTimeList[waitIndex];
						m_Island2List[i].SetOrderLineWait(waitIndex, revisitTime, 300L);
					}
				}
			}
			else if (i < m_Island2List.Count)
			{
				m_Island2List[i].gameObject.SetActive(false);
			}
		}
		m_Island2OverCount = cardCount - ORDER_MENU_IN;
	}

	/// <summary>
	/// Instantiates a card from the prefab under the island-1 list panel with reset position and
	/// scale, and strips the "(Clone)" suffix that Unity adds to the name.
	/// </summary>
	private OrderLineDialogIsland1Cat GenerateIsland1Cat()
	{
		GameObject card = Object.Instantiate(m_OrderLineDialogCat1Prefab.gameObject);
		Transform cardTransform = card.transform;
		cardTransform.parent = m_Island1ListPanel.transform;
		cardTransform.localPosition = Vector3.zero;
		cardTransform.localScale = Vector3.one;
		cardTransform.name = cardTransform.name.Replace("(Clone)", string.Empty);
		return cardTransform.GetComponent<OrderLineDialogIsland1Cat>();
	}

	/// <summary>
	/// Island-2 counterpart of GenerateIsland1Cat, parenting the card to the island-2 list panel.
	/// </summary>
	private OrderLineDialogIsland2Cat GenerateIsland2Cat()
	{
		GameObject card = Object.Instantiate(m_OrderLineDialogCat2Prefab.gameObject);
		Transform cardTransform = card.transform;
		cardTransform.parent = m_Island2ListPanel.transform;
		cardTransform.localPosition = Vector3.zero;
		cardTransform.localScale = Vector3.one;
		cardTransform.name = cardTransform.name.Replace("(Clone)", string.Empty);
		return cardTransform.GetComponent<OrderLineDialogIsland2Cat>();
	}

	public void EnableInformationBadge()
	{
		m_InformationBadge.SetActive(true);
	}

	private void DisableInformationBadge()
	{
		m_InformationBadge.SetActive(false);
	}

	private void TutorialNotify()
	{
		if (Tutorial_UnlockIsland2OrderList.sInstance != null)
		{
			Tutorial_UnlockIsland2OrderList.sInstance.OnTapIsland2ListPanel();
		}
	}

	/// <summary>
	/// Exposes the scaled part of the island-2 header to callers outside this dialog.
	/// </summary>
	public Transform GetIsland2Header()
	{
		return m_Island2Header.m_Rocater;
	}

	public override bool IsMoneyEnable()
	{
		return false;
	}
}
