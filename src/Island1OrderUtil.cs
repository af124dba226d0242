using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The first island's order lottery (OrderList rows, indexed by order id): a plain order for the
/// player's level, a fishing order for the fishing level while fewer fishing-order visitors than
/// the fishing limit are in line, or a flower-bed order for the player's level once flower beds
/// are open and no flower-bed order is in line. An event's order (EventId) brings that event's
/// items as presents. GenerateOrderHash fingerprints an order's row.
/// </summary>
public class Island1OrderUtil
{
	private static Island1OrderUtil s_Instance;

	public static Island1OrderUtil sInstance
	{
		get
		{
			if (s_Instance == null)
			{
				s_Instance = new Island1OrderUtil();
			}
			return s_Instance;
		}
	}

	private static OrderList Orders
	{
		get { return GameController.sInstance.m_OrderList; }
	}

	/// <summary>A hash of everything the order row holds (FNV-1a over its fields).</summary>
	public static ulong GenerateOrderHash(OrderList.InnerClass order)
	{
		ulong hash = 14695981039346656037UL;
		int[] fields = new int[]
		{
			order.OrderId, order.OrderMinLevel, order.OrderMaxLevel, order.OrderFishMinLevel, order.OrderFishMaxLevel,
			order.OrderFlowerBedMinLevel, order.OrderFlowerBedMaxLevel, order.EventId, order.ExperiencePoint, order.Money,
			(int)order.Order_0, (int)order.Order_1, (int)order.Order_2, order.OrderCount_0, order.OrderCount_1, order.OrderCount_2,
			order.Difficulty,
		};
		foreach (int field in fields)
		{
			for (int shift = 0; shift < 32; shift += 8)
			{
				hash ^= (ulong)((field >> shift) & 0xff);
				hash *= 1099511628211UL;
			}
		}
		return hash;
	}

	/// <summary>A plain order (not a fishing, flower-bed or event order) for the player's level.</summary>
	public int GetOrderId()
	{
		int level = PlayerController.GetLevel();
		return _Lot(order => order.OrderFishMinLevel <= 0 && order.OrderFlowerBedMinLevel <= 0 && order.EventId == 0
			&& order.OrderMinLevel <= level && level <= order.OrderMaxLevel);
	}

	/// <summary>The next visitor brings a fishing order.</summary>
	public bool IsFishingOrder()
	{
		FishingController fishing = FishingController.sInstance;
		if (fishing == null || !fishing.IsUnlockFishOrder() || ShopLineManager.sInstance == null)
		{
			return false;
		}
		int count = 0;
		foreach (OrderIsland1CatManager cat in ShopLineManager.sInstance.m_VisitCats)
		{
			if (cat.m_IsFishOrder)
			{
				count++;
			}
		}
		return count < FishingController.GetFishingOrderLimit() && _HasOrder(_IsFishOrderForLevel);
	}

	public int GetFishOrderId()
	{
		return _Lot(_IsFishOrderForLevel);
	}

	/// <summary>The next visitor brings a flower-bed order.</summary>
	public bool IsFlowerBedOrder()
	{
		if (!TutorialController.IsTutorialEnd("LetsFlower") || ShopLineManager.sInstance == null)
		{
			return false;
		}
		foreach (OrderIsland1CatManager cat in ShopLineManager.sInstance.m_VisitCats)
		{
			if (cat.m_IsFlowerOrder)
			{
				return false;
			}
		}
		return _HasOrder(_IsFlowerBedOrderForLevel);
	}

	public int GetReceptionFlowerBedOrderId()
	{
		return _Lot(_IsFlowerBedOrderForLevel);
	}

	/// <summary>An event's order: its presents are drawn from that event's items only.</summary>
	public bool IsRareItemOrderId(int orderId)
	{
		return Orders.Param[orderId].EventId != 0 && GetRareItemPresents(orderId).Count > 0;
	}

	/// <summary>The present rates of the items of the order's event.</summary>
	public List<SpecialPresentRateParam.InnerClass> GetRareItemPresents(int orderId)
	{
		List<SpecialPresentRateParam.InnerClass> presents = new List<SpecialPresentRateParam.InnerClass>();
		int eventId = Orders.Param[orderId].EventId;
		foreach (SpecialPresentRateParam.InnerClass param in OrderPresentSettings.I.SPECIAL_PRESENT_RATE_PARAMS)
		{
			ItemListParam.InnerClass item = GameController.GetItemParam(param.ItemName);
			if (item != null && item.EventId == eventId)
			{
				presents.Add(param);
			}
		}
		return presents;
	}

	private static bool _IsFishOrderForLevel(OrderList.InnerClass order)
	{
		int level = FishingController.GetLevel();
		return order.OrderFishMinLevel > 0 && order.OrderFishMinLevel <= level && level <= order.OrderFishMaxLevel;
	}

	private static bool _IsFlowerBedOrderForLevel(OrderList.InnerClass order)
	{
		int level = PlayerController.GetLevel();
		return order.OrderFlowerBedMinLevel > 0 && order.OrderFlowerBedMinLevel <= level && level <= order.OrderFlowerBedMaxLevel;
	}

	private static bool _HasOrder(System.Predicate<OrderList.InnerClass> match)
	{
		foreach (OrderList.InnerClass order in Orders.Param)
		{
			if (match(order))
			{
				return true;
			}
		}
		return false;
	}

	/// <summary>One of the matching orders at random; the first order when none matches.</summary>
	private static int _Lot(System.Predicate<OrderList.InnerClass> match)
	{
		List<int> candidates = new List<int>();
		OrderList.InnerClass[] orders = Orders.Param;
		for (int i = 0; i < orders.Length; i++)
		{
			if (match(orders[i]))
			{
				candidates.Add(i);
			}
		}
		if (candidates.Count == 0)
		{
			return 0;
		}
		return candidates[Random.Range(0, candidates.Count)];
	}
}
