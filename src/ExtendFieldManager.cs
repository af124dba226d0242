/*
 * Runs one field-extension signboard, identified by m_SignboardId, whose five field ids run from
 * m_SignboardId*5 to m_SignboardId*5+4. Those ids index the price, time, unlock-level and
 * walk-point tables. Finished ids go into the static m_ExtendedFieldIds list that all signboards
 * share, and GetNextExtendId derives progress from that list alone. A click opens a dialog;
 * RequestStartExtend then charges the price, stores the start time and spawns the worker cats.
 * Update compares elapsed time with the table duration and calls RequestFinishExtend, which
 * records the id, updates achievements, opens the map area, and refreshes bushes and the
 * signboard. RequestResumeExtend restarts the same flow from a saved start time.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class ExtendFieldManager : MonoBehaviour {
    #region 定数
    /// <summary> 最大ID番号 </summary>
    const int EXTEND_MAX_ID = 36;

    /// <summary> 延長可能最大数 </summary>
    const int EXTEND_MAX_NUM = 5;
    
    /// <summary> ブッシュ手前側の列数 </summary>
    const int BUSH_LEFT_LINE_NUM = 5;
    
    /// <summary> ブッシュ奥側の列数 </summary>
    const int BUSH_RIGHT_LINE_NUM = 4;

    /// <summary> 高さ 河原 </summary>
    const int HEIGHT_RIVER_LAND = 3;

    /// <summary> 高さ 第１拡張時 </summary>
    const int HEIGHT_1ST_LAND = 12;

    /// <summary> 高さ 第２拡張時 </summary>
    const int HEIGHT_2ND_LAND = 15;

    /// <summary> 高さ 第３拡張時 </summary>
    const int HEIGHT_3RD_LAND = 24;
 
    /// <summary>
    /// Signboard 4 (EXTEND1) owns ids 20 to 24; the bridge is its first id and the staircase (21)
    /// its second.
    /// </summary>
    const int BRIDGE_INDEX = 20;

    const int STAIRCASE_INDEX = 21;

    /// <summary>
    /// Signboard 7 (EXTEND2) begins at 7*5 = 35, so the sandy beach is that signboard's first id.
    /// </summary>
    public const int SANDY_BEACH_INDEX = 35;
    #endregion

    #region public変数
    /// <summary>
    /// Reset to 0 when an extension finishes.
    /// </summary>
    public int m_CreateCount;							// ガトにゃん生成した数（稼働時に利用）
    public int m_SignboardId;							// 看板ID
    public bool m_IsExtending;							// 延長中か
    public Transform m_TurnPoint;						// 折り返し点
    public GameObject m_ExtendCharacter;				// ガトにゃんのプレハブ
    public GameObject m_ExtendParticle;					// 完了時生成エフェクト
    public GameObject m_BrokenBridge;					// 壊れた橋
    public GameObject m_CompleteBridge;					// 完成した橋
    #endregion

    #region private変数
    /// <summary> 延長開始時間 </summary>
    long m_ExtendStartTime;	
    #endregion

    #region 拡張価格設定
    /// <summary>
    /// Indexed by the field id from GetNextExtendId, so entry n is the price of field n, grouped in
    /// blocks of five per signboard.
    /// </summary>
    int[] m_PriceList =
	{
		// 手前側
		1000,
		10000,
		50000,
		200000,
		400000,
		// 奥側
		5000,
		30000,
		100000,
		300000,
		500000,
		// 崖の上
		600000,
		800000,
		1000000,
		2000000,
		3000000,
		// 砂浜の雲の上
		700000,
		900000,
		1500000,
		2500000,
		3000000,
		// 河原と川の間の拡張
		500000,
		3000000,
		// 崖のある所の雲の上の拡張
		1, 1, 1,
		// 川
		1000000,
		2000000,
		3000000,
		4000000,
		5000000,
		1500000,
		2500000,
		3500000,
		4500000,
		// ファクトリーの奥ゾーン
		1, // 通路
		1000000, // 石碑
		1, // 小屋
		1, 1, 1,
	};	
	#endregion
 
    #region 拡張時間設定
	/// <summary>
	/// Durations in seconds, compared with GameController.GetDiffTime of the start time; for
	/// example 10 * 60 = 600 for field 1.
	/// </summary>
	long[] m_TimeList =
	{
		// 手前側
		1 * 60,
		10 * 60,
		1 * 60 * 60,
		6 * 60 * 60,
		18 * 60 * 60,
		// 奥側
		2 * 60,
		30 * 60,
		3 * 60 * 60,
		12 * 60 * 60,
		24 * 60 * 60,
		// 崖の上
	 	26 * 60 * 60,
		30 * 60 * 60,
		34 * 60 * 60,
		38 * 60 * 60,
		42 * 60 * 60,
		// 砂浜の空
		28 * 60 * 60,
		32 * 60 * 60,
		36 * 60 * 60,
		40 * 60 * 60,
		44 * 60 * 60,
		// 河原と川の間の拡張	// 仕様変更のためダミー 
		24 * 60 * 60,
		42 * 60 * 60,

		// 崖のある所の雲の上の拡張
		1 * 60,
		1 * 60,
		1 * 60,

		// 川
		34 * 60 * 60,
		38 * 60 * 60,
		42 * 60 * 60,
		46 * 60 * 60,
		50 * 60 * 60,
		36 * 60 * 60,
		40 * 60 * 60,
		44 * 60 * 60,
		48 * 60 * 60,
		52 * 60 * 60,

		// ファクトリーの奥ゾーン
		0 * 60 * 60, // 石碑
		1 * 60, // 小屋
		1 * 60,	1 * 60, 1 * 60,
	};		
	#endregion
 
    #region 解禁レベル設定
	/// <summary>
	/// Player level required before a field can be extended, looked up through GetUnlockLevel.
	/// </summary>
	int[] m_LevelList =
	{
		// 手前側
		10,
		10,
		10,
		10,
		10,
		// 奥側
		10,
		10,
		10,
		10,
		10,
		// 崖の上
		30,
		30,
		30,
		30,
		30,
		// 砂浜の空
		30,
		30,
		30,
		30,
		30,
		// 河原と川の間の拡張
		20,	// 橋の落下している部分の拡張
		40,	// 階段の落下している部分の拡張

		// 崖の上の雲の上の部分の拡張
		999,// 拡張できないように
		999,// 拡張できないように
		999,// 拡張できないように
		// 川
		40,// 踊場と2番目拡張スペース
		40,// 踊場
		40,// 踊場
		40,// 踊場
		40, // 踊場
		40,// 奥側
		40,// 奥側
		40,// 奥側
		40,// 奥側
		40,// 奥側
		// ファクトリーの奥ゾーン
		24, // 通路
		999,// 石碑
		999,// 小屋
		999,999,
	};	
	#endregion
	
   #region 次拡張時の歩く目標になる座標設定
	/// <summary>
	/// Base tile of each field's walk line; GetGatenyanWalkPointList adds a row offset from 1 up to
	/// the land height to this point.
	/// </summary>
	Vector2Int[] m_WalkStartPointList =
	{										
		// 手前側
		new Vector2Int( 8, 0),  
		new Vector2Int( 6, 0), 	
		new Vector2Int( 4, 0), 	
		new Vector2Int( 2, 0),
		new Vector2Int( 0, 0),
	    // 奥側  
		new Vector2Int( 21, 0), 
		new Vector2Int( 23, 0), 
		new Vector2Int( 25, 0), 
		new Vector2Int( 27, 0), 
		new Vector2Int( 29, 0), 
		// 崖の上  
		new Vector2Int( 8, 13), 
		new Vector2Int( 6, 13), 
		new Vector2Int( 4, 13), 
		new Vector2Int( 2, 13),
		new Vector2Int( 0, 13), 
		// 砂浜の空
		new Vector2Int( 21, 13),
		new Vector2Int( 23, 13),
		new Vector2Int( 25, 13),
		new Vector2Int( 27, 13),
		new Vector2Int( 29, 13),
		// 河原と川の間の拡張ポイント
		new Vector2Int( 20, 111), 	// 橋の左端の段差の上の直線マス  手前
		new Vector2Int( 20, 111), 	// 橋の右端の段差の下の直線マス  手前
		new Vector2Int( 20, 111), 	// 橋の左端の段差の上の直線マス  奥
		new Vector2Int( 20, 111), 	// 橋の右端の段差の下の直線マス  奥 

		new Vector2Int( 20, 111), 	// 階段の左端の段差の上の直線マス  手前            
        // 川の上
		new Vector2Int( 8, 31),
		new Vector2Int( 6, 31),
		new Vector2Int( 4, 31),
		new Vector2Int( 2, 31),
		new Vector2Int( 0, 31),
		new Vector2Int( 21, 31),
		new Vector2Int( 23, 31),
		new Vector2Int( 25, 31),
		new Vector2Int( 27, 31),
		new Vector2Int( 29, 31),
		// 海辺
		new Vector2Int( 0, 0),
	};	
	#endregion
	
	#region 橋拡張時の、橋構築パーティクルを出す座標一覧
	/// <summary>
	/// Tiles that receive a completion particle when the bridge finishes, in place of the walk-line
	/// tiles.
	/// </summary>
	List<Vector2Int> m_BridgeParticleCoords=new List<Vector2Int>()
	{
		new Vector2Int(14,12),
		new Vector2Int(15,12),
		new Vector2Int(14,13),
		new Vector2Int(15,13),
		new Vector2Int(14,14),
		new Vector2Int(15,14),
	};
	#endregion
	
	#region 橋拡張時の、階段パーティクルを出す座標一覧
	/// <summary>
	/// Completion particle tiles for the staircase, a 3x3 block.
	/// </summary>
	List<Vector2Int> m_StaircaseParticleCoords=new List<Vector2Int>()
	{
		// 正位置
		new Vector2Int(13,29),
		new Vector2Int(14,29),
		new Vector2Int(15,29),
		new Vector2Int(13,30),
		new Vector2Int(14,30),
		new Vector2Int(15,30),
		new Vector2Int(13,31),
		new Vector2Int(14,31),
		new Vector2Int(15,31),	
	};
	#endregion

	#region 海辺作成時の、砂浜パーティクルを出しちゃう座標一覧
	/// <summary>
	/// Completion particle tiles for the sandy beach, every second column along row -3.
	/// </summary>
	List<Vector2Int> m_SandyBeachParticleCoords=new List<Vector2Int>()
	{
		new Vector2Int( 1,-3),
		new Vector2Int( 3,-3),
		new Vector2Int( 5,-3),
		new Vector2Int( 7,-3),
		new Vector2Int( 9,-3),
		new Vector2Int(11,-3),
		new Vector2Int(13,-3),
		new Vector2Int(15,-3),
		new Vector2Int(17,-3),
		new Vector2Int(19,-3),
		new Vector2Int(21,-3),
		new Vector2Int(23,-3),
		new Vector2Int(25,-3),
		new Vector2Int(27,-3),
		new Vector2Int(29,-3),
	};
	#endregion	

	/// <summary> 崖の方の拡張ポイントIDリスト </summary>
	static int[] m_CliffTopExtendID = new int[]{ 
		21,												// 雲の上 ガトにゃん行動範囲マス
		25, 26, 27, 28, 29, 30, 31, 32, 33, 				// 拡張雲の後ろ側のマス
	};
    
	/// <summary> 開発済みフィールドマスID </summary>
	public static List<int> m_ExtendedFieldIds = new List<int>();
 
 	// ガトにゃん生成座標
	static public readonly Vector3 m_ExtendCharaCreatePoint = new Vector3(5f, -44f, -44f);
	/// <summary>
	/// Used for cats with index 2 or higher on the bridge extension; the first two still start at
	/// m_ExtendCharaCreatePoint.
	/// </summary>
	static public readonly Vector3 m_BridgeCharaCreatePoint = new Vector3(30f, -16f, -16f);
	static public readonly Vector3 m_StaircaseCharaCreatePoint = new Vector3(64f, 1f, 1f);
	
	/// <summary>
	/// The numeric values 0 to 7 are what m_SignboardId holds, so EXTEND1 is 4 and EXTEND2 is 7,
	/// matching the literals in IsBridge, IsStaircase and IsSandyBeach.
	/// </summary>
	enum SIGNBOARD_ID
	{
		AREA1_BACK,
		AREA1_FRONT,
		AREA2_BACK,
		AREA2_FRONT,
		EXTEND1,
		AREA3_BACK,
		AREA3_FRONT,
		EXTEND2,
	}
	
	Vector3 m_ThisDefaultPosition;

	void Awake(){
		// The scene position is cached once so that SetVisibleKanban offsets from it instead of
		// adding to an already shifted position.
		m_ThisDefaultPosition = this.transform.localPosition;
	}

	// Use this for initialization
	void Start () {
		// A start time set before Start runs marks this signboard as mid-extension.
		if(m_ExtendStartTime != 0){			// 延長中なら延長中フラグを立てる。
	    	m_IsExtending = true;
		}		
	}
	
	// Update is called once per frame
	void Update () {
		// No progress is checked while the player is on a friend's island.
		if(FriendIslandController.In()) return;
		
		// Finishing happens once elapsed seconds exceed the duration of the current next id;
		// RequestFinishExtend clears m_IsExtending, so this fires once per extension.
		if(m_IsExtending && GetExtendTime() < GameController.GetDiffTime(m_ExtendStartTime)){	// 時間経過判定
    		RequestFinishExtend();	// 延長時間を経過してたら終了処理を行う。	
		}					
	}

	/// <summary>
	/// OnClickで呼ばれる用のメソッド。看板クリック時起動
	/// 次番号ID取得して、起動
	/// </summary>
	public void SetExtendParam(){	
		// The dialog receives this manager, so later calls such as GetPrice and RequestStartExtend
		// act on the same signboard.
		if(GetNextExtendId() >= 0){
			UIController.OpenExtendFieldDialog(this);		// 延長確認ダイアログを表示
	   }else{
	   		Debug.Log("allOpen");
		}   		
	}	

	/// <summary>
	/// True only when all five ids of this signboard's block are recorded; for signboard 2 that
	/// means ids 10 to 14.
	/// </summary>
	public bool HasAllExtended() {
		bool result = true;
   		for(int i=0; i < EXTEND_MAX_NUM; i++){
   			if(!m_ExtendedFieldIds.Contains(m_SignboardId*EXTEND_MAX_NUM + i)) 
   			{
   				result = false;
   				break;
   			}
   		}
		return result;   		
	}
 	
 	/// <summary>
 	/// ステータス管理用　延長開始時間を返却
 	/// </summary>
 	/// <returns>拡張開始時間</returns>
 	public long GetExtendStartTime(){
		return m_ExtendStartTime;
	}

	/// <summary>
	/// 拡張にかかる値段を取得
	/// </summary>
	/// <returns>拡張にかかる値段</returns>
	public int GetPrice(){
		// The price of whichever field is next; once RequestFinishExtend records a field, this
		// moves on to the following entry.
		return m_PriceList[GetNextExtendId()];
	}

	/// <summary>
	/// 拡張にかかる時間を取得
	/// </summary>
	/// <returns>拡張にかかる時間</returns>
	public long GetExtendTime(){
		return m_TimeList[GetNextExtendId()];
	}

	/// <summary>
	/// UI用 拡張時残り時間取得
	/// </summary>
	/// <returns>残り時間を秒で</returns>
	public int GetExtendLimit(){
		// A start time that lies in the future gives a negative elapsed time, so the start time is
		// reset to now.
		if(GameController.GetDiffTime(m_ExtendStartTime) < 0){
		   	m_ExtendStartTime = GameController.GetNowTime();
		}  
		// Remaining seconds are the duration minus elapsed time; for example 600 - 120 = 480.
		return (int)(GetExtendTime() - GameController.GetDiffTime(m_ExtendStartTime));
	}
	
	/// <summary>
	/// 拡張を開始できる最大レベルを継げ
	/// </summary>
	/// <returns>拡張開始条件を満たすレベル</returns>
	public int GetUnlockLevel(){
		// The bridge, staircase and beach signboards report a fixed table slot, whatever their
		// progress is.
		if(IsBridge()) return m_LevelList[BRIDGE_INDEX];
		if(IsStaircase()) return m_LevelList[STAIRCASE_INDEX];
		if(IsSandyBeach()) return m_LevelList[SANDY_BEACH_INDEX];
		return m_LevelList[GetNextExtendId()];
	}
		
	/// <summary>
	/// ガトにゃん歩行ポイント一覧を取得
	/// </summary>
	/// <returns>The gatenyan walk point list.</returns>
	public List<Vector2Int> GetGatenyanWalkPointList() {
		List<Vector2Int> walkPoints = new List<Vector2Int>();
		// For signboard 0 with next id 0 and height 12, the result is (8,1) through (8,12).
		for(int i = 1 ; i <= GetLandHeight() ; ++i) {
			walkPoints.Add(m_WalkStartPointList[GetNextExtendId()]+new Vector2Int(0,i));
		}
		return walkPoints;
	}
	
    // 陸の高さを取得する処理	
	int GetLandHeight(){
		switch((SIGNBOARD_ID)m_SignboardId){
		// 鎧武者
		case SIGNBOARD_ID.AREA1_BACK: 
		case SIGNBOARD_ID.AREA1_FRONT: return HEIGHT_1ST_LAND;
	   	// 不思議な裂け目
	   	case SIGNBOARD_ID.AREA2_BACK: 
	   	case SIGNBOARD_ID.AREA2_FRONT: return HEIGHT_2ND_LAND;
		// ファクトリー
		case SIGNBOARD_ID.AREA3_BACK: 
		// Factory areas take their height from the current map's row count minus 33.
		case SIGNBOARD_ID.AREA3_FRONT: return MapController.sInstance.GetCurMapSize().maxRow - 33;
	    // Other signboards have height 0, which gives them an empty walk list.
	    default: return 0;
		}
	}
		 
	/// <summary>
	/// 拡張個数をカウント
	/// ID取得
	/// </summary>
	/// <returns>次開放するマスのID</returns>
	public int GetNextExtendId(){
		// Starts at the block base and, for every recorded id in this block, moves to that id plus
		// one, so the last matching entry in list order wins; with the list {5, 6} on signboard 1
		// the result is 7. A full block returns the base of the next block.
		int id = m_SignboardId * EXTEND_MAX_NUM ;		// 拡張済み個数
		foreach(var i in m_ExtendedFieldIds){			// 次拡張設定
			if(m_SignboardId == i / EXTEND_MAX_NUM){
				id = i + 1;
			}
		}		
		return id;
	}

	/// <summary>
	/// 橋を開放してるかの判定
	/// </summary>
	/// <returns><c>true</c> Opened; otherwise, <c>false</c>.</returns>
	public bool HasOpenedBridge(){
		return this.HasExtended(BRIDGE_INDEX);
	}

	/// <summary>
	/// 階段を開放してるかの判定
	/// </summary>
	/// <returns><c>true</c> Opened; otherwise, <c>false</c>.</returns>
	public bool HasOpenedStaircase(){
		return HasExtended(STAIRCASE_INDEX);
	}

	/// <summary>
	/// 砂浜を開放してるかの判定
	/// </summary>
	/// <returns><c>true</c> Opened; otherwise, <c>false</c>.</returns>
	public bool HasOpenedBeach(){
		return HasExtended(SANDY_BEACH_INDEX);
	}

	/// <summary>
	/// 指定番号が拡張数リストに入ってるかどうか
	/// </summary>
	/// <returns><c>true</c>, if extend num was ised, <c>false</c> otherwise.</returns>
	public static bool IsExtendNum(int extendId){
		// Gives the same result as Contains on the shared list.
		return m_ExtendedFieldIds.Any( c => c == extendId );
	}

	/// <summary>
	/// 崖手前で拡張した個数を返す
	/// </summary>
	/// <returns>崖手前の拡張個数  number of extended around the side of the cliff.</returns>
	public static int GetExtendedCliffTop(){
		// Counts how many of the cliff-top ids have been extended, for the EXTEND_CLIFF_TOP
		// achievement.
		return m_ExtendedFieldIds.Intersect(m_CliffTopExtendID).Count();
	}		

	/// <summary>
	/// 延長リクエスト 拡張開始
	/// </summary>
	public void RequestStartExtend(){ 
		// Nothing else happens unless the money deduction succeeds.
		if(PlayerController.AddMoney (-GetPrice (), false, "RequestStartExtend")) {
			PlayerController.AddDummyMoney(-GetPrice() , true);
	    	m_ExtendStartTime = GameController.GetNowTime();	// 拡張開始時間取得
	   		m_IsExtending = true;								// 拡張中フラグセット
	   		// EXTEND2 spawns no cats; on map type 0 it hides the broken-beach sprite instead.
	   		if(this.IsGatenyanEnable(m_SignboardId)){
				StartGatenyanRoutine(false);
			}
			else if(m_SignboardId == 7){
				if(PlayerController.sInstance.GetMapType() == 0){
					exSprite brokenSands = MapController.sInstance.GetFirstMapManager().GetBrokenSandyBeach().GetComponent<exSprite>();
					brokenSands.enabled = false;
				}
			}
			int nextID;
			if(m_SignboardId != 0){
				// Converts the id to an offset within the block for the log; signboard 2 with next
				// id 12 gives 12 % 10 = 2. Signboard 0 skips the modulo because its divisor would
				// be zero.
				nextID = GetNextExtendId() % (m_SignboardId * EXTEND_MAX_NUM);
			}
			else{
				nextID = GetNextExtendId();
			}
			WebRequest.sInstance.sendUseMoneyActionLog(GetPrice(), "ExtendField " + m_SignboardId + " " + nextID);
		}
	}

	/// <summary>
	/// 延長中ステータスレスポンス 拡張再開
	/// </summary>
	/// <param name="startTime">拡張開始時間</param>
	public void RequestResumeExtend(long startTime){ 
	    m_ExtendStartTime =  startTime;	// 拡張開始時間取得
	    // A saved start time of 0 means no extension is in progress.
	    m_IsExtending  = (startTime != 0);
   		if(m_IsExtending) {
			// Resume mode spawns the cats without delay and restores their state instead of
			// starting it.
			if(this.IsGatenyanEnable(m_SignboardId))
				StartGatenyanRoutine(true);
			else if(m_SignboardId == 7){
				if(PlayerController.sInstance.GetMapType() == 0){
					exSprite brokenSands = MapController.sInstance.GetFirstMapManager().GetBrokenSandyBeach().GetComponent<exSprite>();
					brokenSands.enabled = false;
				}
			}
   		}	    	
	}	
	
	/// <summary>
	/// 指定時間経過時に判定する拡張終了処理
	/// </summary>
	private void RequestFinishExtend(){			
		// 演出処理　エフェクト出してアニメーション等・				

		ShowFinishParticle();

		// Particles are shown before this call, so they use the walk line of the field being
		// finished. ResetExtendField runs after it, so GetNextExtendId there already points past
		// that field.
		m_ExtendedFieldIds.Add(GetNextExtendId());

		// The total number of extended fields across all signboards.
		AchievementController.sInstance.Overwrite("EXTEND_ISLAND_GROUND", m_ExtendedFieldIds.Count);
		AchievementController.sInstance.Overwrite("EXTEND_CLIFF_TOP", GetExtendedCliffTop());

		// ちょっと気持ち悪いけど、雲等の処理もそろってるので、ここにまとめるよ
		ResetExtendField();	
	
		// Clearing the flag stops Update from finishing the same extension again.
		m_ExtendStartTime = 0;	// 拡張開始時間リセット
    	m_IsExtending = false;	// 拡張中を切る
    	m_CreateCount = 0;		// ガトにゃん生成した数は0に戻す
		
		// 開拓看板の当たり判定を消す
		BoxCollider boxCollider = transform.parent.GetComponent<BoxCollider>();
		if(boxCollider != null)
		{
			boxCollider.enabled = false;
		}
		
		MissionController.I.UpdateStaticMissionState();
	}
					
	#region ガトにゃん生成処理
	/// <summary>
	/// ガトにゃん生成時に使用、生成する数を指定
	/// </summary>
	/// <returns>ガトにゃん生成数</returns>
	int GetGatenyanCount(){
		// EXTEND1 always spawns 4 cats; other signboards spawn half their walk points, so a height
		// of 12 gives 6.
		if(m_SignboardId == (int)SIGNBOARD_ID.EXTEND1){
			return 4;
		}
		return GetGatenyanWalkPointList().Count/2;
	}
	
	/// <summary>
	/// 生成時のor変える必要のあるポジションはここで返す？ 
	/// </summary>
	/// <returns>生成時の初期位置</returns>
	Vector3 GetGatenyanBeginPosition(int charaIndex){
		// On the bridge and staircase, cats 0 and 1 start at the default point and later cats
		// start at the special point.
		if(IsBridge() && 2 <= charaIndex){
			return m_BridgeCharaCreatePoint;
		}
		else if(IsStaircase() && 2 <= charaIndex){
			return m_StaircaseCharaCreatePoint;
		}
		else if(IsSandyBeach()){
			return m_ExtendCharaCreatePoint;
		}
		return m_ExtendCharaCreatePoint;
	}
	
	/// <summary>
	/// シグナル値から該当ガトにゃん一覧取得条件にかかるか判定
	/// </summary>
	/// <returns><c>true</c> if this instance is gatenyan enable the specified signboardID; otherwise, <c>false</c>.</returns>
	/// <param name="signboardID">Signboard I.</param>
	bool IsGatenyanEnable(int signboardID) {
		// EXTEND2 is the only signboard without cats.
		switch((SIGNBOARD_ID)signboardID) {
			case SIGNBOARD_ID.EXTEND2: return false;
		}
		return true;
	}

	/// <summary>
	/// ガトにゃん生成リクエスト発行
	/// </summary>
	void StartGatenyanRoutine(bool isResume){
		// ガトにゃんパラメータ作成
		List<Vector2Int> walkPointList = GetGatenyanWalkPointList();
		// An unassigned turn point is passed as the origin.
		Vector3 turnPoint = m_TurnPoint != null ? m_TurnPoint.position : Vector3.zero;		
		// Parameters are taken once, so every cat in this run shares the same field id and walk
		// list.
		StartCoroutine(_GatenyanRoutine(this.GetGatenyanCount(), GetNextExtendId(), m_SignboardId, turnPoint, walkPointList, isResume));		
	}
		
	//! ガトにゃん複数召喚
	IEnumerator _GatenyanRoutine(int catCount, int fieldId, int signboardId, Vector3 turnPosition, List<Vector2Int> walkPointList, bool resume){
		int charaId = 0;
		while(charaId < catCount){
			if(!resume){
				// A fresh start waits one second before each spawn; a resume creates all the cats
				// in the same frame.
				yield return new WaitForSeconds(1.0f);
			}
			Vector3 pos = this.GetGatenyanBeginPosition(charaId);

			// ガトにゃんパラメータ作成
			CharacterState_ExtendCat.h param = new CharacterState_ExtendCat.h();
			param.extendFieldManager = this;
			param.fieldId = fieldId;
			param.signboardId = signboardId;
			param.extendCharacterId = charaId;
			param.walkPointList = walkPointList;
			param.turnPoint = turnPosition;
			
			// ガトにゃん生成
			GameObject ins = GameObject.Instantiate(m_ExtendCharacter);
			Character	character = ins.GetComponent<Character>();
			// A prefab without a Character component is skipped, but charaId still advances.
			if((character as Character) != null){
				character.transform.parent =  GameController.sInstance.m_Game.transform;
				character.RandomMoveSpped = false;
				character.transform.localPosition = pos;
				character.charaColor = GatenyanColor;
			
				// ガトにゃんハウス内の待機状態に初期化
				if(!resume) {
					character.SetStartState(CharacterState.ExtendCat, param);
				}
				else {
					character.Resume(CharacterState.ExtendCat, param);
				}
			}
			++charaId;
		}		
	}
	#endregion

	public static Color32 GatenyanColor { 
		get { return new Color32(166,160,113,255); }
	}

				
	/// <summary>
	/// 開放Idが橋にかかるIDのかどうか
	/// </summary>
	/// <returns><c>true</c> if this instance is bridge; otherwise, <c>false</c>.</returns>
	public bool IsBridge() {
		// The bridge is recognised by its signboard id together with the GameObject's name.
		return (m_SignboardId == 4 && name == "BrokenBridgeBase");
	}
	
	/// <summary>
	/// 階段かどうか判定
	/// </summary>
	/// <returns><c>true</c> if this instance is staircase; otherwise, <c>false</c>.</returns>
	public bool IsStaircase(){
		return (m_SignboardId == 4 && name == "BrokenStaircaseBase");
	}

	/// <summary>
	/// 砂浜かどうか判定
	/// </summary>
	/// <returns><c>true</c> if this instance is sandy beach; otherwise, <c>false</c>.</returns>
	public bool IsSandyBeach(){
		return (m_SignboardId == 7 && name == "BrokenSandyBeachBase");
	}

	/// <summary>
	/// 残り時間取得
	/// </summary>
	/// <returns>The difference time.</returns>
	public int GetDiffTime(){
	   	// 延長中
		if(m_IsExtending == true){
   			// Unlike GetExtendLimit, this neither adjusts a future start time nor changes state.
   			return (int)(GetExtendTime() - GameController.GetDiffTime(m_ExtendStartTime));
		}
		// Returns -1 when no extension is running.
		return -1;	
	}
	
	public void SkipTime() {
		// Finishes the extension immediately, without the elapsed-time check.
		RequestFinishExtend();
	}	
	
	/// <summary>
	/// 拡張のタイムスキップ
	/// </summary>
	public void SendSkipTimeActionLog(bool isSkipAll, string useRuby) {
		int skipCount = 1;
		
		// Logs the id of the field being skipped, with a count of one.
		int id = GetNextExtendId();
		WebRequest.sInstance.sendSkiptimeActionLog(((UseRubyType)UseRubyType.skiptime_extendfield).ToString(), id.ToString(), string.Empty, skipCount, useRuby);			
	}

	/// <summary>
	/// 完成演出で出すパーティクル表示リクエスト
	/// </summary>
	private void ShowFinishParticle(){
		// Special pieces use fixed coordinate lists; ordinary fields reuse their walk-line tiles.
		List<Vector2Int> particleCoords = null;

		if(IsBridge()){
			particleCoords = m_BridgeParticleCoords;
		}else if(IsStaircase()){
			particleCoords = m_StaircaseParticleCoords;
		}else if(IsSandyBeach()){
			particleCoords = m_SandyBeachParticleCoords;
		}else{
			particleCoords = GetGatenyanWalkPointList();
		}

		foreach(Vector2Int position in particleCoords){
			GameObject extendParticle = GameObject.Instantiate(m_ExtendParticle);
			extendParticle.transform.position = MapController.sInstance.GetPositionByCoord(position);

			OneShot oneShot = extendParticle.GetComponent<OneShot>();

			if(oneShot != null){
				// Sets up the particle object as a one-shot with a value of 1.8.
				oneShot.SetOneShot(1.8f);
			}
		}		
	}
		
	// フィールド拡張
	public void ResetExtendField(){
		int next;
		if(m_SignboardId != 0){
			// Called after the id is recorded, so this is the count finished in the block; when
			// signboard 1 finishes field 5, the next id is 6 and 6 % 5 = 1.
			next = GetNextExtendId() % (m_SignboardId * EXTEND_MAX_NUM);
		}
		else{
			next = GetNextExtendId();
		}

		switch(( SIGNBOARD_ID )m_SignboardId){
		// 鎧武者
		case SIGNBOARD_ID.AREA1_BACK:
			MapController.sInstance.OpenArea0(next);
			break;
			
		case SIGNBOARD_ID.AREA1_FRONT:
			MapController.sInstance.OpenArea1(next);
			break;
	   	// 不思議な裂け目
		case SIGNBOARD_ID.AREA2_BACK:
			MapController.sInstance.OpenArea2(next);
			break;
			
		case SIGNBOARD_ID.AREA2_FRONT:
			MapController.sInstance.OpenArea3(next);
			break;

		// 崖下の分岐点
		case SIGNBOARD_ID.EXTEND1:
			// EXTEND1: finishing 20 gives 21 % 20 = 1 and opens area 4; finishing 21 gives 2 and
			// opens areas 4 and 5.
			if(next == 1){
				MapController.sInstance.OpenArea4();
			}else if(next == 2){
				MapController.sInstance.OpenArea4();
				MapController.sInstance.OpenArea5();
			}
			break;
			case SIGNBOARD_ID.AREA3_BACK:
			MapController.sInstance.OpenArea9(next); // 通路
			break;
			
		case SIGNBOARD_ID.AREA3_FRONT:
			MapController.sInstance.OpenArea10(next); // 石碑
			break;

		// 海への分岐点
		case SIGNBOARD_ID.EXTEND2:
			// EXTEND2: finishing 35 gives 36 % 35 = 1 and opens the seaside.
			if(next == 1){
				MapController.sInstance.OpenSeasideArea();
			}
			break;

		}	

		SetVisibleBush();
		SetVisibleKanban();
	}

	/// <summary>
	/// 指定のフィールドが延長されているかどうかを取得する
	/// </summary>
	/// <returns>The extended.</returns>
	/// <param name="fieldId">Field I.</param>
	public bool HasExtended(int fieldId){
		return m_ExtendedFieldIds.Contains(fieldId);
	}

	/// <summary>
	/// 拡張箇所以外のブッシュだけしか表示しないようにする処理
	/// </summary>
	private void SetVisibleBush(){
		// Without a bush manager the method logs and returns, but SetVisibleKanban still runs
		// afterwards.
		if(MapController.I.GetBushManager() == null){
			Debug.LogError("Bush is null !!!");
			return;
		}


		// A snapshot of the children, filtered by name for each id below.
		List<Transform> bushChilds = new List<Transform>();
		foreach(Transform child in MapController.I.GetBushManager().transform){
			bushChilds.Add(child);
		}

		// Scans ids 0 to EXTEND_MAX_ID inclusive.
		for(int fieldC = 0 ; fieldC <= EXTEND_MAX_ID ; fieldC++){
			
			var child = bushChilds.Where<Transform>(c=>c.name == "BushList" + fieldC).Select<Transform, GameObject>(c=>c.gameObject);
			foreach(GameObject go in child){
				// Bushes of unextended fields stay active: the next field's bush is whitened, the
				// others have their packer restored, and bushes of extended fields are destroyed.
				if(!HasExtended(fieldC)){
					go.SetActive(true);
					if(go.transform.name == "BushList" + GetNextExtendId()){
						SetBushWhiteColor(go.transform);
						continue;
					}
					exSpritePacker bushExSpritePacker = go.GetComponent<exSpritePacker>();
					if(bushExSpritePacker != null){
						bushExSpritePacker.Restore();		
					}					
				}else{
					GameObject.Destroy(go);					
				}
			}
		}		
	}

	/// <summary>
	/// マップエディタ系が弄る看板を消したり表示する処理
	/// </summary>
	private void SetVisibleKanban(){
		// Signboard and piece visibility is adjusted only on map type 0.
		if(PlayerController.sInstance.GetMapType() == 0){

			if(IsBridge()){
				// The bridge counts as open once the next id has passed 20, and then the intact
				// bridge replaces the broken one.
				bool isOpenBridge = GetNextExtendId() > BRIDGE_INDEX;
				MapController.sInstance.GetFirstMapManager().GetBrokenBridge().gameObject.SetActive(!isOpenBridge);
				MapController.sInstance.GetFirstMapManager().GetBridgeObj().SetActive(isOpenBridge);
				return;
			}
			
			if(IsStaircase()){
				bool isOpenStaircase = GetNextExtendId() > STAIRCASE_INDEX;
				MapController.sInstance.GetFirstMapManager().GetBrokenStaircase().gameObject.SetActive(!isOpenStaircase);
				MapController.sInstance.GetFirstMapManager().GetStaircaseObj().SetActive(isOpenStaircase);
				return;
			}
			
			if(IsSandyBeach()){
				bool isOpenSandyBeach = GetNextExtendId() > SANDY_BEACH_INDEX;
				MapController.sInstance.GetFirstMapManager().GetBrokenSandyBeach().gameObject.SetActive(!isOpenSandyBeach);
				return;
			}

			// Back areas have 5 bush lines and all others 4; the extended ids in [base, base +
			// lines) are counted.
			int bushLineNum = IsBushBackArea(m_SignboardId) ? BUSH_LEFT_LINE_NUM : BUSH_RIGHT_LINE_NUM;
			int extendedLineNum = m_ExtendedFieldIds.Count(c=> c >= m_SignboardId*5 && c < m_SignboardId*5 + bushLineNum);
		
			if(IsBushBackArea(m_SignboardId)){
				// Each extended line shifts a back signboard by (-4, 2, 2); two lines give (-8, 4,
				// 4). Front signboards move the opposite way.
				transform.localPosition = m_ThisDefaultPosition + new Vector3(extendedLineNum*-4.0f,extendedLineNum*2.0f,extendedLineNum*2.0f);
			}else if(IsBushFrontArea(m_SignboardId)){
				transform.localPosition = m_ThisDefaultPosition + new Vector3(extendedLineNum* 4.0f,extendedLineNum*-2.0f,extendedLineNum*-2.0f);
			}
			
			// The signboard is hidden once every bush line in its range is extended.
			gameObject.SetActive(extendedLineNum < bushLineNum);		
		}	
	}
	
	/// <summary>
	/// 拡張箇所をクリエイトパーツから生成すると色付き部分が嫌なので、白くする処理
	/// </summary>
	/// <param name="obj">Object.</param>
	private void SetBushWhiteColor(Transform obj){
		// The packer is removed and unpacked so that each child sprite can be recoloured on its
		// own; the method then recurses through all descendants.
		exSpritePacker bushExSpritePacker = obj.GetComponent<exSpritePacker>();

		if(bushExSpritePacker != null){
			bushExSpritePacker.DestroyPackObject();
			bushExSpritePacker.Unpack();
		   	GameObject.Destroy(bushExSpritePacker);
		}  

		foreach(Transform child in obj){			
			exSprite bushExSprite = child.GetComponent<exSprite>();
			if(bushExSprite != null){
				bushExSprite.color = Color.white;
			}			
			SetBushWhiteColor(child);
		}
	}

	private bool IsBushFrontArea(int signboardId){
		switch((SIGNBOARD_ID)signboardId){
			case SIGNBOARD_ID.AREA1_FRONT:
			case SIGNBOARD_ID.AREA2_FRONT:
			case SIGNBOARD_ID.AREA3_FRONT:
				return true;
			default:
				return false;
		}
	}

	private bool IsBushBackArea(int signboardId){
		switch((SIGNBOARD_ID)signboardId){
			case SIGNBOARD_ID.AREA1_BACK:
			case SIGNBOARD_ID.AREA2_BACK:
			case SIGNBOARD_ID.AREA3_BACK:
				return true;
			default:
				return false;
		}		
	}
}
