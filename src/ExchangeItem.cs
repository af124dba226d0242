using System;
using System.Collections.Generic;

/// <summary>
/// What one trade takes (sourceItems) and gives (destinationItem).
/// </summary>
[Serializable]
public class ExchangeItem
{
	[Serializable]
	public class ItemData
	{
		public ItemList itemID = ItemList.NONE;
		public int count;
	}

	public List<ItemData> sourceItems = new List<ItemData>();
	public List<ItemData> destinationItem = new List<ItemData>();
}
