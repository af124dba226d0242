using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Draws order items for the current player level, and weighted completion bonuses.
/// </summary>
public class EventBoardOrderLottery
{
	public class Order
	{
		public ItemList itemID;

		public int count;
	}

	private BoardOrderItemModel m_itemParams;

	private BoardOrderCompleteModel m_bonusParams;

	private int m_lotLevel;

	private List<ItemList> m_lotList = new List<ItemList>();

	public void Setup(BoardOrderItemModel _item, BoardOrderCompleteModel _bonus, int _level)
	{
		this.m_itemParams = _item;
		this.m_bonusParams = _bonus;
		this.UpdateLotItems(_level);
	}

	public List<EventBoardOrderLottery.Order> Lot(int _level, int _num, List<ItemList> _blackList)
	{
		List<EventBoardOrderLottery.Order> list = new List<EventBoardOrderLottery.Order>();
		this.UpdateLotItems(_level);
		List<ItemList> list2 = new List<ItemList>(this.m_lotList);
		if (_blackList != null)
		{
			foreach (ItemList current in _blackList)
			{
				list2.Remove(current);
			}
		}
		// Draws without replacement, so one batch never holds the same item twice.
		for (int i = 0; i < _num; i++)
		{
			// The batch stops early when the pool runs out, so it may hold fewer orders than
			// requested.
			if (list2.Count == 0)
			{
				break;
			}
			int index = UnityEngine.Random.Range(0, list2.Count);
			EventBoardOrderLottery.Order order = new EventBoardOrderLottery.Order();
			order.itemID = list2[index];
			// The int Range excludes the top value, so adding 1 makes maxCount reachable.
			order.count = UnityEngine.Random.Range(this.m_itemParams.paramList[(int)order.itemID].minCount, this.m_itemParams.paramList[(int)order.itemID].maxCount + 1);
			list.Add(order);
			list2.RemoveAt(index);
		}
		return list;
	}

	public List<BoardOrderCompleteModel.ItemData> LotBonus()
	{
		// Range(1,101) yields 1..100, so itemRate works as a percent chance.
		int num = UnityEngine.Random.Range(1, 101);
		if (num <= this.m_bonusParams.itemRate)
		{
			int num2 = -1;
			int num3 = 0;
			foreach (KeyValuePair<int, BoardOrderCompleteModel.GroupData> current in this.m_bonusParams.groupList)
			{
				num3 += current.Value.weight;
			}
			if (num3 > 0)
			{
				// Draws 1..total and subtracts weights in order; with weights 3 and 1, draws 1-3
				// pick the first entry and 4 picks the second.
				int num4 = UnityEngine.Random.Range(1, num3 + 1);
				foreach (KeyValuePair<int, BoardOrderCompleteModel.GroupData> current2 in this.m_bonusParams.groupList)
				{
					num4 -= current2.Value.weight;
					if (num4 <= 0)
					{
						num2 = current2.Key;
						break;
					}
				}
			}
			// Group keys must be non-negative; a negative key cannot be told apart from "no
			// group".
			if (num2 >= 0)
			{
				BoardOrderCompleteModel.GroupData groupData = this.m_bonusParams.groupList[num2];
				int num5 = 0;
				foreach (BoardOrderCompleteModel.BonusData current3 in groupData.bonusList)
				{
					num5 += current3.weight;
				}
				if (num5 > 0)
				{
					int num6 = UnityEngine.Random.Range(1, num5 + 1);
					foreach (BoardOrderCompleteModel.BonusData current4 in groupData.bonusList)
					{
						num6 -= current4.weight;
						if (num6 <= 0)
						{
							return current4.itemList;
						}
					}
				}
			}
		}
		return null;
	}

	private void UpdateLotItems(int _level)
	{
		// The pool is rebuilt only when the level changes.
		if (this.m_lotLevel == _level)
		{
			return;
		}
		this.m_lotLevel = _level;
		this.m_lotList.Clear();
		foreach (KeyValuePair<int, BoardOrderItemModel.Item> current in this.m_itemParams.paramList)
		{
			ItemListParam.InnerClass itemParam = GameController.GetItemParam((ItemList)current.Key);
			// An item qualifies from its unlock level up to and including its event maxLevel.
			if (this.m_lotLevel >= (int)itemParam.UnLockLevel && this.m_lotLevel <= current.Value.maxLevel)
			{
				this.m_lotList.Add((ItemList)current.Key);
			}
		}
	}
}
