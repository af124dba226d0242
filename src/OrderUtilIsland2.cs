using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The second island's order lottery: which order a customer places (one of the OrderListIsland2
/// rows open to it at the player's level) and the presents that come with it (drawn from the
/// present rates, by the cruise ship's level).
/// </summary>
public class OrderUtilIsland2
{
	/// <summary>Presents an order brings at most.</summary>
	private const int SPECIAL_ITEM_MAX_COUNT = 2;

	private static OrderUtilIsland2 s_Instance;

	public static OrderUtilIsland2 sInstance
	{
		get
		{
			if (s_Instance == null)
			{
				s_Instance = new OrderUtilIsland2();
			}
			return s_Instance;
		}
	}

	/// <summary>
	/// An order for the customer: one of its own or anyone's whose level range holds the player's
	/// level; failing that any of its own or anyone's; 0 when the table has none.
	/// </summary>
	public int GetOrderId(Customer.CUSTOMER_ID customerId)
	{
		OrderListIsland2 orderList = GameController.sInstance.OrderListIsland2;
		if (orderList == null || orderList.Param == null)
		{
			return 0;
		}
		int level = PlayerController.GetLevel();
		List<int> inLevel = new List<int>();
		List<int> forCustomer = new List<int>();
		for (int i = 0; i < orderList.Param.Length; i++)
		{
			OrderListIsland2.InnerClass order = orderList.Param[i];
			if (order.CustomerId != -1 && order.CustomerId != (int)customerId)
			{
				continue;
			}
			forCustomer.Add(i);
			if (order.OrderMinLevel <= level && level <= order.OrderMaxLevel)
			{
				inLevel.Add(i);
			}
		}
		List<int> candidates = (inLevel.Count > 0) ? inLevel : forCustomer;
		if (candidates.Count == 0)
		{
			return 0;
		}
		return candidates[Random.Range(0, candidates.Count)];
	}

	/// <summary>
	/// Draws the order's presents: up to two different items, each by its rate at the cruise ship's
	/// level; a locked item counts as a miss.
	/// </summary>
	public void SetOrderPresentItem(OrderShopModel.CustomerData data)
	{
		if (GameController.sInstance.m_SpecialPresentRateList == null || GameController.sInstance.m_SpecialPresentRateList.Param == null)
		{
			return;
		}
		int level = Mathf.Max(0, (int)MapController.GetCruiseShipLevel(0));
		List<SpecialPresentRateParam.InnerClass> candidates = new List<SpecialPresentRateParam.InnerClass>();
		foreach (SpecialPresentRateParam.InnerClass param in OrderPresentSettings.I.SPECIAL_PRESENT_RATE_PARAMS)
		{
			ItemListParam.InnerClass item = GameController.GetItemParam(param.ItemName);
			bool unlocked = param.ItemName != ItemList.NONE && item != null
				&& FunctionController.I.IsFunctionUnlocked(item.FunctionType)
				&& item.UnLockLevel <= PlayerController.GetLevel();
			candidates.Add(new SpecialPresentRateParam.InnerClass(unlocked ? param.ItemName : ItemList.NONE, param.Count, param.Rate));
		}

		while (data.SpecialItems.Count < SPECIAL_ITEM_MAX_COUNT && candidates.Count > 0)
		{
			float total = 0f;
			foreach (SpecialPresentRateParam.InnerClass param in candidates)
			{
				total += _GetRate(param, level);
			}
			float draw = Random.Range(0f, total);
			SpecialPresentRateParam.InnerClass hit = null;
			foreach (SpecialPresentRateParam.InnerClass param in candidates)
			{
				draw -= _GetRate(param, level);
				if (draw <= 0f)
				{
					hit = param;
					break;
				}
			}
			if (hit == null || hit.ItemName == ItemList.NONE)
			{
				break;
			}
			data.SpecialItems.Add(new OrderShopModel.SpecialPresent { ItemId = (int)hit.ItemName, ItemCount = hit.Count });
			candidates.RemoveAll(c => c.ItemName == hit.ItemName);
		}
	}

	/// <summary>The rate at the level; past the end of the list, its last rate.</summary>
	private static float _GetRate(SpecialPresentRateParam.InnerClass param, int level)
	{
		if (param.Rate == null || param.Rate.Count == 0)
		{
			return 0f;
		}
		return param.Rate[Mathf.Min(level, param.Rate.Count - 1)];
	}
}
