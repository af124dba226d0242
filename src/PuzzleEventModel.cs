using System;
using System.Collections.Generic;
using Drarivan;

/// <summary>
/// The puzzle event as the server sends it (ServerParameterModel.puzzleEvent): the bonus drops that
/// give puzzle pieces while their time lasts (BonusItemController), the puzzles it unlocks, and the
/// ids of the puzzles of the running event.
/// </summary>
[Serializable]
public class PuzzleEventModel
{
	/// <summary>
	/// One drop: where it drops (BonusItemController.DropType), the item, how many, its chance and
	/// the item it drops from (NONE for any).
	/// </summary>
	[Serializable]
	public class Condition
	{
		public int dropType;
		public ItemList itemID;
		public int count;
		public float prob;
		public ItemList subType = ItemList.NONE;
	}

	/// <summary>
	/// Bonus drops that last remainingTime seconds (counted down by EventController).
	/// </summary>
	[Serializable]
	public class BonusItem
	{
		[SerializableField("remainingTime"), Optional]
		public float m_remainingTime;
		[SerializableField("conditionList"), Optional]
		public List<Condition> conditionList = new List<Condition>();

		public float remainingTime
		{
			get { return m_remainingTime; }
		}
	}

	public List<BonusItem> bonusItemList = new List<BonusItem>();
	public List<int> puzzleUnlockList = new List<int>();
	public List<int> nowEventIDs = new List<int>();
}
