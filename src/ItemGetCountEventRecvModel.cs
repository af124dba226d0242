using System.Collections.Generic;

/// <summary>
/// Reply of /itemgetcountevent/seteventparam: for each event whose counts were taken, the presents
/// it newly put in the present box and whether a goal was reached.
/// </summary>
public class ItemGetCountEventRecvModel : BaseModel<ItemGetCountEventRecvModel>
{
	public class RecvDetailModel
	{
		public string eventId;
		public int newPresentCount;
		public bool hasAchieved;
	}

	public List<RecvDetailModel> recevedList = new List<RecvDetailModel>();
}
