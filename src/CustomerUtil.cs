using UnityEngine;

/// <summary>
/// What a second-island customer's order brings: the cat coins it pays (drawn in the order's
/// range) and the words the customer says with it (one of its SerifKey at random).
/// </summary>
public static class CustomerUtil
{
	public static int LotNyanCoinCount(Customer.CUSTOMER_ID customerId, int orderId)
	{
		OrderListIsland2.InnerClass order = GameController.sInstance.OrderListIsland2.GetParam(orderId);
		if (order == null)
		{
			return 0;
		}
		return Random.Range(order.NyanCoinMin, Mathf.Max(order.NyanCoinMin, order.NyanCoinMax) + 1);
	}

	/// <summary>A GameString key; empty when the customer has nothing to say.</summary>
	public static string GetRandomSerif(Customer.CUSTOMER_ID customerId, int orderId)
	{
		CustomerCatSetting.InnerClass config = GameController.sInstance.CustomerCatSetting.GetParam(customerId);
		if (config == null || config.SerifKey == null || config.SerifKey.Length == 0)
		{
			return string.Empty;
		}
		return config.SerifKey[Random.Range(0, config.SerifKey.Length)];
	}
}
