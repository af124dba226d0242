/*
 * Shows one island-2 cat customer's row in the order-line list and handles taps on it.
 * SetOrderLineMenu fills the row from an order: requested items, coin and experience rewards,
 * title line, cat model and special-present slots. SetOrderLineWait and SetOrderLineMove switch
 * the row to the timer layout through ShowTimerUI. ButtonReleased checks the row's state in a
 * fixed order: a running countdown opens a ruby skip, a moving row ignores taps, a cat awaiting
 * welcome on the first map offers a map change, and any other row opens the shop order dialog.
 * m_Island2CharaManager holds the order data shared by these methods, and m_IsCountingTime and
 * m_MovingFlag select the state.
 */
using Announce;
using System;
using System.Collections.Generic;
using System.Text;
using UnityEngine;

public class OrderLineDialogIsland2Cat : OrderLineDialogBase
{
	[Serializable]
	public class UI
	{
		public TextMeshHelper m_NyanCoin;

		public TextMeshHelper m_Exp;

		public GameObject m_MoneyUpArrow;
	}

	private Customer m_Customer;

	private Customer.CUSTOMER_ID m_CustomerId;

	[SerializeField]
	private Transform m_NormalObjects;

	[SerializeField]
	private Transform m_HideObjects;

	[SerializeField]
	private UI m_UI;

	private static int MONEY_TEXT_SIZE = 9;

	private static int BONUS_TEXT_SIZE = 8;

	private CustomerCatBookSetting.RANK m_Rank = CustomerCatBookSetting.RANK.LOCK;

	/// <summary>
	/// Refreshes the coin display each time the row is re-enabled. The null check covers rows that
	/// have not been given an order yet, and a cat awaiting welcome shows the hidden layout, which
	/// has no coin text.
	/// </summary>
	protected void OnEnable()
	{
		if (!(m_Island2CharaManager == null) && !CustomerManager.sInstance.IsCustomerWaitingWelcome(m_Island2CharaManager.CustomerId))
		{
			SetUpNyanCoin(m_Island2CharaManager.NyanCoinCount);
		}
	}

	public void ButtonReleased(ButtonManager iButton)
	{
		// A tap on the row itself, which carries this component, is treated the same as the OK
		// button.
		if (iButton.GetComponent<OrderLineDialogIsland2Cat>() != null || iButton.name == "ButtonOK")
		{
			if (ShopOrderIsland2Dialog.sInstance != null)
			{
				ShopOrderIsland2Dialog.sInstance.NormalOrderAddMoney.ResetAnimation();
			}
			if (m_IsCountingTime)
			{
				// The time difference to m_RevisitTime is negated to get the wait still left,
				// which is turned into a ruby cost for skipping it.
				UIController.OpenUseRubyDialog(GameController.getShortageRubyCount(-1 * GameController.GetDiffTime(m_RevisitTime)), base.gameObject, CautionDetailType.SKIPTIME, 0, 1);
				return;
			}
			if (m_MovingFlag)
			{
				return;
			}
			// A cat that is still awaiting its welcome on the first map cannot be served here, so
			// the player is offered a move to the friend island instead.
			if (PlayerController.sInstance.IsFirstMap() && CustomerManager.sInstance.IsCustomerWaitingWelcome(m_CustomerId))
			{
				UIController.OpenMapChangeDialog(delegate(bool isOK)
				{
					if (isOK)
					{
						// The game is saved and the load flags are set before LoadLevel, because
						// loading the scene replaces everything in the current one.
						MapController.I.UpdateLeaveTime();
						GameController.SaveAll();
						SaveDataManager.LoadFinishFlag = false;
						GameController.LoadMapNo = 1;
						GameController.TouchCruiseShip = true;
						Application.LoadLevel("SwitchFriendIsland");
					}
				});
				return;
			}
			UIController.sInstance.CloseShopLineDialogNonAnimation();
			// If the shop order dialog is already open, it is brought to the front and closed
			// first. It is reopened with this order only in the close callback, so the new dialog
			// opens after the old one has finished closing.
			if (Singleton<DialogManager>.I.HasOpenedDialog(UIController._GetDialog("DialogShopOrder").GetComponent<ShopOrderDialog>()))
			{
				Singleton<DialogManager>.I.ForefrontPanel = UIController._GetDialog("DialogShopOrder").GetComponent<ShopOrderDialog>();
				UIController._GetDialog("DialogShopOrder").GetComponent<ShopOrderDialog>().CloseDialog(delegate
				{
					UIController.OpenShopOrderDialog(m_Island2CharaManager);
				});
			}
			else
			{
				// With no shop order dialog open, the dialog stack is cleared before the new one
				// is opened.
				Singleton<DialogManager>.GetInstance().ClearStack();
				UIController.OpenShopOrderDialog(m_Island2CharaManager);
			}
		}
		else if (iButton.name == "ButtonByeBye")
		{
			TutorialController.CatByebye();
			CustomerManager.sInstance.ByeBye(m_Island2CharaManager);
			UIController.CloseDialog("DialogOrderLine", delegate
			{
				ShopOrderIsland2Dialog dialog = UIController.GetDialog<ShopOrderIsland2Dialog>("DialogShopOrderIsland2");
				// Closes the island-2 shop order dialog when it is showing the cat that just left,
				// or when money has already been added in it.
				if (m_Island2CharaManager.CustomerId.ToString() == dialog.m_SelectCatName || (ShopOrderIsland2Dialog.sInstance != null && ShopOrderIsland2Dialog.sInstance.NormalOrderAddMoney.m_AlreadyAddMoneyFlag))
				{
					UIController.CloseDialog("DialogShopOrderIsland2", null);
				}
			});
		}
		else if (iButton.name == "ShortageButton" && m_IsCountingTime)
		{
			// The shortage button reacts only while the countdown runs.
			UIController.OpenUseRubyDialog(GameController.getShortageRubyCount(-1 * GameController.GetDiffTime(m_RevisitTime)), base.gameObject, CautionDetailType.SKIPTIME, 0, 1);
		}
	}

	/// <summary>
	/// Sets both this row's revisit time and the manager's wait entry at m_WaitId to now, which
	/// ends the countdown on both sides. It does nothing when no countdown is running.
	/// </summary>
	public void SkipTime()
	{
		if (m_IsCountingTime)
		{
			m_RevisitTime = GameController.GetNowTime();
			CustomerManager.sInstance.m_CustomerWaitTimeList[m_WaitId] = GameController.GetNowTime();
		}
	}

	/// <summary>
	/// For a skip-all, counts the rows in the order-line scroll list that are counting down and
	/// have a positive maximum wait; for example, three waiting rows log a count of 3. A single
	/// skip always logs 1.
	/// </summary>
	public override void SendSkipTimeActionLog(bool isSkipAll, string useRuby)
	{
		int skipCount = 0;
		if (isSkipAll)
		{
			Transform scrollObj = UIController.GetDialog<OrderLineDialog>("DialogOrderLine").transform.FindChild("StartPoint/ScrollObj");
			if (scrollObj != null)
			{
				foreach (Transform item in scrollObj)
				{
					OrderLineDialogBase row = item.GetComponent<OrderLineDialogBase>();
					if (row != null && row.m_IsCountingTime && 0 < row.m_RevisitMaxTime)
					{
						skipCount++;
					}
				}
			}
		}
		else
		{
			skipCount = 1;
		}
		WebRequest.sInstance.sendSkiptimeActionLog(UseRubyType.skiptime_visitor.ToString(), string.Empty, string.Empty, skipCount, useRuby);
	}

	/// <summary>
	/// Returns NONE until SetOrderLineMenu has created a cat model for this row.
	/// </summary>
	public Customer.CUSTOMER_ID GetCustomerId()
	{
		if (m_Customer == null)
		{
			return Customer.CUSTOMER_ID.NONE;
		}
		return m_Customer.CustomerId;
	}

	public void SetOrderLineMenu(OrderShopModel.CustomerData order)
	{
		// An order with a negative OrderId leaves the row unchanged.
		if (order.OrderId < 0)
		{
			return;
		}
		CustomerCatSetting.InnerClass param = GameController.sInstance.CustomerCatSetting.GetParam(order.CustomerId);
		m_Island2CharaManager = order;
		m_OrderId = order.OrderId;
		m_CustomerId = order.CustomerId;
		m_Rarity = param.Rarity;
		m_MovingFlag = false;
		// Clears the countdown and moving flags, so that ButtonReleased treats the row as a live
		// order.
		m_IsCountingTime = false;
		OrderListIsland2 orderListIsland = GameController.sInstance.OrderListIsland2;
		// The lists are cleared because rows are reused for new orders.
		m_OrderItem.Clear();
		m_OrderItemCount.Clear();
		OrderListIsland2.InnerClass innerClass = orderListIsland.Param[m_OrderId];
		// An order has at most two item slots, and slots holding NONE are skipped. m_OrderItem
		// therefore ends up with zero to two entries, and Item_1 below is hidden when it has fewer
		// than two.
		for (int i = 0; 2 > i; i++)
		{
			ItemList orderItem = innerClass.GetOrderItem(i);
			if (orderItem != ItemList.NONE)
			{
				m_OrderItem.Add(orderItem);
				m_OrderItemCount.Add(innerClass.GetOrderItemCount(i));
			}
		}
		SetUpBackgroundColor();
		// A cat awaiting welcome shows only the hidden layout and returns here, before any child
		// is set up.
		if (CustomerManager.sInstance.IsCustomerWaitingWelcome(order.CustomerId))
		{
			m_HideObjects.gameObject.SetActive(true);
			m_NormalObjects.gameObject.SetActive(false);
			return;
		}
		m_HideObjects.gameObject.SetActive(false);
		m_NormalObjects.gameObject.SetActive(true);
		foreach (Transform item in m_NormalObjects)
		{
			switch (item.name)
			{
			case "ButtonByeBye":
				if (CustomerManager.sInstance.IsCustomerWaitingWelcome(order.CustomerId))
				{
					item.gameObject.SetActive(false);
				}
				else
				{
					item.gameObject.SetActive(true);
				}
				break;
			case "ButtonOK":
				item.gameObject.SetActive(true);
				break;
			case "Exp":
				item.gameObject.SetActive(true);
				m_UI.m_Exp.OutlineColor = NORMAL_OUTLINE_COLOR;
				m_UI.m_Exp.SetColor(ColorTable.ORDER.NORMAL_EXP);
				m_UI.m_Exp.SetText(Util.Number2StringComma(orderListIsland.Param[m_OrderId].ExperiencePoint));
				break;
			case "NyanCoin":
				item.gameObject.SetActive(true);
				SetUpNyanCoin(m_Island2CharaManager.NyanCoinCount);
				break;
			case "Item_0":
				SetUpItem(item, 0);
				break;
			case "Item_1":
				if (1 < m_OrderItem.Count)
				{
					SetUpItem(item, 1);
				}
				else
				{
					item.gameObject.SetActive(false);
				}
				break;
			case "Timer":
				item.gameObject.SetActive(false);
				break;
			case "Title":
			{
				item.gameObject.SetActive(true);
				TextMeshHelper titleText = item.GetComponent<TextMeshHelper>();
				// Falls back to a fixed text key when the order has no line of its own.
				if (string.IsNullOrEmpty(order.SerifKey))
				{
					titleText.SetTextByKeyString("SAMPLE_SERIOUS");
				}
				else
				{
					titleText.SetTextByKeyString(order.SerifKey);
				}
				switch (m_Rarity)
				{
				case Customer.RARITY.CELEB:
					titleText.SetColor(new Color32(192, 129, 66, byte.MaxValue));
					break;
				default:
					titleText.SetColor(new Color32(213, 156, 100, byte.MaxValue));
					break;
				}
				break;
			}
			// The main light is shown only for CELEB cats.
			case "MainLight":
				switch (m_Rarity)
				{
				case Customer.RARITY.CELEB:
					item.gameObject.SetActive(true);
					break;
				default:
					item.gameObject.SetActive(false);
					break;
				}
				break;
			case "CatParent":
				// Destroys the previous cat model so a reused row never holds two models.
				if (m_Customer != null)
				{
					UnityEngine.Object.Destroy(m_Customer.gameObject);
					m_Customer = null;
				}
				if (m_Customer == null)
				{
					// The rank is saved for IsNewCommer. A LOCK rank marks a cat that has not been
					// met yet.
					m_Rank = CustomerBookManager.sInstance.GetRank(order.CustomerId);
					if (CustomerManager.sInstance.IsCustomerWaitingWelcome(order.CustomerId))
					{
						m_Customer = Customer.CreateUI(order.CustomerId, true);
					}
					else
					{
						m_Customer = Customer.CreateUI(order.CustomerId);
					}
					m_Customer.transform.parent = item;
					m_Customer.transform.localPosition = new Vector3(0f, 0f, 0f);
					// The negative x scale mirrors the model horizontally.
					m_Customer.transform.localScale = new Vector3(-85f, 85f, 1f);
					item.gameObject.SetActive(true);
				}
				break;
			case "New":
				// The New badge appears only for a cat that has not been welcomed yet and has a
				// welcome message key set.
				if (CustomerBookManager.sInstance.HasWelcomeMessaged(order.CustomerId) || string.IsNullOrEmpty(GameController.sInstance.CustomerCatSetting.GetParam(order.CustomerId).WelcomeMessageKey))
				{
					item.gameObject.SetActive(false);
				}
				else
				{
					item.gameObject.SetActive(true);
				}
				break;
			}
			// Runs once for each child of m_NormalObjects. Each call rebuilds every special slot
			// from the same order data.
			SetOrderLineMenuSpecialItem();
		}
	}

	private void SetUpNyanCoin(int nyanCoinCount)
	{
		// The bonus is rounded up. For example, a magnification of 0.15 on 100 coins gives a bonus
		// of 15 and a total of 115, shown as a blinking "115" and "(＋15)". A bonus of 0 shows
		// plain text with no arrow.
		int bonusCoin = Mathf.CeilToInt(FacilityEnhanceUtil.GetIsland2OrderMagnification(m_OrderId) * (float)nyanCoinCount);
		int totalCoin = nyanCoinCount + bonusCoin;
		m_UI.m_MoneyUpArrow.SetActive(bonusCoin != 0);
		m_UI.m_NyanCoin.OutlineColor = NORMAL_OUTLINE_COLOR;
		if (bonusCoin == 0)
		{
			m_UI.m_NyanCoin.SetColor(ColorTable.ORDER.NORMAL_MONEY);
			m_UI.m_NyanCoin.SetText(Util.Number2StringComma(totalCoin));
			m_UI.m_NyanCoin.SetCharacterSize(MONEY_TEXT_SIZE);
			return;
		}
		List<TextMeshHelper.BlinkParam> list = new List<TextMeshHelper.BlinkParam>();
		list.Add(new TextMeshHelper.BlinkParam(Util.Number2StringComma(totalCoin), ColorTable.ORDER.BONUS_MONEY, MONEY_TEXT_SIZE));
		list.Add(new TextMeshHelper.BlinkParam("(＋" + Util.Number2StringComma(bonusCoin) + ")", ColorTable.ORDER.BONUS_MONEY, BONUS_TEXT_SIZE));
		m_UI.m_NyanCoin.StartBlink(list);
	}

	public override void SetOrderLineWait(int id, long revisitTime, long maxRevisitTime)
	{
		// m_WaitId is the index that SkipTime writes into the manager's wait list.
		m_WaitId = id;
		m_RevisitTime = revisitTime;
		m_RevisitMaxTime = maxRevisitTime;
		m_IsCountingTime = true;
		m_MovingFlag = false;
		m_ShortageButton.SetActive(true);
		// Setting rarity to NONE gives the waiting row the default background colour.
		m_Rarity = Customer.RARITY.NONE;
		SetUpBackgroundColor();
		ShowTimerUI();
	}

	public override void SetOrderLineMove()
	{
		m_IsCountingTime = false;
		m_MovingFlag = true;
		m_ShortageButton.SetActive(false);
		m_Rarity = Customer.RARITY.NONE;
		SetUpBackgroundColor();
		ShowTimerUI();
		// A full meter scale together with the move text marks a row that is moving rather than
		// counting down.
		m_TimerMeter.scale = Vector2.one;
		m_TimerTextMesh.SetText(GameString.GetString("ORDERLINEMOVE"));
	}

	private void SetUpBackgroundColor()
	{
		exSpriteBorder background = base.transform.GetComponent<exSpriteBorder>();
		switch (m_Rarity)
		{
		case Customer.RARITY.CELEB:
			background.color = new Color32(byte.MaxValue, 226, 31, byte.MaxValue);
			break;
		default:
			background.color = new Color32(byte.MaxValue, 251, 227, byte.MaxValue);
			break;
		}
	}

	/// <summary>
	/// Walks two indices: orderOption steps through the order's special items and slotIndex through
	/// the UI slots. A Halloween 2015 item is skipped while that event is off, without using up a
	/// slot. For example, with items [Halloween, A] and the event off, slot 0 shows A and slot 1 is
	/// hidden.
	/// </summary>
	private void SetOrderLineMenuSpecialItem()
	{
		m_UIParts.SpecialBase.gameObject.SetActive(true);
		ItemListParam itemParm = GameController.sInstance.m_ItemList;
		int orderOption = 0;
		int slotIndex = 0;
		while (slotIndex < m_UIParts.SpecialItems.Count)
		{
			Transform slot = m_UIParts.SpecialItems[slotIndex];
			if (orderOption < m_Island2CharaManager.SpecialItems.Count && ItemGetCountEventUtil.IsHalloween2015Item(m_Island2CharaManager.SpecialItems[orderOption].ItemId) && !ItemGetCountEventUtil.IsHalloween2015EventEnable())
			{
				orderOption++;
				continue;
			}
			// A slot is hidden once the items run out or when an item's ItemId is -1.
			if (m_Island2CharaManager.SpecialItems.Count <= orderOption || m_Island2CharaManager.SpecialItems[orderOption].ItemId == -1)
			{
				slot.gameObject.SetActive(false);
			}
			else
			{
				slot.gameObject.SetActive(true);
				OrderShopModel.SpecialPresent sp = m_Island2CharaManager.SpecialItems[orderOption];
				ItemList param = itemParm.Param[sp.ItemId].ObjectName;
				Transform itemTransform = slot.FindChild("Item");
				ItemIconSprite itemIcon = itemTransform.GetComponent<ItemIconSprite>();
				if (!sp.HideIcon)
				{
					itemIcon.SetSprite(param, new Vector2(60f, 60f));
				}
				else
				{
					// A hidden present shows a red present box in place of the item's icon.
					itemIcon.SetImage("PresentBoxRed", new Vector2(50f, 50f));
				}
				switch (param)
				{
				case ItemList.HALLOWEENCANDY:
					itemIcon.SetOffset(new Vector2(0f, -2f));
					break;
				default:
					itemIcon.SetOffset(Vector2.zero);
					break;
				}
				slot.FindChild("Item_Coin").gameObject.SetActive(false);
				int eventId = GameController.sInstance.m_ItemList.Param[(int)param].EventId;
				// Event items take their styling from the island-1 row helper. Other items get a
				// blue label in the first slot and red labels in the rest.
				if (0 < eventId)
				{
					OrderLineDialogIsland1Cat.SetOrderLineMenuSpecialItem(param, slot);
				}
				else if (slotIndex == 0)
				{
					slot.GetComponent<exSprite>().color = DEFAULT_SHOP_LABEL_COLOR_BLUE;
				}
				else
				{
					slot.GetComponent<exSprite>().color = DEFAULT_SHOP_LABEL_COLOR_RED;
				}
			}
			orderOption++;
			slotIndex++;
		}
	}

	public override void SkipTimeAll()
	{
		// Skips the time on every active sibling row of this type under the same parent.
		foreach (Transform item in base.transform.parent)
		{
			OrderLineDialogIsland2Cat row = item.GetComponent<OrderLineDialogIsland2Cat>();
			if (row != null && item.gameObject.activeSelf)
			{
				row.SkipTime();
			}
		}
	}

	/// <summary>
	/// True only for a cat that has not been met yet (LOCK rank) and whose rarity is RARE or CELEB.
	/// Returns false until a cat model exists.
	/// </summary>
	public bool IsRareNewCommer()
	{
		if (IsNewCommer() && m_Customer != null)
		{
			CustomerCatSetting.InnerClass param = GameController.sInstance.CustomerCatSetting.GetParam(m_Customer.CustomerId);
			return param.Rarity == Customer.RARITY.RARE || param.Rarity == Customer.RARITY.CELEB;
		}
		return false;
	}

	private bool IsNewCommer()
	{
		return m_Rank == CustomerCatBookSetting.RANK.LOCK;
	}

	protected override void ShowTimerUI()
	{
		SetUpBackgroundColor();
		m_HideObjects.gameObject.SetActive(false);
		m_NormalObjects.gameObject.SetActive(true);
		// The timer layout shows only Lines, MemoTitle and Timer, and hides every other child.
		foreach (Transform item in m_NormalObjects)
		{
			switch (item.name)
			{
			case "Lines":
			case "MemoTitle":
			case "Timer":
				item.gameObject.SetActive(true);
				break;
			default:
				item.gameObject.SetActive(false);
				break;
			}
		}
	}
}
