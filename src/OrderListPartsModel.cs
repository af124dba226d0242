using System;

/// <summary>
/// A row of the first island's order list that the server changes (/parameter/get ORDER_LISTPARTS):
/// the order's id and its values under OrderList's names (items as their numbers, -1 for none).
/// OrderListUtil.UpdateOrderList writes it over the shipped row.
/// </summary>
[Serializable]
public class OrderListPartsModel
{
	public int OrderId;
	public int OrderMinLevel;
	public int OrderMaxLevel;
	public int OrderFishMinLevel;
	public int OrderFishMaxLevel;
	public int OrderFlowerBedMinLevel;
	public int OrderFlowerBedMaxLevel;
	public int EventId;
	public int ExperiencePoint;
	public int Money;
	public int Order_0 = -1;
	public int Order_1 = -1;
	public int Order_2 = -1;
	public int OrderCount_0;
	public int OrderCount_1;
	public int OrderCount_2;
	public int Difficulty;
}
