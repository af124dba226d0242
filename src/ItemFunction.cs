using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Questions about one item, answered from its row in the item table.
/// </summary>
public static class ItemFunction
{
	/// <summary>木から採れる果物</summary>
	private static readonly HashSet<ItemList> s_FruitItems = new HashSet<ItemList>
	{
		ItemList.BANANA,
		ItemList.APPLE,
		ItemList.CACAO,
		ItemList.COCONUT,
		ItemList.ALMOND,
		ItemList.PEAR,
	};

	/// <summary>
	/// The item's row, or null for NONE and unknown items.
	/// </summary>
	public static ItemListParam.InnerClass GetItem(ItemList item)
	{
		return GameController.GetItemParam(item);
	}

	public static bool CheckShopType(ItemList item, ShopType type)
	{
		ItemListParam.InnerClass param = GetItem(item);
		return param != null && param.ShopType == type;
	}

	public static bool IsFishItem(ItemList item)
	{
		return CheckShopType(item, ShopType.FISH);
	}

	public static bool IsFruitItem(ItemList item)
	{
		return s_FruitItems.Contains(item);
	}

	/// <summary>
	/// Bought with premium currency (the item has a ruby price).
	/// </summary>
	public static bool IsRubyItem(ItemList item)
	{
		ItemListParam.InnerClass param = GetItem(item);
		return param != null && param.Ruby > 0;
	}

	/// <summary>
	/// Bought with an event's coins: the item belongs to a coin event.
	/// </summary>
	public static bool IsEventCurrencyItem(ItemList item)
	{
		return CynolorEventCurrency.IsJalrizoCoin(GetEventID(item));
	}

	public static EventArgument.EEventType GetEventID(ItemList item)
	{
		ItemListParam.InnerClass param = GetItem(item);
		if (param == null)
		{
			return EventArgument.EEventType.EET_None;
		}
		return (EventArgument.EEventType)param.EventId;
	}

	/// <summary>
	/// The item's display name (its name is its string key).
	/// </summary>
	public static string GetItemName(ItemList item)
	{
		return GameString.GetString(ItemNameCache.ToStringCache(item));
	}

	public static int GetItemObjectID(ItemList item)
	{
		return CommonFunction.GetItemObjectID(GameController.sInstance.m_ItemList, item);
	}

	/// <summary>
	/// The item key the server's shopping bonus knows the purchase by; null for an unknown item.
	/// </summary>
	public static string GetShoppingBonusKey(ItemList item)
	{
		ItemListParam.InnerClass param = GetItem(item);
		if (param == null)
		{
			return null;
		}
		return ItemNameCache.ToStringCache(param.ObjectName);
	}

	/// <summary>
	/// The object keeps its facing when placed: tiles, and pieces that join their neighbours.
	/// </summary>
	public static bool IsNotInvertedItem(ItemList item, GameObject target)
	{
		ItemListParam.InnerClass param = GetItem(item);
		if (param != null && (param.OptionIconType & ShopOptionIconType.TILE) != ShopOptionIconType.NONE)
		{
			return true;
		}
		return target != null && target.GetComponent<DecoPartConnect>() != null;
	}
}
