using System;
using System.Collections.Generic;

/// <summary>
/// The order list parts received with the server parameters at boot (ServerParameterController),
/// kept until EventController hands them to the order list.
/// </summary>
[Serializable]
public class OrderListCSVModel
{
	public List<OrderListPartsModel> ORDER_LISTPARTS;

	public void SetServerParameters(ServerParameterModel param)
	{
		if (param != null)
		{
			ORDER_LISTPARTS = param.ORDER_LISTPARTS;
		}
	}
}
