using UnityEngine;

/// <summary>
/// One ordered item in the order dialog: its icon shows how many of it the player has; a tap hands
/// one over to the order (ShopLineManager.AddItem on the first island, CustomerManager.AddItem for
/// the second island's customer), as long as the player has more than already handed over and the
/// order still needs it. The icon's button calls this component back.
/// </summary>
public class OrderUserItem : MonoBehaviour
{
	public TextMeshHelper m_CountText;

	private ItemList m_Item = ItemList.NONE;
	private int m_NeedCount;
	private int m_OrderNum = -1;
	/// <summary>How many have been handed over.</summary>
	private int m_SetCount;

	private void Awake()
	{
		ButtonManager button = GetComponent<ButtonManager>();
		if (button != null && button.CallBackClass == null)
		{
			button.CallBackClass = gameObject;
		}
	}

	public void SetItemParam(ItemList item, int needCount, int orderNum)
	{
		m_Item = item;
		m_NeedCount = needCount;
		m_OrderNum = orderNum;
		m_SetCount = 0;
		_UpdateCount(0);
	}

	public void ResetItemParam()
	{
		m_Item = ItemList.NONE;
		m_NeedCount = 0;
		m_OrderNum = -1;
		m_SetCount = 0;
	}

	public void ButtonReleased(ButtonManager button)
	{
		if (m_Item == ItemList.NONE || m_OrderNum < 0 || m_SetCount >= m_NeedCount)
		{
			return;
		}
		if (PlayerController.GetItemCount(m_Item) <= m_SetCount)
		{
			return;
		}
		int held = PlayerController.GetItemCount(m_Item);
		bool added;
		if (PlayerController.sInstance.IsSecondMap())
		{
			OrderShopModel.CustomerData order = ShopOrderIsland2Dialog.sInstance.GetOrderCat();
			added = CustomerManager.sInstance.AddItem(order.OrderId, m_OrderNum, m_Item);
		}
		else
		{
			added = ShopLineManager.sInstance.AddItem(m_OrderNum, m_Item);
		}
		if (added)
		{
			m_SetCount++;
			EL_Singleton<SoundManager>.GetInstance().Play(SoundManager.SE.BasketTap);
			// The served order takes its items from those held: none handed over is counted off again.
			_UpdateCount(PlayerController.GetItemCount(m_Item) < held ? 0 : m_SetCount);
		}
	}

	/// <summary>Shows how many are held, less those handed over and not yet taken.</summary>
	private void _UpdateCount(int handedOver)
	{
		if (m_CountText != null && m_Item != ItemList.NONE)
		{
			m_CountText.SetText(Util.Number2StringComma(PlayerController.GetItemCount(m_Item) - handedOver));
		}
	}
}
