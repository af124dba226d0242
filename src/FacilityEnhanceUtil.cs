using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Enhancement of the processing facilities (bought at the facility enhancer): each facility has the
/// abilities of its FacilityEnhanceFacilitySetting row, and each unlocked ability (level 1 or more,
/// kept in the common save's facilityCommonData) works for every facility of that kind:
/// COINUP raises the coins of first-island orders for its goods, NYANCOINUP the cat coins of
/// second-island orders, and SPEEDUP gives each queued item the chance to be made at double speed.
/// The second island's order bonus is in FacilityEnhanceUtil.Island2.cs.
/// </summary>
public static partial class FacilityEnhanceUtil
{
	public enum ABILITY
	{
		COINUP,
		NYANCOINUP,
		SPEEDUP,
	}

	private const string SETTING_PATH = "FacilityEnhanceFacilitySetting.param";

	private static FacilityEnhanceFacilitySetting s_Setting = null;
	private static readonly FacilityEnhanceFacilitySetting.InnerClass s_NoEnhancement = new FacilityEnhanceFacilitySetting.InnerClass();

	/// <summary>
	/// The facility's abilities and costs; a facility with no row has none.
	/// </summary>
	public static FacilityEnhanceFacilitySetting.InnerClass GetFacilitySetting(ItemList facility)
	{
		if (s_Setting == null)
		{
			s_Setting = Resources.Load<FacilityEnhanceFacilitySetting>(SETTING_PATH);
		}
		FacilityEnhanceFacilitySetting.InnerClass param = (s_Setting != null) ? s_Setting.GetParam(facility) : null;
		return (param != null) ? param : s_NoEnhancement;
	}

	/// <summary>
	/// How many abilities (stars) the facility can unlock.
	/// </summary>
	public static int GetAllAbilitiesCount(ItemList facility)
	{
		return GetFacilitySetting(facility).Abilities.Count;
	}

	/// <summary>
	/// The facility's saved ability levels (an empty model while it has none).
	/// </summary>
	public static FacilityCommonModel.FacilityEnhanceSaveDataModel GetCurrentModel(FACILITY_ID facilityId)
	{
		FacilityCommonModel.FacilityEnhanceSaveDataModel model;
		if (SaveDataManager.GetSaveData().m_commonData.facilityCommonData.enhance.TryGetValue(((int)facilityId).ToString(), out model))
		{
			return model;
		}
		return new FacilityCommonModel.FacilityEnhanceSaveDataModel();
	}

	public static bool IsUnlockedAbility(FACILITY_ID facilityId, ABILITY ability)
	{
		int level;
		return GetCurrentModel(facilityId).lv.TryGetValue(((int)ability).ToString(), out level) && level > 0;
	}

	/// <summary>
	/// How many of the facility's abilities are unlocked (its lit stars).
	/// </summary>
	public static int GetUnlockedStarCount(FACILITY_ID facilityId)
	{
		int count = 0;
		foreach (ABILITY ability in GetFacilitySetting(FacilityUtil.FacilityId2ItemList(facilityId)).Abilities)
		{
			if (IsUnlockedAbility(facilityId, ability))
			{
				count++;
			}
		}
		return count;
	}

	/// <summary>
	/// The strength of an unlocked ability of the facility; 0 while it is locked or the facility has
	/// no such ability.
	/// </summary>
	public static float GetAbilityValue(FACILITY_ID facilityId, ABILITY ability)
	{
		FacilityEnhanceFacilitySetting.InnerClass setting = GetFacilitySetting(FacilityUtil.FacilityId2ItemList(facilityId));
		for (int i = 0; i < setting.Abilities.Count; i++)
		{
			if (setting.Abilities[i] == ability && i < setting.Values.Count && IsUnlockedAbility(facilityId, ability))
			{
				return setting.Values[i];
			}
		}
		return 0f;
	}

	/// <summary>
	/// The coin bonus rate of a first-island order (OrderList row): the COINUP rates of the
	/// facilities that make its items, added up; 0.15 pays 15% more.
	/// </summary>
	public static float GetIsland1OrderMagnification(int orderId)
	{
		OrderList.InnerClass order = GameController.sInstance.m_OrderList.Param[orderId];
		return GetOrderMagnification(new ItemList[] { order.Order_0, order.Order_1, order.Order_2 }, ABILITY.COINUP);
	}

	/// <summary>
	/// The rates of ability of the facilities (each counted once) that make the items.
	/// </summary>
	private static float GetOrderMagnification(IEnumerable<ItemList> items, ABILITY ability)
	{
		ItemListParam itemList = GameController.sInstance.m_ItemList;
		HashSet<int> facilities = new HashSet<int>();
		foreach (ItemList item in items)
		{
			if (item == ItemList.NONE)
			{
				continue;
			}
			ItemListParam.InnerClass param = itemList.Param[(int)item];
			if (param.FacilityId > 0)
			{
				facilities.Add(param.FacilityId);
			}
			if (param.NewFacilityId > 0)
			{
				facilities.Add(param.NewFacilityId);
			}
		}

		float magnification = 0f;
		foreach (int facilityId in facilities)
		{
			magnification += GetAbilityValue((FACILITY_ID)facilityId, ability);
		}
		return magnification;
	}
}
