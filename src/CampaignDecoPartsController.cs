/*
 * Switches decoration items between the SEASON and NONSEASON shop types by writing ShopType into
 * entries of the item list held by GameController.sInstance. Each entry is found by casting an
 * ItemList value to int and using it as the Param index. Fixed sets choose which items each switch
 * touches: the new-year sets are filled once in the static constructor, and the campaign set is
 * rebuilt from EventController. Each call simply overwrites whatever type an earlier call wrote.
 */
using UnityEngine;
using System.Collections.Generic;

public class CampaignDecoPartsController
{
	private static HashSet<ItemList> newYearDecoPartsTable = new HashSet<ItemList>();
	/// <summary>
	/// Subset of the eleven new-year items. Going to non-season moves all eleven, but going back to
	/// season restores only these three.
	/// </summary>
	private static HashSet<ItemList> newYearDecoPartsLeftTable = new HashSet<ItemList>();

	private static HashSet<ItemList> snoopyDecoPartsTable = new HashSet<ItemList>();
	private static HashSet<ItemList> funassyiDecopartsTable = new HashSet<ItemList>();
	/// <summary>
	/// Kept between calls, so a later update with no event list still applies the campaign flag to
	/// the items from the last list seen.
	/// </summary>
	private static HashSet<ItemList> m_EnableCampaingDecoparts = new HashSet<ItemList>();

	/// <summary>
	/// Runs once, before the first static member is used, so both new-year sets are filled before
	/// any switch reads them.
	/// </summary>
	static CampaignDecoPartsController()
	{
		// ニューイヤーデコパーツリスト
		newYearDecoPartsTable.Add (ItemList.FUJISAN);
		newYearDecoPartsTable.Add (ItemList.SHRINE);
		newYearDecoPartsTable.Add (ItemList.TURRET2);
		newYearDecoPartsTable.Add (ItemList.KADOMATSU);
		newYearDecoPartsTable.Add (ItemList.STUFFEDSHEEP);
		newYearDecoPartsTable.Add (ItemList.MORTARANDMALLET2);
		newYearDecoPartsTable.Add (ItemList.REDANDWHITECURTAIN);
		newYearDecoPartsTable.Add (ItemList.KOTATSU);
		newYearDecoPartsTable.Add (ItemList.TATAMI);
		newYearDecoPartsTable.Add (ItemList.TATAMI2);
		newYearDecoPartsTable.Add (ItemList.ROUNDRICECAKE);

		newYearDecoPartsLeftTable.Add (ItemList.FUJISAN);
		newYearDecoPartsLeftTable.Add (ItemList.TATAMI);
		newYearDecoPartsLeftTable.Add (ItemList.TATAMI2);
	}

	// スヌーピーデコパーツリスト
	public static HashSet<ItemList> SnoopyDecoPartsTable
	{
		get { return snoopyDecoPartsTable; }
	}

	// フナッシーデコパーツリスト
	public static HashSet<ItemList> FunassyiDecoPartsTable
	{
		get { return funassyiDecopartsTable; }
	}

	// キャンペーンデコパーツリスト
	public static HashSet<ItemList> CampaingDecoPartsTable
	{
		// Returns the live set. UpdateShopTypeCampaingDecoparts may replace it, so a reference
		// held by a caller can go out of date.
		get { return m_EnableCampaingDecoparts; }
	}

	// ニューイヤーデコパーツをシーズン装備に戻す
	public static void NewYearDecoPartsToSeason()
	{
		ItemListParam itemList = GameController.sInstance.m_ItemList;

		foreach( ItemList itemIndex in newYearDecoPartsLeftTable )
		{
			// The enum value is used as the array index, so it must lie within the bounds of
			// Param.
			itemList.Param[(int)itemIndex].ShopType = ShopType.SEASON;
		}		
	}

	// ニューイヤーデコパーツをシーズン装備でなくする
	public static void NewYearDecoPartsToNonSeason()
	{
		ItemListParam itemList = GameController.sInstance.m_ItemList;

		foreach( ItemList itemIndex in newYearDecoPartsTable )
		{
			itemList.Param[(int)itemIndex].ShopType = ShopType.NONSEASON;
		}		
	}

	// スヌーピーデコパーツをシーズン装備に戻す
	public static void SnoopyDecoPartsToSeason()
	{
		ItemListParam itemList = GameController.sInstance.m_ItemList;

		foreach( ItemList itemIndex in snoopyDecoPartsTable )
		{
			itemList.Param[(int)itemIndex].ShopType = ShopType.SEASON;
		}		
	}

	// スヌーピーデコパーツをシーズン装備でなくする
	public static void SnoopyDecoPartsToNonSeason()
	{
		ItemListParam itemList = GameController.sInstance.m_ItemList;

		foreach( ItemList itemIndex in snoopyDecoPartsTable )
		{
			itemList.Param[(int)itemIndex].ShopType = ShopType.NONSEASON;
		}		
	}

	// フナッシーデコパーツをシーズン装備に戻す
	public static void FunassyiDecoPartsToSeason()
	{
		ItemListParam itemList = GameController.sInstance.m_ItemList;

		foreach( ItemList itemIndex in funassyiDecopartsTable )
		{
			itemList.Param[(int)itemIndex].ShopType = ShopType.SEASON;
		}		
	}

	// フナッシーデコパーツをシーズン装備でなくする
	public static void FunassyiDecoPartsToNonSeason()
	{
		ItemListParam itemList = GameController.sInstance.m_ItemList;

		foreach( ItemList itemIndex in funassyiDecopartsTable )
		{
			itemList.Param[(int)itemIndex].ShopType = ShopType.NONSEASON;
		}		
	}

	/// <summary>
	/// itemId is used as the Param index without a check. isSeason true gives SEASON, and false
	/// gives NONSEASON.
	/// </summary>
	public static void ShopDecoPartsUpdate(int itemId, bool isSeason)
	{
		ItemListParam itemList = GameController.sInstance.m_ItemList;

		if (isSeason) {
			itemList.Param [itemId].ShopType = ShopType.SEASON;
		} else {
			itemList.Param [itemId].ShopType = ShopType.NONSEASON;
		}
	}

	public static void SaveDataCheck()
	{
	}

	public static void CheckSnoopyDecoparts()
	{
	}

	public static void CheckFunassyiDecoparts()
	{
	}

	public static void UpdateShopTypeCampaingDecoparts()
	{
		// Returns early only when there is neither a new list nor a remembered set.
		if ((EventController.CAMPAIGN_DECOPARTS_ITEM_LIST == null) && (m_EnableCampaingDecoparts.Count == 0))
		{
			return;
		}

		ItemListParam itemList = GameController.sInstance.m_ItemList;

		if (EventController.CAMPAIGN_DECOPARTS_ITEM_LIST != null)
		{
			// A new set replaces the old one, so items dropped from the event list are no longer
			// switched and keep their last type.
			m_EnableCampaingDecoparts = new HashSet<ItemList> ();

			foreach (ShopDecoPartsModel item in EventController.CAMPAIGN_DECOPARTS_ITEM_LIST)
			{
				ItemList itemIndex = (ItemList)item.id;
				m_EnableCampaingDecoparts.Add(itemIndex);
			}
		}

		foreach (ItemList itemIndex in m_EnableCampaingDecoparts)
		{
			// For example, for ids 5 and 9 with the flag false, Param[5] and Param[9] both become
			// NONSEASON.
			if (EventController.IS_ACTIVE_CAMPAIGN_DECOPARTS) {
				itemList.Param [(int)itemIndex].ShopType = ShopType.SEASON;
			} else {
				itemList.Param [(int)itemIndex].ShopType = ShopType.NONSEASON;
			}
		}
	}
}
