using System.Collections;

/// <summary>
/// Saves the game one frame after a change, so that everything changed in the same frame goes
/// into one save. With backup, the save is also sent to the server (purchases with gold).
/// </summary>
public static class AutoSave
{
	/// <summary>The controller whose routine will save (none once it is gone with its scene).</summary>
	static GameController s_Pending = null;
	static bool s_Backup = false;

	public static void SaveWhenNextFrame(bool backup = false)
	{
		s_Backup |= backup;
		if (s_Pending != null || GameController.sInstance == null)
		{
			return;
		}
		s_Pending = GameController.sInstance;
		GameController.sInstance.StartCoroutine(SaveRoutine());
	}

	static IEnumerator SaveRoutine()
	{
		yield return null;
		bool backup = s_Backup;
		s_Pending = null;
		s_Backup = false;
		GameController.SaveAll();
		if (backup && !FriendIslandController.In())
		{
			SaveDataManager.Backup(SaveDataManager.GetAllSaveData());
		}
	}
}
