/*
 * Connects the active seasonal event to shop prices, UI icons, reward handling, purchase checks,
 * caution dialog texts and event board pictures. The events are flower points, explorer points, or
 * a coin campaign whose event ids lie in 100–199. EventFunction holds the callers' side, and
 * CynolorEventCurrency holds the coin campaign rules. For coin events, rewards, presents and the
 * shop purchase button all go through CynolorEventCurrency, which checks the event type against
 * EventController.JALRIZO_COIN_CAMPAIGN_ID, changes the count in EventController, refreshes the UI
 * and sends the new total through WebRequest. SetShopDataArgument fills the shop data before the
 * display helpers read its purchase type to pick a price icon. The remaining members write server
 * parameters to log files or read debug flags that default to off.
 */
using System.Collections.Generic;
using Drarivan;
using Drarivan.Models;
using UnityEngine;

// -------------------------------------------
// # イベント(暫定版)

/// <summary>
/// 季節用イベント追加に伴う変更
/// </summary>
public class EventFunction
{
	// -------------------------------------------
	// const

	const int SHOP_BUILDING_ITEM_PER_GROUP = 100;

	/// <summary>
	/// Relative paths used by the LogFile* methods below; each call builds one text block and hands
	/// it to CommonFunction.WriteToTxtFile.
	/// </summary>
	const string LOG_SERVER_PARAMETER_GET_FILE = "JalriZo/EditorFile/ServerParameterGet.log";
	const string LOG_SERVER_ACCESSORY_FILE = "JalriZo/EditorFile/ServerAccessory.log";
	const string LOG_SERVER_SHOP_LAYOUT_FILE = "JalriZo/EditorFile/ServerShopLayout.log";

	// -------------------------------------------
	// value

	public static bool m_ShowEventCustomer = true;			//演出するか
	public static bool m_LimitEventOrderCount = true;		//回数制限するか
	public static int m_EventOrderMaxCount = 2;				//回数制限値
	private static int m_showCount = 200;					//何回に１回の頻度でポ出現するか

	// -------------------------------------------
	// イベント通貨
	public static bool IsHideEventCurrencyUI()
	{
		// This is the inverse of CynolorEventCurrency.IsEnable(), so the UI is shown whenever a
		// flower, explorer or coin event is on.
		if( CynolorEventCurrency.IsEnable() )
		{
			return false;	
		}

		return true;
	}


	public static bool IsDefaultPosForEventCurrencyUI()
	{
		// True whenever any flower, explorer or coin event is on, so the default position and the
		// shown UI always go together.
		return CynolorEventCurrency.IsEnable();
	}


	public static void SetFlowerPoint2EventCurrencyUI()
	{
		// This assumes the counter manager and the flower controller save data already exist;
		// unlike SetEventCurrencyUIIcon, there is no null check here.
		EventCurrencyCounterManager.sInstance.SetEventCurrencyText( FlowerPointEventController.I.m_SaveData.point );
	}

	/// <summary>
	/// イベント用のUIのアイコンを変更する
	/// </summary>
	public static void SetEventCurrencyUIIcon( exSprite icon )
	{
		exAtlas atlas = UIController.sInstance.m_UIAtlas;
		// The coin event is checked first, so it wins over flower and explorer when several are
		// on. If none is on, the icon is left as it was.
		if( EventController.IsJalrizoCoinEventEnable() )
		{
			//アイテムのアイコンで設定
			SetItemDynamicSprite( icon, CynolorEventCurrency.GetCoinItem(), true );
			// The item icon is drawn at 0.6. The other branches set the scale back to 1.0 because
			// the same icon may have been shrunk here earlier.
			icon.scale = new UnityEngine.Vector2( 0.6f, 0.6f);
		}
		else
		if( EventController.IsFlowerPointEventEnable() )
		{
			icon.scale = new UnityEngine.Vector2(1.0f, 1.0f);		//戻す
			icon.SetSprite( atlas, atlas.GetIndexByName("flower_event_ui_picon"), false );
			//情報更新
			if( EventCurrencyCounterManager.sInstance != null )
			{
				// Only the flower and explorer branches refresh the counter text; the coin branch
				// only changes the icon.
				EventCurrencyCounterManager.sInstance.SetEventCurrencyText( FlowerPointEventController.I.m_SaveData.point );
			}
		}
		else
		if( EventController.IsExplorerPointEventEnable() )
		{
			icon.scale = new UnityEngine.Vector2(1.0f, 1.0f);		//戻す
			icon.SetSprite( atlas, atlas.GetIndexByName("tansaku_event_ui_picon"), false );
			//情報更新
			if( EventCurrencyCounterManager.sInstance != null )
			{
				EventCurrencyCounterManager.sInstance.SetEventCurrencyText( ExplorerPointEventController.I.m_SaveData.point );
			}
		}
	}


	/// <summary>
	/// Shopのデータ用意段階で増量する
	/// </summary>
	public static void SetShopDataArgument( ShopItem.Data data, ItemList itemId )
	{
		// Both values come from the item's master data; the event id is cast to an event type only
		// after a positive price is confirmed.
		int event_id = GameController.GetEventId( itemId );
		int event_currency_price =  GameController.GetEventCurrencyPrice( itemId );

		// A price of zero or less means the item is not sold for event currency, and the data is
		// left untouched.
		if( event_currency_price <= 0 )
		{
			return;
		}
	
		data.m_catCoinPrice = event_currency_price;

		EventArgument.EEventType eTYpe = (EventArgument.EEventType)event_id;

		if( CynolorEventCurrency.IsJalrizoCoin( eTYpe ) )
		{
			// The coin flag is OR'ed in, so any purchase type bits already set are kept and the
			// item can show two prices.
			data.m_purchaseType |= ShopPurchaseType.ESPT_CynolorCoin;
		}
	}


	/// <summary>
	/// Shop商品の表示時の個別対応 片方だけ表示するほう
	/// </summary>
	public static void SetShopItemArgument1Kind( ShopItem.Data data, exSprite price_icon )
	{
		exAtlas atlas = UIController.sInstance.m_UIAtlas;

		// The switch compares for equality, so it matches only when the coin flag is the sole bit
		// set. Mixed types are handled by SetShopItemArgument2Kind.
		switch( data.m_purchaseType )
		{
			case ShopPurchaseType.ESPT_CynolorCoin:
			{
				EventFunction.SetDynamicSprite( price_icon, EventArgument.CoinString.GetCynolorIcon() );
				price_icon.scale = new UnityEngine.Vector2( 0.4f, 0.4f );
				break;
			}
		}
	}
	

	/// <summary>
	/// Shop商品の表示時の個別対応 2種類表示する方
	/// </summary>
	public static void SetShopItemArgument2Kind( ShopItem.Data data, exSprite price_icon )
	{
		exAtlas atlas = UIController.sInstance.m_UIAtlas;

		// A bit test, so this matches whenever the coin flag is present, even if it is combined
		// with other purchase types.
		if( CommonFunction.IsEnableBit((int)data.m_purchaseType, (int)ShopPurchaseType.ESPT_CynolorCoin ) )
		{
			EventFunction.SetDynamicSprite( price_icon, EventArgument.CoinString.GetCynolorIcon() );
			price_icon.scale = new UnityEngine.Vector2( 0.4f, 0.4f );
			return;
		}
	}

	
	
	
	public static void PlusEventCurrency( int ItemEventID, UISpecialItemManager target, ItemList item, int itemCount, int animationType, int order_id = 0 )
	{
		// In both branches the counter is hidden and the clip named by animationType plays. For
		// example, 2 plays "GetEventCurrency_2".
		EventArgument.EEventType eTYpe = (EventArgument.EEventType)ItemEventID;

		if( CynolorEventCurrency.IsJalrizoCoin( eTYpe ) )
		{
			//ダミーで非表示や
			target.m_CounterBase.gameObject.SetActive( false );

			// 取得アニメーション再生
			target.transform.FindChild("Item").GetComponent<UnityEngine.Animation>().Play("GetEventCurrency_" + animationType.ToString());

			// The order id is forwarded so the server status record can tell which order paid the
			// coins.
			CynolorEventCurrency.GainCurrency( eTYpe, itemCount, EventArgument.EEventCurrencyFunctionType.EECFT_GainByOrderPresent, order_id );
		}
		else
		{
			//ダミーで非表示や
			target.m_CounterBase.gameObject.SetActive( false );

			// 取得アニメーション再生
			target.transform.FindChild("Item").GetComponent<UnityEngine.Animation>().Play("GetEventCurrency_" + animationType.ToString());

			// イベントコインの通信(注文ポイント数)
			WebRequest.sInstance.sendGetEventCurrencyActionLog( ItemEventID, itemCount, EventCurrencyType.ORDER );
		}

	}


	public static void PlusEventCurrencyByPresent( EventArgument.EEventType eventType, int count )
	{
		// Only coin events are handled; a present of any other event type does nothing.
		if( CynolorEventCurrency.IsJalrizoCoin( eventType ) )
		{
			CynolorEventCurrency.GainCurrency( eventType, count, EventArgument.EEventCurrencyFunctionType.EECFT_GainByPresentBox, 0 );
		}
	}




	public static void OnTappedShopDlgPurchaseButton( string dislog_name, ItemList item )
	{
		int event_id = GameController.GetEventId( item );
		int event_currency_price =  GameController.GetEventCurrencyPrice( item );

		EventArgument.EEventType eTYpe = (EventArgument.EEventType)event_id;

		// Only coin events are handled; for other event types the tap does nothing here.
		if( CynolorEventCurrency.IsJalrizoCoin( eTYpe ) )
		{
			// The item must belong to the campaign that is running now. Otherwise an error is
			// logged and nothing is bought.
			if( !CynolorEventCurrency.IsSameEventItem( item ) )
			{
				//イベントが違う これは謎
				Debug.LogError("different event");
				return;
			}

			//残量
			int now_event_currency_count =0;
			// If the current currency id can't be read, the method returns silently, with no
			// purchase and no caution.
			if( !CynolorEventCurrency.GetCurrency(out now_event_currency_count) )
			{
				return;
			}
			
			// The check uses >=, so an exact balance is enough. For example, 50 coins buy a
			// 50-coin item. This method does not take the coins itself.
			if( now_event_currency_count >= event_currency_price )
			{
				//通過足りてるなら購入処理
				GameController.sInstance.ItemPurchase( item );
				// The shop merchant dialog is closed first, then the dialog named by the caller.
				UIController.CloseShopAkindoDialog();
				UIController.CloseDialog( dislog_name );
			}
			else
			{
				//足りないので足りません通知
				int diff = now_event_currency_count - event_currency_price;
				UIController.OpenShotageEventCurrencyCaution( event_id, diff );
			}
			return;
		}
	}


	public static void GetCautionDialogArgument( Dictionary<string, int> data, ref ItemList item_id, ref string caution_text, ref string hint_text )
	{
		// All outputs are reset first, so every early return leaves NONE and empty texts.
		item_id = ItemList.NONE;
		caution_text = string.Empty;
		hint_text = string.Empty;


		int event_id = 0;
		EventArgument.EEventType eType = EventArgument.EEventType.EET_None;
		// If the "EventID" key is missing, eType stays EET_None and is then checked against the
		// coin range like any other value.
		if( data.TryGetValue("EventID", out event_id ) )
		{
			eType = (EventArgument.EEventType)event_id;
		}

		if( CynolorEventCurrency.IsJalrizoCoin( eType ) )
		{	
			// GetCoinItem and GetCoinIndex both depend on the coin event being enabled. So when
			// the index is -1, item_id is already NONE.
			item_id = CynolorEventCurrency.GetCoinItem();

			int coin_index = CynolorEventCurrency.GetCoinIndex();
			if( coin_index == -1 )
			{
				return;
			}
			// The caution and hint keys are numbered from 1 with two digits, so index 0 gives
			// "CAUTION_JalrizoCoin_Shortage01" and "HINT_JalrizoCoin_Shortage01".
			string coin_num = string.Format( "{0:00}", (coin_index+1) );

			caution_text = "CAUTION_JalrizoCoin_Shortage"+ coin_num;
			hint_text = "HINT_JalrizoCoin_Shortage"+ coin_num;
			return;
		}
	}


	public static void InitEventBoard( UnityEngine.GameObject shopObj )
	{
		EventBoard obj = shopObj.GetComponentInChildren<EventBoard>();
		// Unity's object truth test; the board field is only replaced when a board is found, and
		// otherwise keeps its previous value.
		if(obj)
		{
			GameController.sInstance.m_EventBoard = obj;
		}
	}
		
	public static void UpdateBoardInnerPic( UnityEngine.GameObject Images )
	{
		if( null == Images )
		{
			return;
		}
		var sprite = Images.GetComponent<exSprite>();
		if(null == sprite)
		{
			return;
		}
		string sprite_name = string.Empty;
		//現在のイベントアイコンで分岐
		if( EventController.IsFlowerPointEventEnable() )
		{
			sprite_name = "flower_event_visual";
		}
		else if( EventController.IsExplorerPointEventEnable() )
		{
			sprite_name = "tansaku_event_ui_visual";
		}
		else if( ItemGetCountEventUtil.IsXmas2015EventReportEnable() )
		{
		 	sprite_name = "Xmas_event_visual";
		}
		else
		{
			return;
		}
	
		// The sprite is reset only when its texture name differs, so repeated calls with the same
		// event don't reload it.
		if( null == sprite.textureName || sprite.textureName != sprite_name )
		{
			// Board and balloon pictures come from the Main2 atlas, while the currency icons above
			// use the UI atlas.
			exAtlas atlas = UIController.sInstance.m_Main2Atlas;
			sprite.SetSprite( atlas, atlas.GetIndexByName(sprite_name), false );
		}
	}
	public static void UpdateBalloonInnerPic( UnityEngine.GameObject Images )
	{
		if( null == Images )
		{
			return;
		}
		var sprite = Images.GetComponent<exSprite>();
		if(null == sprite)
		{
			return;
		}
		string sprite_name = string.Empty;
		//現在のイベントアイコンで分岐
		if( EventController.IsFlowerPointEventEnable() )
		{
			sprite_name = "flower_event_visual";
		}
		else if( EventController.IsExplorerPointEventEnable() )
		{
			sprite_name = "tansaku_event_ui_visual";
		}
		else if( ItemGetCountEventUtil.IsXmas2015EventReportEnable() )
		{
		 	sprite_name = "Xmas_event_visual";
		}
		else
		{
			return;
		}
	
		if( null == sprite.textureName || sprite.textureName != sprite_name )
		{
			exAtlas atlas = UIController.sInstance.m_Main2Atlas;
			sprite.SetSprite( atlas, atlas.GetIndexByName(sprite_name), false );
		}
	}




	public static bool isReachToAchievement( FishingModel.Event model )
	{
   		// Passes the previous and the current count. For example, a count of 10 gives (9, 10).
   		if( FishingController.isReachToAchievement( (model.count-1), model.count ) )
   		{
   			return true;
   		}

		return false;
	}






	/// <summary>
	/// sprite_nameのDynamicAtlasが登録されている。
	/// spriteにDynamicAtlasの情報を設定
	/// </summary>
	public static void SetDynamicSprite( exSprite icon, string icon_name )
	{
		// The sprite is first pointed at the named entry, and then the dynamic atlas load is
		// started at high priority.
		SpriteUtility.SetSpriteFromName( icon, icon_name, ItemMaterialType.Default );
		// ダイナミックロード
		icon.LoadDynamicSprite( DynamicAtlas.ResourceLoader.PRIORITY.HIGH );
	}
	
	/// <summary>
	/// sprite_nameのDynamicAtlasが登録されている。
	/// spriteにDynamicAtlasの情報を設定
	/// キャンセルしてから呼ぶ 
	/// </summary>
	public static void SetDynamicSpriteForReload( exSprite icon, string icon_name )
	{
		// Any load in progress on this icon is cancelled before the new name is set and a new load
		// is started.
		icon.CancelLoad();
		SpriteUtility.SetSpriteFromName( icon, icon_name, ItemMaterialType.Default );
		// ダイナミックロード
		icon.LoadDynamicSprite( DynamicAtlas.ResourceLoader.PRIORITY.HIGH );
	}

	// アイテム用のDynamicSprite読込
	public static void SetItemDynamicSprite( exSprite icon, ItemList item_enum, bool isHighPriority )
	{
		if( icon == null )
		{
			Debug.LogError( "icon is null. item="+ item_enum );
			return;
		}

		// The icon needs a LoadItemDynamicSprite component on the same object; otherwise an error
		// naming the item is logged and nothing is loaded.
		LoadItemDynamicSprite loader = icon.GetComponent<LoadItemDynamicSprite>();
		if( loader == null )
		{
			Debug.LogError( "load is null. item="+ item_enum );
			return;
		}

		loader.SetSprite( item_enum, isHighPriority );
	}



	/// <summary>
	/// ServerParameterModelのサーバー状態フラグをゲームにセット
	/// </summary>
	public static void SetServerStatus(ref ServerParameterModel result)
	{

	}


	/// <summary>
	/// ServerParameterModelのイベント情報をゲームにセット
	/// </summary>
	public static void SetServerEventParameters(ref ServerParameterModel parameters)
	{

	}

	


	public static void LogFileServerParameterGet(ref ServerParameterModel parameters)
	{
		// The text is a header line, the whole model as JSON, and a closing newline.
		string log = string.Empty;
		
		log += "ParameterGet\n";

		// ParameterGet
		log += JSONSerializer.Serialize<ServerParameterModel>(parameters);
		log += "\n";

		// ファイルに出力
		CommonFunction.WriteToTxtFile(LOG_SERVER_PARAMETER_GET_FILE, log);
	}
		

	// -------------------------------------------
	// shop shelf setting
	
	
	private static void SetAllBuildShopInItemParam( List<int> BuildingIDs )
	{

	}

	
	private static void SetJalrizoBuildShopInItemParam( List<int> BuildingIDs )
	{

	}



	private static void SetAssignClothShopInItemParam( List<int> ClothIDs )
	{
	}

	private static void SetAllClothShopInItemParam( List<int> ClothIDs )
	{
	}

	private static void SetJalrizoClothShopInItemParam( List<int> ClothIDs )
	{
	}


	// 建造物販売データを検証用に上書き
	private static void SetTestBuildShopItem( List<int> BuildingIDs )
	{
	}

	// パーツ販売データを検証用に上書き
	private static void SetTestClothShopItem( List<int> ClothIDs )
	{
	}
	
	
	
	
	

	
	
	
	
	// -------------------------------------------
	// log label

	// アイテム列挙子ラベル表示
	public static void AddItemEnumLogLabel( UnityEngine.GameObject target, ItemList item_enum )
	{
	}

	// アイテムオブジェクトIDラベル表示
	public static void AddItemObjectIDLogLabel( UnityEngine.GameObject target, ItemList item_enum )
	{
	}

	// アイテムオブジェクト列挙子ラベル表示
	public static void AddItemObjEnumLogLabel( UnityEngine.GameObject target, ItemList item_enum )
	{

	}

	// アイテムオブジェクト列挙子ラベル表示(表示オフセット位置指定)
		public static void AddItemObjEnumLogLabel( UnityEngine.GameObject target, ItemList item_enum, UnityEngine.Vector3 offset_pos )
	{

	}

	// アイテムオブジェクト列挙子ラベル表示(表示オフセット位置指定)
	public static void AddLogLabel( UnityEngine.GameObject target, string log, UnityEngine.Vector3 offset_pos )
	{
	}
	
	
	
	// -------------------------------------------
	// log file

	// サーバーパラメーター　小物設置データファイル出力
	public static void LogFileServerCloth( ref ServerParameterModel parameters )
	{
		string log = string.Empty;

		// Four sections, each made of a header, a JSON list and a newline: shop accessories, then
		// the recommend, head and body shelves.
		log += "SHOP_ACCESSORY\n";
		log += JSONSerializer.Serialize<List<BuyableAccessoryListModel>>(parameters.SHOP_ACCESSORY);
		log += "\n";

		log += "ACCESSORY_RECOMMEND_SPACE\n";
		log += JSONSerializer.Serialize<List<AccessoryRecommendShelfModel>>(parameters.ACCESSORY_RECOMMEND_SPACE);
		log += "\n";

		log += "ACCESSORY_HEAD_SPACE\n";
		log += JSONSerializer.Serialize<List<AccessoryHeadShelfModel>>(parameters.ACCESSORY_HEAD_SPACE);
		log += "\n";

		log += "ACCESSORY_BODY_SPACE\n";
		log += JSONSerializer.Serialize<List<AccessoryBodyShelfModel>>(parameters.ACCESSORY_BODY_SPACE);
		log += "\n";

		CommonFunction.WriteToTxtFile(LOG_SERVER_ACCESSORY_FILE, log);
	}

	// サーバーパラメーター　建造物設置データファイル出力
	public static void LogFileServerBuilding( ref ServerParameterModel result )
	{
		string log = string.Empty;

		// Only the shop building categories (result.shop) are written, under one header.
		log += "SHOP_LAYOUT_DATA\n";
		log += JSONSerializer.Serialize<List<StoreBuildingCategoryModel>>(result.shop);
		log += "\n";

		CommonFunction.WriteToTxtFile(LOG_SERVER_SHOP_LAYOUT_FILE, log);
	}



	// -------------------------------------------
	// local debug value

	public static bool ENABLE_SHOP_ACCESSORY
	{
		// Each debug flag below reads DebugFunction.Instance and falls back to false when no
		// instance exists.
		get{ return (DebugFunction.Instance != null) ? DebugFunction.Instance.ENABLE_SHOP_ACCESSORY : false; }
	}
	public static bool SHOW_ALL_SHOP_ACCESSORY
	{
		get{ return (DebugFunction.Instance != null) ? DebugFunction.Instance.SHOW_ALL_SHOP_ACCESSORY : false; }
	}
	public static bool ENABLE_SHOP_LAYOUT
	{
		get{ return (DebugFunction.Instance != null) ? DebugFunction.Instance.ENABLE_SHOP_LAYOUT : false; }
	}
	public static bool SHOW_ALL_SHOP_ITEM
	{
		get{ return (DebugFunction.Instance != null) ? DebugFunction.Instance.SHOW_ALL_SHOP_ITEM : false; }
	}
	public static bool IS_LOG_FILE_SERVER_CLOTH_BUILDING
	{
		get{ return (DebugFunction.Instance != null) ? DebugFunction.Instance.IS_LOG_FILE_SERVER_CLOTH_BUILDING : false; }
	}

	public static bool IsEnableJalrizoCoinEvent
	{
		get{ return (DebugFunction.Instance != null) ? DebugFunction.Instance.m_IsEnableJalrizoCoinEvent : false; }
	}
	
	public static bool EnableShopDecoPart
	{
		get{ return (DebugFunction.Instance != null) ? DebugFunction.Instance.m_EnableShopDecoPart : false; }
	}
	

	// -------------------------------------------
	// fishing finegame

	public static bool ENABLE_ORDER_PRESENT{ get{ return (DebugFunction.Instance != null) ? DebugFunction.Instance.ENABLE_ORDER_PRESENT : false; } }
	/// <summary>
	/// Same pattern as above: each value is false unless a DebugFunction instance exists and has
	/// that flag set.
	/// </summary>
	public static bool ENABLE_ORDER_COIN{ get{ return (DebugFunction.Instance != null) ? DebugFunction.Instance.ENABLE_ORDER_COIN : false; } }
	public static bool ENABLE_ORDER_REWARD_BONUS{ get{ return (DebugFunction.Instance != null) ? DebugFunction.Instance.ENABLE_ORDER_REWARD_BONUS : false; } }
	public static bool ENABLE_ORDER_REWARD_EXP_BONUS{ get{ return (DebugFunction.Instance != null) ? DebugFunction.Instance.ENABLE_ORDER_REWARD_EXP_BONUS : false; } }
	public static bool ENABLE_SNOOPY_COIN{ get{ return (DebugFunction.Instance != null) ? DebugFunction.Instance.ENABLE_SNOOPY_COIN : false; } }

	public static bool ENABLE_PKIDS_COIN{ get{ return (DebugFunction.Instance != null) ? DebugFunction.Instance.ENABLE_PKIDS_COIN : false; } }



	public static bool ENABLE_ORDER_COUNT{ get{ return (DebugFunction.Instance != null) ? DebugFunction.Instance.ENABLE_ORDER_COUNT : false; } }
	
	public static bool ENABLE_ITEM_GET_COUNT{ get{ return (DebugFunction.Instance != null) ? DebugFunction.Instance.ENABLE_ITEM_GET_COUNT : false; } }
	

	/// <summary>
	/// With no DebugFunction instance, the item-get event id falls back to ORNAMENT rather than to
	/// a false flag.
	/// </summary>
	public static ItemGetCountEventUtil.EVENT_ID itemget_eventid{ get{ return (DebugFunction.Instance != null) ? DebugFunction.Instance.itemget_eventid : ItemGetCountEventUtil.EVENT_ID.ORNAMENT; } }




	public static bool ENABLE_FISHING_CAMPAIGN{get{ return (DebugFunction.Instance != null) ? DebugFunction.Instance.ENABLE_FISHING_CAMPAIGN : false; } }

	public static bool ENABLE_FISH_DICTIONARY{get{ return (DebugFunction.Instance != null) ? DebugFunction.Instance.ENABLE_FISH_DICTIONARY : false; } }

	public static bool ENABLE_FLOWER_POINT{get{ return (DebugFunction.Instance != null) ? DebugFunction.Instance.ENABLE_FLOWER_POINT : false; } }

	public static bool ENABLE_EXPLORER_POINT{get{ return (DebugFunction.Instance != null) ? DebugFunction.Instance.ENABLE_EXPLORER_POINT : false; } }

	public static bool ENABLE_FUNASSYI_PEAR{ get{ return (DebugFunction.Instance != null) ? DebugFunction.Instance.ENABLE_FUNASSYI_PEAR : false; } }

	public static bool ENABLE_FUNASSYI_ORDER{ get{ return (DebugFunction.Instance != null) ? DebugFunction.Instance.ENABLE_FUNASSYI_ORDER : false; } }
	public static bool ENABLE_PKIDS_ORDER{ get{ return (DebugFunction.Instance != null) ? DebugFunction.Instance.ENABLE_PKIDS_ORDER : false; } }

	public static bool ENABLE_ORDER_LISTPARTS{ get{ return (DebugFunction.Instance != null) ? DebugFunction.Instance.ENABLE_ORDER_LISTPARTS : false; } }

	public static bool EnableScoreEvent{ get{ return (DebugFunction.Instance != null) ? DebugFunction.Instance.m_EnableScoreEvent : false; } }


}



/// <summary>
/// JalrizoCoinイベント用処理群
/// </summary>
public class CynolorEventCurrency
{
	/// <summary>
	/// Base item value for coin index 0. The coin item is this value plus the index, so index 3
	/// gives ItemList value 6115.
	/// </summary>
	private const int JALRIZO_EVENT_COIN01 = 6112;




	public static bool IsEnable()
	{
		// True if any of the three events is on. The order of the checks does not change the
		// result.
		if( EventController.IsFlowerPointEventEnable() )
		{
			return true;
		}
		if( EventController.IsExplorerPointEventEnable() )
		{
			return true;
		}
		
		if( EventController.IsJalrizoCoinEventEnable() )
		{
			return true;		
		}

		return false;
	}



	public static bool IsJalrizoCoin( EventArgument.EEventType type )
	{
		// Both ends are included. So 100 and 199 are coin events, and 99 and 200 are not.
		if( (int)type >= 100 && (int)type <=199  )
		{
			return true;
		}

		return false;
	}


	public static ItemList GetCoinItem()
	{
		// Returns NONE when the coin event is off or when no index can be found.
		if( !EventController.IsJalrizoCoinEventEnable() )
		{
			return ItemList.NONE;
		}
		int coin_index = GetCoinIndex();
		if( coin_index == -1 )
		{
			//なぜかイベント情報が正しくはいってない
			return ItemList.NONE;
		}
		
		ItemList item = (ItemList)( JALRIZO_EVENT_COIN01 + coin_index );
		return item;
	}

	public static int GetCoinIndex()
	{
		if( !EventController.IsJalrizoCoinEventEnable() )
		{
			return -1;
		}

		// Index 0 matches campaign id 100. For example, campaign 103 gives index 3. Only the
		// enabled check is made here, not the 100–199 range.
		int coin_index = EventController.JALRIZO_COIN_CAMPAIGN_ID - 100;
		return coin_index;
	}



	/// <summary>
	/// 同じ種類かチェック
	/// </summary>
	public static bool IsSameEventItem( ItemList item_enum )
	{
		// The item's event id must be in the coin range and equal to the campaign running now.
		EventArgument.EEventType event_type1 = ItemFunction.GetEventID( item_enum );
		EventArgument.EEventType event_type2 = (EventArgument.EEventType)EventController.JALRIZO_COIN_CAMPAIGN_ID;

		if( !CynolorEventCurrency.IsJalrizoCoin( event_type1 ) )
		{
			return false;
		}

		if( event_type2 != event_type1 )
		{
			return false;
		}

		return true;
	}
	
	/// <summary>
	/// 同じ種類かチェック
	/// </summary>
	public static bool IsSameEvent( EventArgument.EEventType event_type2 )
	{
		// Same rule as IsSameEventItem, but for an event type given directly.
		EventArgument.EEventType event_type1 = (EventArgument.EEventType)EventController.JALRIZO_COIN_CAMPAIGN_ID;

		if( !CynolorEventCurrency.IsJalrizoCoin( event_type2 ) )
		{
			return false;
		}

		if( event_type1 != event_type2 )
		{
			return false;
		}

		return true;
	}


	/// <summary>
	/// 現在のイベント用通貨ＩＤを返す
	/// </summary>
	public static bool GetCurrencyID( out int currency_id )
	{
		// On failure the id is -1. On success it is the campaign id itself, which lies in 100–199.
		currency_id = -1;
		
		if( !EventController.IsJalrizoCoinEventEnable() )
		{
			Debug.LogError("disable evnet");
			return false;
		}
		
		int event_id = EventController.JALRIZO_COIN_CAMPAIGN_ID;
		if( !IsJalrizoCoin( (EventArgument.EEventType)event_id ) )
		{
			Debug.LogError("currency_id out of range");
			return false;
		}
		
		currency_id = event_id;
		return true;
	}


	/// <summary>
	/// 現在のカウント数
	/// </summary>
	public static bool GetCurrency( out int currency_count )
	{
		// The count is 0 whenever the currency id can't be found, so callers must check the return
		// value.
		currency_count = 0;

		int currency_id = -1;
		if( !GetCurrencyID( out currency_id ) )
		{
			return false;
		}

		currency_count = EventController.GetEventCurrency( currency_id );
		return true;
	}


	/// <summary>
	/// イベントコインを増やす
	/// </summary>
	public static bool GainCurrency( EventArgument.EEventType ItemEventID, int gain_count, EventArgument.EEventCurrencyFunctionType func_type, int func_argu)
	{	
		// Three checks come before anything changes: the type is in the coin range, it matches the
		// running campaign, and a currency id can be read.
		if( !IsJalrizoCoin( ItemEventID ) )
		{
			Debug.LogError("disable event");
			return false;
		}
		
		if( !IsSameEvent( ItemEventID ) )
		{
			Debug.LogError("different event");
			return false;
		}	

		int currency_id = -1;
		if( !GetCurrencyID( out currency_id ) )
		{
			//なぜかイベント情報が正しくはいってない
			return false;
		}
		
		
		// The count is added before the new total is read back, so the status sent to the server
		// already includes this gain.
		EventController.AddEventCurrency( currency_id, gain_count );
		UIController.SetEventCurrency( (int)ItemEventID );

		int cou1 = 0;
		GetCurrency( out cou1 );
		WebRequest.sInstance.SendJalrizoCoinCampaignStatus(currency_id , cou1, 0, gain_count, func_type, func_argu );
		return true;
	}

	/// <summary>
	/// イベントコインを消費する
	/// </summary>
	public static void SpendCurrency( EventArgument.EEventType ItemEventID, int price, EventArgument.EEventCurrencyFunctionType func_type, ItemList item_enum )
	{
		if( !IsJalrizoCoin( ItemEventID ) )
		{
			Debug.LogError("disable event");
			return;
		}

		if( !IsSameEventItem( item_enum ) )
		{
			Debug.LogError("different event");
			return;
		}

		int currency_id = -1;
		if( !GetCurrencyID( out currency_id ) )
		{
			//なぜかイベント情報が正しくはいってない
			return;
		}

		// The price is negated and added. For example, a price of 50 becomes -50 in both the count
		// change and the server status.
		int minus = (-1) * price;
		EventController.AddEventCurrency( currency_id, minus );
		UIController.SetEventCurrency( (int)ItemEventID );	

		int cou1 = 0;
		GetCurrency( out cou1 );
		// Unlike GainCurrency, the last argument sent is the item value, not an order id.
		WebRequest.sInstance.SendJalrizoCoinCampaignStatus(currency_id , cou1, 0, minus, func_type, (int)item_enum );
	}
}
