using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Processing facilities (bakery, florist ...): a facility item is the ItemList value named like
/// its FACILITY_ID, and the player has at most one of each.
/// </summary>
public static class FacilityUtil
{
	private static HashSet<ItemList> s_FacilityItems = null;

	private static HashSet<ItemList> FacilityItems
	{
		get
		{
			if (s_FacilityItems == null)
			{
				s_FacilityItems = new HashSet<ItemList>();
				foreach (FACILITY_ID id in Enum.GetValues(typeof(FACILITY_ID)))
				{
					ItemList item = FacilityId2ItemList(id);
					if (item != ItemList.NONE)
					{
						s_FacilityItems.Add(item);
					}
				}
			}
			return s_FacilityItems;
		}
	}

	/// <summary>
	/// The item of a facility, or NONE when no item bears its name.
	/// </summary>
	public static ItemList FacilityId2ItemList(FACILITY_ID facilityId)
	{
		string name = facilityId.ToString();
		if (facilityId == FACILITY_ID.NONE || !Enum.IsDefined(typeof(ItemList), name))
		{
			return ItemList.NONE;
		}
		return (ItemList)Enum.Parse(typeof(ItemList), name);
	}

	public static bool IsFacilityItem(ItemList item)
	{
		return FacilityItems.Contains(item);
	}

	/// <summary>
	/// The player has the facility: placed on this island, placed on the other island, or in the box.
	/// </summary>
	public static bool HasFacility(ItemList item)
	{
		string name = ItemNameCache.ToStringCache(item);
		foreach (var child in GameController.GetFacilityTransforms())
		{
			if (child.name == name)
			{
				return true;
			}
		}

		Dictionary<Vector2Int, int> list = SaveDataManager.GetObjectList(!PlayerController.I.IsFirstMap() ? MAP_TYPE.FIRST_MAP : MAP_TYPE.SECOND_MAP);
		if (list != null)
		{
			foreach (var pair in list)
			{
				if (pair.Value == (int)item)
				{
					return true;
				}
			}
		}

		return PlayerController.GetCountInBox(item) > 0;
	}
}
