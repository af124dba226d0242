/*
 * Classifies ItemList values, either by fixed sets or by the ShopType in GameController's item
 * parameters. It also routes granted items to the matching PlayerController store. AddItem relies
 * on IsDecopart to choose between box items and counted items.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public static class ItemUtility
{
	/// <summary>
	/// Shop types that IsDecopart counts as decoparts.
	/// </summary>
	private static HashSet<ShopType> m_DecopartsShopType = new HashSet<ShopType>
	{
		ShopType.DECORATION,
		ShopType.SEASON,
		ShopType.NONSEASON
	};

	private static HashSet<ItemList> m_AnimalItem = new HashSet<ItemList>
	{
		ItemList.BEE,
		ItemList.CHICKEN,
		ItemList.COW,
		ItemList.PIG
	};

	private static HashSet<ItemList> m_AnimalFrameItem = new HashSet<ItemList>
	{
		ItemList.APIARY,
		ItemList.CHICKENCOOP,
		ItemList.COWPASTURE,
		ItemList.PIGPEN
	};

	private static HashSet<ItemList> m_TreeItem = new HashSet<ItemList>
	{
		ItemList.BANANATREE,
		ItemList.APPLETREE,
		ItemList.CACAOTREE,
		ItemList.COCONUTTREE,
		ItemList.PEARTREE,
		ItemList.ALMONDTREE
	};

	/// <summary>
	/// Shop types that IsShopTypeDecoparts tests against directly.
	/// </summary>
	private static HashSet<ShopType> m_ShopTypeDecoparts = new HashSet<ShopType>
	{
		ShopType.DECORATION,
		ShopType.SEASON,
		ShopType.NONSEASON
	};

	private static HashSet<ItemList> m_EventItem = new HashSet<ItemList>
	{
		ItemList.NYANOVAL,
		ItemList.FISHBAIT14
	};

	public static ItemList GetItemListById(int itemId)
	{
		// Unknown ids map to NONE rather than null.
		ItemListParam.InnerClass itemParamByObjectId = GameController.GetItemParamByObjectId(itemId);
		if (itemParamByObjectId == null)
		{
			return ItemList.NONE;
		}
		return itemParamByObjectId.ObjectName;
	}

	public static void AddItem(ItemList item, int count)
	{
		// Coins and cat coins go to currency, decoparts go to the box list, and anything else goes
		// to item counts. An item with no parameters logs an error in IsDecopart and falls through
		// to AddItemCount.
		switch (item)
		{
		case ItemList.COIN:
			PlayerController.AddMoney(count, false, "ItemUtility::AddItem");
			break;
		case ItemList.CATCOIN:
			PlayerController.AddCatCoin(count, "specialPresent");
			break;
		default:
			if (IsDecopart(item))
			{
				PlayerController.AddBoxItemList(item, count);
			}
			else
			{
				PlayerController.AddItemCount(item, count);
			}
			break;
		}
	}

	public static bool IsDecopart(ItemList item)
	{
		ItemListParam.InnerClass itemParam = GameController.GetItemParam(item);
		// Unknown items log an error and count as not decopart.
		if (itemParam == null)
		{
			Debug.LogError("Invalid Item");
			return false;
		}
		return m_DecopartsShopType.Contains(itemParam.ShopType);
	}

	public static bool IsCustomDecopart(ItemList item)
	{
		ItemListParam.InnerClass itemParam = GameController.GetItemParam(item);
		if (itemParam == null)
		{
			Debug.LogError("Invalid Item");
			return false;
		}
		// Only CDP_MAIN counts here; the decopart shop types do not.
		return itemParam.ShopType == ShopType.CDP_MAIN;
	}

	public static bool IsAnimalAllItem(ItemList item)
	{
		// True for members of either the animal set or the frame set.
		return m_AnimalItem.Contains(item) || m_AnimalFrameItem.Contains(item);
	}

	public static bool IsAnimalItem(ItemList item)
	{
		return m_AnimalItem.Contains(item);
	}

	public static bool IsAnimalFrameItem(ItemList item)
	{
		return m_AnimalFrameItem.Contains(item);
	}

	public static bool IsTreeItem(ItemList item)
	{
		return m_TreeItem.Contains(item);
	}

	public static bool IsShopTypeDecoparts(ShopType type)
	{
		return m_ShopTypeDecoparts.Contains(type);
	}

	public static bool IsEventItem(ItemList item)
	{
		return m_EventItem.Contains(item);
	}

	public static bool IsAccessories(ItemList item)
	{
		// Scans the whole parameter table on each call. Returns true if any entry for the item has
		// either accessory shop type, and false for unknown items without logging an error.
		return GameController.sInstance.m_ItemList.Param.Any((ItemListParam.InnerClass c) => c.ObjectName == item && (c.ShopType == ShopType.ACCESSORIES_BUYABLE || c.ShopType == ShopType.ACCESSORIES_NONBUYABLE));
	}

	public static bool IsSecondIslandCatShop(ItemList item)
	{
		// True for exactly the four CATSHOP2 colours.
		if (item != ItemList.CATSHOP2_RED && item != ItemList.CATSHOP2_PINK && item != ItemList.CATSHOP2_GREEN)
		{
			return item == ItemList.CATSHOP2_BLUE;
		}
		return true;
	}
}
