/*
 * Stores an item, an amount and a callback; OnAddItem gives the player that amount of the item,
 * then calls the callback if one is set.
 */
using System;
using UnityEngine;

public class UseRubyManager : MonoBehaviour
{
	private int m_needCount;

	private Action m_onAddItem;

	private ItemList m_item = ItemList.NONE;

	public void Setup(ItemList _item, int _needCount, Action _onUseRuby)
	{
		this.m_needCount = _needCount;
		this.m_item = _item;
		this.m_onAddItem = _onUseRuby;
	}

	public void OnAddItem()
	{
		PlayerController.AddItemCount(this.m_item, this.m_needCount);
		if (this.m_onAddItem != null)
		{
			this.m_onAddItem();
		}
	}

	public ItemList GetItem()
	{
		return this.m_item;
	}
}
