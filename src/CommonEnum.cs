/*
 * Holds enums, constants and delegate types shared across the game, with no methods and no state.
 * Most enums take implicit values that start at 0 and rise by one per member, so the order of
 * declaration fixes each number, and adding a member anywhere but the end renumbers every member
 * after it. Several enums end with a MAX or MAX_NUM member whose value equals the count of real
 * members before it. The delegates give the callback shapes for WWW requests, element loaders,
 * buttons and scroll limits.
 */
using System.Collections.Generic;
using UnityEngine;

//ゲーム全体の共通enum定義
//インライン実装禁止
public enum MissionType
{
	/// <summary>
	/// Values run from NONE = 0 to TOTAL_ITEM = 28 in declaration order. For example, COIN is 10
	/// and MISSION is 17.
	/// </summary>
	NONE,
	ORDER,
	ORDERITEM,
	FACILITY,
	FLOWER,
	FISHING,
	CAVE,
	HARVEST,
	ANIMAL,
	TREE,
	COIN,
	DRARIVAN,	//ニャンコ
	EXTEND,
	EXTENDBRIDGE,
	EXTENDSLOPE,
	EXTENDTRAM,
	BOAT,
	MISSION,		// ミッション
	EVENTMISSION,	// イベント用ミッション
	EXTENDBEACH,
	BREEDEVENT,
	ITEM,			// アイテムを0個から1個にしたとき
	FIREWORKS,		// 花火
	EXTEND_TRAVELER,// みどりの足場
	TRAVELER,		// 旅猫 カナちゃん
	TRAVELER_ACC_CHANGE,	// 変身(アクセサリ)
	TRAVELER_COLOR_CHANGE,	// 変身(色)
	HIDESEEK,		// かくれんぼ
	TOTAL_ITEM,		// 所持アイテム数
}

//通知の種類 番号遊園地の値ではないので気をつけて！
public enum LocalNotificationType
{
	/// <summary>
	/// Implicit values run from 0 to 7, so ALL_FARM_COMPLETE is 0 and ALL_COMPLETE is 7.
	/// </summary>
	ALL_FARM_COMPLETE,
    LAST_ANIMAL_COMPLETE,
    LAST_TREE_COMPLETE,
    FACILITY_BUILDING_COMPLETE,
    LAST_FACILITY_COMPLETE,
    CREATE_STAR_METEORITE,
    NO_ACCESS_SOME_DAY,
	ALL_COMPLETE,
}

//繰り返すかどうかの設定
public static class ShopLineSettings
{
    /// <summary>
    /// A const is copied into each place that uses it when that code compiles. MAX_REVIST_TIME and
    /// REVISIT_TIME_BYEBYE are both 300, and the DEFAULT and CLEAR times are both 3; the code gives
    /// no unit.
    /// </summary>
    public const long MAX_REVIST_TIME = 300;
    public const long REVISIT_TIME_DEFAULT = 3;
    public const long REVISIT_TIME_BYEBYE = 300;
    public const long REVISIT_TIME_CLEAR = 3;
}

/// <summary>
/// Values rise from NONE = 0, through the opening steps (1 to 4), to the closing steps (5 to 7).
/// Any comparison by number follows this declared order.
/// </summary>
public enum PanelState
{
	NONE,
	START_OPEN,
	OPEN,
	FINISH_OPEN,
	OPENED,
	START_CLOSE,
	CLOSE,
	FINISH_CLOSE,
}


// チュートリアル関連
public static class Tutorial
{
	// 建物
	public enum BuildingType
	{
		NONE,
		FACILITY,
	}

	// 実例表示用ポップアップ
	public enum PopupType
	{
		/// <summary>
		/// NONE = -1 makes HARVEST 0 and EXPLORER 7, so the real popups fill 0..7 and NONE falls
		/// outside that range.
		/// </summary>
		NONE = -1,
		HARVEST,
		FACILITY,
		ANIMAL,
		TREE,
		AX,
		PICKAXE,
		FLOWERBED,
		EXPLORER,
	}

	// 猫タイプ
	public enum SpeechCatType
	{
		/// <summary>
		/// There is no NONE member, so default(SpeechCatType) is CAT. Values run from 0 to NAMEKO =
		/// 18. The CELEB001 pair lists its NO_IMG member first (12, then 13), the reverse of the
		/// PATTERN006 pair (10, then 11).
		/// </summary>
		CAT,
		NOBG_CAT,
		AKINDO,
		VISITOR_CAT,
		SAILOR_CAT,
		SAILOR_CAT_NO_IMG,
		FUNASSYI,
		TAILOR,
		GACHAPIN,
		MUKKU,
		CUSTOMER_PATTERN006,
		CUSTOMER_PATTERN006_NO_IMG,
		CUSTOMER_CELEB001_NO_IMG,
		CUSTOMER_CELEB001,
		RED_EPRON_CAT,
		WORKER,
		GATENYAN,
		TRAVELER,
		NAMEKO,
	}

	// ボタンタイプ
	public enum ButtonType
	{
		NONE,
		FACILITY_COOK,
		FACILITY_RETURN,
		FACILITY_CLOSE,
	}
}

public enum TutorialState_
{
	/// <summary>
	/// The default value of this type is NOT_OPEN (0).
	/// </summary>
	NOT_OPEN,
	PROGRESSED,
	COMPLETED,
}

// コインタイプ
public enum ShopPurchaseType
{
	/// <summary>
	/// Each member is a single bit, so members can be combined with bitwise OR; for example, COIN |
	/// RUBY is 3. The type has no Flags attribute, so ToString on such a combination prints the
	/// number, not the names.
	/// </summary>
	NONE				= 0x00000000,
	COIN				= 0x00000001,
	RUBY				= 0x00000002,
	CATCOIN				= 0x00000004,
	ESPT_Snoopy			= 0x00000008,
	ESPT_Funassyi		= 0x00000010,
	ESPT_PKids			= 0x00000020,
	ESPT_CynolorCoin				= 0x00000040,
}

// ショップオプション用アイコンタイプ
[System.Serializable]
public enum ShopOptionIconType
{
	/// <summary>
	/// Each member is a separate bit, from 0x2 up to 0x40, and no member uses 0x1.
	/// </summary>
	NONE		= 0x00000000,
	CAT			= 0x00000002,
	SOUND		= 0x00000004,
	TILE		= 0x00000008,
	MOVE		= 0x00000010,
	PREMIUM		= 0x00000020,
	CDP			= 0x00000040,
}

//編集しても良い
/// <summary>
/// Belowenum is sync golbal side ID
/// </summary>
public enum ShopType
{
	/// <summary>
	/// Explicit values run without gaps from 0 to 38, so MAX takes 39 by implicit increment, which
	/// equals the count of real types. A new member placed just before MAX keeps MAX equal to that
	/// count. NONE = -1 lies outside 0..MAX.
	/// </summary>
	NONE = -1,
	CROP = 0,
	BUILDING = 1,
	ANIMAL = 2,
	DECORATION = 3,
	SEASON = 4,
	NONSEASON = 5,
	DRARIVAN = 6,
	TREE = 7,
	BOX = 8,
	TOOL = 9,
	FISHINGBAIT = 10,
	FISHINGROD = 11,
	FISH = 12,
	ACCESSORIESSET = 13,
	ACCESSORIES = 14,
	FLOWER = 15,
	FLOWERSEED = 16,
	JEWELLERY = 17,
	MINERAL = 18,
	EXPLORERTOOL = 19,
	MATERIAL = 20,
	FISHERYBOAT = 21,
	ACCESSORIES_BUYABLE = 22,
	ACCESSORIES_NONBUYABLE = 23,
	CATSHOP = 24,
	CRUISESHIP = 25,
	EVENTBREED = 26,
	ITEMPACK   = 27,
	ANIMAL_FRUIT = 28,
	BLUEPRINT = 29,
	UPGRADEEVENT = 30,
	PRODUCT_MAIN = 31,
	PRODUCT_SUB = 32,
	EASEL = 33,
	PUZZLE_PIECE = 34,
	CDP_MAIN = 35,
	CDP_SUB = 36,
	CONSUME = 37,
	AD_BONUS = 38,
	//常に最後
	MAX
}

public enum WaterQuality
{
	/// <summary>
	/// Members are declared from high to low, but the values rise from Low = 0 to High = 2, so
	/// comparing by number ranks High above Low.
	/// </summary>
	High = 2,
	Medium = 1,
    Low = 0,
}

public enum JingleClips
{
	/// <summary>
	/// ERROR = -1 makes JIN000 0. The three plain clips take 0 to 2 and their _DL copies take 3 to
	/// 5 in the same order, so each _DL clip sits 3 above its plain clip, and MAX_NUM is 6.
	/// </summary>
	ERROR = -1,

	JIN000,
	JIN001,
	JIN002,
	JIN000_DL,
	JIN001_DL,
	JIN002_DL,

	MAX_NUM
}

public enum SEClips
{
	/// <summary>
	/// ERROR = -1 makes SE000 0. The numbers in the names skip some values (005 to 007, 014, 015
	/// and others), so a name's number is not its value: SE008 is 5.
	/// </summary>
	ERROR = -1,

	SE000,
	SE001,
	SE002,
	SE003,
	SE004,
	SE008,
	SE009,
	SE010,
	SE011,
	SE012,
	SE013,
	SE016,
	SE017,
	SE018,
	SE019,
	SE020,
	SE021,
	SE023,
	SE024,
	SE025,
	SE026,
	SE031,
	SE033,
	SE038,
	SE042,
	SE043,
	SE044,
	SE045,
	SE046,
	SE048,
	SE049,
	SE050,
	SE051,
	SE052,
	SE053,
	SE054,
	SE055,
	SE056,
	SE057,
	SE058,
	SE059,
	SE060,
	SE061,
	SE062,
	SE063,
	SE065,
	SE066,
	SE067,
	SE068,
	SE069,
	SE070,
	SE071,
	SE072,
	SE073,
	SE074,
	SE075,
	SE076,
	SE077,
	SE078,
	SE079,
	SE080,
	SE081,
	SE082,
	SE083,
	SE084,
	SE085,
	SE086,
	SE087,
	SE088,
	SE089,
	SE090,
	SE091,
	SE092,
	SE093,
	SE094,
	SE095,
	SE096,
	SE097,
	SE098,
	SE099,
	SE100,
	SE101,
	SE102,
	SE103,
	SE104,
	SE105,
	SE106,
	SE107,
	SE108,
	SE109,
	SE110,
	SE111,
	SE112,
	SE113,
	SE114,
	SE115,
	SE116,
	SE117,
	SE118,
	SE119,
	SE120,
	SE121,
	SE122,
	SE123,
	SE124,
	SE125,
	SE126,
	SE127,
	SE128,
	SE129,
	SE130,
	SE131,
	SE132,
	SE133,
	SE134,
	SE135,
	SE136,
	SE137,
	SE138,
	SE139,
	SE140,
	SE141,
	SE142,
	SE143,
	SE144,
	SE145,
	SE146,
	SE147,
	SE148,
	SE149,
	SE150,
	SE151,
	SE152,
	SE153,
	SE154,
	SE155,
	SE156,
	SE157,
	SE158,
	SE159,
	SE160,
	SE161,
	SE162,
	SE163,
	SE164,
	SE165,
	SE166,
	SE167,
	SE168,
	SE169,
	SE170,
	SE171,
	SE172,
	SE173,
	SE174,
	SE175,
	SE176,
	SE177,
	SE178,
	SE179,
	SE180,
	SE181,
	SE182,
	SE183,
	SE184,
	SE185,
	SE186,
	SE187,
	SE188,
	SE189,
	SE190,
	SE191,
	SE192,
	SE193,
	SE194,
	SE195,
	SE196,
	SE197,
	SE198,
	SE199,
	SE200,
	SE201,
	SE202,
	SE203,
	SE204,
	SE205,
	SE206,
	SE207,
	SE208,
	SE209,
	SE210,
	SE211,
	SE212,
	SE213,
	SE214,
	SE215,
	SE216,
	SE217,
	SE218,
	SE219,
	SE220,
	SE221,
	SE222,
	SE223,
	SE224,
	SE225,
	SE226,
	SE227,
	SE228,
	SE229,
	SE230,
	SE231,
	SE232,
	SE233,
	SE234,
	SE235,
	SE236,
	SE237,
	SE238,
	SE239,
	SE240,
	SE241,
	SE242,
	SE243,
	SE244,
	SE245,
	SE246,
	SE247,
	SE248,
	SE249,
	SE250,
	SE251,
	SE252,
	SE253,
	SE254,
	SE255,
	SE256,
	SE257,
	SE258,
	SE259,
	SE260,
	SE261,
	SE262,
	SE263,
	SE264,
	SE265,
	SE266,
	SE267,
	SE268,
	SE269,
	SE270,
	SE271,
	SE272,
	SE273,
	SE274,
	SE275,
	SE276,
	SE277,
	SE278,
	SE279,
	SE280,
	SE281,
	SE282,
	SE283,
	SE284,
	SE285,
	SE286,
	SE287,
	SE288,
	SE289,
	SE290,
	SE291,
	SE292,
	SE293,
	SE294,
	SE295,
	SE296,
	SE297,
	SE298,
	SE299,
	/// <summary>
	/// The _DL block repeats the 280 plain names in the same order, so each _DL value is its plain
	/// value plus 280. For example, SE008_DL is 285.
	/// </summary>
	SE000_DL,
	SE001_DL,
	SE002_DL,
	SE003_DL,
	SE004_DL,
	SE008_DL,
	SE009_DL,
	SE010_DL,
	SE011_DL,
	SE012_DL,
	SE013_DL,
	SE016_DL,
	SE017_DL,
	SE018_DL,
	SE019_DL,
	SE020_DL,
	SE021_DL,
	SE023_DL,
	SE024_DL,
	SE025_DL,
	SE026_DL,
	SE031_DL,
	SE033_DL,
	SE038_DL,
	SE042_DL,
	SE043_DL,
	SE044_DL,
	SE045_DL,
	SE046_DL,
	SE048_DL,
	SE049_DL,
	SE050_DL,
	SE051_DL,
	SE052_DL,
	SE053_DL,
	SE054_DL,
	SE055_DL,
	SE056_DL,
	SE057_DL,
	SE058_DL,
	SE059_DL,
	SE060_DL,
	SE061_DL,
	SE062_DL,
	SE063_DL,
	SE065_DL,
	SE066_DL,
	SE067_DL,
	SE068_DL,
	SE069_DL,
	SE070_DL,
	SE071_DL,
	SE072_DL,
	SE073_DL,
	SE074_DL,
	SE075_DL,
	SE076_DL,
	SE077_DL,
	SE078_DL,
	SE079_DL,
	SE080_DL,
	SE081_DL,
	SE082_DL,
	SE083_DL,
	SE084_DL,
	SE085_DL,
	SE086_DL,
	SE087_DL,
	SE088_DL,
	SE089_DL,
	SE090_DL,
	SE091_DL,
	SE092_DL,
	SE093_DL,
	SE094_DL,
	SE095_DL,
	SE096_DL,
	SE097_DL,
	SE098_DL,
	SE099_DL,
	SE100_DL,
	SE101_DL,
	SE102_DL,
	SE103_DL,
	SE104_DL,
	SE105_DL,
	SE106_DL,
	SE107_DL,
	SE108_DL,
	SE109_DL,
	SE110_DL,
	SE111_DL,
	SE112_DL,
	SE113_DL,
	SE114_DL,
	SE115_DL,
	SE116_DL,
	SE117_DL,
	SE118_DL,
	SE119_DL,
	SE120_DL,
	SE121_DL,
	SE122_DL,
	SE123_DL,
	SE124_DL,
	SE125_DL,
	SE126_DL,
	SE127_DL,
	SE128_DL,
	SE129_DL,
	SE130_DL,
	SE131_DL,
	SE132_DL,
	SE133_DL,
	SE134_DL,
	SE135_DL,
	SE136_DL,
	SE137_DL,
	SE138_DL,
	SE139_DL,
	SE140_DL,
	SE141_DL,
	SE142_DL,
	SE143_DL,
	SE144_DL,
	SE145_DL,
	SE146_DL,
	SE147_DL,
	SE148_DL,
	SE149_DL,
	SE150_DL,
	SE151_DL,
	SE152_DL,
	SE153_DL,
	SE154_DL,
	SE155_DL,
	SE156_DL,
	SE157_DL,
	SE158_DL,
	SE159_DL,
	SE160_DL,
	SE161_DL,
	SE162_DL,
	SE163_DL,
	SE164_DL,
	SE165_DL,
	SE166_DL,
	SE167_DL,
	SE168_DL,
	SE169_DL,
	SE170_DL,
	SE171_DL,
	SE172_DL,
	SE173_DL,
	SE174_DL,
	SE175_DL,
	SE176_DL,
	SE177_DL,
	SE178_DL,
	SE179_DL,
	SE180_DL,
	SE181_DL,
	SE182_DL,
	SE183_DL,
	SE184_DL,
	SE185_DL,
	SE186_DL,
	SE187_DL,
	SE188_DL,
	SE189_DL,
	SE190_DL,
	SE191_DL,
	SE192_DL,
	SE193_DL,
	SE194_DL,
	SE195_DL,
	SE196_DL,
	SE197_DL,
	SE198_DL,
	SE199_DL,
	SE200_DL,
	SE201_DL,
	SE202_DL,
	SE203_DL,
	SE204_DL,
	SE205_DL,
	SE206_DL,
	SE207_DL,
	SE208_DL,
	SE209_DL,
	SE210_DL,
	SE211_DL,
	SE212_DL,
	SE213_DL,
	SE214_DL,
	SE215_DL,
	SE216_DL,
	SE217_DL,
	SE218_DL,
	SE219_DL,
	SE220_DL,
	SE221_DL,
	SE222_DL,
	SE223_DL,
	SE224_DL,
	SE225_DL,
	SE226_DL,
	SE227_DL,
	SE228_DL,
	SE229_DL,
	SE230_DL,
	SE231_DL,
	SE232_DL,
	SE233_DL,
	SE234_DL,
	SE235_DL,
	SE236_DL,
	SE237_DL,
	SE238_DL,
	SE239_DL,
	SE240_DL,
	SE241_DL,
	SE242_DL,
	SE243_DL,
	SE244_DL,
	SE245_DL,
	SE246_DL,
	SE247_DL,
	SE248_DL,
	SE249_DL,
	SE250_DL,
	SE251_DL,
	SE252_DL,
	SE253_DL,
	SE254_DL,
	SE255_DL,
	SE256_DL,
	SE257_DL,
	SE258_DL,
	SE259_DL,
	SE260_DL,
	SE261_DL,
	SE262_DL,
	SE263_DL,
	SE264_DL,
	SE265_DL,
	SE266_DL,
	SE267_DL,
	SE268_DL,
	SE269_DL,
	SE270_DL,
	SE271_DL,
	SE272_DL,
	SE273_DL,
	SE274_DL,
	SE275_DL,
	SE276_DL,
	SE277_DL,
	SE278_DL,
	SE279_DL,
	SE280_DL,
	SE281_DL,
	SE282_DL,
	SE283_DL,
	SE284_DL,
	SE285_DL,
	SE286_DL,
	SE287_DL,
	SE288_DL,
	SE289_DL,
	SE290_DL,
	SE291_DL,
	SE292_DL,
	SE293_DL,
	SE294_DL,
	SE295_DL,
	SE296_DL,
	SE297_DL,
	SE298_DL,
	SE299_DL,

	/// <summary>
	/// MAX_NUM is 560, which is 280 plain clips plus 280 _DL clips.
	/// </summary>
	MAX_NUM
}

public enum Language
{
	/// <summary>
	/// Language and Locale declare the same members in the same order, so casting one to the other
	/// through int keeps the meaning, and both have MAX_NUM = 4.
	/// </summary>
	JA,
	EN,
	KR,
	CH,
	MAX_NUM
}

public enum Locale
{
	JA,
	EN,
	KR,
	CH,
	MAX_NUM
}

public enum ProcessState
{
	Init,
	Request,
	Success,
	Fail,
	Disable
}

//インライン実装禁止
public enum RequestStatus
{
	/// <summary>
	/// Values run from WAIT = 0 to ERROR_TIMEOUTLIMIT = 7, with all three ERROR_ members placed
	/// last (5 to 7).
	/// </summary>
	WAIT,
	INIT,
	CONNECTING,
	TIMEOUT,
	DONE,
	ERROR_UNKNOWN,
	ERROR_FATAL,
	ERROR_TIMEOUTLIMIT,
}

//リクエストタイプ
public enum RequestType
{
	GENERAL,			//通常のPOST・GETのみ
	IMAGE,				//画像ダウンロード
	ASSETBUNDLE,		//アセットバンドルDL．
}

public enum ItemType
{
    /// <summary>
    /// NONE = -1 keeps the explicit crop numbers starting at 0.
    /// </summary>
    NONE = -1,
    WHEAT = 0,			//小麦
    CORN = 1,			//とうもろこし
	CARROT = 2,			//人参
}

public enum ItemListCount
{
	N = 6280,
}

public enum ItemMaterialType
{
	Default = 0,
	SimpleColor = 1,
}

public enum OrderItem
{
	ITEMID,
	ITEMNUM,
}

public enum OrderGenreIsland2
{
	NONE = -1,
	NORMAL = 0,
}

public enum PresentType
{
    /// <summary>
    /// Values are implicit, from NONE = 0 to DECOPARTS = 4.
    /// </summary>
    NONE,
    COIN,			//コイン
    RUBY,			//ルビー
    MINERAL,		//ミネラル
    DECOPARTS       //デコパーツ
}

public enum PresentItemType
{
	/// <summary>
	/// This enum shares several names with PresentType, but the values differ; for example, COIN is
	/// 2 here and 1 there.
	/// </summary>
	NONE,
	SPECIALPRESENT,
	COIN,
	DECOPART,
	PRODUCT,
}

public enum RodHintType
{
    SHOP,           //ショップ
    RODBOX          //ロッドボックス
}

public enum ScrollState
{
    NONE,
    WIDTH,
    HEIGHT
}

public enum MatchingType
{
	None,
	Line,
	Mail,
	Twitter,
	Facebook,
	WhatsApp,
}

public enum LineShareStyle
{
	LineButton_20x20,
	LineButton_30x30,
	LineButton_36x60,
	LineButton_40x40,
	LineButton_78x20,
}

public enum TargetCameraType
{
	Game,
	UI,
}

//API通信時にルビー消費が行われる場合に指定する用途タイプ
// APIの影響上993～999の空きを空けておく
//インライン実装禁止
public enum UseRubyType
{   
    /// <summary>
    /// Every member has an explicit number, so reordering the lines does not change any value. The
    /// numbers run without gaps from 0 to 33.
    /// </summary>
    NONE = -1,
    skiptime_crops = 0,                             //時短 - 農産物
    skiptime_fruit = 1,                             //時短 - 果実
    skiptime_animal = 2,                            //時短 - 動物
    skiptime_goods = 3,                             //時短 - 養殖場　ジュース/ピーナッツバター
    skiptime_building = 4,                          //時短 - 建物
    skiptime_visitor = 5,                           //時短 - お客さん
    skiptime_extendfield = 6,                       //時短 - 拡張
    skiptime_fishingrod = 7,                        //時短 - 釣り竿強化
    skiptime_fishingbait = 8,                       //時短 - 疑似エサ強化
    shortage_material = 9,                          //不足分 - 原材料
    shortage_orderitem = 10,                        //不足分 - お客さんの要望物
    shortage_tools = 11,                            //不足分 - 道具
    shortage_explorertools= 12,                     //不足分 - 探検家道具
    shortage_material_boat_repair = 13,             //不足分 - 原材料（船修理）
    shopitem_decoparts = 14,                        //ショップ - デコパーツ
    buy_money = 15,                                 //決済 - コイン
    extend_facilitybox = 16,                        //拡張 - 加工場ボックス
    extend_animalbox = 17,                          //拡張 - 動物増設
    buy_animal = 18,                                //お店 - 動物
    buy_fishingrod = 19,                            //お店 - 釣り竿
    skiptime_flowers = 20,                          //時短 - 花壇
    skiptime_explorer = 21,                         //時短 - 探検家
    skiptime_visitor_event = 22,                    //時短 - イベント用お客さん
    skiptime_fishery = 23,                          //時短 - 大型漁業
    skiptime_repair_boat = 24,                      //時短 - 船修理
    buy_accessory = 25,                             //お店 - アクセサリ
    shortage_event_order = 26,						//不足分 - イベントのお客さんの要望物
    skiptime_event_order = 27,						//時短 - イベントのお客さん
    skiptime_event_breed = 28,						//時短 - イベント用の養殖
    shortage_event_breed = 29,						//不足分 - イベント用の養殖の原材料
    skiptime_upgrade_event = 30,					//時短 - 強化イベント生産
    skiptime_facility_deco = 31,					//施設改築
	skiptime_repair_traveler = 32,					//時短 - 探検家　灯台の鏡修理
	skiptime_traveler = 33,							//時短 - 探検家
}

/// <summary>
/// The generic form hands back the WWW together with a typed value of T alongside it.
/// </summary>
public delegate void WWWJSONResponce<T>( WWW www, T data);	//!< JSONレスポンス．
public delegate void WWWAllRequestCompleted<T>(List<T> results);		//!< すべてのリクエストが終了したことを通知する．

/// <summary>
/// C# allows this non-generic delegate to share its name with the generic
/// WWWAllRequestCompleted&lt;T&gt;, because the two differ in their number of type parameters.
/// </summary>
public delegate void WWWAllRequestCompleted(List<WWW> results, ErrorCode error_code, LoadCommand command);		//!< すべてのリクエストが終了したことを通知する．
public delegate void WWWResponce( WWW www, byte[] responce);	
public delegate void WWWImageResponce( WWW www, byte[] responce);				//!< 画像受信レスポンス．
public delegate void WWWProgressChanged(float progress);						//!< 進捗状況の更新を通知する．
public delegate void WWWRequestIndexChanged(int index);							//!< リクエストインデックスの更新を通知する．
public delegate void WWWMultiRequestProgress(float progress);					//!< 進捗状況を通知する．
public delegate void WWWFailed(string errorMessage);
public delegate void WWWFatalHandler();

/// <summary>
/// Both loaders return object, so each caller must cast the result to the type it expects.
/// </summary>
public delegate object LoadSpecificElement(Dictionary<string, string> otherElements);
public delegate object LoadSpecificElementSimple(string element);

/// <summary>
/// The two button delegates have the same signature, but they are separate types, so an instance of
/// one cannot be assigned directly to a variable of the other.
/// </summary>
public delegate void OnButtonPressedDelegate(ButtonManager btn);
public delegate void OnButtonTouchedDelegate(ButtonManager btn);
public delegate void OnScrollUpOverCB();
public delegate void OnScrollDownOverCB();

public enum MAP_TYPE
{
	/// <summary>
	/// FIRST_MAP is 0 and SECOND_MAP is 1, and MAX is 2, the count of maps.
	/// </summary>
	FIRST_MAP,
	SECOND_MAP,
	MAX
}
