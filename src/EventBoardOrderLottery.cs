/*
 * Draws board orders and completion bonuses from event parameters. The candidate pool holds each
 * item whose unlock level is at or below the player level and whose maxLevel is at or above it.
 * The pool is rebuilt only when the level changes. Lot draws without replacement from a copy of
 * the pool minus the excluded items. LotBonus makes a percent roll, then two weighted picks: first
 * a group, then a bonus within it.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class EventBoardOrderLottery
{
	public class Order
	{
		public ItemList itemID;

		public int count;
	}

	private BoardOrderItemModel m_itemParams;

	private BoardOrderCompleteModel m_bonusParams;

	/// <summary>
	/// Starts at 0, so a first call with level 0 counts as unchanged and leaves the pool empty.
	/// </summary>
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
		List<EventBoardOrderLottery.Order> orders = new List<EventBoardOrderLottery.Order>();
		this.UpdateLotItems(_level);
		// Works on a copy so removals never shrink the cached pool.
		List<ItemList> pool = new List<ItemList>(this.m_lotList);
		if (_blackList != null)
		{
			foreach (ItemList blocked in _blackList)
			{
				pool.Remove(blocked);
			}
		}
		for (int i = 0; i < _num; i++)
		{
			// The batch stops early when the pool runs out, so it may hold fewer orders than
			// requested.
			if (pool.Count == 0)
			{
				break;
			}
			int index = UnityEngine.Random.Range(0, pool.Count);
			EventBoardOrderLottery.Order order = new EventBoardOrderLottery.Order();
			order.itemID = pool[index];
			// Range's int upper bound is exclusive, so the +1 makes maxCount reachable: min 2 and
			// max 4 give 2, 3 or 4.
			order.count = UnityEngine.Random.Range(this.m_itemParams.paramList[(int)order.itemID].minCount, this.m_itemParams.paramList[(int)order.itemID].maxCount + 1);
			orders.Add(order);
			pool.RemoveAt(index);
		}
		return orders;
	}

	public List<BoardOrderCompleteModel.ItemData> LotBonus()
	{
		// The roll is 1 to 100, so an itemRate of 30 hits on rolls 1–30 (30%), and an itemRate of
		// 0 never hits.
		int roll = UnityEngine.Random.Range(1, 101);
		if (roll <= this.m_bonusParams.itemRate)
		{
			int groupKey = -1;
			int totalWeight = 0;
			foreach (KeyValuePair<int, BoardOrderCompleteModel.GroupData> groupEntry in this.m_bonusParams.groupList)
			{
				totalWeight += groupEntry.Value.weight;
			}
			if (totalWeight > 0)
			{
				// Weighted pick: with weights A = 2 and B = 3 the draw is 1–5; a draw of 4 leaves
				// 2 after A and -1 after B, so B wins. Draws 1–2 pick A and 3–5 pick B.
				int groupDraw = UnityEngine.Random.Range(1, totalWeight + 1);
				foreach (KeyValuePair<int, BoardOrderCompleteModel.GroupData> groupEntry in this.m_bonusParams.groupList)
				{
					groupDraw -= groupEntry.Value.weight;
					if (groupDraw <= 0)
					{
						groupKey = groupEntry.Key;
						break;
					}
				}
			}
			// groupKey stays -1 when the group weights sum to 0, and then no bonus is given.
			if (groupKey >= 0)
			{
				BoardOrderCompleteModel.GroupData groupData = this.m_bonusParams.groupList[groupKey];
				int bonusTotalWeight = 0;
				foreach (BoardOrderCompleteModel.BonusData bonus in groupData.bonusList)
				{
					bonusTotalWeight += bonus.weight;
				}
				if (bonusTotalWeight > 0)
				{
					int bonusDraw = UnityEngine.Random.Range(1, bonusTotalWeight + 1);
					foreach (BoardOrderCompleteModel.BonusData bonus in groupData.bonusList)
					{
						bonusDraw -= bonus.weight;
						if (bonusDraw <= 0)
						{
							return bonus.itemList;
						}
					}
				}
			}
		}
		return null;
	}

	private void UpdateLotItems(int _level)
	{
		if (this.m_lotLevel == _level)
		{
			return;
		}
		this.m_lotLevel = _level;
		this.m_lotList.Clear();
		foreach (KeyValuePair<int, BoardOrderItemModel.Item> entry in this.m_itemParams.paramList)
		{
			ItemListParam.InnerClass itemParam = GameController.GetItemParam((ItemList)entry.Key);
			if (this.m_lotLevel >= (int)itemParam.UnLockLevel && this.m_lotLevel <= entry.Value.maxLevel)
			{
				this.m_lotList.Add((ItemList)entry.Key);
			}
		}
	}
}
