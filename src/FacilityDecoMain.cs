/*
 * Runs one decorative production facility: once its ObjectManager reports it fixed, a countdown
 * based on the current enhancement level's ProductionTime adds produced items to a stock list
 * capped by the level's StackCount and by MAX_FRAME_COUNT. Each frame, Update syncs the level from
 * GameController, advances the countdown, and shows stocked items as dynamically loaded sprites
 * that render only after loading and blitting finish. A tap gives the first stocked item to the
 * player, plays get-item icons, rolls a bonus drop and grants experience. A separate state machine
 * (ReqEffect, UpdateEffect, Effect) plays a camera and particle sequence that reveals each level's
 * parts; part sprites fade through per-part values in m_LevelPartsTime.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using DynamicAtlas;
using UnityEngine;
using Drarivan;

/// <summary>
/// 施設装飾
/// </summary>
public class FacilityDecoMain : MonoBehaviour {
	/// <summary>
	/// Hard cap on stocked items; SetCompletionItem refuses to add beyond it even when force is
	/// set.
	/// </summary>
	public const int MAX_FRAME_COUNT = 11;	//!< 最大所持個数 ※アイテム増加時に増やす必要あり

	/// <summary>専用アイテムコンポーネントクラス</summary>
	[Serializable]
	public class CompleteItemSettings {
		public exSprite				prefab		= null;			/**< 生成Prefab */
		public Transform			box			= null;			/**< アイテム親 */
		/// <summary>
		/// Indexed by stock slot in GenerateCompletionItem, so it needs an entry for every slot
		/// that can be filled.
		/// </summary>
		public List<Vector3>		positions	= null;			/**< アイテムの場所 */
	}
	public CompleteItemSettings		CompleteItemSetting						= new CompleteItemSettings();
	/// <summary>
	/// Applied through exSprite.scale, since the generated transform itself is left at unit scale.
	/// </summary>
	public Vector2					CompleteItemScale						= new Vector2(0.03f, 0.03f);

	public ItemList					FacilityDecoID							= ItemList.NONE;

	public GameObject[]				ExpStarList								= null;
	public GameObject				GetItemPrefab							= null;

	/// <summary>
	/// Part sprites; part i is meant to appear once the level reaches i. Awake makes them
	/// transparent, and UpdateLevelObject fades them.
	/// </summary>
	public exSprite[]				LevelObject								= null;
	public const int				MAX_LEVEL								= 3;
	/// <summary>
	/// Full value of an m_LevelPartsTime entry; as a Lerp factor, 1 gives opaque white.
	/// </summary>
	public const float				PARTS_EFFECT_TIME						= 1;

	public GameObject				SmokeParticle							= null;
	public GameObject				TraceParticlePrefab						= null;
	public GameObject				VisibleParticlePrefab					= null;

	private List<ItemList>			m_ItemMenuList							= new List<ItemList>();		// ItemMenu
	private List<int>				m_WaitTimeList							= new List<int>();			// 待ち時間

	private List<exSprite>			m_CompletionItemSprites					= new List<exSprite>();		// 完成アイテムのSprite
	private exSprite[]				m_CompletionItem						= new exSprite[9];			// 完成アイテム
	/// <summary>
	/// Stocked items in order of production; entry 0 is the one collected on tap, and the count
	/// drives HasCompletedItem and both stock caps.
	/// </summary>
	private List<FacilityCompItem>	m_CompletionItemList					= new List<FacilityCompItem>();  // 完成アイテムリスト
	
	/// <summary>
	/// Elapsed time since m_CookingStartTime as last computed by ItemCountDown; reset to 0 after a
	/// batch is produced.
	/// </summary>
	private long					m_DeltaTime								= 0;	// waitTimer
	/// <summary>
	/// Holds the level's ProductionTime, the time that one item takes.
	/// </summary>
	private long					m_WaitTime								= 0;	// 現在時刻
	private	bool					m_CountDownStartFlag					= false;	// カウントダウン開始のフラグ
	private	long					m_CookingStartTime						= 0;	// 調理を始めた時間

	private STATE					m_State									= STATE.WAIT;
	private ObjectManager			m_ObjectManager;
	/// <summary>
	/// Set once the parts have been snapped to the current level; PurchaseSet sets it early so that
	/// Update skips that snap.
	/// </summary>
	private bool					m_FirstApply							= false;
	private FacilityDecoCsv.InnerClass
									m_FacilityDecoParam						= null;
	private int						m_FacilityLevel							= 0;
	/// <summary>
	/// Per-part fade value from 0 to PARTS_EFFECT_TIME, one entry per LevelObject slot.
	/// </summary>
	private float[]					m_LevelPartsTime						= null;
	private bool					m_EffectFinish							= false;

	/// <summary>
	/// Particles spawned by CreateEffectLevelObject; UpdateParticleEffect stops and destroys them.
	/// </summary>
	private List<ParticleEffect>	m_EffectList							= new List<ParticleEffect>();

	/// <summary>
	/// 生産アイテム生成・管理(独自実装)
	/// </summary>
	private exSprite GenerateCompletionItem(int index ) {
		// Creates one item sprite under box at positions[index], with the local scale reset to
		// one.
		exSprite item = Instantiate(CompleteItemSetting.prefab) as exSprite;

		Transform parent = item.transform;
		parent.parent = CompleteItemSetting.box;
		parent.localPosition = CompleteItemSetting.positions[index];
		parent.localScale = Vector3.one;

		item.scale = CompleteItemScale;

		return item;
	}

	/// <summary>
	/// アイテムを格納できる状態か
	/// </summary>
	public bool CanStorage {
		get {
			// Storing is allowed only while the stock is empty.
			return !this.HasCompletedItem;
		}
	}

	/// <summary>
	/// 完成済みアイテムを所持しているか
	/// </summary>
	public bool HasCompletedItem {
		get {
			return m_CompletionItemList.Count > 0;
		}
	}

	/// <summary>
	/// Counts list entries, whereas GetCompletionItemCount counts active sprites;
	/// SetCompletionItemIcon keeps the two equal.
	/// </summary>
	public int GetCompleteItemCount {
		get {
			return m_CompletionItemList.Count;
		}
	}

	/// <summary>
	/// アイテム情報パラメータ
	/// </summary>
	private ItemListParam.InnerClass[] m_ItemParam {
		get {
			// The table is indexed by (int)ItemList.
			return GameController.sInstance.m_ItemList.Param;
		}
	}

	/// <summary>
	/// 初期化
	/// </summary>
	void Awake() {
		if ( m_ObjectManager == null ) {
			m_ObjectManager = this.gameObject.GetComponent<ObjectManager>();
		}

		m_FacilityDecoParam	= GameController.GetFacilityDecoParam( this.FacilityDecoID );

		// Sized to match LevelObject, because UpdateLevelObject and CreateEffectLevelObject index
		// both arrays with the same i.
		m_LevelPartsTime = new float[LevelObject.Length];

		for ( int i = 0; i < LevelObject.Length; i++ ) {
			if ( LevelObject[i] != null ) {
				LevelObject[i].color = new Color( 1.0f, 1.0f, 1.0f, 0.0f );
			}
		}
	}

	/// <summary>
	/// カウントダウン開始設定
	/// </summary>
	void StartSet(bool clear = false) {
		// An existing start time is kept unless clear is set, so time spent away still counts;
		// clear restarts the timer from now.
		if ( m_CookingStartTime <= 0 || clear ) {
			// 作り始めた時間
			m_CookingStartTime = GameController.GetNowTime();
		}

		if ( m_FacilityDecoParam != null ) {
			m_FacilityLevel = GameController.GetFacilityDecoSubCount( FacilityDecoID, true );

			// カウントダウン用
			FacilityDecoCsv.LevelParam levelParam = m_FacilityDecoParam.GetLevelParam( m_FacilityLevel );
			// The countdown starts only when a level param exists; until then, Update retries
			// StartSet on each frame that the facility is fixed.
			if ( levelParam != null ) {
				m_WaitTime = levelParam.ProductionTime;
				m_CountDownStartFlag = true;
			}
		}
	}

	void Update() {
		UpdateEffect();
		UpdateParticleEffect();

		if ( m_ObjectManager != null ) {
			if ( m_CountDownStartFlag == false &&
					m_ObjectManager.IsFixed() == true ) {
				// カウントダウン開始フラグがfalseの時に建設した
				StartSet();
			}
			// One-time forced snap of the parts to the current level once the object is ready.
			if ( m_FirstApply == false &&
					m_ObjectManager.IsReady() == true ) {
				this.UpdateLevelObject( m_FacilityLevel, force: true );
				m_FirstApply = true;
			}
		}

		// Inしてから建設されたとき
		int level = GameController.GetFacilityDecoSubCount( FacilityDecoID, true );
		// The level is only lowered here; a rise is picked up by UpdateLevelObject(bool) or
		// CreateEffectLevelObject, which also refresh m_WaitTime.
		if ( level < m_FacilityLevel ) {
			m_FacilityLevel = level;
			FacilityDecoCsv.LevelParam levelParam = GameController.GetFacilityDecoLevelParam( this.FacilityDecoID, m_FacilityLevel );
			if ( levelParam != null ) {
				// カウントダウン用
				m_WaitTime = levelParam.ProductionTime;
			}
		}
		// 施設のレベルと強化レベルが違ったら更新
		this.UpdateLevelObject( m_FacilityLevel );

		// Production does not advance while FriendIslandController.In() is true.
		if ( FriendIslandController.In() == false ) {
			if ( m_CountDownStartFlag ) {
				ItemCountDown();
			}
		}

		// 画面外判定
		if (GameCamera.OutOfScreen((Vector2)transform.position + Vector2.up, 7.5f))
		{
			// Off-screen facilities skip the sprite visibility work; the countdown above has
			// already run.
			return;
		}

		// 動的アセットリソースロード
		foreach( exSprite item in m_CompletionItemSprites ) {
			// Skips slots beyond the current stock, which SetCompletionItemIcon has deactivated.
			if ( item.enabled == false || item.gameObject.activeInHierarchy == false ) {
				continue;
			}

			// The renderer stays hidden until loading completes and DynamicSpriteManager confirms
			// the blit; while loading is still in progress it is forced off again.
			if ( item.IsLoadComplete() ) {
				if ( item.GetComponent<Renderer>().enabled == false ) {
					if ( DynamicSpriteManager.NotifyBlitComplete( item ) ) {
						item.GetComponent<Renderer>().enabled = true;
					}
				}
			} else {
				item.GetComponent<Renderer>().enabled = false;
			}
		}
	}

	public bool OnTap()
	{
		// Counts active sprites; returns true whenever one is active, even if the player could not
		// take the item.
		int count = this.GetCompletionItemCount();
		if ( count == 0 )
		{
			return false;
		}
		else
		{
			this.OnTapCompletionItem();
			return true;
		}
	}

	/// <summary>
	/// ItemMenuに入れる
	/// </summary>
	public void SetItemMenu() {
		// Rebuilds the list with at most the one product item before sorting it.
		m_ItemMenuList = new List<ItemList>();

		// 生産アイテムを入れる
		if ( m_FacilityDecoParam != null ) {
			m_ItemMenuList.Add( m_FacilityDecoParam.ProductItem );
		}

		// ソート要素
		ItemMenuComparer comparer = new ItemMenuComparer();
		m_ItemMenuList.Sort( comparer );
	}

	/// <summary>
	/// 作成完了カウントダウン
	/// </summary>
	public void ItemCountDown() {
		// While the stock is full, the timer restarts from now on each call, so time spent full
		// does not count toward production.
		if ( CheckItemList() ) {
			StartSet( true );
			return;
		}

		//遊んでない間の待ち時間
		m_DeltaTime = GameController.GetDiffTime( m_CookingStartTime );

		// A negative difference resets the start to now; nothing is produced on this call, because
		// the negative delta fails the check below.
		if ( m_DeltaTime < 0 )
		{
			// 開始時刻が現在時刻より後になっていたら
			m_CookingStartTime = GameController.GetNowTime();
		}
		if ( m_DeltaTime >= m_WaitTime ) {     //完成時間と遊んでない間の時間が同じか大きかったら
			// Example: with a wait of 100 and a delta of 250, count is 2 and mod is 50.
			long count = m_DeltaTime / m_WaitTime;

			if ( m_FacilityDecoParam != null ) {
				// 複数同時完成
				for ( int i = 0; i < count; i++ ) {
					// Each call can be refused once the stock reaches StackCount or
					// MAX_FRAME_COUNT, so surplus items are dropped.
					SetCompletionItem( m_FacilityDecoParam.ProductItem, false );
				}
			}

			long mod = m_DeltaTime % m_WaitTime;
			m_DeltaTime = 0;
			m_CountDownStartFlag = true;
			// The start time is moved back by mod scaled by 10,000,000, so the leftover 50 from
			// the example carries into the next cycle.
			m_CookingStartTime = GameController.GetNowTime() - ( mod * 1000 * 1000 * 10 );

			if ( m_FacilityDecoParam != null ) {
				FacilityDecoCsv.LevelParam levelParam = m_FacilityDecoParam.GetLevelParam( m_FacilityLevel );
				if ( levelParam != null ) {
					m_WaitTime = levelParam.ProductionTime;
				}
			}
		}
	}

	/// <summary>
	/// 生産されたアイテムの設定
	/// </summary>
	/// <param name="item"></param>
	public void SetCompletionItem( ItemList item, bool force ) {
		if (MAX_FRAME_COUNT <= m_CompletionItemList.Count ) {
			return;
		}

		if ( m_FacilityDecoParam != null ) {
			FacilityDecoCsv.LevelParam levelParam = m_FacilityDecoParam.GetLevelParam( m_FacilityLevel );
			if ( levelParam != null ) {
				// force bypasses the level's StackCount but not MAX_FRAME_COUNT.
				if ( levelParam.StackCount <= m_CompletionItemList.Count && !force ) {
					return;
				}
			}
		}

		m_CompletionItemList.Add( new FacilityCompItem( item, false ) );
		this.SetCompletionItemIcon();
	}

	/// <summary>
	/// アイテムアイコンの設定
	/// </summary>
	private void SetCompletionItemIcon() {
		// The sprite list only grows here; when the stock shrinks, the extra sprites are
		// deactivated rather than removed.
		if ( m_CompletionItemSprites.Count < m_CompletionItemList.Count ) {
			// 足りないSprite生成
			for ( int i = 0; i < m_CompletionItemList.Count; i++ ) {
				if ( m_CompletionItemSprites.Count <= i ) {
					m_CompletionItemSprites.Add( this.GenerateCompletionItem( i ) );
				}
			}
		}

		// Deactivates every slot, then reactivates exactly the first m_CompletionItemList.Count
		// slots.
		for ( int i = 0; i < m_CompletionItemSprites.Count; i++ ) {
			m_CompletionItemSprites[i].gameObject.SetActive( false );
		}
		for ( int i = 0; i < m_CompletionItemList.Count; i++ ) {
			m_CompletionItemSprites[i].gameObject.SetActive( true );
			// Cancels any load in progress before a new sprite is assigned; rare entries show the
			// FACILITYENHANCERAREITEM icon instead of their own item.
			m_CompletionItemSprites[i].CancelLoad();

			if ( m_CompletionItemList[i].isRareItem ) {
				SpriteUtility.SetItemSprite3( m_CompletionItemSprites[i], ItemList.FACILITYENHANCERAREITEM, ItemMaterialType.Default );
			} else {
				SpriteUtility.SetItemSprite3( m_CompletionItemSprites[i], m_CompletionItemList[i].item, ItemMaterialType.Default );
			}
			m_CompletionItemSprites[i].LoadDynamicSprite( DynamicAtlas.ResourceLoader.PRIORITY.MAX );	//ロードを優先する
			// Stays hidden until Update sees that loading and blitting are complete.
			m_CompletionItemSprites[i].GetComponent<Renderer>().enabled = false;
		}

		// 手に入るアイテムが装飾の最大格納数になったら施設を閉じる
		if( GetCompletionItemCount() == m_CompletionItemSprites.Count )
		{
			UIController.CloseFacility();
		}
	}
	
	/// <summary>
	/// 無事にアイテムをProfileに格納出来たら施設のアイテムをリセットする
	/// </summary>
	private void OnTapCompletionItem () {
		// 先に取得するアイテムとアイテム数を格納しておく
		ItemList item = m_CompletionItemList[0].item;
		ItemListParam.InnerClass param = GameController.sInstance.m_ItemList.Param[(int)m_CompletionItemList[0].item];
		// At least 1: a FacilityItemCount of 0 or 1 gives 1, and 3 gives 3.
		int count = 1 >= param.FacilityItemCount ? 1 : param.FacilityItemCount;

		// The stock, icons and rewards change only if AddItemCount succeeds; otherwise the item
		// stays in the stock.
		if ( PlayerController.AddItemCount( m_CompletionItemList[0].item, count ) ) {
			// The coroutine later reads the position of slot 0's sprite, which still exists after
			// removal because the sprite list is not shrunk.
			StartCoroutine( CreateGetItem( item, count, 0.0f ) );
			
			m_CompletionItemList.Remove( m_CompletionItemList[0] );
			this.SetCompletionItemIcon();

			// レアアイテムボーナス処理呼び出し
			this.LodBonusItem(item);

			// Uses only the first inactive star; if every star is active, no experience is
			// granted.
			for( int i = 0; i < this.ExpStarList.Length; i++ )
			{
				// 非表示の経験値スターを使う
				if( this.ExpStarList[i].activeSelf == false )
				{
					this.ExpStarList[i].SetActive( true );
					this.ExpStarList[i].GetComponent<ExperienceStar>().m_GrowItem = (ItemListProperty)param.ObjectName;
					PlayerController.AddExperience( param.ExperiencePoint );
					break;
				}
			}
		}
	}

	/// <summary>
	/// レアアイテムの抽選
	/// </summary>
	/// <param name="_itemID"></param>
	private void LodBonusItem(ItemList _itemID)
	{

		// 抽選管理クラスがなければそのまま続行
		if( EL_Singleton<BonusItemController>.I != null )
		{
			ItemList categoryItemID = _itemID;
			List<BonusItemController.ResultData> bonusDatas = EL_Singleton<BonusItemController>.I.LotItems(BonusItemController.DropType.FACILITY_DECO, categoryItemID, 1);
			// The first draw uses the item's category; if it yields nothing and the item is not
			// NONE, a second draw with NONE is made.
			if( categoryItemID != ItemList.NONE )
			{
				if( bonusDatas == null || bonusDatas.Count <= 0 )
				{
					bonusDatas = EL_Singleton<BonusItemController>.I.LotItems( BonusItemController.DropType.FACILITY_DECO, ItemList.NONE, 1);
				}
			}

			if (bonusDatas != null && bonusDatas.Count > 0)
			{
				List<ItemList> dropList = new List<ItemList>();
				foreach (BonusItemController.ResultData data in bonusDatas)
				{
					// Each result expands into data.count copies, so an item with count 3 adds
					// three entries.
					for (int piece = 0; piece < data.count; piece++)
					{
						dropList.Add(data.item);
					}
				}

				//ドロップアイテム表示
				EL_Singleton<BonusItemController>.I.ShowDropItem(dropList, transform.position, false);
			}
		}
	}
	
	private IEnumerator CreateGetItem(ItemList itemName, int count, float delay )
	{
		yield return new WaitForSeconds( delay );
		for (int i = 0; i < count; i++)
		{
			GameObject getItem = Instantiate(GetItemPrefab);
			getItem.transform.parent = UIController.sInstance.m_ShutterIcon;

			// Each icon starts at slot 0's screen position, converted into UI camera space, with
			// local z then set to 1.
			Vector3 screenPos = GameController.sInstance.m_MainCamera.WorldToScreenPoint(m_CompletionItemSprites[0].transform.position);
			getItem.transform.position = UIController.sInstance.m_UICamera.ScreenToWorldPoint(new Vector3(screenPos.x, screenPos.y, 0));
			getItem.transform.localPosition = new Vector3(getItem.transform.localPosition.x, getItem.transform.localPosition.y, 1);
			getItem.GetComponent<UIGetItemAnimation>().SetItemSprite(itemName);

			// Icons are spawned 0.1 s apart.
			yield return new WaitForSeconds(0.1f);
		}
	}

	/// <summary>
	/// 作成されているアイテムの数
	/// </summary>
	public int GetCompletionItemCount() {
		int count = 0;
		for ( int i = 0; i < m_CompletionItemSprites.Count; i++ ) {
			if ( m_CompletionItemSprites[i].gameObject.activeSelf == true ) {
				count++;
			}
		}
		return count;
	}
	
	/// <summary>
	/// アイテムを全部生成するために必要なウラン
	/// </summary>
	public int GetAllSkipRubyCount() {
		int count = 0;
		// Slots left after the item in progress. Example: stock 5, 2 stocked, wait 100, delta 30,
		// product time 100 gives the cost of 70 plus twice the cost of 100.
		int max = this.GetStockCount() - this.GetCompleteItemCount - 1;
		int remaining = (int)( this.GetWaitTime() - this.GetDeltaTime() );
		count += GameController.getShortageRubyCount( remaining );

		for ( int i = 0; i < max; i++ ) {
			count += GameController.getShortageRubyCount( this.GetProductTime() );
		}
		return count;
	}

	/// <summary>
	/// 完成までの残り時間
	/// </summary>
	public int GetAllRemainingTime() {
		// The same example gives 70 + 100 + 100 = 270.
		var max = this.GetStockCount() - this.GetCompleteItemCount - 1;
		var result = (int)(this.GetWaitTime() - this.GetDeltaTime());
		for ( int i = 0; i < max; i++ ) {
			result += this.GetProductTime();
		}
		return result;
	}

	private int GetWaitTime(FacilityWaitItem waitItem)
	{
		if ( m_FacilityDecoParam != null ) {
			return m_FacilityDecoParam.GetLevelParam( m_FacilityLevel ).ProductionTime;
		}
		return 0;
	}

	public List<int> GetWaitTimeList() {
		return m_WaitTimeList;
	}

	public List<ItemList> GetItemMenuList() {
		return m_ItemMenuList;
	}

	public long GetDeltaTime() {
		return m_DeltaTime;
	}

	public long GetWaitTime() {
		return m_WaitTime;
	}

	public void SetCookingStartTime( long startTime ) {
		m_CookingStartTime = startTime;
	}

	public long GetCookingStartTime() {
		return m_CookingStartTime;
	}

	/// <summary>
	/// Re-reads the level and wait time before applying the part sprite state.
	/// </summary>
	public void UpdateLevelObject( bool force ) {
		m_FacilityLevel = GameController.GetFacilityDecoSubCount( FacilityDecoID, true );
		FacilityDecoCsv.LevelParam levelParam = GameController.GetFacilityDecoLevelParam( this.FacilityDecoID, m_FacilityLevel );
		if ( levelParam != null ) {
			// カウントダウン用
			m_WaitTime = levelParam.ProductionTime;
		}
		this.UpdateLevelObject( m_FacilityLevel, force );
	}

	/// <summary>
	/// Parts at or below the level are set to full only when force is set; otherwise they keep
	/// their current value. Parts above the level fade by deltaTime down to 0, or snap to 0 when
	/// force is set.
	/// </summary>
	private void UpdateLevelObject( int level, bool force = false ) {
		if ( this.LevelObject == null ) {
			return;
		}

		for ( int i = 0; i < this.LevelObject.Length; i++ ) {
			if ( this.LevelObject[i] == null ) {
				continue;
			}
			exSprite sprite = this.LevelObject[i].GetComponent<exSprite>();
			if ( sprite != null ) {
				if ( i <= level ) {
					if ( force ) {
						m_LevelPartsTime[i] = PARTS_EFFECT_TIME;
					}
				} else {
					m_LevelPartsTime[i] -= Time.deltaTime;
					if ( m_LevelPartsTime[i] <= 0 || force ) {
						m_LevelPartsTime[i] = 0.0f;
					}
				}
				// The value is the Lerp factor from transparent to white, so 0.5 gives alpha 0.5.
				this.LevelObject[i].color = Color.Lerp( new Color( 1.0f, 1.0f, 1.0f, 0.0f ), Color.white, m_LevelPartsTime[i] );
			}
		}
	}

	/// <summary>
	/// 生産時間の表示用文字列
	/// </summary>
	public string GetProductTimeString() {
		// Returns an empty string when there is no facility param or level param.
		if ( m_FacilityDecoParam == null ) {
			return string.Empty;
		}

		FacilityDecoCsv.LevelParam levelParam = m_FacilityDecoParam.GetLevelParam( m_FacilityLevel );
		if ( levelParam == null ) {
			return string.Empty;
		}

		return levelParam.GetProductionTime();
	}

	/// <summary>
	/// 生産時間
	/// </summary>
	public int GetProductTime() {
		if ( m_FacilityDecoParam == null ) {
			return 0;
		}

		FacilityDecoCsv.LevelParam levelParam = m_FacilityDecoParam.GetLevelParam( m_FacilityLevel );
		if ( levelParam == null ) {
			return 0;
		}

		return levelParam.ProductionTime;
	}

	/// <summary>
	/// 最大ストック数
	/// </summary>
	public int GetStockCount() {
		// Returns 0 when either param is missing, and CheckItemList then treats the stock as full.
		if ( m_FacilityDecoParam == null ) {
			return 0;
		}

		FacilityDecoCsv.LevelParam levelParam = m_FacilityDecoParam.GetLevelParam( m_FacilityLevel );
		if ( levelParam == null ) {
			return 0;
		}

		return levelParam.StackCount;
	}

	/// <summary>
	/// 生産物
	/// </summary>
	public ItemList GetProductItem() {
		if ( m_FacilityDecoParam == null ) {
			return ItemList.NONE;
		}

		return m_FacilityDecoParam.ProductItem;
	}

	/// <summary>
	/// 施設装飾
	/// </summary>
	public ItemList[] GetSubDeco() {
		// Returns null when there is no facility param.
		if ( m_FacilityDecoParam == null ) {
			return null;
		}

		return m_FacilityDecoParam.GetSubDeco();
	}

	/// <summary>
	/// ストック分生産
	/// </summary>
	public void SkipTimeAll() {
		// Fills the remaining stock; with stock 5 and 2 stocked, it calls SetCompletionItem 3
		// times. The timer is untouched, but ItemCountDown restarts it once the stock is full.
		int max = this.GetStockCount() - this.GetCompleteItemCount;
		if ( m_FacilityDecoParam != null ) {
			// 全部生産
			for ( int i = 0; i < max; i++ ) {
				SetCompletionItem( m_FacilityDecoParam.ProductItem, force: false );
			}
		}
	}

	/// <summary>
	/// 一つ生産
	/// </summary>
	public void SkipTime() {
		// Adds one item, refused at StackCount; the timer is not reset.
		if ( m_FacilityDecoParam != null ) {
			// 一つ生産
			SetCompletionItem( m_FacilityDecoParam.ProductItem, force: false );
		}
	}

	/// <summary>
	/// スキップアクションログ送信
	/// </summary>
	public void SendSkipTimeActionLog( bool isSkipAll, string useRuby ) {
		Dictionary<string, string> dataDictionary = new Dictionary<string, string>();

		int count = 1;	//一つだけ
		ItemList itemType = ItemList.NONE;
		if ( isSkipAll ) {	//全部
			// Uses the current stock, so this must be called before SkipTimeAll; after it, count
			// would be 0.
			count = this.GetStockCount() - this.GetCompleteItemCount;
		}

		// 生産物
		if ( m_FacilityDecoParam != null ) {
			itemType = m_FacilityDecoParam.ProductItem;
		}

		dataDictionary.Add("itemType",	itemType.ToString());
		dataDictionary.Add("count",		count.ToString());
		dataDictionary.Add("useGold",	useRuby);

		WebRequest.sInstance.sendActionLog( "skipFacilityDecoItem", JSONSerializer.Serialize(dataDictionary) );
	}

	// アイテム制作方式チェック(true:アイテム制作なし, false:アイテム制作あり)
	public bool CheckItemList() {
		// True when the stock is at or over StackCount, meaning no production.
		if ( this.GetCompleteItemCount >= this.GetStockCount() ) {
			return true;
		}
		return false;
	}
	
	/// <summary>
	/// レベルに応じたエフェクト生成
	/// </summary>
	private bool CreateEffectLevelObject( int level ) {
		// Returns true if any usable part exists at or below level; spawns smoke, plus a tracked
		// visible particle, on the lowest such part that is not yet fully shown, then stops.
		bool result = false;
		if ( LevelObject == null || SmokeParticle == null ) {
			return result;
		}
		
		// An out-of-range level returns false without spawning anything.
		if ( level < 0 || level >= LevelObject.Length ) {
			return result;
		}
		

		for ( int i = 0; i < LevelObject.Length; i++ ) {
			if ( LevelObject[i] == null ) {
				continue;
			}
			exSprite sprite = LevelObject[i].GetComponent<exSprite>();
			if ( sprite != null ) {
				if ( i <= level ) {
					result = true;
					if ( m_LevelPartsTime[i] < PARTS_EFFECT_TIME ) {
						GameObject eff = Instantiate( SmokeParticle );
						if ( eff != null ) {
							eff.transform.parent = LevelObject[i].transform;
							eff.transform.localPosition = new Vector3( 0.0f, 0.75f, -0.9f );
						}
						if ( VisibleParticlePrefab != null ) {
							eff = Instantiate( VisibleParticlePrefab );
							if ( eff != null ) {
								eff.transform.parent = LevelObject[i].transform;
								eff.transform.localPosition = new Vector3( 0.0f, 0.75f, -1.0f );
								ParticleEmitter particle = eff.GetComponent<ParticleEmitter>();
								if ( particle != null ) {
									ParticleEffect data = new ParticleEffect();
									data.particle = particle;
									// Only the visible particle is tracked for cleanup; the smoke
									// object is not added to m_EffectList.
									m_EffectList.Add( data );
								}
							}
						}

						break;
					}
				}
			}
		}
		return result;
	}

	/// <summary>
	/// レベルを取得して始めの1回だけレベル分のエフェクトを発生
	/// </summary>
	public void CreateEffectLevelObject() {
		int prev, now;
		this.CreateEffectLevelObject( out prev, out now );
	}

	/// <summary>
	/// 呼ばれたとき1つ前のレベルと現在のレベルを返す
	/// </summary>
	public void CreateEffectLevelObject( out int prevLevel, out int nowLevel ) {
		// If no effect spawns, both outputs keep the old level; otherwise prev is the new level
		// minus one and now is the new level.
		prevLevel = m_FacilityLevel;
		nowLevel = m_FacilityLevel;
		m_FacilityLevel = GameController.GetFacilityDecoSubCount( FacilityDecoID, true );

		FacilityDecoCsv.LevelParam levelParam = GameController.GetFacilityDecoLevelParam( this.FacilityDecoID, m_FacilityLevel );
		if ( levelParam != null ) {
			// カウントダウン用
			m_WaitTime = levelParam.ProductionTime;
		}
		
		if ( CreateEffectLevelObject( m_FacilityLevel ) ) {
			prevLevel = m_FacilityLevel - 1;
			nowLevel = m_FacilityLevel;
		}
	}

	public bool CheckMaxLevel() {
		return m_FacilityLevel >= MAX_LEVEL;
	}

	public Transform NextLevelObject() {
		// Returns the part at index m_FacilityLevel, or null above MAX_LEVEL or when that slot is
		// empty.
		if ( m_FacilityLevel > MAX_LEVEL ) {
			return null;
		}
		if ( LevelObject[m_FacilityLevel] == null ) {
			return null;
		}
		return LevelObject[m_FacilityLevel].transform;
	}

	public void PurchaseSet() {
		this.DisableFirstApply();
	}

	public void DisableFirstApply() {
		// Marking the snap as applied stops Update's one-time forced level snap.
		m_FirstApply = true;
	}

	/// <summary>
	/// エフェクトを消す
	/// </summary>
	private void UpdateParticleEffect() {
		// Each effect emits for 6 s, then waits 2 s more after emission stops before it is
		// destroyed; i-- after Remove keeps the next entry from being skipped.
		for ( int i = 0; i < m_EffectList.Count; i++ ) {
			if ( m_EffectList[i].particle.emit == true ) {
				m_EffectList[i].startTime += Time.deltaTime;
				if ( m_EffectList[i].startTime >= 6.0f ) {
					m_EffectList[i].particle.emit = false;
				}
			} else {
				m_EffectList[i].endTime += Time.deltaTime;
				if ( m_EffectList[i].endTime >= 2.0f ) {
					Destroy( m_EffectList[i].particle.gameObject );
					m_EffectList.Remove( m_EffectList[i] );
					i--;
				}
			}
		}
	}

	private void UpdateEffect() {
		// EFFECT, set by ReqEffect, starts the coroutine once and moves to EFFECT_WAIT; the state
		// returns to WAIT when Effect sets m_EffectFinish.
		switch ( m_State ) {
		case STATE.WAIT:
			break;

		case STATE.EFFECT:
			m_State = STATE.EFFECT_WAIT;
			StartCoroutine( this.Effect() );
			break;

		case STATE.EFFECT_WAIT:
			if ( m_EffectFinish ) {
				m_State = STATE.WAIT;
				m_EffectFinish = false;
			}
			break;
		}
	}

	public bool ReqEffect() {
		// Rejected while an effect is pending or running.
		if ( m_State != STATE.WAIT ) {
			return false;
		}
		m_State = STATE.EFFECT;
		return true;
	}
		     
	private IEnumerator Effect() {
		// Waits until touch is enabled; at level 0 it finishes without locking touch or moving the
		// camera.
		while ( TouchController.m_TouchableFlag == false ) {		
			yield return null;
		}
		int level = GameController.GetFacilityDecoSubCount( FacilityDecoID, true );
		if ( level >= 1 ) {
			TouchController.m_TouchableFlag = false;
			GameCamera.MoveAndSpeed( transform.position + ( Vector3.up * 5.0f ), -1.0f, 8.0f, onComplete: null );
			yield return null;
		} else {
			m_EffectFinish = true;
			yield break;
		}

		while ( GameCamera.IsMoved() ) {
			yield return null;
		}

		float timeMax = 0.5f;
		float time = 0.0f;
		ParticleEmitter particle = null;
		GameObject obj = null;
		Vector3 temp = Vector3.zero;
		Vector3 start = Vector3.zero;
		Vector3 end = Vector3.zero;

		obj = Instantiate( TraceParticlePrefab );
		if ( obj != null ) {
			particle = obj.GetComponent<ParticleEmitter>();
		}
		temp = transform.position;
		temp.z -= 1.0f;
		// The trace particle moves from 20 to 7 units above the facility, 1 unit nearer on z, over
		// 0.5 s; time is clamped so the last Lerp factor is exactly 1.
		start = temp + ( Vector3.up * 20.0f );
		end = temp + ( Vector3.up * 7.0f );

		particle.emit = true;
		particle.minSize = 8.75f;
		particle.maxSize = 10.0f;
		particle.transform.position = start;

		EL_Singleton<SoundManager>.GetInstance().Play( SoundManager.SE.Goddess10Tap );

		while ( true ) {
			time += Time.deltaTime;
			if ( time >= timeMax ) {
				time = timeMax;
			}
			particle.transform.position = Vector3.Lerp( start, end, time / timeMax );

			if ( time >= timeMax ) {
				break;
			}
			yield return null;
		}
		
		particle.emit = false;
		yield return new WaitForSeconds( 1.0f );
		if ( particle != null ) {
			Destroy( particle.gameObject );
			particle = null;
		}

		// 1つ前のレベル
		int prevLevel = 0;
		int nowLevel = 0;

		bool finishFlag = false;

		// 1段階ずつ更新
		for ( int i = 1; i <= level; i++ ) {
			EL_Singleton<SoundManager>.GetInstance().Play( SoundManager.SE.StarDrop );

			// A true result sets nowLevel, and false sets prevLevel. Example: level 2 with three
			// parts gives prev 0 and now 2; with only two parts, i=2 is out of range, giving prev
			// 2 and now 1, so no dialog appears.
			if ( CreateEffectLevelObject( i ) ) {
				nowLevel = i;
				
			} else {
				prevLevel = i;
			}

			yield return null;

			// Force shows parts up to i fully once their smoke has spawned.
			this.UpdateLevelObject( i, force: true );

			yield return null;

			yield return new WaitForSeconds( 0.2f );
		}

		yield return new WaitForSeconds( 1.0f );

		// Waits for the level-up dialog's onClosed before finishing.
		if ( prevLevel < nowLevel ) {     //昨レベルが今より下だった時
			UIController.OpenDialogFacilityDecoLevelUp( this.FacilityDecoID, prevLevel, nowLevel, onClosed: () => {
				finishFlag = true;
			} );
			while ( finishFlag == false ) {
				yield return null;
			}
		}

		// Restores touch and signals UpdateEffect to return to WAIT.
		TouchController.m_TouchableFlag = true;
		m_EffectFinish = true;
	}


	public class ParticleEffect {
		public ParticleEmitter		particle	= null;
		public float				startTime	= 0.0f;
		public float				endTime		= 0.0f;
	}

	public enum STATE {
		WAIT,
		EFFECT,
		EFFECT_WAIT,

		NUM,
	}


	/// <summary>
	/// ソートの要素
	/// </summary>
	private class ItemMenuComparer : Comparer<ItemList> {
		/// <summary>
		/// Orders by UnLockLevel ascending, then by ObjectId ascending, using integer differences.
		/// </summary>
		public override int Compare(ItemList x, ItemList y) {
			ItemListParam param = GameController.sInstance.m_ItemList;	//!< アイテムマスタ

			// レベル > object_id
			if( param.Param[(int)x].UnLockLevel == param.Param[(int)y].UnLockLevel )
			{
				return param.Param[(int)x].ObjectId - param.Param[(int)y].ObjectId;
			}
			else
			{
				return param.Param[(int)x].UnLockLevel - param.Param[(int)y].UnLockLevel;
			}

		}
	}
}
