using System;
using System.Collections.Generic;

/// <summary>
/// The bonus of a completed event order board: with itemRate percent chance a group is drawn by
/// weight (groupList), and in it a set of items by weight; and the event coins paid on top
/// (evCoinRateList: by open slots, type 0 a share of the board's event coins, else a flat amount).
/// </summary>
[Serializable]
public class BoardOrderCompleteModel
{
	[Serializable]
	public class ItemData
	{
		public int itemID;
		public int itemCount;
	}

	[Serializable]
	public class BonusData
	{
		public int weight;
		public List<ItemData> itemList = new List<ItemData>();
	}

	[Serializable]
	public class GroupData
	{
		public int weight;
		public List<BonusData> bonusList = new List<BonusData>();
	}

	[Serializable]
	public class EventCoinRate
	{
		public int type;
		public List<float> totalRate = new List<float>();
	}

	public int itemRate;
	public Dictionary<int, GroupData> groupList = new Dictionary<int, GroupData>();
	public EventCoinRate evCoinRateList = new EventCoinRate();
}
