using System;
using System.Collections.Generic;

/// <summary>
/// An order count event, as /parameter/get sends it (ORDER_COUNT_EVENT_LIST): the items whose
/// deliveries it counts and its seconds left.
/// </summary>
[Serializable]
public class OrderCountEventServerModel
{
	public int id;
	public List<int> orderItemIdList = new List<int>();
	public float remaining;
}
