using UnityEngine;

/// <summary>
/// Sowing by a tap (TouchController.4.cs _Tap): an empty field is sown with the crop sown last
/// (at first the first crop the player's level unlocks) for its coin price, an empty flower bed
/// with a seed the player holds, and a young tree waiting for water starts to grow; a free cat then
/// tends what grows (CharacterState Farming / FlowerBedGrow; a tree sends its own).
/// </summary>
public partial class TouchController : MonoBehaviour
{
	private static ItemList s_LastSowCrop = ItemList.NONE;

	/// <summary>Sows what was tapped; false when it is nothing to sow.</summary>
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
			ItemList crop = _GetSowItem(ShopType.CROP, s_LastSowCrop, false);
			int price = crop == ItemList.NONE ? 0 : Mathf.Max(GameController.GetCoinPrice(crop), 0);
			if (crop == ItemList.NONE || !PlayerController.HasMoney(-price))
			{
				return true;
			}
			PlayerController.AddMoney(-price, true, "Sow");
			PlayerController.AddDummyMoney(-price, true);
			field.SetGrowStart(crop);
			s_LastSowCrop = crop;
			_SendFreeCat(field.transform.localPosition, CharacterState.Farming, crop);
			return true;
		}
		FlowerBedManager bed = hitObj.GetComponent<FlowerBedManager>();
		if (bed != null && bed.m_GrowState == FlowerBedManager.GrowState.NONE)
		{
			ItemList seed = _GetSowItem(ShopType.FLOWERSEED, ItemList.NONE, true);
			if (seed != ItemList.NONE && bed.SetGrowStart(seed))
			{
				_SendFreeCat(bed.transform.localPosition, CharacterState.FlowerBedGrow, seed);
			}
			return true;
		}
		TreeManager tree = hitObj.GetComponent<TreeManager>();
		if (tree != null && tree.m_State == TreeManager.TreeState.WAIT)
		{
			tree.SetGrowStart();
			return true;
		}
		return false;
	}

	/// <summary>The item of the kind to sow: last if it is still unlocked, else the first unlocked (held, if held is asked).</summary>
	private static ItemList _GetSowItem(ShopType type, ItemList last, bool held)
	{
		ItemList found = ItemList.NONE;
		foreach (ItemListParam.InnerClass param in GameController.sInstance.m_ItemList.Param)
		{
			if (param == null || param.ShopType != type || param.UnLockLevel > PlayerController.GetLevel() || (held && PlayerController.GetItemCount(param.ObjectName) <= 0))
			{
				continue;
			}
			if (param.ObjectName == last)
			{
				return last;
			}
			if (found == ItemList.NONE)
			{
				found = param.ObjectName;
			}
		}
		return found;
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
