/*
 * Holds the game's live event and campaign state as static fields and a few instance fields, plus
 * a per-player event currency balance map. SetServerEventParameters copies a server parameter
 * model into these fields, persists parts of it to prefs, and pushes changes to the shop,
 * accessory, order-list, fishing and bonus-item systems. Each frame, Update counts every
 * remaining-time value down and then recomputes the derived enable flags, so reads of the flags
 * after Update see this frame's timers. Initialize sets sInstance first, and every static method
 * that dereferences sInstance depends on that. InitCampaignParameter and ResetCampaignParameter
 * return the fields to their defaults.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Drarivan;
using System;
using CodeStage.AntiCheat.ObscuredTypes;

public class EventController : EL_Singleton<EventController>
{
	/// <summary>
	/// Gate for IsJalrizoCoinEventEnable. It is separate from LEVEL_ENABLE_TO_PARTICIPATE_CAMPAIGN,
	/// which defaults to 10.
	/// </summary>
	public const float JALRIZO_COIN_CAMPAIGN_MIN_LEVEL = 8f; // キャンペーン参加可能レベル

	/// <summary>
	/// Assigned in Initialize. The static currency, puzzle, upgrade and order-list helpers all go
	/// through this reference, so they must not run before Initialize.
	/// </summary>
	public static EventController sInstance;
	/// <summary>
	/// Stays null until InitCampaignParameter or ResetCampaignParameter fills it with the default
	/// array, or the server supplies one.
	/// </summary>
	public static int[] FISHING_EVENT_AIM_VALUE_ARRAY;
	/// <summary>
	/// Older balance map keyed by int id. ConvertRecord moves its entries into m_NewCurrencyData
	/// and then empties it.
	/// </summary>
	public Dictionary<int, int> m_CurrencyData = new Dictionary<int, int>();
	/// <summary>
	/// Current balance map, keyed by the decimal string of the currency id. Values are ObscuredInt,
	/// so reads convert through that type.
	/// </summary>
	public Dictionary<string, ObscuredInt> m_NewCurrencyData = new Dictionary<string, ObscuredInt>();
	public List<OrderListPartsModel> ORDER_LISTPARTS = new List<OrderListPartsModel>();
	public List<UpgradeEventModel> upgradeEvent = new List<UpgradeEventModel>();
	/// <summary>
	/// Null until SetServerEventParameters stores the server list. Update skips the countdown while
	/// it is null.
	/// </summary>
	List<BoardOrderEventModel> m_boardOrderEventList;

	PuzzleEventModel m_puzzleEvent = new PuzzleEventModel();
	/// <summary>
	/// Frame time gathered since the last one-second pass over SHOP_ACCESSORY in Update.
	/// </summary>
	float m_TotalDelta;
	/// <summary>
	/// Last value CheckOrderPresentEventFlag pushed to the order-line button. It is compared so the
	/// UI call happens only when the state flips.
	/// </summary>
	public bool beforeOrderLineButtonEventEnable;
	public static bool IS_JALRIZO_COIN_CAMPAIGN;
	public static int JALRIZO_COIN_CAMPAIGN_ID;
	public static float JALRIZO_COIN_CAMPAIGN_TIME_REMAINING;
	public static bool m_is_received_jalrizo_coin_api;
	public static bool m_is_validated_jalrizo_coin_by_api;

	public static float LEVEL_ENABLE_TO_PARTICIPATE_CAMPAIGN = 10f;
	public static float COIN_INCREASE_MIN_RATE = 0f;
	public static float COIN_INCREASE_MAX_RATE = 0f;
	public static bool IS_COIN_INCREASE_CAMPAIGN = false;
	public static float CAMPAIGN_TIME_REMAINING = 0f;
	public static bool IS_ORDER_REWARD_BONUS_EVENT = false;
	public static float ORDER_REWARD_BONUS_EVENT_REMAINING = 0f;
	public static List<OrderItemModel> ORDER_REWARD_BONUS_TARGET_ITEMS = null;
	public static float MIN_EXP_BONUS_RATE = 0f;
	public static float MAX_EXP_BONUS_RATE = 0f;
	public static bool IS_ORDER_REWARD_EXP_BONUS_ENABLE = false;
	public static bool IS_ORDER_REWARD_EXP_BONUS_ALL_ITEM = false;
	public static float ORDER_REWARD_EXP_BONUS_TIME_REMAINING = 0f;
	public static List<OrderItemModel> ORDER_REWARD_EXP_BONUS_TARGET_ITEMS = null;
	public static int ORDER_REWARD_EXP_BONUS_ENABLE_LEVEL = 10;
	public static bool IS_FISHING_CAMPAIGN = false;
	public static int FISHING_EVENT_VERSION = 2;
	public static float FISHING_EVENT_TIME_REMAINING = 0f;
	public static int Fishing_Event_Score = 0;
	public static int TICKET_EVENT_ID = 0;
	public static bool IS_ACTIVE_CAMPAIGN_DECOPARTS = false;
	public static string CAMPAIGN_DECOPARTS_NAME = string.Empty;
	public static float CAMPAIGN_DECOPARTS_TIME_REMAINING = 0f;
	public static List<ShopDecoPartsModel> CAMPAIGN_DECOPARTS_ITEM_LIST = null;
	public static float ORDER_PRESENT_EVENT_REMAINING = 0f;
	public static List<OrderCountEventServerModel> ORDER_COUNT_EVENT_LIST = null;
	public static float EVENT_FISH_DICTIONARY_REMAINING = 0f;
	public static Dictionary<int, ItemGetCountEventMasterServerModel> ITEM_GET_COUNT_EVENT_LIST = null;
	public static Dictionary<int, ScoreEventMasterServerModel> SCORE_EVENT_INFO_LIST = null;
	public static Dictionary<int, ScoreEventItemPointMasterServerModel> SCORE_EVENT_INFO_POINT_LIST = null;
	public static Dictionary<ItemList, FacilityShortBuildingEventServerModel> FACILITY_SHORT_BUILDING_EVENT_INFO_LIST = null;
	/// <summary>
	/// Default list with one entry whose remaining time is float.MaxValue. ResetCampaignParameter
	/// rebuilds this same entry.
	/// </summary>
	public static List<BuyableAccessoryListModel> SHOP_ACCESSORY = new List<BuyableAccessoryListModel>()
		{
			new BuyableAccessoryListModel(1486, true, 3.40282347E+38f, null)
		};
	public static Dictionary<int, BuyableAccessoryListModel> SHOP_ACCESSORY_DICTIONARY = new Dictionary<int, BuyableAccessoryListModel>();
	public static int ACCESSORY_NEW_RELEASE_VERSION = 0;
	public static FlowerPointEventModel FLOWER_POINT_EVENT = new FlowerPointEventModel();
	public static ExplorerPointEventModel EXPLORER_POINT_EVENT = new ExplorerPointEventModel();
	public static bool IS_EVENT_BOARD_ENABLE = false;
	public static bool IS_EVENT_BALLOON_ENABLE = false;

	public List<BoardOrderEventModel> GetBoardOrderEvent()
	{
		return m_boardOrderEventList;
	}

	public static int[] getDefaultAimValueArray()
	{
		// A new array is built on each call, so callers that change FISHING_EVENT_AIM_VALUE_ARRAY
		// never alter the defaults handed out later.
		return new int[5]
		{
			1000000000,
			1000000000,
			1000000000,
			1000000000,
			1000000000
		};
	}

	public PuzzleEventModel GetPuzzleEvent()
	{
		return m_puzzleEvent;
	}

	public bool IsPuzzleEvent()
	{
		// True only when a puzzle event model exists and carries at least one bonus item.
		if (m_puzzleEvent != null && m_puzzleEvent.bonusItemList.Count > 0)
		{
			return true;
		}
		return false;
	}

	/// <summary>
	/// When the key is missing, count is stored directly. GetEventCurrency returned 0 for it, so
	/// this equals total. Only spending (a negative count) requests a save on the next frame.
	/// </summary>
	public static void AddEventCurrency(int id, int count)
	{
		var key = id.ToString();
		// This reads the balance before it is written. On a missing key GetEventCurrency gives 0,
		// so total equals count.
		var total = count + GetEventCurrency(id);
		if (sInstance.m_NewCurrencyData.ContainsKey(key))
		{
			sInstance.m_NewCurrencyData[key] = total;
		}
		else
		{
			sInstance.m_NewCurrencyData.Add(key, count);
		}
		// The UI is refreshed for this id on every change, whether the count is positive or
		// negative.
		UIController.SetEventCurrency(id);
		if (count < 0)
		{
			AutoSave.SaveWhenNextFrame(true);
		}
	}

	public static int GetEventCurrency(int id)
	{
		var key = id.ToString();
		// An id that has never been credited reads as 0 rather than failing.
		if (sInstance.m_NewCurrencyData.ContainsKey(key))
		{
			return sInstance.m_NewCurrencyData[key];
		}
		return 0;
	}

	public static bool HasEventCurrency(int id, int price)
	{
		var key = id.ToString();
		// Price is added, not subtracted, so a cost is passed as a negative number. For example, a
		// balance of 5 with price -3 gives 2, which is at least 0, so the result is true. An id
		// with no entry returns false even when price is 0 or positive.
		return sInstance.m_NewCurrencyData.ContainsKey(key) && 0 <= ((int)sInstance.m_NewCurrencyData[key] + price);
	}

	public static void SetEventCurrencyModel(EventCurrencyModel model)
	{
		// This stores the model's dictionary reference itself, so later changes through either
		// side are shared.
		sInstance.m_CurrencyData = model.data;
	}

	public static EventCurrencyModel GetEventCurrencyModel()
	{
		var ret = new EventCurrencyModel();
		// The returned model wraps the live dictionary rather than a copy of it.
		ret.data = sInstance.m_CurrencyData;
		return ret;
	}

	public static void SetNewEventCurrencyModel(NewEventCurrencyModel model)
	{
		// The map is emptied first, so ids missing from the loaded model end with no balance, not
		// a stale one.
		sInstance.m_NewCurrencyData.Clear();

		foreach(var pair in model.data)
		{
			// The indexer is used instead of Add, so a repeated key in the model keeps its last
			// value rather than throwing.
			sInstance.m_NewCurrencyData[pair.Key] = pair.Value;

			Debug.Log("load EventCoin: type=" + pair.Key + ", count=" + pair.Value);
		}
	}

	public static NewEventCurrencyModel GetNewEventCurrencyModel()
	{
		var ret = new NewEventCurrencyModel();

		foreach (var pair in sInstance.m_NewCurrencyData)
		{
			// Each balance is written into the model's own data map, which this code expects the
			// model to create.
			ret.data[pair.Key] = pair.Value;

			Debug.Log("save EventCoin: type=" + pair.Key + ", count=" + pair.Value);
		}

		return ret;
	}

	public static void ConvertRecord()
	{
		// Only ids absent from the new map are copied. Where both maps hold an id, the new map's
		// balance wins. For example, old {3:10} with new {"3":4} keeps 4.
		foreach(var pair in sInstance.m_CurrencyData)
		{
			if(!sInstance.m_NewCurrencyData.ContainsKey(pair.Key.ToString()))
			{
				sInstance.m_NewCurrencyData.Add(pair.Key.ToString(), pair.Value);
			}
		}

		// The old map is replaced with an empty one, so a second call copies nothing.
		sInstance.m_CurrencyData = new Dictionary<int, int>();
	}

	/// <summary>
	/// Sets every event field to its default at startup. Unlike ResetCampaignParameter, it also
	/// replaces both currency maps and clears the order-count, item-get-count and score-event lists
	/// and the order-present timer. It does not touch the shop accessory list.
	/// </summary>
	public void InitCampaignParameter()
	{
		InitCynolorCampaignParameter();
		COIN_INCREASE_MIN_RATE = 0f;
		COIN_INCREASE_MAX_RATE = 0f;
		IS_COIN_INCREASE_CAMPAIGN = false;
		CAMPAIGN_TIME_REMAINING = 0f;
		LEVEL_ENABLE_TO_PARTICIPATE_CAMPAIGN = 10f;
		IS_FISHING_CAMPAIGN = false;
		FISHING_EVENT_VERSION = 2;
		FISHING_EVENT_TIME_REMAINING = 0f;
		// Restores the default aim array so a previous server array does not carry over.
		FISHING_EVENT_AIM_VALUE_ARRAY = getDefaultAimValueArray();
		// The balance maps are replaced, not cleared, so any model that still holds the old
		// dictionary through GetEventCurrencyModel keeps the old data.
		m_CurrencyData = new Dictionary<int, int>();
		m_NewCurrencyData = new Dictionary<string, ObscuredInt>();
		IS_ACTIVE_CAMPAIGN_DECOPARTS = false;
		CAMPAIGN_DECOPARTS_NAME = string.Empty;
		CAMPAIGN_DECOPARTS_TIME_REMAINING = 0f;
		CAMPAIGN_DECOPARTS_ITEM_LIST = null;
		CampaignDecoPartsController.UpdateShopTypeCampaingDecoparts();
		ORDER_PRESENT_EVENT_REMAINING = 0f;
		IS_ORDER_REWARD_BONUS_EVENT = false;
		ORDER_REWARD_BONUS_EVENT_REMAINING = 0f;
		ORDER_REWARD_BONUS_TARGET_ITEMS = null;
		MIN_EXP_BONUS_RATE = 0f;
		MAX_EXP_BONUS_RATE = 0f;
		IS_ORDER_REWARD_EXP_BONUS_ENABLE = false;
		IS_ORDER_REWARD_EXP_BONUS_ALL_ITEM = false;
		ORDER_REWARD_EXP_BONUS_TIME_REMAINING = 0f;
		ORDER_REWARD_EXP_BONUS_TARGET_ITEMS = null;
		ORDER_REWARD_EXP_BONUS_ENABLE_LEVEL = 10;
		ORDER_COUNT_EVENT_LIST = null;
		ITEM_GET_COUNT_EVENT_LIST = null;
		SCORE_EVENT_INFO_LIST = null;
		SCORE_EVENT_INFO_POINT_LIST = null;
		FACILITY_SHORT_BUILDING_EVENT_INFO_LIST = null;
		EVENT_FISH_DICTIONARY_REMAINING = 0f;
		CampaignDecoPartsController.CheckSnoopyDecoparts();
		FlowerBedSettingsModel.IsEnable = false;
		FLOWER_POINT_EVENT = new FlowerPointEventModel();
		EXPLORER_POINT_EVENT = new ExplorerPointEventModel();
		IS_EVENT_BOARD_ENABLE = false;
		IS_EVENT_BALLOON_ENABLE = false;
		ACCESSORY_NEW_RELEASE_VERSION = 0;
	}

	/// <summary>
	/// Returns campaign fields to their defaults while keeping event currency balances, the
	/// order-count and item-get-count lists, and the score-event map. It also rebuilds the shop
	/// accessory state and may reload upgrade events from local storage.
	/// </summary>
	public void ResetCampaignParameter()
	{
		ResetCynolorCampaignParameter();
		COIN_INCREASE_MIN_RATE = 0f;
		COIN_INCREASE_MAX_RATE = 0f;
		IS_COIN_INCREASE_CAMPAIGN = false;
		CAMPAIGN_TIME_REMAINING = 0f;
		LEVEL_ENABLE_TO_PARTICIPATE_CAMPAIGN = 10f;
		IS_FISHING_CAMPAIGN = false;
		FISHING_EVENT_VERSION = 2;
		FISHING_EVENT_TIME_REMAINING = 0f;
		FISHING_EVENT_AIM_VALUE_ARRAY = getDefaultAimValueArray();
		IS_ACTIVE_CAMPAIGN_DECOPARTS = false;
		CAMPAIGN_DECOPARTS_NAME = string.Empty;
		CAMPAIGN_DECOPARTS_TIME_REMAINING = 0f;
		CAMPAIGN_DECOPARTS_ITEM_LIST = null;
		CampaignDecoPartsController.UpdateShopTypeCampaingDecoparts();
		// The accessory manager's list is reset before the default SHOP_ACCESSORY is rebuilt and
		// pushed back through UpdateShopAccessory, so only the default entry remains.
		AccessoryManager.GetInstance().ResetItemList();
		SHOP_ACCESSORY = new List<BuyableAccessoryListModel>()
			{
				new BuyableAccessoryListModel(1486, true, 3.40282347E+38f, null)
			};
		SHOP_ACCESSORY_DICTIONARY = new Dictionary<int, BuyableAccessoryListModel>();
		foreach (BuyableAccessoryListModel model in SHOP_ACCESSORY)
		{
			SHOP_ACCESSORY_DICTIONARY.Add(model.id, model);
		}
		UpdateShopAccessory(SHOP_ACCESSORY);
		IS_ORDER_REWARD_BONUS_EVENT = false;
		ORDER_REWARD_BONUS_EVENT_REMAINING = 0f;
		ORDER_REWARD_BONUS_TARGET_ITEMS = null;
		MIN_EXP_BONUS_RATE = 0f;
		MAX_EXP_BONUS_RATE = 0f;
		IS_ORDER_REWARD_EXP_BONUS_ENABLE = false;
		IS_ORDER_REWARD_EXP_BONUS_ALL_ITEM = false;
		ORDER_REWARD_EXP_BONUS_TIME_REMAINING = 0f;
		ORDER_REWARD_EXP_BONUS_TARGET_ITEMS = null;
		ORDER_REWARD_EXP_BONUS_ENABLE_LEVEL = 10;
		CampaignDecoPartsController.CheckSnoopyDecoparts();
		FlowerBedSettingsModel.IsEnable = false;
		FACILITY_SHORT_BUILDING_EVENT_INFO_LIST = null;
		FLOWER_POINT_EVENT = new FlowerPointEventModel();
		EXPLORER_POINT_EVENT = new ExplorerPointEventModel();
		IS_EVENT_BOARD_ENABLE = false;
		IS_EVENT_BALLOON_ENABLE = false;
		ACCESSORY_NEW_RELEASE_VERSION = 0;

		// Score events themselves are kept. Only their boost flag is turned off.
		if(SCORE_EVENT_INFO_LIST != null)
		{
			foreach(var scoreEvent in SCORE_EVENT_INFO_LIST.Values)
			{
				scoreEvent.isBoostEnable = false;
			}
		}

		// When no upgrade events are in memory, the master list last saved by
		// UpgradeEventUpdateMasterData is reloaded, so those events survive the reset.
		if(upgradeEvent == null || !upgradeEvent.Any())
		{
			var localSave = UpgradeEventLocalSaveManager.LoadMaster();

			if( localSave != null )
			{
				UpgradeEventUpdateMasterData(localSave);
			}
		}
	}

	/// <summary>
	/// Applies one server parameter model to every event field, in a fixed order. Each list is
	/// rebuilt from scratch, so entries absent from this model are dropped rather than merged.
	/// </summary>
	public static void SetServerEventParameters(ServerParameterModel parameters)
	{
		Debug.Log("@@@ SetServerEventParameters");
		// With client events enabled for debugging, the parameters may be rewritten through the
		// ref argument before anything below reads them.
		if (DebugFunction.m_EnableClientEvent) {
			EventFunction.SetServerEventParameters(ref parameters);
		}
		SetJalriZoerverEventParameters(parameters);
		COIN_INCREASE_MIN_RATE = parameters.MIN_RATE;
		COIN_INCREASE_MAX_RATE = parameters.MAX_RATE;
		LEVEL_ENABLE_TO_PARTICIPATE_CAMPAIGN = parameters.LEVEL_ENABLE_TO_PARTICIPATE_CAMPAIGN;
		CAMPAIGN_TIME_REMAINING = parameters.TIME_REMAINING;
		IS_COIN_INCREASE_CAMPAIGN = parameters.IS_CAMPAIGN;
		IS_FISHING_CAMPAIGN = parameters.IS_FISHING_CAMPAIGN;
		FISHING_EVENT_VERSION = parameters.FISHING_EVENT_VERSION;
		FISHING_EVENT_TIME_REMAINING = parameters.FISHING_EVENT_TIME_REMAINING;
		FISHING_EVENT_AIM_VALUE_ARRAY = parameters.FISHING_EVENT_AIM_VALUE_ARRAY;
		// The fishing version is checked after the new version is stored, so the check sees the
		// value just received.
		FishingController.CheckFishingEventNumber(FISHING_EVENT_VERSION);
		// The signboard is shown only when the fishing campaign is on and the "LetsFishing"
		// tutorial is finished. In every other case its children are hidden if it exists.
		if (parameters.IS_FISHING_CAMPAIGN && TutorialController.IsTutorialEnd("LetsFishing"))
		{
			Transform signBoard = FishingController.GetSignBoard();
			if (signBoard != null)
			{
				SignboardController signboardController = signBoard.GetComponent<SignboardController>();
				if (signboardController != null)
				{
					signboardController.SetEnabledAllChildren(true);
					signboardController.SetEnabledParticle(false);
					FishingController.EventMoveCamera();
				}
				else
				{
					Debug.Log("sign is Null");
				}
			}
			else
			{
				Debug.Log("FishingController.GetSignBoard is Null");
			}
		}
		else
		{
			Transform signBoard = FishingController.GetSignBoard();
			if (signBoard != null)
			{
				SignboardController signboardController = signBoard.GetComponent<SignboardController>();
				if (signboardController != null)
				{
					signboardController.SetEnabledAllChildren(false);
				}
			}
		}
		// The season state of the new-year parts is switched off and then back on, before the new
		// campaign fields are stored below.
		CampaignDecoPartsController.NewYearDecoPartsToNonSeason();
		CampaignDecoPartsController.NewYearDecoPartsToSeason();
		IS_ACTIVE_CAMPAIGN_DECOPARTS = parameters.IS_ACTIVE_CAMPAIGN_DECOPARTS;
		CAMPAIGN_DECOPARTS_NAME = parameters.CAMPAIGN_DECOPARTS_NAME;
		CAMPAIGN_DECOPARTS_TIME_REMAINING = parameters.CAMPAIGN_DECOPARTS_TIME_REMAINING;
		CAMPAIGN_DECOPARTS_ITEM_LIST = parameters.CAMPAIGN_DECOPARTS_ITEM_LIST;
		// The badge is recorded per campaign name, so each name triggers this at most once. It
		// also requires not being on a friend island and a player level of at least 10. Only the
		// "PKIDS" name lights a shop badge here.
		if (!FriendIslandController.In() && 10 <= PlayerController.GetLevel() && IS_ACTIVE_CAMPAIGN_DECOPARTS && !PrefsAccessor.HasCampaingBadgeShown(CAMPAIGN_DECOPARTS_NAME))
		{
			PrefsAccessor.EnableCampaignBadgeShown(CAMPAIGN_DECOPARTS_NAME);
			if (CAMPAIGN_DECOPARTS_NAME == "PKIDS")
			{
				UIController.ShopPKidsBadgeOn();
			}
		}
		ORDER_PRESENT_EVENT_REMAINING = parameters.ORDER_PRESENT_EVENT_REMAINING;
		// The button is set from the new remaining time right away instead of waiting for
		// CheckOrderPresentEventFlag on the next frame.
		UIController.sInstance.SetOrderLineButtonEventEnable(IsOrderPresentEvent());
		IS_ORDER_REWARD_BONUS_EVENT = parameters.IS_ORDER_REWARD_BONUS_EVENT;
		ORDER_REWARD_BONUS_EVENT_REMAINING = parameters.ORDER_REWARD_BONUS_EVENT_REMAINING;
		ORDER_REWARD_BONUS_TARGET_ITEMS = parameters.ORDER_REWARD_BONUS_TARGET_ITEMS;
		MIN_EXP_BONUS_RATE = parameters.MIN_EXP_BONUS_RATE;
		MAX_EXP_BONUS_RATE = parameters.MAX_EXP_BONUS_RATE;
		IS_ORDER_REWARD_EXP_BONUS_ENABLE = parameters.IS_ORDER_REWARD_EXP_BONUS_ENABLE;
		IS_ORDER_REWARD_EXP_BONUS_ALL_ITEM = parameters.IS_ORDER_REWARD_EXP_BONUS_ALL_ITEM;
		ORDER_REWARD_EXP_BONUS_TIME_REMAINING = parameters.ORDER_REWARD_EXP_BONUS_TIME_REMAINING;
		ORDER_REWARD_EXP_BONUS_TARGET_ITEMS = parameters.ORDER_REWARD_EXP_BONUS_TARGET_ITEMS;
		ORDER_REWARD_EXP_BONUS_ENABLE_LEVEL = parameters.ORDER_REWARD_EXP_BONUS_ENABLE_LEVEL;
		ORDER_COUNT_EVENT_LIST = parameters.ORDER_COUNT_EVENT_LIST;
		EVENT_FISH_DICTIONARY_REMAINING = parameters.EVENT_FISH_DICTIONARY_REMAINING;
		// Keyed by target item id, not by event id. When two events list the same item, the first
		// event in the list keeps that item.
		ITEM_GET_COUNT_EVENT_LIST = new Dictionary<int, ItemGetCountEventMasterServerModel>();
		if (parameters.ITEM_GET_COUNT_EVENT_LIST != null && parameters.ITEM_GET_COUNT_EVENT_LIST.Count != 0)
		{
			foreach (ItemGetCountEventMasterServerModel countEvent in parameters.ITEM_GET_COUNT_EVENT_LIST)
			{
				foreach (int targetItem in countEvent.targetItems)
				{
					if (!ITEM_GET_COUNT_EVENT_LIST.ContainsKey(targetItem))
					{
						Debug.Log("@@@ [" + countEvent.eventId + "]" + targetItem);
						ITEM_GET_COUNT_EVENT_LIST.Add(targetItem, countEvent);
					}
				}
			}
		}
		// Keyed by scoreEventId. The first entry for an id wins, and only that entry is persisted
		// to prefs.
		SCORE_EVENT_INFO_LIST = new Dictionary<int, ScoreEventMasterServerModel>();
		if (parameters.SCORE_EVENT_INFO_LIST != null && parameters.SCORE_EVENT_INFO_LIST.Count != 0)
		{
			foreach (ScoreEventMasterServerModel scoreEvent in parameters.SCORE_EVENT_INFO_LIST)
			{
				if (!SCORE_EVENT_INFO_LIST.ContainsKey(scoreEvent.scoreEventId))
				{
					SCORE_EVENT_INFO_LIST.Add(scoreEvent.scoreEventId, scoreEvent);
					ScoreEventPrefsAccessor.SetScoreEventMasterServerModel(scoreEvent);
				}
			}
		}
		// The in-memory point map is left empty here. The server point list is only persisted, and
		// only when it is non-empty.
		SCORE_EVENT_INFO_POINT_LIST = new Dictionary<int, ScoreEventItemPointMasterServerModel>();
		if (parameters.SCORE_EVENT_INFO_POINT_LIST != null && parameters.SCORE_EVENT_INFO_POINT_LIST.Count != 0)
		{
			ScoreEventPrefsAccessor.SetScoreEventItemPointMasterServerModel(parameters.SCORE_EVENT_INFO_POINT_LIST);
		}
		FACILITY_SHORT_BUILDING_EVENT_INFO_LIST = new Dictionary<ItemList, FacilityShortBuildingEventServerModel>();
		if (parameters.FACILITY_SHORT_BUILDING_EVENT_INFO_LIST != null)
		{
			foreach (FacilityShortBuildingEventServerModel buildingEvent in parameters.FACILITY_SHORT_BUILDING_EVENT_INFO_LIST)
			{
				// Only entries with itemId below 6280 are cast to ItemList and stored. Unlike the
				// maps above, Add is used without a ContainsKey check, so two entries with the
				// same itemId make Add throw.
				if (buildingEvent.itemId < 6280)
				{
					ItemList key = (ItemList)buildingEvent.itemId;
					FACILITY_SHORT_BUILDING_EVENT_INFO_LIST.Add(key, buildingEvent);
				}
			}
		}
		List<ShopDecoPartsModel> shopDecoParts = parameters.SHOP_DECOPARTS;
		List<string> shopDecoPartsJson = new List<string>();
		if (shopDecoParts != null)
		{
			foreach (ShopDecoPartsModel shopDecoPart in shopDecoParts)
			{
				CampaignDecoPartsController.ShopDecoPartsUpdate(shopDecoPart.id, shopDecoPart.isSeason);
				shopDecoPartsJson.Add(JSONSerializer.Serialize(shopDecoPart));
			}
		}
		// Entries are JSON objects joined with commas and no brackets.
		// ShopDecoPartsUpdateForOffline wraps the stored text in [ ] to read it back as an array.
		PrefsAccessor.SetShopDecoPartsList(string.Join(",", shopDecoPartsJson.ToArray()));
		sInstance.ORDER_LISTPARTS = parameters.ORDER_LISTPARTS;
		if (sInstance.ORDER_LISTPARTS != null)
		{
			DumpOrderListParts("SetServerParamters");
			OrderListUtil.UpdateOrderList(sInstance.ORDER_LISTPARTS);
		}
		// The dictionary is cleared and refilled from the new list. Add throws if two accessories
		// share an id.
		SHOP_ACCESSORY = parameters.SHOP_ACCESSORY;
		SHOP_ACCESSORY_DICTIONARY.Clear();
		foreach (BuyableAccessoryListModel accessory in SHOP_ACCESSORY)
		{
			SHOP_ACCESSORY_DICTIONARY.Add(accessory.id, accessory);
		}
		UpdateShopAccessory(SHOP_ACCESSORY);
		List<AccessoryCoordinateShelfModel> aCS = parameters.ACCESSORY_COORDINATE_SPACE;
		List<string> aCSS = new List<string>();
		if (aCS != null)
		{
			foreach(var item in aCS)
			{
				aCSS.Add(JSONSerializer.Serialize(item));
			}
		}
		// The shelf lists are stored as one serialized JSON object per line, joined with newline
		// characters.
		PrefsAccessor.SetAccessoryCoordinateSpaceList(string.Join("\n", aCSS.ToArray()));

		List<AccessoryRecommendShelfModel> aRM = parameters.ACCESSORY_RECOMMEND_SPACE;
		List<string> aRMS = new List<string>();
		if (aRM != null)
		{
			foreach(var item in aRM)
			{
				aRMS.Add(JSONSerializer.Serialize(item));
			}
		}
		PrefsAccessor.SetAccessoryRecommendSpaceList(string.Join("\n", aRMS.ToArray()));

		List<AccessoryHeadShelfModel> aHS = parameters.ACCESSORY_HEAD_SPACE;
		List<string> aHSS = new List<string>();
		if (aHS != null)
		{
			foreach(var item in aHS)
			{
				aHSS.Add(JSONSerializer.Serialize(item));
			}
		}
		PrefsAccessor.SetAccessoryHeadSpaceList(string.Join("\n", aHSS.ToArray()));

		List<AccessoryBodyShelfModel> aBS = parameters.ACCESSORY_BODY_SPACE;
		List<string> aBSS = new List<string>();
		if (aBS != null)
		{
			foreach (var item in aBS)
			{
				aBSS.Add(JSONSerializer.Serialize(item));
			}
		}
		PrefsAccessor.SetAccessoryBodySpaceList(string.Join("\n", aBSS.ToArray()));

		AccessoryNetworkHelper.m_IsShowAccessoryNews = parameters.IS_SHOW_ACCESSORY_NEWS;
		ACCESSORY_NEW_RELEASE_VERSION = parameters.ACCESSORY_NEW_RELEASE_VERSION;

		FLOWER_POINT_EVENT = parameters.FLOWER_POINT_EVENT;
		EXPLORER_POINT_EVENT = parameters.EXPLORER_POINT_EVENT;

		// Upgrade, puzzle and board-order events are taken after the flower and explorer models
		// are stored, and those models are then used to refresh their event objects.
		UpgradeEventUpdateMasterData(parameters.upgradeEvent);
		SetPuzzleEvent(parameters.puzzleEvent);
		sInstance.m_boardOrderEventList = parameters.boardOrderEvent;
		IS_EVENT_BOARD_ENABLE = parameters.IS_EVENT_BOARD_ENABLE;
		IS_EVENT_BALLOON_ENABLE = parameters.IS_EVENT_BALLOON_ENABLE;
		sInstance.UpdateFlowerPointEventObjects();
		sInstance.UpdateExplorerPointEventObjects();

		// Resetting the default UI position is skipped on a friend island, during fishing, or
		// while the fishing popup is open.
		if (!FriendIslandController.In() && !FishingPoint.IsActive && !FishingPopup.IsOpening){
			UIController.sInstance.SetUpDefaultUIPosition();
		}
	}

	/// <summary>
	/// Merges the server upgrade-event masters into upgradeEvent by event id. A known id has its
	/// data replaced, and an unknown id is appended. A null or empty list clears both the local
	/// save and the in-memory list. Events already in memory but missing from a non-empty list are
	/// kept.
	/// </summary>
	public static void UpgradeEventUpdateMasterData(List<UpgradeEventResModel> paramters)
	{
		if( paramters != null && paramters.Any() )
		{
			// The masters are saved locally before merging, which is what ResetCampaignParameter
			// reloads when the in-memory list is empty.
			UpgradeEventLocalSaveManager.SaveMaster(paramters);

			if (sInstance.upgradeEvent == null || !sInstance.upgradeEvent.Any())
			{
				sInstance.upgradeEvent = paramters.Select(x => new UpgradeEventModel(x)).ToList();
			}
			else
			{
				foreach (var master in paramters)
				{
					var model = sInstance.upgradeEvent.FirstOrDefault(x => x.eventData.id == master.id);

					if( model != null )
					{
						model.SetEventData( new UpgradeEventData(master) );
					}
					else
					{
						sInstance.upgradeEvent.Add(new UpgradeEventModel(master));
					}
				}
			}
		}
		else
		{
			UpgradeEventLocalSaveManager.ClearSave();
			sInstance.upgradeEvent.Clear();
		}
		// This relies on Unity's object truthiness, so a destroyed GameController is skipped as
		// well as a null one.
		if (GameController.sInstance)
		{
			GameController.sInstance.SetServerUpgradeEvent(sInstance.upgradeEvent);
		}
	}

	public bool IsUpgradeEvent()
	{
		if (upgradeEvent == null || !upgradeEvent.Any())
			return false;
		return true;
	}

	/// <summary>
	/// Flattens every item id from every target of every upgrade event. The result is null, not an
	/// empty list, when there are no events or no items. Ids that appear in several targets are
	/// repeated.
	/// </summary>
	public List<ItemList> GetUpgradeEventItems()
	{
		if (upgradeEvent == null || !upgradeEvent.Any())
			return null;

		List<ItemList> retValue = null;
		foreach( var model in upgradeEvent )
		{
			foreach( var target in model.eventData.targets )
			{
				foreach (var item in target.items)
				{
					if( retValue == null )
					{
						retValue = new List<ItemList>();
					}
					retValue.Add((ItemList)item.itemId);
				}
			}
		}
		return retValue;
	}

	/// <summary>
	/// Rebuilds the shop deco-part season state from the comma-joined JSON that
	/// SetServerEventParameters saved, for use without a server response.
	/// </summary>
	public void ShopDecoPartsUpdateForOffline()
	{
		List<ShopDecoPartsModel> shopDecoParts = JSONSerializer.Deserialize<List<ShopDecoPartsModel>>("[" + PrefsAccessor.GetShopDecoPartsList() + "]");
		if (shopDecoParts != null)
		{
			foreach (ShopDecoPartsModel shopDecoPart in shopDecoParts)
			{
				CampaignDecoPartsController.ShopDecoPartsUpdate(shopDecoPart.id, shopDecoPart.isSeason);
			}
		}
	}

	private void Update()
	{
		// All countdowns run before the Check* calls below, so every flag is derived from this
		// frame's remaining times.
		UpdateTimer();

		CountDownTimer(ref CAMPAIGN_TIME_REMAINING);
		CountDownTimer(ref FISHING_EVENT_TIME_REMAINING);

		CountDownTimer(ref ORDER_PRESENT_EVENT_REMAINING);
		CountDownTimer(ref ORDER_REWARD_BONUS_EVENT_REMAINING);

		CountDownTimer(ref ORDER_REWARD_EXP_BONUS_TIME_REMAINING);

		if (ORDER_COUNT_EVENT_LIST != null)
		{
			foreach (OrderCountEventServerModel orderCountEvent in ORDER_COUNT_EVENT_LIST)
			{
				// The timers live on the server model objects, so they are counted down in place
				// through ref.
				CountDownTimer(ref orderCountEvent.remaining);
			}
		}

		if(ITEM_GET_COUNT_EVENT_LIST != null)
        {
			foreach (ItemGetCountEventMasterServerModel itemGetCountEvent in ITEM_GET_COUNT_EVENT_LIST.Values)
			{
				CountDownTimer(ref itemGetCountEvent.remaining);
			}
		}

		if (SCORE_EVENT_INFO_LIST != null)
		{
			foreach (ScoreEventMasterServerModel si in SCORE_EVENT_INFO_LIST.Values)
			{
				// Each score event has two separate clocks, one for the event and one for the
				// playable window.
				CountDownTimer(ref si.eventRemaining);
				CountDownTimer(ref si.playableRemaining);
			}
		}

		if (FACILITY_SHORT_BUILDING_EVENT_INFO_LIST != null)
		{
			foreach (FacilityShortBuildingEventServerModel fsb in FACILITY_SHORT_BUILDING_EVENT_INFO_LIST.Values)
			{
				CountDownTimer(ref fsb.eventRemaining);
			}
		}

		CountDownTimer(ref EVENT_FISH_DICTIONARY_REMAINING);
		CountDownTimer(ref FLOWER_POINT_EVENT.e_remaining);
		CountDownTimer(ref FLOWER_POINT_EVENT.b_remaining);
		CountDownTimer(ref EXPLORER_POINT_EVENT.e_remaining);
		CountDownTimer(ref EXPLORER_POINT_EVENT.b_remaining);

		if (m_boardOrderEventList != null)
		{
			for (int i = 0; i < m_boardOrderEventList.Count; i++)
			{
				CountDownTimer(ref m_boardOrderEventList[i].remaining);
			}
		}

		// This loop has no null check, unlike the lists above, so upgradeEvent must hold a list
		// whenever Update runs.
		foreach (var model in upgradeEvent)
		{
			CountDownTimer(ref model.eventData.remainingEndTime);
		}

		// This counts down the puzzle bonus item timers and re-registers bonus drops when one
		// expires.
		UpdatePuzzleEvent();

		CountDownTimer(ref CAMPAIGN_DECOPARTS_TIME_REMAINING);

		CheckCampaignFlag();
		CheckFishingEventFlag();

		CheckOrderPresentEventFlag();
		CheckOrderRewardBonusEventFlag();
		CheckOrderRewardExpBonusEventFlag();

		CheckFlowerPointEventFlag();
		CheckExplorerPointEventFlag();

		CheckCampaignDecopartsFlag();
		CheckEventFishDictionary();

		m_TotalDelta += Time.deltaTime;
		// Accessory timers advance in steps of just over one second, using the gathered time. For
		// example, 1.02 s gathered subtracts 1.02 from each buyable rem and clamps it at 0.
		if (1f < m_TotalDelta)
		{
			bool hasUpdate = false;
			foreach (var buyableAccessoryList in SHOP_ACCESSORY)
			{
				if (buyableAccessoryList.isBuyable)
				{
					buyableAccessoryList.rem = Mathf.Max(buyableAccessoryList.rem - m_TotalDelta, 0);
                    // An item whose rem has already reached 0 sets hasUpdate again on each pass
                    // while it stays buyable.
                    if (0 == buyableAccessoryList.rem)
					{
						hasUpdate = true;
					}
				}
			}
			if (hasUpdate)
			{
				UpdateShopAccessory(SHOP_ACCESSORY);
			}
			m_TotalDelta = 0;
		}
	}

	/// <summary>
	/// A timer at 0 or above loses this frame's delta and may dip below 0. On the next frame a
	/// negative timer snaps to 0. For example, 0.01 with a delta of 0.016 becomes -0.006 and then
	/// 0. Callers test 0 &lt; timer, so both values read as expired.
	/// </summary>
	public void CountDownTimer(ref float timer)
	{
		if (0f <= timer)
		{
			timer -= Time.deltaTime;
		}
		else
		{
			timer = 0f;
		}
	}

	/// <summary>
	/// Assigns sInstance, resets every field, and then, only if the server request succeeded,
	/// applies the cached server parameters and rebuilds the order list, item-get-count map and
	/// score-event map from the controller's parsed data.
	/// </summary>
	protected override void Initialize()
	{
		sInstance = this;
		InitCampaignParameter();
		if (null != ServerParameterController.I && ServerParameterLoadState.m_IsServerRequestSuccess)
		{
			ServerParameterController.I.SetParameters();
			sInstance.ORDER_LISTPARTS = ServerParameterController.I.ORDER_LIST_CSV_MODEL_PARAM.ORDER_LISTPARTS;
			if (sInstance.ORDER_LISTPARTS != null)
			{
				DumpOrderListParts("Initialize");
				OrderListUtil.UpdateOrderList(sInstance.ORDER_LISTPARTS);
			}

			// Built by the same first-wins rule as in SetServerEventParameters, keyed by target
			// item id.
			ITEM_GET_COUNT_EVENT_LIST = new Dictionary<int, ItemGetCountEventMasterServerModel>();
			if (ServerParameterController.I.ITEM_GET_COUNT_EVENT_PARAM != null && ServerParameterController.I.ITEM_GET_COUNT_EVENT_PARAM.EVENT_LISTPARTS.Count != 0)
			{
				foreach(var item in ServerParameterController.I.ITEM_GET_COUNT_EVENT_PARAM.EVENT_LISTPARTS)
				{
					foreach (int targetItem in item.targetItems)
					{
						if (!ITEM_GET_COUNT_EVENT_LIST.ContainsKey(targetItem))
						{
							ITEM_GET_COUNT_EVENT_LIST.Add(targetItem, item);
						}
					}
				}
			}

			SCORE_EVENT_INFO_LIST = new Dictionary<int, ScoreEventMasterServerModel>();
			SCORE_EVENT_INFO_POINT_LIST = new Dictionary<int, ScoreEventItemPointMasterServerModel>();
			// Here both the event list and the point list must be non-null before either is used,
			// and the point list is persisted even when empty.
			if (ServerParameterController.I.SCORE_EVENT_PARAM != null && ServerParameterController.I.SCORE_EVENT_PARAM.EVENT_LISTPARTS != null && ServerParameterController.I.SCORE_EVENT_PARAM.POINT_LISTPARTS != null)
			{
				foreach (var si_item in ServerParameterController.I.SCORE_EVENT_PARAM.EVENT_LISTPARTS)
				{
					if (!SCORE_EVENT_INFO_LIST.ContainsKey(si_item.scoreEventId))
					{
						SCORE_EVENT_INFO_LIST.Add(si_item.scoreEventId, si_item);
						ScoreEventPrefsAccessor.SetScoreEventMasterServerModel(si_item);
					}
				}

				ScoreEventPrefsAccessor.SetScoreEventItemPointMasterServerModel(ServerParameterController.I.SCORE_EVENT_PARAM.POINT_LISTPARTS);
			}
		}
	}

	/// <summary>
	/// The flag is true only if all three checks pass, in order: both rates above 0, the player
	/// level at least the participation level, and time remaining above 0. For example, rates 1.2
	/// and 1.5 at level 9 with a threshold of 10 give false.
	/// </summary>
	public void CheckCampaignFlag()
	{
		IS_COIN_INCREASE_CAMPAIGN = false;
		if (0f < COIN_INCREASE_MIN_RATE && 0f < COIN_INCREASE_MAX_RATE)
		{
			IS_COIN_INCREASE_CAMPAIGN = true;
		}
		else
		{
			IS_COIN_INCREASE_CAMPAIGN = false;
			return;
		}
		if (PlayerController.GetLevel() >= LEVEL_ENABLE_TO_PARTICIPATE_CAMPAIGN)
		{
			IS_COIN_INCREASE_CAMPAIGN = true;
		}
		else
		{
			IS_COIN_INCREASE_CAMPAIGN = false;
			return;
		}
		if (0f < CAMPAIGN_TIME_REMAINING)
		{
			IS_COIN_INCREASE_CAMPAIGN = true;
		}
		else
		{
			IS_COIN_INCREASE_CAMPAIGN = false;
			return;
		}
	}

	public void CheckFishingEventFlag()
	{
		IS_FISHING_CAMPAIGN = false;
		// The fishing flag also waits for the "LetsFishing" tutorial, so a running server timer
		// alone does not enable it.
		if (0f < FISHING_EVENT_TIME_REMAINING && TutorialController.IsTutorialEnd("LetsFishing"))
		{
			IS_FISHING_CAMPAIGN = true;
		}
	}

	public void CheckOrderPresentEventFlag()
	{
		bool isEventOn = IsOrderPresentEvent();
		if (isEventOn != beforeOrderLineButtonEventEnable)
		{
			UIController.sInstance.SetOrderLineButtonEventEnable(isEventOn);
			beforeOrderLineButtonEventEnable = isEventOn;
		}
	}

	public void CheckOrderRewardBonusEventFlag()
	{
		IS_ORDER_REWARD_BONUS_EVENT = false;
		if (0f < ORDER_REWARD_BONUS_EVENT_REMAINING)
		{
			IS_ORDER_REWARD_BONUS_EVENT = true;
		}
	}

	public void CheckOrderRewardExpBonusEventFlag()
	{
		IS_ORDER_REWARD_EXP_BONUS_ENABLE = false;
		if (0f < ORDER_REWARD_EXP_BONUS_TIME_REMAINING)
		{
			IS_ORDER_REWARD_EXP_BONUS_ENABLE = true;
		}
	}

	public static bool IsOrderPresentEvent()
	{
		// Both a positive remaining time and loaded order-present rate parameters are required.
		if (ORDER_PRESENT_EVENT_REMAINING <= 0f || OrderPresentSettingsModel.ORDER_PRESENT_RATE_PARAMS == null)
		{
			return false;
		}
		return true;
	}

	public static bool IsOrderRewardBonusEvent(int orderId)
	{
		if (ORDER_REWARD_BONUS_TARGET_ITEMS == null)
		{
			return false;
		}
		// orderId indexes the game's order table. The order counts as a target when any of its
		// three order slots matches a target item id.
		OrderList.InnerClass innerClass = GameController.sInstance.m_OrderList.Param[orderId];
		foreach (OrderItemModel rewardBonusTargetItem in ORDER_REWARD_BONUS_TARGET_ITEMS)
		{
			if ((int)innerClass.Order_0 == rewardBonusTargetItem.id || (int)innerClass.Order_1 == rewardBonusTargetItem.id || (int)innerClass.Order_2 == rewardBonusTargetItem.id)
			{
				return true;
			}
		}
		return false;
	}

	public static bool IsOrderRewardExpBonusEvent(int orderId)
	{
		if (ORDER_REWARD_EXP_BONUS_TARGET_ITEMS == null)
		{
			return false;
		}
		OrderList.InnerClass innerClass = GameController.sInstance.m_OrderList.Param[orderId];
		foreach (OrderItemModel rewardExpBonusTargetItem in ORDER_REWARD_EXP_BONUS_TARGET_ITEMS)
		{
			if ((int)innerClass.Order_0 == rewardExpBonusTargetItem.id || (int)innerClass.Order_1 == rewardExpBonusTargetItem.id || (int)innerClass.Order_2 == rewardExpBonusTargetItem.id)
			{
				return true;
			}
		}
		return false;
	}

	public void CheckSnoopyDecopartsFlag()
	{
	}

	public void CheckFunassyiDecopartsFlag()
	{
	}

	public void CheckCampaignDecopartsFlag()
	{
		// Uses the same level 10 used for the campaign badge in SetServerEventParameters.
		if (0f < CAMPAIGN_DECOPARTS_TIME_REMAINING && 10 <= PlayerController.GetLevel())
		{
			IS_ACTIVE_CAMPAIGN_DECOPARTS = true;
		}
		else
		{
			IS_ACTIVE_CAMPAIGN_DECOPARTS = false;
		}
	}

	/// <summary>
	/// Requires the flowerbed unlock level, a model with a non-empty key, and an event timer above
	/// 0. The board variant below is the same except that it checks b_remaining.
	/// </summary>
	public static bool IsFlowerPointEventEnable()
	{
		if (PlayerController.GetLevel() < FlowerBedSettings.FLOWERBED_UNLOCK_LV)
		{
			return false;
		}
		if (FLOWER_POINT_EVENT == null || string.IsNullOrEmpty(FLOWER_POINT_EVENT.key) || FLOWER_POINT_EVENT.e_remaining <= 0f)
		{
			return false;
		}
		return true;
	}

	public static bool IsFlowerPointEventBoardEnable()
	{
		if (PlayerController.GetLevel() < FlowerBedSettings.FLOWERBED_UNLOCK_LV)
		{
			return false;
		}
		if (FLOWER_POINT_EVENT == null || string.IsNullOrEmpty(FLOWER_POINT_EVENT.key) || FLOWER_POINT_EVENT.b_remaining <= 0f)
		{
			return false;
		}
		return true;
	}

	/// <summary>
	/// Same gating as the flower check, against the explorer unlock level and the explorer model.
	/// </summary>
	public static bool IsExplorerPointEventEnable()
	{
		if (PlayerController.GetLevel() < ExplorerParameterSettings.EXPLORER_UNLOCK_LV)
		{
			return false;
		}
		if (EXPLORER_POINT_EVENT == null || string.IsNullOrEmpty(EXPLORER_POINT_EVENT.key) || EXPLORER_POINT_EVENT.e_remaining <= 0f)
		{
			return false;
		}
		return true;
	}

	public static bool IsExplorerPointEventBoardEnable()
	{
		if (PlayerController.GetLevel() < ExplorerParameterSettings.EXPLORER_UNLOCK_LV)
		{
			return false;
		}
		if (EXPLORER_POINT_EVENT == null || string.IsNullOrEmpty(EXPLORER_POINT_EVENT.key) || EXPLORER_POINT_EVENT.b_remaining <= 0f)
		{
			return false;
		}
		return true;
	}

	public static bool IsFunassyiOrderEventTimeUp()
	{
		return true;
	}

	public static bool IsFunassyiOrderEventEnable()
	{
		return false;
	}

	public static bool IsFunassyiPearEventTimeUp()
	{
		return true;
	}

	public static bool IsFunassyiPearEventEnable()
	{
		return false;
	}

	public static bool IsFunassyiPearTradeEnable()
	{
		return false;
	}

	public static bool IsPKidsOrderEventTimeUp()
	{
		return true;
	}

	public static bool IsPKidsOrderEventEnable()
	{
		return false;
	}

	public static bool IsPKidsCoinEventEnable()
	{
		return false;
	}

	public static bool IsPKidsCoinTradeEnable()
	{
		return false;
	}

	public void CheckFlowerPointEventFlag()
	{
		if (IsFlowerPointEventEnable())
		{
			return;
		}
		// This runs every frame, so while the flower event is off and the player is not on a
		// friend island, the currency UI is disabled again on each frame.
		if (!FriendIslandController.In()){
			UIController.sInstance.DisableEventCurrencyUI();
		}
	}
	public void CheckExplorerPointEventFlag()
	{
		if (IsExplorerPointEventEnable())
		{
			return;
		}
		if (!FriendIslandController.In())
		{
			UIController.sInstance.DisableEventCurrencyUI();
		}
	}

	public void CheckFunassyiOrderEventFlag()
	{
	}

	public void CheckFunassyiPearTradeFlag()
	{
	}

	public void CheckPKidsCoinTradeFlag()
	{
	}

	public void CheckEventFishDictionary()
	{
		// While the event-fish dictionary is active nothing changes. Otherwise the event flag on
		// the dictionary object is hidden each frame if the object exists.
		if (EventFishDictionarySettings.I.IsEventEnable())
		{
			return;
		}
		if (FishDictionaryObject.sInstance != null)
		{
			FishDictionaryObject.sInstance.SetEventFlagVisible(false);
		}
	}

	/// <summary>
	/// Marks the buyable list as updated even when the list is null, and then passes each item's
	/// buyable state and remaining time to the accessory manager.
	/// </summary>
	private static void UpdateShopAccessory(List<BuyableAccessoryListModel> shopAccessory)
	{
		AccessoryNetworkHelper.m_HasUpdateBuyableAccessoryList = true;
		if (shopAccessory != null)
		{
			foreach (BuyableAccessoryListModel shopItem in shopAccessory)
			{
				AccessoryManager.GetInstance().UpdateItemLIst(shopItem.id, shopItem.isBuyable, shopItem.rem);
			}
		}
	}

	IEnumerator _ReSetFlowerEventCurrencyText()
	{
//		ロード終了まで待機
		while (EventCurrencyCounterManager.sInstance == null)
		{
			yield return new WaitForSeconds(0.5f);
		}

		yield return null;

	}

	IEnumerator _ReSetExplorerEventCurrencyText()
	{
		//		ロード終了まで待機
		while (EventCurrencyCounterManager.sInstance == null)
		{
			yield return new WaitForSeconds(0.5f);
		}

		EventCurrencyCounterManager.sInstance.SetEventCurrencyText(ExplorerPointEventController.I.m_SaveData.point);
		yield return null;

	}

	IEnumerator _ReSetFunassyiPearEventCurrencyText()
	{
		yield break;
	}

	IEnumerator _ReSetPKidsCoinEventCurrencyText()
	{
		yield break;
	}

	private void UpdateFlowerPointEventObjects()
	{
		if (IsFlowerPointEventEnable())
		{
			// The event controller is reinitialized only when the key differs from the one it
			// already tracks, so progress within the same event is kept.
			if (FlowerPointEventController.I.IsNewEvent(FLOWER_POINT_EVENT.key))
			{
				FlowerPointEventController.I.Initialize(FLOWER_POINT_EVENT.key);
			}

			// The coroutine runs on sInstance, so it keeps running even if this method was reached
			// through another path.
			sInstance.StartCoroutine(sInstance._ReSetFlowerEventCurrencyText());
		}
	}
	private void UpdateExplorerPointEventObjects()
	{
		if (IsExplorerPointEventEnable())
		{
			if (ExplorerPointEventController.I.IsNewEvent(EXPLORER_POINT_EVENT.key))
			{
				ExplorerPointEventController.I.Initialize(EXPLORER_POINT_EVENT.key);
			}

			sInstance.StartCoroutine(sInstance._ReSetExplorerEventCurrencyText());
		}
	}

	private void UpdateFunassyiPearEventObjects()
	{
	}

	private void UpdatePKidsCoinEventObjects()
	{
	}

	public void UpdateEventUI()
	{
		UpdateFlowerPointEventObjects();
		UpdateExplorerPointEventObjects();
		UpdateFunassyiPearEventObjects();
		UpdatePKidsCoinEventObjects();
		//		ビッグバスターイベント終了時のUIバグ対応
		if (!FriendIslandController.In())
		{
			UIController.sInstance.SetUpDefaultUIPosition();
		}
	}

	static void DumpOrderListParts(string methodName)
	{
	}

	/// <summary>
	/// The level gate applies to both routes. Past it, either the global coin campaign flag or a
	/// bonus event whose targets include one of this order's items makes the result true.
	/// </summary>
	public static bool IsCoinEventEnable(int orderId)
	{
		if (PlayerController.GetLevel() < LEVEL_ENABLE_TO_PARTICIPATE_CAMPAIGN)
		{
			 return false;
		}
		if (IS_COIN_INCREASE_CAMPAIGN)
		{
			return true;
		}
		if (IS_ORDER_REWARD_BONUS_EVENT && IsOrderRewardBonusEvent(orderId))
		{
			return true;
		}
		return false;
	}

	public static void SetPuzzleEvent(PuzzleEventModel _param)
	{
		// A null model leaves the current puzzle event and its bonus registrations unchanged.
		if (_param == null)
		{
			return;
		}
		sInstance.m_puzzleEvent = _param;

		//ボーナスアイテムの登録をするよ
		if (EL_Singleton<BonusItemController>.I != null)
		{
//			一旦全削除
			foreach(BonusItemController.DropType _dropType in System.Enum.GetValues(typeof(BonusItemController.DropType)))
			{
				// All puzzle-event registrations are removed for every drop type, so the list
				// below replaces them rather than adding duplicates.
				EL_Singleton<BonusItemController>.I.UnregistAll(_dropType, BonusItemController.UserType.PUZZLE_EVENT);
			}

			if (sInstance.m_puzzleEvent != null && sInstance.m_puzzleEvent.bonusItemList != null)
			{
				foreach (var item in sInstance.m_puzzleEvent.bonusItemList)
				{
					// Bonus items that have already expired are not registered.
					if (item.remainingTime > 0f)
					{
						foreach (var cond in item.conditionList)
						{
							EL_Singleton<BonusItemController>.I.Regist((BonusItemController.DropType)cond.dropType, cond.itemID, cond.count, cond.prob, BonusItemController.UserType.PUZZLE_EVENT, cond.subType);
						}
					}
				}
			}
		}

		// Unlocked puzzle ids are merged into the save data, creating the containers if needed and
		// skipping ids already present.
		if(_param.puzzleUnlockList != null && _param.puzzleUnlockList.Count > 0)
		{
			SaveDataModel_2 saveData = SaveDataManager.GetSaveData();
			if(saveData != null && saveData.m_commonData != null)
			{
				foreach (var item in _param.puzzleUnlockList)
				{
					if(saveData.m_commonData.puzzleData == null)
						saveData.m_commonData.puzzleData = new PuzzleDataModel();

					if(saveData.m_commonData.puzzleData.unlockPuzzle == null)
						saveData.m_commonData.puzzleData.unlockPuzzle = new List<int>();

					if(! saveData.m_commonData.puzzleData.unlockPuzzle.Contains(item))
						saveData.m_commonData.puzzleData.unlockPuzzle.Add(item);
				}
			}
		}
	}

	/// <summary>
	/// Counts down every bonus item and, if at least one crossed from above 0 to 0 or below this
	/// frame, rebuilds the puzzle-event bonus registrations from the items still running.
	/// </summary>
	public void UpdatePuzzleEvent()
	{
		if (m_puzzleEvent == null || m_puzzleEvent.bonusItemList == null || m_puzzleEvent.bonusItemList.Count <= 0)
			return;

		//一個でも期限切れを超えたら、設定を見直す
		bool _refresh = false;
		foreach (var item in m_puzzleEvent.bonusItemList)
		{
			float tmp = item.remainingTime;
			// The countdown writes the m_remainingTime field, while the comparison reads
			// remainingTime before and after it.
			CountDownTimer(ref item.m_remainingTime);
			

			// Only the crossing frame triggers a refresh. For example, 0.01 becoming -0.006 sets
			// the flag, while later frames that stay at 0 do not.
			if(item.remainingTime <= 0f && tmp > 0f)
			{
				_refresh = true;
			}
		}

		if(_refresh && EL_Singleton<BonusItemController>.I != null)
		{
			//			一旦全削除
			foreach (BonusItemController.DropType _dropType in System.Enum.GetValues(typeof(BonusItemController.DropType)))
			{
				EL_Singleton<BonusItemController>.I.UnregistAll(_dropType, BonusItemController.UserType.PUZZLE_EVENT);
			}

			//ボーナスアイテムの登録をするよ
			foreach (var item in sInstance.m_puzzleEvent.bonusItemList)
			{
				if (item.remainingTime > 0f)
				{
					foreach(var cond in item.conditionList)
					{
						EL_Singleton<BonusItemController>.I.Regist((BonusItemController.DropType)cond.dropType, cond.itemID, cond.count, cond.prob, BonusItemController.UserType.PUZZLE_EVENT, cond.subType);
					}
				}
			}
		}
	}

	/// <summary>
	/// Clears the campaign flags, id and API state, but leaves the remaining time untouched. The
	/// same holds for the reset method below.
	/// </summary>
	void InitCynolorCampaignParameter()
	{
		IS_JALRIZO_COIN_CAMPAIGN = false;
		JALRIZO_COIN_CAMPAIGN_ID = 0;
		m_is_received_jalrizo_coin_api = false;
		m_is_validated_jalrizo_coin_by_api = false;
	}

	void ResetCynolorCampaignParameter()
	{
		IS_JALRIZO_COIN_CAMPAIGN = false;
		JALRIZO_COIN_CAMPAIGN_ID = 0;
		m_is_received_jalrizo_coin_api = false;
		m_is_validated_jalrizo_coin_by_api = false;
	}

	static void SetJalriZoerverEventParameters(ServerParameterModel parameters)
	{
		IS_JALRIZO_COIN_CAMPAIGN = parameters.IS_JALRIZO_COIN_CAMPAIGN;
		JALRIZO_COIN_CAMPAIGN_TIME_REMAINING = parameters.JALRIZO_COIN_CAMPAIGN_TIME_REMAINING;
		JALRIZO_COIN_CAMPAIGN_ID = parameters.JALRIZO_COIN_CAMPAIGN_ID;
		// Marks that server values have arrived. The validated flag is left as it was.
		m_is_received_jalrizo_coin_api = true;
	}

	void UpdateTimer()
	{
		CountDownTimer(ref JALRIZO_COIN_CAMPAIGN_TIME_REMAINING);
	}

	/**
	 * キャンペーンコインの取得が有効であるかどうかを取得する。
	 */
	public static bool IsJalrizoCoinEventEnable()
	{
		// All three must hold: level at least 8, remaining time above 0, and the server flag set.
		if (PlayerController.GetLevel() < EventController.JALRIZO_COIN_CAMPAIGN_MIN_LEVEL)
		{
			return false;
		}
		if (JALRIZO_COIN_CAMPAIGN_TIME_REMAINING <= 0f)
		{
			return false;
		}

		if (!IS_JALRIZO_COIN_CAMPAIGN)
		{
			return false;
		}

		return true;
	}
}
