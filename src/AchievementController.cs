/*
 * Tracks a progress counter for each achievement in a static save record and reports a percentage
 * to the game service. After the service says an achievement is complete, it queues a web request
 * that deposits that achievement's reward. Definitions are loaded lazily from a Resources asset
 * keyed by name, and only entries flagged IsSupportsUnlock are recorded or reported. CountUp and
 * Overwrite change counters and report. The two OnReport callbacks enqueue (name, ID) pairs at
 * 100%, and Update sends one queued pair at a time, marking the record on success. Counting,
 * overwriting and the permanent re-report do nothing while FriendIslandController.In() is true.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class AchievementController : MonoBehaviour {

	/// <summary>
	/// Set in Awake, so the most recently awakened instance is the one other code reaches.
	/// </summary>
	public static AchievementController sInstance;

	/// <summary>
	/// Static, so records outlive any single controller; each record holds a counter c and a flag u
	/// that becomes true once the reward deposit succeeds.
	/// </summary>
	private static AchievementSaveData m_SaveData = new AchievementSaveData();

	/// <summary>
	/// True from the moment a request starts until its callback runs, so Update never has two
	/// deposit requests in flight.
	/// </summary>
	private bool m_IsWebRequesting;
	/// <summary>
	/// Pairs of achievement name and the definition's numeric ID, filled by the report callbacks
	/// and drained one per request by Update.
	/// </summary>
	private Queue<KeyValuePair<string, int> > m_WebRequestQueue = new Queue<KeyValuePair<string, int> >();

	private static Dictionary<string, AchievementList.InnerClass> m_CachedCSVDataList = null;
	/// <summary>
	/// Built on first access and then reused; Dictionary.Add throws if two definitions share an
	/// AchievementName.
	/// </summary>
	private static Dictionary<string, AchievementList.InnerClass> m_CSVDataList
	{
		get
		{
			if (m_CachedCSVDataList == null) 
			{
				m_CachedCSVDataList = new Dictionary<string, AchievementList.InnerClass>();
				var achievementList = Resources.Load<AchievementList>("AchievementList.param");
				foreach(var data in achievementList.Param)
				{
					m_CachedCSVDataList.Add(data.AchievementName, data);
				}
			}
			return m_CachedCSVDataList;
		}
	}

	void Awake()
	{
		sInstance = this;
	}

	void Update()
	{
		if (m_WebRequestQueue == null || m_WebRequestQueue.Count == 0 || m_IsWebRequesting)
			return;

		DequeueWebRequest();
	}

	public static AchievementSaveData GetSaveData()
	{
		return m_SaveData;
	}

	/// <summary>
	/// Rebuilds the save data from model, keeping only names that are still supported, then adds a
	/// zero record for each supported definition the model lacked; e.g. model {A, X} with supported
	/// definitions {A, B} yields {A from model, B with c=0}, and X is dropped.
	/// </summary>
	public static void SetSaveData(AchievementSaveData model)
	{
		m_SaveData = new AchievementSaveData();
		foreach(var key in model.records.Keys)
		{
			if (IsSupporsUnlock (key))
				m_SaveData.records.Add (key, model.records [key]);
		}

		foreach(var achievementName in m_CSVDataList.Keys)
		{
			if (m_SaveData.records.ContainsKey (achievementName) == false && IsSupporsUnlock(achievementName)) 
			{
				AddNewRecord (achievementName);
			}
		}
	}

	/// <summary>
	/// Only starts the re-report when the game service has auto-login enabled.
	/// </summary>
	public void ResentUnlockAchievements ()
	{
        if (FriendIslandController.In())
			return;

		if (Singleton<GameService>.I.IsAutoLoginEnable()) {
			StartCoroutine(_ResentUnlockAchievements ());
		}
	}

	/// <summary>
	/// Waits one second, then polls authentication every ten seconds with no limit before
	/// overwriting the permanent counters.
	/// </summary>
	System.Collections.IEnumerator _ResentUnlockAchievements ()
	{
		yield return new WaitForSeconds (1.0f);
		while (!Singleton<GameService>.I.IsUserAuthenticated()) {
			Debug.Log ("Wait authenticate...");
			yield return new WaitForSeconds (10.0f);
		}

		Debug.Log ("Request unlock...");
		UnlockPermanentAchievements ();
	}

	/// <summary>
	/// Pushes current totals through Overwrite, which keeps the larger value, so running this again
	/// never lowers a counter.
	/// </summary>
	private void UnlockPermanentAchievements()
	{
        if (FriendIslandController.In())
			return;

		Overwrite ("TOTAL_WORK_DRARIVAN", PlayerController.GetAllCatCount ());
		// ショップ拡張
		Overwrite ("EXTEND_SHOP_HOUSE", ShopLevelController.GetShopLevel ());
		// フィールド大陸拡張
		Overwrite ("EXTEND_ISLAND_GROUND", ExtendFieldManager.m_ExtendedFieldIds.Count);
		// フィールド土台拡張
		Overwrite ("EXTEND_CLIFF_TOP", ExtendFieldManager.GetExtendedCliffTop ());
	}

	public void CountUpFacility (string facilityName, int count)
	{
		CountUp (facilityName, count);
	}

	/// <summary>
	/// Adds count both to a category counter and to a counter named after the enum value; e.g.
	/// CountUpItem(CORN, 3) adds 3 to FARM and 3 to CORN, each only if that name is a supported
	/// definition.
	/// </summary>
	public void CountUpItem(ItemList itemKind, int count)
	{
		switch(itemKind)
		{
		case ItemList.WHEAT:
		case ItemList.CORN:
		case ItemList.ASTRAGALUS:
		case ItemList.CARROT:
		case ItemList.POTATO:
		case ItemList.TOMATO:
		case ItemList.STRAWBERRY:
		case ItemList.CABBAGE:
		case ItemList.RICE:
		case ItemList.ADZUKI:
		case ItemList.SOYBEAN:
		case ItemList.ONION:
		case ItemList.PUMPKINCROP:
		case ItemList.COTTON:
		case ItemList.MUSHROOM_CROP:
			CountUp ("FARM", count);
			break;
		case ItemList.BANANA:
		case ItemList.APPLE:
		case ItemList.CACAO:
		case ItemList.COCONUT:
		case ItemList.ALMOND:
		case ItemList.PEAR:
			CountUp ("FRUIT", count);
			break;
		case ItemList.EGG:
		case ItemList.HONEY:
		case ItemList.MILK:
		case ItemList.PORK:
			CountUp ("ANIMAL", count);
			break;
		}
		// Runs for every item, so uncategorized items still count under their own name.
		CountUp(itemKind.ToString(), count);
	}

	public void CountUp(string achievementName, int count = 1)
	{
        if (FriendIslandController.In())
			return;

		if(!IsSupporsUnlock(achievementName))
			return;

		if(m_SaveData.records.ContainsKey(achievementName) == false)
			AddNewRecord(achievementName);
		
		// The counter grows without bound; only the reported percentage is clamped.
		m_SaveData.records[achievementName].c += count;

		// Reports on every call until u is set, so a finished achievement keeps being reported at
		// 100 until its deposit succeeds.
		if(IsSupporsUnlock(achievementName) && !HasUnlocked(achievementName))
		{
			ReportAchievement(achievementName, CalculateParcent(achievementName));
		}
	}

	/// <summary>
	/// Keeps the maximum of the stored and given counts; e.g. with c=5, Overwrite(name, 3) leaves 5
	/// but still reports.
	/// </summary>
	public void Overwrite(string achievementName, int count)
	{
		// Logged before the friend-island check, so it appears even when nothing changes.
		Debug.Log ("Achievement::Overwrite " + achievementName + " +" + count);

        if (FriendIslandController.In())
			return;

		if(!IsSupporsUnlock(achievementName))
			return;
		
		if(m_SaveData.records.ContainsKey(achievementName) == false)
			AddNewRecord(achievementName);
		
		if (count > m_SaveData.records [achievementName].c)
			m_SaveData.records [achievementName].c = count;
		
		if(IsSupporsUnlock(achievementName) && !HasUnlocked(achievementName))
			ReportAchievement(achievementName, CalculateParcent(achievementName));
	}

	/// <summary>
	/// Sets the busy flag first; each early return clears it and discards the dequeued pair without
	/// re-queuing it.
	/// </summary>
	void DequeueWebRequest()
	{
		m_IsWebRequesting = true;

		var kv = m_WebRequestQueue.Dequeue ();
		var achievementName = kv.Key;
		var index = kv.Value;

		Debug.Log("Dequeue " + index + " " + achievementName + " fCount:" + Time.frameCount);

		// A pair for an already deposited reward can be queued more than once because the service
		// may report 100 repeatedly; such duplicates are dropped here.
		if(m_SaveData.records[achievementName].u)
		{
			Debug.Log("Already sended request.");
			m_IsWebRequesting = false;
			return;
		}

		if(Application.internetReachability == NetworkReachability.NotReachable)
		{
			Debug.Log ("InternetReachability : " + NetworkReachability.NotReachable);
			m_IsWebRequesting = false;
			return;
		}

		// On success the record is marked and the present box rechecked; on failure only the busy
		// flag is cleared, so a retry needs another 100% report.
		WebRequest.sInstance.DepositAchievemntReward(index, 
		delegate(DepositAchievementModel depositAchievementModel)
			{
				Debug.Log("WebRequest DepositAchievementReward. Success");
				m_SaveData.records[achievementName].u = true;
				GameController.sInstance.CheckPresentBox();
				m_IsWebRequesting = false;
			}, 
		delegate()
			{
				Debug.Log("WebRequest DepositAchievementReward. False");
				m_IsWebRequesting = false;
			});
	}

	/// <summary>
	/// Maps the service's achievement ID back to a definition by linear search; reachability is
	/// checked later, at dequeue time.
	/// </summary>
	public void OnReportAchievementIOS(string achievementID, float percent)
	{
		Debug.Log("AC::OnReportAchievementIOS(" + percent + "). Success. " + achievementID + " fCount:" + Time.frameCount);

		if(percent < 100)
		{
			return;
		}

		int index = -1;
		string achievementName = string.Empty;
		foreach(var ac in m_CSVDataList.Keys)
		{
			if (m_CSVDataList[ac].AchievementID == achievementID) 
			{
				index = m_CSVDataList [ac].ID;
				achievementName = ac;
				break;
			}
		}
		if (index == -1) 
		{
			Debug.Log ("Not Found Index.");
			return;
		}
		m_WebRequestQueue.Enqueue (new KeyValuePair<string, int> (achievementName, index));
	}

	/// <summary>
	/// Unlike the iOS callback, this one drops the report immediately when offline, and unknown IDs
	/// return without logging.
	/// </summary>
	public void OnReportAchievement(string achievementID, int statusCode, int percent)
	{
		Debug.Log("AC::OnReportAchievement(" + percent + "). Success. " + achievementID + " fCount:" + Time.frameCount);

		if(percent < 100)
		{
			return;
		}

		if(Application.internetReachability == NetworkReachability.NotReachable)
		{
			Debug.Log ("InternetReachability : " + NetworkReachability.NotReachable);
			return;
		}

		int index = -1;
		string achievementName = string.Empty;
		foreach(var ac in m_CSVDataList.Keys)
		{
			if (m_CSVDataList[ac].AchievementID == achievementID) 
			{
				index = m_CSVDataList [ac].ID;
				achievementName = ac;
				break;
			}
		}
		if (index == -1) {
			return;
		}
		m_WebRequestQueue.Enqueue (new KeyValuePair<string, int> (achievementName, index));
	}

	static bool IsSupporsUnlock(string achievementName)
	{
		return m_CSVDataList.ContainsKey(achievementName) && m_CSVDataList[achievementName].IsSupportsUnlock;
	}

	/// <summary>
	/// Creates a missing record as a side effect, so it can be asked about any supported name.
	/// </summary>
	bool HasUnlocked(string achievementName)
	{
		if(!IsSupporsUnlock(achievementName))
			return false;
		
		if(m_SaveData.records.ContainsKey(achievementName) == false)
			AddNewRecord(achievementName);
		
		return m_SaveData.records[achievementName].u;
	}

	static void AddNewRecord(string achievementName)
	{
		var record = new AchievementSaveData.AchievementRecord();
		record.c = 0;
		record.u = false;
		m_SaveData.records.Add (achievementName, record);
	}

	static void RemoveRecord(string achievementName)
	{
		m_SaveData.records.Remove (achievementName);
	}

	/// <summary>
	/// Floors the percentage, so 99.9 is sent as 99 and the service sees 100 only once c reaches
	/// the definition's Count.
	/// </summary>
	void ReportAchievement(string achievementName, float percent)
	{
		Singleton<GameService>.I.ReportAchievement (m_CSVDataList [achievementName].AchievementID, Mathf.FloorToInt (percent), null);
	}

	/// <summary>
	/// Returns c / Count * 100 clamped to 0..100; e.g. c=3, Count=10 gives 30, and c=15 gives 150,
	/// which is clamped to 100.
	/// </summary>
	float CalculateParcent(string achievementName)
	{
		if(m_SaveData.records[achievementName].c == 0)
			return 0;

		var csv = m_CSVDataList[achievementName];

		var _sb = new System.Text.StringBuilder ();

		_sb.Append (achievementName);
		_sb.Append (" " + m_SaveData.records [achievementName].c);
		_sb.Append ("/" + csv.Count);
		_sb.Append ("(" + (((float)m_SaveData.records [achievementName].c) / csv.Count * 100) + "%)");

		return Mathf.Clamp((float)m_SaveData.records [achievementName].c / csv.Count * 100, 0, 100);
	}
}
