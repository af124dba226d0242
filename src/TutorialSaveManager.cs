using UnityEngine;

/// <summary>
/// Where the tutorials' progress is kept. The tutorials finished on an island are the island's
/// tutorialEnd list in the player's save (SaveDataManager; SaveDataManager.IsTutorialEnd reads
/// the same list for both islands). The step a line has reached in its current tutorial (the
/// sub state that TutorialBase2.SaveProgress records and Setup gets back) is kept in PlayerPrefs,
/// one key a line and island, like the cat-bye-bye flag.
/// </summary>
public static class TutorialSaveManager
{
	private const string SUB_STATE_KEY = "TutorialSubState_";
	private const string CAT_BYEBYE_KEY = "TutorialCatByebye";

	/// <summary>The island the save stands on (the first one before the save is loaded).</summary>
	public static MAP_TYPE GetMapType()
	{
		SaveDataModel_2 save = SaveDataManager.GetSaveData();
		return (save != null) ? save.m_commonData.user.curMap : MAP_TYPE.FIRST_MAP;
	}

	private static SaveDataModel_2.IslandData _GetIslandData()
	{
		SaveDataModel_2 save = SaveDataManager.GetSaveData();
		return (save != null) ? save.GetIslandData(save.m_commonData.user.curMap) : null;
	}

	public static bool IsTutorialEnd(string tutorialName)
	{
		SaveDataModel_2.IslandData island = _GetIslandData();
		return island != null && island.tutorialEnd.Contains(tutorialName);
	}

	public static void SetTutorialEnd(string tutorialName)
	{
		SaveDataModel_2.IslandData island = _GetIslandData();
		if (island == null || island.tutorialEnd.Contains(tutorialName))
		{
			return;
		}
		island.tutorialEnd.Add(tutorialName);
		SaveDataManager.Save();
	}

	public static int GetCurrentTutorialSubState(string lineName)
	{
		return PlayerPrefs.GetInt(_GetSubStateKey(lineName), 0);
	}

	public static void SetCurrentTutorialSubState(string lineName, int subState)
	{
		PlayerPrefs.SetInt(_GetSubStateKey(lineName), subState);
	}

	private static string _GetSubStateKey(string lineName)
	{
		return SUB_STATE_KEY + GetMapType() + "_" + lineName;
	}

	/// <summary>The player has sent an order cat away (the order line's bye-bye button).</summary>
	public static bool GetCatByebye()
	{
		return PlayerPrefs.GetInt(CAT_BYEBYE_KEY, 0) != 0;
	}

	public static void SetCatByebye(bool byebye)
	{
		PlayerPrefs.SetInt(CAT_BYEBYE_KEY, byebye ? 1 : 0);
	}
}
