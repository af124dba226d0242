/*
 * Serializable record of order count totals. OrderCountEventController matches eid against event
 * ids and adds counts into c.
 */
using Drarivan;
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class OrderCountEventModel
{
	public List<OrderCountEvent> OrderCountEventList = new List<OrderCountEvent>();

	[Serializable]
	public class OrderCountEvent
	{
		public int eid;
		public int c;
	}
}
