using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Which game functions (FunctionType) the player has unlocked. Unlocks are kept in the save's
/// function note (SaveDataModel_2.CommonSaveData.functionNote), by the function's name; items
/// that belong to no function (NONE) are always open. When a save has loaded, GameController.Start
/// calls OnSaveDataLoaded (OnFriendSaveDataLoaded on a friend's island), and so does the level-up
/// log's answer (the server has heard the new level): it asks the server's function note
/// (/function/getfunctionnote) for the functions it has released and tells the fishery; the
/// note's answer is also kept in the device's prefs, which HasPrefsAccessorFunction
/// reads (the device's switches, such as the serial button).
/// </summary>
public class FunctionController : EL_Singleton<FunctionController>
{
	private const string PREFS_KEY = "Function_";

	/// <summary>The note of the loaded save (on a friend's island, the friend's).</summary>
	private FunctionNoteSaveModel GetNote()
	{
		SaveDataModel_2 save = SaveDataManager.GetSaveData();
		return save != null ? save.m_commonData.functionNote : null;
	}

	public bool IsFunctionUnlocked(FunctionType type)
	{
		return IsFunctionUnlocked(GetNote(), type);
	}

	public bool IsFunctionUnlocked(FunctionNoteSaveModel note, FunctionType type)
	{
		if (type == FunctionType.NONE)
		{
			return true;
		}
		bool unlocked;
		return note != null && note.data.TryGetValue(type.ToString(), out unlocked) && unlocked;
	}

	public void AddUnlockedFunction(FunctionType type)
	{
		FunctionNoteSaveModel note = GetNote();
		if (note == null || type == FunctionType.NONE || SaveDataManager.IsFriendSaveData())
		{
			return;
		}
		note.data[type.ToString()] = true;
	}

	/// <summary>True when the device's prefs switch the function on.</summary>
	public bool HasPrefsAccessorFunction(FunctionType type)
	{
		return PlayerPrefs.GetInt(PREFS_KEY + type.ToString(), 0) != 0;
	}

	/// <summary>
	/// The player's own save has loaded: when the server's function note answers, each function's
	/// switch goes to the device's prefs and those it releases are added to the save's note; the
	/// fishery is told at once.
	/// </summary>
	public void OnSaveDataLoaded()
	{
		if (WebRequest.sInstance != null)
		{
			WebRequest.sInstance.GetFunctionNote(delegate(FunctionNoteRecvModel result)
			{
				foreach (KeyValuePair<string, bool> function in result.data)
				{
					PlayerPrefs.SetInt(PREFS_KEY + function.Key, function.Value ? 1 : 0);
					FunctionType type;
					if (function.Value && System.Enum.TryParse<FunctionType>(function.Key, out type))
					{
						AddUnlockedFunction(type);
					}
				}
			}, delegate
			{
			});
		}
		if (FisheryController.sInstance != null)
		{
			FisheryController.sInstance.OnFunctionInfoLoaded();
		}
	}

	public void OnFriendSaveDataLoaded()
	{
		if (FisheryController.sInstance != null)
		{
			FisheryController.sInstance.OnFriendFunctionInfoLoaded();
		}
	}
}
