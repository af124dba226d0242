using System;
using System.Collections.Generic;

/// <summary>
/// An item-count event as the server sends it (ServerParameterModel.ITEM_GET_COUNT_EVENT_LIST): the
/// object ids of the items it counts and the seconds left (counted down by EventController).
/// </summary>
[Serializable]
public class ItemGetCountEventMasterServerModel
{
	public int eventId;
	public float remaining;
	public List<int> targetItems = new List<int>();

	/// <summary>
	/// Whether items still count (time is left).
	/// </summary>
	public bool IsTimeEnable()
	{
		return 0f < remaining;
	}
}
