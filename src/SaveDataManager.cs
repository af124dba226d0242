using System;
using System.Collections.Generic;
using Drarivan.Models;
using UnityEngine;

/// <summary>
/// Keeps the player's save (SaveDataModel_2) in PlayerPrefs, as three JSON texts: the common part
/// and one per island, the same split the server backup uses (/save/backupdivided). Load reads them
/// into GetSaveData(), the live model that the game changes in place; Save writes it back. A copy
/// of the last save that loaded cleanly is kept under the _backup keys: after a failed load
/// (SetDirty) the next Load starts from that copy.
/// Seam: filling the model from the running game before Save, and handing the loaded parts to the
/// game's controllers, is GameController's (SaveAll and its load path); this class only stores,
/// but for the flower records it hands at the start (StartUniteFlowerDictionarySaveData).
/// </summary>
public static class SaveDataManager
{
	const string KEY_COMMON = "savedata_common";
	const string KEY_ISLAND1 = "savedata_island1";
	const string KEY_ISLAND2 = "savedata_island2";
	const string BACKUP = "_backup";
	const string KEY_DIRTY = "savedata_dirty";

	static SaveDataModel_2 s_SaveData = null;
	static bool s_IsFriendSaveData = false;

	/// <summary>
	/// True once Load has finished. While false, Save writes nothing, so a half-loaded or
	/// half-left island never overwrites the stored save.
	/// </summary>
	public static bool LoadFinishFlag = false;

	public static SaveDataModel_2 GetSaveData()
	{
		return s_SaveData;
	}

	/// <summary>
	/// Reads the stored save, or starts a new one when isFirst or nothing is stored, and enters the
	/// island mapNo (0 first, 1 second; -1 keeps the island the save was left on). Throws when the
	/// stored text cannot be read.
	/// </summary>
	public static void Load(int mapNo, bool isFirst = false)
	{
		LoadFinishFlag = false;

		bool dirty = PlayerPrefs.GetInt(KEY_DIRTY, 0) != 0;
		SaveDataModel_2 data = null;
		if (!isFirst)
		{
			data = Read(dirty ? BACKUP : string.Empty);
		}
		if (data == null)
		{
			data = new SaveDataModel_2();
		}

		if (mapNo >= 0)
		{
			data.m_commonData.user.curMap = (MAP_TYPE)mapNo;
		}
		if (data.m_commonData.user.curMap == MAP_TYPE.SECOND_MAP && data.m_secondIslandData == null)
		{
			data.m_secondIslandData = new SaveDataModel_2.SecondIslandData();
		}

		s_SaveData = data;
		PlayerController.SetMapType(data.m_commonData.user.curMap);
		LoadFinishFlag = true;

		// What loaded cleanly becomes the copy to fall back on.
		Save();
		Copy(string.Empty, BACKUP);
		PlayerPrefs.DeleteKey(KEY_DIRTY);
	}

	/// <summary>
	/// Writes the live model to PlayerPrefs (not while a friend's island is shown, nor before Load
	/// has finished).
	/// </summary>
	public static void Save()
	{
		if (!LoadFinishFlag || s_IsFriendSaveData || s_SaveData == null)
		{
			return;
		}
		foreach (KeyValuePair<string, string> pair in Serialize(s_SaveData))
		{
			PlayerPrefs.SetString(pair.Key, pair.Value);
		}
		PlayerPrefs.Save();
	}

	/// <summary>
	/// Marks the stored save as broken, so the next Load uses the last copy that loaded cleanly.
	/// </summary>
	public static void SetDirty()
	{
		PlayerPrefs.SetInt(KEY_DIRTY, 1);
		PlayerPrefs.Save();
	}

	/// <summary>
	/// Stores a save that came from the server (login with an existing account): the common text
	/// and the islands' texts, as main and backup copies. The next Load reads it.
	/// </summary>
	public static void WriteStringData(string common, List<UserBackupIslandModel> islands)
	{
		PlayerPrefs.SetString(KEY_COMMON, common);
		PlayerPrefs.DeleteKey(KEY_ISLAND1);
		PlayerPrefs.DeleteKey(KEY_ISLAND2);
		if (islands != null)
		{
			foreach (UserBackupIslandModel island in islands)
			{
				if (island.islandId == 1)
				{
					PlayerPrefs.SetString(KEY_ISLAND1, island.data);
				}
				else if (island.islandId == 2)
				{
					PlayerPrefs.SetString(KEY_ISLAND2, island.data);
				}
			}
		}
		Copy(string.Empty, BACKUP);
		PlayerPrefs.DeleteKey(KEY_DIRTY);
		PlayerPrefs.Save();
	}

	/// <summary>
	/// The stored texts by key (common, island1 and, once it exists, island2), as they are sent to
	/// the server.
	/// </summary>
	public static Dictionary<string, string> GetAllSaveData()
	{
		Dictionary<string, string> ret = new Dictionary<string, string>();
		AddIfStored(ret, KEY_COMMON);
		AddIfStored(ret, KEY_ISLAND1);
		AddIfStored(ret, KEY_ISLAND2);
		return ret;
	}

	/// <summary>
	/// Sends the given texts (GetAllSaveData) to the server as a backup. With onFinish the backup is
	/// the player's own request (the advanced backup), and onFinish tells whether it was sent.
	/// </summary>
	public static void Backup(Dictionary<string, string> saveData, Action<bool> onFinish = null)
	{
		string common;
		BackupIslandList islands = ToBackup(saveData, out common);
		bool send = !string.IsNullOrEmpty(common) && !string.IsNullOrEmpty(islands.island_1);
		if (send)
		{
			WebRequest.sInstance.SaveBackupPartial(common, islands, onFinish != null ? 1 : 0);
		}
		if (onFinish != null)
		{
			onFinish(send);
		}
	}

	/// <summary>
	/// Saves now and sends the backup at once, reporting the outcome to the player.
	/// </summary>
	public static void ImmediateBackupSave()
	{
		Save();
		string common;
		BackupIslandList islands = ToBackup(GetAllSaveData(), out common);
		WebRequest.sInstance.ImmediateSaveBackupPartial(common, islands, 0);
	}

	/// <summary>
	/// The stored save in the server's form (version 2: common plus one text per island).
	/// </summary>
	public static UserBackupModel CreateBackupModel()
	{
		Dictionary<string, string> saveData = GetAllSaveData();
		UserBackupModel backup = new UserBackupModel();
		backup.version = 2;
		saveData.TryGetValue(KEY_COMMON, out backup.common);
		backup.islands = new List<UserBackupIslandModel>();
		string island;
		if (saveData.TryGetValue(KEY_ISLAND1, out island))
		{
			backup.islands.Add(new UserBackupIslandModel { islandId = 1, data = island });
		}
		if (saveData.TryGetValue(KEY_ISLAND2, out island))
		{
			backup.islands.Add(new UserBackupIslandModel { islandId = 2, data = island });
		}
		return backup;
	}

	/// <summary>
	/// The placed objects of an island, cell to ItemList value; null when that island has no save.
	/// </summary>
	public static Dictionary<Vector2Int, int> GetObjectList(MAP_TYPE map)
	{
		SaveDataModel_2.IslandData island = s_SaveData != null ? s_SaveData.GetIslandData(map) : null;
		if (island == null)
		{
			return null;
		}
		Dictionary<Vector2Int, int> ret = new Dictionary<Vector2Int, int>();
		foreach (SaveDataModel_2.ObjectData obj in island.objects)
		{
			ret[new Vector2Int(obj.x, obj.y)] = obj.item;
		}
		return ret;
	}

	/// <summary>
	/// The running works of an island; null when that island has no save.
	/// </summary>
	public static SaveDataModel_2.TimerList GetTimerList(MAP_TYPE map)
	{
		SaveDataModel_2.IslandData island = s_SaveData != null ? s_SaveData.GetIslandData(map) : null;
		if (island == null)
		{
			return null;
		}
		SaveDataModel_2.TimerList ret = new SaveDataModel_2.TimerList();
		ret.finishTimes.AddRange(island.map.timers);
		return ret;
	}

	/// <summary>
	/// Whether a tutorial was finished on either island, as saved.
	/// </summary>
	public static bool IsTutorialEnd(string tutorialName)
	{
		if (s_SaveData == null)
		{
			return false;
		}
		if (s_SaveData.m_firstIslandData != null && s_SaveData.m_firstIslandData.tutorialEnd.Contains(tutorialName))
		{
			return true;
		}
		return s_SaveData.m_secondIslandData != null && s_SaveData.m_secondIslandData.tutorialEnd.Contains(tutorialName);
	}

	public static void UpdateEaselID(ItemList easel)
	{
		if (s_SaveData != null)
		{
			s_SaveData.m_commonData.easelId = easel;
		}
	}

	/// <summary>
	/// Older saves kept a flower dictionary per island; this save keeps only the common one, so
	/// there is nothing to unite: the common part's flower records are handed to
	/// FlowerBedController, which changes them in place, so Save writes them.
	/// </summary>
	public static void StartUniteFlowerDictionarySaveData()
	{
		FlowerBedController.I.Recoard2 = s_SaveData.m_commonData.flowerRecord;
		FlowerBedController.I.Achieve = s_SaveData.m_commonData.flowerDictionary;
	}

	/// <summary>
	/// Set while a friend's island is shown: its save is then not the player's, and is never
	/// written.
	/// </summary>
	public static void SetFriendSaveData(bool isFriendSaveData)
	{
		s_IsFriendSaveData = isFriendSaveData;
	}

	public static bool IsFriendSaveData()
	{
		return s_IsFriendSaveData;
	}

	static SaveDataModel_2 Read(string suffix)
	{
		string common = PlayerPrefs.GetString(KEY_COMMON + suffix, string.Empty);
		if (string.IsNullOrEmpty(common))
		{
			return null;
		}
		SaveDataModel_2 data = new SaveDataModel_2();
		data.m_commonData = Drarivan.JSONSerializer.Deserialize<SaveDataModel_2.CommonSaveData>(common);
		string island1 = PlayerPrefs.GetString(KEY_ISLAND1 + suffix, string.Empty);
		if (!string.IsNullOrEmpty(island1))
		{
			data.m_firstIslandData = Drarivan.JSONSerializer.Deserialize<SaveDataModel_2.FirstIslandData>(island1);
		}
		string island2 = PlayerPrefs.GetString(KEY_ISLAND2 + suffix, string.Empty);
		if (!string.IsNullOrEmpty(island2))
		{
			data.m_secondIslandData = Drarivan.JSONSerializer.Deserialize<SaveDataModel_2.SecondIslandData>(island2);
		}
		return data;
	}

	static Dictionary<string, string> Serialize(SaveDataModel_2 data)
	{
		Dictionary<string, string> ret = new Dictionary<string, string>();
		ret[KEY_COMMON] = Drarivan.JSONSerializer.Serialize(data.m_commonData);
		ret[KEY_ISLAND1] = Drarivan.JSONSerializer.Serialize(data.m_firstIslandData);
		if (data.m_secondIslandData != null)
		{
			ret[KEY_ISLAND2] = Drarivan.JSONSerializer.Serialize(data.m_secondIslandData);
		}
		return ret;
	}

	static void Copy(string fromSuffix, string toSuffix)
	{
		foreach (string key in new string[] { KEY_COMMON, KEY_ISLAND1, KEY_ISLAND2 })
		{
			if (PlayerPrefs.HasKey(key + fromSuffix))
			{
				PlayerPrefs.SetString(key + toSuffix, PlayerPrefs.GetString(key + fromSuffix));
			}
			else
			{
				PlayerPrefs.DeleteKey(key + toSuffix);
			}
		}
	}

	static void AddIfStored(Dictionary<string, string> saveData, string key)
	{
		if (PlayerPrefs.HasKey(key))
		{
			saveData[key] = PlayerPrefs.GetString(key);
		}
	}

	static BackupIslandList ToBackup(Dictionary<string, string> saveData, out string common)
	{
		BackupIslandList islands = new BackupIslandList();
		saveData.TryGetValue(KEY_COMMON, out common);
		saveData.TryGetValue(KEY_ISLAND1, out islands.island_1);
		if (!saveData.TryGetValue(KEY_ISLAND2, out islands.island_2))
		{
			islands.island_2 = string.Empty;
		}
		return islands;
	}
}
