/*
 * Shows one reward: an item icon with its count, and money, exp and custom money.
 */
using UnityEngine;

public class EventOrderReward : MonoBehaviour
{
	[SerializeField]
	private ItemIconSprite m_itemIcon;

	[SerializeField]
	private TextMeshHelper m_itemCountText;

	[SerializeField]
	private TextMeshHelper m_coinText;

	[SerializeField]
	private TextMeshHelper m_expText;

	[SerializeField]
	private TextMeshHelper m_customCoinText;

	public void SetItem(ItemList _item, int cnt)
	{
		m_itemIcon.SetSprite(_item);
		m_itemCountText.SetText(cnt.ToString());
	}

	public void SetReward(int _money, int _exp, int _customMoney)
	{
		// All three amounts pass through Util.Number2StringComma. The item count above is shown
		// unformatted.
		m_coinText.SetText(Util.Number2StringComma(_money));
		m_expText.SetText(Util.Number2StringComma(_exp));
		m_customCoinText.SetText(Util.Number2StringComma(_customMoney));
	}
}
