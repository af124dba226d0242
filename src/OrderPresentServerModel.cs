using System;
using System.Collections.Generic;

/// <summary>
/// A present of the order present event, as /parameter/get sends it (ORDER_PRESENT_RATE_PARAMS):
/// the item's name ("NONE" for a miss), how many, and its rate at each shop level.
/// </summary>
[Serializable]
public class OrderPresentServerModel
{
	public string ItemName = "NONE";
	public int Count;
	public List<float> Rate = new List<float>();
}
