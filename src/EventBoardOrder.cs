/*
 * Runs a board-order event, in which the player fills item orders on a board of up to six slots.
 * Setup finds the event model for an event type and primes the lottery. It then reuses the saved
 * board with the same event ID, or builds a new board and draws it. Lot fills the empty unlocked
 * slots and prices each order in coin, exp and event coin. GivePresent pays out one slot by using
 * up the player's items, and ExtendOrder unlocks one more slot. All other members read m_saveData,
 * so Setup must have filled it first.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class EventBoardOrder : MonoBehaviour
{
	/// <summary>
	/// Set to 6 in Setup; it is both the number of slots InitSaveData creates and the cap for
	/// ExtendOrder.
	/// </summary>
	private int m_maxOrderCount;

	private BoardOrderEventModel m_eventData;

	private BoardOrderEventSaveData m_saveData;

	private EventBoardOrderLottery m_lottery = new EventBoardOrderLottery();

	public BoardOrderEventModel GetEventData()
	{
		return this.m_eventData;
	}

	public List<BoardOrderEventSaveData.BoardInfo> GetOrderList()
	{
		return this.m_saveData.boardList;
	}

	public int GetUnlockLevel()
	{
		return this.m_saveData.unlockLevel;
	}

	public float GetRestTime()
	{
		return this.m_saveData.nextTime;
	}

	public List<BoardOrderEventSaveData.CompleteBonus> GetBonusItemList()
	{
		return this.m_saveData.bonusList;
	}

	public int GetBonusEventCoin()
	{
		return this.m_saveData.bonusEventCoin;
	}

	public bool Setup(int _eventType, List<BoardOrderEventSaveData> _saveData)
	{
		this.m_maxOrderCount = 6;
		List<BoardOrderEventModel> boardOrderEvent = EventController.sInstance.GetBoardOrderEvent();
		// Returns false only when no board-order events exist at all; if none matches _eventType
		// it still returns true and m_eventData stays unset.
		if (boardOrderEvent == null || boardOrderEvent.Count <= 0)
		{
			return false;
		}
		foreach (BoardOrderEventModel eventModel in boardOrderEvent)
		{
			if (eventModel.eventType == _eventType)
			{
				this.m_eventData = eventModel;
				break;
			}
		}
		if (this.m_eventData != null)
		{
			this.m_lottery.Setup(this.m_eventData.item, this.m_eventData.bonus, (int)PlayerController.GetLevel());
			// Save data is resolved once; a later Setup keeps the current board and draws nothing
			// new.
			if (this.m_saveData == null)
			{
				if (_saveData != null && _saveData.Count > 0)
				{
					foreach (BoardOrderEventSaveData savedBoard in _saveData)
					{
						if (savedBoard.eventID == this.m_eventData.eventID)
						{
							this.m_saveData = savedBoard;
							break;
						}
					}
				}
				// With no saved board for this event ID, a new board is built and drawn with
				// isNewOrder true, which also draws the completion bonus and the event-coin bonus.
				if (this.m_saveData == null)
				{
					this.m_saveData = new BoardOrderEventSaveData();
					this.InitSaveData(this.m_eventData.eventID, _eventType, this.m_maxOrderCount);
					this.Lot(true);
				}
			}
		}
		return true;
	}

	/// <summary>
	/// With isNewOrder true, every slot is cleared first so all unlocked slots are redrawn. With
	/// false, only empty slots (itemID -1) are filled, and the items already on the board are
	/// passed to the lottery as exclusions so no item appears twice.
	/// </summary>
	public void Lot(bool isNewOrder)
	{
		if (isNewOrder)
		{
			for (int i = 0; i < this.m_saveData.boardList.Count; i++)
			{
				this.m_saveData.boardList[i].itemID = -1;
			}
		}
		List<int> emptySlots = new List<int>();
		List<ItemList> filledItems = new List<ItemList>();
		// Only slots below unlockLevel take part; locked slots keep itemID -1.
		for (int j = 0; j < this.m_saveData.unlockLevel; j++)
		{
			if (j < this.m_saveData.boardList.Count)
			{
				if (this.m_saveData.boardList[j].itemID == -1)
				{
					emptySlots.Add(j);
				}
				else
				{
					filledItems.Add((ItemList)this.m_saveData.boardList[j].itemID);
				}
			}
		}
		List<EventBoardOrderLottery.Order> orders = this.m_lottery.Lot((int)PlayerController.GetLevel(), emptySlots.Count, filledItems);
		// The lottery returns fewer orders when too few items remain; the slots left over stay
		// empty.
		if (orders.Count != emptySlots.Count)
		{
			Debug.LogError("Error!");
		}
		for (int k = 0; k < emptySlots.Count && k < orders.Count; k++)
		{
			int slot = emptySlots[k];
			ItemList itemList = orders[k].itemID;
			int count = orders[k].count;
			ItemListParam.InnerClass itemParam = GameController.GetItemParam(itemList);
			BoardOrderItemModel.Item item = this.m_eventData.item.paramList[(int)itemList];
			// Truncation happens per item before multiplying by count: SellMoney 10, coinRate
			// 0.25, count 3 gives (int)2.5 = 2, then 2 * 3 = 6, not 7.
			int coin = (int)((float)itemParam.SellMoney * item.coinRate) * count;
			int exp = (int)((float)itemParam.ExperiencePoint * item.expRate) * count;
			// Event coin chains two rates: SellMoney 100, coinToEventRate 0.1, evCoinRate 2, count
			// 3 gives (int)20 * 3 = 60.
			int eventCoin = (int)((float)itemParam.SellMoney * this.m_eventData.coinToEventRate * item.evCoinRate) * count;
			this.m_saveData.boardList[slot].itemID = (int)itemList;
			this.m_saveData.boardList[slot].itemCount = count;
			this.m_saveData.boardList[slot].coin = coin;
			this.m_saveData.boardList[slot].exp = exp;
			this.m_saveData.boardList[slot].eventCoin = eventCoin;
			this.m_saveData.boardList[slot].isComplete = false;
		}
		if (isNewOrder)
		{
			// Bonus items are appended to bonusList without clearing it first.
			this.UpdateCompleteBonus();
			this.UpdateEventCoinBonus();
		}
	}

	/// <summary>
	/// Returns the slot numbers whose item the player holds fewer of than the order needs, or null
	/// rather than an empty list when every listed slot can be met.
	/// </summary>
	public List<int> CheckPresent(List<int> _noList)
	{
		List<int> shortSlots = null;
		foreach (int slotNo in _noList)
		{
			BoardOrderEventSaveData.BoardInfo boardInfo = this.m_saveData.boardList[slotNo];
			if (PlayerController.GetItemCount((ItemList)boardInfo.itemID) < boardInfo.itemCount)
			{
				if (shortSlots == null)
				{
					shortSlots = new List<int>();
				}
				shortSlots.Add(slotNo);
			}
		}
		return shortSlots;
	}

	/// <summary>
	/// Checks only the upper bound of the index. Only the slot's coin and exp are paid here, not
	/// its eventCoin.
	/// </summary>
	public bool GivePresent(int no)
	{
		if (no >= this.m_saveData.boardList.Count)
		{
			return false;
		}
		BoardOrderEventSaveData.BoardInfo boardInfo = this.m_saveData.boardList[no];
		if (PlayerController.GetItemCount((ItemList)boardInfo.itemID) < boardInfo.itemCount)
		{
			Debug.LogError("Shortage Item... " + ItemNameCache.ToStringCache((ItemList)boardInfo.itemID));
			return false;
		}
		PlayerController.AddItemCount((ItemList)boardInfo.itemID, -boardInfo.itemCount);
		PlayerController.AddExperience(boardInfo.exp);
		PlayerController.AddDummyExperience(boardInfo.exp);
		PlayerController.AddMoney(boardInfo.coin, false, "GivePresent");
		PlayerController.AddDummyMoney(boardInfo.coin, true);
		boardInfo.isComplete = true;
		return true;
	}

	/// <summary>
	/// Only unlocked slots count: with unlockLevel 2, slots 0 and 1 being complete is enough.
	/// </summary>
	public bool IsOrderComplete()
	{
		for (int i = 0; i < this.m_saveData.unlockLevel; i++)
		{
			if (!this.m_saveData.boardList[i].isComplete)
			{
				return false;
			}
		}
		return true;
	}

	public void SkipTime()
	{
	}

	public void ResetOrder()
	{
	}

	/// <summary>
	/// At the cap this does nothing. Otherwise Lot(false) fills the newly unlocked slot and leaves
	/// the existing orders as they are. The event-coin bonus is then worked out again for the
	/// larger slot count.
	/// </summary>
	public void ExtendOrder()
	{
		if (this.m_saveData.unlockLevel >= this.m_maxOrderCount)
		{
			return;
		}
		this.m_saveData.unlockLevel++;
		this.Lot(false);
		this.UpdateEventCoinBonus();
	}

	public BoardOrderEventSaveData GetSaveData()
	{
		return this.m_saveData;
	}

	public void RecvCompleteBonus()
	{
	}

	/// <summary>
	/// unlockLevel starts at 1 and gains one for each extend entry whose count is 0: counts {0, 0,
	/// 5} give 3 unlocked slots.
	/// </summary>
	private void InitSaveData(int _eventID, int _eventType, int _maxCount)
	{
		this.m_saveData.unlockLevel = 1;
		foreach (BoardOrderEventModel.OrderExtend extend in this.m_eventData.extendList)
		{
			if (extend.count == 0)
			{
				this.m_saveData.unlockLevel++;
			}
		}
		this.m_saveData.eventID = _eventID;
		this.m_saveData.nextTime = 0f;
		for (int i = 0; i < _maxCount; i++)
		{
			this.m_saveData.boardList.Add(new BoardOrderEventSaveData.BoardInfo
			{
				coin = 0,
				exp = 0,
				eventCoin = 0,
				isComplete = false,
				itemCount = 0,
				itemID = -1
			});
		}
	}

	private void UpdateCompleteBonus()
	{
		// LotBonus returns null when no bonus is drawn, and then nothing is added.
		List<BoardOrderCompleteModel.ItemData> bonusItems = this.m_lottery.LotBonus();
		if (bonusItems != null)
		{
			foreach (BoardOrderCompleteModel.ItemData bonusItem in bonusItems)
			{
				this.m_saveData.bonusList.Add(new BoardOrderEventSaveData.CompleteBonus
				{
					itemID = bonusItem.itemID,
					itemCount = bonusItem.itemCount
				});
			}
		}
	}

	private void UpdateEventCoinBonus()
	{
		// The rate list is indexed by unlockLevel - 1, so it needs one entry per unlock level;
		// unlockLevel 3 reads index 2.
		float bonusRate = this.m_eventData.bonus.evCoinRateList.totalRate[this.m_saveData.unlockLevel - 1];
		// A rate of 0 or less leaves the previous bonusEventCoin unchanged.
		if (bonusRate > 0f)
		{
			int bonusCoin = 0;
			// Type 0 scales the unlocked slots' event coins: 40 + 60 at rate 0.5 gives 50. Any
			// other type uses the rate itself as a flat amount, truncated, so 120.7 gives 120.
			if (this.m_eventData.bonus.evCoinRateList.type == 0)
			{
				for (int i = 0; i < this.m_saveData.unlockLevel; i++)
				{
					bonusCoin += this.m_saveData.boardList[i].eventCoin;
				}
				bonusCoin = (int)((float)bonusCoin * bonusRate);
			}
			else
			{
				bonusCoin = (int)bonusRate;
			}
			this.m_saveData.bonusEventCoin = bonusCoin;
		}
	}
}
