/*
 * Runs the popup for one processing facility. OpenUI binds it to a ProcessingFacilityManager, then
 * SetUIData and SetUpMenuItemButton lay out one page of item buttons, SetReserveSpace draws the
 * reserve queue and SetEnhanceLevel draws the enhance stars. A tapped item button goes through
 * ButtonPressed to SetTargetItem, which fills the material panel chosen by facility id and opens
 * the shutter with the needed materials. The cook button calls StartMakeItem, which checks
 * material shortfalls, free cats and queue capacity before queuing the item. Shared state set by
 * OpenUI and used by every later call includes m_FacilityManager, m_Page, m_SelectButton and
 * m_UpdateSprites, which holds icons kept hidden until their dynamic load is done. m_UIOpenCount
 * makes the texture retain in OpenUI and the release in CloseUI happen once each.
 */
using UnityEngine;
using System.Collections.Generic;
using DynamicAtlas;

/// <summary>
/// 精錬施設UIクラス
/// </summary>
public class ProcessingFacilityUI : MonoBehaviour
{

	/// <summary>
	/// 加工ボタンのID
	/// </summary>
	public enum CREATE_BUTTON_ID
	{
		NONE = -1,
		/// <summary>
		/// These values are also indexes into m_Infos. CloseUI loops up to MAX and SetTargetItem
		/// fills the first four entries, so m_Infos needs at least four panels, stored in this
		/// order.
		/// </summary>
		FACILITY,
		FLORIST,
		JEWELRY,
		SCOOP,
		MAX,
	}
		
	/// <summary>
	/// 各加工ボタンに対しての情報
	/// </summary>
	[System.Serializable]
	public class Informations {
		/// <summary>
		/// One panel's widgets. m_GoodsInfromation is the root that plays OpenDialog/CloseDialog
		/// and that CloseUI shrinks to zero scale. m_Material holds the material slots filled by
		/// SetTargetItem, which uses indexes 0 to 3.
		/// </summary>
		public GameObject m_GoodsInfromation;
		public ItemIconSprite[] m_Material;
		public FlowerColorPalette[] m_ColorPalettes;
		public TextMeshHelper m_TargetName;
		public TextMeshHelper m_TargetTime;
		public TextMeshHelper m_CookButtonText;
		public exSprite m_CookButtonSprite;
	}

	/// <summary>
	/// Indexed by CREATE_BUTTON_ID. The panel used depends on the facility id: FLORIST,
	/// JEWELRYSTUDIO and FISHBAITFACTORY have their own entries, and every other facility uses
	/// FACILITY.
	/// </summary>
	public List<Informations> m_Infos;
	public FacilityReserveAnimation m_ReserveAnimation;
    public exSpriteBorder m_BgWaku;
    public exSpriteBorder m_BgBase;
    public exSprite m_BgTile;
    public exSprite m_ArrowSprite;
    public TextMesh m_AccountText;

    public GameObject m_FrontPage;

    /// <summary>
    /// One page of item buttons; its Length is the page size in every paging formula. ButtonPressed
    /// matches the pressed button by name, so names must be unique. Layout positions and
    /// m_MenuItemBGColors cover eight slots.
    /// </summary>
    public GameObject[] m_MenuItemButton;
    /// <summary>
    /// The highlighted menu button, or null. Tapping the same button again clears it and closes the
    /// info panel.
    /// </summary>
    private GameObject m_SelectButton;
	
	public GameObject m_AddPageButton;
	public GameObject m_DegPageButton;

	[SerializeField]
	private Material[] m_UsedMaterials;

	/// <summary>
	/// Only moves between 0 and 1, so a second OpenUI without a CloseUI does not retain the
	/// materials twice, and CloseUI releases only what was retained.
	/// </summary>
	private int m_UIOpenCount = 0;

    public GameObject m_UseItemUISprite;

    public exSpriteBorder[] m_ReserveFrameList;
    public exSprite[] m_ReserveItemList;
    public exSpriteBorder[] m_ReserveEnhanceFrameList;
    public exSpriteBorder m_ReserveGrowMeter;
    public TextMeshHelper m_ReserveGrowTimerFont;
    public GameObject m_ReserveShortTimeBtn;
    public TextMeshHelper m_ReserveShortTimeRubyFont;
    public GameObject m_ReserveEffect;
    public GameObject m_ReserveAddSpace;
    public TextMeshHelper m_ReserveAddSpaceRubyFont;
    public GameObject m_ReserveTopLine;
    public GameObject m_ReserveBottomLine;
    [HideInInspector]
    public ProcessingFacilityManager m_FacilityManager;
    /// <summary>
    /// Created on demand by the sInstance getter; isActive only reads it.
    /// </summary>
    private static ProcessingFacilityUI _sInstance;
    private List<GameObject> m_UseItemObjList = new List<GameObject>();
    public enum UIState
    {
        NONE = -1,
        STARTOPEN,
        OPEN,
        OPENED,
        TURNBOARD,
        TURNEND,
        CLOSE
    }
    /// <summary>
    /// Written only through SetUIState. The ReturnButton handler checks it for OPEN.
    /// </summary>
    private UIState m_UIState;
    public enum FacilityUIBoardState
    {
        NONE = -1,
        FRONT,
        BACK
    }
    private FacilityUIBoardState m_UIBoardState;
    /// <summary>
    /// Progress of the turn animation in TurnUI: it rises to 1 while m_TurnAnimFlag is false, then
    /// falls back to 0.
    /// </summary>
    private float m_TurnDeltaTime;
    private bool m_TurnAnimFlag;
    /// <summary>
    /// Counted up by 0.1 per CloseUIDelay call rather than by frame time. With the default end of
    /// 5, about fifty calls pass before the CLOSE state is set.
    /// </summary>
    private float m_CloseDelayDeltaTime = 0;
    private float m_CloseDelayEndTime = 5f;
    /// <summary>
    /// Costs cached for the ruby dialogs: the add-space cost is set in SetReserveSpace and the
    /// time-skip cost is refreshed every frame by SetTimer.
    /// </summary>
    private int m_ReserveAddSpaceRubyCount;
    private int m_ReserveShortTimeRubyCount;
    /// <summary>
    /// While true, TurnUI sets TURNEND on its first call and skips the scaling animation.
    /// </summary>
    private bool debug_flag = true;
    /// <summary>
    /// Reserve slot 0 shows its icon higher (y 70) than the other slots (y 35); RefreshReserveFrame
    /// picks one of these by slot index.
    /// </summary>
    private static Vector3 RESERVE_ITEM_MAIN_POS = new Vector3(0, 70, -2);
    private static Vector3 RESERVE_ITEM_SUB_POS = new Vector3(0, 35, -2);
    private static Color DEFAULT_RESERVE_FRAME_COLOR = Color.white;
    private static Color BOOST_RESERVE_FRAME_COLOR = Color.red;
    /// <summary>
    /// Recipes have four material fields (Material_0..3 with MaterialCount_0..3), and every
    /// material loop runs over this many slots.
    /// </summary>
    private static readonly int MAX_MATERIAL_NUMBER = 4;
    /// <summary>
    /// Needed count per material slot, with 0 for an empty slot. SetTargetItem replaces the array
    /// on each selection.
    /// </summary>
    private int[] m_NeedItemCount = new int[MAX_MATERIAL_NUMBER];
    [System.Serializable]
    public class EnhanceUI
    {
        public GameObject m_BaseButton;
        /// <summary>
        /// Total horizontal span over which SetEnhanceLevel spreads the stars, centred on zero.
        /// </summary>
        public float m_StarWidth;
        public List<exSprite> m_UnlockStars = new List<exSprite>();
        public List<exSprite> m_LockStars = new List<exSprite>();
    }
    [SerializeField]
    private EnhanceUI m_EnhanceUI = new EnhanceUI();
    /// <summary>
    /// Background colour per button slot index, used by SetUpMenuItemButton. It must have at least
    /// as many entries as m_MenuItemButton.
    /// </summary>
    private static Color[] m_MenuItemBGColors = {
		new Color(255f/255f, 146f/255f, 141f/255f),
		new Color(255f/255f, 200f/255f, 61f/255f),
		new Color( 98f/255f, 204f/255f, 255f/255f),
		new Color(220f/255f, 255f/255f,  98f/255f),
		new Color(237f/255f, 185f/255f, 255f/255f),
		new Color(255f/255f, 146f/255f, 141f/255f),
		new Color(255f/255f, 200f/255f,  61f/255f),
		new Color( 98f/255f, 204f/255f, 255f/255f),
	};
    /// <summary>
    /// Zero-based page index. The first item on a page is m_Page * m_MenuItemButton.Length.
    /// </summary>
    private int m_Page = 0;

	[HideInInspector]
	public ItemList m_TargetItem;

    [SerializeField]
    private OneShot m_EnhanceParticle;

	/// <summary>
	/// Add-space cost indexed by the current reservable slot count. For example, 4 slots cost 20 to
	/// extend and 6 slots cost 100. GetAddSpaceRubyCount returns 999 past the end of the table.
	/// </summary>
	static int[] ADD_SPACE_RUBY_COUNT = {
		5, 5, 5, 5, 20, 50, 100, 150, 200, 200, 200
	};

	/// <summary>
	/// Maps the pressed menu button to an item in the manager's list. With 8 buttons on page 1,
	/// button 2 selects item 2 + 1*8 = 10. On page 0 the index is just i, the same value as the
	/// offset formula.
	/// </summary>
	public void ButtonPressed( ButtonManager iButton ) {
		for (int i = 0; i < m_MenuItemButton.Length; i++) {
			if (iButton.name == m_MenuItemButton [i].name) {
				if (m_Page > 0) {
					//2つ目以降のページの場合、スキップ分加算する
					SetTargetItem (m_FacilityManager.m_ItemMenuList [i + m_Page * m_MenuItemButton.Length], i, m_FacilityManager.m_ProcessingFacilityId);
				} else {
					SetTargetItem (m_FacilityManager.m_ItemMenuList [i], i, m_FacilityManager.m_ProcessingFacilityId);
				}
				// Stops after the first name match; the switch below still runs for the same
				// button.
				TutorialController.OnTapPopupItem(iButton.name);
				break;
			}
		}
		// Pressing the cook button pauses its idle animation. ButtonMoved and ButtonReleased start
		// it again.
		switch (iButton.name) {
		case "CookButton":
				CookButtonAnimationManager.sInstance.StopAnimate ();
			break;
		}
	}

	/// <summary>
	/// Restarts the cook button animation when the cook button reports a move, the counterpart of
	/// the stop in ButtonPressed.
	/// </summary>
	public void ButtonMoved (ButtonManager iButton)
	{
		switch (iButton.name) {
		case "CookButton":
				CookButtonAnimationManager.sInstance.StartAnimate ();
			break;
		}
	}

	/// <summary>
	/// Routes releases by GameObject name. Only the listed names do anything.
	/// </summary>
	public void ButtonReleased( ButtonManager iButton ) {
		switch( iButton.name ) {
		case "CloseButton":
			OnEscape();
			break;

		// Opens the purchase dialog with the cost SetReserveSpace cached for the next slot,
		// passing this GameObject along.
		case "AddSpace":
			UIController.OpenUseRubyDialog(m_ReserveAddSpaceRubyCount, this.gameObject, CautionDetailType.EXTEND);
			break;

		// The cost shown is the one SetTimer computed from the remaining time of the current item.
		case "ShortTimeBtn":
			UIController.OpenUseRubyDialog(m_ReserveShortTimeRubyCount, this.gameObject, CautionDetailType.SKIPTIME);
			break;

		case "ReturnButton":
			// The shutter is reset only while the state is OPEN. The tutorial callback runs either
			// way.
			if (m_UIState == UIState.OPEN) {
				ShutterParentManager.ResetSortFrame ();
				ShutterNormalManager.sInstance.SetInnerShutter (null, null, false);
			}
			TutorialController.OnTapButton (Tutorial.ButtonType.FACILITY_RETURN);
			break;

		// Tries to queue the selected item, then resumes the button animation whatever
		// StartMakeItem decided.
		case "CookButton":
				StartMakeItem();
				CookButtonAnimationManager.sInstance.StartAnimate();
			break;

		case "AddPage":
			AddPage ();
			break;

		case "DegPage":
			DegPage ();
			break;

		// Closes this popup first, then opens the enhance detail dialog for the same facility id.
		case "EnhanceButton":
			OnEscape();
			UIController.OpenFacilityEnhanceDetailDialog(new FacilityEnhanceDataModel((FACILITY_ID)m_FacilityManager.m_ProcessingFacilityId));
			break;

		}
	}

	/// <summary>
	/// Never creates the instance. Without one it returns false even with force set; with one,
	/// force skips the activeSelf check.
	/// </summary>
	public static bool isActive (bool force = false)
	{
		if (_sInstance != null) {
			if (_sInstance.gameObject.activeSelf || force) {
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// Lazily builds the popup from the resource prefab under the scene object named "UI". It
	/// returns null, with nothing cached, if "UI" is missing or the load or instantiate fails, so
	/// the next access tries again.
	/// </summary>
	public static ProcessingFacilityUI sInstance
	{
		get {
			if( _sInstance == null ) {
				GameObject uiParent = GameObject.Find("UI");
				if( uiParent == null ) {
					return null;
				}
				// リソースからプレハブをロードする
				UnityEngine.Object obj = ResUtils.LoadResource( "Dialog/FacilityPopUpEnhance" );
				if( obj == null ) {
					return null;
				}
				GameObject o = Instantiate( obj ) as GameObject;
				if( o == null ) {
					return null;
				}
				// Assigning transform.parent keeps the world position, so the prefab's local
				// position is saved and put back after reparenting.
				Vector3 pos = o.transform.localPosition;
				o.transform.parent = uiParent.transform;
				o.transform.localPosition = pos;
				o.name = "FacilityPopUp";
				_sInstance = o.GetComponent<ProcessingFacilityUI>();
			}
			return _sInstance;
		}
	}

	/// <summary>
	/// Icons whose renderers were turned off while their dynamic sprite loads. Entries are added by
	/// SetUIData and RefreshReserveFrame and cleared on open, paging and close.
	/// </summary>
	private List<exSprite> m_UpdateSprites = new List<exSprite>();
    /// <summary>
    /// Each physics step hands the pending icons to SpriteUtility.RendererEnabledIfLoadCompleted.
    /// </summary>
    private void FixedUpdate()
    {
        SpriteUtility.RendererEnabledIfLoadCompleted(m_UpdateSprites);
    }

    /// <summary>
    /// The reserve timer is redrawn every frame only while the bound facility has waiting items.
    /// Escape behaves like the close button.
    /// </summary>
    private void Update()
    {
        if (m_FacilityManager != null && m_FacilityManager.m_WaitTimeList.Count > 0)
        {
            SetTimer();
        }
		if( Input.GetKeyDown( KeyCode.Escape ) ) {
			OnEscape();
		}
    }

    /// <summary>
    /// UIが外から触られた際に呼ばれるメソッド
    /// </summary>
    public void OpenUI(ProcessingFacilityManager facility)
    {
		// Retain only on the first open; CloseUI releases and brings the count back to 0.
		if ( m_UIOpenCount <= 0 ) {
			m_UIOpenCount++;
			TextureManager.Retains ( m_UsedMaterials );
		}
        // Cleared before SetUIData and SetReserveSpace register this open's icons.
        m_UpdateSprites.Clear();
        m_FacilityManager = facility;
        // The account text is hidden by default and shown again below only for a bait factory,
        // together with the fishing UI.
        if(m_AccountText != null)
        {
            m_AccountText.gameObject.SetActive(false);
        }
        // 釣りえさ加工所の場合、釣りの情報に移行する
        if (m_FacilityManager.IsBaitFactory())
        {
            // 釣りの情報を表示し直す
            if (m_AccountText != null)
            {
                m_AccountText.gameObject.SetActive(true);
            }
            UIController.SetFishingUI(true, true);
        }
		// Both page buttons start hidden. Only AddPage can be turned on here, because an open
		// always starts on page 0.
		m_AddPageButton.SetActive(false);
		m_DegPageButton.SetActive(false);
		// Paging is considered only when the menu list fills at least one page.
		if (m_FacilityManager.m_ItemMenuList.Count >= m_MenuItemButton.Length) {
			int activeItemNum = 0;
			GetFacilityInfoInFacilityId getFacilityInfo = new GetFacilityInfoInFacilityId (m_FacilityManager.m_ProcessingFacilityId);
			for (int i = 0; i < m_FacilityManager.m_ItemMenuList.Count; i++) {
				ItemListParam itemList = GameController.sInstance.m_ItemList;
				ItemList listNum = m_FacilityManager.m_ItemMenuList [i];
				// An item counts as unlocked by bait unlock for the bait factory and by
				// IsUnlockedLevel for any other facility, the same test SetUIData uses.
				if ((getFacilityInfo.GetItemList () != ItemList.FISHBAITFACTORY && itemList.Param [(int)listNum].IsUnlockedLevel)
					|| (getFacilityInfo.GetItemList () == ItemList.FISHBAITFACTORY && FishingController.IsUnlockBait (listNum))) {
					activeItemNum++;
				}
			}
			int displayNum = m_MenuItemButton.Length;
			// More pages are offered when the unlocked items overflow one page, or when they
			// exactly fill whole pages while locked items remain for the locked preview. Example
			// with 8 buttons: 10 items with 8 unlocked gives 8 > 8 false, but 8 % 8 == 0 and 10 !=
			// 8, so AddPage is shown.
			if (activeItemNum > displayNum || (activeItemNum % displayNum == 0 && m_FacilityManager.m_ItemMenuList.Count != activeItemNum)) {
				m_AddPageButton.SetActive(true);
			}
		}
		// Each open starts on the first page, with no index offset.
		m_Page = 0;
		int indexOffset = 0;
		SetUIData (indexOffset);
        // Passing true redraws every reserve slot and spawns no boost particle.
        SetReserveSpace(m_FacilityManager.GetWaitItemList(), true);
		m_ReserveAnimation.StartOpen ();
		//強化ボタンの制御
		if (m_FacilityManager.canEnhance) {
			SetEnhanceLevel ();
			if (SaveDataManager.IsTutorialEnd ("FacilityEnhance")) {
				//施設強化ボタン有効化
				m_EnhanceUI.m_BaseButton.SetActive (true);
			}
		} else {
			m_EnhanceUI.m_BaseButton.SetActive (false);
		}
        // Activated last, after all widgets have their data.
        this.gameObject.SetActive(true);
		// Records that the florist menu was opened while the "Florist" tutorial is still running.
		if(!TutorialController.IsTutorialEnd("Florist") && m_FacilityManager.m_ProcessingFacilityId == (int)FACILITY_ID.FLORIST){
			Tutorial_Florist.HasOpenFloristMenu = true;
		}

    }

	/// <summary>
	/// ページング処理実行時の表示更新に使用
	/// 基本はOpenUIと同じ処理
	/// </summary>
	private void SetPagingUI(){
		// Repaints for the current m_Page the way OpenUI does, but leaves the texture counter,
		// page-count check and enhance stars alone.
		m_UpdateSprites.Clear();
		if(m_AccountText != null)
		{
			m_AccountText.gameObject.SetActive(false);
		}
		// 釣りえさ加工所の場合、釣りの情報に移行する
		if (m_FacilityManager.IsBaitFactory())
		{
			// 釣りの情報を表示し直す
			if (m_AccountText != null)
			{
				m_AccountText.gameObject.SetActive(true);
			}
			UIController.SetFishingUI(true, true);
		}
		// DegPage is shown only on later pages and AddPage only on the first, so these buttons
		// move between page 0 and page 1.
		m_DegPageButton.SetActive (m_Page > 0);
		m_AddPageButton.SetActive( m_Page == 0 );

        // 2ページ目以降のインデックスオフセットを計算する
		int indexOffset = m_Page * m_MenuItemButton.Length;
		SetUIData (indexOffset);
        SetReserveSpace(m_FacilityManager.GetWaitItemList(), true);
		m_ReserveAnimation.StartOpen ();
		this.gameObject.SetActive(true);
	}

    /// <summary>
    /// Fills each button slot from m_ItemMenuList starting at indexOffset. Unlocked items get live
    /// buttons. Only the first locked item on the page is shown, grey and untappable, with its
    /// unlock level. Other locked slots and slots past the list end are hidden. MenuItemCount
    /// counts the shown buttons, and SetUpMenuItemButton lays out that many leading slots, which
    /// match the shown ones when unlocked items come before locked ones in the list.
    /// </summary>
    private void SetUIData(int indexOffset)
    {
        ItemListParam ipl = GameController.sInstance.m_ItemList;
		int MenuItemCount = 0;
		bool isFirstLockItem = false;
        // Restores the background scales that TurnUI shrinks.
        m_BgWaku.scale = Vector2.one;
        m_BgBase.scale = new Vector2(2f, 2f);
        m_BgTile.scale = new Vector2(12f, 8f);

		m_UpdateSprites.Clear();

		for (int i = 0; i < m_MenuItemButton.Length; ++i)
		{
			// アイテムリストの長さオーバー or 開いたページ数のアイテム総数オーバーならボタンそのものを隠す
			if (i < m_FacilityManager.m_ItemMenuList.Count && i + indexOffset < m_FacilityManager.m_ItemMenuList.Count)
			{
                // On page 0 indexOffset is 0, so both branches read item i + indexOffset.
                ItemList param = (m_Page <= 0) ? m_FacilityManager.m_ItemMenuList[i]
                                               : m_FacilityManager.m_ItemMenuList[i + indexOffset];
                // The facility's item list decides whether bait unlock or level unlock applies, as
                // in OpenUI.
                GetFacilityInfoInFacilityId getFacilityInfo = new GetFacilityInfoInFacilityId (m_FacilityManager.m_ProcessingFacilityId);
				if ((getFacilityInfo.GetItemList () != ItemList.FISHBAITFACTORY && ipl.Param [(int)param].IsUnlockedLevel)
					|| (getFacilityInfo.GetItemList () == ItemList.FISHBAITFACTORY && FishingController.IsUnlockBait (param))) {
					m_MenuItemButton [i].SetActive (true);
					// Live buttons get their collider back and a white frame, because the same
					// objects may have been a locked slot before.
					m_MenuItemButton [i].GetComponent<BoxCollider> ().enabled = true;
					m_MenuItemButton [i].GetComponent<exSpriteBorder> ().color = Color.white;

					foreach (Transform element in m_MenuItemButton[i].transform)
					{
						switch (element.name)
						{
						case "Item":
							exSprite iconSprite = element.GetComponent<exSprite>();
							
							// Cancels any load still pending from an earlier page, then loads the
							// new icon with its renderer off. FixedUpdate turns the renderer on
							// through m_UpdateSprites once loading is done.
							iconSprite.CancelLoad();
							SpriteUtility.SetItemDynamicSprite(iconSprite, param, ResourceLoader.PRIORITY.PRIORITY_NORM);
							iconSprite.LoadDynamicSprite(ResourceLoader.PRIORITY.PRIORITY_HIGH);
							iconSprite.GetComponent<Renderer>().enabled = false;
							m_UpdateSprites.Add(iconSprite);
							iconSprite.color = Color.white;
							break;

						case "Key":
							element.gameObject.SetActive(false);
							break;

						case "ItemCount":
							// The held count label appears only when FacilityItemCount is above 1.
							int count = ipl.Param[(int)param].FacilityItemCount;

							if(count > 1){
								element.gameObject.SetActive(true);
								element.GetComponent<TextMeshHelper>().SetText(string.Format(GameString.GetString("SHOP_HOLD_TEXT", false, true), count.ToString()));
							}else{
								element.gameObject.SetActive(false);
							}
							break;
						}
					}
					GameObject key = m_MenuItemButton [i].transform.FindChild("Key").gameObject;
					key.SetActive(false);
					//ロックされて無いアイテムが何個あるか
					MenuItemCount++;
				} else {
					// Only the first locked item per page is previewed. isFirstLockItem also tells
					// SetUpMenuItemButton to grey the last shown background.
					if (!isFirstLockItem) {
						isFirstLockItem = true;
                        m_MenuItemButton[i].SetActive(true);
						// The collider is disabled so tapping a locked item does nothing.
						m_MenuItemButton [i].GetComponent<BoxCollider> ().enabled = false;
						m_MenuItemButton [i].GetComponent<exSpriteBorder> ().color = Color.gray;
						foreach (Transform element in m_MenuItemButton[i].transform)
						{
							switch (element.name)
							{
							case "Item":
								exSprite iconSprite = element.GetComponent<exSprite>();
								
								iconSprite.CancelLoad();
								SpriteUtility.SetItemDynamicSprite(iconSprite, param, ResourceLoader.PRIORITY.PRIORITY_NORM);
								iconSprite.LoadDynamicSprite(ResourceLoader.PRIORITY.PRIORITY_HIGH);
								iconSprite.GetComponent<Renderer>().enabled = false;
								m_UpdateSprites.Add(iconSprite);
								iconSprite.color = Color.gray;
								break;

							case "Key":
								element.gameObject.SetActive(true);
								// Three label layouts: an item with a fishing level requirement
								// outside the bait factory shows both star level and fishing
								// level; other non-bait items show only the star level; bait
								// factory items show only the bait unlock level, taken from the
								// fishing bait parameters.
								if (ipl.Param[(int)param].UnLockFishingLevel > 0 && getFacilityInfo.GetItemList () != ItemList.FISHBAITFACTORY) {
									element.FindChild("Star").gameObject.SetActive(true);
									element.FindChild("Star/Level").GetComponent<TextMeshHelper> ().SetText (ipl.Param [(int)param].UnLockLevel.ToString ());
									element.FindChild ("Fish").gameObject.SetActive (true);
									element.FindChild ("Fish/Level").GetComponent<TextMeshHelper> ().SetText (ipl.Param [(int)param].UnLockFishingLevel.ToString ());
								} else if (getFacilityInfo.GetItemList () != ItemList.FISHBAITFACTORY) {
									element.FindChild("Star").gameObject.SetActive(true);
									element.FindChild("Star/Level").GetComponent<TextMeshHelper>().SetText(ipl.Param[(int)param].UnLockLevel.ToString());
                                    element.FindChild("Fish").gameObject.SetActive(false);
								} else {
									element.FindChild("Fish").gameObject.SetActive(true);
									element.FindChild("Fish/Level").GetComponent<TextMeshHelper>().SetText(FishingController.GetFishingBaitParam(param).UnlockLevel.ToString());
									element.FindChild("Star").gameObject.SetActive(false);
								}
								break;

							case "ItemCount":
								element.gameObject.SetActive(false);
								break;
							}
						}
						//ロックされて無いアイテムが何個あるか
						MenuItemCount++;
					} else {
						// Any further locked items on this page are hidden.
						m_MenuItemButton [i].SetActive (false);
						m_MenuItemButton [i].GetComponent<BoxCollider> ().enabled = false;
					}
				}
			} else {
				m_MenuItemButton [i].SetActive (false);
				m_MenuItemButton [i].GetComponent<BoxCollider> ().enabled = false;
			}
		}
		// Layout depends on how many buttons are shown, counting the locked preview.
		SetUpMenuItemButton (MenuItemCount, ipl, isFirstLockItem);
    }

	/// <summary>
	/// Places and scales the first menuCount buttons. Two or three buttons are drawn at scale 2 in
	/// one centred row at y 215. Four sit in one row at y 215 at scale 1.5. Any other count uses
	/// the default two rows of four at y 300 and 140 at scale 1.5.
	/// </summary>
	private void SetUpMenuItemButton(int menuCount, ItemListParam param, bool isLockItem){
		Vector2 ButtonScale = new Vector2(1.5f, 1.5f);
		Vector3 ItemPos = new Vector3(-25f, 52, -2);
		Vector3 StarPosX = new Vector3(57f, -95, -1);
		Vector3 FishPosX = new Vector3(-5, -95, -1);
		Vector3 LockPos = new Vector3(40, -50, -3);
		Vector3 LockScale = Vector3.one;
		//位置設定
		Vector3[]bpv ={
			new Vector3(-200, 300, 0),
			new Vector3(-70, 300, 0),
			new Vector3(60, 300, 0),
			new Vector3(190, 300, 0),

			new Vector3(-200, 140, 0),
			new Vector3(-70, 140, 0),
			new Vector3(60, 140, 0),
			new Vector3(190, 140, 0),
		};
		// Counts not listed here, such as 1 or 5 to 8, keep the default grid and sizes set above.
		switch (menuCount) {
		case 2:
			ItemPos = new Vector3 (-40, 80, -2);
			StarPosX = new Vector3 (80, -140, -1);
			FishPosX = new Vector3 (5.4f, -140, -1);
			LockScale = new Vector3 (1.5f, 1.5f, 1);
			LockPos = new Vector3 (55, -60, -3);
			ButtonScale = new Vector2 (2, 2);
			bpv [0] = new Vector3 (-125, 215, 0);
			bpv [1] = new Vector3 (125, 215, 0);
			break;
		case 3:
			ItemPos = new Vector3 (-40, 80, -2);
			StarPosX = new Vector3 (80, -140, -1);
			FishPosX = new Vector3 (5.4f, -140, -1);
			LockScale = new Vector3 (1.5f, 1.5f, 1);
			LockPos = new Vector3 (55, -60, -3);
			ButtonScale = new Vector2 (2, 2);
			bpv [0] = new Vector3 (-175, 215, 0);
			bpv [1] = new Vector3 (0, 215, 0);
			bpv [2] = new Vector3 (175, 215, 0);
			break;
		case 4:
			ButtonScale = new Vector2 (1.5f, 1.5f);
			bpv [0] = new Vector3 (-200, 215, 0);
			bpv [1] = new Vector3 (-70, 215, 0);
			bpv [2] = new Vector3 (60, 215, 0);
			bpv [3] = new Vector3 (190, 215, 0);
			break;
		default:
			break;
		}
		// Position, scale and rotation are reset before SetDefaultPos, which is called after the
		// new placement.
		for (int i = 0; i < menuCount; i++) {
			m_MenuItemButton [i].transform.localPosition = bpv[i];
			m_MenuItemButton [i].transform.localScale = Vector3.one;
			m_MenuItemButton [i].transform.localEulerAngles = Vector3.zero;
			m_MenuItemButton [i].GetComponent<exSpriteBorder> ().scale = ButtonScale;
			m_MenuItemButton[i].GetComponent<FacilityButton> ().SetDefaultPos ();
			ItemList ilParam = m_FacilityManager.m_ItemMenuList[i];
			foreach (Transform element in m_MenuItemButton[i].transform)
			{
				switch (element.name)
				{
				case "Bg":
					exSpriteBorder bgBorder = element.GetComponent<exSpriteBorder>();
					bgBorder.scale = ButtonScale;
					// The locked preview is always the last shown button, so when one exists that
					// background is set to mid grey (127/255) instead of its slot colour.
					if(i == menuCount -1 && isLockItem != false){
						bgBorder.color = new Color((float)127 / (float)255, (float)127 / (float)255, (float)127 / (float)255, 255f/255f);
					}else{
						bgBorder.color = m_MenuItemBGColors[i];
					}
					break;
				case "Item":
					exSprite iconSprite = element.GetComponent<exSprite>();
					iconSprite.scale = ButtonScale;
					break;
				case "Key":
					element.localPosition = ItemPos;
					element.FindChild("Star").localPosition = StarPosX;
					Transform fishPos = element.FindChild("Fish");
					// Without a fishing level requirement only one level label is visible, so the
					// fish label takes the star's spot.
					if(param.Param[(int)ilParam].UnLockFishingLevel > 0){
						fishPos.localPosition = FishPosX;
					} else {
						fishPos.localPosition = StarPosX;
					}
					break;
				case "ItemCount":
					element.localPosition = LockPos;
					element.localScale = LockScale;
					break;
				}
			}
		}
	}

	/**
	 * 予約アイテム数から加算する工房所数を返す
	 */
    public static int GetAddSpaceRubyCount(int count)
    {
		// Example: 5 reservable slots cost 50 to extend; 11 or more give 999.
		if (count < ADD_SPACE_RUBY_COUNT.Length) {
			return ADD_SPACE_RUBY_COUNT [count];
		} else {
			return 999;
		}
    }

    /// <summary>
    /// Redraws the reserve queue. It sets the cook button label (COOK when the queue is empty,
    /// RESERVE otherwise) on the facility's panel, shows one frame per reservable slot plus one
    /// frame holding the add-space button, and refreshes the item icons. With isAllSpriteRefreshed
    /// false only the newest item is reloaded, and it may get a boost particle.
    /// </summary>
    public void SetReserveSpace(List<FacilityWaitItem> reservedItems, bool isAllSpriteRefreshed)
    {
		if (m_FacilityManager.m_ProcessingFacilityId == (int)FACILITY_ID.FLORIST) {
			m_Infos[(int)CREATE_BUTTON_ID.FLORIST].m_CookButtonText.SetTextByKeyString (reservedItems.Count <= 0 ? "FACILITY_BUTTON_COOK" : "FACILITY_BUTTON_RESERVE", true);
		} else if (m_FacilityManager.m_ProcessingFacilityId == (int)FACILITY_ID.JEWELRYSTUDIO) {
			m_Infos[(int)CREATE_BUTTON_ID.JEWELRY].m_CookButtonText.SetTextByKeyString (reservedItems.Count <= 0 ? "FACILITY_BUTTON_COOK" : "FACILITY_BUTTON_RESERVE", true);
		} else if (m_FacilityManager.m_ProcessingFacilityId == (int)FACILITY_ID.FISHBAITFACTORY) {
			m_Infos [(int)CREATE_BUTTON_ID.SCOOP].m_CookButtonText.SetTextByKeyString (reservedItems.Count <= 0 ? "FACILITY_BUTTON_COOK" : "FACILITY_BUTTON_RESERVE", true);
		} else {
			m_Infos[(int)CREATE_BUTTON_ID.FACILITY].m_CookButtonText.SetTextByKeyString (reservedItems.Count <= 0 ? "FACILITY_BUTTON_COOK" : "FACILITY_BUTTON_RESERVE", true);
			// The scoop factory shares the FACILITY panel but shows its own cook icon, looked up
			// by name in the button's atlas.
			if (m_FacilityManager.m_ProcessingFacilityId == (int)FACILITY_ID.SCOOPFACTORY) {
				m_Infos[(int)CREATE_BUTTON_ID.FACILITY].m_CookButtonSprite.SetSprite (m_Infos[(int)CREATE_BUTTON_ID.FACILITY].m_CookButtonSprite.atlas, m_Infos[(int)CREATE_BUTTON_ID.FACILITY].m_CookButtonSprite.atlas.GetIndexByName ("kakou_btnIcon_scoop"));
			} else {
				m_Infos[(int)CREATE_BUTTON_ID.FACILITY].m_CookButtonSprite.SetSprite (m_Infos[(int)CREATE_BUTTON_ID.FACILITY].m_CookButtonSprite.atlas, m_Infos[(int)CREATE_BUTTON_ID.FACILITY].m_CookButtonSprite.atlas.GetIndexByName ("kakou_btnIcon"));
			}
        }
        if (m_FacilityManager == null) return;
        // Number of slots the facility can hold now, which sets how many frames are shown.
        int ReservableNum = m_FacilityManager.GetFacilityReservableCount();

        // Slot cap. When the reservable count reaches 11, the add-space button is hidden;
        // StartMakeItem uses the same 11 for its isFullExtend flag.
        int BaseMaxNum = 11;	//初期値11
        // Frames are laid out in two rows. For example, ten frames give 6 here, so five or fewer
        // slots fit in one row, hide the bottom line and move the top line up.
        int IconListNum = m_ReserveFrameList.Length / 2 + 1;

        if (ReservableNum < IconListNum)
        {
			//下線OFF
            m_ReserveBottomLine.SetActive(false);
			//表示数が５以下の場合
			//上線位置、下線位置を上へ移動
			m_ReserveTopLine.transform.localPosition = new Vector3(55, 5, 0);
        }
        else
        {
			//下線ON
            m_ReserveBottomLine.SetActive(true);
			//６以上であれば普通に
			m_ReserveTopLine.transform.localPosition = new Vector3(55, 81, 0);
        }

        if (ReservableNum == BaseMaxNum)
        {
            m_ReserveAddSpace.SetActive(false);
        }
        else
        {
            m_ReserveAddSpace.SetActive(true);
        }

        // Frames below ReservableNum are usable slots, the frame at ReservableNum holds the
        // add-space button while under the cap, and the rest are hidden.
        for (int i = 0; i < m_ReserveFrameList.Length; i++)
        {
            if (i < ReservableNum)
            {
                m_ReserveFrameList[i].gameObject.SetActive(true);
            }
            else if (i == ReservableNum && ReservableNum < BaseMaxNum)
            {
                // The add-space button is moved onto the first unusable frame, so it follows the
                // queue as it grows.
                m_ReserveAddSpace.transform.parent = m_ReserveFrameList[i].transform;
                m_ReserveAddSpace.transform.localPosition = new Vector3(0, 35, -3);
				// The cost comes from the slot count. Example: 4 slots cost 20.
				m_ReserveAddSpaceRubyCount = GetAddSpaceRubyCount(ReservableNum);
                m_ReserveAddSpaceRubyFont.SetText(m_ReserveAddSpaceRubyCount.ToString());
                // The cost badge widens with the digits: 5 gives 80, 20 gives 90, 150 gives 105.
                m_ReserveAddSpaceRubyFont.transform.parent.GetComponent<exSpriteBorder>().width =
					m_ReserveAddSpaceRubyCount >= 10
					? (m_ReserveAddSpaceRubyCount >= 100 ? 105 : 90)
					: 80;
                m_ReserveFrameList[i].gameObject.SetActive(true);
            }
            else
            {
                m_ReserveFrameList[i].gameObject.SetActive(false);
            }
        }

        // With an empty queue there is nothing to time or skip, so the time-skip button and
        // progress meter are hidden.
        if (reservedItems.Count == 0)
        {
            m_ReserveShortTimeBtn.SetActive(false);
            m_ReserveGrowMeter.transform.parent.gameObject.SetActive(false);
        }
        else
        {
            m_ReserveShortTimeBtn.SetActive(true);
            m_ReserveGrowMeter.transform.parent.gameObject.SetActive(true);
        }

        for (int i = 0; i < m_ReserveFrameList.Length; i++)
        {
            // The last reserved slot is always redrawn. With an empty list, Count - 1 is -1 and no
            // slot matches.
            if (i == reservedItems.Count - 1)
            {
                // Any earlier boost particle on this frame is removed first, so repeated calls do
                // not stack particles.
                Transform particle = m_ReserveFrameList[i].transform.FindChild("StarParticle");
                if (particle != null)
                {
                    Destroy(particle.gameObject);
                }
                RefreshReserveFrame(i, reservedItems);
                // A boost particle is added only on a partial refresh, when the newest item has a
                // time coefficient other than 1. Slot 0 is larger, so its particle sits higher and
                // at full scale.
                if (!isAllSpriteRefreshed && reservedItems[i].timeCoefficient != 1f)
                {
                    OneShot enhanceParticle = Instantiate(m_EnhanceParticle) as OneShot;
                    enhanceParticle.transform.parent = m_ReserveFrameList[i].transform;
                    enhanceParticle.transform.name = "StarParticle";
                    enhanceParticle.transform.localPosition = i != 0
                        ? new Vector3(0, 30, -10)
                        : new Vector3(0, 60, -10);
                    enhanceParticle.transform.localScale = i != 0 ? new Vector3(0.5f, 0.5f, 0.5f) : new Vector3(1f, 1f, 1f);
                }
            }
            else
            {
                // Older queued items are reloaded only on a full refresh, which avoids restarting
                // loads already shown.
                if (i < reservedItems.Count && reservedItems[i].item != ItemList.NONE)
                {
                    if (isAllSpriteRefreshed)
                    {
                        RefreshReserveFrame(i, reservedItems);
                    }
                }
                else
                {
                    // An empty slot hides its icon and boost frame and gets the default white
                    // frame.
                    m_ReserveItemList[i].gameObject.SetActive(false);
                    m_ReserveEnhanceFrameList[i].gameObject.SetActive(false);
                    m_ReserveFrameList[i].color = DEFAULT_RESERVE_FRAME_COLOR;
                }
            }
        }
    }

    /// <summary>
    /// Reloads the icon for slot i from reservedItems[i], hidden until loaded, resets the frame
    /// colour and shows the boost frame when the item's time coefficient is not 1. Caller must
    /// ensure i is within reservedItems.
    /// </summary>
    private void RefreshReserveFrame(int i, List<FacilityWaitItem> reservedItems)
    {
        m_ReserveItemList[i].transform.localPosition = (i != 0) ? RESERVE_ITEM_SUB_POS : RESERVE_ITEM_MAIN_POS;

        m_ReserveItemList[i].CancelLoad();
        SpriteUtility.SetItemDynamicSprite(m_ReserveItemList[i], reservedItems[i].item, ResourceLoader.PRIORITY.PRIORITY_NORM);
        m_ReserveItemList[i].LoadDynamicSprite(ResourceLoader.PRIORITY.PRIORITY_HIGH);
        m_ReserveItemList[i].GetComponent<Renderer>().enabled = false;
        m_UpdateSprites.Add(m_ReserveItemList[i]);

        m_ReserveFrameList[i].color = DEFAULT_RESERVE_FRAME_COLOR;
        m_ReserveEnhanceFrameList[i].gameObject.SetActive(reservedItems[i].timeCoefficient != 1f);
    }

    /// <summary>
    /// ターゲットアイテムの選択(リスト表示時)
    /// </summary>
    /// <param name="item">アイテムのID</param>
	public void SetTargetItem( ItemList item, int buttonIndex, int facilityId ) {
        // The target is stored before the toggle check, so tapping the selected button again still
        // leaves m_TargetItem set to that item.
        m_TargetItem = item;
        ItemListParam ipl = GameController.sInstance.m_ItemList;
		// Slots with no material stay 0.
		m_NeedItemCount = new int[MAX_MATERIAL_NUMBER];

		// Unselects the previous button every time, whether or not it is the one tapped now.
		if(m_SelectButton != null){
			m_SelectButton.GetComponent<FacilityButton>().ButtonUnSelect();
		}

        // A second tap on the selected button is a toggle off: close the facility's info panel,
        // reset the shutter, clear the selection and stop.
        if (m_SelectButton != null && m_SelectButton == m_MenuItemButton[buttonIndex])
        {
			m_MenuItemButton[buttonIndex].GetComponent<FacilityButton>().ButtonUnSelect();
			if (m_FacilityManager.m_ProcessingFacilityId == (int)FACILITY_ID.FLORIST) {
				m_Infos [(int)CREATE_BUTTON_ID.FLORIST].m_GoodsInfromation.GetComponent<Animation> ().Play ("CloseDialog");
			}else if(m_FacilityManager.m_ProcessingFacilityId == (int)FACILITY_ID.JEWELRYSTUDIO){
				m_Infos [(int)CREATE_BUTTON_ID.JEWELRY].m_GoodsInfromation.GetComponent<Animation> ().Play ("CloseDialog");
			}else if(m_FacilityManager.m_ProcessingFacilityId == (int)FACILITY_ID.FISHBAITFACTORY){
				m_Infos [(int)CREATE_BUTTON_ID.SCOOP].m_GoodsInfromation.GetComponent<Animation> ().Play ("CloseDialog");
			}else{
				m_Infos[(int)CREATE_BUTTON_ID.FACILITY].m_GoodsInfromation.GetComponent<Animation>().Play("CloseDialog");
			}
			//施設用のメニューの解除時はこっち
            ShutterParentManager.ResetSortFrame();
            ShutterNormalManager.sInstance.SetInnerShutter(null, null, false);
            m_SelectButton = null;
            return;
        }

        // From here a new selection is shown.
        m_MenuItemButton[buttonIndex].GetComponent<FacilityButton>().ButtonSelect();
        m_SelectButton = m_MenuItemButton[buttonIndex];
		int inventoryCount = ipl.Param [(int)m_TargetItem].FacilityItemCount;
		// All four panels get the name and time, so whichever one this facility shows is up to
		// date. The held count is added to the name only when above 1.
		for (int i = 0; i < 4; i++) {
			m_Infos[i].m_TargetName.SetTextByKeyString(m_TargetItem.ToString(), true
				, (inventoryCount <= 1 ? string.Empty : " " + string.Format( GameString.GetString( "SHOP_HOLD_TEXT", false, true ), inventoryCount.ToString() ) )
			);
			// An item whose NewFacilityId matches this facility uses NewWaitTime; otherwise it
			// uses WaitTime.
			if (ipl.Param[(int)m_TargetItem].NewFacilityId == facilityId) {
				m_Infos[i].m_TargetTime.SetText( UIUtility.ConvertTime((int)ipl.Param[(int)m_TargetItem].NewWaitTime, japaneseFlag: true) );
			} else {
				m_Infos [i].m_TargetTime.SetText (UIUtility.ConvertTime ((int)ipl.Param [(int)m_TargetItem].WaitTime, japaneseFlag: true));
			}
		}

        // TargetList maps each needed material to its count for the shutter. SortList maps
        // unlocked menu items to how many the player holds.
        Dictionary<ItemList, int> TargetList = new Dictionary<ItemList, int>();
        Dictionary<ItemList, int> SortList = new Dictionary<ItemList, int>();

        // AnyThingShopType NONE reads the four fixed material fields, and FLOWER uses the florist
        // lot. Any other value leaves the material slots as they were, though the rest of the
        // method still runs.
        if (ipl.Param[(int)m_TargetItem].AnyThingShopType == ShopType.NONE) {
			//ブーケ、アクセサリー、アイテム、これ以外のドロップ装備があればここでif文分けすれば何とかなる
			switch (ipl.Param [(int)m_TargetItem].ShopType) {
			// Jewellery recipes fill the JEWELRY panel.
			case ShopType.JEWELLERY:
				for (int i = 0; i < MAX_MATERIAL_NUMBER; i++) {
					ItemList materialItem = i == 0 ? ipl.Param [(int)m_TargetItem].Material_0
						: (i == 1 ? ipl.Param [(int)m_TargetItem].Material_1
							: (i == 2 ? ipl.Param [(int)m_TargetItem].Material_2 : ipl.Param [(int)m_TargetItem].Material_3));
					int materialCount = i == 0 ? ipl.Param [(int)m_TargetItem].MaterialCount_0
						: (i == 1 ? ipl.Param [(int)m_TargetItem].MaterialCount_1
							: (i == 2 ? ipl.Param [(int)m_TargetItem].MaterialCount_2 : ipl.Param [(int)m_TargetItem].MaterialCount_3));
					// Empty material slots are hidden. Dictionary.Add throws if the same material
					// is in two slots of one recipe.
					if (materialItem != ItemList.NONE) {
						foreach (Transform element in m_Infos [(int)CREATE_BUTTON_ID.JEWELRY].m_Material [i].transform) {
							switch (element.name) {
							case "Number":
								element.GetComponent<TextMeshHelper> ().SetText (materialCount.ToString ());
								break;
							}
						}
						TargetList.Add (materialItem, materialCount);
						m_NeedItemCount [i] = materialCount;

						m_Infos [(int)CREATE_BUTTON_ID.JEWELRY].m_Material [i].SetSprite (materialItem);
						m_Infos [(int)CREATE_BUTTON_ID.JEWELRY].m_Material [i].gameObject.SetActive (true);
						// The renderer is switched off after SetSprite; it is not added to
						// m_UpdateSprites.
						m_Infos [(int)CREATE_BUTTON_ID.JEWELRY].m_Material [i].GetComponent<Renderer> ().enabled = false;
					} else {
						m_NeedItemCount [i] = 0;
						m_Infos [(int)CREATE_BUTTON_ID.JEWELRY].m_Material [i].gameObject.SetActive (false);
					}
				}
				break;
			// Explorer tool recipes fill the SCOOP panel.
			case ShopType.EXPLORERTOOL:
				for (int i = 0; i < MAX_MATERIAL_NUMBER; i++) {
					ItemList materialItem = i == 0 ? ipl.Param [(int)m_TargetItem].Material_0
						: (i == 1 ? ipl.Param [(int)m_TargetItem].Material_1
							: (i == 2 ? ipl.Param [(int)m_TargetItem].Material_2 : ipl.Param [(int)m_TargetItem].Material_3));
					int materialCount = i == 0 ? ipl.Param [(int)m_TargetItem].MaterialCount_0
						: (i == 1 ? ipl.Param [(int)m_TargetItem].MaterialCount_1
							: (i == 2 ? ipl.Param [(int)m_TargetItem].MaterialCount_2 : ipl.Param [(int)m_TargetItem].MaterialCount_3));
					if (materialItem != ItemList.NONE) {
						foreach (Transform element in m_Infos[(int)CREATE_BUTTON_ID.SCOOP].m_Material[i].transform)
						{
							switch(element.name)
							{
							case "Number":
								element.GetComponent<TextMeshHelper> ().SetText (materialCount.ToString ());
								break;
							}
						}
						TargetList.Add(materialItem, materialCount);
						m_NeedItemCount[i] = materialCount;
						
						m_Infos[(int)CREATE_BUTTON_ID.SCOOP].m_Material[i].SetSprite(materialItem);
						m_Infos[(int)CREATE_BUTTON_ID.SCOOP].m_Material[i].gameObject.SetActive(true);
						m_Infos [(int)CREATE_BUTTON_ID.SCOOP].m_Material [i].GetComponent<Renderer> ().enabled = false;
					}
					else{
						m_NeedItemCount[i] = 0;
						m_Infos[(int)CREATE_BUTTON_ID.SCOOP].m_Material[i].gameObject.SetActive(false);
					}
				}
				break;
			// Minerals and every other shop type fill the FACILITY panel.
			case ShopType.MINERAL:
			default:
				for (int i = 0; i < MAX_MATERIAL_NUMBER; i++) {
					ItemList materialItem = i == 0 ? ipl.Param [(int)m_TargetItem].Material_0
						: (i == 1 ? ipl.Param [(int)m_TargetItem].Material_1
							: (i == 2 ? ipl.Param [(int)m_TargetItem].Material_2 : ipl.Param [(int)m_TargetItem].Material_3));
					int materialCount = i == 0 ? ipl.Param [(int)m_TargetItem].MaterialCount_0
						: (i == 1 ? ipl.Param [(int)m_TargetItem].MaterialCount_1
							: (i == 2 ? ipl.Param [(int)m_TargetItem].MaterialCount_2 : ipl.Param [(int)m_TargetItem].MaterialCount_3));
					if (materialItem != ItemList.NONE) {
						foreach (Transform element in m_Infos[(int)CREATE_BUTTON_ID.FACILITY].m_Material[i].transform)
						{
							switch(element.name)
							{
							case "Number":
								element.GetComponent<TextMeshHelper> ().SetText (materialCount.ToString ());
								break;
							}
						}
						TargetList.Add(materialItem, materialCount);
						m_NeedItemCount[i] = materialCount;
						
						m_Infos[(int)CREATE_BUTTON_ID.FACILITY].m_Material[i].SetSprite(materialItem);
						m_Infos[(int)CREATE_BUTTON_ID.FACILITY].m_Material[i].gameObject.SetActive(true);
						m_Infos [(int)CREATE_BUTTON_ID.FACILITY].m_Material [i].GetComponent<Renderer> ().enabled = false;
					}
					else{
						m_NeedItemCount[i] = 0;
						m_Infos[(int)CREATE_BUTTON_ID.FACILITY].m_Material[i].gameObject.SetActive(false);
					}
				}
				break;
			}
		} else if (ipl.Param [(int)m_TargetItem].AnyThingShopType == ShopType.FLOWER) {
			// Draws the concrete florist items for this recipe and saves them, so StartMakeItem
			// can load the same picks when checking shortfalls.
			Dictionary<ItemList, int> targetList = FlowerBedSettingsUtil.I.LotFloristGoods (m_TargetItem);
			//材料表示用の情報が取れなくても作れるように保存するm_TargetItemを追加
			FlowerBedSettingsUtil.I.SaveLotFloristGoods (m_TargetItem, targetList);
			//実際に必要なアイテムを描画する
			List<FlowerBedSettingsBase.GoodsMaterial> materials = FlowerBedSettings.FLORIST_GOODS_MATERIAL [m_TargetItem];
			// The slots show the variety icons and counts from FLORIST_GOODS_MATERIAL, which must
			// list at least four entries for the item; the drawn concrete items go only to
			// TargetList.
			for (int i = 0; i < MAX_MATERIAL_NUMBER; i++) {
				FlowerBedSettingsBase.VARIETY materialVariety = materials [i].Variety;
				int materialCount = materials [i].Count;
				if (materialVariety == FlowerBedSettingsBase.VARIETY.NONE) {
					m_NeedItemCount [i] = 0;
					m_Infos[(int)CREATE_BUTTON_ID.FLORIST].m_Material[i].gameObject.SetActive(false);
				} else {
					foreach (Transform element in m_Infos[(int)CREATE_BUTTON_ID.FLORIST].m_Material[i].transform)
					{
						switch(element.name)
						{
						case "Number":
							element.GetComponent<TextMeshHelper> ().SetText (materialCount.ToString ());
							break;
						}
					}
					m_NeedItemCount[i] = materialCount;

					m_Infos[(int)CREATE_BUTTON_ID.FLORIST].m_Material[i].SetImage(FlowerBedUtil.I.GetFacilitySprite (materialVariety));
					m_Infos[(int)CREATE_BUTTON_ID.FLORIST].m_Material[i].gameObject.SetActive(true);
				}
			}
			//スタイルで実際に必要なアイテムを戻り値で取得して描画する
			foreach (KeyValuePair<ItemList, int> element in targetList) {
				// NONE entries from the lot are skipped.
				if (element.Key != ItemList.NONE) {
					TargetList.Add (element.Key, element.Value);
				}
			}
		}

        // Only items unlocked by level and by bait check are added to the sort list, each with the
        // player's held count.
        for (int i = 0; i < m_FacilityManager.m_ItemMenuList.Count; i++)
        {
			if (ipl.Param [(int)m_FacilityManager.m_ItemMenuList [i]].IsUnlockedLevel
				&& FishingController.IsUnlockBait (m_FacilityManager.m_ItemMenuList [i])) {
				SortList.Add(m_FacilityManager.m_ItemMenuList[i], PlayerController.GetItemCount(m_FacilityManager.m_ItemMenuList[i]));
			}
        }

        // The sort mode is set before AutoOpen is called with the same lists.
        ShutterParentManager.sInstance.SetStepSort(true, TargetList, SortList);
        ShutterParentManager.sInstance.AutoOpen(false, ShutterParentManager.ShutterType.NORMAL, TargetList, SortList);

        // Opens the panel only if it is not fully open already.
        OpenGoodsInformation();

		//施設毎で変更するので、とりあえず現状の仕様に合わせる
		if (m_FacilityManager.IsBaitFactory () && m_AccountText != null) {
			// For the bait factory the account text shows the tips string whose key is the item
			// name plus "_TIPS".
			m_AccountText.text = GameString.GetString (m_TargetItem.ToString () + "_TIPS", false, true);
		}
    }

    /// <summary>
    /// Plays OpenDialog only when the facility's panel is not at full scale. CloseUI shrinks panels
    /// to zero, so the animation plays on the first selection after opening but not when switching
    /// items while the panel is open.
    /// </summary>
    private void OpenGoodsInformation()
    {
		if (m_FacilityManager.m_ProcessingFacilityId == (int)FACILITY_ID.FLORIST) {
			if (Vector3.Distance (m_Infos [(int)CREATE_BUTTON_ID.FLORIST].m_GoodsInfromation.transform.localScale, Vector3.one) > 0) {
				m_Infos [(int)CREATE_BUTTON_ID.FLORIST].m_GoodsInfromation.GetComponent<Animation> ().Play ("OpenDialog");
			}
		}else if(m_FacilityManager.m_ProcessingFacilityId == (int)FACILITY_ID.JEWELRYSTUDIO){
			if (Vector3.Distance (m_Infos [(int)CREATE_BUTTON_ID.JEWELRY].m_GoodsInfromation.transform.localScale, Vector3.one) > 0) {
				m_Infos [(int)CREATE_BUTTON_ID.JEWELRY].m_GoodsInfromation.GetComponent<Animation> ().Play ("OpenDialog");
			}
		}else if(m_FacilityManager.m_ProcessingFacilityId == (int)FACILITY_ID.FISHBAITFACTORY){
			if (Vector3.Distance (m_Infos [(int)CREATE_BUTTON_ID.SCOOP].m_GoodsInfromation.transform.localScale, Vector3.one) > 0) {
				m_Infos [(int)CREATE_BUTTON_ID.SCOOP].m_GoodsInfromation.GetComponent<Animation> ().Play ("OpenDialog");
			}
		}else{
			if (Vector3.Distance (m_Infos [(int)CREATE_BUTTON_ID.FACILITY].m_GoodsInfromation.transform.localScale, Vector3.one) > 0) {
				m_Infos[(int)CREATE_BUTTON_ID.FACILITY].m_GoodsInfromation.GetComponent<Animation> ().Play ("OpenDialog");
			}
		}
    }

    /// <summary>
    /// 加工をスタートする
    /// </summary>
    public void StartMakeItem()
    {
        // Order of checks: first gather shortfalls, then queue capacity, then a free cat or one
        // already at work here, and only then an empty shortfall list lets the item be queued.
        ItemListParam ipl = GameController.sInstance.m_ItemList;
        // Despite its name, this maps each material the player lacks to the missing amount.
        // Example: need 3, hold 1, adds 2.
        Dictionary<ItemList, int> NotShortageItem = new Dictionary<ItemList, int>();
		// Flower items check the concrete items SetTargetItem saved for this item.
		if (ipl.Param [(int)m_TargetItem].AnyThingShopType == ShopType.FLOWER) {
			//材料表示用の情報が取れなくても作れるようにm_TargetItemを追加
			Dictionary<ItemList, int> LoadItem = FlowerBedSettingsUtil.I.LoadLotFloristGoods( m_TargetItem );
			//戻り値のリストに存在する数だけループして不足分を計算する
			foreach (KeyValuePair<ItemList, int> element in LoadItem) {
				ItemList	item		= element.Key;
				int			count		= element.Value;
				if (item != ItemList.NONE && PlayerController.GetItemCount ( item ) < count ) {
					NotShortageItem.Add ( item, count - PlayerController.GetItemCount ( item ) );
				}
			}
		} else {
			for (int i = 0; i < MAX_MATERIAL_NUMBER; i++) {
				ItemList materialItem = i == 0 ? ipl.Param [(int)m_TargetItem].Material_0
					: (i == 1 ? ipl.Param [(int)m_TargetItem].Material_1
						: (i == 2 ? ipl.Param [(int)m_TargetItem].Material_2 : ipl.Param [(int)m_TargetItem].Material_3));
				int materialCount = i == 0 ? ipl.Param [(int)m_TargetItem].MaterialCount_0
					: (i == 1 ? ipl.Param [(int)m_TargetItem].MaterialCount_1
						: (i == 2 ? ipl.Param [(int)m_TargetItem].MaterialCount_2 : ipl.Param [(int)m_TargetItem].MaterialCount_3));
				if (materialItem != ItemList.NONE && PlayerController.GetItemCount (materialItem) < materialCount) {
					NotShortageItem.Add (materialItem, materialCount - PlayerController.GetItemCount (materialItem));
				}
			}
		}
        // Capacity compares reservable slots with the number of waiting times already queued.
        int ReservableNum = m_FacilityManager.GetFacilityReservableCount();
        if (ReservableNum > m_FacilityManager.m_WaitTimeList.Count)
        {
            // A cat already working at this facility lets it accept more items even with no free
            // cat.
            bool check = CatController.IsAlreadyWorking( m_FacilityManager.gameObject );

            if (PlayerController.GetFreeCatCount() > 0 || check )
            {
                // 足りないアイテムがない場合は加工を開始する
                // --UI_SPECの68ページ
                //
                // リミットの判定は行わず個数で判定する
                if (NotShortageItem.Count == 0)
                {
					// SetItem can refuse, in which case no cat is sent and no effect is played,
					// but the tutorial callback below still runs.
					if(m_FacilityManager.SetItem((int)m_TargetItem)){
						TouchController.sInstance.GoCat( m_FacilityManager.name );
						// 上の処理が流れた時点で処理の実行時間がreservedItemsの情報には反映されないので配列を外部に用意する処理を行う
						List<ItemList> reservedItems = new List<ItemList>();
						// The wait list is read again after SetItem, so the newly queued item is
						// at index Count - 1.
						for (int i = 0; i < m_FacilityManager.GetWaitItemList().Count; i++)
						{
							reservedItems.Add(m_FacilityManager.GetWaitItemList()[i].item);
						}

						// The reserve effect is placed on the frame of the newest item.
						GameObject effect = Instantiate(m_ReserveEffect);
						effect.transform.parent = m_ReserveFrameList[reservedItems.Count - 1].transform;
						effect.transform.localPosition = new Vector3(0, 35, -5);

						// The first item plays the main slot animation, and later items play the
						// smaller child animation.
						string animStr = (reservedItems.Count == 1) ? "ReserveCropAnimation" : "ReserveCropChildAnimation";

						m_ReserveItemList[reservedItems.Count - 1].GetComponent<Animation>().Play(animStr);
					}
                    TutorialController.OnTapButton(Tutorial.ButtonType.FACILITY_COOK);
                }
                else
                {
                    //足りないアイテムがある場合にShortageUIを出力する--UI_SPECの66ページ
                    int i = 0;
                    Dictionary<string, int> Param = new Dictionary<string,int>();
                    foreach (ItemList target in NotShortageItem.Keys) {
                        Param.Add("Item_" + i.ToString(), (int)target);
                        Param.Add("ShortageCountItem_" + i.ToString(), NotShortageItem[target]);
                        i++;
                    }

                    UIController.OpenCautionDialog( CautionDialog.CautionType.SHORTAGE_FACILITY_ITEM, Param );
                }
            }
            else if (PlayerController.GetFreeCatCount() < 1 && !check )
            {
				//他のアイテムを作るのを押して猫が居ないことをアピールする
				UIController.OpenCatEmptyDialog();
            }
        }
        else
        {
            // A full queue sets the CLOSE state, which resets the shutter sort frame without
            // hiding the popup, then opens the full-facility warning.
            SetUIState(UIState.CLOSE);

            Dictionary<string, int> Param = new Dictionary<string,int>();
            Param.Add("FacilityId", m_FacilityManager.m_ProcessingFacilityId);
            // isFullExtend is 1 when the facility already has 11 slots.
            Param.Add("isFullExtend", m_FacilityManager.GetFacilityReservableCount() != 11 ? 0 : 1);

            UIController.OpenCautionDialog(CautionDialog.CautionType.FULL_FACILITY, Param);
        }
    }

    /// <summary>
    /// Remaining time is m_WaitTime minus m_DeltaTime. Example: 600 and 150 leave 450 seconds, so
    /// the meter scale is 1 - 450/600 = 0.25. The time-skip cost is recomputed from the same
    /// remaining seconds.
    /// </summary>
    private void SetTimer()
    {
        float nowTime = m_FacilityManager.m_WaitTime - m_FacilityManager.m_DeltaTime;
        m_ReserveGrowTimerFont.SetText(UIUtility.ConvertTime((int)nowTime, false));
        m_ReserveGrowMeter.scale = new Vector2(1f - (nowTime / m_FacilityManager.m_WaitTime), 1f);
        m_ReserveShortTimeRubyCount = GameController.getShortageRubyCount((long)nowTime);
        m_ReserveShortTimeRubyFont.SetText(m_ReserveShortTimeRubyCount.ToString());
    }

    /// <summary>
    /// ターンしたときに呼ばれるメソッド
    /// ここで繰り返し処理を行い、巻き戻し処理を行いターンの処理を完成させる
    /// </summary>
    public void TurnUI()
    {
        // With debug_flag set, the turn finishes at once.
        if (debug_flag)
        {
            SetUIState(UIState.TURNEND);
            return;
        }
        // Moves 0.2 per call, forward until the flag flips at 1, then backward until 0.
        m_TurnDeltaTime += m_TurnAnimFlag == false ? 0.2f : -0.2f;
        // The background and arrow are squeezed horizontally to zero width and back, which makes
        // the board look like it turns.
        m_BgWaku.scale = Vector2.Lerp(Vector2.one, new Vector2(0, 1), m_TurnDeltaTime);
        m_BgBase.scale = Vector2.Lerp(new Vector2(2f, 2f), new Vector2(0, 2f), m_TurnDeltaTime);
        m_BgTile.scale = Vector2.Lerp(new Vector2(15f, 7.5f), new Vector2(0, 7.5f), m_TurnDeltaTime);
        m_ArrowSprite.scale = Vector2.Lerp(Vector2.one, new Vector2(0, 1), m_TurnDeltaTime);
        // Reaching 1 reverses the direction. Reaching 0 again resets the values and sets TURNEND.
        if (m_TurnDeltaTime >= 1f && m_TurnAnimFlag == false)
        {
            m_TurnAnimFlag = true;
        }
        else if (m_TurnDeltaTime <= 0f && m_TurnAnimFlag == true)
        {
            m_TurnDeltaTime = 0f;
            m_TurnAnimFlag = false;
            SetUIState(UIState.TURNEND);
        }
    }
	

    /// <summary>
    /// Tears the popup down in a fixed order: cancel icon loads, reset the shutter and local state,
    /// shrink the panels, hide the popup, close the shutter, restore the fishing UI, then release
    /// textures.
    /// </summary>
    public void CloseUI()
    {
        // Pending icon loads are cancelled and renderers hidden, so a finished load cannot show an
        // icon after close.
        for (int i = 0; i < m_UpdateSprites.Count; ++i)
        {
            m_UpdateSprites[i].CancelLoad();
            m_UpdateSprites[i].GetComponent<Renderer>().enabled = false;
        }
        m_UpdateSprites.Clear();
        if (ShutterParentManager.sInstance != null)
        {
            ShutterParentManager.ResetSortFrame();
        }
        foreach (GameObject obj in m_UseItemObjList)
        {
            Destroy(obj);
        }
        m_UseItemObjList.Clear();
        // The delay counter and selection are cleared so the next open starts fresh.
        m_CloseDelayDeltaTime = 0;
        m_SelectButton = null;
		//クローズ時のアニメーションを左下に変更
        m_ReserveAnimation.Close ();

		// 閉じるタイミングで縮小させておく
		for (int i = 0; i < (int)CREATE_BUTTON_ID.MAX; i++)
		{
			// Shrinking every panel to zero is what makes OpenGoodsInformation play OpenDialog
			// after the next open.
			m_Infos [i].m_GoodsInfromation.transform.localScale = new Vector3 (0, 0, 1);
		}

        gameObject.SetActive(false);
        UIController.CloseShutter(true);

        // 釣りえさ加工所を閉じた際、釣りの情報に戻す
        if (m_FacilityManager != null && m_FacilityManager.IsBaitFactory())
        {
            // The fishing UI turned on for a bait factory is switched off unless a fishing point
            // is active.
            if (!FishingPoint.IsActive)
            {
                UIController.SetFishingUI(false, true);
            }
        }

        TutorialController.OnPopUpClose(Tutorial.PopupType.FACILITY);

		// Releases only if OpenUI retained, so extra CloseUI calls do not release twice.
		if (m_UIOpenCount > 0) {
			m_UIOpenCount--;
			TextureManager.Releases ( m_UsedMaterials );
		}
    }

    /// <summary>
    /// Sets the CLOSE state once the counter reaches m_CloseDelayEndTime. It does not call CloseUI
    /// itself.
    /// </summary>
    public void CloseUIDelay()
    {
        m_CloseDelayDeltaTime += 0.1f;
        if (m_CloseDelayDeltaTime >= m_CloseDelayEndTime)
        {
            SetUIState(UIState.CLOSE);
        }
    }

    /// <summary>
    /// Same as above but with the caller's threshold; both versions share the counter that CloseUI
    /// resets.
    /// </summary>
    public void CloseUIDelay(float delay)
    {
        m_CloseDelayDeltaTime += 0.1f;
        if (m_CloseDelayDeltaTime >= delay)
        {
            SetUIState(UIState.CLOSE);
        }
    }

    /// <summary>
    /// UIの状態をセットする
    /// </summary>
    public void SetUIState(UIState state)
    {
        // TURNBOARD hides the front page, and CLOSE resets the shutter sort frame. The new state
        // is stored in every case.
        switch (state)
        {
            case UIState.TURNBOARD:
                m_FrontPage.SetActive(false);
                break;

            case UIState.CLOSE:
                ShutterParentManager.ResetSortFrame();
                break;

            default:
                break;
        }
        m_UIState = state;
    }

    /// <summary>
    /// UIの状態を返す
    /// </summary>
    public UIState GetUIState()
    {
        return m_UIState;
    }

    /// <summary>
    /// BoardのState返す関数
    /// </summary>
    public FacilityUIBoardState GetUIBoardState()
    {
        return m_UIBoardState;
    }

	//初期スロットの数を超える場合は、徐々に必要個数が増える
	//全加工施設共通の処理に変更
	public void AddSpace()
    {
        // Grows the facility's slot count, then redraws in full so the add-space button moves to
        // the next frame with the new cost.
        m_FacilityManager.AddFacilityCount();
        SetReserveSpace(m_FacilityManager.GetWaitItemList(), true);
    }

    public void SendAddSpaceActionLog(string useRuby)
    {
        m_FacilityManager.SendAddFacilityCountActionLog(useRuby);
    }

    public void SkipTime()
    {
        // Only sets the manager's flag to skip the current item's time.
        m_FacilityManager.SetShortTimeFlag();
    }

    public void SkipTimeAll()
    {
        // Only sets the manager's flag to skip the whole queue's time.
        m_FacilityManager.SetShortTimeAllFlag();
    }

    public void SendSkipTimeActionLog(bool isSkipAll, string useRuby, UseRubyType useRubyType)
    {
        // The only forwarding method here that checks for a missing manager.
        if (m_FacilityManager != null)
        {
            m_FacilityManager.SendSkipTimeActionLog(isSkipAll, useRuby, useRubyType);
        }
    }

    /// <summary>
    /// Splits seconds into hours, minutes and seconds. Example: 3725 gives 1, 2 and 5. With
    /// languageFlag, zero parts are left out and localized units are added, so 0 gives an empty
    /// string. Otherwise the result is zero-padded, for example "01:02:05", and hours are dropped
    /// when 0, so 125 gives "02:05".
    /// </summary>
    private string ConvertTimer(int time, bool languageFlag = false)
    {
        int hour = time / 3600;
        int min = (time - hour * 3600) / 60;
        int sec = time - hour * 3600 - min * 60;
        string returnstr = string.Empty;
        if (languageFlag)
        {
            if (hour > 0)
            {
                returnstr += hour.ToString() + GameString.GetString("HOUR", false, true);
            }
            if (min > 0)
            {

                returnstr += min.ToString() + GetMinutesType(min);
            }
            if (sec > 0)
            {
                returnstr += sec.ToString() + GameString.GetString("SECOND", false, true);
            }
        }
        else
        {
            if (hour > 0)
            {
                returnstr += ZeroCheck(hour) + ":";
            }
            returnstr += ZeroCheck(min) + ":";
            returnstr += ZeroCheck(sec);
        }
        return returnstr;
    }

    /// <summary>
    /// Pads values below 10 to two digits, so 7 becomes "07".
    /// </summary>
    private string ZeroCheck(int value)
    {
        if (value < 10)
        {
            return ("0" + value.ToString());
        }
        return value.ToString();
    }

    /// <summary>
    /// Picks the minutes word from the last decimal digit. Example: 25 ends in 5 and uses MINUTES1,
    /// and 13 ends in 3 and uses MINUTES2. Digits 0 and 1 fall to MINUTES2.
    /// </summary>
    private string GetMinutesType(int m)
    {
        int degit = m - m / 10 * 10;
        switch (degit)
        {
            case 2:
            case 5:
            case 7:
            case 9:
                return GameString.GetString("MINUTES1", false, true);
            case 3:
            case 4:
            case 6:
            case 8:
            default:
                return GameString.GetString("MINUTES2", false, true);
        }
    }

    public void OnEscape()
    {
        // Ignored while another dialog is in front, so Escape closes that dialog's layer rather
        // than this popup.
        if( Singleton<DialogManager>.I.ForefrontPanel == null ) {
            TutorialController.OnTapButton(Tutorial.ButtonType.FACILITY_CLOSE);
            CloseUI();

            // During the "LetsExplorer" tutorial, closing notifies the tutorial and may skip it.
            if ( !TutorialController.IsTutorialEnd( "LetsExplorer" ) ) {
                Tutorial_LetsExplorer.OnColseJewelryStudio();
                // チュートリアルのマトリックスから外れた時はこっちに流れないようにする
                if ( Tutorial_LetsExplorer.IsExistJewelryItem() ) {
                    Tutorial_LetsExplorer.OnTutorialSkip();
                }
            }

        }
    }

	/// <summary>
	/// Advances the page or wraps to 0. Example with 8 buttons and 10 items: page 0 checks 10 &lt;
	/// 8, false, so it moves to page 1; page 1 checks 10 &lt; 16, true, so it wraps to 0.
	/// </summary>
	private void AddPage(){
		if(m_FacilityManager.m_ItemMenuList.Count < m_MenuItemButton.Length * (m_Page + 1) ){
			m_Page = 0;
		}else{
			m_Page += 1;
		}
		SetPagingUI ();
	}

	private void DegPage(){
		if (m_Page - 1 < 0) {
			// Going back from page 0 jumps to Count % Length - 1. Example: 10 items and 8 buttons
			// give page 1.
			m_Page = m_FacilityManager.m_ItemMenuList.Count % m_MenuItemButton.Length - 1;
		} else {
			m_Page -= 1;
		}
		SetPagingUI ();
	}

	/**
	 * 強化された施設機能別星ステータス貼付
	 */
	private void SetEnhanceLevel() {
		// Shows one lock star per ability and an unlock star over each of the first enhancedLevel
		// of them. Stars are spaced evenly across m_StarWidth from -width/2. Example: width 200
		// and 5 stars give a step of 50 and positions -100, -50, 0, 50, 100.
		int starCount = FacilityEnhanceUtil.GetAllAbilitiesCount(m_FacilityManager.m_ProcessingFacilityItemList);
		int enhancedLevel = FacilityEnhanceUtil.GetUnlockedStarCount((FACILITY_ID)m_FacilityManager.m_ProcessingFacilityId);
		float starUnit = m_EnhanceUI.m_StarWidth / (starCount - 1);
		float starFirstPosition = m_EnhanceUI.m_StarWidth / 2 * -1;
		//インスタンスがない場合または、登録数がなくバグっている場合
		if(m_EnhanceUI.m_LockStars == null || m_EnhanceUI.m_LockStars.Count == 0){
			m_EnhanceUI.m_LockStars = new List<exSprite>();
			//設定はここでだけ行ってるので直接決め打ちしてよい
			for(int i=0; i < transform.FindChild("Menu/EnhanceButton/EnhanceLevel/StarsLock").childCount; ++i){
				m_EnhanceUI.m_LockStars.Add(transform.FindChild("Menu/EnhanceButton/EnhanceLevel/StarsLock/Star"+i).GetComponent<exSprite>());
			}
		}
		//インスタンスがない場合または、登録数がなくバグっている場合
		if(m_EnhanceUI.m_UnlockStars == null || m_EnhanceUI.m_UnlockStars.Count == 0){
			m_EnhanceUI.m_UnlockStars = new List<exSprite>();
			//設定はここでだけ行ってるので直接決め打ちしてよい
			for(int i=0; i < transform.FindChild("Menu/EnhanceButton/EnhanceLevel/StarsUnlock").childCount;++i){
				m_EnhanceUI.m_UnlockStars.Add(transform.FindChild("Menu/EnhanceButton/EnhanceLevel/StarsUnlock/Star"+i).GetComponent<exSprite>());
			}
		}
		//すべてを非表示に
		foreach(exSprite lStar in m_EnhanceUI.m_LockStars){
			lStar.gameObject.SetActive(false);
		}
		foreach(exSprite uStar in m_EnhanceUI.m_UnlockStars){
			uStar.gameObject.SetActive(false);
		}
		//与えられた数表示する
		for(int i = 0; i < starCount; ++i){
			m_EnhanceUI.m_LockStars[i].gameObject.SetActive(true);
			m_EnhanceUI.m_LockStars[i].transform.localPosition = new Vector3(starFirstPosition+starUnit*i, 0, -1);
		}
		for (int i = 0; i < enhancedLevel; ++i) {
			m_EnhanceUI.m_UnlockStars[i].gameObject.SetActive(true);
			m_EnhanceUI.m_UnlockStars[i].transform.localPosition = new Vector3(starFirstPosition+starUnit*i, 0, -1);
		}
	}
}
