/*
 * Keeps score-event state in Unity PlayerPrefs, one key per value, named by a prefix constant plus
 * the event id, with "_" and the item id added for per-item values. Each value has static get, set
 * and remove methods, and the class holds no state of its own. The two bulk methods at the end
 * take server models and write them through these setters. An event's target item ids are stored
 * as one comma-joined string, which GetTargetItemList parses back into a list.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using UnityEngine;

public class ScoreEventPrefsAccessor
{
	/// <summary>
	/// Key prefixes. The id is appended with no separator, so event 3, item 12 gives
	/// "ScoreEvent_GotPoint3_12". The "_" keeps event 1, item 23 apart from event 12, item 3.
	/// </summary>
	const string EVENT_GOT_POINT 			= "ScoreEvent_GotPoint";
	const string EVENT_TOTAL_POINT 			= "ScoreEvent_TotalPoint";
	const string EVENT_UPDATE_CHECK 		= "ScoreEvent_EvolveCheck";
	const string EVENT_ID					= "ScoreEvent_EventId";
	const string EVENT_REMAINING			= "ScoreEvent_EventRemaining";
	const string PLAYABLE_REMAINING			= "ScoreEvent_PlayableRemaining";
	const string ICON_IMAGE_NAME			= "ScoreEvent_IconImageName";
	const string ICON_IMAGE_HEIGHT			= "ScoreEvent_IconImageHeight";
	const string ICON_IMAGE_WIDTH			= "ScoreEvent_IconImageWidth";
	const string URL						= "ScoreEvent_URL";
	const string TARGET_ITEM				= "ScoreEvent_TargetItem";
	const string TARGET_ITEM_LIST			= "ScoreEvent_TargetItemList";

	// スコアイベントID毎のgot_point取得/更新
	public static int GetItemCount(int scoreEventId, int itemId){
		// A missing key reads as 0, PlayerPrefs' default, so an item that was never counted
		// returns zero.
		return PlayerPrefs.GetInt(EVENT_GOT_POINT+scoreEventId+"_"+itemId);
	}
	public static void AddItemCount(int scoreEventId, int itemId, int count){
		// Read-modify-write: a stored 5 plus a count of 3 stores 8. A negative count lowers the
		// total.
		PlayerPrefs.SetInt(EVENT_GOT_POINT+scoreEventId+"_"+itemId,GetItemCount(scoreEventId, itemId)+count);
	}
	public static void ResetItemCount(int scoreEventId, int itemId)
	{
		// Reset keeps the key with value 0, while Remove deletes it, yet GetItemCount returns 0
		// after either.
		PlayerPrefs.SetInt(EVENT_GOT_POINT+scoreEventId+"_"+itemId,0);
	}
	public static void RemoveItemCount(int scoreEventId ,int itemId)
	{
		PlayerPrefs.DeleteKey(EVENT_GOT_POINT+scoreEventId+"_"+itemId);
	}

	// スコアイベントID毎のtotal_point取得/更新
	public static int GetTotalPoint(int scoreEventId){
		return PlayerPrefs.GetInt(EVENT_TOTAL_POINT+scoreEventId);
	}
	public static void SetTotalPoint(int scoreEventId, int point){
		PlayerPrefs.SetInt(EVENT_TOTAL_POINT+scoreEventId, point);
	}

	public static void RemoveTotalPoint(int scoreEventId)
	{
		PlayerPrefs.DeleteKey(EVENT_TOTAL_POINT+scoreEventId);
	}

	// スコアイベントID毎の更新チェックポイント取得/チェック/削除
	public static bool IsUpdateCheckPointSame(int scoreEventId, int point)
	{
		// The -1 default marks "nothing stored", so this is false for any point when the key is
		// missing, except for a point of -1, which then compares as true.
		return PlayerPrefs.GetInt(EVENT_UPDATE_CHECK+scoreEventId,-1) == point;
	}

	public static void SetUpdateCheckPoint(int scoreEventId, int point){
		PlayerPrefs.SetInt(EVENT_UPDATE_CHECK+scoreEventId,point);
	}

	public static void RemoveUpdateCheckPoint(int scoreEventId)
	{
		PlayerPrefs.DeleteKey(EVENT_UPDATE_CHECK+scoreEventId);
	}

	// スコアイベントIDの有効状態
	public static bool IsIdEnable(int scoreEventId)
	{
		// Only a stored 1 counts as enabled. A missing key reads 0 and so is disabled.
		return PlayerPrefs.GetInt(EVENT_ID+scoreEventId,0) == 1;
	}
	public static void SetIdEnable(int scoreEventId)
	{
		PlayerPrefs.SetInt (EVENT_ID+scoreEventId, 1);
	}

	public static void RemoveIdEnable(int scoreEventId)
	{
		PlayerPrefs.DeleteKey(EVENT_ID+scoreEventId);
	}

	//スコアイベント残り時間
	public static float GetEventRemaining(int scoreEventId)
	{
		// Returns 0 when no remaining time has been stored for the event.
		return PlayerPrefs.GetFloat(EVENT_REMAINING+scoreEventId,0);
	}
	public static void SetEventRemaining(int scoreEventId, float eventRemaining)
	{
		PlayerPrefs.SetFloat (EVENT_REMAINING+scoreEventId, eventRemaining);
	}
	public static void RemoveEventRemaining(int scoreEventId)
	{
		PlayerPrefs.DeleteKey(EVENT_REMAINING+scoreEventId);
	}

	//スコアイベントプレイ可能残り時間
	public static float GetPlayableRemaining(int scoreEventId)
	{
		return PlayerPrefs.GetFloat(PLAYABLE_REMAINING+scoreEventId,0);
	}
	public static void SetPlayableRemaining(int scoreEventId, float playableRemaining)
	{
		PlayerPrefs.SetFloat (PLAYABLE_REMAINING+scoreEventId,playableRemaining);
	}
	public static void RemovePlayableRemaining(int scoreEventId)
	{
		PlayerPrefs.DeleteKey(PLAYABLE_REMAINING+scoreEventId);
	}

	//スコアイベントアイコン名前
	public static string GetIconImageName(int scoreEventId)
	{
		// Returns null when the key is missing, so callers can tell an unset name from a stored
		// one.
		return PlayerPrefs.GetString(ICON_IMAGE_NAME+scoreEventId, null);
	}
	public static void SetIconImageName(int scoreEventId, string iconImageName)
	{
		PlayerPrefs.SetString (ICON_IMAGE_NAME+scoreEventId, iconImageName);
	}
	public static void RemoveIconImageName(int scoreEventId)
	{
		PlayerPrefs.DeleteKey(ICON_IMAGE_NAME+scoreEventId);
	}
	//スコアイベントアイコン縦サイズ
	public static string GetIconImageHeight(int scoreEventId)
	{
		// Height and width are stored as strings, exactly as given, not as numbers.
		return PlayerPrefs.GetString(ICON_IMAGE_HEIGHT+scoreEventId, null);
	}
	public static void SetIconImageHeight(int scoreEventId, string iconImageHeight)
	{
		PlayerPrefs.SetString (ICON_IMAGE_HEIGHT+scoreEventId, iconImageHeight);
	}
	public static void RemoveIconImageHeight(int scoreEventId)
	{
		PlayerPrefs.DeleteKey(ICON_IMAGE_HEIGHT+scoreEventId);
	}

	//スコアイベントアイコン横サイズ
	public static string GetIconImageWidth(int scoreEventId)
	{
		return PlayerPrefs.GetString(ICON_IMAGE_WIDTH+scoreEventId, null);
	}
	public static void SetIconImageWidth(int scoreEventId, string iconImageWidth)
	{
		PlayerPrefs.SetString (ICON_IMAGE_WIDTH+scoreEventId, iconImageWidth);
	}
	public static void RemoveIconImageWidth(int scoreEventId)
	{
		PlayerPrefs.DeleteKey(ICON_IMAGE_WIDTH+scoreEventId);
	}

	//スコアイベントバナーURL
	public static string GetURL(int scoreEventId)
	{
		return PlayerPrefs.GetString(URL+scoreEventId, null);
	}
	public static void SetURL(int scoreEventId, string url)
	{
		PlayerPrefs.SetString (URL+scoreEventId, url);
	}
	public static void RemoveURL(int scoreEventId)
	{
		PlayerPrefs.DeleteKey(URL+scoreEventId);
	}

	//ターゲットポイントリストの取得
	public static int GetPoint(int scoreEventId, int itemId)
	{
		// Target points use their own prefix, separate from the got-point counts, with the same
		// event and item key shape. A missing key reads 0.
		return PlayerPrefs.GetInt(TARGET_ITEM+scoreEventId+"_"+itemId);
	}
	public static void SetPoint(int scoreEventId, int itemId, int point)
	{
		PlayerPrefs.SetInt(TARGET_ITEM+scoreEventId+"_"+itemId, point);
	}
	public static void RemovePoint(int scoreEventId, int itemId)
	{
		PlayerPrefs.DeleteKey(TARGET_ITEM+scoreEventId+"_"+itemId);
	}

	//対象アイテムリストSET
	static string GetTargetItemListString(int scoreEventId)
	{
		// Private raw access to the comma-joined id list. Only GetTargetItemList and the bulk item
		// setter use it.
		return PlayerPrefs.GetString(TARGET_ITEM_LIST+scoreEventId, null);
	}
	static void SetTargetItemList(int scoreEventId, string data)
	{
		PlayerPrefs.SetString(TARGET_ITEM_LIST+scoreEventId, data);
	}

	//対象アイテムリストの取得
	public static List<int> GetTargetItemList(int scoreEventId)
	{
		var targetItemListString = GetTargetItemListString(scoreEventId);
		var targetItemList = new List<int>();
		// A null or empty string yields an empty list instead of being parsed.
		if(!string.IsNullOrEmpty(targetItemListString)){
			// "4,7,9" becomes [4, 7, 9]. A piece that is not an integer, such as the empty piece
			// after a trailing comma, makes int.Parse throw.
			var splitItemList = targetItemListString.Split(new[] { ',' });
			foreach(var splitItemId in splitItemList){
				targetItemList.Add(int.Parse(splitItemId));
			}
		}
		return targetItemList;
	}

	//対象アイテムリストの削除
	public static void RemoveTargetItemList(int scoreEventId)
	{
		PlayerPrefs.DeleteKey(TARGET_ITEM_LIST+scoreEventId);
	}

	//スコアイベントModelからテーブルに保存する
	public static void SetScoreEventMasterServerModel(ScoreEventMasterServerModel model)
	{
		// Marks the event enabled, then stores its remaining times, icon fields and URL. Total
		// points, item counts and the update check point are left unchanged.
		SetIdEnable(model.scoreEventId);
		SetEventRemaining(model.scoreEventId, model.eventRemaining);
		SetPlayableRemaining(model.scoreEventId, model.playableRemaining);
		SetIconImageName(model.scoreEventId, model.iconImageName);
		SetIconImageHeight(model.scoreEventId, model.iconImageHeight);
		SetIconImageWidth(model.scoreEventId, model.iconImageWidth);
		SetURL(model.scoreEventId, model.url);
	}

	// スコアイベントItemPointModelからテーブルを方処理単位で保存する
	public static void SetScoreEventItemPointMasterServerModel(List<ScoreEventItemPointMasterServerModel> modelList)
	{
		// Groups item ids by event id, so each event's list string is written once after all
		// points are stored.
		var scoreEventIdItemIdDictionary = new Dictionary<int, List<string>>();
		foreach(var model in modelList)
		{
			SetPoint(model.scoreEventId, model.itemId, model.point);

			if(!scoreEventIdItemIdDictionary.ContainsKey(model.scoreEventId)){
				scoreEventIdItemIdDictionary.Add(model.scoreEventId, new List<string>());
			}
			// If an item repeats for one event, its id appears twice in the list, and the point
			// from its last model is the one kept.
			scoreEventIdItemIdDictionary[model.scoreEventId].Add(model.itemId.ToString());
		}

		// Models (event 1, item 4), (1, 7) and (2, 4) store "4,7" for event 1 and "4" for event 2.
		// An event's list is replaced as a whole. Events not in modelList keep their old list, and
		// an empty modelList writes nothing.
		foreach(var scoreEventId in scoreEventIdItemIdDictionary.Keys){
			var itemIdList = scoreEventIdItemIdDictionary[scoreEventId];
			SetTargetItemList(scoreEventId, string.Join(",", itemIdList.ToArray()));
		}
	}
}
