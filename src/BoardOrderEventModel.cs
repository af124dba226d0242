using System;
using System.Collections.Generic;

/// <summary>
/// One event order board, as /parameter/get sends it (boardOrderEvent): the event, how long a board
/// lasts (termSec) and the event's time left, the items that can be ordered and what they pay
/// (item), the bonus for completing a board (bonus), the event coins a coin of sale price is worth
/// (coinToEventRate), and what each further board slot costs to open (extendList, one per level).
/// </summary>
[Serializable]
public class BoardOrderEventModel
{
	[Serializable]
	public class OrderExtend
	{
		/// <summary>Event coins the slot costs (0: open from the start).</summary>
		public int count;
	}

	public int eventID;
	public int eventType;
	public float termSec;
	public float remaining;
	public float coinToEventRate;
	public List<OrderExtend> extendList = new List<OrderExtend>();
	public BoardOrderItemModel item = new BoardOrderItemModel();
	public BoardOrderCompleteModel bonus = new BoardOrderCompleteModel();
}
