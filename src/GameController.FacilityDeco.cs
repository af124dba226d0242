/*
 * Looks up decoration parameter rows and counts how many of an item's main or sub decorations are
 * placed on the current island and in the other island's saved layout. The current island is read
 * from live scene objects. The other island is read from a saved grid list mapping cells to item
 * ids, chosen by which map the player controller reports. Sub decoration counts can be capped at
 * the row's maximum level.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using System.Linq;
using brameren.db.wrapper;

using JSONObject = Drarivan.JSONObject;

public partial class GameController : MonoBehaviour {
	private class LateAction {
		public Action<object> func;
		public object argv = null;
	}

	/// <summary>
	/// Returns the shared static set itself, so callers see later rebuilds and their changes affect
	/// the cache. It is rebuilt when its size differs from GetFacilityCount() or an entry equals
	/// null, which for Unity objects includes destroyed ones.
	/// </summary>
	public static HashSet<ProcessingFacilityManager> GetAllProcessingFacility() {
		if (m_CachedFacilityList.Count != GetFacilityCount() || m_CachedFacilityList.Any(c=>c==null)) {
			m_CachedFacilityList.Clear();
			foreach(Transform t in sInstance.FacilityBox.transform) {
				var facility = t.GetComponent<ProcessingFacilityManager>();
				if (facility == null) {
					continue;
				}
				if (m_CachedFacilityList.Contains(facility)) {
					continue;
				}
				m_CachedFacilityList.Add(facility);
			}
		}
		return m_CachedFacilityList;
	}

	public static FacilityDecoCsv.InnerClass GetFacilityDecoParam(ItemList item) {
		if (GameController.sInstance == null) {
			return null;
		}
		if (GameController.sInstance.FacilityDecoParam == null) {
			return null;
		}
		FacilityDecoCsv.InnerClass ic = GameController.sInstance.FacilityDecoParam.GetParam(item);
		if (ic == null) {
			return null;
		}
		return ic;
	}

	public static FacilityDecoCsv.LevelParam GetFacilityDecoLevelParam(ItemList item, int level) {
		FacilityDecoCsv.InnerClass ic = GetFacilityDecoParam(item);
		if(ic == null) {
			return null;
		}
		return ic.GetLevelParam(level);
	}

	/// <summary>
	/// Checks FIRST_MAP before SECOND_MAP and returns MAX when neither holds the item; a missing
	/// FIRST_MAP list returns MAX without consulting SECOND_MAP.
	/// </summary>
	public static MAP_TYPE GetFacilityDeco(ItemList item) {
		Dictionary<Vector2Int, int> objList = null;
		objList = SaveDataManager.GetObjectList(MAP_TYPE.FIRST_MAP);
		if (objList == null) {
			return MAP_TYPE.MAX;
		}
		if (objList.ContainsValue((int)item)) {
			return MAP_TYPE.FIRST_MAP;
		}
		objList = SaveDataManager.GetObjectList(MAP_TYPE.SECOND_MAP);
		if (objList == null) {
			return MAP_TYPE.MAX;
		}
		if (objList.ContainsValue((int)item)) {
			return MAP_TYPE.SECOND_MAP;
		}
		return MAP_TYPE.MAX;
	}

	/// <summary>
	/// Counts fixed instances in the scene, then adds at most one for the other island however many
	/// copies it saves. For example, two fixed here and three saved there give 3.
	/// </summary>
	public static int GetFacilityDecoMainCount(ItemList item) {
		int counter = 0;
		List<Transform> transformList = GetFacilityDecoTransforms(item.ToString());
		if (transformList != null) {
			foreach (Transform tf in transformList) {
				ObjectManager objManager = tf.GetComponent<ObjectManager>();
				if(objManager == null) {
					continue;
				}
				if(objManager.IsFixed() == false) {
					continue;
				}
				counter++;
			}
		}

		Dictionary<Vector2Int, int> objList = null;
		if (PlayerController.sInstance.IsFirstMap()) {
			objList = SaveDataManager.GetObjectList(MAP_TYPE.SECOND_MAP);
		} else if (PlayerController.sInstance.IsSecondMap()) {
			objList = SaveDataManager.GetObjectList(MAP_TYPE.FIRST_MAP);
		}
		if (objList == null) {
			return counter;
		}
		if (objList.ContainsValue((int)item)) {
			counter++;
		}

		return counter;
	}

	public static bool GetFacilityDecoMainCount2(ItemList item) {
		if (GetFacilityDecoMainCount(item) > 0) {
			return true;;
		}
		return false;
	}

	/// <summary>
	/// Unlike the main count, every saved copy on the other island counts. With max level 3, two
	/// fixed here and two saved elsewhere, the counter reaches 4 inside the saved-list loop and 3
	/// is returned; with limit false, 4 is returned.
	/// </summary>
	public static int GetFacilityDecoSubCount(ItemList item, bool limit=true) {
		int counter = 0;
		FacilityDecoCsv.InnerClass param = GetFacilityDecoParam(item);
		if (param == null) {
			return counter;
		}
		ItemList[] decos = param.GetSubDeco();
		for (int i = 0; i < decos.Length; i++) {
			if (decos[i] == ItemList.NONE) {
				continue;
			}
			List<Transform> transformList = GetFacilityDecoTransforms(ItemNameCache.ToStringCache(decos[i]));
			if(transformList == null || transformList.Count <= 0){
				continue;
			}
			foreach (Transform tf in transformList) {
				ObjectManager objManager = tf.GetComponent<ObjectManager>();
				if(objManager == null) {
					continue;
				}
				if(objManager.IsFixed()) {
					counter++;
					continue;
				}
				// An unfixed object still counts while moving mode is on and neither the purchase
				// nor the reposit flag is set.
				if (TouchController.sInstance == null) {
					continue;
				}
				if (TouchController.IsMovingMode() == false) {
					continue;
				}
				if (TouchController.sInstance.GetPurchaseFlag()) {
					continue;
				}
				if (TouchController.sInstance.GetRepositFlag()) {
					continue;
				}
				counter++;
			}
		}

		if (PlayerController.sInstance == null) {
			if (limit && counter > param.GetMaxLevel()) {
				return param.GetMaxLevel();
			}
			return counter;
		}
		Dictionary<Vector2Int, int> objList = null;
		if (PlayerController.sInstance.IsFirstMap()) {
			objList = SaveDataManager.GetObjectList(MAP_TYPE.SECOND_MAP);
		} else if (PlayerController.sInstance.IsSecondMap()) {
			objList = SaveDataManager.GetObjectList(MAP_TYPE.FIRST_MAP);
		}
		if (objList == null) {
			if (limit && counter > param.GetMaxLevel()) {
				return param.GetMaxLevel();
			}
			return counter;
		}

		for (int i = 0; i < decos.Length; i++) {
			if (decos[i] == ItemList.NONE) {
				continue;
			}
			if (objList.ContainsValue((int)decos[i])) {
				foreach (KeyValuePair<Vector2Int, int> obj in objList) {
					if (obj.Value == (int)decos[i]) {
						counter++;
						if (limit && counter > param.GetMaxLevel()) {
							return param.GetMaxLevel();
						}
					}
				}
			}
		}

		if (limit && counter > param.GetMaxLevel()) {
			return param.GetMaxLevel();
		}
		return counter;
	}

	public static bool CheckAnotherIslandDeco(ItemList item) {
		Dictionary<Vector2Int, int> objList = null;
		if (PlayerController.sInstance != null) {
			if (PlayerController.sInstance.IsFirstMap()) {
				objList = SaveDataManager.GetObjectList(MAP_TYPE.SECOND_MAP);
			} else if (PlayerController.sInstance.IsSecondMap()) {
				objList = SaveDataManager.GetObjectList(MAP_TYPE.FIRST_MAP);
			}
		}

		if (objList == null) {
			return false;
		}
		if (objList.ContainsValue((int)item)) {
			return true;
		}
		return false;
	}

	public class Island2StackInfo {
		public ObjectManager Obj = null;
		public DecopartsManager Deco = null;
		public Vector3 Pos = Vector3.zero;
		public Vector2Int PosInt = Vector2Int.zero;
		public bool	 Use = false;
		public Character.DIRECTION Direction = Character.DIRECTION.LEFT_DOWN;
	}

	/// <summary>
	/// Sorts by descending SellMoney, indexing the item table by the enum's integer value: x
	/// selling for 100 and y for 300 gives 200, so y comes first.
	/// </summary>
	private class ProductItemCompare : Comparer<ItemList> {
		public override int Compare(ItemList x, ItemList y) {
			var items = sInstance.m_ItemList.Param;
			return (items[(int) y].SellMoney - items[(int) x].SellMoney);
		}
	}
}
