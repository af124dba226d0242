/*
 * Keeps each setting under its own PlayerPrefs key, read and written through static get/set pairs.
 * Booleans go through GetBool and SetBool and are stored as 1 or 0. Strings and counts use
 * PlayerPrefs directly, with an empty or zero default. Nothing here calls PlayerPrefs.Save, so
 * writes reach disk whenever Unity saves its prefs. Renaming a key string loses the value stored
 * under the old key.
 */
using UnityEngine;

/// <summary>
/// The game's settings and small flags in PlayerPrefs, one key each. Switches that the player
/// turns off (sound, push, SNS, chat) default to on; the rest default to off or empty.
/// </summary>
public class PrefsAccessor
{
	/// <summary>
	/// The stored value is the inverse of GetFirstActive: the key holds true once the first start
	/// is done.
	/// </summary>
	const string FIRST_ACTIVE				= "FirstActive";
	const string USER_CREATE_SUCCESS		= "UserCreateSuccess";
	const string ADVANCED					= "Advanced";
	const string USE_SE						= "UseSE";
	const string USE_BGM					= "UseBGM";
	const string USE_PUSH					= "UsePush";
	const string USE_SECURITY				= "UseSecurity";
	const string USE_STOPPER				= "UseStopper";
	const string USE_SNS					= "UseSNS";
	const string USE_JALRIZO_CHAT			= "UseJalrizoChat";
	const string SAVING_DECO				= "SavingDeco";
	const string SAVING_SOUND				= "SavingSound";
	const string FUNASSYI_MOLE_COUNT		= "FunassyiMoleCount";
	const string FUNASSYI_MOLE_TERM			= "FunassyiMoleTerm";
	const string ITEM_GET_COUNT_EVENT_NOTE	= "ItemGetCountEventNote";
	/// <summary>
	/// Prefix only. The campaign name is appended to it, giving one key per campaign.
	/// </summary>
	const string CAMPAIGN_BADGE_SHOWN		= "CampaignBadgeShown_";
	const string SHOP_DECOPARTS_LIST		= "ShopDecoPartsList";
	const string ACCESSORY_BODY_SPACE		= "AccessoryBodySpaceList";
	const string ACCESSORY_HEAD_SPACE		= "AccessoryHeadSpaceList";
	const string ACCESSORY_RECOMMEND_SPACE	= "AccessoryRecommendSpaceList";
	const string ACCESSORY_COORDINATE_SPACE	= "AccessoryCoordinateSpaceList";

	/// <summary>
	/// Any stored non-zero value reads as true. The default applies only when the key is missing,
	/// as on a fresh install.
	/// </summary>
	static bool GetBool(string key, bool defaultValue)
	{
		return PlayerPrefs.GetInt(key, defaultValue ? 1 : 0) != 0;
	}

	static void SetBool(string key, bool value)
	{
		PlayerPrefs.SetInt(key, value ? 1 : 0);
	}

	// 初回起動: true until SetFirstActive(true) records that the first start (or a restore from
	// the server) has set up the save data.
	public static bool GetFirstActive()
	{
		// On a fresh install the key is missing, so GetBool gives false and this returns true
		// until SetFirstActive(true) is called.
		return !GetBool(FIRST_ACTIVE, false);
	}
	public static void SetFirstActive(bool activated)
	{
		SetBool(FIRST_ACTIVE, activated);
	}

	// ユーザー作成成功
	public static void SetUserCreateSccess(bool success)
	{
		// Write-only here; this class has no getter for this key.
		SetBool(USER_CREATE_SUCCESS, success);
	}

	// 引き継ぎ設定済み
	public static void SetAdvanced(bool isAdvanced)
	{
		SetBool(ADVANCED, isAdvanced);
	}

	// サウンド
	public static bool GetUseSE()
	{
		// The sound switches read true when never set, so a new player hears sound until turning
		// it off.
		return GetBool(USE_SE, true);
	}
	public static void SetUseSE(bool use)
	{
		SetBool(USE_SE, use);
	}
	public static bool GetUseBGM()
	{
		return GetBool(USE_BGM, true);
	}
	public static void SetUseBGM(bool use)
	{
		SetBool(USE_BGM, use);
	}

	// プッシュ通知
	public static bool GetUsePush()
	{
		return GetBool(USE_PUSH, true);
	}
	public static void SetUsePush(bool use)
	{
		SetBool(USE_PUSH, use);
	}

	// 家族の安心設定
	public static bool GetUseSecurity()
	{
		// The family and spending switches default to off until the player sets them.
		return GetBool(USE_SECURITY, false);
	}
	public static void SetUseSecurity(bool use)
	{
		SetBool(USE_SECURITY, use);
	}

	// 課金ストッパー
	public static bool GetUseStopper()
	{
		return GetBool(USE_STOPPER, false);
	}
	public static void SetUseStopper(bool use)
	{
		SetBool(USE_STOPPER, use);
	}

	// SNS
	public static bool GetUseSNS()
	{
		return GetBool(USE_SNS, true);
	}
	public static void SetUseSNS(bool use)
	{
		SetBool(USE_SNS, use);
	}

	// チャット
	public static bool GetUseJalrizoChat()
	{
		return GetBool(USE_JALRIZO_CHAT, true);
	}
	public static void SetUseJalrizoChat(bool use)
	{
		SetBool(USE_JALRIZO_CHAT, use);
	}

	// 省メモリモード
	public static bool GetSavingDeco()
	{
		return GetBool(SAVING_DECO, false);
	}
	public static void SetSavingDeco(bool saving)
	{
		SetBool(SAVING_DECO, saving);
	}
	public static bool GetSavingSound()
	{
		return GetBool(SAVING_SOUND, false);
	}
	public static void SetSavingSound(bool saving)
	{
		SetBool(SAVING_SOUND, saving);
	}

	// もぐら叩きの回数と、その回数を数えている期間 (日付+期間)
	public static int GetFunassyiMoleCount()
	{
		// Returns 0 when no count has been stored yet.
		return PlayerPrefs.GetInt(FUNASSYI_MOLE_COUNT, 0);
	}
	public static void SetFunassyiMoleCount(int count)
	{
		PlayerPrefs.SetInt(FUNASSYI_MOLE_COUNT, count);
	}
	public static string GetFunassyiMoleTerm()
	{
		return PlayerPrefs.GetString(FUNASSYI_MOLE_TERM, string.Empty);
	}
	public static void SetFunassyiMoleTerm(string date, string term)
	{
		// Stored as one string, the date directly followed by the term with no separator. The
		// getter returns it joined, so callers must compare against the same concatenation.
		PlayerPrefs.SetString(FUNASSYI_MOLE_TERM, date + term);
	}

	// アイテム獲得数イベントの記録 (JSON)
	public static string GetItemGetCountEventNote()
	{
		return PlayerPrefs.GetString(ITEM_GET_COUNT_EVENT_NOTE, string.Empty);
	}
	public static void SetItemGetCountEventNote(string note)
	{
		PlayerPrefs.SetString(ITEM_GET_COUNT_EVENT_NOTE, note);
	}

	// キャンペーンバッジ表示済み (キャンペーン名ごと)
	public static bool HasCampaingBadgeShown(string campaignName)
	{
		// False until EnableCampaignBadgeShown is called with the same name; nothing in this class
		// clears the flag again.
		return GetBool(CAMPAIGN_BADGE_SHOWN + campaignName, false);
	}
	public static void EnableCampaignBadgeShown(string campaignName)
	{
		SetBool(CAMPAIGN_BADGE_SHOWN + campaignName, true);
	}

	// ショップのデコパーツ一覧
	public static string GetShopDecoPartsList()
	{
		return PlayerPrefs.GetString(SHOP_DECOPARTS_LIST, string.Empty);
	}
	public static void SetShopDecoPartsList(string list)
	{
		PlayerPrefs.SetString(SHOP_DECOPARTS_LIST, list);
	}

	// アクセサリー棚 (JSONを改行で区切ったもの)
	public static string GetAccessoryBodySpaceList()
	{
		// Each list is kept as one string and returned exactly as stored; splitting it into
		// entries is left to the caller.
		return PlayerPrefs.GetString(ACCESSORY_BODY_SPACE, string.Empty);
	}
	public static void SetAccessoryBodySpaceList(string list)
	{
		PlayerPrefs.SetString(ACCESSORY_BODY_SPACE, list);
	}
	public static string GetAccessoryHeadSpaceList()
	{
		return PlayerPrefs.GetString(ACCESSORY_HEAD_SPACE, string.Empty);
	}
	public static void SetAccessoryHeadSpaceList(string list)
	{
		PlayerPrefs.SetString(ACCESSORY_HEAD_SPACE, list);
	}
	public static string GetAccessoryRecommendSpaceList()
	{
		return PlayerPrefs.GetString(ACCESSORY_RECOMMEND_SPACE, string.Empty);
	}
	public static void SetAccessoryRecommendSpaceList(string list)
	{
		PlayerPrefs.SetString(ACCESSORY_RECOMMEND_SPACE, list);
	}
	public static string GetAccessoryCoordinateSpaceList()
	{
		return PlayerPrefs.GetString(ACCESSORY_COORDINATE_SPACE, string.Empty);
	}
	public static void SetAccessoryCoordinateSpaceList(string list)
	{
		PlayerPrefs.SetString(ACCESSORY_COORDINATE_SPACE, list);
	}
}
