using System;

/// <summary>
/// One trade of the exchange: its id, items, how many times it may still be made (limitCount,
/// 0 or less: no limit) and whether it is used up (isLimit).
/// </summary>
[Serializable]
public class ExchangeObject
{
	[Serializable]
	public class Layout
	{
		/// <summary>The item shown on the shelf.</summary>
		public ItemList showID = ItemList.NONE;
	}

	public int id;
	public bool isLimit;
	public int limitCount;
	public ExchangeItem itemList;
	public Layout layout = new Layout();
}
