/*
 * Runs one tile on a shop shelf. SetItem takes a Data record and may turn SOLD_OUT into
 * SHOP_LOCKED. It then calls one view builder (locked, unlocked, sold out, in box, or one of the
 * two upgrade tiles), which shows and hides child objects, picks sprites, sizes the price board
 * and sets the tap collider. Every builder except the upgrade tiles calls Init, which cancels
 * sprite loads, hides the renderers and sets the state to INIT_WAIT. Update then steps INIT_WAIT →
 * LOADING → VISIBLE → READY and turns renderers on only after the dynamic-atlas loads and blits
 * finish. Taps reach ButtonReleased, which passes the item id to the callback given to SetItem.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// ショップ - 家具
/// </summary>
public class ShopItem : MonoBehaviour
{
	/// <summary>
	/// 表示タイプ
	/// </summary>
	public enum DisplayType
	{
		/// <summary>
		/// NONE is the default in Data. SetItem's switch has no case for NONE or for
		/// SHOP_UNLOCKED_IMPERMANENCE, so for either value HideAllItem runs and no view is built.
		/// </summary>
		NONE = -1,
		SHOP_LOCKED = 0,
		SHOP_UNLOCKED,
		SOLD_OUT,
		SHOP_IN_BOX,
		SHOP_UNLOCKED_IMPERMANENCE,
	}

	/// <summary>
	/// 選択肢オプションタイプ
	/// </summary>
	public enum OptionType
	{
		/// <summary>
		/// Each member is a separate bit, so CatOptionIconCheck can OR them into one value and test
		/// it against exact combinations. For example, Cat|Sound is 1|2 = 3.
		/// </summary>
		None = 0,
		Cat = 0x1 << 0,
		Sound = 0x1 << 1,
		Tile = 0x1 << 2,
		FacMainDeco = 0x1 << 3,
		FacSubDeco = 0x1 << 4,
		Move = 0x1 << 5,
		CDP = 0x1 << 6,
	}
	
	/// <summary>
	/// データ
	/// </summary>
	public class Data
	{
		/// <summary>
		/// アイテムID
		/// </summary>
		public int m_itemId = 0;
		
		/// <summary>
		/// Read as a bit set: SetInformationView counts its set bits and picks the one-currency or
		/// two-currency icon layout from that count.
		/// </summary>
		public ShopPurchaseType m_purchaseType = ShopPurchaseType.NONE;

		/// <summary>
		/// 表示タイプ
		/// </summary>
		public DisplayType m_displayType = DisplayType.NONE;

		/// <summary>
		/// The main amount shown on the price board. When it is zero or negative,
		/// SetInformationView shows m_catCoinPrice instead.
		/// </summary>
		public int m_price = 0;

		/// <summary>
		/// Shown only when m_price is not positive. The cruise-ship tile also passes it as the main
		/// amount in that case.
		/// </summary>
		public int m_catCoinPrice = 0;
		
		/// <summary>
		/// 解放レベル
		/// </summary>
		public int m_unlockLevel = 0;
		
		/// <summary>
		/// 漁業ランク
		/// </summary>
		public int m_unlockFishingLevel = 0;
		
		/// <summary>
		/// 売り切れかどうかのフラグ
		/// </summary>
		public bool m_isSoldOut = false;
	}

	/// <summary>
	/// 状態
	/// </summary>
	public enum STATE
	{
		/// <summary>
		/// Update moves INIT_WAIT → LOADING → VISIBLE → READY. WAIT and READY do nothing each
		/// frame, and Init puts the tile back to INIT_WAIT. NUM only marks the count of states.
		/// </summary>
		WAIT = 0,
		INIT_WAIT,
		LOADING,
		VISIBLE,
		READY,
		
		NUM,
	}

	[SerializeField] private GameObject		m_unlockedObject;
	[SerializeField] private exSprite		m_unlockedItemIcon;
	[SerializeField] private GameObject		m_lockedObject;
	[SerializeField] private exSprite		m_lockedItemIcon;
	/// <summary>
	/// Extra sprites that every loader helper (cancel, load, blit check, visibility) handles
	/// together with the main icon. Each element is dereferenced without a null check, so all of
	/// them must be assigned.
	/// </summary>
	[SerializeField] private exSprite[]		m_ItemIconOptions;
	/// <summary>
	/// Instantiated at most once, the first time SetExtendShopItemView runs. m_ExtendShopIcon stays
	/// null until then and serves as the "not created yet" test.
	/// </summary>
	[SerializeField] private ExtendShopIconManager	m_ExtendShopIconPrefab;
	private ExtendShopIconManager	m_CachedExtendShopIcon = null;
	private exSprite				m_ExtendShopIcon = null;
	/// <summary>
	/// Same lazy pattern as the shop upgrade tile, used by SetExtendCruiseShipItemView.
	/// m_ExtendCruiseShipIcon being null means no copy exists yet.
	/// </summary>
	[SerializeField] private ExtendCruiseShipIconManager	m_ExtendCruiseShipIconPrefab;
	private ExtendCruiseShipIconManager				m_CachedExtendCruiseShipIcon = null;
	private exSprite								m_ExtendCruiseShipIcon = null;
	[SerializeField] private GameObject		m_NewIcon;
	[SerializeField] private GameObject		m_HoldIcon;
	[SerializeField] private exSpriteBorder	m_InformationBoard;
	[SerializeField] private exSprite		m_InformationIcon;
	[SerializeField] private TextMeshHelper		m_InformationText;
	[SerializeField] private exSprite		m_subPriceIcon;
	[SerializeField] private TextMeshHelper		m_subPriceText;
	[SerializeField] private TextMeshHelper		m_SoldOutText;
	[SerializeField] private TextMeshHelper		m_TenSetText;
	[SerializeField] private TextMeshHelper		m_FourSetText;
	[SerializeField] private GameObject		m_CatOptionIcon;
	[SerializeField] private GameObject		m_SoundOptionIcon;
	[SerializeField] private GameObject		m_TileOptionIcon;
	[SerializeField] private GameObject		m_CatSoundOptionIcon;
	[SerializeField] private GameObject		m_CatTileOptionIcon;
	[SerializeField] private GameObject		m_MoveOptionIcon;
	[SerializeField] private GameObject		m_CDPOptionIcon;
	[SerializeField] private GameObject		m_SoundAndMoveOptionIcon;
	[SerializeField] private GameObject		m_FacilityDecoOption;
	[SerializeField] private exSprite		m_FacilityDecoOptionIcon;
	[SerializeField] private GameObject		m_LockedIcon;
	[SerializeField] private exSprite		m_NextUnlockLevelIcon;
	[SerializeField] private exSprite		m_NextUnlockFishingLevelIcon;
	[SerializeField] private GameObject		m_Shadow;
	/// <summary>
	/// Instantiated lazily by SetInformationView for item packs and kept in m_setOption. It is
	/// destroyed again when a price without a pack is shown.
	/// </summary>
	[SerializeField] private UnityEngine.Object	m_setOptionPrefab;
	[SerializeField] private exSprite			m_FacilityDecoMainBorder;
	[SerializeField] private exSpriteBorder		m_FacilityDecoSubBorder;
	[SerializeField] private exSpriteBorder	m_FacilityDecoSubArrowBorder;
	[SerializeField] private GameObject			m_ShortBuildingOptionIcon;

	/// <summary>
	/// Badge objects that CatOptionIconCheck switches on or off separately from the single
	/// combination icon. CatOptionIconAllOFF calls SetActive on all four, so each must be assigned
	/// in the inspector.
	/// </summary>
	[Serializable]
	public class OptionIcon
	{
		public GameObject premium = null;
		public GameObject facilityMain = null;
		public GameObject facilitySub = null;
		public GameObject cdp = null;
	}
	[SerializeField]
	private OptionIcon	m_OptionIcon = new OptionIcon();
	
	/// <summary>
	/// Set by SetItem and kept as a reference to the caller's object. SoldOut and CheckDisplayType
	/// write m_displayType back into it, and the caller sees that change. ItemId and every view
	/// builder read it, so SetItem must run first.
	/// </summary>
	private Data m_itemData = null;
	private ItemList m_item;
	private Action<int> m_callBack;
	private STATE m_State = STATE.WAIT;
	private bool m_isNew;
	/// <summary>
	/// Show recomputes this on every call. FacilityDecoApply checks it and skips the deco borders
	/// when it is true.
	/// </summary>
	private bool m_BelongingsFlag = false;//所持品画面ならtrue
	/// <summary>
	/// Slot index passed to Show. FacilityDecoApply puts the arrow border on slot 1 and uses the
	/// narrow 200 width for slots 0 and 3.
	/// </summary>
	private int m_Index = 0;
	/// <summary>
	/// Pack label object created under m_unlockedObject. It is hidden for a sold-out pack and
	/// destroyed when a normal price is shown.
	/// </summary>
	private GameObject m_setOption = null;

	/// <summary>
	/// Z values for the New badge in NewCheck: -5 when the item was passed in as new (or is clamped
	/// for ids 135 and 13), -3 otherwise.
	/// </summary>
	private readonly float NEW_ICON_LIMIT_Z = -5f;
	private readonly float NEW_ICON_DEFAULT_Z = -3f;
	/// <summary>
	/// Sold-out tints. The icon drops to 0.3 grey, and the board and text colours are set alongside
	/// it on every sold-out path, including packs and upgrade tiles.
	/// </summary>
	private readonly Color m_SoldOutColor = new Color(0.3f,0.3f,0.3f,1f);
	private readonly Color m_SoldOutPriceTagColor = new Color(0.34f,0.29f,0.29f,1f);
	private readonly Color m_SoldOutTextColor = new Color(0.9f,0.8f,0.54f,1f);
	private readonly Color m_HoldTagColor = new Color(1f,0.82f,0.21f,1f);
	private readonly Vector2 m_HoldScale = new Vector2(0.7f,0.7f);
	private readonly Vector2 m_CoinScale = new Vector2(0.3f,0.3f);
	private readonly Vector2 m_EventCurrencyScale = new Vector2(0.5f,0.5f);
	/// <summary>
	/// Indexed by digit-1, where digit is the length of the formatted price string, with Mathf.Max
	/// guarding digit 0. A 5-character string reads index 4, giving x = -58.
	/// </summary>
	private readonly Vector3[] m_PricePosition = new Vector3[]{
		new Vector3(-15f,0f,-1f),	// {total,icon}:{3,1}
		new Vector3(-25f,0f,-1f),
		new Vector3(-45f,0f,-1f),
		new Vector3(-58f,0f,-1f),
		new Vector3(-58f,0f,-1f),	// {total,icon}:{7,1}
		new Vector3(-70f,0f,-1f),	// {total,icon}:{8,1}
		new Vector3(-88f,0f,-1f),
		new Vector3(-90f,0f,-1f),	// {total,icon}:{10,1}
		new Vector3(-92f,0f,-1f),
		new Vector3(-94f,0f,-1f),
		new Vector3(-96f,0f,-1f)		// {total,icon}:{12,1}
	};
	/// <summary>
	/// Home position of the player-level badge. The fishing-rank badge also uses it, moved 150 to
	/// the right when both badges are shown.
	/// </summary>
	private readonly Vector3 m_NextUnlockLevelIconDefaultPosition = new Vector3(-73.91907f,-58.66333f,-2f);
	/// <summary>
	/// Indexed directly by digit, not digit-1. A 6-character price reads index 6, the first 220
	/// entry, so the board widens from 200 to 220 at six characters.
	/// </summary>
	private float[] INFORMATION_BOARD_WIDTH = new float[]{
		200f,	200f,	200f,	200f,
		200f,		// 5
		200f,		// 6
		220f,		// 7
		220f,		// 8
		220f,		// 9
		220f,		// 10
		220f,		// 11
		220f,		// 12
	};

	/// <summary>
	/// Layout for one pack price width: board width, currency icon x, and x position, y scale and z
	/// rotation of the strike-through.
	/// </summary>
	private class PackTrans
	{
		public float boardWidth;
		public float iconPosX;
		public float strikePosX;
		public float strikeSizeY;
		public float strikeRotZ;
		public PackTrans(float _bw,float _ipx,float _spx,float _ssy,float _srz)
		{
			boardWidth = _bw;
			iconPosX = _ipx; strikePosX = _spx;
			strikeSizeY = _ssy; strikeRotZ = _srz;
		}
	}
	/// <summary>
	/// Indexed by packedCost-3, where packedCost is the digit count of the shown price plus the
	/// digit count of the summed Ruby value. For example, 500 and 40 give 3+2 = 5, which reads
	/// index 2: board 210, icon x -80.8.
	/// </summary>
	private readonly PackTrans[] ItemPackTransTable = new PackTrans[]{
		new PackTrans(160f,-54f,-11.1f,0.7f,243f),
		new PackTrans(180f,-65.5f,-24.2f,0.7f,243f),
		new PackTrans(210f,-80.8f,-24.2f,0.85f,243f),
		new PackTrans(240f,-90f,-38f,1f,243f),
		new PackTrans(270f,-110f,-35.8f,1.25f,253.7f),
	};
	/// <summary>
	/// Each view builder points this at the collider of the icon currently shown, or sets it to
	/// null for a locked item. It is enabled only while the tile should react to taps, and
	/// ItemCollider exposes it.
	/// </summary>
	private BoxCollider m_itemCollider = null;
	public BoxCollider ItemCollider{get{return m_itemCollider;}}
	
	/// <summary>
	/// The global item table. CatOptionIconCheck indexes it with (int)item, so every ItemList value
	/// passed there must be a valid index.
	/// </summary>
	private ItemListParam.InnerClass[] m_ItemListParam
	{
		get
		{
			return GameController.sInstance.m_ItemList.Param;
		}
	}

	/// <summary>
	/// Throws until SetItem has stored a Data, and again after Destroy clears it.
	/// </summary>
	public int ItemId
	{
		get
		{
			return m_itemData.m_itemId;
		}
	}

	/// <summary>
	/// 更新
	/// </summary>
	private void Update()
	{
		// Per-frame loader. Each state does its work and at most one state change per frame, so a
		// tile needs several frames to go from INIT_WAIT to READY.
		switch( m_State ){
		case STATE.WAIT:
			break;
		case STATE.INIT_WAIT:
			// An item id of -1 keeps the tile in INIT_WAIT, and no sprites are requested for it.
			if( m_itemData.m_itemId != -1 ){
				SpriteLoad();
				m_State = STATE.LOADING;
			}
			break;
		case STATE.LOADING:
			// StateLoading stays here until every active sprite has loaded and blitted.
			StateLoading();
			break;
		case STATE.VISIBLE:
			StateVisible();
			break;
		case STATE.READY:
			break;
		}

		// オプションのデコパーツがあれば、ロードできた時点で表示
		if( m_FacilityDecoOption != null && m_FacilityDecoOption.activeInHierarchy && m_FacilityDecoOptionIcon.IsLoadComplete() ){
			// The deco option icon is not part of the state machine. CatOptionIconCheck starts its
			// load with the renderer off, and this check, run every frame whatever m_State is,
			// turns the renderer on once loading and blitting both report complete.
			if( DynamicAtlas.DynamicSpriteManager.NotifyBlitComplete( m_FacilityDecoOptionIcon ) ){
				m_FacilityDecoOptionIcon.GetComponent<Renderer>().enabled = true;
			}
		}
	}

	/// <summary>
	/// アイテムを設置(商品棚)
	/// <remarks>表示タイプを変更する際は売り切れチェックもしてください<br/>
	/// 売り切れ時に呼び出す場合はSoldOut関数を呼ぶこと</remarks>
	/// </summary>
	/// <param name="itemData"></param>
	public void SetItem(Data itemData, bool isNewItem, Action<int> callBack)
	{
		// The Data is stored by reference, so CheckDisplayType and SoldOut change the caller's
		// record as well.
		m_itemData = itemData;
		m_callBack = callBack;
		m_isNew = isNewItem;

		// Runs before the switch because it can turn SOLD_OUT into SHOP_LOCKED, which changes
		// which view is built.
		CheckDisplayType();

		// Tiles are reused, so all view roots from the last item are hidden before one view is
		// rebuilt.
		HideAllItem();
		switch( m_itemData.m_displayType ){
		case DisplayType.SHOP_LOCKED:
			// Item ids 39 and 2371 always use their upgrade tiles in the locked, unlocked and
			// sold-out cases. Those tiles work out their own sold-out state from shop level or
			// ship level. SHOP_IN_BOX has no such exception.
			if (m_itemData.m_itemId == 39)
			{
				SetExtendShopItemView();
			}
			else if (m_itemData.m_itemId == 2371)
			{
				SetExtendCruiseShipItemView();
			}
			else
			{
				SetLockedItemView();
			}
			break;
		case DisplayType.SHOP_UNLOCKED:
			if (m_itemData.m_itemId == 39)
			{
				SetExtendShopItemView();
			}
			else if (m_itemData.m_itemId == 2371)
			{
				SetExtendCruiseShipItemView();
			}
			else
			{
				SetUnlockedItemView();
			}
			break;
		case DisplayType.SOLD_OUT:
			if (m_itemData.m_itemId == 39)
			{
				SetExtendShopItemView();
			}
			else if (m_itemData.m_itemId == 2371)
			{
				SetExtendCruiseShipItemView();
			}
			else
			{
				SetSoldOutItemView();
			}
			break;
		case DisplayType.SHOP_IN_BOX:
			// Used for items the player holds in the box. The price board shows a count instead of
			// a price.
			SetInBoxItemView();
			break;
		}
		
		gameObject.SetActive(true);
		
		// Sets the async, no-autoload flags again on every sprite. The actual load request waits
		// for Update in INIT_WAIT.
		InitSprite();

		// 建築物チェック用にIDからアイテム名をセットする処理を追加　※本来は外したいが、プレハブが作られているので仕方なく・・・。
		if(DebugFunction.m_LogClothBuildingID)
		EventFunction.AddItemObjEnumLogLabel(this.gameObject, (ItemList)m_itemData.m_itemId);
	}

	/// <summary>
	/// 破棄
	/// </summary>
	public void Destroy()
	{
		// Clears the data before destroying the object, so ItemId and the views stop working on
		// this instance. DestroyObject is Unity's deferred destroy, so the object is removed at
		// the end of the frame.
		m_itemData = null;
		
		DestroyObject(gameObject);
	}
	
	/// <summary>
	/// 表示
	/// </summary>
	public void Show(ShopShelfController controller, int index)
	{
		gameObject.SetActive(true);
		m_BelongingsFlag = false;
		// The flag stays false for a null controller. It becomes true only when the controller's
		// GameObject name is exactly "DetailShelfController". FacilityDecoApply reads it while
		// SetItem runs, so Show must come before SetItem for the flag to affect the borders.
		if (controller != null && controller.name.Equals("DetailShelfController")) {
			m_BelongingsFlag = true;
		}

		// Read later by FacilityDecoApply, so the index also matters only if it is set before the
		// view is built.
		m_Index = index;
	}

	/// <summary>
	/// 非表示
	/// </summary>
	public void Hide()
	{
		// Init cancels pending loads and sets INIT_WAIT, but Update does not run while the object
		// is inactive. Loading starts again only when the tile is reactivated.
		Init();
		gameObject.SetActive(false);
	}

	/// <summary>
	/// ボタンリリース
	/// </summary>
	public void ButtonReleased(ButtonManager iButton)
	{
		// The callback is optional and receives the item id. The tutorial is notified either way,
		// using the button name and the ItemList name of the id, so iButton must not be null.
		if (m_callBack != null) {
			m_callBack( m_itemData.m_itemId );
		}

		// チュートリアル様
		TutorialController.OnShopButtonReleased(iButton.name, ((ItemList)m_itemData.m_itemId).ToString());
	}

	/// <summary>
	/// アイテムを全て非表示にする
	/// </summary>
	private void HideAllItem()
	{
		// Hides both view roots, any upgrade tiles created so far, and the three deco borders. The
		// borders and cached tiles are null-checked, but the two roots must be assigned.
		m_lockedObject.SetActive(false);
		m_unlockedObject.SetActive(false);
		if (m_CachedExtendShopIcon != null)
		{
			m_CachedExtendShopIcon.gameObject.SetActive(false);
		}
		if (m_CachedExtendCruiseShipIcon != null)
		{
			m_CachedExtendCruiseShipIcon.gameObject.SetActive(false);
		}
		if (m_FacilityDecoMainBorder != null)
		{
			m_FacilityDecoMainBorder.gameObject.SetActive(false);
		}
		if (m_FacilityDecoSubBorder != null)
		{
			m_FacilityDecoSubBorder.gameObject.SetActive(false);
		}
		if (m_FacilityDecoSubArrowBorder != null)
		{
			m_FacilityDecoSubArrowBorder.gameObject.SetActive(false);
		}
	}

	/// <summary>
	/// ロックされているアイテムの表示
	/// </summary>
	private void SetLockedItemView()
	{
		// Locked view: only m_lockedObject is shown, with the item sprite scaled to fit and
		// unlock-level badges. m_itemCollider is set to null, so the caller gets no collider for a
		// locked item.
		m_lockedObject.SetActive(true);
		
		m_lockedItemIcon.loadAsync = true;
		m_lockedItemIcon.dynamicAtlasAutoLoad = false;

		// Init cancels any load already queued on these sprites, so it runs before the new sprite
		// is assigned and does not cancel it.
		Init();
		ItemList item = (ItemList)m_itemData.m_itemId;
		SpriteUtility.SetItemSprite3( m_lockedItemIcon, item, ItemMaterialType.Default );
		//反映色,ガチャ反映色
		GameController.ColorVariationDeco( (ItemList)ItemId, m_lockedItemIcon );

		// アイコンの大きさ調整
		float lower = 0f;
		float factor = 0f;
		// Picks the larger side (width wins on a tie) and scales it to 120 units. For example,
		// width 60 and height 40 give lower = 60 and factor 2.
		if( (m_lockedItemIcon.width - m_lockedItemIcon.height) < 0f ){
			lower = m_lockedItemIcon.height;
		} else {
			lower = m_lockedItemIcon.width;
		}
		// A sprite with no size would make the factor infinite. Using 1 gives a factor of 120.
		if( lower == 0f ) lower = 1f;	// ゼロ除算対策
		factor = 120f/lower;
		m_lockedItemIcon.scale = new Vector2(factor,factor);
		// アイコンの位置
		switch( item ){
		// The mission board gets a 16-unit upward offset. Every other item's offset is reset to
		// zero, so a reused tile does not keep the previous offset.
		case ItemList.MISSIONBOARD:
			m_lockedItemIcon.offset = new Vector2(0f,16f);
			break;
		default:
			m_lockedItemIcon.offset = Vector2.zero;
			break;
		}
		
		// レア度枠なし
		m_itemCollider = null;

		// レベパズレベル
		int iLevelPazu = m_itemData.m_unlockLevel;
		int iSuisanLevel = m_itemData.m_unlockFishingLevel;

		// Both badges need a child named "NextUnlockLevelText" with a TextMeshHelper. The text is
		// written even when the badge is hidden below.
		TextMeshHelper tmh = m_NextUnlockLevelIcon.transform.FindChild( "NextUnlockLevelText" ).gameObject.GetComponent<TextMeshHelper>();
		tmh.SetText( iLevelPazu.ToString() );

		TextMeshHelper tmh2 = m_NextUnlockFishingLevelIcon.transform.FindChild( "NextUnlockLevelText" ).gameObject.GetComponent<TextMeshHelper>();
		tmh2.SetText( iSuisanLevel.ToString() );

		// A badge is shown only for a positive requirement, so 0 hides it.
		if ( m_itemData.m_unlockLevel > 0 ) {
			m_NextUnlockLevelIcon.gameObject.SetActive( true );
		}
		else {
			m_NextUnlockLevelIcon.gameObject.SetActive( false );
		}

		if ( m_itemData.m_unlockFishingLevel > 0 ) {
			m_NextUnlockFishingLevelIcon.gameObject.SetActive( true );
		}
		else {
			m_NextUnlockFishingLevelIcon.gameObject.SetActive( false );
		}

		Vector3 pos;
		// When both badges are shown, the fishing badge moves 150 to the right so the two do not
		// overlap. For example, x -73.9 becomes 76.08. Otherwise the fishing badge takes the home
		// position.
		if ( m_itemData.m_unlockLevel > 0 && m_itemData.m_unlockFishingLevel > 0 ) {
			// 漁業ランクも解放レベルも持っている
			pos = m_NextUnlockLevelIconDefaultPosition + ( Vector3.right * 150f );
		}
		else {
			pos = m_NextUnlockLevelIconDefaultPosition;
		}
		m_NextUnlockFishingLevelIcon.gameObject.transform.localPosition = pos;
	}
	
	/// <summary>
	/// アンロックされているアイテムの表示
	/// </summary>
	private void SetUnlockedItemView()
	{
		// Unlocked view: full-colour icon, tappable collider, option badges, deco borders, set
		// labels, price board and New badge.
		m_unlockedObject.SetActive(true);
		m_unlockedItemIcon.gameObject.SetActive(true);
		m_HoldIcon.SetActive(false);
		m_InformationBoard.gameObject.SetActive(true);
		m_InformationIcon.gameObject.SetActive(true);
		m_InformationText.gameObject.SetActive(true);
		m_SoldOutText.gameObject.SetActive(false);
		m_TenSetText.gameObject.SetActive(false);
		m_FourSetText.gameObject.SetActive(false);

		// Clears and then sets the combination and flag badges for this item. SHOP_UNLOCKED is the
		// only display type that allows the short-building badge.
		CatOptionIconCheck((ItemList)ItemId,DisplayType.SHOP_UNLOCKED);

		if (m_CachedExtendShopIcon != null)
		{
			m_CachedExtendShopIcon.gameObject.SetActive(false);
		}
		if (m_CachedExtendCruiseShipIcon != null)
		{
			m_CachedExtendCruiseShipIcon.gameObject.SetActive(false);
		}
		
		// オプションアイコンの表示
		foreach( exSprite icon in m_ItemIconOptions ){
			icon.gameObject.SetActive(true);
		}
		
		m_unlockedItemIcon.loadAsync = true;
		m_unlockedItemIcon.dynamicAtlasAutoLoad = false;
		
		Init();
		ItemList item = (ItemList)m_itemData.m_itemId;
		if( item == ItemList.MIKOSHI ) {
			m_unlockedItemIcon.useTextureOffset = false;
		} else {
			m_unlockedItemIcon.useTextureOffset = true;
		}
		SpriteUtility.SetItemSprite3( m_unlockedItemIcon, item, ItemMaterialType.Default );
		// The icon must carry a BoxCollider, because it is dereferenced without a check. It is
		// enabled so the tile reacts to taps.
		m_itemCollider = m_unlockedItemIcon.GetComponent<BoxCollider>();
		m_itemCollider.enabled = true;
		// コライダーの大きさを与えるオブジェクトのクリッピングを解除
		exCollisionHelper exColHelper = m_unlockedItemIcon.GetComponent<exCollisionHelper>();
		// If the helper is present, it resizes the collider to the sprite.
		if( exColHelper != null ){
			exColHelper.autoResizeCollision = true;
		}

		// 価格板
		m_InformationBoard.color = Color.white;
		// アイテムアイコン
		m_unlockedItemIcon.color = Color.white;
		//反映色,ガチャ反映色
		GameController.ColorVariationDeco( (ItemList)ItemId, m_unlockedItemIcon );

		// アイコン画像の調整
		m_unlockedItemIcon.useTextureOffset = true;
		// Scale and offset come from ShopIconHelper. The position is set afterwards by
		// SetItemIconPositionAndShadow, which overwrites the icon's localPosition.
		m_unlockedItemIcon.scale = ShopIconHelper.GetItemIconScale(item,m_unlockedItemIcon);
		m_unlockedItemIcon.offset = ShopIconHelper.GetItemIconOffset(item);
		SetItemIconPositionAndShadow( item, m_unlockedItemIcon.gameObject );

		// 建物デコレーションアイコンの処理
		FacilityDecoApply( item );

		// 4点セット
		if( m_itemData.m_itemId == 13 && !ForceDispositionManager.IsEnded ){
			m_FourSetText.gameObject.SetActive(true);
			m_FourSetText.SetText( "4"+GameString.GetString("SHOP_THE_NUMBER") );
		}
		if( m_itemData.m_itemId == 231 || m_itemData.m_itemId == 232 ){
			m_TenSetText.gameObject.SetActive(true);
		}
		
		// オプションアイコン
		ShopIconHelper.ItemIconOptionCheck(m_ItemIconOptions,m_unlockedItemIcon,item, this);

		// 価格
		ItemListParam.InnerClass param = GameController.GetItemParam((ItemList)m_itemData.m_itemId);
		// CDP_MAIN items show the total price from CustomDecoPartsUtil with no cat-coin amount.
		// Every other item shows the prices from Data. GetItemParam must return non-null here.
		if (param.ShopType == ShopType.CDP_MAIN) {
			this.SetInformationView ((int)CustomDecoPartsUtil.GetTotalPrice (param.ObjectName), 0);
		} else {
			this.SetInformationView (m_itemData.m_price, m_itemData.m_catCoinPrice);
		}

		// Newアイコン
		NewCheck();
	}

	/// <summary>
	/// Public way to switch a shown tile to sold out. It hides everything, writes SOLD_OUT into the
	/// shared Data and rebuilds. Unlike SetItem, it does not send ids 39 and 2371 to their upgrade
	/// tiles.
	/// </summary>
	public void SoldOut(){
		HideAllItem();
		m_itemData.m_displayType = DisplayType.SOLD_OUT;
		SetSoldOutItemView();
	}

	/// <summary>
	/// 売り切れ状態の表示
	/// </summary>
	private void SetSoldOutItemView()
	{
		// Sold-out view: the icon is darkened, the price is replaced by sold-out text, and the
		// collider is normally disabled.
		ItemList item = (ItemList)m_itemData.m_itemId;

		m_unlockedObject.SetActive(true);
		m_unlockedItemIcon.gameObject.SetActive(true);
		m_HoldIcon.SetActive(false);
		m_InformationBoard.gameObject.SetActive(true);
		m_InformationIcon.gameObject.SetActive(false);
		m_InformationText.gameObject.SetActive(false);
		m_subPriceIcon.gameObject.SetActive(false);
		m_subPriceText.gameObject.SetActive(false);
		m_SoldOutText.gameObject.SetActive(true);
		m_TenSetText.gameObject.SetActive(false);
		m_FourSetText.gameObject.SetActive(false);
		CatOptionIconAllOFF();
		CatOptionIconCheck(item,DisplayType.SOLD_OUT);

		if (m_CachedExtendShopIcon != null)
		{
			m_CachedExtendShopIcon.gameObject.SetActive(false);
		}
		if (m_CachedExtendCruiseShipIcon != null)
		{
			m_CachedExtendCruiseShipIcon.gameObject.SetActive(false);
		}
		
		// オプションアイコンの非表示
		for( int i = 0; i < m_ItemIconOptions.Length; ++ i ){
			// Option sprites stop loading and their renderers are switched off.
			m_ItemIconOptions[i].CancelLoad();
			m_ItemIconOptions[i].GetComponent<Renderer>().enabled = false;
		}

		m_unlockedItemIcon.loadAsync = true;
		m_unlockedItemIcon.dynamicAtlasAutoLoad = false;

		Init();
		SpriteUtility.SetItemSprite3( m_unlockedItemIcon, item, ItemMaterialType.Default );
		
		// アイコン画像の調整
		m_unlockedItemIcon.useTextureOffset = true;
		m_unlockedItemIcon.scale = ShopIconHelper.GetItemIconScale( item, m_unlockedItemIcon );
		m_unlockedItemIcon.offset = ShopIconHelper.GetItemIconOffset(item);
		SetItemIconPositionAndShadow( item, m_unlockedItemIcon.gameObject );

		// 建物デコレーションアイコンの処理
		FacilityDecoApply( item );

		// 価格板
		m_InformationBoard.color = m_SoldOutPriceTagColor;
		// アイテムアイコン
		m_unlockedItemIcon.color = m_SoldOutColor;
		// 売り切れテキスト
		m_SoldOutText.Color = m_SoldOutTextColor;
		// DRARIVAN uses a wider 220 board and the "SHOP_SEARCHFOR" text instead of the sold-out
		// text.
		if( item == ItemList.DRARIVAN ){
			m_InformationBoard.width = 220f;
			m_SoldOutText.SetTextByKeyString("SHOP_SEARCHFOR", true);
		} else {
			m_InformationBoard.width = 200f;
			m_SoldOutText.SetTextByKeyString("SHOP_SOLDOUT", true);
		}

		// 売り切れ
		ItemListParam.InnerClass param = GameController.GetItemParam(item);
		// A sold-out item normally cannot be tapped. The exception is PRODUCT_MAIN items: their
		// icon goes back to white and their collider is re-enabled, so they stay selectable.
		if( param != null ){
			m_itemCollider = m_unlockedItemIcon.GetComponent<BoxCollider>();
			if( m_itemCollider != null ){
				m_itemCollider.enabled = false;
			}

			// 建物デコ
			if( param.ShopType == ShopType.PRODUCT_MAIN ){
				// 価格は消えてほしくないよ
				m_unlockedItemIcon.color = Color.white;

				if( m_itemCollider != null ){
					m_itemCollider.enabled = true;
				}
			}
		}
		else {
			m_itemCollider = m_unlockedItemIcon.GetComponent<BoxCollider>();
			if( m_itemCollider != null ){
				m_itemCollider.enabled = false;
			}
		}
		
		// New判定解除
		PlayerController.RemoveNewShopItemList( item );
		NewCheck();
	}

	/// <summary>
	/// 缶詰表示
	/// </summary>
	private void SetInBoxItemView()
	{
		// In-box view: the hold icon is on, and the board shows how many of the item the player
		// holds. SetInformationView reads SHOP_IN_BOX and uses the hold sprite and yellow board.
		m_unlockedObject.SetActive(true);
		m_unlockedItemIcon.gameObject.SetActive(true);
		m_HoldIcon.SetActive(true);
		m_InformationBoard.gameObject.SetActive(true);
		m_InformationIcon.gameObject.SetActive(true);
		m_InformationText.gameObject.SetActive(true);
		m_subPriceIcon.gameObject.SetActive(false);
		m_subPriceText.gameObject.SetActive(false);
		m_SoldOutText.gameObject.SetActive(false);
		m_TenSetText.gameObject.SetActive(false);
		m_FourSetText.gameObject.SetActive(false);

		CatOptionIconAllOFF();
		// The short-building badge needs SHOP_UNLOCKED, so it never appears in this view.
		CatOptionIconCheck((ItemList)ItemId, DisplayType.SHOP_IN_BOX);

		if (m_CachedExtendShopIcon != null)
		{
			m_CachedExtendShopIcon.gameObject.SetActive(false);
		}
		if (m_CachedExtendCruiseShipIcon != null)
		{
			m_CachedExtendCruiseShipIcon.gameObject.SetActive(false);
		}
		
		// オプションアイコンの表示
		foreach( exSprite icon in m_ItemIconOptions ){
			icon.gameObject.SetActive(true);
		}
		
		m_unlockedItemIcon.loadAsync = true;
		m_unlockedItemIcon.dynamicAtlasAutoLoad = false;

		Init();
		ItemList item = (ItemList)m_itemData.m_itemId;
		SpriteUtility.SetItemSprite3( m_unlockedItemIcon, item, ItemMaterialType.Default );
		if( item == ItemList.MIKOSHI ) {
			m_unlockedItemIcon.useTextureOffset = false;
		} else {
			m_unlockedItemIcon.useTextureOffset = true;
		}
		m_itemCollider = m_unlockedItemIcon.GetComponent<BoxCollider>();
		m_itemCollider.enabled = true;
		// コライダーの大きさを与えるオブジェクトのクリッピングを解除
		exCollisionHelper exColHelper = m_unlockedItemIcon.GetComponent<exCollisionHelper>();
		if( exColHelper != null ){
			exColHelper.autoResizeCollision = true;
		}

		// 価格板
		m_InformationBoard.color = Color.white;
		// アイテムアイコン
		m_unlockedItemIcon.color = Color.white;
		//反映色,ガチャ反映色
		GameController.ColorVariationDeco( (ItemList)ItemId, m_unlockedItemIcon );

		// アイコン画像の調整
		m_unlockedItemIcon.useTextureOffset = true;
		m_unlockedItemIcon.scale = ShopIconHelper.GetItemIconScale(item,m_unlockedItemIcon);
		m_unlockedItemIcon.offset = ShopIconHelper.GetItemIconOffset(item);
		SetItemIconPositionAndShadow( item, m_unlockedItemIcon.gameObject );

		// 建物デコレーションアイコンの処理
		FacilityDecoApply( item );
		
		// オプションアイコン
		ShopIconHelper.ItemIconOptionCheck(m_ItemIconOptions,m_unlockedItemIcon,item, this);
		
		// 価格
		if( GameController.GetItemParam(item).ShopType == ShopType.CDP_MAIN ){
			// CDP_MAIN items show the shop item count from CustomDecoPartsUtil. Other items show
			// PlayerController's box count, passed as the money amount.
			this.SetInformationView((int)CustomDecoPartsUtil.GetShopItemCount(item), 0);
		} else {
			this.SetInformationView( PlayerController.GetCountInBox(item), 0 );			
		}

		// Newアイコン
		NewCheck();
	}

	// 増築した小屋の表示
	private void SetExtendShopItemView() {
		// Shop-upgrade tile. The prefab copy is created once, placed as a child at z -1 and scale
		// 1, and its button is pointed at this object so taps reach ButtonReleased.
		if (m_ExtendShopIcon == null)
		{
			// 小屋拡張
			GameObject obj = (GameObject)GameObject.Instantiate (m_ExtendShopIconPrefab.gameObject) as GameObject;
			obj.transform.parent = this.transform;
			obj.transform.localPosition = new Vector3 (0.0f, 0.0f, -1.0f);
			obj.transform.localScale = new Vector3 (1.0f, 1.0f, 1.0f);
			m_CachedExtendShopIcon = obj.GetComponent<ExtendShopIconManager>();
			m_ExtendShopIcon = obj.GetComponent<exSprite>();

			// ItemShelfの子孫にはButtonをつける事ができないため、追加する必要あり
			ButtonManager iButton = obj.GetComponent<ButtonManager>();
			iButton.CallBackClass = this.gameObject;
		}
		m_CachedExtendShopIcon.gameObject.SetActive(true);
		
		m_unlockedObject.SetActive(true);
		m_unlockedItemIcon.gameObject.SetActive(false);
		m_HoldIcon.SetActive(false);
		m_InformationBoard.gameObject.SetActive(true);
		m_TenSetText.gameObject.SetActive(false);
		m_FourSetText.gameObject.SetActive(false);
		
		CatOptionIconAllOFF();

		// UISet on the tile's own manager runs on every rebuild, including the first.
		m_CachedExtendShopIcon.UISet();

		int iShopLevel;
		iShopLevel = ShopLevelController.GetShopLevel();
		// From shop level 4, the upgrade tile is shown as sold out, using the same tints and text
		// as sold-out items, and its collider is disabled. Below 4, it shows the Data prices and
		// can be tapped.
		if ( iShopLevel >= 4) {
			m_InformationIcon.gameObject.SetActive(false);
			m_InformationText.gameObject.SetActive(false);
			m_subPriceIcon.gameObject.SetActive(false);
			m_subPriceText.gameObject.SetActive(false);
			m_SoldOutText.gameObject.SetActive(true);
			
			m_ExtendShopIcon.color = m_SoldOutColor;
			m_InformationBoard.color = m_SoldOutPriceTagColor;
			m_SoldOutText.Color = m_SoldOutTextColor;
			m_itemCollider = m_CachedExtendShopIcon.gameObject.GetComponent<BoxCollider>();
			m_itemCollider.enabled = false;
			
			m_InformationBoard.width = 200f;
			m_SoldOutText.SetTextByKeyString( "SHOP_SOLDOUT", true );
		}else{
			m_InformationIcon.gameObject.SetActive(true);
			m_InformationText.gameObject.SetActive(true);
			m_subPriceIcon.gameObject.SetActive(false);
			m_subPriceText.gameObject.SetActive(false);
			m_SoldOutText.gameObject.SetActive(false);
			
			m_ExtendShopIcon.color = Color.white;
			m_InformationBoard.color = Color.white;
			m_itemCollider = m_CachedExtendShopIcon.gameObject.GetComponent<BoxCollider>();
			m_itemCollider.enabled = true;

			SetInformationView( m_itemData.m_price, m_itemData.m_catCoinPrice );
		}
	}

	private void SetExtendCruiseShipItemView()
	{
		// Cruise-ship tile. It is created on the same lazy pattern as the shop upgrade tile, with
		// its own cached manager and sprite.
		if (m_ExtendCruiseShipIcon == null)
		{
			// 船
			GameObject obj = (GameObject)GameObject.Instantiate (m_ExtendCruiseShipIconPrefab.gameObject) as GameObject;
			obj.transform.parent = this.transform;
			obj.transform.localPosition = new Vector3 (0.0f, 0.0f, -1.0f);
			obj.transform.localScale = new Vector3 (1.0f, 1.0f, 1.0f);
			m_CachedExtendCruiseShipIcon = obj.GetComponent<ExtendCruiseShipIconManager>();
			m_ExtendCruiseShipIcon = obj.GetComponent<exSprite>();
			
			// ItemShelfの子孫にはButtonをつける事ができないため、追加する必要あり
			ButtonManager iButton = obj.GetComponent<ButtonManager>();
			iButton.CallBackClass = this.gameObject;
		}
		m_CachedExtendCruiseShipIcon.gameObject.SetActive(true);
		
		m_unlockedObject.SetActive(true);
		m_unlockedItemIcon.gameObject.SetActive(false);
		m_HoldIcon.SetActive(false);
		m_InformationBoard.gameObject.SetActive(true);
		m_TenSetText.gameObject.SetActive(false);
		m_FourSetText.gameObject.SetActive(false);
		
		CatOptionIconAllOFF();

		m_CachedExtendCruiseShipIcon.UISet();
		
		CruiseShipInfo.KIND level = MapController.GetCruiseShipLevel(0);
		// At the ship's last level (MAX) the ship item is shown as sold out and cannot be tapped.
		if ( level >= CruiseShipInfo.KIND.MAX ) {
			m_InformationIcon.gameObject.SetActive(false);
			m_InformationText.gameObject.SetActive(false);
			m_subPriceIcon.gameObject.SetActive(false);
			m_subPriceText.gameObject.SetActive(false);
			m_SoldOutText.gameObject.SetActive(true);
			
			m_ExtendCruiseShipIcon.color = m_SoldOutColor;
			m_InformationBoard.color = m_SoldOutPriceTagColor;
			m_SoldOutText.Color = m_SoldOutTextColor;
			m_itemCollider = m_CachedExtendCruiseShipIcon.gameObject.GetComponent<BoxCollider>();
			m_itemCollider.enabled = false;
			
			m_InformationBoard.width = 200f;
			m_SoldOutText.SetTextByKeyString( "SHOP_SOLDOUT", true );
		}else{
			m_InformationIcon.gameObject.SetActive(true);
			m_InformationText.gameObject.SetActive(true);
			m_subPriceIcon.gameObject.SetActive(false);
			m_subPriceText.gameObject.SetActive(false);
			m_SoldOutText.gameObject.SetActive(false);
			
			m_ExtendCruiseShipIcon.color = Color.white;
			m_InformationBoard.color = Color.white;
			m_itemCollider = m_CachedExtendCruiseShipIcon.gameObject.GetComponent<BoxCollider>();
			m_itemCollider.enabled = true;

			// A positive m_price is passed together with the cat-coin price. Otherwise the
			// cat-coin price is passed as the only amount.
			if (0 < m_itemData.m_price)
			{
				SetInformationView( m_itemData.m_price, m_itemData.m_catCoinPrice );
			}else{
				SetInformationView( m_itemData.m_catCoinPrice, 0 );
			}
		}
	}

	/// <summary>
	/// 価格表示UIアップデート
	/// <remarks>レベル制ショップ解放時に使います</remarks>
	/// </summary>
	public void UpdateInfomationView()
	{
		// Rebuilds the price board from the stored Data, so SetItem must have run.
		this.SetInformationView( m_itemData.m_price, m_itemData.m_catCoinPrice );
	}
	
	/// <summary>
	/// 価格表示
	/// </summary>
	private void SetInformationView(int money,int catCoin)
	{
		// 表示する値を決める
		int showPrice=0,showSubPrice=0,digit=0;
		// The shown amount is money if positive, else catCoin if positive, else 0. digit is the
		// length of the formatted string (0 when nothing is positive), and it drives the width and
		// position tables. For example, money 0 and catCoin 150 show 150.
		if( 0<money ){ showPrice=money; digit=Util.Number2StringComma(money).Length; }
		else if( 0<catCoin ){ showPrice=catCoin; digit=Util.Number2StringComma(catCoin).Length; }

		exAtlas atl = UIController.sInstance.m_UIAtlas;
		m_InformationIcon.enabled = true;

		// Reset on every call, because the owned-pack path turns this text to the sold-out colour.
		m_InformationText.Color = new Color(72f/255f,11f/255f,11f/255f);
		// 預かり中の場合
		// 値段枠をフレーム指定
		if( m_itemData.m_displayType == DisplayType.SHOP_IN_BOX ){
			m_InformationIcon.scale = m_HoldScale;
			m_InformationIcon.SetSprite( atl,atl.GetIndexByName("shop_icon_5") );
			m_InformationBoard.color = m_HoldTagColor;
		}else{
			// 通常
		    m_InformationIcon.scale = m_CoinScale;
		    m_InformationBoard.color = Color.white;

		    // Exactly one bit: COIN, RUBY or CATCOIN choose the icon, and any other single type
		    // goes to EventFunction. Two bits: the main icon is Coin before Ruby, and the sub icon
		    // is NyanCoin or set by EventFunction. Zero or three or more bits leave both icons as
		    // they were.
		    int iCountType = Util.GetBitCount((int)m_itemData.m_purchaseType ); // 購入方法の Bitの数を計算

			if ( iCountType == 1 ) {
		    if ( m_itemData.m_purchaseType == ShopPurchaseType.COIN ) {
		        m_InformationIcon.SetSprite( atl, atl.GetIndexByName( "Coin" ) );
		    }
		    else if ( m_itemData.m_purchaseType == ShopPurchaseType.RUBY ) {
		        m_InformationIcon.SetSprite( atl, atl.GetIndexByName( "Ruby" ) );
		    }
		    else if ( m_itemData.m_purchaseType == ShopPurchaseType.CATCOIN ) {
		        m_InformationIcon.SetSprite( atl, atl.GetIndexByName( "NyanCoin" ) );
			    }
			else {
				EventFunction.SetShopItemArgument1Kind( m_itemData, m_InformationIcon );
			}
			m_subPriceIcon.gameObject.SetActive(false);
		   }else if ( iCountType == 2 ) {
				if( (m_itemData.m_purchaseType & ShopPurchaseType.COIN) == ShopPurchaseType.COIN ){
					m_InformationIcon.SetSprite( atl, atl.GetIndexByName( "Coin" ) );
				}else if( (m_itemData.m_purchaseType & ShopPurchaseType.RUBY) == ShopPurchaseType.RUBY ){
					m_InformationIcon.SetSprite( atl, atl.GetIndexByName( "Ruby" ) );
				}
				if( (m_itemData.m_purchaseType & ShopPurchaseType.CATCOIN) == ShopPurchaseType.CATCOIN ){
					m_subPriceIcon.gameObject.SetActive(true);
					m_subPriceIcon.SetSprite( atl, atl.GetIndexByName( "NyanCoin" ) );
				} else {
					EventFunction.SetShopItemArgument2Kind( m_itemData, m_subPriceIcon );
				}
			}
		}
		
		// アイテムパックなら画像固定
		ItemListParam.InnerClass param = GameController.GetItemParam((ItemList)m_itemData.m_itemId);
		// Item packs: totalRuby adds Ruby price × count for up to five materials and skips NONE
		// slots. For example, 2×10 plus 4×5 gives 40.
		if( param.ShopType == ShopType.ITEMPACK ){
			List<ItemList> matList = new List<ItemList>();
			
			int totalRuby = 0;
			if( param.Material_0 != ItemList.NONE ){ totalRuby += GetRubyPrice(param.Material_0) * param.MaterialCount_0; matList.Add(param.Material_0); }
			if( param.Material_1 != ItemList.NONE ){ totalRuby += GetRubyPrice(param.Material_1) * param.MaterialCount_1; matList.Add(param.Material_1); }
			if( param.Material_2 != ItemList.NONE ){ totalRuby += GetRubyPrice(param.Material_2) * param.MaterialCount_2; matList.Add(param.Material_2); }
			if( param.Material_3 != ItemList.NONE ){ totalRuby += GetRubyPrice(param.Material_3) * param.MaterialCount_3; matList.Add(param.Material_3); }
			if( param.Material_4 != ItemList.NONE ){ totalRuby += GetRubyPrice(param.Material_4) * param.MaterialCount_4; matList.Add(param.Material_4); }
			
			// A pack counts as owned if any PRODUCT_MAIN material is in the box or already placed
			// as a facility deco.
			bool isAlreadOwnedSomething = false;
			foreach( ItemList item in matList ){
				ItemListParam.InnerClass itemParam = GameController.GetItemParam(item);
				if( itemParam.ShopType == ShopType.PRODUCT_MAIN ){
					if( PlayerController.GetCountInBox(item) > 0 || GameController.GetFacilityDecoMainCount(item) > 0 ){
						isAlreadOwnedSomething = true;
					}
				}
			}
			
			// パックのコストチェック
			int packedCost = showPrice.ToString().Length + totalRuby.ToString().Length;
			if( packedCost <= 2 || packedCost >= (7+1) ){ // 3 <= packedCost <= 7まで
				Debug.LogError("Item Pack Price Digit [" + packedCost + "] is not Support.(3<=Digit<=7)");
			}
			PackTrans packEntry = ItemPackTransTable[packedCost-3];
			
			// An owned pack takes the sold-out look: fixed icon x -84, width 200, sold-out text in
			// the price field, collider disabled, and the pack label hidden.
			if( isAlreadOwnedSomething == true ){
				// SoldOut表記
				// セットオプションを初期化
				if( m_setOption != null ) m_setOption.SetActive( false );
				
				m_InformationIcon.enabled = false;
				m_InformationIcon.transform.localPosition = new Vector3(-84f,0f,-1f);
				m_InformationBoard.color = m_SoldOutPriceTagColor;
				m_unlockedItemIcon.color = m_SoldOutColor;
				m_InformationText.Color = m_SoldOutTextColor;
				m_InformationBoard.width = 200f;
				
				m_InformationText.SetTextByKeyString( "SHOP_SOLDOUT", true );
				m_itemCollider = m_unlockedItemIcon.GetComponent<BoxCollider>();
				if( m_itemCollider != null ){
					m_itemCollider.enabled = false;
				}
			} else {
				// 在庫を持っていないなら
				string coinStr = Util.Number2StringComma(showPrice);
				string nyanCoinCost = Util.Number2StringComma(totalRuby);
				m_InformationText.SetText( string.Format( GameString.GetString("ITEM_PACK_PRICE"), nyanCoinCost, coinStr ) );
				m_InformationBoard.width = packEntry.boardWidth;
				
				// 売切れ解除
				m_InformationIcon.enabled = true;
				m_unlockedItemIcon.color = Color.white;	// 黒塗りを解除
				
				// パックの証明コラ画像
				if( m_setOption == null ){
					m_setOption = (GameObject)Instantiate(m_setOptionPrefab);
					m_setOption.transform.parent = m_unlockedObject.transform;
					m_setOption.transform.localPosition = Vector3.zero;
					m_setOption.transform.localScale = Vector3.one;
				}
				m_setOption.SetActive( true );
				ShopItemSetOption shopOpt = m_setOption.GetComponent<ShopItemSetOption>();
				if( shopOpt != null ){
					// The label position, colour and text are fixed. The strike-through x, height
					// and angle come from the packEntry row chosen by digit count.
					shopOpt.SetLabel( new Vector3(-159f,202f,-5f), Vector2.one, new Color(  248f/255f , 100f/255f , 77f/255f  ), GameString.GetString("ITEM_PACK_LABEL") );
					
					shopOpt.SetPriceStrike( new Vector3(packEntry.strikePosX,-34f,-5f), new Vector2(0.6f,packEntry.strikeSizeY), Quaternion.Euler( new Vector3(0f,0f,packEntry.strikeRotZ) ) );
				}
				
				// 値段枠表示と位置調整
				m_InformationIcon.transform.localPosition = new Vector3( packEntry.iconPosX, 0f, -1f );
			}
		} else {
			// Normal price: the width and icon x come from the digit tables. Any pack label left
			// from a previous item on this reused tile is destroyed. Destroy here resolves to
			// UnityEngine.Object.Destroy, because the class's own Destroy takes no arguments.
			m_InformationText.SetText( Util.Number2StringComma(showPrice) );
			m_InformationBoard.width = INFORMATION_BOARD_WIDTH[digit];
			m_InformationIcon.transform.localPosition = m_PricePosition[Mathf.Max(0,digit-1)];
			if( m_setOption != null ){ Destroy(m_setOption); m_setOption = null; }
		}
		
		// With no sub price, the board keeps single height. A sub price doubles the board's
		// height, moves the icon up 20 and places the sub icon 40 below it.
		if( showSubPrice == 0 ){
			// 高さ
			m_subPriceText.gameObject.SetActive(false);
			m_InformationBoard.scale = Vector2.one;
		}else{
			// 金額
			m_subPriceText.gameObject.SetActive(true);
			m_subPriceText.text = Util.Number2StringComma(showSubPrice);
		    // 高さ
			m_InformationBoard.scale = new Vector2(1f,2f);
			
			// 値段枠、アイコン位置をちょっと上げてから以下の数値を与える
			m_InformationIcon.transform.localPosition += Vector3.up * 20f;
			m_subPriceIcon.transform.localPosition = m_InformationIcon.transform.localPosition + (Vector3.down*40f);
		}
		
		// フォントサイズ
		TextMesh tm = m_InformationText.GetComponent<TextMesh>();
		if( tm != null ){
			UIAdjustFunction.SetShopItemPriceUI(tm,digit);
			TextMesh tm2 = m_subPriceText.GetComponent<TextMesh>();
			if( tm2 != null ){
				tm2.characterSize = tm.characterSize;
				tm2.fontSize = tm.fontSize;
			}
		}
	}
	
	/// <summary>
	/// Reads the item table's Ruby field, so every material id must have an entry.
	/// </summary>
	private int GetRubyPrice( ItemList item ){
		return GameController.GetItemParam(item).Ruby;
	}

	/// <summary>
	/// NewアイコンのON/OFFを設定
	/// </summary>
	public void NewCheck()
	{
		// New判定
		if( PlayerController.CheckNewShopItemList( (ItemList)m_itemData.m_itemId ) || m_isNew ){
			// The badge shows when the player's new list contains the item or SetItem was called
			// with isNewItem.
			m_NewIcon.SetActive(true);

			// For ids 135 and 13, Clamp(z, z-1, -5) never reaches the lower bound, so it only caps
			// z at -5. A prefab z of -3 becomes -5, and -6 stays -6.
			if( m_itemData.m_itemId == 135 || m_itemData.m_itemId == 13 ){
				// レイヤー位置調整
				Vector3 pos = m_NewIcon.transform.localPosition;
				pos.z = Mathf.Clamp( pos.z, pos.z - 1f, NEW_ICON_LIMIT_Z );
				m_NewIcon.transform.localPosition = pos;
			} else {
				Vector3 pos = m_NewIcon.transform.localPosition;
				// Other items get -5 only when flagged new by the caller. Items that are new only
				// through the player's list get -3.
				pos.z = ( m_isNew == false )?( NEW_ICON_DEFAULT_Z ):( NEW_ICON_LIMIT_Z );
				m_NewIcon.transform.localPosition = pos;
			}
		}else{
			m_NewIcon.SetActive(false);
		}
	}

	/// <summary>
	/// 建物デコレーションアイコンの制御
	/// </summary>
	private void FacilityDecoApply( ItemList item ){
		// Does nothing for items with no table entry or in the belongings list. Shop types other
		// than the two product types leave the borders as HideAllItem set them.
		ItemListParam.InnerClass itemParam = GameController.GetItemParam(item);
		if (itemParam == null) return;
		
		//所持品リストなら飛ばす
		if (m_BelongingsFlag) return;
		
		// Main facility items show only the main border.
		if( itemParam.ShopType == ShopType.PRODUCT_MAIN ){
			if( m_FacilityDecoMainBorder != null ){
				m_FacilityDecoMainBorder.gameObject.SetActive(true);
			}
			if( m_FacilityDecoSubBorder != null ){
				m_FacilityDecoSubBorder.gameObject.SetActive(false);
			}
			if( m_FacilityDecoSubArrowBorder != null ){
				m_FacilityDecoSubArrowBorder.gameObject.SetActive(false);
			}
		}
		
		// Sub facility items: slot 1 gets the arrow border and the other slots the plain one. The
		// plain border is 200 wide in slots 0 and 3 and 380 elsewhere.
		if( itemParam.ShopType == ShopType.PRODUCT_SUB ){
			if( m_FacilityDecoMainBorder != null ){
				m_FacilityDecoMainBorder.gameObject.SetActive(false);
			}
			if ( m_FacilityDecoSubBorder != null ) {
				if( m_Index == 1 ){
					m_FacilityDecoSubArrowBorder.gameObject.SetActive( true );
				} else {
					m_FacilityDecoSubBorder.gameObject.SetActive(true);
				}
			}
			if( m_FacilityDecoSubBorder != null ){
				if( m_Index == 0 || m_Index == 3 ){
					m_FacilityDecoSubBorder.width = 200f;
				} else {
					m_FacilityDecoSubBorder.width = 380f;
				}
			}
		}
	}

	/// <summary>
	/// 商品そのものと影の位置をショップ種類ごとに補正をかける
	/// <remarks>成果物移動リファクタ時にItemListに移そうかなとかいうこれはそんなメモ</remarks>
	/// </summary>
	private void SetItemIconPositionAndShadow( ItemList item, GameObject icon ){
		// Resets the icon to (0,0,-1) and the shadow to (0,0,0.1). Shop-type offsets are applied
		// next, and item overrides last, so an item case replaces its shop-type position. The item
		// must have a table entry.
		ItemListParam.InnerClass param = GameController.GetItemParam(item);
		icon.transform.localPosition = new Vector3( 0f, 0f, -1f );
		m_Shadow.transform.localPosition = new Vector3(0f,0f,0.1f);
		
		// ショップの種類によるポジション調整
		switch( param.ShopType ){
		case ShopType.DRARIVAN:
			icon.transform.localPosition = new Vector3(0f,30f,-1f);
			m_Shadow.transform.localPosition = new Vector3(0f,-30f,0.1f);
			break;
		case ShopType.TREE:
			icon.transform.localPosition = new Vector3(0f,30f,-1f);
			m_Shadow.transform.localPosition = new Vector3(0f,-30f,0.1f);
			break;
		case ShopType.PRODUCT_MAIN:
			icon.transform.localPosition = new Vector3(0f,20f,-1f);
			break;
		case ShopType.PRODUCT_SUB:
			icon.transform.localPosition = new Vector3(0f,20f,-1f);
			break;
		default: break;
		}
		 
		// 家具種類によるポジション調整
		switch( item ){
		// These animals sit 30 up with the shadow at -20. WHITEGHOST moves only the icon and keeps
		// the shadow position set before.
		case ItemList.CHICKEN:
			icon.transform.localPosition = new Vector3(0f,30f,-1f);
			m_Shadow.transform.localPosition = new Vector3(0f,-20f,0.1f);
			break;
		case ItemList.COW:
			icon.transform.localPosition = new Vector3(0f,30f,-1f);
			m_Shadow.transform.localPosition = new Vector3(0f,-20f,0.1f);
			break;
		case ItemList.PIG:
			icon.transform.localPosition = new Vector3(0f,30f,-1f);
			m_Shadow.transform.localPosition = new Vector3(0f,-20f,0.1f);
			break;
		case ItemList.WHITEGHOST:
			// 子猫ロストは世界観が壊れる
			icon.transform.localPosition = new Vector3(0f,30f,-1f);
			break;
		default: break;
		}
		
		// 建物デコなら、影は表示しない
		if( param.ShopType == ShopType.DECORATION || param.ShopType == ShopType.SEASON || param.ShopType == ShopType.NONSEASON ){
			// Decoration and seasonal shop types hide the shadow. Every other type turns it back
			// on, because a reused tile may have hidden it.
			m_Shadow.SetActive( false );
		} else {
			m_Shadow.SetActive( true );
		}
		
	}

	/// <summary>
	/// キャットオプションアイコンをOFFにする
	/// </summary>
	private void CatOptionIconAllOFF()
	{
		// Turns off every option badge, including the deco option object. All of these fields are
		// dereferenced, so each must be assigned.
		m_CatOptionIcon.SetActive(false);
		m_SoundOptionIcon.SetActive(false);
		m_TileOptionIcon.SetActive(false);
		m_CatSoundOptionIcon.SetActive(false);
		m_CatTileOptionIcon.SetActive(false);
		m_ShortBuildingOptionIcon.SetActive(false);
		m_OptionIcon.premium.SetActive(false);
		m_OptionIcon.cdp.SetActive (false);
		m_OptionIcon.facilityMain.SetActive (false);
		m_OptionIcon.facilitySub.SetActive (false);
		m_FacilityDecoOption.SetActive(false);
		m_MoveOptionIcon.SetActive(false);
		m_SoundAndMoveOptionIcon.SetActive(false);
		m_CDPOptionIcon.SetActive(false);
	}
	
	/// <summary>
	/// キャットオプションアイコンをONにする
	/// </summary>
	/// <param name='item'>アイテムの種類</param>
	private void CatOptionIconCheck(ItemList item,DisplayType type )
    {
		// 一旦オフに
		CatOptionIconAllOFF(); 

		// ビットフラグでの判定に変更、かなり冗長で手抜きな感じ・・・
		OptionType option = (OptionType)(
	                        (((m_ItemListParam[(int)item].OptionIconType&ShopOptionIconType.CAT)!=0)?((int)OptionType.Cat):((int)OptionType.None)) |
	                        (((m_ItemListParam[(int)item].OptionIconType&ShopOptionIconType.SOUND)!=0)?((int)OptionType.Sound):((int)OptionType.None)) |
	                        (((m_ItemListParam[(int)item].OptionIconType&ShopOptionIconType.TILE)!=0)?((int)OptionType.Tile):((int)OptionType.None)) |
						    (((m_ItemListParam[(int)item].OptionIconType&ShopOptionIconType.MOVE)!=0)?((int)OptionType.Move):((int)OptionType.None)) |
						    (((m_ItemListParam[(int)item].OptionIconType&ShopOptionIconType.CDP)!=0)?((int)OptionType.CDP):((int)OptionType.None)) |
						(m_ItemListParam[(int)item].ShopType == ShopType.PRODUCT_MAIN ? (int)OptionType.FacMainDeco : (int)OptionType.None) |
						(m_ItemListParam[(int)item].ShopType == ShopType.PRODUCT_SUB ? (int)OptionType.FacSubDeco : (int)OptionType.None));
		
		// These are exact-match tests, so only the listed combinations show a badge, and the first
		// match wins. Cat with PRODUCT_MAIN is 1|8 = 9 and takes the deco branch. Cat|Sound|Tile =
		// 7 matches nothing. A PRODUCT_SUB item always carries FacSubDeco, so no branch here
		// matches it.
		if( option == OptionType.Cat ) {
	        m_CatOptionIcon.SetActive(true);
	    }else if( option == OptionType.Sound ) {
	        m_SoundOptionIcon.SetActive(true);
	    }else if( option == OptionType.Tile ) {
	        m_TileOptionIcon.SetActive(true);
		}else if( option == OptionType.Move ) {
			m_MoveOptionIcon.SetActive(true);
		}else if( option == OptionType.CDP ) {
			m_CDPOptionIcon.SetActive(true);
		}else if( option == (OptionType.Cat|OptionType.Sound) ) {
	        m_CatSoundOptionIcon.SetActive(true);
	    }else if( option == (OptionType.Cat|OptionType.Tile) ) {
	        m_CatTileOptionIcon.SetActive(true);
		}else if( option == (OptionType.Sound|OptionType.Move) ) {
			m_SoundAndMoveOptionIcon.SetActive(true);
		}else if( option == (OptionType.Cat|OptionType.FacMainDeco) ) {
			// 建物デコレーション
            FacilityDecoCsv.InnerClass decoParam = GameController.GetFacilityDecoParam( item );
		    // Cancels any earlier deco load and shows the holder. The sprite is requested at
		    // IMMEDIATE priority with its renderer off, and Update turns it on after the blit. If
		    // decoParam is null, the holder is shown with no new sprite.
		    m_FacilityDecoOptionIcon.CancelLoad();
		    m_FacilityDecoOption.SetActive(true);
            if( decoParam != null ){
            	SpriteUtility.SetItemSprite3( m_FacilityDecoOptionIcon, decoParam.ProductItem, ItemMaterialType.Default );
			    m_FacilityDecoOptionIcon.scale = new Vector2(0.8f,0.8f) * decoParam.IconSize;
			    m_FacilityDecoOptionIcon.LoadDynamicSprite( DynamicAtlas.ResourceLoader.PRIORITY.IMMEDIATE );
			    m_FacilityDecoOptionIcon.GetComponent<Renderer>().enabled = false;
            }
		}
		else if( EventController.FACILITY_SHORT_BUILDING_EVENT_INFO_LIST != null && EventController.FACILITY_SHORT_BUILDING_EVENT_INFO_LIST.ContainsKey( item ) && EventController.FACILITY_SHORT_BUILDING_EVENT_INFO_LIST[item].eventRemaining > 0f && type == DisplayType.SHOP_UNLOCKED){
			// Reached only when no combination matched. The item must be in the short-building
			// event list with time remaining, and the view must be SHOP_UNLOCKED.
			m_ShortBuildingOptionIcon.SetActive( true );
		}

		// Checked apart from the chain above. The premium badge shows only while
		// ShopIconHelper.HasNotItem reports the item as not owned.
		if( (m_ItemListParam[(int)item].OptionIconType&ShopOptionIconType.PREMIUM)!=0 ) {
			m_OptionIcon.premium.SetActive( (ShopIconHelper.HasNotItem(item))?(true):(false) );
	    }
		
		// CDP main items get their badge only while CustomDecoPartsUtil reports a count of zero.
		if( m_ItemListParam[(int)item].ShopType == ShopType.CDP_MAIN ) {
			if( CustomDecoPartsUtil.GetShopItemCount(item) == 0 ){
				m_OptionIcon.cdp.SetActive( true );
			}
		}

		// 建築物のマークつける
		if( m_ItemListParam[(int)item].ShopType == ShopType.PRODUCT_MAIN ) {
			m_OptionIcon.facilityMain.SetActive( true );
		}
		if( m_ItemListParam[(int)item].ShopType == ShopType.PRODUCT_SUB ) {
			m_OptionIcon.facilitySub.SetActive( true );
		}
    }

	/// <summary>
	/// 表示するタイプを制限する処理
	/// </summary>
	private void CheckDisplayType()
	{
		// For these four ids, a SOLD_OUT record turns into SHOP_LOCKED while the player's level is
		// below the unlock level. For example, level 5 with unlockLevel 8 becomes locked. This
		// writes into the caller's Data.
		if( m_itemData.m_itemId == 31 || m_itemData.m_itemId == 16 || m_itemData.m_itemId == 32 || m_itemData.m_itemId == 17 ){
			if( m_itemData.m_displayType == DisplayType.SOLD_OUT ){
				if( PlayerController.GetLevel() < m_itemData.m_unlockLevel ){
					m_itemData.m_displayType = DisplayType.SHOP_LOCKED;
				}
			}
		}
	}

	/// <summary>
	/// 初期化
	/// </summary>
	private void Init()
	{
		// Cancelling and hiding comes first, then INIT_WAIT makes Update request the sprites again
		// on a later frame.
		Clear();
		
		m_State = STATE.INIT_WAIT;
	}
	
	/// <summary>
	/// キャンセル
	/// </summary>
	public void Clear()
	{
		// Public: cancels loads and hides the main renderers without changing m_State.
		CancelLoad();
		SetVisible(false);
	}
	
	/// <summary>
	/// 解放
	/// </summary>
	private void CancelLoad()
	{
		// Besides cancelling, this deactivates every option sprite object. The helpers that check
		// activeInHierarchy then skip those sprites until something reactivates them.
		if( m_unlockedItemIcon != null ) m_unlockedItemIcon.CancelLoad();
		if( m_ItemIconOptions != null ){
			for( int i = 0; i < m_ItemIconOptions.Length; ++ i ){
				m_ItemIconOptions[i].CancelLoad();
				m_ItemIconOptions[i].gameObject.SetActive( false );
			}
		}
		if( m_lockedItemIcon != null ) m_lockedItemIcon.CancelLoad();
	}
	
	/// <summary>
	/// 同時読み込み準備処理
	/// </summary>
	public void InitSprite()
	{
		// loadAsync on and autoload off means no sprite loads by itself. Loading starts only when
		// SpriteLoad runs from INIT_WAIT.
		if( m_unlockedItemIcon != null ){
			m_unlockedItemIcon.loadAsync = true;
			m_unlockedItemIcon.dynamicAtlasAutoLoad = false;
		}
		if( m_ItemIconOptions != null ){
			for( int i = 0; i < m_ItemIconOptions.Length; ++ i ){
				m_ItemIconOptions[i].loadAsync = true;
				m_ItemIconOptions[i].dynamicAtlasAutoLoad = false;
			}
		}
		if( m_lockedItemIcon != null ){
			m_lockedItemIcon.loadAsync = true;
			m_lockedItemIcon.dynamicAtlasAutoLoad = false;
		}
	}
	
	/// <summary>
	/// 画像読み込み
	/// </summary>
	private void SpriteLoad()
	{
		// Requests all three groups at IMMEDIATE priority. Option sprites are requested whether or
		// not they are active.
		if( m_unlockedItemIcon != null ){
			m_unlockedItemIcon.LoadDynamicSprite( DynamicAtlas.ResourceLoader.PRIORITY.IMMEDIATE );
		}
		if( m_ItemIconOptions != null ){
			for( int i = 0; i < m_ItemIconOptions.Length; ++ i ){
				m_ItemIconOptions[i].LoadDynamicSprite( DynamicAtlas.ResourceLoader.PRIORITY.IMMEDIATE );
			}
		}
		if( m_lockedItemIcon != null ){
			m_lockedItemIcon.LoadDynamicSprite( DynamicAtlas.ResourceLoader.PRIORITY.IMMEDIATE );
		}
	}

	private void ApplyBlitComplete()
	{
		// Updates meshes for the main sprites and for active option sprites only, so the atlas
		// result appears before the renderers are turned on.
		if( m_unlockedItemIcon != null ){
			m_unlockedItemIcon.UpdateDynamicAtlasMesh();
		}
		if( m_ItemIconOptions != null ){
			for( int i = 0; i < m_ItemIconOptions.Length; ++ i ){
				if( m_ItemIconOptions[i].gameObject.activeInHierarchy ){
					m_ItemIconOptions[i].UpdateDynamicAtlasMesh();
				}
			}
		}
		if( m_lockedItemIcon != null ){
			m_lockedItemIcon.UpdateDynamicAtlasMesh();
		}
	}
	
	
	
	/// <summary>
	/// 表示
	/// </summary>
	private void SetVisible(bool visible)
	{
		// Inactive option sprites are skipped, so their renderer state stays as it was until they
		// are active again.
		if( m_unlockedItemIcon != null ){
			m_unlockedItemIcon.GetComponent<Renderer>().enabled = visible;
		}
		if( m_ItemIconOptions != null ){
			for( int i = 0; i < m_ItemIconOptions.Length; ++ i ){
				if( m_ItemIconOptions[i].gameObject.activeInHierarchy ){
					m_ItemIconOptions[i].GetComponent<Renderer>().enabled = visible;
				}
			}
		}
		if( m_lockedItemIcon != null ){
			m_lockedItemIcon.GetComponent<Renderer>().enabled = visible;
		}
	}

	/// <summary>
	/// ロード中か
	/// </summary>
	/// <returns></returns>
	private bool IsLoading()
	{
		// Returns true only when every checked sprite reports its load complete, so StateLoading
		// goes on when it is true. It does not stop at the first unfinished sprite: each
		// unfinished one drops to NORMAL priority and makes the result false.
		bool isLoading = true;
		if( m_unlockedItemIcon != null && m_unlockedItemIcon.IsLoadComplete() == false ){
			m_unlockedItemIcon.SetDynamicSpritePriority( DynamicAtlas.ResourceLoader.PRIORITY.NORMAL );
			isLoading = false;
		}
		if( m_ItemIconOptions != null ){
			for( int i = 0; i < m_ItemIconOptions.Length; ++ i ){
				if( m_ItemIconOptions[i].gameObject.activeInHierarchy && m_ItemIconOptions[i].IsLoadComplete() == false ){
					m_ItemIconOptions[i].SetDynamicSpritePriority( DynamicAtlas.ResourceLoader.PRIORITY.NORMAL );
					isLoading = false;
				}
			}
		}
		if( m_lockedItemIcon != null && m_lockedItemIcon.IsLoadComplete() == false ){
			m_lockedItemIcon.SetDynamicSpritePriority( DynamicAtlas.ResourceLoader.PRIORITY.NORMAL );
			isLoading = false;
		}
		return isLoading;
	}

	/// <summary>
	/// 下地と描画のコピー処理完了チェック
	/// </summary>
	private bool CheckBlitComplete()
	{
		// Returns false at the first sprite whose blit is not done, checking unlocked, then
		// locked, then active option sprites. True means all checked sprites are ready.
		if( m_unlockedItemIcon != null && DynamicAtlas.DynamicSpriteManager.NotifyBlitComplete( m_unlockedItemIcon ) == false ){
			return false;
		}

		if( m_lockedItemIcon != null && DynamicAtlas.DynamicSpriteManager.NotifyBlitComplete( m_lockedItemIcon ) == false ){
			return false;
		}

		if( m_ItemIconOptions != null ){
			for( int i = 0; i < m_ItemIconOptions.Length; ++ i ){
				if( m_ItemIconOptions[i].gameObject.activeInHierarchy && DynamicAtlas.DynamicSpriteManager.NotifyBlitComplete( m_ItemIconOptions[i] ) == false ){
					return false;
				}
			}
		}

		return true;
	}
	
	
	/// <summary>
	/// ロード中
	/// </summary>
	private void StateLoading()
	{
		// Load completion comes before the blit check. A frame that fails either check leaves the
		// state at LOADING and tries again next frame.
		if( IsLoading() == false ){
			return;
		}

		// 下地更新対応のため
		if( CheckBlitComplete() == false ){
			return;
		}

		// 下地更新のグラフィック反映
		ApplyBlitComplete();

		m_State = STATE.VISIBLE;
	}

	/// <summary>
	/// 可視
	/// </summary>
	private void StateVisible()
	{
		// 見せる
		SetVisible(true);
		
		// VISIBLE lasts one frame. The renderers stay on in READY until Init or Clear hides them.
		m_State = STATE.READY;
	}
}
