using System;
using System.Collections.Generic;

/// <summary>
/// The items an event order board may ask for (paramList, by item number): how many it asks for,
/// the highest player level it is asked at, and the rates of the item's sale price and experience
/// that it pays in coins, experience and event coins.
/// </summary>
[Serializable]
public class BoardOrderItemModel
{
	[Serializable]
	public class Item
	{
		public int minCount;
		public int maxCount;
		public int maxLevel;
		public float coinRate;
		public float expRate;
		public float evCoinRate;
	}

	public Dictionary<int, Item> paramList = new Dictionary<int, Item>();
}
