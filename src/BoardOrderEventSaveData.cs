/*
 * Serializable save state for a board order event: the event model, its ID, unlock level and next
 * time, a bonus event-coin total, and two lists. One list holds per-board entries with item,
 * count, rewards and a completion flag, and the other holds completion bonus items.
 */
using System;
using System.Collections.Generic;

[Serializable]
public class BoardOrderEventSaveData {

	[Serializable]
	public class BoardInfo {
		public int itemID;
		public int itemCount;
		public int coin;
		public int exp;
		public int eventCoin;
		public bool isComplete;
	}

	[Serializable]
	public class CompleteBonus {
		public int itemID;
		public int itemCount;
	}

	public BoardOrderEventModel eventData;
	public int eventID;
	public int unlockLevel;
	public float nextTime;
	public int bonusEventCoin;
	public List<BoardInfo> boardList = new List<BoardInfo>();
	public List<CompleteBonus> bonusList = new List<CompleteBonus>();

}
