/*
 * Shows an item's count as text and as a row of icons, one more icon per _perItem units; a
 * negative _count is read from the player's item counts.
 */
using System.Collections.Generic;
using UnityEngine;

public class ItemStock : MonoBehaviour
{
	[SerializeField]
	private List<ItemIconSprite> m_itemList;

	[SerializeField]
	private TextMeshHelper m_itemCountText;

	public void SetItem(ItemList _item, int _count = -1, int _perItem = 10)
	{
		if (_count < 0)
		{
			int[] itemCounts = PlayerController.I.m_ItemCount;
			if ((int)_item < itemCounts.Length)
			{
				_count = itemCounts[(int)_item];
			}
		}
		this.m_itemCountText.SetText(_count.ToString());
		for (int i = 0; i < this.m_itemList.Count; i++)
		{
			// Icon i shows when the count reaches i * _perItem: with 10 per icon, a count of 25
			// shows icons 0–2, and icon 0 shows even at 0.
			if (_count >= i * _perItem)
			{
				this.m_itemList[i].SetSprite(_item, null);
				this.m_itemList[i].gameObject.SetActive(true);
			}
			else
			{
				this.m_itemList[i].gameObject.SetActive(false);
			}
		}
	}
}
