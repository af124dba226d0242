/*
 * Decides whether an item may be harvested. Every item passes except COTTON, which passes only
 * once the "Island2_DressMaker" tutorial is finished: SaveDataManager checks it on the first map
 * and TutorialController on the second.
 */
using UnityEngine;

/**
	農作物の各種状態に関するStatic Utilityクラス
 */
public static class HarvestUtil
{
	public static bool IsHarvestEnable (ItemList item)
	{
		if (item == ItemList.COTTON && !IsCottonUnlocked ()) {
			return false;
		}
		return true;
	}

	private static bool IsCottonUnlocked ()
	{
		string hasTutorialKeyName = "Island2_DressMaker";
		var IsFirstMap = PlayerController.sInstance.IsFirstMap ();
		var IsSecondMap = PlayerController.sInstance.IsSecondMap ();

		if (IsFirstMap) {
			return SaveDataManager.IsTutorialEnd (hasTutorialKeyName);
		} else if (IsSecondMap) {
			return TutorialController.IsTutorialEnd (hasTutorialKeyName);
		}

		// どっちのマップでもない.
		return false;
	}
}
