using System.Collections.Generic;
using Drarivan.Models;

/// <summary>
/// Save-data maintenance: when a server reply carries the maintenance flag (nowMaintenance), the
/// game sends its save to /user-maintenance/execute. If the server gives back a repaired save, it
/// replaces the stored one; then /user-maintenance/complete ends the maintenance, and the game
/// restarts from boot to load the repaired save. GameController checks this every frame.
/// </summary>
public static class SaveDataMaintenance
{
	public static bool nowMaintenance = false;

	static bool s_Running = false;

	public static void ResetValues()
	{
		s_Running = false;
	}

	public static void UpdateInternal(GameController game)
	{
		if (!nowMaintenance || s_Running || FriendIslandController.In() || WebRequest.sInstance == null)
		{
			return;
		}
		s_Running = true;

		GameController.SaveAll();
		WebRequest.sInstance.maintenanceSaveData(SaveDataManager.CreateBackupModel(), delegate (UserMaintenance result)
		{
			if (result == null || result.IsError())
			{
				return;
			}
			bool repaired = !string.IsNullOrEmpty(result.common);
			if (repaired)
			{
				// The running game must not save its old state over the repaired one.
				SaveDataManager.LoadFinishFlag = false;
				SaveDataManager.WriteStringData(result.common, result.islands);
			}
			WebRequest.sInstance.complateMaintenance(delegate (EmptyModel complete)
			{
				if (complete.IsError())
				{
					return;
				}
				nowMaintenance = false;
				s_Running = false;
				if (repaired)
				{
					WebRequest.sInstance.LoadBootScene();
				}
			}, null);
		}, null);
	}
}
