using System;
using System.Collections.Generic;

/// <summary>
/// The server's answer to a trade: the items given and how many times the trade may still be made.
/// </summary>
[Serializable]
public class ExchangeRewardModel
{
	public int limitCount;
	public List<ExchangeItem.ItemData> destinationItem = new List<ExchangeItem.ItemData>();
}
