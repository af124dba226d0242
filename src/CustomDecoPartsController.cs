/*
 * Keeps the saved placement records for custom deco main items, one CDPModel per grid coordinate
 * with the item ids of its sub parts. Placing a main item takes one of each chosen sub part from
 * the inventory and records them. Boxing the item returns those parts and deletes the record.
 * After loading on the player's own island, OnLoadSaveDataFinish removes records whose grid cell
 * no longer holds a CDP_MAIN item and refunds their sub parts.
 */
using System.Collections.Generic;
using System.Linq;
using Drarivan.Models;
using UnityEngine;

public class CustomDecoPartsController : MonoBehaviour
{
	private List<CDPModel> m_SaveData = new List<CDPModel>();

	public void SetSaveData(List<CDPModel> model)
	{
		m_SaveData = model;
	}

	public List<CDPModel> GetSaveData()
	{
		return m_SaveData;
	}

	// 一応、MAIN型以外の不正改造品がないかをチェックして消す
	public void OnLoadSaveDataFinish()
	{
		if (!FriendIslandController.In())
		{
			var removeData = new List<CDPModel>();
			// Matching records are collected first and removed in a second loop, so the list is
			// not changed while it is being scanned.
			for (int i = 0; i < m_SaveData.Count; ++i)
			{
				var mainGridController = MapController.sInstance.GetMapGrid(m_SaveData[i].p);
				// An object type of zero or below means the cell is empty, so the record is
				// dropped. If the item's parameters cannot be found, the record is kept.
				if (mainGridController.m_ObjectType <= 0)
				{
					removeData.Add(m_SaveData[i]);
				}
				else
				{
					var itemType = (ItemList)mainGridController.m_ObjectType;
					var itemParamInner = GameController.GetItemParam(itemType.ToStringCache());
					if (itemParamInner != null && itemParamInner.ShopType != ShopType.CDP_MAIN)
					{
						removeData.Add(m_SaveData[i]);
					}
				}
			}

			for (int i = 0; i < removeData.Count; ++i)
			{
				// この部分に来れる時点で、サブパーツが壊れてる確率の方が高いので、減らさねぇ
				for (int ii = 0; ii < removeData[i].i.Count; ++ii)
				{
					var subItemType = removeData[i].i[ii];
					// Only ids strictly above NONE and up to CUSTOM_PARTS_1612 are refunded, one
					// each.
					if (subItemType > (int)ItemList.NONE && subItemType <= (int) ItemList.CUSTOM_PARTS_1612)
					{
						PlayerController.AddItemCount((ItemList)subItemType, 1);
					}
				}

				m_SaveData.Remove(removeData[i]);
			}
		}
	}

	// CDPMAINにサブパーツ追加時
	private void AddSaveData(Vector2Int newCoord, List<ItemList> subObjects)
	{
		Debug.Log("@@@[Add] " + newCoord);
		// A second record at the same coordinate is refused and logged instead of being added.
		if (m_SaveData.Any(c => c.p == newCoord))
		{
			Debug.LogError("@@@[Add] " + newCoord);
		}
		else
		{
			m_SaveData.Add(new CDPModel(newCoord, subObjects));
		}
	}

	// CDPMAINのサブパーツに対して変更
	public void UpdateSaveData(Vector2Int oldCoord, Vector2Int newCoord, List<ItemList> subObjects)
	{
		Debug.Log("@@@[Update] Start " + oldCoord + " → " + newCoord);
		// Removes the old record if one exists. The new record is appended in every case, even
		// when no old record was found.
		var configData = m_SaveData.FirstOrDefault(c => c.p == oldCoord);
		if (configData == null)
		{
			Debug.LogError("@@@[Update] " + oldCoord + " " + newCoord);
		}
		else
		{
			m_SaveData.Remove(configData);
		}

		m_SaveData.Add(new CDPModel(newCoord, subObjects));
	}

	// パーツのインベントリバック
	public void DeleteSaveData(Vector2Int oldCoord)
	{
		Debug.Log("@@@[Delete] " + oldCoord);
		var c = m_SaveData.FirstOrDefault(x => x.p == oldCoord);
		if (c == null)
		{
			//			不要ベッドはたくさん置ける、かつコンフィグ内容がベッドである可能性が排除できないので、エラーを出さないようにしておく
		}
		else
		{
			m_SaveData.Remove(c);
		}
	}

	public List<ItemList> GetSubObjects(Vector2Int coord)
	{
		CDPModel saveData					= null;

		int i = 0;
		// Stops at the first record at this coordinate.
		for (; i < m_SaveData.Count; i++)
		{
			if (m_SaveData[i].p == coord)
			{
				saveData = m_SaveData[i];
				break;
			}
		}

		if (saveData == null)
		{
			return null;
		}

		var subItemList = new List<ItemList>();
		for (int ii = 0; ii < saveData.i.Count; ++ii)
		{
			var subItemId = saveData.i[ii];
			// A single out-of-range sub part id makes the whole result null rather than a partial
			// list.
			if (subItemId <= (int) ItemList.NONE || subItemId > (int) ItemList.CUSTOM_PARTS_1612)
			{
				return null;
			}

			subItemList.Add((ItemList)subItemId);
		}

		return subItemList;
	}

	public void OnAddObjects(CustomDecoPartsObject cdp, Vector2Int newCoord, List<ItemList> subObjects)
	{
		for (int i = 0; i < subObjects.Count; ++i)
		{
			// Takes one of each sub part from the inventory before the placement is recorded.
			PlayerController.AddItemCount(subObjects[i], -1);
		}

		AddSaveData(newCoord, subObjects);
	}

	public void OnInBoxObject(CustomDecoPartsObject cdp)
	{
		var subItems = cdp.GetSubObjectsItem();
		for (int i = 0; i < subItems.Count; ++i)
		{
			PlayerController.AddItemCount(subItems[i], 1);
		}

		// Inverse of OnAddObjects. It refunds each sub part and drops the record at the object's
		// stored position.
		DeleteSaveData(cdp.GetPosition());
	}
}
