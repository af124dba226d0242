using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Sowing by a tap (TouchController.CatsAndObjects.cs _Tap) goes through the tapped object's popup: an empty field's popup offers
/// the crops the player's level unlocks (sown for their coin price), an empty flower bed's the seeds held, and a
/// young tree waiting for water its watering can; a free cat then tends what grows (CharacterState Farming /
/// FlowerBedGrow; a tree sends its own).
/// </summary>
public partial class TouchController : MonoBehaviour
{
	/// <summary>The popup of the items used on an island object (crops, seeds, axe, pickaxe).</summary>
	public IslandItemPopup m_ItemPopup;
	/// <summary>The popup of a fruit tree's watering can.</summary>
	public TreePopup m_TreePopup;

	/// <summary>Opens the popup of what was tapped to sow it; false when it is nothing to sow.</summary>
	private bool _TapToSow(GameObject hitObj)
	{
		// A touch that began on a ripe harvest (m_MoveUIFlag) reaps; it sows nothing where it reaped.
		if (FriendIslandController.In() || m_MoveUIFlag)
		{
			return false;
		}
		FieldManager field = hitObj.GetComponent<FieldManager>();
		if (field != null && field.m_State == FieldManager.FieldState.NONE)
		{
			List<ItemList> crops = _GetSowItems(ShopType.CROP, false);
			if (crops.Count > 0)
			{
				m_ItemPopup.Open(Tutorial.PopupType.HARVEST, hitObj, crops, crop => _SowField(field, crop));
			}
			return true;
		}
		FlowerBedManager bed = hitObj.GetComponent<FlowerBedManager>();
		if (bed != null && bed.m_GrowState == FlowerBedManager.GrowState.NONE)
		{
			List<ItemList> seeds = _GetSowItems(ShopType.FLOWERSEED, true);
			if (seeds.Count > 0)
			{
				m_ItemPopup.Open(Tutorial.PopupType.FLOWERBED, hitObj, seeds, seed => _SowFlowerBed(bed, seed));
			}
			return true;
		}
		TreeManager tree = hitObj.GetComponent<TreeManager>();
		if (tree != null && tree.m_State == TreeManager.TreeState.WAIT)
		{
			if (!tree.LockedPopUp)
			{
				m_TreePopup.Open(tree);
			}
			return true;
		}
		return false;
	}

	/// <summary>Sows the crop chosen in the field's popup, for its coin price; false when it can't be paid or sown.</summary>
	private static bool _SowField(FieldManager field, ItemList crop)
	{
		int price = Mathf.Max(GameController.GetCoinPrice(crop), 0);
		if (field == null || field.m_State != FieldManager.FieldState.NONE || !PlayerController.HasMoney(-price))
		{
			return false;
		}
		PlayerController.AddMoney(-price, true, "Sow");
		PlayerController.AddDummyMoney(-price, true);
		field.SetGrowStart(crop);
		_SendFreeCat(field.transform.localPosition, CharacterState.Farming, crop);
		return true;
	}

	/// <summary>Sows the seed chosen in the flower bed's popup; false when it can't be sown.</summary>
	private static bool _SowFlowerBed(FlowerBedManager bed, ItemList seed)
	{
		if (bed == null || !bed.SetGrowStart(seed))
		{
			return false;
		}
		_SendFreeCat(bed.transform.localPosition, CharacterState.FlowerBedGrow, seed);
		return true;
	}

	/// <summary>The items of the kind the player's level unlocks (those held, if held is asked), in the item table's order.</summary>
	private static List<ItemList> _GetSowItems(ShopType type, bool held)
	{
		List<ItemList> items = new List<ItemList>();
		foreach (ItemListParam.InnerClass param in GameController.sInstance.m_ItemList.Param)
		{
			if (param == null || param.ShopType != type || param.UnLockLevel > PlayerController.GetLevel() || (held && PlayerController.GetItemCount(param.ObjectName) <= 0))
			{
				continue;
			}
			items.Add(param.ObjectName);
		}
		return items;
	}

	private static void _SendFreeCat(Vector3 position, CharacterState state, ItemList item)
	{
		Character[] cats = CatController.GetNearFreeCat(position, 1);
		if (cats.Length > 0)
		{
			cats[0].ChangeState(state, (int)item);
		}
	}
}
