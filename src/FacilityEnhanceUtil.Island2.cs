using System.Collections.Generic;

/// <summary>
/// The rest of FacilityEnhanceUtil: the second island's order bonus.
/// </summary>
public static partial class FacilityEnhanceUtil
{
	/// <summary>
	/// The cat-coin bonus rate of a second-island order (OrderListIsland2 row): the NYANCOINUP rates
	/// of the facilities that make its items, added up.
	/// </summary>
	public static float GetIsland2OrderMagnification(int orderId)
	{
		OrderListIsland2.InnerClass order = GameController.sInstance.OrderListIsland2.Param[orderId];
		List<ItemList> items = new List<ItemList>();
		for (int i = 0, max = order.GetItemCount(); i < max; ++i)
		{
			items.Add(order.GetOrderItem(i));
		}
		return GetOrderMagnification(items, ABILITY.NYANCOINUP);
	}
}
