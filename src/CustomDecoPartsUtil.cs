/*
 * Holds static helpers for custom deco items. Part info and total prices are cached per item after
 * their first lookup. Inventory counts are read fresh on every call. The list of all CDP_MAIN
 * items is built once from the item table.
 */
using System.Collections.Generic;
using System.Linq;
using Drarivan.Models;
using UnityEngine;

public static class CustomDecoPartsUtil
{
	private static System.Collections.Generic.Dictionary<ItemList, CustomDecoPartsInfo> m_CachedInfo;

	public static CustomDecoPartsInfo GetCustomDecoPartsInfo(ItemList item)
	{
		if (m_CachedInfo == null)
		{
			m_CachedInfo = new Dictionary<ItemList, CustomDecoPartsInfo>();
		}

		CustomDecoPartsInfo info = null;
		if (!m_CachedInfo.TryGetValue(item, out info))
		{
			// Reads the info component from the item's prefab and caches the result, even when the
			// component is missing.
			info =GameController.sInstance.GetItemPrefab(item.ToStringCache()).GetComponent<CustomDecoPartsInfo>();
			m_CachedInfo.Add(item, info);
		}

		return info;
	}

	private static System.Collections.Generic.Dictionary<ItemList, int> m_CachedPrice;
	public static int GetTotalPrice(ItemList item)
	{
		if (m_CachedPrice == null)
		{
			m_CachedPrice = new Dictionary<ItemList, int>();
		}
		int totalNecessaryRuby = 0;
		if (!m_CachedPrice.TryGetValue(item, out totalNecessaryRuby))
		{
			var customDecoPartsInfo = GetCustomDecoPartsInfo(item);

			// Sums the ruby price of the first part in each genre. For example, first parts priced
			// 10 and 25 give 35. The sum is cached per item.
			for (int i = 0; i < customDecoPartsInfo.GetGenreList().Count; ++i)
			{
				totalNecessaryRuby += GameController.GetRubyPriceAfterFixed( GameController.GetItemNameByName( customDecoPartsInfo.GetGenre(i).objects[0]));

			}
			m_CachedPrice.Add(item, totalNecessaryRuby);

		}

		return totalNecessaryRuby;
	}

	public static int GetShopItemCount(ItemList item)
    {
		int minCount = int.MaxValue;
        var info = GameController.sInstance.GetItemPrefab( item.ToString()).GetComponent<CustomDecoPartsInfo>();

        for (int i = 0; i < info.GetGenreList().Count; ++i)
        {
            int count = 0;

            // Counts every owned part in this genre. The minimum over all genres is the number of
            // complete sets, so owning 3+1 parts in one genre and 2 in another gives 2. An item
            // with no genres returns int.MaxValue.
            for (int j = 0; j < info.GetGenre(i).objects.Count(); ++j)
            {
				count += PlayerController.GetItemCount( GameController.GetItemNameByName( info.GetGenre(i).objects[j]));
            }

            minCount = Mathf.Min(minCount, count);
        }

        return minCount;
    }

	// ショップに飾りが売ってるかどうか(相性が合うかどうか)
	public static bool IsSell(ItemList item, ItemList parts)
	{
		List<StoreBuildingCategoryItemPartModel> itemPartList = ShopData.GetItemPartModel(item);
		if (itemPartList == null)
		{
			return false;
		}

		for (int itemIdx = 0; itemIdx < itemPartList.Count; ++itemIdx)
		{
			// True when the shop's part list for this item contains the given part.
			if (itemPartList[itemIdx].item == parts)
			{
				return true;
			}
		}

		return false;
	}

	private static List<ItemList> m_CachedCustomDecoparts = null;
	public static List<ItemList> GetCDPMain()
	{
		// Built once from the item table. Items added to the table later are not picked up.
		if (m_CachedCustomDecoparts == null)
		{
			m_CachedCustomDecoparts = new List<ItemList>();

			var itemlist = GameController.sInstance.m_ItemList.Param;
			for (int i = 0, ii = itemlist.Length; i < ii; ++i)
			{
				if (itemlist[i].ShopType == ShopType.CDP_MAIN)
				{
					m_CachedCustomDecoparts.Add(itemlist[i].ObjectName);
				}
			}
		}

		return m_CachedCustomDecoparts;
	}

	// 家具とそのサブパーツの在庫があるものを返す
	public static List<KeyValuePair<ItemList, int>> GetInBoxCDP()
	{
		var result = new List<KeyValuePair<ItemList, int>>();
		var cdp = GetCDPMain();
		for (int i = 0, ii = cdp.Count; i < ii; ++i)
		{
			int shopItemCount = GetShopItemCount(cdp[i]);
			// Only main items that can form at least one complete set are listed, each paired with
			// its set count.
			if (shopItemCount > 0)
			{
				result.Add(new KeyValuePair<ItemList, int>(cdp[i], shopItemCount));
			}
		}

		return result;
	}
}
