using System.Collections.Generic;

/// <summary>
/// Reply of /ordercountevent/seteventparam: the order count events whose counts the server took
/// (eid), and how many of their presents the player already got.
/// </summary>
public class OrderCountEventRecvModel : BaseModel<OrderCountEventRecvModel>
{
	public class CountedEventRecvModel
	{
		public string eid;
		public int alreadyGotPresentNum;
	}

	public List<CountedEventRecvModel> countedEventList = new List<CountedEventRecvModel>();
}
