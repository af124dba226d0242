using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The order dialog of the second island (opened by name "DialogShopOrderIsland2" for a visiting
/// customer's order; sInstance while it exists): the customer's words and the items the order
/// needs, handed over by a tap on each (OrderUserItem, CustomerManager.AddItem). When the order is
/// complete, SetClearAnimation clears the order field and starts the wait after which the dialog
/// closes.
/// </summary>
public class ShopOrderIsland2Dialog : DialogBase
{
	public static new ShopOrderIsland2Dialog sInstance;

	public OrderShopModel.CustomerData m_LastSetOrderCat;
	public string m_SelectCatName = string.Empty;
	public List<GameObject> m_SpecialItems = new List<GameObject>();
	public OrderAddMoneyIsland2 NormalOrderAddMoney;
	public TextMeshHelper m_SerifText;
	/// <summary>How many of each ordered item have been handed over.</summary>
	public List<TextMeshHelper> m_ItemCountTexts = new List<TextMeshHelper>();
	/// <summary>The ordered items, one a slot: a tap on one hands one over (OrderUserItem).</summary>
	public OrderUserItem[] m_OrderItems;

	private bool m_ClearDelayFlag;
	private float m_ClearDelayTime;
	private float m_DelayTimer;

	protected override void Awake()
	{
		sInstance = this;
		base.Awake();
	}

	private void OnDestroy()
	{
		if (sInstance == this)
		{
			sInstance = null;
		}
	}

	public void SetOrder(OrderShopModel.CustomerData cat)
	{
		m_LastSetOrderCat = cat;
		m_SelectCatName = cat.CustomerId.ToString();
		m_ClearDelayFlag = false;
		m_DelayTimer = 0f;
		CustomerManager.sInstance.ResetItemCount();
		m_SerifText.SetTextByKeyString(cat.SerifKey);
		for (int i = 0; i < m_ItemCountTexts.Count; i++)
		{
			m_ItemCountTexts[i].SetText("0");
		}
		NormalOrderAddMoney.m_AlreadyAddMoneyFlag = false;
		OrderListIsland2.InnerClass order = GameController.sInstance.OrderListIsland2.Param[cat.OrderId];
		for (int i = 0; i < m_OrderItems.Length; i++)
		{
			ItemList item = order.GetOrderItem(i);
			m_OrderItems[i].ResetItemParam();
			m_OrderItems[i].gameObject.SetActive(item != ItemList.NONE);
			if (item != ItemList.NONE)
			{
				m_OrderItems[i].SetItemParam(item, order.GetOrderItemCount(i), i);
				m_OrderItems[i].GetComponent<ItemIconSprite>().SetSprite(item, null);
			}
		}
	}

	public OrderShopModel.CustomerData GetOrderCat()
	{
		return m_LastSetOrderCat;
	}

	public void AddItemCount(int orderNum, int count)
	{
		if (!m_ClearDelayFlag && orderNum < m_ItemCountTexts.Count)
		{
			m_ItemCountTexts[orderNum].SetText(Util.Number2StringComma(count));
		}
	}

	/// <summary>
	/// The order is complete: the order's experience star rises from the customer, who is leaving
	/// (CustomerManager.ClearOrderFieldAction), and after delay seconds the cat coins show and the
	/// dialog closes.
	/// </summary>
	public void SetClearAnimation(float delay, int orderId)
	{
		m_ClearDelayTime = delay;
		m_DelayTimer = 0f;
		m_ClearDelayFlag = true;
		CustomerManager.sInstance.ClearOrderFieldAction();
	}

	/// <summary>Closes; a clear still waiting shows its cat coins first.</summary>
	public void CloseDialog(System.Action onFinish = null)
	{
		if (m_ClearDelayFlag)
		{
			m_ClearDelayFlag = false;
			NormalOrderAddMoney.AddNyanCoinCounter();
		}
		m_SelectCatName = string.Empty;
		UIController.CloseDialog(name, onFinish);
	}

	protected override void Opened()
	{
		CheckTouch();
		if (!m_ClearDelayFlag)
		{
			return;
		}
		m_DelayTimer += Time.deltaTime;
		if (m_DelayTimer >= m_ClearDelayTime)
		{
			m_ClearDelayFlag = false;
			m_SelectCatName = string.Empty;
			NormalOrderAddMoney.AddNyanCoinCounter();
			UIController.CloseDialog(name);
		}
	}

	protected override void FinishClose()
	{
		foreach (GameObject item in m_SpecialItems)
		{
			if (item != null)
			{
				// A coin present's money is shown at the latest now (its box's sound adds it once).
				UISpecialItemManager box = item.GetComponent<UISpecialItemManager>();
				if (box.m_MoneyCount > 0)
				{
					box.PlaySound();
				}
				Destroy(item);
			}
		}
		m_SpecialItems.Clear();
		gameObject.SetActive(false);
	}

	public override void ButtonReleased(ButtonManager iButton)
	{
		switch (iButton.name)
		{
		case "CloseButton":
			if (!TutorialController.PlayingOrderTutorial())
			{
				CloseDialog();
			}
			break;
		}
	}

	public override bool IsMoneyEnable()
	{
		return true;
	}
}
