/*
 * Shows a purchase confirmation for one item. SetUI fills in the name, icon, price and currency
 * icon. It uses the Jalrizo event path (SetJalrizoUI and SetJalrizoPriceUI) when that event is
 * enabled and the normal path otherwise. The two callbacks given to SetUI are stored, and
 * ButtonReleased clears the one that should not fire before asking UIController to close the
 * dialog. FinishClose then runs whatever remains, cancel before complete, and hides the object.
 * m_Price and m_IsRuby, set during SetUI, decide how the purchase button is handled, so SetUI must
 * run before the buttons are used.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class SuccessionBuyDialog : DialogBase
{
	public TextMeshHelper	m_PurchaseText;
	public TextMeshHelper	m_PriceText;
	public TextMeshHelper	m_NameText;
	public exSprite			m_IconTexture;
	public GameObject		m_BuyButton;
	public GameObject		m_NotBuyButton;
	public exSprite			m_PriceIcon;
	/// <summary>
	/// Price in the currency chosen by SetUI or SetJalrizoPriceUI. It is shown in m_PriceText and
	/// used for the money check and shortfall on purchase.
	/// </summary>
	private int				m_Price;
	/// <summary>
	/// True when the item is priced in rubies (coin price -1). The purchase button then closes
	/// without checking money.
	/// </summary>
	private	bool			m_IsRuby;
	/// <summary>
	/// Set by SetUI. Each button handler nulls the callback that should not run, and FinishClose
	/// runs the ones left.
	/// </summary>
	System.Action			m_OnComplete;
	System.Action			m_OnCancel;

	// ======================================
	// public
	// ======================================

	public override bool	IsMoneyEnable() { return true; }

	// ======================================
	// protected
	// ======================================

	protected override void StartOpen() { }

	protected override void Open() { }

	protected override void FinishOpen() { }

	protected override void Opened()
	{
		// "OnOpened"はタッチ制御用のみにしてください。
		// プログラムはOnOpenedで実行しても動かない場合があります。
		CheckTouch();
	}

	protected override void StartClose() { }

	protected override void Close() { }

	protected override void FinishClose()
	{
		// The close button clears both callbacks, so closing that way runs neither. Purchase
		// leaves only m_OnComplete, and declining leaves only m_OnCancel.
		if(m_OnCancel != null)
			m_OnCancel();

		if(m_OnComplete != null)
			m_OnComplete();

		gameObject.SetActive( false );
	}

	// ======================================
	// private
	// ======================================
	public override void ButtonReleased(ButtonManager iButton)
	{
        switch(iButton.name)
        {
            case "CloseButton":
                m_OnCancel = null;
                m_OnComplete = null;
                UIController.CloseDialog(name);
                break;
            case "PurchaseButton":
            {
                // Ruby purchases skip the money check. Only the cancel callback is dropped, so
                // FinishClose runs m_OnComplete.
                if(m_IsRuby)
                {
                    m_OnCancel = null;
                    UIController.CloseDialog(name);
                    return;
                }

                // HasMoney is given the negated price. When it returns true, the purchase closes
                // the same way as for rubies.
                if( PlayerController.HasMoney(-m_Price) == true )
                {
                    m_OnCancel = null;
                    UIController.CloseDialog(name);
                }else
                {
                    // The shortfall is money minus price, made positive. With 300 coins and a
                    // price of 500, the caution dialog gets LostMoney 200. This dialog stays open
                    // in that case.
                    int LostMoney = (int)PlayerController.GetMoney() - m_Price;
                    Dictionary<string, int> arg = new Dictionary<string, int>();
                    arg.Add("LostMoney", Mathf.Abs(LostMoney));
                    UIController.OpenCautionDialog(CautionDialog.CautionType.SHORTAGE_MONEY, arg);
                }
                break;
            }
            // Declining drops the complete callback, so only m_OnCancel runs on close.
            case "NonPurchaseButton":
                m_OnComplete = null;
                UIController.CloseDialog(name);
                break;
            default:
                break;
        }
    }

	public void SetUI(ItemList item, System.Action onComplete, System.Action onCancel)
	{
		m_OnComplete = onComplete;
		m_OnCancel   = onCancel;

		// Jalrizoのキャンペーンでコインが必要な時
		if( SetJalrizoUI(item) )
		{
			return;
		}

		// Normal layout, reached only when SetJalrizoUI returned false because the event is off.
		m_IconTexture.transform.localPosition = new Vector3(-120.0f, -20.0f, -1.0f);

		ItemListParam itemTable = GameController.sInstance.m_ItemList;

		m_PurchaseText.SetTextByKeyString("SUCCESSION_PURCHASE_TEXT", true, string.Empty);
		
		// 購入ボタン
		m_BuyButton.SetActive(true);
		m_BuyButton.transform.localPosition = new Vector3(150.0f, -205.0f, -1.0f);
		
		// キャンセルボタン
		m_NotBuyButton.SetActive(true);
		
		// 通貨
		m_PriceIcon.gameObject.SetActive(true);
		m_PriceText.gameObject.SetActive(true);

		int coinPrice = GameController.GetCoinPrice(item);
		int rubyPrice = GameController.GetRubyPrice(item);
		int catCoinPrice = GameController.GetCatCoinPrice(item);
		
		// 価格
		m_IsRuby = (coinPrice == -1);
		
		// A coin price of -1 marks a ruby-priced item. Any other coin price is shown with the coin
		// icon.
		if(m_IsRuby)
		{
			m_Price = rubyPrice;
			m_PriceIcon.SetSprite(m_PriceIcon.atlas, m_PriceIcon.atlas.GetIndexByName("IconAtlasRuby"));
		}
		else if (catCoinPrice > 0)
		{
			m_Price = coinPrice;
			m_PriceIcon.SetSprite(m_PriceIcon.atlas, m_PriceIcon.atlas.GetIndexByName("IconAtlasCoin"));
		}
		else
		{
			m_Price = coinPrice;
			m_PriceIcon.SetSprite(m_PriceIcon.atlas, m_PriceIcon.atlas.GetIndexByName("IconAtlasCoin"));
		}
		
		m_PriceText.SetText(Util.Number2StringComma(m_Price));

		// The item's ObjectName from the item table, indexed by the enum value, is used as the
		// text key.
		m_NameText.SetTextByKeyString( itemTable.Param[(int)item].ObjectName.ToString(), true, string.Empty);
		m_NameText.transform.localPosition = new Vector3(0.0f, 115.0f, -2.0f);
		
		// アイコン
		m_IconTexture.CancelLoad();
		// Any pending icon load is cancelled before the sprite is replaced and reloaded.
		// FixedUpdate sends the blit notification once the load reports complete.
		SpriteUtility.SetItemSprite3(m_IconTexture, item, ItemMaterialType.Default);
		m_IconTexture.color = Color.white;
		GameController.ColorVariationDeco(item, m_IconTexture);
		m_IconTexture.LoadDynamicSprite();
		// 表示はfgl_item_でロードしてしまっているリソースから適切に描画をする
		float scale = 0f;
		
		// Scales the icon so its longer side becomes 180. A 240x120 sprite gets 180/240 = 0.75; a
		// 90x120 one gets 180/120 = 1.5.
		if((m_IconTexture.width - m_IconTexture.height) < 0f)
		{
			scale = 180.0f / m_IconTexture.height;
		}
		else
		{
			scale = 180.0f / m_IconTexture.width;
		}
		
		m_IconTexture.scale = new Vector2(scale, scale);
		m_IconTexture.gameObject.SetActive(true);

		m_PriceIcon.transform.localPosition = new Vector3(60.0f, -20.0f, -1.0f);
	}

	void	FixedUpdate()
	{
		// Runs every fixed step. The notification is sent on each step while the icon reports its
		// load complete.
		if(m_IconTexture != null && m_IconTexture.IsLoadComplete())
		{
			DynamicAtlas.DynamicSpriteManager.NotifyBlitComplete(m_IconTexture);
		}
	}


	/// <summary>
	/// Returns false and changes nothing when the Jalrizo coin event is off, so SetUI falls back to
	/// its normal layout. Otherwise it builds the same layout, but takes the price from
	/// SetJalrizoPriceUI and sets the icon with SetItemSprite instead of SetItemSprite3.
	/// </summary>
	public bool	SetJalrizoUI(ItemList item_enum)
	{
		// Jalrizoのイベント中でなければ何もしない
		if( EventController.IsJalrizoCoinEventEnable() == false )
		{
			return false;
		}

		m_IconTexture.transform.localPosition = new Vector3(-120.0f, -20.0f, -1.0f);

		ItemListParam item_table = GameController.sInstance.m_ItemList;

		m_PurchaseText.SetTextByKeyString("SUCCESSION_PURCHASE_TEXT", true, string.Empty);

		// 購入ボタン
		m_BuyButton.SetActive(true);
		m_BuyButton.transform.localPosition = new Vector3(150.0f, -205.0f, -1.0f);

		// キャンセルボタン
		m_NotBuyButton.SetActive(true);

		// 表示の切り替え
		SetJalrizoPriceUI( item_enum );

		// アイテム名の表示
		m_NameText.SetTextByKeyString( item_table.Param[(int)item_enum].ObjectName.ToString(), true, string.Empty);
		m_NameText.transform.localPosition = new Vector3(0.0f, 115.0f, -2.0f);

		// アイテム画像の表示
		m_IconTexture.CancelLoad();
		SpriteUtility.SetItemSprite( m_IconTexture, item_enum, ItemMaterialType.Default );
		m_IconTexture.color = Color.white;
		GameController.ColorVariationDeco( item_enum, m_IconTexture);
		m_IconTexture.LoadDynamicSprite();

		// 表示はfgl_item_でロードしてしまっているリソースから適切に描画をする
		float scale = 0f;

		if((m_IconTexture.width - m_IconTexture.height) < 0f)
		{
			scale = 180.0f / m_IconTexture.height;
		}  
		else
		{
			scale = 180.0f / m_IconTexture.width;
		}

		m_IconTexture.scale = new Vector2(scale, scale);
		m_IconTexture.gameObject.SetActive(true);

		m_PriceIcon.transform.localPosition = new Vector3(60.0f, -20.0f, -1.0f);

		return true;
	}

	/// <summary>
	/// 値段表示UIの表示切り替え
	/// </summary>
	private void	SetJalrizoPriceUI(ItemList item_enum)
	{
		// 価格関連UIを有効に
		m_IsRuby = false;
		m_PriceIcon.gameObject.SetActive(true);
		m_PriceText.gameObject.SetActive(true);

		// 各通貨の値段を取得
		int coinPrice     = GameController.GetCoinPrice(item_enum);
		int rubyPrice     = GameController.GetRubyPrice(item_enum);
		int catCoinPrice  = GameController.GetCatCoinPrice(item_enum);
		// Only one currency is shown, picked in this order. First, an event id above zero. Then a
		// cat-coin price with a coin price of exactly 0. Then a coin price of -1 (rubies).
		// Otherwise, plain coins. m_IsRuby was reset above, so only the ruby branch sets it.
		int eventId       = GameController.GetEventId(item_enum);
		int eventCurrency = GameController.GetEventCurrencyPrice(item_enum);

		// 表示するものは一つなので上から順に条件を当てはめる
		if (eventId > 0)
		{
			// アキンドイベント通貨があるとき

			// アイテムの表示金額をアキンドの表示金額に
			m_Price = eventCurrency;

			// アキンド用アイコンの表示
			SetShopAkindoArgument(eventId);
		}
		else if (catCoinPrice > 0 && coinPrice == 0)
		{
			// ねこのきまぐれ航海日誌期間でアイテムがねこコインのとき

			// 金額をねこコインのものに
			m_Price = catCoinPrice;

			// ねこコインアイコン切り替え
			m_PriceIcon.SetSprite( UIController.sInstance.m_UIAtlas, UIController.sInstance.m_UIAtlas.GetIndexByName( "NyanCoin" ) );

			// 若干大きいので調整
			m_PriceIcon.scale = new Vector2(0.6f, 0.6f);
		}
		else if (coinPrice == -1)
		{
			// Rubyはそのままの値段
			m_Price = rubyPrice;
			m_IsRuby = true;
			
			// ねこコインアイコンの大きさを戻す
			SpriteUtility.SetSpriteFromName( m_PriceIcon, "IconAtlasRuby", ItemMaterialType.Default );
			// The same icon object is reused across calls, so the 0.6 scale set by the cat-coin or
			// event branches is put back to 1 here.
			m_PriceIcon.scale = new Vector2(1.0f, 1.0f);
		}
		else
		{
			// Coinの価値計算はしない
			m_Price = coinPrice;
			
			// ねこコインアイコンの大きさを戻す
			SpriteUtility.SetSpriteFromName( m_PriceIcon, "IconAtlasCoin", ItemMaterialType.Default );
			m_PriceIcon.scale = new Vector2(1.0f, 1.0f);
		}

		m_PriceText.SetText(Util.Number2StringComma(m_Price));
	}
	
	/// <summary>
	/// Casts the event id to EEventType. Only for a Jalrizo coin type does it load the Cynolor coin
	/// icon at 0.6 scale; for other types the price icon stays as it was.
	/// </summary>
	private void SetShopAkindoArgument(int eventId)
	{
		exSprite Icon = m_PriceIcon;
		
		EventArgument.EEventType eventType = (EventArgument.EEventType)eventId;
		
		if( CynolorEventCurrency.IsJalrizoCoin(eventType) == true)
		{
			EventFunction.SetDynamicSpriteForReload(Icon, EventArgument.CoinString.GetCynolorIcon());
			Icon.scale = new Vector2(0.6f, 0.6f);
		}
	}

}
