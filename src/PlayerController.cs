/*
 * Keeps the player's progress in one MonoBehaviour that Awake stores in sInstance, and nearly
 * every static method reads or writes that single instance: level and experience, money, cat
 * coins, cat counts, item counts, facility counts, shop line and new-mark sets, and the box of
 * reserved items. Level, money, experience and cat coins each have a real field and a Dummy or
 * Display twin; the real value changes at once and the twin is stepped on its own so the UI can
 * lag and animate. AddExperience drives AddLevel, which resets experience, grants the new level's
 * items through AddLevelItemSet, refreshes shop lists and reports to the server. Money and item
 * changes also reach achievements, missions, the UI and the OnAddItem event. Awake must run before
 * the static accessors, since most of them use sInstance without a null check.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;

public class PlayerController : MonoBehaviour
{
    /// <summary>
    /// Signature for OnAddItem listeners: the item kind and the count actually added, which for
    /// puzzle pieces can be smaller than the count requested.
    /// </summary>
    public delegate void AddItemHandler(ItemList item, int cnt);

	#region public変数
	/// <summary>
	/// Minimum length of the facility count array; SetFacilityCount pads shorter arrays up to this
	/// many entries.
	/// </summary>
	public const int FACILITIES = 38;

    // レベルにより開放される要素
	public const int UNLOCK_MOVE_MODE_LEVEL = 9;
	/// <summary>
	/// AddLevel registers for remote notifications on the level-up that lands exactly on this
	/// level, and CanRemoteNotify uses it as a lower bound.
	/// </summary>
	public const int UNLOCK_NOTIFY_LEVEL = 11;
	
	/// <summary>
	/// Assigned in Awake. The static API goes through it, so a second PlayerController that wakes
	/// later replaces the first.
	/// </summary>
	public static PlayerController sInstance;

    /// <summary>
    /// Item definition table. Its Param length sets the size of m_ItemCount, and SeasenDecoAdd and
    /// AddRequiredFishingLvAndPlayerLvItems scan it.
    /// </summary>
    public ItemListParam m_ItemList;
    /// <summary>
    /// Per-level table indexed by level number; row n's Experience is the amount needed to go from
    /// level n to n+1.
    /// </summary>
    public LevelController m_LvController;

    /// <summary>
    /// Static, so it exists without an instance. SetUserId only writes it while it is zero or
    /// negative, so the first positive id stays.
    /// </summary>
    public static int m_UserId;
	
	//--------------------------------------------
	//
	//メインメニューで表示する値
	//（演出で無い場合はm_が頭に付く場合と付かない場合で挙動が同じになるように調整）
	//
	//--------------------------------------------
	public XorInt m_Level;				//プレイヤーレベル
	/// <summary>
	/// Displayed level. AddDummyLevel advances it apart from m_Level, and SyncDummyLevel or
	/// SetLevel bring the two back together.
	/// </summary>
	public XorInt m_DummyLevel;		//ダミー表示用レベル(獲得時に表示を遅らせるために使用)
	
	//所持フィッシュ 
	public XorLong m_Money;				//現在のお金
	/// <summary>
	/// Displayed money, changed only through AddDummyMoney or SetDummyMoney. AddMoney leaves it
	/// alone, so the shown amount can catch up later.
	/// </summary>
	public XorLong m_DummyMoney;			//ダミー表示用所持お金(一括取得時に表示を遅らせるために使用)
	/// <summary>
	/// Running total of spending; AddMoney routes the absolute value of every negative or zero
	/// change here.
	/// </summary>
	public XorLong m_AllUseMoney;		//総消費金額
	/// <summary>
	/// Running total of income; AddMoney adds every positive change here.
	/// </summary>
	public XorLong m_AllGetMoney;		//総取得金額
	
	/// <summary>
	/// AddAllCatCount writes the new value into the TOTAL_WORK_DRARIVAN achievement after each
	/// change.
	/// </summary>
	public XorInt m_AllCatCount;			//総にゃんこ数
	public XorInt m_WorkingCatCount;		//仕事中のにゃんこ数
	public XorInt m_FreeCatCount;		//使っていないにゃんこ数
	/// <summary>
	/// Real cat-coin balance. SetCatCoin mirrors it into m_ItemCount under ItemList.CATCOIN, so
	/// item-count lookups see the same amount.
	/// </summary>
	public XorInt m_CatCoin;				//ガチャに使うコイン
	public XorInt m_DisplayCatCoin;		//表示用コイン(一括取得時に表示を遅らせるため使用)
	
	/// <summary>
	/// Only UpdateRuby writes it, and only with a value of zero or more.
	/// </summary>
	public XorInt m_Ruby;				//所持しているパスポート
	/// <summary>
	/// Experience gathered toward the next level. AddExperience carries any overflow into the
	/// following levels, so after that call it is below the current level's requirement.
	/// </summary>
	public XorInt m_Experience;			//現在の経験値
	public XorInt m_DummyExperience;		//ダミー表示用経験値( 獲得時に表示を遅らせるため使用)
	/// <summary>
	/// Written by SetNextLevelExperience; GetNextLevelExperience reads the level table, not this
	/// field.
	/// </summary>
	public XorInt m_NextLevelExperience;	//次のレベルまでの経験値
	/// <summary>
	/// Owned count per item, indexed by the ItemList value cast to int. Awake allocates one slot
	/// per item table entry.
	/// </summary>
	public int[] m_ItemCount;		//アイテム所持火打金
	/// <summary>
	/// Capacity that AddMaxBarnCount changes by a signed amount; nothing in this class sets it to
	/// an absolute value.
	/// </summary>
	public int m_MaxBarnCount;		//納屋の上限
	public int m_MaxSiloCount;		//サイロの上限
    /// <summary>
    /// AddDummyLevel sets it even when the level-up dialog cannot open at that moment; SetLvUpFlag
    /// sets or clears it from outside.
    /// </summary>
    public bool m_LvUpFlag = false; // LvUpダイアログ用
	/// <summary>
	/// Per-facility counter indexed by facility id. SetFacilityCount ensures at least FACILITIES
	/// entries, and GetFacilityReservableCount never reports less than 3.
	/// </summary>
	public int[] m_FacilityCount; //施設の起動回数
	/// <summary>
	/// Exposed statically through LoodFinishing.
	/// </summary>
	public bool m_LoodFinishingFlag = false;

    /// <summary>
    /// Stored and returned as a raw long by the SpecialOrderVisitDate accessors; this class never
    /// reads its unit.
    /// </summary>
    public long m_SpecialOrderVisitDate = 0; // たま家具屋を最後に訪れた日付

    // 受け取ったプレゼントのID
    public List<long> m_AcceptedPresentIds;

    /// <summary>
    /// 受け取ったニュースID
    /// </summary>
    public int m_LatestNewsId = 0;

    /// <summary>
    /// 釣り中の情報共有用(通信はしない)
    /// </summary>
    public FriendListInfoModel m_MyIslandInfo = null;
    #endregion
    #region コールバック用デリゲート
    /// <summary>
    /// Static backing for the instance-level OnAddItem event, so the static AddItemCount can raise
    /// it and handlers stay registered whichever instance they subscribed through.
    /// </summary>
    private static event AddItemHandler m_onAddItem;
    public event AddItemHandler OnAddItem
    {
        add
        {
            // Removing before adding means a handler subscribed twice is still stored once, so it
            // runs once per item change.
            m_onAddItem -= value;   // 多重登録の防止
            m_onAddItem += value;
        }
        remove { m_onAddItem -= value; }
    }
    #endregion

	//------------------------------------------
	//
	//定義クラス
	//
	//------------------------------------------

	//各ショップで購入した火打金をプレイヤー内にストックする
	public Dictionary<ItemList, int> m_BoxItemList2 = new Dictionary<ItemList, int>();

	// ショップ上にあるアイテム
	public HashSet<ItemList> m_UnlockedShopItemList = new HashSet<ItemList>();

	// 新品フラグついた製品
	public HashSet<ItemList> m_NewShopItemList = new HashSet<ItemList>();

	// 設置したオブジェクトの画面左下を0、0とした座標指定
	public HashSet<Vector2Int> m_TurnObjectCoord = new HashSet<Vector2Int>();
    // 設置したタイルの画面左下を0、0とした座標指定
    public HashSet<Vector2Int> m_TurnTileMapId = new HashSet<Vector2Int>();
    
    /// <summary>
    /// Worker cap per map, indexed by the MAP_TYPE value cast to int. Both entries are 40, so
    /// either map gives a cap of 40.
    /// </summary>
    int[] m_maxWorkerTable = new int[] { 40, 40 };

    /// <summary>
    /// Returns the same object as sInstance, as a shorter property.
    /// </summary>
    public static PlayerController I
    {
        get
        {
            return sInstance;
        }
    }

    /// <summary>
    /// Current map, set only through SetMapType; until then it holds the enum's zero value.
    /// </summary>
    MAP_TYPE m_curMap;
    
    //--------------------------------------------
    //
    // 外部公開
    //
    //--------------------------------------------

    public MAP_TYPE GetMapType()
    {
        return m_curMap;
    }

    public bool IsFirstMap()
    {
        return GetMapType() == MAP_TYPE.FIRST_MAP;
    }

    public bool IsSecondMap()
    {
        return GetMapType() == MAP_TYPE.SECOND_MAP;
    }

    public bool IsSecondMapOpened()
    {
        // The second island counts as opened as soon as the save holds any second-island data,
        // whichever map is current.
        return (SaveDataManager.GetSaveData().m_secondIslandData != null);
    }

	//--------------------------------------------
	//
	//初期化処理系
	//
	//--------------------------------------------

	void Awake()
    {
        // Once this runs, the static accessors work for other components.
        sInstance = this;

        // Sized from the item table, so every ItemList value below Param.Length has a slot;
        // GetItemCount reads values outside that range as zero.
        m_ItemCount = new int[m_ItemList.Param.Length];
    }

	public static bool LoodFinishing()
	{
		// Goes through sInstance, so Awake must have run first.
		return sInstance.m_LoodFinishingFlag;
	}

	//--------------------------------------------
	//
	//プレイヤー系
	//
	//--------------------------------------------
	public static void SetUserId(int id)
	{
		Debug.Log("id:" + id);
		// Write-once in practice: after a positive id is stored, later calls are ignored. While
		// the stored id is zero or negative, any call replaces it.
		if(m_UserId <= 0)
		{
			m_UserId = id;
		}
	}
	public static int GetUserId()
	{
		return m_UserId;
	}
	/// <summary>
	/// Raises the real level by one and runs the level-up effects in a fixed order: experience
	/// reset, item grants for the new level, event UI refresh, seasonal decorations from level 10,
	/// notification registration at the unlock level, newly qualifying buildings, default UI, and
	/// server logs. AddExperience calls it when the requirement is met.
	/// </summary>
	public static void AddLevel()
	{
 		sInstance.m_Level ++;
        // The page path carries the new level, so reaching level 12 sends /Level/12.
        Native.TrackPageView("/Level/" + sInstance.m_Level);

	    // Experience restarts at zero; AddExperience adds any overflow back after this returns.
	    SetExperience(0);

		// Runs after the increment so it reads the new level's row of the table.
		AddLevelItemSet();

        EventController.sInstance.UpdateEventUI();

		// From level 10 on, every level-up re-adds the seasonal lines. The shop line is a set, so
		// items already on it are not added twice.
		if ((int)sInstance.m_Level >= 10)
		{
			sInstance.SeasenDecoAdd();
		}

        // ローカルデータの解放状態を更新する前に呼ばないと正常に動かない
        if ((int)sInstance.m_Level == UNLOCK_NOTIFY_LEVEL)
        {
            // The test is for equality, not >=, so registration fires once, on the level-up that
            // reaches the unlock level.
            SetRemoteNotification();
        }

        // Runs after AddLevelItemSet, so buildings whose player-level requirement is now met join
        // the shop line with a new mark.
        sInstance.AddRequiredFishingLvAndPlayerLvItems();

        UIController.sInstance.EnableDefaultUIView();

        WebRequest.sInstance.sendUserLevelUpActionLog();

        // ミッションを再取得する
        WebRequest.sInstance.getMissionList(null);
    }

	//ダミー値を加算する
	public static void AddDummyLevel()
	{
		// Advances only the displayed level. AddDummyExperience calls this as the displayed bar
		// overflows.
		sInstance.m_DummyLevel++;

		SetDummyExperience(0);

		// Set before the dialog check below, so the level-up stays recorded for GetLvUpFlag even
		// when no dialog opens now.
		sInstance.m_LvUpFlag = true;

        //もしダイアログを出していいならレベルアップ通知を出す
        if (TouchController.GetTouchingFlag() == false &&
            TouchController.m_TouchableFlag == true &&
            Singleton<DialogManager>.I.ForefrontPanel == null)
        {
            // The dialog and jingle open only when no touch is in progress, touching is allowed
            // and no dialog is in front, so they do not open over another panel.
            UIController.OpenDialog("DialogLevelUp", null);
            EL_Singleton<SoundManager>.GetInstance().PlayJingle(SoundManager.JINGLE.LevelUp);
        }
		
        //プレイヤーレベル表示の更新
        UIController.SetLevel();
	}

	public static int GetDummyLevel()
	{
		return sInstance.m_DummyLevel;
	}
	
	public static int GetLevel()
	{
		// Returns 1 before Awake has registered an instance, so level checks such as
		// IsMoveModeActived can run early and read as locked.
		if( sInstance == null )
		{
			return 1;
		}
		return sInstance.m_Level;
	}
	
	public static void SyncDummyLevel()
	{
		// Snaps the displayed level to the real one without refreshing the UI; SetLevel does both
		// and refreshes.
		sInstance.m_DummyLevel = sInstance.m_Level;
	}
	
	/// <summary>
	/// Sets the real and displayed level together and skips every level-up effect, such as item
	/// grants, logging and notification registration.
	/// </summary>
	public static void SetLevel(int lv){
		
		sInstance.m_Level = lv;
		sInstance.m_DummyLevel = lv;
		UIController.SetLevel();
	}

    //--------------------------------------------
    //
    //マップ系
    //
    //--------------------------------------------
    public static void SetMapType( MAP_TYPE _type )
    {
        sInstance.m_curMap = _type;
    }

    /// <summary>
    /// Uses the map most recently set by SetMapType.
    /// </summary>
    public int GetMaxWorker()
    {
        return GetMaxWorker( m_curMap );
    }

    public int GetMaxWorker( MAP_TYPE _type )
    {
        // Indexed by the enum's integer value, so only values 0 and 1 fit the two-entry table.
        return m_maxWorkerTable[(int)_type];
    }

	//--------------------------------------------
	//
	//所持金系
	//
	//--------------------------------------------

	public static bool AddMoneyInternal(long addMoney, ref long money, ref long allGetMoney, string tag)
	{
		//足りない場合はエラー
		if(money + addMoney < 0)
		{
			// A change that would leave the balance below zero is refused before any logging or
			// write. Money 500 with a change of -800 returns false and both refs stay as they
			// were; a change of -500 is allowed and leaves 0.
			return false;
		}

        // 履歴
        _LogMoney( addMoney, tag );

		//お金加算
		money = money + addMoney;
		// Both branches add the absolute value, so allGetMoney grows by the size of every change
		// whether it is a gain or a spend. AddMoney passes m_AllGetMoney for a gain and
		// m_AllUseMoney for a spend in this slot.
		if( addMoney > 0 )
		{
			allGetMoney = allGetMoney + addMoney;
		}
		else
		{
			allGetMoney = allGetMoney + Util.Abs(addMoney);
		}

		// アチーブメント：獲得した総コインを更新
		if( addMoney > 0 )
		{
			// Both controllers are null-checked, so money can change before they exist; a gain
			// made then is not counted toward the achievements or the COIN mission.
			if( AchievementController.sInstance != null )
			{
				// The gain goes to the achievement counter, and TOTAL_COIN is overwritten with the
				// new balance; both values are cast to int.
				AchievementController.sInstance.CountUp("TOTAL_GET_COIN", (int)addMoney);
			    AchievementController.sInstance.Overwrite("TOTAL_COIN", (int)money);
			}


            if( MissionController.I != null )
            {
                MissionController.I.AddCount( MissionType.COIN, (int)addMoney );
            }
		}

		return true;
	}

	/// <summary>
	/// Tells whether a signed change is affordable without applying it. It returns false when there
	/// is no instance or a spend exceeds the balance, and true for any gain: money 100 with -150
	/// gives false, and with -100 gives true.
	/// </summary>
	public static bool CheckCoin(int addMoney)
	{
		if(sInstance == null)
		{
			return false;
		}

		if (addMoney < 0 && sInstance.m_Money < -addMoney)
		{
			return false;
		}

		return true;
	}

	/// <summary>
	/// Same check as CheckCoin, applied to the cat-coin balance: balance 3 with -4 gives false, and
	/// with -3 gives true.
	/// </summary>
	public static bool CheckCatCoin(int addCatCoin)
	{
		if(sInstance == null)
		{
			return false;
		}
		
		if (addCatCoin < 0 && sInstance.m_CatCoin < -addCatCoin)
		{
			return false;
		}
		
		return true;
	}

	/// <summary>
	/// Main way to change money. On the player's own island it copies the XorLong fields into
	/// locals, lets AddMoneyInternal change them by reference and writes them back. While visiting
	/// a friend's island the change goes to FriendIslandController instead. Gains use m_AllGetMoney
	/// as the total; spends and zero use m_AllUseMoney.
	/// </summary>
	public static bool AddMoney(long addMoney, bool sound = false, string tag = "unknown")
	{
		if( addMoney < 0 )
		{
			// Any negative change schedules a save for the next frame, and this happens before the
			// balance check in AddMoneyInternal.
			AutoSave.SaveWhenNextFrame();
		}
	  
		if
        (
            FriendIslandController.In() == false
        )
		{
			bool result = false;
			long money = sInstance.m_Money;
			long allMoney = addMoney > 0 ? (long)sInstance.m_AllGetMoney : (long)sInstance.m_AllUseMoney;
			result = AddMoneyInternal(addMoney, ref money, ref allMoney, tag);
			// Written back even when the change is refused; AddMoneyInternal then leaves the
			// locals unchanged, so the fields keep their values.
			sInstance.m_Money = money;
			if( addMoney > 0 )
			{
				sInstance.m_AllGetMoney = allMoney;
			}
			else
			{
				sInstance.m_AllUseMoney = allMoney;
			}
			return result;
		}
		return FriendIslandController.AddMoneyToMyIsland(addMoney);
	}

	/// <summary>
	/// Keeps a short history of large spends in the save's common data. Only changes of -1000000 or
	/// less are recorded, and none while visiting a friend's island. The newest entry goes first,
	/// and the list is trimmed to 14 before inserting, so it holds at most 15.
	/// </summary>
	private static void _LogMoney( long money, string tag )
	{
        if( money > -1000000L || FriendIslandController.In() == true )
        {
            return ;
        }
       
        SaveDataModel_2 save = SaveDataManager.GetSaveData();
        if( save == null || save.m_commonData == null ){ return; }
        MoneyLog log = save.m_commonData.useMoneyLog;
        if( log == null ){ return; }

        while( log.logs.Count >= 15 )
        {
            log.logs.RemoveAt( log.logs.Count-1 );
        }

        // Each entry holds the time, the spend in units of 10000, the balance and the tag,
        // separated by slashes; a spend of 2500000 is written as 250. The balance is read before
        // AddMoneyInternal applies the change.
        string s = DateTime.Now.ToString("MMddHHmm") + "/" + (-money/10000L).ToString() + "/" + sInstance.m_Money + "/" + tag;
        log.logs.Insert( 0, s );
	}

    /// <summary>
    /// Moves only the displayed money and refreshes the money UI; the real balance does not change.
    /// </summary>
    public static void AddDummyMoney(long addMoney, bool sound = true)
	{
		sInstance.m_DummyMoney += addMoney;

		UIController.SetMoney( sound);
	}

	//お金が指定した数字以上持っている val以下で判定した方がスマートかもしれないけど・・・
	public static bool HasMoney(int price)
	{
		// Takes a signed price: it passes when balance plus price stays at or above zero, so a
		// cost must be passed as a negative number. Balance 300 with price -300 gives true, and
		// with -301 gives false.
		return 0 <= sInstance.m_Money + price;
	}

	public static long GetMoney()
	{
		// While visiting a friend, the own-island money comes from FriendIslandController, not
		// from this instance's field.
		if(FriendIslandController.In())
		{
            return FriendIslandController.GetMoneyFromMyIsland();
		}
		return sInstance.m_Money;
	}

	public static long GetDummyMoney()
	{
		return sInstance.m_DummyMoney;
	}
	
	//直接お金を入力してアニメーションを飛ばす
	public static void SetMoney(long money)
	{
		// Writes the real balance directly and skips the totals, log, achievements and save
		// scheduling that AddMoney performs.
		sInstance.m_Money = money;
		UIController.SetMoney( false );
	}

	//直接お金を入力してアニメーションを飛ばす
	public static void SetDummyMoney(long money, bool sound = true)
	{
		sInstance.m_DummyMoney = money;
		UIController.SetMoney( sound );
	}

	//総所持金額の取得
	public static long GetAllUseMoney()
	{
		return sInstance.m_AllUseMoney;
	}
	
	public static void SetAllUseMoney(long count)
	{
		// Direct setter for the total, bypassing AddMoney's bookkeeping; SetAllGetMoney does the
		// same for income.
		sInstance.m_AllUseMoney = count;
	}
	
	public static long GetAllGetMoney()
	{
		return sInstance.m_AllGetMoney;
	}
	
	public static void SetAllGetMoney(long count)
	{
		sInstance.m_AllGetMoney = count;
	}
	
	//--------------------------------------------
	//
	//仲間の猫系
	//
	//--------------------------------------------
	
	public static int GetCatCoin()
	{
		return sInstance.m_CatCoin;
	}

	public static void SetCatCoin(int cnt)
	{
		sInstance.m_CatCoin = cnt;
        // Mirrors the balance into the item count array; going through SetItemCount also refreshes
        // the shutter display.
        SetItemCount(ItemList.CATCOIN, sInstance.m_CatCoin);
    }

	/// <summary>
	/// Returns the new balance. A negative count goes to SubCatCoin as a positive amount; otherwise
	/// the gain is logged to the server first and then applied.
	/// </summary>
	public static int AddCatCoin( int cnt, string type)
	{
		if (cnt < 0)
		{
			return SubCatCoin(cnt * -1, type);
		}

  		WebRequest.sInstance.sendGetCatCoinActionLog(cnt, type);
	  
		SetCatCoin(sInstance.m_CatCoin + cnt);
		return sInstance.m_CatCoin;
	}

	/// <summary>
	/// When the balance is short, nothing changes and nothing is logged, and the return value is
	/// the balance the spend would have left: balance 5 with cost 8 returns -3. A successful spend
	/// never returns below zero, so a negative result marks a shortage.
	/// </summary>
	public static int SubCatCoin( int cnt, string type )
	{
		if (sInstance.m_CatCoin < cnt)
		{
			Debug.LogError("Shortage CatCoin!!!");
			return sInstance.m_CatCoin - cnt;
		}

	    WebRequest.sInstance.sendUseCatCoinActionLog(cnt, type);
	    
		SetCatCoin(sInstance.m_CatCoin - cnt);
		return sInstance.m_CatCoin;
	}

	
	public static int GetDisplayCatCoin()
	{
		return sInstance.m_DisplayCatCoin;
	}

	public static void SetDisplayCatCoin( int cnt, bool isSoundEnable )
	{
		sInstance.m_DisplayCatCoin = cnt;
		UIController.SetCatCoin(isSoundEnable);
	}

	public static void AddDisplayCatCoin( int cnt, bool isSoundEnable )
	{
		// Changes only the shown value; the real m_CatCoin stays the same.
		sInstance.m_DisplayCatCoin += cnt;
		UIController.SetCatCoin(isSoundEnable);
	}

	//ダミー値を加算する
	//総仲間の猫数
	public static void AddAllCatCount(int addAllCatCount)
	{
		// Each change refreshes the cat count UI, writes the new total into the achievement and
		// re-checks static missions.
		sInstance.m_AllCatCount += addAllCatCount;
		UIController.SetCatCount();
		
		AchievementController.sInstance.Overwrite("TOTAL_WORK_DRARIVAN", sInstance.m_AllCatCount);
		
		MissionController.I.UpdateStaticMissionState();
	}

	//ダミー値を加算する
	//動かしてる仲間の猫数
	public static void AddWorkingCatCount(int addWorkingCatCount)
	{
		// Signed add, so a negative value lowers the working count, and GetFreeCatCount reflects
		// the change.
		sInstance.m_WorkingCatCount += addWorkingCatCount;
		UIController.SetCatCount();
	}

	public static int GetAllCatCount()
	{
		return sInstance.m_AllCatCount;
	}

	/**
	 * 仲間の猫全員
	 */
	public static int GetTotalCatCount()
	{
		// Counts cats across both islands: this map's total minus the cats now moving, plus the
		// other island's saved total. On the second map the first island's total is added;
		// otherwise the second island's total is added once it exists. For example, 10 here with 2
		// moving and 6 on the other island gives 14.
		int count = GetAllCatCount() - CatController.sInstance.GetMovingCatCount();

	    SaveDataModel_2 save = SaveDataManager.GetSaveData();

		if (I.GetMapType() == MAP_TYPE.SECOND_MAP)
		{
			count += save.m_firstIslandData.drarivan.total;
		}
		else if (save.m_secondIslandData != null)
		{
			count += save.m_secondIslandData.drarivan.total;
		}

		return count;
	}
	
	//直接値で更新
	public static void SetAllCatCount(int count)
	{
		sInstance.m_AllCatCount = count;
		UIController.SetCatCount();		
	}

	public static int GetWarkingCatCount()
	{
		return sInstance.m_WorkingCatCount;
	}
	
	public static int GetFreeCatCount()
	{
		// Computed on each call from the two counts: 12 cats with 5 working gives 7.
		int freeNum = GetAllCatCount() - GetWarkingCatCount();
		return freeNum;
	}

	//--------------------------------------------
	//
	//パスポート系　pay
	//
	//--------------------------------------------
    public static bool UpdateRuby( int count, bool sound = true )
    {
        // Zero is accepted. A negative count leaves the field as it was, still refreshes the UI,
        // and returns false.
        if (count >= 0)
        {
            sInstance.m_Ruby = count;

            UIController.SetRuby(sound);
            
            return true;
        }

        UIController.SetRuby(sound);
        
		return false;
    }

    public static int GetRuby()
    {
        return sInstance.m_Ruby;
    }
	
	
	//--------------------------------------------
	//
	//お経験値系
	//
	//--------------------------------------------

	public static void AddExperience(int addExperience)
	{
		// Adds to the real experience; the check below turns any overflow into level-ups.
		sInstance.m_Experience += addExperience;

		// The requirement is read for the current level, so each pass through AddLevel uses the
		// next row of the table.
		if( GetExperience() >= GetNextLevelExperience() )
		{
			// Overflow carries into the next level through recursion: with 80 needed, 50 held and
			// 100 added, the total of 150 levels up once and re-adds 70. If 70 still meets the
			// next level's requirement, the player levels up again.
			int nextExp = GetExperience() - GetNextLevelExperience();
			AddLevel();
			AddExperience( nextExp );
		}
		
	}
	
	//ダミー値を経験値を加算する
	public static void AddDummyExperience(int addExperience)
	{
		sInstance.m_DummyExperience += addExperience;
		
		if( GetDummyExperience() >= GetDummyNextLevelExperience() )
		{
			// Mirrors AddExperience for the displayed values, using the displayed level's
			// requirement.
			int nextExp = GetDummyExperience() - GetDummyNextLevelExperience();
			AddDummyLevel();
			AddDummyExperience( nextExp );
		}

		// Runs on every call, recursive ones included, so a gain spanning two displayed levels
		// refreshes the bar and plays the sound more than once.
		UIController.UpdateDisplayExp();

		EL_Singleton<SoundManager>.GetInstance().Play(SoundManager.SE.ExperienceEnter, -1);
	}

	public static int GetExperience()
	{
		return sInstance.m_Experience;
	}
	
	public static int GetDummyExperience()
	{
		return sInstance.m_DummyExperience;
	}

	//直接EXPを入力してアニメーションを飛ばす
	public static void SetExperience( int exp)
	{
		// Stores the value with no level check, so a value at or above the requirement stays until
		// the next AddExperience.
		sInstance.m_Experience = exp;
	}

	//直接EXPを入力してアニメーションを飛ばす
	public static void SetDummyExperience( int exp)
	{
		sInstance.m_DummyExperience = exp;
		UIController.UpdateDisplayExp();
	}



	public static int GetNextLevelExperience()
	{
		// Indexes Param directly by level, so the table needs a row for every level that can be
		// reached.
		int nextExp = sInstance.m_LvController.Param[ GetLevel() ].Experience;
                
		return nextExp;
	}

	//ダミー値用の経験値
	public static int GetDummyNextLevelExperience()
	{
		// Indexed by the displayed level, so while the display lags the bar follows that level's
		// requirement.
		int nextExp = sInstance.m_LvController.Param[ GetDummyLevel() ].Experience;
                
		return nextExp;
	}
	
	public static void SetNextLevelExperience(int exp)
	{
		sInstance.m_NextLevelExperience = exp;
	    // Only this field and the experience display change; level-up checks read the table, not
	    // this value.
	    UIController.UpdateDisplayExp();
	}
	
	//--------------------------------------------
	//
	//所持アイテム
	//
	//--------------------------------------------
	
	//編集モード中のオブジェクトを配置する時だけ使う予定のメソッドです。
	//アイテムの所持数CSVで指定した値を一気にプレイヤーコントローラに入れます。
	public static void SetItemCount(ItemList itemID, int cnt)
	{
	    // NONE is ignored here, so it never indexes the array.
	    if (itemID == ItemList.NONE)
	    {
            return;
	    }
	    
		// Overwrites the count with no achievement, mission or OnAddItem notification, unlike
		// AddItemCount.
		sInstance.m_ItemCount[(int)itemID] = cnt;
        ShutterNormalManager.UpdateShutterItem(itemID, cnt);
	}

	//所持アイテムの増減
	public static bool AddItemCount(ItemList addItemKind, int addItemCount = 1)
	{
	    // Returns false only for NONE; any other kind is applied, negative counts included.
	    if (addItemKind == ItemList.NONE)
        {
            return false;
        }
		// The tutorial sees every change, but achievements and missions are credited only for
		// gains.
		TutorialController.OnGetItem(addItemKind,addItemCount);

        if (addItemCount > 0)
        {
 	        AchievementController.sInstance.CountUpItem(addItemKind,addItemCount);

            if (MissionController.I != null)
            {
                MissionController.I.AddCountFilter(MissionType.ITEM, addItemKind, addItemCount);
            }
        }

		//パズルは750ピースまでしか獲得できないようにする。
		if(GameController.GetItemParam(addItemKind)!=null && GameController.GetItemParam(addItemKind).ShopType==ShopType.PUZZLE_PIECE)
		{
			// The cap is the sum of divCnt over every puzzle whose pieceID is this item, so a
			// piece shared by several puzzles can be held up to their combined size.
			int maxNum = 0;
			foreach(PuzzleParam.Param param in GameController.sInstance.GetPuzzleParam().Params)
			{
				if( param.pieceID == addItemKind )
				{
					maxNum += param.divCnt;
				}
			}
			if(sInstance.m_ItemCount[(int)addItemKind] + addItemCount > maxNum)
			{
				// Excess beyond the cap is converted. With cap 750, 740 held and 30 added, 10 are
				// kept and 20 go to PUZZLE_EXCHANGE_PIECE. Max keeps the kept part at zero when
				// the count is already over the cap.
				int plushNum = Mathf.Max(0,maxNum - sInstance.m_ItemCount[(int)addItemKind]);	//自然値で扱う
				// The exchange pieces go through this same method, so they get their own tutorial,
				// achievement, mission and OnAddItem handling.
				AddItemCount(ItemList.PUZZLE_EXCHANGE_PIECE,addItemCount - plushNum);
				addItemCount = plushNum;
			}
		}
	    
		sInstance.m_ItemCount[(int)addItemKind] += addItemCount;
        ShutterNormalManager.UpdateShutterItem(addItemKind, sInstance.m_ItemCount[(int) addItemKind]);
		//アイテムを追加した
	    if (m_onAddItem != null)
	    {
            // Handlers get the count actually kept, which after the puzzle cap can be less than
            // requested or zero.
            m_onAddItem(addItemKind, addItemCount);
	    }

		return true;
	}

	public static int GetItemCount(ItemList ItemKind)
	{
		int kind = (int)ItemKind;
		
		// Kinds outside the array read as zero instead of throwing.
		if(kind < 0 || sInstance.m_ItemCount.Length <= kind)
		{
			return 0;
		}
		
		return sInstance.m_ItemCount[kind];
	}

	public static bool IsItemSufficient(ItemList item, int count)
	{
		int kind = (int) item;

		// Kinds outside the array never count as sufficient, even for a count of zero.
		if (kind < 0 || sInstance.m_ItemCount.Length <= kind) { return false; }

		return count <= sInstance.m_ItemCount[kind];
	}

	public static bool IsItemSufficient(Dictionary<ItemList, int> targets)
	{
		// Every entry must pass, and an empty dictionary returns true.
		foreach (var kv in targets)
		{
			if (IsItemSufficient(kv.Key, kv.Value) == false) { return false; }
		}

		return true;
	}

	public static void SetItemCount(int[] itemlist)
	{
		// Copies the overlapping prefix into the existing array: a longer source is cut to the
		// array's length, and a shorter one leaves the remaining counts as they were.
		Array.Copy(itemlist, sInstance.m_ItemCount, Mathf.Min(itemlist.Length, sInstance.m_ItemCount.Length));
	}

	//--------------------------------------------
	//
	//農場の納屋の値のセットや取得
	//
	//--------------------------------------------
	public static void AddMaxBarnCount(int addCount)
	{
		sInstance.m_MaxBarnCount += addCount;
	}

	public static int GetMaxBarnCount()
	{
		return sInstance.m_MaxBarnCount;
	}

	//--------------------------------------------
	//
	//農場のサイロの値のセットや取得
	//
	//--------------------------------------------
	public static void AddMaxSiloCount(int addCount)
	{
		sInstance.m_MaxSiloCount += addCount;

        if (UIController.sInstance != null)
        {
        }
    }
	
	public static int GetMaxSiloCount()
	{
		return sInstance.m_MaxSiloCount;
	}

	public static void SetLvUpFlag(bool lvUpFlag)
	{
		sInstance.m_LvUpFlag = lvUpFlag;
	}

	public static bool GetLvUpFlag()
	{
		return sInstance.m_LvUpFlag;
	}

    /// <summary>
    /// リザーブできる上限を取得
    /// </summary>
    /// カテゴリ1とカテゴリ4は一度リセットできる。
    /// *カテゴリ1 : 芝生、川、小道、砂浜など
    /// *カテゴリ2 : 池
    /// *カテゴリ3 : 場所移動ができないもの
    /// *カテゴリ4 : 場所移動ができるもの
	public static int GetFacilityReservableCount(int facilityId)
	{
		// Reports the stored count but never less than 3: a stored 1 gives 3, a stored 5 gives 5.
		return Mathf.Max(sInstance.m_FacilityCount[facilityId], 3);
	}

	public static void SetFacilityCount(int[] list)
	{
		int[] _list = list;
		// A shorter array is copied into a new FACILITIES-length array with the missing tail
		// filled with 3; an array of FACILITIES or more entries is stored as given. A list of 30
		// gets entries 30 to 37 set to 3.
		if (list.Length < FACILITIES)
		{
			_list = new int[FACILITIES];
			for(int i = 0; i < list.Length; ++i)
			{
				_list[i] = list[i];
			}

			for(int i = list.Length; i < _list.Length; ++i)
			{
				_list[i] = 3;
			}
		}
		sInstance.m_FacilityCount = _list;
	}

	//施設作成したときのカウントを取る
	public static void AddFacilityCount(int facilityId)
	{
		// No bounds handling, so facilityId must be below the array length.
		sInstance.m_FacilityCount[facilityId]++;
	}

	//--------------------------------------------
	//
	//たま屋関連
	//
	//--------------------------------------------

	public static long GetSpecialOrderVisitDate()
	{
		return sInstance.m_SpecialOrderVisitDate;
	}

	public static void SetSpecialOrderVisitDate(long date)
	{
		sInstance.m_SpecialOrderVisitDate = date;
	}

	//--------------------------------------------
	//
	//お店系
	//
	//--------------------------------------------

	public static void AddBoxItemList(ItemList item, int n = 1)
	{
        // Raises an item's reservation count by n; the first reservation creates the entry with n.
        Dictionary<ItemList, int> boxItemList = sInstance.m_BoxItemList2;
        int boxCount;
        if (boxItemList.TryGetValue(item, out boxCount))
        {
            boxItemList[item] = boxCount + n;
		}
		else
		{
			boxItemList.Add(item, n);
		}
	}

	// 指定したアイテムが箱にあった場合そのアイテムを除く
	public static void RemoveBoxItemList(ItemList item)
	{
        Dictionary<ItemList, int> boxItemList = sInstance.m_BoxItemList2;
        int boxCount;
        if (boxItemList.TryGetValue(item, out boxCount))
        {
            // Removes one reservation and drops the entry once the count reaches zero, so an item
            // reserved once and removed once no longer shows in InBox.
            if (--boxCount <= 0)
            {
                boxItemList.Remove(item);
            }
            else
            {
                boxItemList[item] = boxCount;
            }
        }
    }

	//指定したアイテムが箱に入ってるアイテムに含まれてるかどうかを返す

	public static bool InBox(ItemList item)
	{
		// True while the item has an entry, which AddBoxItemList creates and RemoveBoxItemList
		// deletes at zero.
		return sInstance.m_BoxItemList2.ContainsKey(item);
	}

    // 指定アイテムに購入予約をした数を返します
    public static int GetCountInBox(ItemList item)
    {
        int count;
        // Items never reserved, or fully removed, report zero.
        if (sInstance.m_BoxItemList2.TryGetValue(item, out count))
        {
            return count;
        }
        return 0;
    }

	// ホーム画面の願い箱のために取得
	public static Dictionary<ItemList, int> GetBox()
	{
        // Returns the live dictionary, so callers see the stored reservations and can change them
        // directly.
        return sInstance.m_BoxItemList2;
	}

	//--------------------------------------------
	//	
	//	新品マーク関連
	//
	//-------------------------------------------- 

	//新品リスト全体を上書き
	public static void SetNewShopItemList(HashSet<ItemList> list)
	{
		// Replaces the set with the one passed in, so later Add and Remove calls change that same
		// set.
		sInstance.m_NewShopItemList = list;
	}
	//新品リスト全体を返す
	public static HashSet<ItemList> GetNewShopItemList()
	{
		return sInstance.m_NewShopItemList;
	}

	//単品で新品マーク追加
	public static void AddNewShopItemList(ItemList item)
	{
		sInstance.m_NewShopItemList.Add(item);
	}

	//単品で新品マーク除去
	public static void RemoveNewShopItemList(ItemList item)
	{
		if(sInstance.m_NewShopItemList.Contains(item))
		{
			sInstance.m_NewShopItemList.Remove(item);
		}
	}

	// 指定したアイテムに新品マークがついているか
	public static bool CheckNewShopItemList(ItemList item)
	{
		return sInstance.m_NewShopItemList.Contains(item);
	}
	//--------------------------------------------
	//	
	//	新品商品ライン関連
	//
	//-------------------------------------------- 
	
	public static bool AddShopLineItemList(ItemList item)
    {
        // Returns true only when the item was not already on the line.
        return sInstance.m_UnlockedShopItemList.Add(item);
    }

	public static void RemoveShopLineItemList(ItemList item)
	{
		if(sInstance.m_UnlockedShopItemList.Contains(item))
		{
			sInstance.m_UnlockedShopItemList.Remove(item);
		}
	}

	public static HashSet<ItemList> GetUnlockedShopLineItemList()
    {
        return sInstance.m_UnlockedShopItemList;
    }

	public static void SetUnlockedShopLineItemList(HashSet<ItemList> list)
	{
		// Replaces the set with the caller's instance; later additions change that set.
		sInstance.m_UnlockedShopItemList = list;
	}

	//config情報のチェック　checkBoxのEnableの状態を取る
	public static bool CheckShopLineItem(ItemList item)
	{
		bool isUnlocked = false;
		
		if(sInstance.m_UnlockedShopItemList.Contains(item))
		{
			isUnlocked = true;
		}
		
		return isUnlocked;
	}


    //--------------------------------------------
    //
    //管理者設定反映関連
    //
    //--------------------------------------------
	public static HashSet<Vector2Int> GetTurnObjectMapId()
	{
		// Returns the live set that SetTurnObjectCoord last assigned.
		return sInstance.m_TurnObjectCoord;
	}
	
	public static void SetTurnObjectCoord(HashSet<Vector2Int> turnMapId)
	{
		sInstance.m_TurnObjectCoord = turnMapId;
	}

    public static HashSet<Vector2Int> GetTurnTileCoord()
    {
        return sInstance.m_TurnTileMapId;
    }

    public static void SetTurnTileCoord(HashSet<Vector2Int> turnMapId)
    {
        sInstance.m_TurnTileMapId = turnMapId;
    }

	//--------------------------------------------
	//
	//プレイヤーのレベルから動かせるかどうか
	//
	//--------------------------------------------
	
	public static bool IsMoveModeActived()
	{
		// True from level 9. Before Awake, GetLevel returns 1, so this reads false.
		return UNLOCK_MOVE_MODE_LEVEL <= GetLevel();
	}

    public static void SetRemoteNotification()
    {
        // Uses the same threshold as CanRemoteNotify, so calls below the unlock level do nothing.
        if ( !CanRemoteNotify() ) { return; }

        NetworkNative.createRegistrationId();
    }

    public static bool CanRemoteNotify()
    {
        return UNLOCK_NOTIFY_LEVEL <= GetLevel();
    }
    
    /// <summary>
    /// Grants the rewards of the level just reached from the six item slots in that level's table
    /// row. A slot is used only when it names an item whose function is unlocked, and its count
    /// goes to the inventory unless the item is COIN. Purchasable non-consumables get the new mark,
    /// the shop line and their color variants; consumables get only the shop line. COIN amounts are
    /// held back and added as money after all slots.
    /// </summary>
    public static void AddLevelItemSet()
    {
        int iPlayerLv = GetLevel();
        // Each COIN slot assigns this value rather than adding to it, so it ends up holding the
        // amount of the last COIN slot in slot order.
        int addedCoin = 0;
        
        LevelController lvParam                             = GameController.sInstance.m_LevelController;
        ItemListParam   itemParam                           = GameController.sInstance.m_ItemList;
        List<ItemList>  functionUnlockedInstantlyItemList   = new List<ItemList>();

		// The FunctionType of the slot's item gates the whole slot: an item whose function is
		// still locked gets no count, no shop line and no mark on this level-up.
		if (lvParam.Param[iPlayerLv].LevelUnLockItem_0 != ItemList.NONE && // アイテムListにない数値(ex. 35)を指していたら落ちるので、ガード
			FunctionController.I.IsFunctionUnlocked(itemParam.Param[(int)lvParam.Param[iPlayerLv].LevelUnLockItem_0].FunctionType))
		{
            functionUnlockedInstantlyItemList.Add(lvParam.Param[iPlayerLv].LevelUnLockItem_0);

            if (0 < lvParam.Param[iPlayerLv].LevelUnLockItemCount_0 &&
                lvParam.Param[iPlayerLv].LevelUnLockItem_0 != ItemList.COIN) // CoinはOnAddItemの対象外なので、ここで加算する
            {
                AddItemCount(lvParam.Param[iPlayerLv].LevelUnLockItem_0, lvParam.Param[iPlayerLv].LevelUnLockItemCount_0);
            }

            if (lvParam.Param[iPlayerLv].LevelUnLockItem_0 != ItemList.NONE) // 下記のチェックが何か持っているか
            {
                if (itemParam.Param[(int)lvParam.Param[iPlayerLv].LevelUnLockItem_0].ShopType != ShopType.NONE &&
                    itemParam.Param[(int)lvParam.Param[iPlayerLv].LevelUnLockItem_0].ShopType != ShopType.CONSUME)   // 購入可能で、かつ消費アイテム（火打石）ではない
                {
                    AddNewShopItemList(lvParam.Param[iPlayerLv].LevelUnLockItem_0);
                    AddShopLineItemList(lvParam.Param[iPlayerLv].LevelUnLockItem_0);
                    ColorVariationDecoAdd(lvParam.Param[iPlayerLv].LevelUnLockItem_0);
                }
                else if (lvParam.Param[iPlayerLv].LevelUnLockItem_0 == ItemList.COIN) // 壊れているCONSUMEの次に、コインかどうか
                {
                    addedCoin = lvParam.Param[iPlayerLv].LevelUnLockItemCount_0; // AddMoney で加算するのがふさわしいが、処理順の都合で後で加算する
                }
                else if (itemParam.Param[(int)lvParam.Param[iPlayerLv].LevelUnLockItem_0].ShopType == ShopType.CONSUME) 
                {                   // どちらにも当てはまらない（このアイテムListはクエストで使われることがあるため）
                                    // （これはCONSUMEの場合）
                    AddShopLineItemList(lvParam.Param[iPlayerLv].LevelUnLockItem_0);
                }
            }
        }
		// Slots 1 to 5 repeat slot 0's handling with their own item and count fields.
		if (lvParam.Param[iPlayerLv].LevelUnLockItem_1 != ItemList.NONE && 
            FunctionController.I.IsFunctionUnlocked(itemParam.Param[(int)lvParam.Param[iPlayerLv].LevelUnLockItem_1].FunctionType)) // アイテムListにない数値(ex. 35)を指していたら落ちるので、ガード
		{
            functionUnlockedInstantlyItemList.Add(lvParam.Param[iPlayerLv].LevelUnLockItem_1);

            if (0 < lvParam.Param[iPlayerLv].LevelUnLockItemCount_1 &&
                lvParam.Param[iPlayerLv].LevelUnLockItem_1 != ItemList.COIN) // CoinはOnAddItemの対象外なので、ここで加算する
            {
                AddItemCount(lvParam.Param[iPlayerLv].LevelUnLockItem_1, lvParam.Param[iPlayerLv].LevelUnLockItemCount_1);
            }

            if (lvParam.Param[iPlayerLv].LevelUnLockItem_1 != ItemList.NONE) // 下記のチェックが何か持っているか
            {
                if (itemParam.Param[(int)lvParam.Param[iPlayerLv].LevelUnLockItem_1].ShopType != ShopType.NONE &&
                    itemParam.Param[(int)lvParam.Param[iPlayerLv].LevelUnLockItem_1].ShopType != ShopType.CONSUME)   // 購入可能で、かつ消費アイテム（火打石）ではない
                {
                    AddNewShopItemList(lvParam.Param[iPlayerLv].LevelUnLockItem_1);
                    AddShopLineItemList(lvParam.Param[iPlayerLv].LevelUnLockItem_1);
                    ColorVariationDecoAdd(lvParam.Param[iPlayerLv].LevelUnLockItem_1);
                }
                else if (lvParam.Param[iPlayerLv].LevelUnLockItem_1 == ItemList.COIN) // 壊れているCONSUMEの次に、コインかどうか
                {
                    addedCoin = lvParam.Param[iPlayerLv].LevelUnLockItemCount_1; // AddMoney で加算するのがふさわしいが、処理順の都合で後で加算する
                }
                else if (itemParam.Param[(int)lvParam.Param[iPlayerLv].LevelUnLockItem_1].ShopType == ShopType.CONSUME)
                {                   // どちらにも当てはまらない（このアイテムListはクエストで使われることがあるため）
                                    // （これはCONSUMEの場合）
                    AddShopLineItemList(lvParam.Param[iPlayerLv].LevelUnLockItem_1);
                }
            }
        }
		if (lvParam.Param[iPlayerLv].LevelUnLockItem_2 != ItemList.NONE && 
            FunctionController.I.IsFunctionUnlocked(itemParam.Param[(int)lvParam.Param[iPlayerLv].LevelUnLockItem_2].FunctionType)) // アイテムListにない数値(ex. 35)を指していたら落ちるので、ガード
		{
            functionUnlockedInstantlyItemList.Add(lvParam.Param[iPlayerLv].LevelUnLockItem_2);

            if (0 < lvParam.Param[iPlayerLv].LevelUnLockItemCount_2 &&
                lvParam.Param[iPlayerLv].LevelUnLockItem_2 != ItemList.COIN) // CoinはOnAddItemの対象外なので、ここで加算する
            {
                AddItemCount(lvParam.Param[iPlayerLv].LevelUnLockItem_2, lvParam.Param[iPlayerLv].LevelUnLockItemCount_2);
            }

            if (lvParam.Param[iPlayerLv].LevelUnLockItem_2 != ItemList.NONE) // 下記のチェックが何か持っているか
            {
                if (itemParam.Param[(int)lvParam.Param[iPlayerLv].LevelUnLockItem_2].ShopType != ShopType.NONE &&
                    itemParam.Param[(int)lvParam.Param[iPlayerLv].LevelUnLockItem_2].ShopType != ShopType.CONSUME)   // 購入可能で、かつ消費アイテム（火打石）ではない
                {
                    AddNewShopItemList(lvParam.Param[iPlayerLv].LevelUnLockItem_2);
                    AddShopLineItemList(lvParam.Param[iPlayerLv].LevelUnLockItem_2);
                    ColorVariationDecoAdd(lvParam.Param[iPlayerLv].LevelUnLockItem_2);
                }
                else if (lvParam.Param[iPlayerLv].LevelUnLockItem_2 == ItemList.COIN) // 壊れているCONSUMEの次に、コインかどうか
                {
                    addedCoin = lvParam.Param[iPlayerLv].LevelUnLockItemCount_2; // AddMoney で加算するのがふさわしいが、処理順の都合で後で加算する
                }
                else if (itemParam.Param[(int)lvParam.Param[iPlayerLv].LevelUnLockItem_2].ShopType == ShopType.CONSUME)
                {                   // どちらにも当てはまらない（このアイテムListはクエストで使われることがあるため）
                                    // （これはCONSUMEの場合）
                    AddShopLineItemList(lvParam.Param[iPlayerLv].LevelUnLockItem_2);
                }
            }
        }
		if (lvParam.Param[iPlayerLv].LevelUnLockItem_3 != ItemList.NONE && 
            FunctionController.I.IsFunctionUnlocked(itemParam.Param[(int)lvParam.Param[iPlayerLv].LevelUnLockItem_3].FunctionType)) // アイテムListにない数値(ex. 35)を指していたら落ちるので、ガード
		{
            functionUnlockedInstantlyItemList.Add(lvParam.Param[iPlayerLv].LevelUnLockItem_3);

            if (0 < lvParam.Param[iPlayerLv].LevelUnLockItemCount_3 &&
                lvParam.Param[iPlayerLv].LevelUnLockItem_3 != ItemList.COIN) // CoinはOnAddItemの対象外なので、ここで加算する
            {
                AddItemCount(lvParam.Param[iPlayerLv].LevelUnLockItem_3, lvParam.Param[iPlayerLv].LevelUnLockItemCount_3);
            }

            if (lvParam.Param[iPlayerLv].LevelUnLockItem_3 != ItemList.NONE) // 下記のチェックが何か持っているか
            {
                if (itemParam.Param[(int)lvParam.Param[iPlayerLv].LevelUnLockItem_3].ShopType != ShopType.NONE &&
                    itemParam.Param[(int)lvParam.Param[iPlayerLv].LevelUnLockItem_3].ShopType != ShopType.CONSUME)   // 購入可能で、かつ消費アイテム（火打石）ではない
                {
                    AddNewShopItemList(lvParam.Param[iPlayerLv].LevelUnLockItem_3);
                    AddShopLineItemList(lvParam.Param[iPlayerLv].LevelUnLockItem_3);
                    ColorVariationDecoAdd(lvParam.Param[iPlayerLv].LevelUnLockItem_3);
                    // A CHICKENCOOP in slot 3 joins the shop line but has its new mark removed
                    // right away; this check appears only in slot 3.
                    if (lvParam.Param[iPlayerLv].LevelUnLockItem_3 == ItemList.CHICKENCOOP)
                    {
                       RemoveNewShopItemList(lvParam.Param[iPlayerLv].LevelUnLockItem_3);
                    }
                }
                else if (lvParam.Param[iPlayerLv].LevelUnLockItem_3 == ItemList.COIN) // 壊れているCONSUMEの次に、コインかどうか
                {
                    addedCoin = lvParam.Param[iPlayerLv].LevelUnLockItemCount_3; // AddMoney で加算するのがふさわしいが、処理順の都合で後で加算する
                }
                else if (itemParam.Param[(int)lvParam.Param[iPlayerLv].LevelUnLockItem_3].ShopType == ShopType.CONSUME)
                {                   // どちらにも当てはまらない（このアイテムListはクエストで使われることがあるため）
                                    // （これはCONSUMEの場合）
                    AddShopLineItemList(lvParam.Param[iPlayerLv].LevelUnLockItem_3);
                }
            }
        }
		if (lvParam.Param[iPlayerLv].LevelUnLockItem_4 != ItemList.NONE && 
            FunctionController.I.IsFunctionUnlocked(itemParam.Param[(int)lvParam.Param[iPlayerLv].LevelUnLockItem_4].FunctionType)) // アイテムListにない数値(ex. 35)を指していたら落ちるので、ガード
		{
            functionUnlockedInstantlyItemList.Add(lvParam.Param[iPlayerLv].LevelUnLockItem_4);

            if (0 < lvParam.Param[iPlayerLv].LevelUnLockItemCount_4 &&
                lvParam.Param[iPlayerLv].LevelUnLockItem_4 != ItemList.COIN) // CoinはOnAddItemの対象外なので、ここで加算する
            {
                AddItemCount(lvParam.Param[iPlayerLv].LevelUnLockItem_4, lvParam.Param[iPlayerLv].LevelUnLockItemCount_4);
            }

            if (lvParam.Param[iPlayerLv].LevelUnLockItem_4 != ItemList.NONE) // 下記のチェックが何か持っているか
            {
                if (itemParam.Param[(int)lvParam.Param[iPlayerLv].LevelUnLockItem_4].ShopType != ShopType.NONE &&
                    itemParam.Param[(int)lvParam.Param[iPlayerLv].LevelUnLockItem_4].ShopType != ShopType.CONSUME)   // 購入可能で、かつ消費アイテム（火打石）ではない
                {
                    AddNewShopItemList(lvParam.Param[iPlayerLv].LevelUnLockItem_4);
                    AddShopLineItemList(lvParam.Param[iPlayerLv].LevelUnLockItem_4);
                    ColorVariationDecoAdd(lvParam.Param[iPlayerLv].LevelUnLockItem_4);
                }
                else if (lvParam.Param[iPlayerLv].LevelUnLockItem_4 == ItemList.COIN) // 壊れているCONSUMEの次に、コインかどうか
                {
                    addedCoin = lvParam.Param[iPlayerLv].LevelUnLockItemCount_4; // AddMoney で加算するのがふさわしいが、処理順の都合で後で加算する
                }
                else if (itemParam.Param[(int)lvParam.Param[iPlayerLv].LevelUnLockItem_4].ShopType == ShopType.CONSUME)
                {                   // どちらにも当てはまらない（このアイテムListはクエストで使われることがあるため）
                                    // （これはCONSUMEの場合）
                    AddShopLineItemList(lvParam.Param[iPlayerLv].LevelUnLockItem_4);
                }
            }
        }
		if (lvParam.Param[iPlayerLv].LevelUnLockItem_5 != ItemList.NONE && 
            FunctionController.I.IsFunctionUnlocked(itemParam.Param[(int)lvParam.Param[iPlayerLv].LevelUnLockItem_5].FunctionType)) // アイテムListにない数値(ex. 35)を指していたら落ちるので、ガード
		{
            functionUnlockedInstantlyItemList.Add(lvParam.Param[iPlayerLv].LevelUnLockItem_5);

            if (0 < lvParam.Param[iPlayerLv].LevelUnLockItemCount_5 &&
                lvParam.Param[iPlayerLv].LevelUnLockItem_5 != ItemList.COIN) // CoinはOnAddItemの対象外なので、ここで加算する
            {
                AddItemCount(lvParam.Param[iPlayerLv].LevelUnLockItem_5, lvParam.Param[iPlayerLv].LevelUnLockItemCount_5);
            }

            if (lvParam.Param[iPlayerLv].LevelUnLockItem_5 != ItemList.NONE) // 下記のチェックが何か持っているか
            {
                if (itemParam.Param[(int)lvParam.Param[iPlayerLv].LevelUnLockItem_5].ShopType != ShopType.NONE &&
                    itemParam.Param[(int)lvParam.Param[iPlayerLv].LevelUnLockItem_5].ShopType != ShopType.CONSUME)   // 購入可能で、かつ消費アイテム（火打石）ではない
                {
                    AddNewShopItemList(lvParam.Param[iPlayerLv].LevelUnLockItem_5);
                    AddShopLineItemList(lvParam.Param[iPlayerLv].LevelUnLockItem_5);
                    ColorVariationDecoAdd(lvParam.Param[iPlayerLv].LevelUnLockItem_5);
                }
                else if (lvParam.Param[iPlayerLv].LevelUnLockItem_5 == ItemList.COIN) // 壊れているCONSUMEの次に、コインかどうか
                {
                    addedCoin = lvParam.Param[iPlayerLv].LevelUnLockItemCount_5; // AddMoney で加算するのがふさわしいが、処理順の都合で後で加算する
                }
                else if (itemParam.Param[(int)lvParam.Param[iPlayerLv].LevelUnLockItem_5].ShopType == ShopType.CONSUME)
                {                   // どちらにも当てはまらない（このアイテムListはクエストで使われることがあるため）
                                    // （これはCONSUMEの場合）
                    AddShopLineItemList(lvParam.Param[iPlayerLv].LevelUnLockItem_5);
                }
            }
        }
        
        // Runs even when no COIN slot applied; with 0 the balance and totals stay the same and
        // nothing is logged.
        AddMoney(addedCoin, false, "AddLevelItemSet");
        if (addedCoin != 0)
        {
            WebRequest.sInstance.sendGetMoneyActionLog(addedCoin, "LevelUp", "none");
        }
        
        // アイテムが幸福の車になっていたら
        if (iPlayerLv == 6)
        {
			GameController.AXandPICKAXSell();                
        }
    }

	//商品一式を買ったときに他の色が選べるデザイン群を発見できるように新品ラインに表示するラインと新品マークチェックを入れる
    public static void ColorVariationDecoAdd(ItemList item)
    {
        //色違い装飾セットを一つにまとめたリストを作る
        List<ItemList> list = new List<ItemList>();
        // Maps a base decoration to its color variants and gives each variant the new mark and a
        // shop line. An item with no case leaves the list empty, so nothing changes.
        switch (item)
        {
            case ItemList.FLOWERRED:
                list.Add(ItemList.FLOWERLIGHTBLUE);
                list.Add(ItemList.FLOWERWHITE);
                list.Add(ItemList.FLOWERPINK);
                list.Add(ItemList.FLOWERYELLOW);
                list.Add(ItemList.FLOWERPURPLE);
                break;

            case ItemList.CHAIRBROWN:
                list.Add(ItemList.CHAIRWHITE);
                list.Add(ItemList.CHAIRBLACK);
                list.Add(ItemList.CHAIRRED);
                list.Add(ItemList.CHAIRYELLOW);
                list.Add(ItemList.CHAIRBLUE);
                break;

            case ItemList.WOODFENCE:
                list.Add(ItemList.BLACKFENCE);
                list.Add(ItemList.BROWNFENCE);
                list.Add(ItemList.REDFENCE);
                list.Add(ItemList.YELLOWFENCE);
                list.Add(ItemList.BLUEFENCE);
                list.Add(ItemList.PINKFENCE);
                list.Add(ItemList.PURPLEFENCE);
                list.Add(ItemList.DARKBLUEFENCE);
                list.Add(ItemList.GREENFENCE);
                list.Add(ItemList.ORANGEFENCE);
                break;

            case ItemList.TULIP:
                list.Add(ItemList.TULIPWHITE);
                list.Add(ItemList.TULIPYELLOW);
                break;

            case ItemList.CATCUSHION:
                list.Add(ItemList.BLUECUSHION);
                list.Add(ItemList.YELLOWCUSHION);
                break;

            case ItemList.ROSERED:
                list.Add(ItemList.ROSE);
                list.Add(ItemList.ROSEBLUE);
                break;

            case ItemList.WHITEBENCH:
                list.Add(ItemList.BLACKBENCH);
                list.Add(ItemList.BROWNBENCH);
                list.Add(ItemList.REDBENCH);
                list.Add(ItemList.YELLOWBENCH);
                list.Add(ItemList.BLUEBENCH);
                break;

            case ItemList.HYDRANGEA:
                list.Add(ItemList.HYDRANGEARED);
                break;
        }

        for (int i = 0; i < list.Count; i++)
        {
            AddNewShopItemList(list[i]);
            AddShopLineItemList(list[i]);
        }
    }

    /// <summary>
    /// Rebuilds the variant shop lines from the base items already unlocked. Unlike
    /// ColorVariationDecoAdd it sets no new marks, so variants added here do not show as new.
    /// </summary>
    public static void ColorVariationDecoAddUpDate()
    {
        //色違い装飾セットを一つにまとめたリストを作る
        List<ItemList> list = new List<ItemList>();

        // Each base item is checked on its own, so several families can be restored in one call;
        // variants already on the line are absorbed by the set.
        if (GetUnlockedShopLineItemList().Contains(ItemList.FLOWERRED))
        {
            list.Add(ItemList.FLOWERLIGHTBLUE);
            list.Add(ItemList.FLOWERWHITE);
            list.Add(ItemList.FLOWERPINK);
            list.Add(ItemList.FLOWERYELLOW);
            list.Add(ItemList.FLOWERPURPLE);
        }
        if (GetUnlockedShopLineItemList().Contains(ItemList.CHAIRBROWN))
        {
            list.Add(ItemList.CHAIRWHITE);
            list.Add(ItemList.CHAIRBLACK);
            list.Add(ItemList.CHAIRRED);
            list.Add(ItemList.CHAIRYELLOW);
            list.Add(ItemList.CHAIRBLUE);
        }
        if (GetUnlockedShopLineItemList().Contains(ItemList.WOODFENCE))
        {
            list.Add(ItemList.BLACKFENCE);
            list.Add(ItemList.BROWNFENCE);
            list.Add(ItemList.REDFENCE);
            list.Add(ItemList.YELLOWFENCE);
            list.Add(ItemList.BLUEFENCE);
            list.Add(ItemList.PINKFENCE);
            list.Add(ItemList.PURPLEFENCE);
            list.Add(ItemList.DARKBLUEFENCE);
            list.Add(ItemList.GREENFENCE);
            list.Add(ItemList.ORANGEFENCE);
        }
        if (GetUnlockedShopLineItemList().Contains(ItemList.TULIP))
        {
            list.Add(ItemList.TULIPWHITE);
            list.Add(ItemList.TULIPYELLOW);
        }
        if (GetUnlockedShopLineItemList().Contains(ItemList.CATCUSHION))
        {
            list.Add(ItemList.BLUECUSHION);
            list.Add(ItemList.YELLOWCUSHION);
        }
        if (GetUnlockedShopLineItemList().Contains(ItemList.ROSERED))
        {
            list.Add(ItemList.ROSE);
            list.Add(ItemList.ROSEBLUE);
        }
        if (GetUnlockedShopLineItemList().Contains(ItemList.WHITEBENCH))
        {
            list.Add(ItemList.BLACKBENCH);
            list.Add(ItemList.BROWNBENCH);
            list.Add(ItemList.REDBENCH);
            list.Add(ItemList.YELLOWBENCH);
            list.Add(ItemList.BLUEBENCH);
        }
        if (GetUnlockedShopLineItemList().Contains(ItemList.HYDRANGEA))
        {
            list.Add(ItemList.HYDRANGEARED);
        }

        for (int i = 0; i < list.Count; i++)
        {
            AddShopLineItemList(list[i]);
        }
    }

	//レベル10以上でシーズン家具とシーズン変更家具と121以上の装飾が買えるように装飾ラインに追加する。
	public void SeasenDecoAdd()
	{
		// SEASON and NONSEASON items are added whatever the level, and DECORATION items only once
		// their UnLockLevel is at or below the current level. AddLevel calls this from level 10,
		// so each later level-up adds the decorations that level makes eligible. No new marks are
		// set.
		for(int i=0; i<m_ItemList.Param.Length; i++)
		{
			if(m_ItemList.Param[i].ShopType == ShopType.SEASON || m_ItemList.Param[i].ShopType == ShopType.NONSEASON)
			{
				AddShopLineItemList(m_ItemList.Param[i].ObjectName);
			}
			if(m_ItemList.Param[i].ShopType == ShopType.DECORATION && m_ItemList.Param[i].UnLockLevel <= GetLevel())
			{
				AddShopLineItemList(m_ItemList.Param[i].ObjectName);
			}
		}
	}

    /// <summary>
    /// 釣竿レベル、プレイヤーレベルで解放される建物は釣竿レベルやプレイヤーレベルチェックをで解放されるのでUnlockedShopItemListに加える。
    /// </summary>
    /// 解放にはプレイヤーレベルと釣竿レベルのチェックが二つ多い建物がある
    /// それらは前のチェックときに解放リストに入るので、二つ目以降のチェックに入るブーリア値を満たしているものを解放リストに入れる
    /// @param addNewShopItem 新品アイテムへ無条件に加えるか
    public void AddRequiredFishingLvAndPlayerLvItems(bool addNewShopItem = true)
    {
        // Adds BUILDING items that need a fishing level once their level check passes and their
        // function is unlocked. Because of the CheckShopLineItem test, the new mark is set only
        // when a building first joins the line.
        foreach (ItemListParam.InnerClass param in m_ItemList.GetItemsRequiredFishingLv())
        {
            if (param.IsUnlockedLevel &&
                FunctionController.I.IsFunctionUnlocked(param.FunctionType) &&
                CheckShopLineItem(param.ObjectName) == false &&
                param.ShopType == ShopType.BUILDING)
            {
                AddShopLineItemList(param.ObjectName);
                if (addNewShopItem)
                {
                    AddNewShopItemList(param.ObjectName);
                }
            }
        }
    }

    #region 受け取ったプレゼントのID
    /// <summary>
    /// 受け取ったプレゼントのIDを追加する
    /// </summary>
    /// @param[in] id            追加するプレゼントID
    public static void AddPresentId(long id)
    {
        // Negative ids are ignored. Duplicates are not filtered, so one id can be stored twice.
        if ( 0 <= id )
        {
            sInstance.m_AcceptedPresentIds.Add( id );
        }
    }
    
    /// <summary>
    /// 受け取ったプレゼントのIDを削除する
    /// </summary>
    /// @param[in] id            削除するプレゼントID
    public static void RemovePresentId( long id )
    {
        // List removal takes only the first match, so an id stored twice needs two calls.
        if( sInstance.m_AcceptedPresentIds.Contains( id ) )
        {
            sInstance.m_AcceptedPresentIds.Remove( id );
        }
    }
    
    /// <summary>
    /// 受け取ったプレゼントのIDを取得
    /// </summary>
    /// @retval            受け取ったプレゼントのID
    public static List<long> GetPresentIds()
    {
        return sInstance.m_AcceptedPresentIds;
    }
    #endregion
    #region 受け取ったニュースのID
    /// <summary>
    /// 受け取ったニュースIDを設定する
    /// </summary>
    /// @param[in] id            ニュースID
    public static void SetLatestNewsId( int id )
    {
        sInstance.m_LatestNewsId = id;
    }
    
    /// <summary>
    /// 受け取ったニュースIDを取得
    /// </summary>
    /// @retval            受け取ったニュースのID
    public static int GetLatestNewsId()
    {
        return sInstance.m_LatestNewsId;
    }
    #endregion

    #region

    /// <summary>
    /// 持っている花の種を数える
    /// </summary>
    /// @retval            持っている花の種の数
    public static int GetSeedCount()
    {
        // Sums the owned counts over the seed list from FlowerBedSettingsUtil; kinds outside the
        // count array add zero through GetItemCount.
        int count = 0;
        foreach (ItemList flower in FlowerBedSettingsUtil.I.FlowerSeedList)
        {
            count += GetItemCount(flower);
        }

        return count;
    }

    #endregion
}
