using System.Collections.Generic;

/// <summary>
/// Applies the server's changes of the first island's order list (EventController, from the server
/// parameters): each part overwrites the order row of its id; a part for an order the list does
/// not hold is left out.
/// </summary>
public static class OrderListUtil
{
	public static void UpdateOrderList(List<OrderListPartsModel> parts)
	{
		OrderList orderList = GameController.sInstance.m_OrderList;
		if (parts == null || orderList == null || orderList.Param == null)
		{
			return;
		}
		foreach (OrderListPartsModel part in parts)
		{
			foreach (OrderList.InnerClass order in orderList.Param)
			{
				if (order.OrderId != part.OrderId)
				{
					continue;
				}
				order.OrderMinLevel = (short)part.OrderMinLevel;
				order.OrderMaxLevel = (short)part.OrderMaxLevel;
				order.OrderFishMinLevel = (short)part.OrderFishMinLevel;
				order.OrderFishMaxLevel = (short)part.OrderFishMaxLevel;
				order.OrderFlowerBedMinLevel = (short)part.OrderFlowerBedMinLevel;
				order.OrderFlowerBedMaxLevel = (short)part.OrderFlowerBedMaxLevel;
				order.EventId = (short)part.EventId;
				order.ExperiencePoint = part.ExperiencePoint;
				order.Money = part.Money;
				order.Order_0 = (ItemList)part.Order_0;
				order.Order_1 = (ItemList)part.Order_1;
				order.Order_2 = (ItemList)part.Order_2;
				order.OrderCount_0 = (sbyte)part.OrderCount_0;
				order.OrderCount_1 = (sbyte)part.OrderCount_1;
				order.OrderCount_2 = (sbyte)part.OrderCount_2;
				order.Difficulty = part.Difficulty;
				break;
			}
		}
	}
}
