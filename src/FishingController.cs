/*
 * Holds the fishing mode's state behind a static singleton set in Awake: angler level and
 * experience, owned rods with their remaining uses, per-fish catch records, fishing-campaign
 * counters, and the parameter tables they are checked against. Most static members reach through
 * sInstance, so Awake must have run before any of them is called. Catches are recorded by
 * SetFishRecord or SetFisheryFishRecord, and AddExp raises the level against the level table.
 * Buying, using and equipping rods edits m_RodList, while repair work goes to FishingRodRepairer,
 * whose completion fans out through OnFinishRepairingRod to registered callbacks. Event counters
 * live in separate fields that SetFishingEventModel and GetFishingEventModel copy to and from
 * FishingModel.Event.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Random = UnityEngine.Random;

public class FishingController : MonoBehaviour {


	//================================================================================
	// パラメータ
	//================================================================================
	private const float SUPER_RARE_FISH_RATE = 0.1f;

	/// <summary>
	/// 釣り人チュートリアルデータクラス
	/// </summary>
	[System.Serializable]
	public class TutorialParam
	{
		/// <summary>
		/// 釣り人を解放するレベル.
		/// </summary>
		public int UnlockLevel = 30;
		/// <summary>
		/// プレゼントする釣竿.
		/// </summary>
		public ItemList PresentRod = ItemList.FISHROD1;
		/// <summary>
		/// プレゼントする釣り餌.
		/// </summary>
		public ItemList PresentBait = ItemList.FISHBAIT1;
		/// <summary>
		/// プレゼントする釣り餌の数.
		/// </summary>
		public int PresentBaitNum = 10;
		/// <summary>
		/// とれたて釣り餌工場を開放するレベル.
		/// </summary>
		public int CreateBaitLevel = 3;
		/// <summary>
		/// 釣竿に穴ガイドを表示するレベル.
		/// </summary>
		public int NewRodLevel = 2;
		/// <summary>
		/// ここまで釣り上げると依頼開始テキストが点滅する.
		/// </summary>
		public int OrderLimitLevel = 3;
		/// <summary>
		/// OrderLimitLevelに到達したレベルの必要経験値
		/// </summary>
		public int OrderLimitExp = 100;
		/// <summary>
		/// ゴールドフィッシュのガイドを表示するレベル
		/// </summary>
		public int GoldFishLevel = 2;
		/// <summary>
		/// ゴールドフィッシュのガイドを表示するレベルの必要経験値
		/// </summary>
		public int GoldFishExp = 15;
	};

	//================================================================================
	// Singleton
	//================================================================================

	public static FishingController sInstance;
	public static Fish m_TargetFish; //!< 釣っている魚
	//================================================================================
	// Member.
	//================================================================================

	/// <summary>
	/// // 釣り人チュートリアルデータパラメータ.
	/// </summary>
	
	[SerializeField]
	public TutorialParam m_TutorialParam = new TutorialParam();
	/// <summary>
	/// // 魚の名前を収納する変数
	/// </summary>
	[SerializeField]
	public Dictionary<string, float> m_FishDictionaryList = new Dictionary<string, float>();
	/// <summary>
	/// // 魚の釣果記録
	/// </summary>
	[SerializeField]
	public Dictionary<string, FishingModel.FishRecord> m_FishRecordList = new Dictionary<string, FishingModel.FishRecord>();
	/// <summary>
	/// 釣竿リスト.
	/// </summary>
	[SerializeField]
	public SortedDictionary<string, FishingModel.RodInfo> m_RodList = new SortedDictionary<string, FishingModel.RodInfo>(); 
	/// <summary>
	/// 「釣り人」のレベル
	/// </summary>
	public int m_FishingLevel;
	/// <summary>
	/// 現在の「釣り人」の経験値
	/// 経験値のガラス管ゲージ表示に利用する
	/// </summary>
	public int m_FishingExp;
	/// <summary>
	/// いまつかっている釣竿
	/// </summary>
	public ItemList m_UsingRod;
	/// <summary>
	/// 釣り人のレベルがあがったかどうかのフラグ
	/// </summary>
	public bool m_LvUpFlag;

	/// <summary>
	/// 釣り人のレベルを一時的に上げるためのダミー変数.
	/// </summary>
	public int m_DummyLevel;
	/// <summary>
	/// Filled by _SetUpGameObjects during Awake from the scene's Game object rather than in the
	/// inspector; EquipRod, LockFishing, UnlockFishing and IsModeFishing use it without a null
	/// check, so it must be found there.
	/// </summary>
	[HideInInspector]
	public FishingPoint m_FishingPoint;
	/// <summary>
	/// Found the same way as m_FishingPoint; the lock, unlock and save-data methods dereference it
	/// directly.
	/// </summary>
	[HideInInspector]
	public ExtendBuildingObject m_BrokenFishingPoint;
	[HideInInspector]
	public GameObject m_FishingRepairPoint;
	[HideInInspector]
	public GameObject m_LureShop;

	public float LimitMinSpeed = 7.0f;
	public float LimitMaxSpeed = 14.0f;
	public float LimitGaugeDec = 0.001f;

	[SerializeField]
	private FishingRodRepairer m_RodRepairer;

	/// <summary>
	/// 依頼可否チェック
	/// </summary>
	private int m_checkCount = 0;
	/// <summary>
	/// Cached result of the tutorial check in LateUpdate; once true, polling stops, and
	/// SetUnlockFishOrder can set it either way.
	/// </summary>
	private bool m_isUnlockFishOrder = false;

	/// <summary>
	/// イベント番号・VerID
	/// </summary>
	public int m_EventNumber = 0;
	/// <summary>
	/// イベントで釣った魚の数
	/// </summary>
	public int m_EventCount = 0;
	/// <summary>
	/// 全魚累計長さ
	/// </summary>
	public float m_EventLength = 0;
	/// <summary>
	/// 報酬受け取った状態 0:未受け取り 1:2000尾に受け取る済み 2:2500尾受け取り済み
	/// </summary>
	public int m_EventGetPresentNum = 0;
	/// <summary>
	/// ゲーム内チュートリアルが終わったかい
	/// </summary>
	private bool m_FinishCameraMove = false;
	private bool m_FinishTouch = false;
	

	/// <summary>
	/// Compared by IsGoldFishSpawanable through GameController.GetDiffTime against
	/// RAREFISH_SPAWN_INTERVAL.
	/// </summary>
	public long RAREFISH_LATEST_GET_TIME = 0;
	public long RAREFISH_SPAWN_INTERVAL = 86400;			// 次にゴールドフィッシュが出現するまでの間隔

	//================================================================================
	/// <summary>
	/// 釣り手タイム運転速度乱数準備
	/// </summary>
	[SerializeField]
	private FishMoveParam fishMoveParam;

	/// <summary>
	/// FishFightパラメータ準備
	/// </summary>
	[SerializeField]
	private FishFightParam fishFightParam;
	/// <summary>
	/// FishBait Param
	/// </summary>
	[SerializeField]
	public FishingBaitParam   fishBaitParam;
	[SerializeField]
	public FishListParam      fishParams;		//!< plist_fishlist.xmlを読み込み
	[SerializeField]
	public FishingRodParam    fishRodParam;		//!< plist_fishrod.xmlを読み込み
	[SerializeField]
	public FishingLevelParam  fishingLevelParam;	//!< plist_fishinglevel.xmlを読み込み


	/// <summary>
	/// 修理完了時に通知するコールバック
	/// </summary>
	private Dictionary<string, Action<ItemList>> m_RepairFinishNotifies = new Dictionary<string, Action<ItemList>>();

	/// <summary>
	/// 釣り依頼の上限数
	/// </summary>
	public static int[] m_FishOrderVisitorCountOffset = { 2, 3 };


	/// <summary>
	/// 使用中のイベント情報
	/// </summary>
	[SerializeField]
	public FishingModel.Event m_Event = new FishingModel.Event();

	//================================================================================
	// Accesser.
	//================================================================================

	/// <summary>
	/// Accessor to Dictionary<string, FishingModel.RodInfo> m_RodList
	/// </summary>
	public Dictionary<string, FishingModel.RodInfo> m_RodListIndexSorted {
				get {
						var rodDict = new Dictionary<string, FishingModel.RodInfo> ();
						// Levels are walked from 1 until the level table has no row, so a rod
						// whose unlock level lies beyond the last defined level never appears.
						for (int level = 1; null != GetFishingLevelParam(level); ++level) {
								for (int rodIndex = 0; rodIndex < fishRodParam.Params.Count (); ++rodIndex) {
										// Rod names are built as FISHROD1 up to FISHROD<n>, n
										// being the rod table's row count, so the items must
										// follow that naming.
										string itemName = "FISHROD" + (rodIndex + 1);
										FishingRodParam.Param param = FishingController.GetRodParam (GameController.GetItemNameByName (itemName));
										// Each rod has a single unlock level, so it passes at only
										// one level and Add never meets a duplicate. Example: if
										// FISHROD2 unlocks at level 1 and FISHROD1 at level 3,
										// FISHROD2 is added first.
										if ((null != m_RodList) && m_RodList.ContainsKey(itemName) && null != param && param.UnlockFishingLevel == level) {
												rodDict.Add(itemName, m_RodList[itemName]);
										}
								}
						}

						// Rods not in m_RodList are left out; the dictionary is new, but its
						// RodInfo values are the same objects held in m_RodList.
						return rodDict;
				}
	}

	/// <summary>
	/// 「依頼」が解放されているかどうか
	/// </summary>
	/// <returns><c>true</c>, if additional action is unlocked, <c>false</c> otherwise.</returns>
	public bool IsUnlockFishOrder()
	{
		return this.m_isUnlockFishOrder;
	}
	/// <summary>
	/// 「依頼」の解放を設定する
	/// </summary>
	public void SetUnlockFishOrder(bool isUnlock)
	{
		this.m_isUnlockFishOrder = isUnlock;
	}
	//================================================================================
	// Unity.
	//================================================================================

	/// <summary>
	/// Initialize graphic objects
	/// </summary>
	void Awake()
	{
		sInstance = this;
		// Tables the scene does not hand in are the shipped ones (Resources/<table>.param).
		if (fishMoveParam == null) fishMoveParam = Resources.Load<FishMoveParam>("FishMoveParam.param");
		if (fishFightParam == null) fishFightParam = Resources.Load<FishFightParam>("FishFightParam.param");
		if (fishBaitParam == null) fishBaitParam = Resources.Load<FishingBaitParam>("FishingBaitParam.param");
		if (fishParams == null) fishParams = Resources.Load<FishListParam>("FishListParam.param");
		if (fishRodParam == null) fishRodParam = Resources.Load<FishingRodParam>("FishingRodParam.param");
		if (fishingLevelParam == null) fishingLevelParam = Resources.Load<FishingLevelParam>("FishingLevelParam.param");

		_SetUpGameObjects();
	}

	void LateUpdate()
	{
		// Polled only on the Cafe map and only while orders are still locked.
		if(PlayerController.I.GetMapType() == EMapType.Cafe
		   && this.m_isUnlockFishOrder == false)
		{
			// m_checkCount is a frame countdown: from 0 the first frame checks at once, and after
			// each check it is set to 60, so the next check comes 61 frames later.
			if ((this.m_checkCount -= 1) < 0)
			{
				// Once the tutorial step reports finished the flag turns true and this block is
				// skipped until SetUnlockFishOrder clears it.
				this.m_isUnlockFishOrder = TutorialController.IsTutorialEnd( "FishingOrderComplete" );
				this.m_checkCount = 60;

			}
		}
	}

	//================================================================================
	// Actions.
	//================================================================================


	//================================================================================
	// Game.
	//================================================================================ 

	/// <summary>
	/// ノードツリーを探索し，
	/// 釣り場と壊れた釣り場のオブジェクトの参照持ちをしておく
	/// </summary>
	private void _SetUpGameObjects()
	{
		// An active object named Game must exist, or FindChild is called on null; a missing
		// fishing point only leaves its field null.
		var fishingPoint = GameObject.Find("Game").transform.FindChild("FishingPointLocater/FishingPoint");
		if(fishingPoint != null)
		{
			m_FishingPoint = fishingPoint.GetComponent<FishingPoint>();
		}
		var brokenPoint = GameObject.Find("Game").transform.FindChild("FishingPointLocater/BrokenFishingPoint");
		if(brokenPoint != null)
		{
			m_BrokenFishingPoint = brokenPoint.GetComponent<ExtendBuildingObject>();
		}
	}


	//================================================================================
	// 分散寄せ集めスタティック変数アクセス
	//================================================================================

	/// <summary>
	/// 魚の釣果を設定する
	/// </summary>
	/// <param name="fishInfo">釣った魚のパラメータ</param>
	/// <param name="fishSize">サイズ</param>
	/// <param name="missCount">ミスキャスト回数</param>
	public void    SetFishRecord( FishListParam.InnerClass fishInfo, float fishSize, int missCount)
	{
		// Records are keyed by the fish item's name. An existing record keeps the larger size,
		// e.g. stored 30 and caught 25 stays 30; a first catch creates a record marked new with
		// this size. The count rises by one either way, then the record is replaced by what
		// FishingAchievement.CheckAchievement returns for it, the fish, the equipped rod and
		// missCount.
		FishingModel.FishRecord record = new FishingModel.FishRecord();
		if ( m_FishRecordList.TryGetValue( fishInfo.Name.ToString(), out record ) )
		{
			if ( fishSize > record.size )
			{
				// Writing a member through the indexer changes the stored record, which compiles
				// only because FishRecord is a class.
				m_FishRecordList[  fishInfo.Name.ToString() ].size  =  fishSize;
			}
		}
		else
		{
			var newRoord = new FishingModel.FishRecord();
			newRoord.size =  fishSize;
			newRoord.isNew = true;
			record = newRoord;
			m_FishRecordList.Add(  fishInfo.Name.ToString() , record );
		}
		m_FishRecordList[  fishInfo.Name.ToString() ].count ++;
		
		//--------------------------------------------------------------------------------
		// 釣り大全更新
		//--------------------------------------------------------------------------------
		m_FishRecordList[  fishInfo.Name.ToString() ] = FishingAchievement.CheckAchievement(m_FishRecordList[  fishInfo.Name.ToString() ] , fishInfo ,  GetEquipRod() , missCount);
	 	//--------------------------------------------------------------------------------
		
	}
	
	/// <summary>
	/// 漁港の魚釣果を設定する
	/// </summary>
	/// <param name="fishInfo">釣った魚のパラメータ</param>
	/// <param name="fishSize">魚の大きさ</param>
	public void    SetFisheryFishRecord( FishListParam.InnerClass fishInfo, float fishSize)
	{
		// Same bookkeeping as SetFishRecord, except the achievement step is
		// CheckFisheryAchievement, which gets neither the rod nor a miss count.
		FishingModel.FishRecord record = new FishingModel.FishRecord();
		if ( m_FishRecordList.TryGetValue( fishInfo.Name.ToString(), out record ) )
		{
			if ( fishSize > record.size )
			{
				m_FishRecordList[  fishInfo.Name.ToString() ].size  =  fishSize;
			}
		}
		else
		{
			var newRoord = new FishingModel.FishRecord();
			newRoord.size =  fishSize;
			newRoord.isNew = true;
			record = newRoord;
			m_FishRecordList.Add(  fishInfo.Name.ToString() , record );
		}
		m_FishRecordList[  fishInfo.Name.ToString() ].count ++;
		
		//--------------------------------------------------------------------------------
		// 釣り大全更新
		//--------------------------------------------------------------------------------
		m_FishRecordList[  fishInfo.Name.ToString() ] = FishingAchievement.CheckFisheryAchievement(m_FishRecordList[  fishInfo.Name.ToString() ] , fishInfo);
	 	//--------------------------------------------------------------------------------
		
	}


	/// <summary>
	/// Sets the fish record.
	/// </summary>
	/// <param name="record">Record.</param>
	/// <param name="fishName">Fish name.</param>
	public static void SetFishRecord(FishingModel.FishRecord record, ItemList fishName)
	{
		// Only replaces an existing entry; a fish with no record yet is not added. Any scans
		// entries linearly instead of looking up the key.
		if( sInstance.m_FishRecordList.Any( c => c.Key == fishName.ToString() ) )
			sInstance.m_FishRecordList[ fishName.ToString() ] = record;
	}

	/// <summary>
	/// Returns the stored record object itself, or null when this fish has never been recorded.
	/// </summary>
	public static FishingModel.FishRecord GetFishRecord (ItemList fish)
	{
		FishingModel.FishRecord record = new FishingModel.FishRecord ();
		if (sInstance.m_FishRecordList.TryGetValue (fish.ToString (), out record)) {
			return record;
		}
		return null;
	}

	/// <summary>
	/// とれたて釣り餌工場の個数加算を行って結果を表示する
	/// </summary>
	/// <param name="baitName">Bait name.</param>
	/// <param name="count">Count.</param>
	public static void AddBaitCount(string baitName, int count)
	{

	}
	
	public static FishMoveParam.Param GetFishMoveParam (string name)
	{
		var param = sInstance.fishMoveParam.GetParamByName (name);
		// Callers receive Clone's result rather than the row held by fishMoveParam;
		// GetFishFightParam works the same way.
		return (FishMoveParam.Param)param.Clone ();
	}
	public static FishFightParam.Param GetFishFightParam (string name)
	{
		var param = sInstance.fishFightParam.GetParamByName (name);
		return (FishFightParam.Param)param.Clone ();
	}
	/// <summary>
	/// 指定した魚のデータを獲得
	/// </summary>
	/// <param name="target">Target.</param>
	public static FishingBaitParam.Param GetFishingBaitParam (ItemList target)
	{
		// The lookup is built once on the first call and kept in a static field keyed by each
		// row's ObjectName; it is not rebuilt if fishBaitParam is replaced later, and two rows
		// sharing an ObjectName would make Add throw.
		if (m_CachedFishBaitParam == null) {
			m_CachedFishBaitParam = new Dictionary<ItemList, FishingBaitParam.Param>();
			for (int i = 0; i < sInstance.fishBaitParam.Params.Length; i++) {
				m_CachedFishBaitParam.Add( sInstance.fishBaitParam.Params[i].ObjectName, sInstance.fishBaitParam.Params[i]);
			}
		}
		FishingBaitParam.Param param = null;
		// An unknown bait leaves param null, so null is returned.
		m_CachedFishBaitParam.TryGetValue (target, out param);
		return param;
	}
	private static Dictionary<ItemList, FishingBaitParam.Param> m_CachedFishBaitParam = null;

	public static FishListParam.InnerClass[] GetFishParam (FishRare rare, ItemList baitName)
	{
		// Every fish of the given rarity whose Bait array contains baitName; an empty array when
		// none match.
		return sInstance.fishParams.Param.Where( param 
		                                        => param.Rare == rare
		                                        && Array.IndexOf(param.Bait, baitName) != -1
		                                        ).ToArray();
	}

	public static FishListParam.InnerClass GetFishParam (ItemList item)
	{
		// Linear search returning the first row whose Name equals item, or null.
		for (int i = 0; i < sInstance.fishParams.Param.Length; i++) {
			if (sInstance.fishParams.Param [i].Name == item)
				return sInstance.fishParams.Param [i];
		}

		return null;
	}

	public static FishingRodParam.Param GetRodParam (ItemList name)
	{
		return sInstance.fishRodParam.GetParamByName (name);
	}

	public static FishingLevelParam.Param GetFishingLevelParam (int level)
	{
		return sInstance.fishingLevelParam.GetParamByLevel (level);
	}
	
	public static bool IsUnlockBait (ItemList bait)
	{
		FishingBaitParam.Param param = GetFishingBaitParam (bait);
		// Bait absent from the bait table counts as unlocked; otherwise it opens when the level
		// reaches UnlockLevel, e.g. UnlockLevel 3 is locked at level 2 and open at level 3.
		if (param == null) {
			return true;
		} else {
			return param.UnlockLevel <= GetLevel ();
		}
	}

	public static void BuyRod (string rodName)
	{
		ItemListParam.InnerClass itemFishingRod;
		// Names that are not items are ignored. A new rod starts with the table's MaxCount as
		// remaining uses; buying a rod already in m_RodList makes Add throw.
		if (GameController.TryGetItemByName (rodName, out itemFishingRod)) {
			sInstance.m_RodList.Add (rodName, new FishingModel.RodInfo {
				isBuy = true,
				hasTapped = false,
				count = FishingController.GetRodParam (itemFishingRod.ObjectName).MaxCount,
				time = string.Empty,
			});
		}
	}

	public static bool GetRodBuyStatus (string rodName)
	{
		// Rods not in m_RodList read as not bought; GetRodCount likewise reports zero uses for
		// them.
		if (!sInstance.m_RodList.ContainsKey (rodName)) {
			return false;
		}
		return sInstance.m_RodList [rodName].isBuy;
	}

	public static int GetRodCount (string rodName)
	{
		if (!sInstance.m_RodList.ContainsKey (rodName)) {
			return 0;
		}
		return sInstance.m_RodList [rodName].count;
	}

	public static void StartRepairRod (ItemList rodItem)
	{
		// Unlike SetRepairRodScale, the repair wrappers here assume m_RodRepairer is assigned.
		sInstance.m_RodRepairer.StartRepair (rodItem);
	}
	
	public static void SetRepairRodScale (float _scale)
	{
		if (sInstance.m_RodRepairer != null)
			sInstance.m_RodRepairer.UpdateRepairTime (_scale);
	}
	 
	public static bool IsRepairRodScale ()
	{
		return sInstance.m_RodRepairer.IsTimeScaling ();
	}

	public static string GetRepairTime (string rodName)
	{
		return sInstance.m_RodRepairer.GetRepairFinishTime (GameController.GetItemNameByName (rodName));
	}
	public static bool IsRodRepairing (string rodName)
	{
		return sInstance.m_RodRepairer.IsRepairering (GameController.GetItemNameByName (rodName));
	}

	public static bool IsRepairingRodExist ()
	{
		return sInstance.m_RodRepairer.IsExistRepairingRod ();
	}

	public static bool IsRodBroken (string rodName)
	{
		return sInstance.m_RodRepairer.IsRodBroken (GameController.GetItemNameByName (rodName));
	}

	/// <summary>
	/// 残り回数が0でない釣竿が存在するかどうか
	/// </summary>
	/// <returns></returns>
	public static bool HasEquipableRod ()
	{
		foreach (var rod in sInstance.m_RodList.Values) 
		{
			// Any non-zero count qualifies; repair state is not consulted.
			if(0 != rod.count)
				return true;
		}
		return false;
	}

	/// <summary>
	/// サーバから受け取った、現在装備中の釣竿が壊れていないか調べる.
	/// </summary>
	public static bool IsCurrentRodBroken()
	{
		return sInstance.m_RodRepairer.IsRodBroken (sInstance.m_UsingRod);
	}

	/// <summary>
	/// 装備中の釣竿のインデックスを返す.
	/// </summary>
	public static int GetUsingRodIndex()
	{
		// Position of the equipped rod among m_RodList keys in sorted string order, e.g. FISHROD1,
		// FISHROD2, FISHROD3 with FISHROD2 equipped gives 1. If the equipped rod is not listed,
		// the loop runs out and the number of rods is returned. String order puts FISHROD10 before
		// FISHROD2.
		int index = 0;
		foreach(var key in sInstance.m_RodList.Keys)
		{
			if( sInstance.m_UsingRod.ToString() == key )
				break;
			++ index;
		}
		Debug.Log( "GetUsingRodIndex " + index );
		return index;
	}

	public static ItemList GetRepairingRod ()
	{
		return sInstance.m_RodRepairer.GetRepairingRod ();
	}

	public static void SkipRepairTime (ItemList rodItem)
	{
		sInstance.m_RodRepairer.FinishRepairRod (rodItem);
	}

	public static void ResumeRodRepaier ()
	{
		sInstance.m_RodRepairer.ResumeRepair ();
	}

	/// <summary>
	/// 魚を釣っているときに「強制的に」魚を釣ろうとする
	/// サーバとの通信が失敗したときのフォールバックに使われる
	/// </summary>
	public static void AbortFishing ()
	{
		sInstance.m_FishingPoint.AbortFishing ();
	}

	public static FishingRodParam.Param GetSuperordinateRod (FishingRodParam.Param a, FishingRodParam.Param b)
	{
		// Both rods are looked up in the item table by their enum value as index, so that list
		// must be ordered like ItemList. The larger WaitTime wins; on a tie a is returned, e.g. 5
		// against 5 gives a.
		var aa = GameController.sInstance.m_ItemList.Param [(int)a.Name];
		var bb = GameController.sInstance.m_ItemList.Param [(int)b.Name];
		if (aa.WaitTime < bb.WaitTime) {
			return b;
		}
		return a;
	}

	public static ItemList GetBuyableRod (bool isCoinOnly = true, bool isSuperordinateOnly = true)
	{
		var curRod = FishingController.GetRodParam (sInstance.m_UsingRod);
		// Returns the first rod in rod-table order that passes all four filters, or NONE.
		foreach (var newRod in sInstance.fishRodParam.Params) {
			// コインで変えるもののみ
			if (isCoinOnly && 0 < GameController.GetRubyPrice(newRod.Name)) {
				// With isCoinOnly, rods with a positive ruby price are skipped.
				continue;
			}
			// 解除済み
			if (sInstance.m_FishingLevel < newRod.UnlockFishingLevel) {
				continue;
			}
			// 上位互換
			if (isSuperordinateOnly && FishingController.GetSuperordinateRod (curRod, newRod) == curRod) {
				// Because ties return curRod, a rod with the same WaitTime as the equipped one is
				// not offered.
				continue;
			}
			// すでに買っている
			if (sInstance.m_RodList.ContainsKey (newRod.Name.ToString ())) {
				continue;
			}
			return newRod.Name;
		}
		return ItemList.NONE;
	}

	public static ItemList GetSuperordinateRod ()
	{
		var curRod = FishingController.GetRodParam (sInstance.m_UsingRod);
		// Returns the first owned rod in sorted key order whose WaitTime is strictly greater than
		// the equipped rod's, not necessarily the best one; NONE if there is none.
		foreach (var rodKey in sInstance.m_RodList.Keys) {
			FishingRodParam.Param rod = FishingController.GetRodParam(GameController.GetItemNameByName(rodKey));
			if (FishingController.GetSuperordinateRod (curRod, rod) == curRod) {
				continue;
			}
			return rod.Name;
		}
		return ItemList.NONE;
	}
	public static void UseFishingRod (string rodName)
	{
		if (!sInstance.m_RodList.ContainsKey (rodName)) {
			return;
		}
		// Decrements with no lower bound; unknown rod names are ignored.
		sInstance.m_RodList [rodName].count--;
	}

	public static void EquipRod (ItemList rod)
	{
		sInstance.m_UsingRod = rod;
		sInstance.m_FishingPoint.GetComponent<FishingPoint> ().SetFishingRod ();
	}

	public static ItemList GetEquipRod ()
	{
		return sInstance.m_UsingRod;
	}


	/// <summary>
	/// 使用中の釣竿情報モデルを返す
	/// </summary>
	public static FishingModel.RodInfo GetCurrentRodInfo()
	{
		// NONE yields null; any other equipped rod must have an m_RodList entry, or the
		// SortedDictionary indexer throws KeyNotFoundException.
		if( sInstance.m_UsingRod != ItemList.NONE )
			return sInstance.m_RodList [sInstance.m_UsingRod.ToString()];
		return null;
	}

	/// <summary>
	/// 特定の釣竿が解放されているかどうか
	/// </summary>
	/// <param name="rod">Rod.</param>
	public static bool IsUnlockRod (ItemList rod)
	{
		FishingRodParam.Param param = GetRodParam (rod);
		if (null != param) {
			return param.UnlockFishingLevel <= GetLevel ();
		}
		// Unlike IsUnlockBait, a rod absent from the table counts as locked and logs an error.
		Debug.LogError ("FishingRodParam.Param not found!");
		return false;
	}
 
	/// <summary>
	/// レベルを現在の値に一を足す
	/// </summary>
	public static void AddLevel ()
	{
		sInstance.m_FishingLevel++;
	}

	/// <summary>
	/// 現在のレベルを取得する
	/// </summary>
	public static int GetLevel ()
	{
		return sInstance.m_FishingLevel;
	}

	/// <summary>
	/// 釣り大全のゲージを更新するインタフェースメソッド
	/// </summary>
	public void UpdateFishingUI ()
	{
		FishingFightUI.sInstance.SetUpUI ();
	}

	public void AddExpWithUpdateUI(int exp)
	{
		AddExp (exp);
		UpdateFishingUI ();
	}
	/// <summary>
	/// 釣り大全用の経験値を加算する
	/// レベルアップも同時に行い、レベルが上がれば必要経験値を差し引く
	/// 最大レベルでは経験値は必要経験値の手前で止まる
	/// </summary>
	public void AddExp (int exp)
	{
		// Experience is counted within the current level, and each level row's Exp is what is
		// needed to leave it. Example with Exp 100 at level 1 and 150 at level 2: holding 80 and
		// adding 200 gives 280, then level 2 with 180, then level 3 with 30 if level 3 exists.
		// With no level 3 row, experience is pinned at 149 and the rest is dropped.
		int changeExp = exp + GetExp ();
		while (true) {
			// The current level must have a table row, or level is null here.
			var level = GetFishingLevelParam (GetLevel ());
			if (level.Exp <= changeExp) {
				var nextLevel = GetFishingLevelParam (GetLevel () + 1);
				if (null == nextLevel) {
					sInstance.m_FishingExp = level.Exp - 1;
					break;
				}
				// レベルアップ。
				sInstance.m_LvUpFlag = true;
				AddLevel ();
				changeExp -= level.Exp;
				// Each level gained sends its own log request with the new level.
				WebRequest.sInstance.sendFishingLevelUpActionLog( GetLevel() );
			} else {
				sInstance.m_FishingExp = changeExp;
				break;
			}
		}
	}


	/// <summary>
	/// 経験値を取得する
	/// </summary>
	public static int GetExp ()
	{
		return sInstance.m_FishingExp;
	}

	public static bool IsExpCounterStop ()
	{
		// True exactly when the level is the last in the table and experience sits at the Exp - 1
		// cap that AddExp applies.
		var curLevelParam = GetFishingLevelParam (GetLevel ());
		var nextLevelParam = GetFishingLevelParam (GetLevel () + 1);
		return (
				 (null == nextLevelParam) 
				 && 
				sInstance.m_FishingExp == curLevelParam.Exp - 1 );
	}

	/// <summary>
	/// Turn off FishingPoint and BrokenFishingPoint
	/// </summary>
	public void UndispFishingObjects ()
	{
		m_BrokenFishingPoint.gameObject.SetActive (false);
		m_FishingPoint.gameObject.SetActive (false);
	}

	#region 拡張部分
	public void SetSaveDataToBroken (long startTime, bool hasExtended, bool isFirstMap)
	{
		// The broken point takes the save data first; then an extended save shows the working
		// point, a non-extended first map shows the broken one, and any other case leaves
		// visibility as it was.
		m_BrokenFishingPoint.SetSaveData (startTime, hasExtended, isFirstMap);
		if (hasExtended) {
			UnlockFishing ();
		} else if (isFirstMap) {
			LockFishing ();
		}
	}

	public FishingModel.BrokenInfo GetBrokenInfo ()
	{
		var brokenInfoModel = new FishingModel.BrokenInfo ();
		// The start time is stored in its string form.
		brokenInfoModel.extendStartTime = m_BrokenFishingPoint.GetExtendStartTime ().ToString ();
		brokenInfoModel.hasExtended = m_BrokenFishingPoint.HasExtended ();
		return brokenInfoModel;
	}
	public bool GetBrokenFishingPointHasExtended ()
	{
		return m_BrokenFishingPoint.HasExtended ();
	}

	public void LockFishing ()
	{
		m_BrokenFishingPoint.gameObject.SetActive (true);
		m_FishingPoint.gameObject.SetActive (false);
	}
	
	public void UnlockFishing ()
	{
		m_BrokenFishingPoint.gameObject.SetActive (false);
		m_FishingPoint.gameObject.SetActive (true);
		// Only unlocking notifies FisheryController; LockFishing does not.
		FisheryController.sInstance.ShowHarborOrFishingPointBack ();
	}
	
	public bool HasExtended ()
	{
		return m_BrokenFishingPoint.HasExtended ();
	}
	#endregion

	/// <summary>
	/// レベルアップフラグをセットする
	/// </summary>
	public static void SetLvUpFlag (bool flag)
	{
		sInstance.m_LvUpFlag = flag;
	}

	/// <summary>
	/// レベルアップフラグのチェック
	/// </summary>
	public static bool GetLvUpFlag ()
	{
		return sInstance.m_LvUpFlag;
	}

	/// <summary>
	/// とれたて釣り餌工場のTransformを返す
	/// </summary>
	public static Transform GetBaitFactory ()
	{
		return GameObject.Find ("Game").transform.FindChild ("FishingPointLocater/FishingPoint/FISHBAITFACTORY");
	}
	/// <summary>
	/// 看板のTransformを返す
	/// </summary>
	public static Transform GetSignBoard ()
	{
		return GameObject.Find ("Game").transform.FindChild ("FishingPointLocater/FishingPoint/Signboard");
	}

	/// <summary>
	/// 修理完了時に発火するメソッドを登録する
	/// </summary>
	/// <param name="callback">Callback.</param>
	public void RegisterFinishRepairingRod (string className, Action<ItemList> callback)
	{
		// One callback per className: a second registration under the same name is ignored rather
		// than replacing the first.
		if (!m_RepairFinishNotifies.ContainsKey (className)) {
			m_RepairFinishNotifies.Add (className, callback);
		}
	}
	/// <summary>
	/// 修理が完了したことを伝える
	/// </summary>
	public void OnFinishRepairingRod (ItemList rodItem)
	{
		// 登録されているメソッド全て実行する
		if (m_RepairFinishNotifies != null) {
			// Callbacks run in dictionary enumeration order; an exception in one stops the rest,
			// and registering from inside a callback changes the dictionary mid-enumeration and
			// throws.
			foreach (var callback in m_RepairFinishNotifies.Values) {
				callback.Invoke (rodItem);
			}
		}
	}
	/// <summary>
	/// 現在釣りを行っているかどうか
	/// </summary>
	/// <returns></returns>
	public static bool IsModeFishing ()
	{
		// Cancel counts as fishing, so a cancel in progress still reports fishing mode.
		var state = sInstance.m_FishingPoint.state;
		return state == FishingPoint.State.Fishing
				|| state == FishingPoint.State.Fighting
				|| state == FishingPoint.State.Cancel;
	}

	/// <summary>
	/// ゴールドフィッシュ出現条件を満たしているか
	/// </summary>
	/// <returns></returns>
	public bool IsGoldFishSpawanable()
	{
		// Strictly greater: exactly one interval after the last catch is not yet enough.
		return GameController.GetDiffTime (RAREFISH_LATEST_GET_TIME) > RAREFISH_SPAWN_INTERVAL;
	}

	/// <summary>
	/// ゴールドフィッシュの抽選を行う
	/// </summary>
	/// <returns></returns>
	public bool LotGoldFish()
	{
		// Random.value lies in 0 to 1 inclusive, so this succeeds about one time in ten.
		return UnityEngine.Random.value <= SUPER_RARE_FISH_RATE;
	}

	public static int GetFishingOrderLimit ()
	{
		// Level 6 and above use the second entry (3), lower levels the first (2); e.g. level 5
		// gives 2.
		return ( GetLevel() >= 6 ) ? m_FishOrderVisitorCountOffset[ 1 ] : m_FishOrderVisitorCountOffset[ 0 ];
	}

	/// <summary>
	/// Sets the fishing event model.
	/// </summary>
	/// <param name="model">Event model.</param>
	public static void SetFishingEventModel(FishingModel.Event model)
	{
		// The model is kept as m_Event and its values are also copied into separate fields; the
		// Add and Update methods change only those fields, not m_Event.
		sInstance.m_Event = model;
		sInstance.m_EventNumber = model.number;
		sInstance.m_EventCount = model.count;
		sInstance.m_EventLength = model.length;
		sInstance.m_EventGetPresentNum = model.getPresentNum;
		sInstance.m_FinishCameraMove = model.finishTutorialCameraMove;
		sInstance.m_FinishTouch = model.finishTutorialTouch;
	}

	/// <summary>
	/// Gets the fishing event model.
	/// </summary>
	/// <returns>The fishing event model.</returns>
	public static FishingModel.Event GetFishingEventModel()
	{
		// A new model is built from the separate fields on each call, so editing it changes
		// nothing until it is passed back to SetFishingEventModel.
		FishingModel.Event model = new FishingModel.Event();
		model.number = sInstance.m_EventNumber;
		model.count = sInstance.m_EventCount;
		model.length = sInstance.m_EventLength;
		model.getPresentNum = sInstance.m_EventGetPresentNum;
		model.finishTutorialCameraMove = sInstance.m_FinishCameraMove;
		model.finishTutorialTouch = sInstance.m_FinishTouch;
		return model;
	}
	/// <summary>
	/// Checks the fishing event number.
	/// </summary>
	/// <returns><c>true</c>, if fishing event number was checked, <c>false</c> otherwise.</returns>
	/// <param name="eventNumber">Number.</param>
	public static bool CheckFishingEventNumber(int eventNumber)
	{
		FishingModel.Event model = FishingController.GetFishingEventModel();
		
		if(model != null)
		{
			if(eventNumber == model.number)
			{
				return true;
			}
			else
			{
				Debug.Log ("New FishingEvent");
				// A different number is taken as a new event: counters are reset to it as a side
				// effect, and false is still returned.
				FishingController.ResetEventCountAndLength(eventNumber);
				return false;
			}
		}
		else
		{
			Debug.Log ("Model is Null");
			return false;
		}
	}

	/// <summary>
	/// Resets the event count and length.
	/// </summary>
	public static void ResetEventCountAndLength(int versionId)
	{
		Debug.Log ("ResetEventCountAndLength");
		FishingModel.Event model = FishingController.GetFishingEventModel();
		
		if(model != null)
		{
			// Count, length and claimed-present state go to zero for the new version id while both
			// tutorial flags are kept; writing back through SetFishingEventModel also replaces
			// m_Event.
			model.number = versionId;
			model.count = 0;
			model.length = 0;
			model.getPresentNum = 0;
			FishingController.SetFishingEventModel(model);
		}
	}

	/// <summary>
	/// Adds the event length.
	/// </summary>
	/// <param name="length">Length.</param>
	public static void AddEventLength(float length)
	{
		// The totals grow until ResetEventCountAndLength or SetFishingEventModel overwrites them.
		FishingController.sInstance.m_EventLength += length;
		Debug.Log("SumLength:" + FishingController.sInstance.m_EventLength);
	}

	/// <summary>
	/// Adds the event count.
	/// </summary>
	public static void AddEventCount()
	{
		FishingController.sInstance.m_EventCount += 1;
		Debug.Log("SumCount:" + FishingController.sInstance.m_EventCount);
	}

	public static void UpdateGetPresentNum(int count)
	{
		FishingController.sInstance.m_EventGetPresentNum = count;
		Debug.Log("SumCount:" + FishingController.sInstance.m_EventGetPresentNum);
	}

	public static int GetGetPresentNum()
	{
		return FishingController.sInstance.m_EventGetPresentNum;
	}
	/// <summary>
	/// Ises the reach to achievement.
	/// </summary>
	/// <returns><c>true</c>, if reach to achievement was ised, <c>false</c> otherwise.</returns>
	/// <param name="oldLength">Old length.</param>
	/// <param name="newLength">New length.</param>
	public static bool isReachToAchievement(float oldLength, float newLength)
	{
		int[] aims = EventController.FISHING_EVENT_AIM_VALUE_ARRAY;
		for(int i = 0; i < aims.Length; i++)
		{
			// True when an aim lies above oldLength and at or below newLength, i.e. this step
			// crossed it. With an aim of 100, going 95 to 100 returns true, while 100 to 120 does
			// not count that aim again.
			if(oldLength < aims[i] && aims[i] <= newLength)
				return true;
		}
		return false;
	}

	/// <summary>
	/// Finishs the event camera move.
	/// </summary>
	public static void FinishEventCameraMove()
	{
		sInstance.m_FinishCameraMove = true;
	}
	public static void FinishEventTouchSignBoard()
	{
		sInstance.m_FinishTouch = true;
	}
	/// <summary>
	/// Moves the event camera.
	/// </summary>
	public static void EventMoveCamera()
	{
		// Runs once: if the signboard is not found the flag stays false, so a later call tries
		// again.
		if( FishingController.sInstance.m_FinishCameraMove )
			return;
		
		if(FishingController.GetSignBoard () != null)
		{
			GameController.sInstance.SetCameraPositionDiff (FishingController.GetSignBoard ().position);
			FishingController.FinishEventCameraMove();

		}
	}
}
