/*
 * Builds and shows the shop confirmation dialog for one item. SetUI resets the layout, fills the
 * text, price and icon (through SetDialog for the Default and FacilitySoldOut types, or an inline
 * branch for other types), then lays out the option badges with OptionCheck and enlarges the panel
 * for product items. Icon sprites load asynchronously with their renderers off, and LateUpdate
 * turns each renderer on once its load and atlas blit finish. The chosen item and two callbacks
 * are stored so the accept and cancel handlers can report back, and closing cancels pending loads
 * through CloseUI.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using DynamicAtlas;

public class ShopAkindoDialog : DialogBase
{	
	public  TextMeshHelper m_AkindoText;			// 売却ダイアログ
	public  TextMeshHelper m_PriceText;				// 価格（売却Ｙｅｓボタンの上に全角数字）
	public  TextMeshHelper m_NameText;				// 名称
	public exSprite m_IconTexture;					// アイテムのアイコン（四角）
	public  GameObject m_BuyButton;					// 売却ＹＥＳボタン
	public  GameObject m_NotBuyButton;				// 売却NOボタン
	public  TextMeshHelper m_BuyButtonText;			// 売却ＹＥＳボタンの文字
	public  TextMeshHelper m_NotBuyButtonText;		// 売却NOボタンの文字
	public  exSprite m_PriceIcon;					// 値段の横のコイン
	/// <summary>
	/// Holds the SubDeco1 to SubDeco3 star children. It is shown only for FacilitySoldOut and
	/// hidden again by CloseUI.
	/// </summary>
	public  GameObject m_FacilityDecoLevel;
	/// <summary>
	/// Second price line, shown by SetJalrizoPriceUI when an item has both a cat-coin price and a
	/// non-zero coin price. SetUI places it 64 units below the main price icon.
	/// </summary>
	[SerializeField]
	private exSprite m_subPriceIcon;
	[SerializeField]
	private TextMeshHelper m_subPriceText;
	/// <summary>
	/// Outer and inner panel borders. SetUI resets them to 560 and 320 high on every call and
	/// raises them to 700 and 460 for product items.
	/// </summary>
	[SerializeField]
	private exSpriteBorder m_DialogBorder;
	[SerializeField]
	private exSpriteBorder m_DialogInnerBorder;
	/// <summary>
	/// The yes and no button frames sit at y -205 by default and move to y -270 for product items
	/// that are not sold out.
	/// </summary>
	[SerializeField]
	private exSpriteBorder m_DialogYesBorder;
	[SerializeField]
	private exSpriteBorder m_DialogNoBorder;

	/// <summary>
	/// Option badge objects and their backgrounds. ResetOptionParam hides all of them, and
	/// OptionCheck shows those that apply, appending each shown badge and its background to
	/// m_OptionList and m_OptionBgList at the same index.
	/// </summary>
	public TextMeshHelper m_OptionInvolvedWithCatText;	// オプションのテキスト
	public GameObject m_OptionInvolvedWithCat;
	public exSpriteBorder m_OptionInvolvedWithCatBg;
	public GameObject m_OptionSoundDecoParts;
	public exSpriteBorder m_OptionSoundDecoPartsBg;
	public GameObject m_OptionTileDecoParts;
	public exSpriteBorder m_OptionTileDecoPartsBg;
	public GameObject m_OptionMoveDecoParts;
	public exSpriteBorder m_OptionMoveDecoPartsBg;
	public GameObject m_OptionFunassyiDecoparts;
	public exSpriteBorder m_OptionFunassyiDecopartsBg;
	public GameObject m_OptionGachapinDecoparts;
	public exSpriteBorder m_OptionGachapinDecopartsBg;
	public GameObject m_OptionMukkuDecoparts;
	public exSpriteBorder m_OptionMukkuDecopartsBg;
	public GameObject m_OptionPKidsDecoparts;
	public exSpriteBorder m_OptionPKidsDecopartsBg;
	/// <summary>
	/// Shown while a short-building event runs for the item. It is never added to m_OptionList, so
	/// it takes no part in the badge layout.
	/// </summary>
	public GameObject m_OptionShortBuilding;
	
	/// <summary>
	/// Badge slots. With three badges the non-default slots and m_OptionBgHeight are used; with one
	/// or two, the default slots are used; m_OptionBgDefaultHeight is what ResetOptionParam
	/// restores.
	/// </summary>
	[SerializeField]
    private Vector3 m_FirstOptionPosition;
	[SerializeField]
    private Vector3 m_FirstOptionDefaultPosition;
	[SerializeField]
    private Vector3 m_SecondOptionPosition;
	[SerializeField]
    private Vector3 m_SecondOptionDefaultPosition;
	[SerializeField]
    private Vector3 m_ThirdOptionPosition;
	[SerializeField]
    private Vector3 m_ThirdOptionDefaultPosition;
	[SerializeField]
    private float m_OptionBgDefaultHeight;
	[SerializeField]
    private float m_OptionBgHeight;
	
	/// <summary>
	/// Optional sub-panel for product items. Every use is null-checked, so the dialog still works
	/// when it is not assigned.
	/// </summary>
	[SerializeField]
	private FacilityDecoBuyDialog m_FacilityDecoBuyDialog;
	/// <summary>
	/// Overlay sprites drawn on the item icon and toggled by ShopIconHelper.ItemIconOptionCheck.
	/// Only those active in the hierarchy are loaded, and LateUpdate shows each one when its load
	/// ends.
	/// </summary>
	[SerializeField]
	private exSprite[] m_ItemOptions;

	public ExtendShopIconManager m_ExtendShopIcon;						// 商店玄関動物アイコン
	public ExtendCruiseShipIconManager m_ExtendCruiseShipIcon;			// 大型船アイコン
	public TextMeshHelper m_CopyRightText;

	// 選択しているアイテム情報
	private ItemList m_SelectItem = ItemList.NONE;
	// 価格
	private int m_Price;
	// 動的UV
	private Mesh m_DynamicMesh;
	private Mesh m_StaticMesh;
    /// <summary>
    /// Set by SetUI or by the two setters. When null, a tap only does the default work: the
    /// tutorial notification or closing the dialog.
    /// </summary>
    private System.Action<ItemList> m_onTapAcceptButtonCallBack = null;
    private System.Action m_onTapCancelButtonCallBack = null;
    
    /// <summary>
    /// Buy or close button position, indexed by the AkindoShopType value, so any type passed in
    /// must have a value below 3.
    /// </summary>
    private Vector3[] m_ButtonPosition = new Vector3[]{new Vector3(150f, -205f, -1f),
                                                       new Vector3(0f, -205f, -1f),
                                                       new Vector3(0f, -270f, -1f)};
														
	/// <summary>
	/// Price icon position, indexed by the length of the comma-formatted price minus one. Entries 0
	/// to 7 cover up to 8 characters and entries 8 to 10 cover 9 to 11 characters; for example
	/// 12,345 has 6 characters and takes entry 5, (60, -20).
	/// </summary>
	private Vector3[] m_PricePosition = new Vector3[]{new Vector3(60f, -20f, -1f),
													  new Vector3(60f, -20f, -1f),
													  new Vector3(60f, -20f, -1f),
													  new Vector3(60f, -20f, -1f),
													  new Vector3(60f, -20f, -1f),
													  new Vector3(60f, -20f, -1f),
													  new Vector3(60f, -20f, -1f),
													  new Vector3(60f, -20f, -1f),
													  new Vector3(20f, -20f, -1f),
													  new Vector3(20f, -20f, -1f),
													  new Vector3(20f, -20f, -1f)};
	
	/// <summary>
	/// Rebuilt on every OptionCheck. ResetOptionParam clears both lists, then each shown badge and
	/// its background are appended in matching order.
	/// </summary>
	public List<GameObject> m_OptionList;
	public List<exSpriteBorder> m_OptionBgList;

    /// <summary>
    /// Runs from StartClose. Cancels the icon and option sprite loads and hides their renderers,
    /// along with the price icon and the level stars; the next SetUI starts fresh loads. Only
    /// option sprites active in the hierarchy are touched.
    /// </summary>
    public void CloseUI()
    {
        if (m_PriceIcon != null)
        {
            m_PriceIcon.GetComponent<Renderer>().enabled = false;
        }

        if (m_IconTexture != null)
        {
            m_IconTexture.CancelLoad();
            m_IconTexture.GetComponent<Renderer>().enabled = false;
        }

        if (m_ItemOptions != null)
        {
            for (int i = 0; i < m_ItemOptions.Length; ++i)
            {
                if (m_ItemOptions[i].gameObject.activeInHierarchy)
                {
                    m_ItemOptions[i].CancelLoad();
                    m_ItemOptions[i].GetComponent<Renderer>().enabled = false;
                }
            }
        }

        if (m_FacilityDecoLevel != null)
        {
            m_FacilityDecoLevel.SetActive(false);
        }
    }

	/**
	 * @brief   ダイアログ表示
	 * @param   [in] item 表示アイテム
     * @param   [in] type 表示タイプ
	 * @return  なし
	 */
    public void SetUI(ItemList item, AkindoShopType type, System.Action<ItemList> onTapAcceptButton = null, System.Action onTapCancelButton = null)
	{
        // CRUISESHIP_EXTEND is resolved to the ship item for the level returned by
        // MapController.GetCruiseShipLevel(1), and the flag makes SetDialog use the ship-extension
        // wording. If no ship data is found, the item stays CRUISESHIP_EXTEND and the flag stays
        // false.
        bool isExtendCruiseShip = false;
        if (item == ItemList.CRUISESHIP_EXTEND)
        {
            ItemListParam.InnerClass cruiseShipData = GameController.GetCruiseShipData( MapController.GetCruiseShipLevel(1) );
            if (cruiseShipData != null)
            {
                item = cruiseShipData.ObjectName;
                isExtendCruiseShip = true;
            }
        }
	
		// Stored after the cruise ship swap, so the accept callback receives the resolved item.
		m_SelectItem = item;
        m_onTapAcceptButtonCallBack = onTapAcceptButton;
        m_onTapCancelButtonCallBack = onTapCancelButton;
		
		// Resets the layout on every call, because the product-item block further down moves the
		// texts, icon and buttons and enlarges the borders. Without this reset, the layout of an
		// earlier product dialog would carry over.
		m_IconTexture.gameObject.SetActive(true);
		m_IconTexture.transform.localPosition = new Vector3(-120, -20, -1);
		m_DialogBorder.height = 560;
		m_DialogInnerBorder.height = 320;
		m_DialogYesBorder.transform.localPosition = new Vector3(160.6318f, -205f, -1);
		m_DialogNoBorder.transform.localPosition = new Vector3(-129.917f, -205f, -8.549988f);
		m_AkindoText.transform.localPosition = new Vector3(0, 241f, -2);
		
		// 売却ダイアログ
		ItemListParam itemParam = GameController.sInstance.m_ItemList;
		

		// Default and FacilitySoldOut both go through SetDialog, which branches on the type
		// itself.
		if (type == AkindoShopType.Default)
		{
			SetDialog( itemParam, item, type, isExtendCruiseShip );
		}
		// 施設ソールドアウト
		else if (type == AkindoShopType.FacilitySoldOut)
		{
			SetDialog( itemParam, item, type, isExtendCruiseShip );
		}
		else
		{
			// 売却ダイアログ
			m_AkindoText.SetTextByKeyString("AKINDO_LOST_PRESENT_TEXT", true);
			
			// ボタンテキスト
			m_BuyButtonText.SetTextByKeyString("SHOP_GET",true);
			// Other types show a single get button and a plain coin price, with no cancel button
			// and no cat-coin sub price.
			m_BuyButton.SetActive(true);
			m_BuyButton.transform.localPosition = m_ButtonPosition[(int)type];
			m_NotBuyButton.SetActive(false);
			
			// 価格
			m_PriceText.gameObject.SetActive(true);
			m_PriceIcon.gameObject.SetActive(true);
			m_subPriceText.gameObject.SetActive(false);
			m_subPriceIcon.gameObject.SetActive(false);
			// Uses the coin price directly, not SetJalrizoPriceUI, so ruby, cat-coin and event
			// prices are not considered on this path.
			m_Price = GameController.GetCoinPrice( item );
			m_PriceText.SetText( Util.Number2StringComma(m_Price) );

			// 名称
			m_NameText.SetTextByKeyString( itemParam.Param[(int)item].ObjectName.ToString() ,true);
			m_NameText.transform.localPosition = new Vector3(0, 115, -2);

			// アイコンテクスチャ
			m_IconTexture.dynamicAtlasAutoLoad = false;
			m_IconTexture.loadAsync = true;
			
			m_IconTexture.gameObject.SetActive(true);	
			m_IconTexture.color = Color.white;
			SpriteUtility.SetSpriteFromName(m_PriceIcon, "IconAtlasCoin");
			m_PriceIcon.scale = new Vector2( 1f, 1f );
			m_ExtendShopIcon.gameObject.SetActive(false);
			m_ExtendCruiseShipIcon.gameObject.SetActive(false);
			m_IconTexture.CancelLoad();
			SpriteUtility.SetItemSprite3(m_IconTexture, item);
			m_IconTexture.LoadDynamicSprite( DynamicAtlas.ResourceLoader.PRIORITY.LOW );
			m_IconTexture.SetDynamicSpritePriority( DynamicAtlas.ResourceLoader.PRIORITY.LOW );
			m_IconTexture.GetComponent<Renderer>().enabled = false;
			// Icons backed by an atlas draw into one mesh owned by this dialog, created once and
			// reused on later calls.
			if( m_IconTexture.atlas != null )
			{
				// メッシュがなければ作成
				if( m_DynamicMesh == null )
					m_DynamicMesh = new Mesh();
				
				m_IconTexture.meshFilter.mesh = m_DynamicMesh;
			}
			
			const float FIXED_AREA = 180f;	// 可変スプライトの表示域(px)
			
			// 表示画像のサイズを計算する
			System.Single length = 0.0f;
			System.Single scale  = 0.0f;
			
			// width,heightに大きい方を使う
			if ( ( m_IconTexture.width - m_IconTexture.height ) < 0) {
				length = m_IconTexture.height;
			} else {
				length = m_IconTexture.width;
			}
			
			// 倍率を決定する
			scale = FIXED_AREA / length;
			
			m_IconTexture.scale = new Vector2( scale, scale );

			// 狸、猫オプションの処理
			ShopIconHelper.ItemIconOptionCheck(m_ItemOptions, m_IconTexture, item, this);

            // Kept off after ItemIconOptionCheck, so the icon appears only through LateUpdate.
            m_IconTexture.GetComponent<Renderer>().enabled = false;

            // アイテムアイコンオプション
            for (int i = 0; i < m_ItemOptions.Length; ++i)
            {
                // Every option first drops its pending load, and only those left active by the
                // option check start a new one.
                m_ItemOptions[i].CancelLoad();
                if (m_ItemOptions[i].gameObject.activeInHierarchy)
                {
                    m_ItemOptions[i].LoadDynamicSprite(DynamicAtlas.ResourceLoader.PRIORITY.LOW);
                    m_ItemOptions[i].SetDynamicSpritePriority(DynamicAtlas.ResourceLoader.PRIORITY.LOW);
                    m_ItemOptions[i].GetComponent<Renderer>().enabled = false;
                }
            }
		}
		
		// Places the price icon by the length of the formatted price (see m_PricePosition). For
		// example, 1,234,567 has 9 characters and takes (20, -20). Lengths outside 1 to 11 leave
		// the icon where it was.
		int priceLength = Util.Number2StringComma(m_Price).Length;
		if (priceLength >= 1 && priceLength <= 11)
		{
			m_PriceIcon.transform.localPosition = m_PricePosition[priceLength - 1];
			m_subPriceIcon.transform.localPosition = m_PriceIcon.transform.localPosition + Vector3.down * 64;
		}
		
		// Must run before the product block below. It calls ResetOptionParam, which hides the
		// facility deco panels that the block then shows.
		OptionCheck(item);
		
		if (itemParam != null)
		{
			if(itemParam.Param[(int)item].ShopType == ShopType.PRODUCT_MAIN || itemParam.Param[(int)item].ShopType == ShopType.PRODUCT_SUB)
			{
				FacilityDecoCsv.InnerClass param = GameController.GetFacilityDecoParam(item);
				TextMesh buildLevelText = null;
				
				if(m_FacilityDecoBuyDialog != null)
				{
					// Main and sub products show different parts of the facility deco panel.
					if(itemParam.Param[(int)item].ShopType == ShopType.PRODUCT_MAIN)
					{
						m_FacilityDecoBuyDialog.SetMainActive(true, item);
					}
					if(itemParam.Param[(int)item].ShopType == ShopType.PRODUCT_SUB)
					{
						m_FacilityDecoBuyDialog.SetSubActive(true, item);
					}
				}
				if(m_AkindoText != null)
				{
					m_AkindoText.transform.localPosition = new Vector3(0, 300, -2);
				}
				if(m_NameText != null)
				{
					m_NameText.transform.localPosition = new Vector3(0, 190, -2);
				}
				
				if(m_IconTexture != null)
				{
					// Shrinks the icon scale already computed by 10%, so 1.5 becomes 1.35. Items
					// the player already owns get a centred icon; other items keep it on the left.
					Vector2 s = m_IconTexture.scale;
					s.x *= 0.9f;
					s.y *= 0.9f;
					m_IconTexture.scale = s;
					
					if(PlayerController.InBox( itemParam.Param[(int)item].ObjectName ))
					{
						m_IconTexture.transform.localPosition = new Vector3(0, 50, -1);
					}
					else
					{
						m_IconTexture.transform.localPosition = new Vector3(-150, 50, -1);
					}
				}
				
				if(m_DialogBorder !=  null)
				{
					m_DialogBorder.height = 700;
				}
				if(m_DialogInnerBorder != null)
				{
					m_DialogInnerBorder.height = 460;
				}
				// Raises the price icon 20 units from its length-based spot. For any type other
				// than FacilitySoldOut, this is then replaced by the fixed (0, 45), and both
				// buttons drop to y -270.
				Vector3 temp = m_PriceIcon.transform.localPosition;
				temp.y += 20;
				m_PriceIcon.transform.localPosition = temp;

				if(type != AkindoShopType.FacilitySoldOut)
				{
					m_PriceIcon.transform.localPosition = new Vector3(0, 45, -1);
					
					if(m_DialogYesBorder !=  null)
					{
						m_DialogYesBorder.transform.localPosition = new Vector3(160.6318f, -270, -1);
					}
					if(m_DialogNoBorder != null)
					{
						m_DialogNoBorder.transform.localPosition = new Vector3(-129.917f, -270, -8.549988f);
					}
				}
			}
		}

		// For product items, this replaces the heading set by SetDialog or the inline branch with
		// a product-specific string.
		if(itemParam.Param[(int)item].ShopType == ShopType.PRODUCT_MAIN)
		{
			m_AkindoText.SetText( GameString.GetString("AKINDO_PURCHASE_TEXT5"));
		}

		if(itemParam.Param[(int)item].ShopType == ShopType.PRODUCT_SUB)
		{
			m_AkindoText.SetText( GameString.GetString("AKINDO_PURCHASE_TEXT6"));
		}
		switch(itemParam.Param[(int)item].CopyRightType)
		{
		case CopyRightType.NONE :
			m_CopyRightText.gameObject.SetActive(false);
			break;

		case CopyRightType.SNOOPY:
			m_CopyRightText.gameObject.SetActive(true);
			m_CopyRightText.SetTextByKeyString("COPYRIGHT_PEANUTS",true);
			break;

		default:
			m_CopyRightText.gameObject.SetActive(true);
			m_CopyRightText.SetTextByKeyString( "COPYRIGHT_" + Enum.GetName( typeof(CopyRightType),itemParam.Param[(int)item].CopyRightType),true);
			break;
		}

        // Kept off here as well; LateUpdate turns it on once the load completes.
        m_IconTexture.GetComponent<Renderer>().enabled = false;

        // Runs last, so its position and scale override every earlier placement for items priced
        // in that event coin.
        SetJalrizoItemIconArgument(item);
	}

    /// <summary>
    /// Fills the Purchase child panel, found by path, instead of using the serialized fields. It
    /// expects ItemIcon, ItemName, PriceIcon/PriceText and the two boat buttons under Purchase, and
    /// the buttons forward taps to dialogShop through ButtonManager.CallBackClass.
    /// </summary>
    public void SetUIFisheryBoat(ItemListParam.InnerClass param, GameObject dialogShop, System.Action<ItemList> onTapAcceptButton, System.Action onTapCancelButton)
    {
        ItemList itemList = param.ObjectName;

        Transform purchase = transform.FindChild("Purchase");
        ItemListParam.PriceParam price = GameController.sInstance.m_ItemList.GetPrice(param.ObjectName);

		purchase.FindChild("ItemIcon").GetComponent<ItemIconSprite>().SetSprite(param.ObjectName);
        purchase.FindChild("ItemName").GetComponent<TextMeshHelper>().SetTextByKeyString(param.ObjectName.ToString(), true);
		// The currency icon is ruby or coin according to PriceParam.isRuby, and the amount is
		// comma-formatted.
		purchase.FindChild("PriceIcon").GetComponent<ItemIconSprite>().SetSprite(price.isRuby ? ItemList.COIN_RUBY : ItemList.COIN);
		purchase.FindChild("PriceIcon/PriceText").GetComponent<TextMeshHelper>().SetText(Util.Number2StringComma(price.count));
		purchase.FindChild("FisheryBoatBuyButton/PurchaseText").GetComponent<TextMeshHelper>().SetTextByKeyString("SHOP_EXTEND", true);
		purchase.FindChild("NonPurchaseBoatButton/NonPurchaseText").GetComponent<TextMeshHelper>().SetTextByKeyString("SHOP_NOTEXTEND", true);

        purchase.FindChild("FisheryBoatBuyButton").GetComponent<ButtonManager>().CallBackClass = dialogShop;
        purchase.FindChild("NonPurchaseBoatButton").GetComponent<ButtonManager>().CallBackClass = dialogShop;

        // チュートリアルが終了していなければ、漁船強化の「新たな船を手に入れました」場合の処理
        if (! TutorialController.IsTutorialEnd("LevelUpFishery"))
        {
            Tutorial_LevelUpFishery.OnTapNewBoat();
        }
    }


	// ダイアログ内のパラメータを更新する
	private void SetDialog(ItemListParam itemParam, ItemList item, AkindoShopType type, bool extendCruiseShip)
	{
		// 売却ダイアログ
		if( itemParam.Param[(int)item].IsSiloItem )
		{
			// Heading choice, in order: silo items first, then animal items on the second map,
			// otherwise the normal purchase text.
			m_AkindoText.SetTextByKeyString("AKINDO_LOST_PURCHASE_TEXT", true);
		}
		else if(PlayerController.I.GetMapType() == MAP_TYPE.SECOND_MAP && ItemUtility.IsAnimalAllItem(item))
		{
			// 島２ではドナーくん以外動物をかえなーい
			m_AkindoText.SetTextByKeyString("ISLAND2_PURCHASE_ANIMAL", true);
		}
		else
		{
			// 通常の動物
			m_AkindoText.SetTextByKeyString("AKINDO_PURCHASE_TEXT", true);
		}
		// ボタンテキスト
		m_NotBuyButtonText.SetTextByKeyString("SHOP_NOTBUY",true);
		m_BuyButtonText.SetTextByKeyString("SHOP_BUY",true);	
		
		// The buy button position depends on the type, through m_ButtonPosition.
		m_BuyButton.SetActive(true);
		m_BuyButton.transform.localPosition = m_ButtonPosition[(int)type];
		
		// Both buttons are shown. The next call sets m_Price, the price text and icon, and the
		// optional cat-coin sub price; SetUI later reads m_Price to place the price icon.
		m_NotBuyButton.SetActive(true);
		
		// 値段
		SetJalrizoPriceUI(item);
		
		// 名称
		m_NameText.SetTextByKeyString( itemParam.Param[(int)item].ObjectName.ToString() ,true);
		m_NameText.transform.localPosition = new Vector3(0, 115, -2);

		// アイコンテクスチャ
		ItemList  newItem = item;
		// The ten-packs of AX and PICKAX use the single item's icon. newItem is also what the
		// sold-out star count is looked up with.
		if( item == ItemList.AX10 ){
			newItem = ItemList.AX;
		}
		else if( item == ItemList.PICKAX10 ){
			newItem = ItemList.PICKAX;
		}

		m_IconTexture.dynamicAtlasAutoLoad = false;
		m_IconTexture.loadAsync = true;
		
		m_IconTexture.CancelLoad();
		SpriteUtility.SetItemSprite3(m_IconTexture, newItem);
		m_IconTexture.color = Color.white;

        // The colour variant is applied after the sprite is chosen and before its load starts.
        GameController.ColorVariationDeco(item, m_IconTexture);
        m_IconTexture.LoadDynamicSprite(DynamicAtlas.ResourceLoader.PRIORITY.LOW);
		m_IconTexture.SetDynamicSpritePriority( DynamicAtlas.ResourceLoader.PRIORITY.LOW );
		m_IconTexture.GetComponent<Renderer>().enabled = false;
		if( m_IconTexture.atlas != null )
		{
			// メッシュがなければ作成
			if( m_DynamicMesh == null )
				m_DynamicMesh = new Mesh();
			
			m_IconTexture.meshFilter.mesh = m_DynamicMesh;
		}
		
		const float FIXED_AREA = 180f;	// 可変スプライトの表示域(px)
		
		// 表示画像のサイズを計算する
		System.Single length = 0.0f;
		System.Single scale  = 0.0f;
		
		// width,heightに大きい方を使う
		if ( ( m_IconTexture.width - m_IconTexture.height ) < 0) {
			length = m_IconTexture.height;
		} else {
			length = m_IconTexture.width;
		}
		
		// 倍率を決定する
		scale = FIXED_AREA / length;
		
		m_IconTexture.scale = new Vector2( scale, scale );

		// Fixed scales for the listed items replace the fitted scale. HINADOLL's negative x flips
		// it horizontally. SetUI may still multiply the result by 0.9 for product items.
		switch (item)
		{
		case ItemList.PINWHEELYELLOW:
		case ItemList.PINWHEELORANGE:
		case ItemList.PINWHEELRED:
		case ItemList.PINWHEELPINK:
		case ItemList.PINWHEELLIGHTPINK:
		case ItemList.PINWHEELPURPLE:
		case ItemList.PINWHEELBLUE:
		case ItemList.PINWHEELLIGHTBLUE:
		case ItemList.PINWHEELGREEN:
		case ItemList.PINWHEELWHITE:
		case ItemList.MERRYGOROUNDCHRISTMAS:
		case ItemList.SALARDEUYUNI:
			m_IconTexture.scale = new Vector2(2.0f, 2.0f);
			break;

		case ItemList.BIGPOND:
		case ItemList.TURRET:
		case ItemList.CINDERELLACASTLE:
			m_IconTexture.scale = new Vector2(2.2f, 2.2f);
			break;

		case ItemList.WEDDINGCHAIRBACK:
		case ItemList.BIGROCKSTARDECO:
			m_IconTexture.scale = new Vector2(1.8f, 1.8f);
			break;

		case ItemList.PUBCHAIR:
			m_IconTexture.scale = new Vector2(1.4f, 1.4f);
			break;

		case ItemList.ILLUMINATIONCHRISTMASTREE:
		case ItemList.FARMWHACKAMOLE2:
			m_IconTexture.scale = new Vector2(1.5f, 1.5f);
			break;

		case ItemList.CHRISTMASPRESENTBOX:
			m_IconTexture.scale = new Vector2(1.7f, 1.7f);
			break;

		case ItemList.HINADOLL:
			m_IconTexture.scale = new Vector2(-1.6f, 1.6f);
			break;

		case ItemList.FOOTBALLBLUE:
		case ItemList.FOOTBALLYELLOW:
			m_IconTexture.scale = new Vector2(1.3f, 1.3f);
			break;

		case ItemList.ROCKSTARDECO:
		case ItemList.HOSSHI:
			m_IconTexture.scale = new Vector2(1.2f, 1.2f);
			break;

        case ItemList.REDLEAVESPOND:
            m_IconTexture.scale = new Vector2(0.8f, 0.8f);
            break;

		default:
			break;
		}

		m_ExtendShopIcon.gameObject.SetActive(false);
		m_ExtendCruiseShipIcon.gameObject.SetActive(false);

		// 狸、猫オプションの処理
		ShopIconHelper.ItemIconOptionCheck(m_ItemOptions, m_IconTexture, item, this);

        m_IconTexture.GetComponent<Renderer>().enabled = false;

        // アイテムアイコンオプション
        for (int i = 0; i < m_ItemOptions.Length; ++i)
        {
            m_ItemOptions[i].CancelLoad();
            if (m_ItemOptions[i].gameObject.activeInHierarchy)
            {
                m_ItemOptions[i].LoadDynamicSprite(DynamicAtlas.ResourceLoader.PRIORITY.LOW);
                m_ItemOptions[i].SetDynamicSpritePriority(DynamicAtlas.ResourceLoader.PRIORITY.LOW);
                m_ItemOptions[i].GetComponent<Renderer>().enabled = false;
            }
        }

		// DRARIVAN and EXTENDSHOP are priced in coins only. This replaces the price chosen by
		// SetJalrizoPriceUI, but the price icon sprite from that call is left as it is.
		if(item == ItemList.DRARIVAN)
		{
			// 価格
			m_Price = GameController.GetCoinPrice( item );
			m_PriceText.SetText( Util.Number2StringComma(m_Price) );
        	
			// 売却ダイアログ
			m_AkindoText.SetTextByKeyString("AKINDO_PURCHASE_TEXT2", true);
        	
			// ボタンテキスト
			m_NotBuyButtonText.SetTextByKeyString("SHOP_NOTMOVE", true);
			m_BuyButtonText.SetTextByKeyString("SHOP_MOVE",true);

			// 名称
			m_NameText.SetTextByKeyString( "SHOP_MOVE_NAME" ,true);
		}
		else if(item == ItemList.EXTENDSHOP)
		{
			// The shop-extension icon is shown next to the item icon, and the price becomes coins
			// only.
			m_ExtendShopIcon.gameObject.SetActive(true);
			
			// 価格
			m_Price = GameController.GetCoinPrice( item );
			m_PriceText.SetText( Util.Number2StringComma(m_Price) );
       	
			// 売却ダイアログ
			m_AkindoText.SetTextByKeyString("AKINDO_EXTEND_SHOP_TEXT", true);
       	
			// ボタンテキスト
			m_NotBuyButtonText.SetTextByKeyString("SHOP_NOTEXTEND", true);
			m_BuyButtonText.SetTextByKeyString("SHOP_EXTEND",true);

			// 名称
			m_NameText.SetTextByKeyString( "EXTENDTITLE" ,true);

			m_ExtendShopIcon.UISet();				
		}
        else if (extendCruiseShip == true)
        {
            // The item icon is hidden and the ship-extension icon is used instead. The price stays
            // as SetJalrizoPriceUI chose it.
            m_ExtendCruiseShipIcon.gameObject.SetActive(true);

            // 売却ダイアログ
            m_AkindoText.SetTextByKeyString("AKINDO_EXTEND_SHIP_TEXT", true);

            // ボタンテキスト
            m_NotBuyButtonText.SetTextByKeyString("SHOP_NOTEXTEND", true);
            m_BuyButtonText.SetTextByKeyString("SHOP_EXTEND", true);
            // 名称
            m_NameText.SetTextByKeyString("EXTENDTITLE", true);

			m_IconTexture.gameObject.SetActive(false);

			m_ExtendCruiseShipIcon.UISet();
        }
		else
		{
			// Items already in the player's box (InBox) that are decorations, seasonal or event
			// items, products, easels, fields, flowerbeds, enhancers or facilities are placed
			// rather than bought. The icon is centred, the price icon is hidden and the wording
			// changes to put.
			if(PlayerController.InBox( itemParam.Param[(int)item].ObjectName ))
			{
				if(itemParam.Param[(int)item].ShopType == ShopType.DECORATION ||
					itemParam.Param[(int)item].ShopType == ShopType.SEASON  ||
					itemParam.Param[(int)item].ShopType == ShopType.NONSEASON ||
					itemParam.Param[(int)item].ShopType == ShopType.EVENTBREED ||
					itemParam.Param[(int)item].ShopType == ShopType.UPGRADEEVENT ||
					itemParam.Param[(int)item].ShopType == ShopType.PRODUCT_MAIN ||
					itemParam.Param[(int)item].ShopType == ShopType.PRODUCT_SUB ||
					itemParam.Param[(int)item].ShopType == ShopType.EASEL ||
					itemParam.Param[(int)item].ObjectName == ItemList.FIELD ||
					itemParam.Param[(int)item].ObjectName == ItemList.FLOWERBED  ||
					itemParam.Param[(int)item].ObjectName == ItemList.FACILITYENHANCER  ||
					TouchController.IsFacility(item.ToString()) == true)
				{
					m_IconTexture.transform.localPosition = new Vector3(0, -20, -1);
					m_PriceIcon.gameObject.SetActive(false);

					// 売却ダイアログ
					m_AkindoText.SetTextByKeyString("AKINDO_REPOSIT", true);
					// ボタンテキスト
					m_NotBuyButtonText.SetTextByKeyString("SHOP_NOTPUT", true);
					m_BuyButtonText.SetTextByKeyString("SHOP_PUT", true);
				}
			}
			
			// The accessory shop gets the same placement handling when owned, outside the type
			// list above.
			if(PlayerController.InBox(itemParam.Param[(int)item].ObjectName) &&itemParam.Param[(int)item].ObjectName == ItemList.ACCESSORYSHOP)
			{
				m_IconTexture.transform.localPosition = new Vector3(0, -20, -1);
				m_PriceIcon.gameObject.SetActive(false);
			
				// 売却ダイアログ
				m_AkindoText.SetTextByKeyString("AKINDO_REPOSIT", true);
				// ボタンテキスト
				m_NotBuyButtonText.SetTextByKeyString("SHOP_NOTPUT", true);
				m_BuyButtonText.SetTextByKeyString("SHOP_PUT", true);
			}
		}
		
		// Sold-out facilities keep only a close button, placed by the type's m_ButtonPosition
		// entry, and show the level stars instead of a price.
		if(type == AkindoShopType.FacilitySoldOut)
		{
			m_FacilityDecoLevel.SetActive(true);
			m_PriceIcon.gameObject.SetActive(false);
			
			m_BuyButton.SetActive(false);
			m_NotBuyButtonText.SetTextByKeyString("FACILITY_DECO_DIALOG_CLOSE", true);
			m_NotBuyButton.SetActive(true);
			m_NotBuyButton.transform.localPosition = m_ButtonPosition[(int)type];
			
			// Lights the first N stars. For example, a count of 2 turns on SubDeco1 and SubDeco2
			// and turns off SubDeco3; any slot without an IconOn child is skipped.
			int eventDecoNums = GameController.GetFacilityDecoSubCount(newItem, true);
			for( int i=0; i<3; i++ )
			{
				Transform starOffSprite = m_FacilityDecoLevel.transform.FindChild("SubDeco" + (i + 1) + "/IconOn");
				if( starOffSprite != null )
				{
					if( i < eventDecoNums )
					{
						starOffSprite.gameObject.SetActive(true);
					}
					else
					{
						starOffSprite.gameObject.SetActive(false);
					}
				}
			}
		}
	}

	// オプションアイコンの表示を更新する
	public void OptionCheck(ItemList item)
	{
		// The order of the checks sets the list order, and so the slot each badge gets: cat, move,
		// sound, tile, the character-set switch, then at most one of the three themed sets, since
		// they form an else-if chain.
		ResetOptionParam();

		ItemListParam.InnerClass itemData = GameController.sInstance.m_ItemList.Param[(int)item];

		if ((itemData.OptionIconType & ShopOptionIconType.CAT) != 0)
		{
			m_OptionInvolvedWithCat.SetActive(true);
			m_OptionInvolvedWithCatText.SetTextByKeyString("SHOPADDCATTEXT", true);
			m_OptionList.Add(m_OptionInvolvedWithCat);
			m_OptionBgList.Add(m_OptionInvolvedWithCatBg);
		}
		if ((itemData.OptionIconType & ShopOptionIconType.MOVE) != 0)
		{
			m_OptionMoveDecoParts.SetActive(true);
			m_OptionList.Add(m_OptionMoveDecoParts);
			m_OptionBgList.Add(m_OptionMoveDecoPartsBg);
		}
		if ((itemData.OptionIconType & ShopOptionIconType.SOUND) != 0)
		{
			m_OptionSoundDecoParts.SetActive(true);
			m_OptionList.Add(m_OptionSoundDecoParts);
			m_OptionBgList.Add(m_OptionSoundDecoPartsBg);
		}
		if ((itemData.OptionIconType & ShopOptionIconType.TILE) != 0)
		{
			m_OptionTileDecoParts.SetActive(true);
			m_OptionList.Add(m_OptionTileDecoParts);
			m_OptionBgList.Add(m_OptionTileDecoPartsBg);
		}

		// Shown while the item's short-building event has time remaining, except when the item is
		// already owned and is a facility. The reset above hides it otherwise.
		if (EventController.FACILITY_SHORT_BUILDING_EVENT_INFO_LIST != null &&
			EventController.FACILITY_SHORT_BUILDING_EVENT_INFO_LIST.ContainsKey(item) &&
			0f < EventController.FACILITY_SHORT_BUILDING_EVENT_INFO_LIST[item].eventRemaining)
		{
			if (PlayerController.InBox(item) && TouchController.IsFacility(item.ToString()))
			{
				m_OptionShortBuilding.SetActive(false);
			}
			else
			{
				m_OptionShortBuilding.SetActive(true);
			}
		}

		switch (itemData.ObjectName)
		{
		case ItemList.FUNASSYIHOUSE:
		case ItemList.FUNASSYIDOME:
		case ItemList.FUNASSYISTAGE:
		case ItemList.FUNASSYIBALLOON:
		case ItemList.FUNASSYIARCH:
		case ItemList.FUNASSYIFOUNTAIN:
		case ItemList.FUNASSYIPEAR:
		case ItemList.FUNASSYITABLE:
		case ItemList.FUNASSYICHAIR:
		case ItemList.FUNASSYITRAMPOLINE:
		case ItemList.FUNASSYITRAMPOLINE2:
		case ItemList.FUNASSYICUSHION:
		case ItemList.FUNASSYIDOLL:
		case ItemList.FUNASSYISTAND:
		case ItemList.FUNASSYICLUSH:
		case ItemList.FUNASSYICOOL:
		case ItemList.FUNASSYIPARTYTABLE:
		case ItemList.FUNASSYISWING:
		case ItemList.FUNASSYIFACECUSHION:
		case ItemList.FUNASSYISHEET:
		case ItemList.FUNASSYIUMBRELLA:
		case ItemList.FUNASSYIPEAR2:
			m_OptionFunassyiDecoparts.SetActive(true);
			m_OptionList.Add(m_OptionFunassyiDecoparts);
			m_OptionBgList.Add(m_OptionFunassyiDecopartsBg);
			break;
		default:
			break;
		}

		if (PKidsSettings.I.IsPKidsDecoparts(item))
		{
			m_OptionPKidsDecoparts.SetActive(true);
			m_OptionList.Add(m_OptionPKidsDecoparts);
			m_OptionBgList.Add(m_OptionPKidsDecopartsBg);
		}
		else if (GachapinSettings.I.IsGachapinDecoparts(item))
		{
			m_OptionGachapinDecoparts.SetActive(true);
			m_OptionList.Add(m_OptionGachapinDecoparts);
			m_OptionBgList.Add(m_OptionGachapinDecopartsBg);
		}
		else if (MukkuSettings.I.IsMukkuDecoparts(item))
		{
			m_OptionMukkuDecoparts.SetActive(true);
			m_OptionList.Add(m_OptionMukkuDecoparts);
			m_OptionBgList.Add(m_OptionMukkuDecopartsBg);
		}

		// 表示数に応じて配置を決める
		switch (m_OptionList.Count)
		{
		// Three badges use the tighter slots and taller backgrounds, with the first-added badge in
		// the third slot. For example, CAT, MOVE and SOUND put cat third, move second and sound
		// first. Two or one badges use the default slots. Zero or more than three badges keep the
		// positions set by ResetOptionParam.
		case 3:
			foreach (exSpriteBorder bg in m_OptionBgList)
			{
				bg.height = m_OptionBgHeight;
			}
			m_OptionList[0].transform.localPosition = m_ThirdOptionPosition;
			m_OptionList[1].transform.localPosition = m_SecondOptionPosition;
			m_OptionList[2].transform.localPosition = m_FirstOptionPosition;
			break;
		case 2:
			m_OptionList[0].transform.localPosition = m_SecondOptionDefaultPosition;
			m_OptionList[1].transform.localPosition = m_FirstOptionDefaultPosition;
			break;
		case 1:
			m_OptionList[0].transform.localPosition = m_SecondOptionDefaultPosition;
			break;
		}
	}

	// オプションアイコンを初期状態に戻す
	public void ResetOptionParam()
	{
		// Both lists are emptied so OptionCheck can rebuild them from scratch.
		if (m_OptionList.Count != 0)
		{
			m_OptionList.Clear();
		}
		if (m_OptionBgList.Count != 0)
		{
			m_OptionBgList.Clear();
		}

		// The cat badge resets to the second default slot, and every other badge resets to the
		// first.
		m_OptionInvolvedWithCat.transform.localPosition = m_SecondOptionDefaultPosition;
		m_OptionInvolvedWithCatBg.height = m_OptionBgDefaultHeight;
		m_OptionInvolvedWithCat.SetActive(false);

		m_OptionSoundDecoParts.transform.localPosition = m_FirstOptionDefaultPosition;
		m_OptionSoundDecoPartsBg.height = m_OptionBgDefaultHeight;
		m_OptionSoundDecoParts.SetActive(false);

		m_OptionTileDecoParts.transform.localPosition = m_FirstOptionDefaultPosition;
		m_OptionTileDecoPartsBg.height = m_OptionBgDefaultHeight;
		m_OptionTileDecoParts.SetActive(false);

		m_OptionMoveDecoParts.transform.localPosition = m_FirstOptionDefaultPosition;
		m_OptionMoveDecoPartsBg.height = m_OptionBgDefaultHeight;
		m_OptionMoveDecoParts.SetActive(false);

		m_OptionFunassyiDecoparts.transform.localPosition = m_FirstOptionDefaultPosition;
		m_OptionFunassyiDecopartsBg.height = m_OptionBgDefaultHeight;
		m_OptionFunassyiDecoparts.SetActive(false);

		m_OptionGachapinDecoparts.transform.localPosition = m_FirstOptionDefaultPosition;
		m_OptionGachapinDecopartsBg.height = m_OptionBgDefaultHeight;
		m_OptionGachapinDecoparts.SetActive(false);

		m_OptionMukkuDecoparts.transform.localPosition = m_FirstOptionDefaultPosition;
		m_OptionMukkuDecopartsBg.height = m_OptionBgDefaultHeight;
		m_OptionMukkuDecoparts.SetActive(false);

		m_OptionPKidsDecoparts.transform.localPosition = m_FirstOptionDefaultPosition;
		m_OptionPKidsDecopartsBg.height = m_OptionBgDefaultHeight;
		m_OptionPKidsDecoparts.SetActive(false);

		m_OptionShortBuilding.SetActive(false);

		// Also hides the facility deco panels, so any caller that needs them must show them after
		// this call.
		HideFacilityDeco();
	}

	/// <summary>
	/// Polled every frame to reveal sprites whose asynchronous loads have finished, since SetUI and
	/// SetDialog leave their renderers off.
	/// </summary>
	private void LateUpdate()
	{
		// Gives the price icon a mesh whenever its mesh filter has none.
		if (m_PriceIcon != null && m_PriceIcon.meshFilter.mesh == null)
		{
			m_PriceIcon.meshFilter.mesh = new Mesh();
		}

		// For dynamic-atlas icons, && short-circuits, so NotifyBlitComplete is only called once
		// IsLoadComplete is true. The mesh is rebuilt and shown only while the renderer is still
		// off.
		if (m_IconTexture != null)
		{
			// 読み込みが終わったら表示する
			if (m_IconTexture.IsLoadComplete() &&
				DynamicAtlas.DynamicSpriteManager.NotifyBlitComplete(m_IconTexture) &&
				!m_IconTexture.GetComponent<Renderer>().enabled)
			{
				m_IconTexture.UpdateDynamicAtlasMesh();
				m_IconTexture.GetComponent<Renderer>().enabled = true;
			}

			// Sprites from a non-dynamic atlas need no load wait: they are shown and committed on
			// the first frame the renderer is off.
			if (m_IconTexture.atlas != null && !m_IconTexture.atlas.dynamic && !m_IconTexture.GetComponent<Renderer>().enabled)
			{
				m_IconTexture.GetComponent<Renderer>().enabled = true;
				m_IconTexture.Commit();
			}
		}

		if (m_ItemOptions != null)
		{
			// Here the renderer check comes before NotifyBlitComplete, so that call stops once the
			// option is visible. Inactive options are skipped.
			for (int i = 0; i < m_ItemOptions.Length; ++i)
			{
				if (m_ItemOptions[i].gameObject.activeInHierarchy &&
					m_ItemOptions[i].IsLoadComplete() &&
					!m_ItemOptions[i].GetComponent<Renderer>().enabled &&
					DynamicAtlas.DynamicSpriteManager.NotifyBlitComplete(m_ItemOptions[i]))
				{
					m_ItemOptions[i].UpdateDynamicAtlasMesh();
					m_ItemOptions[i].GetComponent<Renderer>().enabled = true;
				}
			}
		}
	}

	/// <summary>
	/// Passes the stored item to the accept callback, if any, then reports the button release to
	/// the tutorial controller. The dialog stays open here.
	/// </summary>
	public void OnTappedAcceptButton(ButtonManager iButton)
	{
		if (m_onTapAcceptButtonCallBack != null)
		{
			m_onTapAcceptButtonCallBack(m_SelectItem);
		}
		TutorialController.OnShopButtonReleased(iButton.name, m_SelectItem.ToString(), true);
	}

	public void SetOnTappedAcceptButtonCallBack(System.Action<ItemList> onTapAcceptButton = null)
	{
		m_onTapAcceptButtonCallBack = onTapAcceptButton;
	}

	/// <summary>
	/// Runs the cancel callback, if any, then closes this dialog by its object name without
	/// animation.
	/// </summary>
	public void OnTappedCancelButton()
	{
		if (m_onTapCancelButtonCallBack != null)
		{
			m_onTapCancelButtonCallBack();
		}
		UIController.CloseDialogNonAnimation(name, null);
	}

	public void SetOnTappedCancelButtonCallBack(System.Action onTapCancelButton = null)
	{
		m_onTapCancelButtonCallBack = onTapCancelButton;
	}

    /// <summary>
    /// Hides both parts of the facility deco panel when it is assigned.
    /// </summary>
    private void HideFacilityDeco()
    {
        if (m_FacilityDecoBuyDialog != null)
        {
            m_FacilityDecoBuyDialog.SetMainActive(false, ItemList.NONE);
            m_FacilityDecoBuyDialog.SetSubActive(false, ItemList.NONE);
        }
    }

    protected override void StartOpen()
    {
    }

    protected override void Open()
    {
    }

    protected override void FinishOpen()
    {
    }

    /// <summary>
    /// Runs the base class's CheckTouch once opening ends.
    /// </summary>
    protected override void Opened()
    {
        CheckTouch();
    }

    /// <summary>
    /// Closing begins by cancelling loads and hiding the icons through CloseUI.
    /// </summary>
    protected override void StartClose()
    {
        CloseUI();
    }

    protected override void Close()
    {
    }

    /// <summary>
    /// The dialog object is deactivated at the end of closing.
    /// </summary>
    protected override void FinishClose()
    {
        gameObject.SetActive(false);
    }

    protected override bool DontPlayOpenAnimation
    {
        get
        {
            return true;
        }
    }
	
	/// <summary>
	/// Always reports true to the base dialog.
	/// </summary>
	public override bool IsMoneyEnable(){ return true; }

	/// <summary>
	/// Chooses the main currency in this order: event currency when the item has an event id, cat
	/// coin when the coin price is exactly 0, ruby when the coin price is -1, and coins otherwise.
	/// The chosen amount goes into m_Price and the price text.
	/// </summary>
	private void SetJalrizoPriceUI(ItemList item_enum)
	{
		m_PriceIcon.gameObject.SetActive(true);
		m_PriceText.gameObject.SetActive(true);

		int coinPrice = GameController.GetCoinPrice( item_enum );
		int rubyPrice = GameController.GetRubyPrice( item_enum );
		int catCoinPrice = GameController.GetCatCoinPrice(item_enum);
		int eventId = GameController.GetEventId(item_enum);
		int eventPrice = GameController.GetEventCurrencyPrice(item_enum);

		// The event price is used whatever the coin, ruby or cat-coin prices are.
		// SetShopAkindoArgument swaps the icon only for its own event coin; otherwise the sprite
		// already on m_PriceIcon stays.
		if(0 < eventId)
		{
			m_Price = eventPrice;
			SetShopAkindoArgument( eventId );
		}
		else if(0 < catCoinPrice && coinPrice == 0)
		{
			// The cat-coin sprite comes from the UI atlas by name and is drawn at 0.6 scale.
			m_Price = catCoinPrice;
			m_PriceIcon.SetSprite(UIController.sInstance.m_UIAtlas,UIController.sInstance.m_UIAtlas.GetIndexByName("NyanCoin"),false);
			m_PriceIcon.scale = new Vector2( 0.6f, 0.6f );
		}
		else if( coinPrice == -1 )
		{
			// A coin price of -1 marks an item priced in rubies.
			m_Price = rubyPrice;
			SpriteUtility.SetSpriteFromName(m_PriceIcon, "IconAtlasRuby");
			m_PriceIcon.scale = new Vector2( 1f, 1f );
		}
		else
		{
			m_Price = coinPrice;
			SpriteUtility.SetSpriteFromName(m_PriceIcon, "IconAtlasCoin");
			m_PriceIcon.scale = new Vector2( 1f, 1f );
		}

		m_PriceText.SetText( Util.Number2StringComma(m_Price) );

		// The cat-coin sub price appears only alongside a non-zero coin price. Coin 1000 with cat
		// 500 shows 1000 coins plus 500 cat coins; coin 0 with cat 500 shows only the 500 cat
		// coins as the main price; coin -1 with cat 500 shows rubies plus the cat-coin line.
		if( 0 < catCoinPrice && coinPrice != 0 )
		{
			m_subPriceText .gameObject.SetActive(true);
			m_subPriceIcon .gameObject.SetActive(true);
			m_subPriceText.SetText( Util.Number2StringComma(catCoinPrice) );
			SpriteUtility.SetSpriteFromName(m_subPriceIcon, "NyanCoin");
			m_subPriceIcon.scale = new Vector2( 0.65f, 0.65f );
		}
		else
		{
			m_subPriceText .gameObject.SetActive(false);
			m_subPriceIcon .gameObject.SetActive(false);
		}
	}

	/// <summary>
	/// Sets the event coin icon at 0.6 scale when the event counts as that coin, reloading the
	/// dynamic sprite. Any other event leaves the icon unchanged.
	/// </summary>
	private void SetShopAkindoArgument( int eventId )
	{
		exSprite sprites = m_PriceIcon;
		if(CynolorEventCurrency.IsJalrizoCoin((EventArgument.EEventType)eventId))
		{
			EventFunction.SetDynamicSpriteForReload( sprites , EventArgument.CoinString.GetCynolorIcon() );
			sprites.scale = new Vector2(0.6f,0.6f);
		}
	}
	
    /// <summary>
    /// For items priced in that event coin, moves the icon up to y 1 and resets its scale to 1,
    /// overriding the fitted and per-item scales.
    /// </summary>
    private void SetJalrizoItemIconArgument( ItemList item_enum ){
		int eventId = GameController.GetEventId(item_enum);
		if(CynolorEventCurrency.IsJalrizoCoin((EventArgument.EEventType)eventId)) 
        {
            m_IconTexture.transform.localPosition = new Vector3(-120, 1, -1);
            m_IconTexture.scale = new Vector2(1f,1f);
        }
    }
}
