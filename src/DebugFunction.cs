/*
 * A MonoBehaviour holds debug switches that are set in the Unity inspector. Static properties
 * expose several of them through Instance and return a fixed fallback when Instance is null. Three
 * log switches are static fields instead, read without any instance, and IsEnableAnyFlag combines
 * both kinds into one check. The class also builds hard-coded asset bundle lists, a bracketed
 * timestamp string, and a string to UseRubyType conversion.
 */
using System.Collections.Generic;
using UnityEngine;
using System;
using CodeStage.AntiCheat.ObscuredTypes;

// デバッグ用関数みたいなもの
public class DebugFunction : MonoBehaviour
{
	private static DebugFunction m_Instance = null;
	public bool EnableNewAccessory = false;
	public bool EnableSkipCost = false;
	public bool EnableIsland2Story = false;
	public bool EnableClientEvent = false;
	public bool LogDownloadABUrl = false;
	/// <summary>
	/// These switches are static, so Unity does not serialize them or show them in the inspector;
	/// IsEnableAnyFlag reads them directly, independent of Instance.
	/// </summary>
	public static bool m_LogAPIResponse = false;
	public static bool m_LogSaveData = false;
	public static bool m_LogNetwork = false;
	public bool LogClothBuildingID = false;
	public bool m_EnableJalrizoDebugUI = false;
	public bool ENABLE_SHOP_ACCESSORY = false;
	public bool SHOW_ALL_SHOP_ACCESSORY = false;
	public bool ENABLE_SHOP_LAYOUT = false;
	public bool SHOW_ALL_SHOP_ITEM = false;
	public bool m_ShowJalrizoShopItem = false;
	public bool IS_LOG_FILE_SERVER_CLOTH_BUILDING = false;
	public int m_ShowClothStartEnum = 0;
	public bool m_IsLogParameterGet = false;
	public bool m_IsEnableJalrizoCoinEvent = false;
	public bool m_EnableShopDecoPart = false;
	public bool ENABLE_ORDER_PRESENT = false;
	public bool ENABLE_ORDER_COIN = false;
	public bool ENABLE_ORDER_REWARD_BONUS = false;
	public bool ENABLE_ORDER_REWARD_EXP_BONUS = false;
	public bool ENABLE_SNOOPY_COIN = false;
	public bool ENABLE_PKIDS_COIN = false;
	public bool ENABLE_ORDER_COUNT = false;
	public bool ENABLE_ITEM_GET_COUNT = false;
	public ItemGetCountEventUtil.EVENT_ID itemget_eventid = ItemGetCountEventUtil.EVENT_ID.XMAS_2015;
	public bool ENABLE_FISHING_CAMPAIGN = false;
	public bool ENABLE_FISH_DICTIONARY = false;
	public bool ENABLE_FLOWER_POINT = false;
	public bool ENABLE_EXPLORER_POINT = false;
	public bool ENABLE_FUNASSYI_PEAR = false;
	public bool ENABLE_FUNASSYI_ORDER = false;
	public bool ENABLE_PKIDS_ORDER = false;
	public bool ENABLE_ORDER_LISTPARTS = false;
	public bool m_EnableScoreEvent = false;
	
	// 文字色(黒)
	private static Color m_color_black = new Color(0.0f, 0.0f, 0.0f);
	// 文字色(白)
	private static Color m_color_white = new Color(1.0f, 1.0f, 1.0f);
	// 座標調整用(横)
	private static float sceneRatio = 0.05f;
	// 漢字対応フォント
	private static Font fontChinese = null;

	private static readonly string ISLAND2_MUST_DATA_LIST = "islandMustData";
	private static readonly string ISLAND2_OPENING_DATA_LIST = "islandOpeningData";


	// デバッグのリストを文字列にして取得します
	public static string GetListString(List<string> strings)
	{
		string ret = string.Empty;
		return ret;
	}
	
	
	// デバッグのディクショナリを文字列にして取得します
	public static string GetMapString(Dictionary<string, string> string_map)
	{
		string ret = string.Empty;
		return ret;
	}


	// ログ用の文字列表現を取得
	public static string GetArrayLog(int[] values)
	{
		string ret = string.Empty;
		
		return ret;
	}
	public static string GetArrayLog(ObscuredIntArray values)
	{
		string ret = string.Empty;
		return ret;
	}


	// ラベル表示(影付き)
	public static void AddShadowLogLabel(GameObject target , string text)
	{
	}
	
	
	// ラベル表示(影付き)
	public static void AddShadowLogLabel(GameObject target, string text, Vector3 offset_pos)
	{
	}
	
	
	// ラベル表示(影付き)(Scene用)
	public static void AddShadowLogLabelForScene(GameObject target, string text)
	{
	}
	
	
	// ラベル表示(影付き)(Scene用)
	public static void AddShadowLogLabelForScene(GameObject target, string text, Vector3 offset_pos)
	{
	}


	// ラベル表示
	public static void AddLogLabel(GameObject target , string text , Vector3 pos , string label_name , Color color)
	{
	}


	// ラベル表示(Scene用)
	private static void AddLogLabelForScene(GameObject target, string text, Vector3 pos, string label_name, Color color)
	{
	}


	// ラベル表示
	private static void AddLogLabel(
		GameObject target , 
		string text , 
		Vector3 pos , 
		string label_name , 
		Color color,
		int fontSize,
		float charSize,
		bool isScene)
	{
	}


	// 現在時刻
	public static string Time
	{
		get
		{
			// Uses the same pattern as CommonFunction.TimeString wrapped in square brackets,
			// giving 21 characters in local time.
			string temp = "[{0:yyyy/MM/dd HH:mm:ss}]";
			string timeText = string.Format(temp, System.DateTime.Now);
			return timeText;
		}
	}


	// 最初にDLするリストを取得
	public static List<AssetBundleModel> DebugAssetList()
	{
		// Each call builds a new list of three entries with version 0, so a caller may modify the
		// result without affecting later calls.
		List<AssetBundleModel> bundles = new List<AssetBundleModel>();
		AssetBundleModel model = null;
		model = new AssetBundleModel();
		model.name = "MDL_SecondMap_DL";
		model.version = 0;
		bundles.Add(model);
		model = new AssetBundleModel();
		model.name = "TEX_SecondMap_Field_DL";
		model.version = 0;
		bundles.Add(model);
		model = new AssetBundleModel();
		model.name = "TEX_SecondMap_Park_DL";
		model.version = 0;
		bundles.Add(model);
		return bundles;
	}


	// 最初にDLするリストを取得
	public static List<AssetBundleModel> DebugOpeningList()
	{
		// Built the same way as DebugAssetList, with five entries in a fixed order.
		List<AssetBundleModel> bundles = new List<AssetBundleModel>();
		AssetBundleModel model = null;
		model = new AssetBundleModel();
		model.name = "TEX_SecondStory_1_DL";
		model.version = 0;
		bundles.Add(model);
		model = new AssetBundleModel();
		model.name = "TEX_SecondStory_2_DL";
		model.version = 0;
		bundles.Add(model);
		model = new AssetBundleModel();
		model.name = "TEX_SecondStory_3_DL";
		model.version = 0;
		bundles.Add(model);
		model = new AssetBundleModel();
		model.name = "TEX_SecondStory_4_DL";
		model.version = 0;
		bundles.Add(model);
		model = new AssetBundleModel();
		model.name = "TEX_SecondStory_op_bg_DL";
		model.version = 0;
		bundles.Add(model);
		return bundles;
	}


	// 2つ目の島情報のリストの取得をする
	public static void GetIsland2MustAssetList(
		bool isLoadOpening,
		Action<Island2MustAssetModel> _onSucceed, 
		Action _onFailed)
	{
	}


	// ルビーのタイプをUseRubyTypeに変換する
	private static UseRubyType ComvertUseRubyType(string type)
	{
		// Enum.Parse is case-sensitive here. It throws ArgumentException for a name that is not a
		// UseRubyType member and ArgumentNullException for null, and it also accepts numeric
		// strings as enum values.
		return (UseRubyType)System.Enum.Parse(typeof(UseRubyType), type);
	}
	
	public static void DebugCheckRuby(
		string type,														// チケットタイプ
		string amount,														// 個数
		ItemList itemName,													// チケット対象のアイテム
		bool skipAll)														// スキップ状態
	{
	}


	public static void test_something()
	{
	}
	
	public static DebugFunction Instance
	{
		get
		{
			return null;
		}
	}

	// 新しる配置されたアクセサリのアイテムデータを有効する
	public static bool m_EnableNewAccessory
	{
		get
		{
			// Each wrapper below follows this pattern: read the inspector field through Instance,
			// or fall back to false when there is no instance.
			return (Instance != null) ? Instance.EnableNewAccessory : false;
		}
	}

	// 原宿と丘のコインが足りない時、工事をできるかどうか
	public static bool m_EnableSkipCost
	{
		get
		{
			return (Instance != null) ? Instance.EnableSkipCost : false;
		}
	}

	// 2つ目の島のストーリーを有効にする
	public static bool m_EnableIsland2Story
	{
		get
		{
			return (Instance != null) ? Instance.EnableIsland2Story : false;
		}
	}

	// クライアントイベントを識別します。
	public static bool m_EnableClientEvent
	{
		get
		{
			return (Instance != null) ? Instance.EnableClientEvent : false;
		}
	}
	
	// DL用AssetBundleのURLをログに吐き出します。
	public static bool m_LogDownloadABUrl
	{
		get
		{
			return (Instance != null) ? Instance.LogDownloadABUrl : false;
		}
	}

	// 図案系(オシャレ/アクセサリTとか)の何かしらの処理があった場合に、
	// 処理が行われた建物のObjectIDと名前を出力するログを出します
	public static bool m_LogClothBuildingID
	{
		get
		{
			return (Instance != null) ? Instance.LogClothBuildingID : false;
		}
	}

	// WegameのデバッグUIを表示するか
	public static bool EnableJalrizoDebugUI
	{
		get
		{
			// The only wrapper whose fallback is true, so with no instance the debug UI counts as
			// enabled.
			return (Instance != null) ? Instance.m_EnableJalrizoDebugUI : true;
		}
	}


	// false固定のフラグが有効にされていないかをチェック
	public static bool IsEnableAnyFlag()
	{
		// Checks the instance-backed wrappers and the three static log fields together; any single
		// one that is set returns true.
		if (m_EnableNewAccessory ||
		    m_EnableSkipCost ||
		    m_EnableIsland2Story ||
		    m_EnableClientEvent ||
		    m_LogDownloadABUrl ||
		    m_LogAPIResponse ||
		    m_LogSaveData ||
		    m_LogNetwork ||
		    m_LogClothBuildingID)
		{return true;}

		// Because EnableJalrizoDebugUI falls back to true, this method returns true whenever
		// Instance is null.
		if (EnableJalrizoDebugUI)
		{
			return true;
		}

		return false;
	}


	// ショップ中のJsonで指定されたものだけ表示する
	public static bool ShowJalrizoShopItem
	{
		get
		{
			return (Instance != null) ? Instance.m_ShowJalrizoShopItem : false;
		}
	}


	// APIのGET時のパラメータをログにだすかどうか
	public static bool IsLogParameterGet
	{
		get
		{
			return (Instance != null) ? Instance.m_IsLogParameterGet : false;
		}
	}
}
