using System;
using System.Collections.Generic;

/// <summary>
/// The item-count events of the last /parameter/get (ServerParameterController), which
/// EventController reads when it starts.
/// </summary>
[Serializable]
public class ItemGetCountEventMasterServerTempModel
{
	public List<ItemGetCountEventMasterServerModel> EVENT_LISTPARTS = new List<ItemGetCountEventMasterServerModel>();

	/// <summary>
	/// Takes the server's list; none sent is an empty list.
	/// </summary>
	public void SetServerParameters(ServerParameterModel param = null, bool boot = false)
	{
		EVENT_LISTPARTS = param.ITEM_GET_COUNT_EVENT_LIST ?? new List<ItemGetCountEventMasterServerModel>();
	}
}
