using System;
using System.Collections.Generic;
using Drarivan.Models;

/// <summary>
/// Reply of /parameter/get: the server-side settings of campaigns, events, the shop and orders,
/// handed to each system when the game starts (ServerStatusController.SetServerStatus). The
/// upper-case names are the keys the server sends.
/// </summary>
[Serializable]
public class ServerParameterModel : BaseModel<ServerParameterModel>
{
	/// <summary>
	/// One item the lion manager can put in a food set.
	/// </summary>
	[Serializable]
	public class LotItem
	{
		public int itemId;
	}

	// ライオン店長のフードセット
	public List<LotItem> LotItemList;
	public float LotRate_1;
	public float LotRate_2;

	// 魚釣り
	public long RareFishInterval = 86400;
	public bool IS_FISHING_CAMPAIGN;
	public int FISHING_EVENT_VERSION;
	public float FISHING_EVENT_TIME_REMAINING;
	public int[] FISHING_EVENT_AIM_VALUE_ARRAY;
	public EventFishDictionaryServerModel EVENT_FISH_DICTIONARY;
	public float EVENT_FISH_DICTIONARY_REMAINING;

	// コイン増加キャンペーン
	public bool IS_CAMPAIGN;
	public float MIN_RATE;
	public float MAX_RATE;
	public float TIME_REMAINING;
	public float LEVEL_ENABLE_TO_PARTICIPATE_CAMPAIGN;

	// 注文報酬ボーナス
	public bool IS_ORDER_REWARD_BONUS_EVENT;
	public float ORDER_REWARD_BONUS_EVENT_REMAINING;
	public List<OrderItemModel> ORDER_REWARD_BONUS_TARGET_ITEMS;
	public bool IS_ORDER_REWARD_EXP_BONUS_ENABLE;
	public bool IS_ORDER_REWARD_EXP_BONUS_ALL_ITEM;
	public float MIN_EXP_BONUS_RATE;
	public float MAX_EXP_BONUS_RATE;
	public float ORDER_REWARD_EXP_BONUS_TIME_REMAINING;
	public List<OrderItemModel> ORDER_REWARD_EXP_BONUS_TARGET_ITEMS;
	public int ORDER_REWARD_EXP_BONUS_ENABLE_LEVEL;

	// 注文
	public List<OrderListPartsModel> ORDER_LISTPARTS;
	public float ORDER_PRESENT_EVENT_REMAINING;
	public List<OrderPresentServerModel> ORDER_PRESENT_RATE_PARAMS;
	public List<OrderCountEventServerModel> ORDER_COUNT_EVENT_LIST;

	// デコパーツキャンペーン
	public bool IS_ACTIVE_CAMPAIGN_DECOPARTS;
	public string CAMPAIGN_DECOPARTS_NAME;
	public float CAMPAIGN_DECOPARTS_TIME_REMAINING;
	public List<ShopDecoPartsModel> CAMPAIGN_DECOPARTS_ITEM_LIST;
	public List<ShopDecoPartsModel> SHOP_DECOPARTS;

	// じゃるりぞコインキャンペーン
	public bool IS_JALRIZO_COIN_CAMPAIGN;
	public int JALRIZO_COIN_CAMPAIGN_ID;
	public float JALRIZO_COIN_CAMPAIGN_TIME_REMAINING;

	// イベント
	public List<ItemGetCountEventMasterServerModel> ITEM_GET_COUNT_EVENT_LIST;
	public List<ScoreEventMasterServerModel> SCORE_EVENT_INFO_LIST;
	public List<ScoreEventItemPointMasterServerModel> SCORE_EVENT_INFO_POINT_LIST;
	public List<FacilityShortBuildingEventServerModel> FACILITY_SHORT_BUILDING_EVENT_INFO_LIST;
	/// <summary>None sent: no event (EventController counts their times down every frame).</summary>
	public FlowerPointEventModel FLOWER_POINT_EVENT = new FlowerPointEventModel();
	public ExplorerPointEventModel EXPLORER_POINT_EVENT = new ExplorerPointEventModel();
	public bool IS_EVENT_BOARD_ENABLE;
	public bool IS_EVENT_BALLOON_ENABLE;
	public List<UpgradeEventResModel> upgradeEvent;
	public PuzzleEventModel puzzleEvent;
	public List<BoardOrderEventModel> boardOrderEvent;

	// アクセサリー
	public List<BuyableAccessoryListModel> SHOP_ACCESSORY;
	public List<AccessoryCoordinateShelfModel> ACCESSORY_COORDINATE_SPACE;
	public List<AccessoryRecommendShelfModel> ACCESSORY_RECOMMEND_SPACE;
	public List<AccessoryHeadShelfModel> ACCESSORY_HEAD_SPACE;
	public List<AccessoryBodyShelfModel> ACCESSORY_BODY_SPACE;
	public bool IS_SHOW_ACCESSORY_NEWS;
	public int ACCESSORY_NEW_RELEASE_VERSION;

	// ショップのタブと、拡張ボタン (交換所)
	public List<StoreBuildingCategoryModel> shop;
	public ExchangeUIButtonModel uiButton;

	/// <summary>
	/// The food-set items used while no server list has arrived. The list the server sends is the
	/// only source of these items, so without it there are none.
	/// </summary>
	public static List<LotItem> GetDefaultItemList()
	{
		return new List<LotItem>();
	}
}
