using System;
using System.Collections.Generic;
using Drarivan.Models;
using UnityEngine;

/// <summary>
/// Visits to other players' islands. MoveIsland leaves for a user's island and BackToHome goes back to
/// the player's own; both reload the island through the SwitchFriendIsland scene (FriendIslandSwitch),
/// which fetches the friend's save, hands it in (SetFriendIslandSaveData) and flags the loaded save as a
/// friend's (SaveDataManager.SetFriendSaveData): In() is that flag.
/// While a friend's island is shown its save stands in the save store, never written back, and the
/// player's own save waits here (also in the preferences, so a visit that never ends loses nothing:
/// the next start puts it back). The player's money, level and items are the ones they had on leaving
/// (GetMoneyFromMyIsland ...), since the island's PlayerController then shows the friend's island.
/// </summary>
public static class FriendIslandController
{
	private const string SWITCH_SCENE = "SwitchFriendIsland";
	private const string MY_SAVE_KEY = "FriendIslandMySave";
	private const string REGISTER_FINISHED_KEY = "FriendIslandRegisterFinished";
	private const string DECO_LIST_PATH = "IslandDecoShopList.param";
	private const string FIREWORKS_PATH = "Fireworks";

	/// <summary>The island being visited or moved to; empty for the player's own.</summary>
	private static string s_MoveIslandUserId = string.Empty;
	private static FriendListDetailModel s_FriendDetail = null;
	/// <summary>The player's own save while away (null at home).</summary>
	private static UserBackupModel s_MySave = null;
	private static SaveDataModel_2 s_MySaveData = null;
	private static int s_MyLevel = 1;
	private static long s_MyMoney = 0;
	private static int[] s_MyItemCount = new int[0];
	private static GameObject[] s_FireworkPrefabs = null;

	/// <summary>What the visited island offers: cat food, butterflies, the collaboration visitor.</summary>
	public static bool IsCatFood;
	public static bool IsButterfly;
	public static bool IsFunassyi;
	public static string s_subData;

	/// <summary>The friend's island could not be fetched before the switch started.</summary>
	public static bool FaildLoad;

	static FriendIslandController()
	{
		// A visit the app did not come back from: the player's own save goes back into the store.
		string mySave = PlayerPrefs.GetString(MY_SAVE_KEY, string.Empty);
		if (!string.IsNullOrEmpty(mySave) && !SaveDataManager.IsFriendSaveData())
		{
			UserBackupModel save = Drarivan.JSONSerializer.TryDeserialize<UserBackupModel>(mySave);
			if (save != null)
			{
				SaveDataManager.WriteStringData(save.common, save.islands);
			}
			PlayerPrefs.DeleteKey(MY_SAVE_KEY);
			PlayerPrefs.Save();
		}
	}

	/// <summary>True while a friend's island is shown.</summary>
	public static bool In()
	{
		return SaveDataManager.IsFriendSaveData();
	}

	/// <summary>The player has registered their island's name (kept on the device).</summary>
	public static bool HasRegisterFinished
	{
		get { return PlayerPrefs.GetInt(REGISTER_FINISHED_KEY, 0) != 0; }
		set { PlayerPrefs.SetInt(REGISTER_FINISHED_KEY, value ? 1 : 0); }
	}

	public static string MoveIslandUserId
	{
		get { return s_MoveIslandUserId; }
	}

	/// <summary>The visited island's owner; 0 on the player's own island.</summary>
	public static int GetFriendUserId()
	{
		int userId;
		return int.TryParse(s_MoveIslandUserId, out userId) ? userId : 0;
	}

	/// <summary>The visited island as the lists show it (its like count follows the player's likes).</summary>
	public static FriendListDetailModel GetFriendIslandDetail()
	{
		return s_FriendDetail;
	}

	public static void SetFriendIslandDetail(FriendListDetailModel detail)
	{
		s_FriendDetail = detail;
	}

	/// <summary>
	/// Goes to userId's island. isOfficial: the island is an official one a news page links to.
	/// From the player's own island, it is saved first and its save set aside.
	/// </summary>
	public static void MoveIsland(string userId, FriendListDetailModel detail, bool isOfficial)
	{
		if (!In())
		{
			if (MapController.sInstance != null && PlayerController.sInstance != null)
			{
				MapController.sInstance.UpdateLeaveTime();
			}
			GameController.SaveAll();
			s_MySave = SaveDataManager.CreateBackupModel();
			s_MySaveData = null;
			PlayerPrefs.SetString(MY_SAVE_KEY, Drarivan.JSONSerializer.Serialize(s_MySave));
			PlayerPrefs.Save();
			if (PlayerController.sInstance != null)
			{
				s_MyLevel = PlayerController.GetLevel();
				s_MyMoney = PlayerController.GetMoney();
				s_MyItemCount = (int[])PlayerController.sInstance.m_ItemCount.Clone();
			}
		}
		s_MoveIslandUserId = userId;
		s_FriendDetail = detail;
		FaildLoad = false;
		// The visit starts on the island the player is on (FriendIslandSwitch falls back to the first).
		GameController.LoadMapNo = PlayerController.sInstance != null ? (int)PlayerController.sInstance.GetMapType() : -1;
		SaveDataManager.LoadFinishFlag = false;
		Application.LoadLevel(SWITCH_SCENE);
	}

	/// <summary>
	/// Back to the player's own island, on the island they left it from; the friends' map opens there
	/// (GameController.BackToHome). isLoadError: the friend's island failed to load.
	/// </summary>
	public static void BackToHome(bool isLoadError = false)
	{
		if (!In())
		{
			GameController.SaveAll();
		}
		else
		{
			GameController.BackToHome = true;
		}
		SaveDataModel_2 mySave = GetMyIslandData();
		GameController.LoadMapNo = mySave != null ? (int)mySave.m_commonData.user.curMap : -1;
		s_MoveIslandUserId = string.Empty;
		s_FriendDetail = null;
		SaveDataManager.LoadFinishFlag = false;
		Application.LoadLevel(SWITCH_SCENE);
	}

	/// <summary>
	/// The switch scene starts: the store is readied for the island it loads. Going home, the player's
	/// own save goes back in; going to a friend, the store is emptied until the friend's save comes
	/// (an island that sends none is shown empty).
	/// </summary>
	public static void OnStartLoadIsland()
	{
		if (string.IsNullOrEmpty(s_MoveIslandUserId))
		{
			_RestoreMySave();
		}
		else
		{
			SaveDataManager.WriteStringData(string.Empty, null);
		}
	}

	/// <summary>The friend's island cannot be shown: the player's own island loads instead.</summary>
	public static void CancelMoveIsland()
	{
		s_MoveIslandUserId = string.Empty;
		s_FriendDetail = null;
		_RestoreMySave();
	}

	/// <summary>
	/// Puts a friend's divided save (the common text, then island 1's and island 2's) in the store;
	/// version is its format version. False when it cannot be read.
	/// </summary>
	public static bool SetFriendIslandSaveData(string commonData, List<string> islandList, out int version)
	{
		version = 0;
		List<UserBackupIslandModel> islands = new List<UserBackupIslandModel>();
		try
		{
			SaveDataModel_2.CommonSaveData common = Drarivan.JSONSerializer.Deserialize<SaveDataModel_2.CommonSaveData>(commonData);
			if (common == null)
			{
				return false;
			}
			version = common.version;
			for (int i = 0; i < islandList.Count; i++)
			{
				if (string.IsNullOrEmpty(islandList[i]))
				{
					continue;
				}
				if (i == 0)
				{
					Drarivan.JSONSerializer.Deserialize<SaveDataModel_2.FirstIslandData>(islandList[i]);
				}
				else
				{
					Drarivan.JSONSerializer.Deserialize<SaveDataModel_2.SecondIslandData>(islandList[i]);
				}
				islands.Add(new UserBackupIslandModel { islandId = i + 1, data = islandList[i] });
			}
		}
		catch (Exception e)
		{
			Debug.LogError("SetFriendIslandSaveData: " + e.Message);
			return false;
		}
		SaveDataManager.WriteStringData(commonData, islands);
		return true;
	}

	/// <summary>
	/// Puts a friend's save of the old single-text form (SaveDataModel) in the store.
	/// </summary>
	public static bool SetFriendIslandSaveData(string saveData, out int version)
	{
		version = 0;
		SaveDataModel save;
		try
		{
			save = Drarivan.JSONSerializer.Deserialize<SaveDataModel>(saveData);
		}
		catch (Exception e)
		{
			Debug.LogError("SetFriendIslandSaveData: " + e.Message);
			return false;
		}
		if (save == null || save.m_commonData == null)
		{
			return false;
		}
		version = save.m_commonData.version;
		List<string> islandList = new List<string>();
		islandList.Add(Drarivan.JSONSerializer.Serialize(save.m_firstIslandData));
		return SetFriendIslandSaveData(Drarivan.JSONSerializer.Serialize(save.m_commonData), islandList, out version);
	}

	/// <summary>The player's own save: the one set aside while away, else the loaded one.</summary>
	public static SaveDataModel_2 GetMyIslandData()
	{
		if (s_MySave == null)
		{
			return SaveDataManager.GetSaveData();
		}
		if (s_MySaveData == null && !string.IsNullOrEmpty(s_MySave.common))
		{
			try
			{
				SaveDataModel_2 data = new SaveDataModel_2();
				data.m_commonData = Drarivan.JSONSerializer.Deserialize<SaveDataModel_2.CommonSaveData>(s_MySave.common);
				foreach (UserBackupIslandModel island in s_MySave.GetIslands())
				{
					if (island.islandId == 1)
					{
						data.m_firstIslandData = Drarivan.JSONSerializer.Deserialize<SaveDataModel_2.FirstIslandData>(island.data);
					}
					else if (island.islandId == 2)
					{
						data.m_secondIslandData = Drarivan.JSONSerializer.Deserialize<SaveDataModel_2.SecondIslandData>(island.data);
					}
				}
				s_MySaveData = data;
			}
			catch (Exception e)
			{
				Debug.LogError("GetMyIslandData: " + e.Message);
			}
		}
		return s_MySaveData;
	}

	/// <summary>The fireworks the player's own island has up.</summary>
	public static FireworksInfoModel GetMyIslandFireworks()
	{
		if (PlayerController.sInstance == null || PlayerController.sInstance.m_MyIslandInfo == null)
		{
			return null;
		}
		return PlayerController.sInstance.m_MyIslandInfo.fireworks;
	}

	/// <summary>One prefab per island decoration of the decoration shop (FireworksInfoModel.typeId).</summary>
	public static GameObject[] GetFireworkPrefabs()
	{
		if (s_FireworkPrefabs == null)
		{
			IslandDecoShopList list = ResUtils.LoadResource(DECO_LIST_PATH) as IslandDecoShopList;
			int count = (list != null && list.Param != null) ? list.Param.Length : 0;
			s_FireworkPrefabs = new GameObject[count];
			for (int i = 0; i < count; i++)
			{
				s_FireworkPrefabs[i] = ResUtils.LoadResource(FIREWORKS_PATH + i) as GameObject;
			}
		}
		return s_FireworkPrefabs;
	}

	public static long GetMoneyFromMyIsland()
	{
		return s_MyMoney;
	}

	/// <summary>Money earned or spent on a friend's island goes to the player's own; false when short.</summary>
	public static bool AddMoneyToMyIsland(long addMoney)
	{
		if (s_MyMoney + addMoney < 0)
		{
			return false;
		}
		s_MyMoney += addMoney;
		return true;
	}

	public static int GetLevelFromMyIsland()
	{
		return In() ? s_MyLevel : PlayerController.GetLevel();
	}

	public static int GetMyIslandItemCount(ItemList item)
	{
		if (!In())
		{
			return PlayerController.GetItemCount(item);
		}
		int index = (int)item;
		return (index >= 0 && index < s_MyItemCount.Length) ? s_MyItemCount[index] : 0;
	}

	private static void _RestoreMySave()
	{
		if (s_MySave == null)
		{
			return;
		}
		SaveDataManager.WriteStringData(s_MySave.common, s_MySave.islands);
		s_MySave = null;
		s_MySaveData = null;
		PlayerPrefs.DeleteKey(MY_SAVE_KEY);
		PlayerPrefs.Save();
	}
}
