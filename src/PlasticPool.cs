/*
 * Lets a limited number of characters use a plastic pool decoration. IsUsable checks the character
 * against a single entry point and raises m_EnteringCount. It fills a RoutineParam with the
 * turn-corrected entry, jump and exit points, the ripple object and its spots, and the jump count
 * and interval ranges. The busy queries all read that counter and Finish lowers it, so each
 * successful IsUsable needs one Finish to free its slot.
 */
using UnityEngine;

public class PlasticPool : DecopartsManager {

	#region SerializeField
	/// <summary>デコパーツ使用時の入口</summary>
	[SerializeField]
	private UnityEngine.Vector3	m_EntryPoint;
	/// <summary>ジャンプする地点</summary>
	[SerializeField]
	private UnityEngine.Vector3	m_JumpPoint;
	/// <summary>デコパーツから出た時の地点</summary>
	[SerializeField]
	private UnityEngine.Vector3	m_ExitPoint;
	/// <summary>地点到達の閾値時間</summary>
	[SerializeField]
	private float				m_ThresholdPointReachTime = 0.05f;
	/// <summary>座ったままの長さ</summary>
	[SerializeField]
	private float				m_SitTime = 0.05f;
	/// <summary>デコパーツを使用できる数</summary>
	[SerializeField]
	private int					m_MaxEnteringCount = 1;
	/// <summary>jump回数最大</summary>
	[SerializeField]
	private int					m_JumpCountMAX				= 3;
	/// <summary>jump回数最低</summary>
	[SerializeField]
	private int					m_JumpCountMIN				= 3;
	/// <summary>jumpの間隔 最低値</summary>
	[SerializeField]
	private int					m_TermCountMIN				= 1;

	/// <summary>jumpの間隔 最大値</summary>
	[SerializeField]
	private int					m_TermCountMAX = 4;

	/// <summary>波紋</summary>
	[SerializeField]
	private UnityEngine.GameObject	m_Ripple;

	/// <summary>波紋が出る場所</summary>
	[SerializeField]
	private UnityEngine.Vector3	m_RipplePoint;

	/// <summary>波紋が出る場所1</summary>
	[SerializeField]
	private UnityEngine.Vector3	m_RipplePoint1;


	/// <summary>ジャンプの高い位置</summary>
	[SerializeField]
	private UnityEngine.Vector3 m_JumpPositionHigh;
	#endregion

	#region フィールド変数

	/// <summary>
	/// 排他制御のためロックをかける
	/// </summary>
	private int					m_LockRequestCount;

	/// <summary>移動が終了になった時間</summary>
	private float				m_LastExitTime;
	/// <summary>使用中の個数</summary>
	private int					m_EnteringCount;
	#endregion
	/// <summary>
	/// State handed to CreateParam for an accepted character; serialized, so a scene can override
	/// the default.
	/// </summary>
	[SerializeField] private CharacterState	changeState = CharacterState.Decoparts_PlasticPool;
	#region パブリック関数
	/// <summary>
	/// 入口座標リストを取得
	/// </summary>
	public override UnityEngine.Vector3[] GetEntryPoints() { return RevisionTurn(new UnityEngine.Vector3[]{ m_EntryPoint }); }

	/// <summary>
	/// 使用中かどうか
	/// </summary>
	public override bool IsBusy() { return 0 < m_EnteringCount; }

	/// <summary>
	/// 全て使用中かどうか
	/// </summary>
	public override bool IsAllBusy() { return m_MaxEnteringCount <= m_EnteringCount; }

	/// <summary>
	/// 入口別の使用中かどうか
	/// </summary>
	public override bool IsBusyByEntryPoint(int i) { return IsAllBusy(); }
	
	/// <summary>
	/// アニメーション中かどうか
	/// </summary>
	public override bool IsPlayingAnimation() { return IsAllBusy(); }

	/// <summary>
	/// 終了
	/// </summary>
	public void Finish() {
		// Undoes the increment made in IsUsable with no lower bound, so a call without a held slot
		// leaves the count below zero, where IsBusy reports false.
		--m_EnteringCount;
	}
	#endregion

	#region プロテクト関数
	protected override void Awake() {
		base.Awake();
		// Each wake starts with no slot held.
		m_EnteringCount	= 0;
	}

	//--------------------------------------------------------------
	/// <summary>
	/// 使用できるかどうかを判定
	/// </summary>
	//--------------------------------------------------------------
	protected override DecopartsManager.Param IsUsable(Character chara) {
		// A full pool refuses the character before any distance check.
		if (IsAllBusy()) { return null; }
		//.キャラクター座標
        var playerPos = chara.transform.localPosition - transform.localPosition;
		// The character's position is taken relative to this object and compared with the entry
		// point after RevisionTurn.
		var entryPoint = RevisionTurn(m_EntryPoint);
		// ここで使用できるかどうか判定
		for (var i = 0; i < m_MaxEnteringCount; ++i) {
            // The body either returns null or returns a parameter set, so the loop makes at most
            // one pass and the count rises by exactly one per accepted character.
            if ((entryPoint - playerPos).sqrMagnitude > ENTRY_DISTANCE_LIMIT_SQR) { return null; }
			// カウント
			++m_EnteringCount;
			// stayPoint, stayPointReachTime and stayAnimTime are not set here and keep their
			// default values.
			var param				= new RoutineParam();
			param.entryPoint		= entryPoint;
			param.jumpPoint			= RevisionTurn(m_JumpPoint);
			param.exitPoint			= RevisionTurn(m_ExitPoint);
			param.thresholdPointReachTime	= m_ThresholdPointReachTime;
			param.sitTime					= m_SitTime;
			param.ripple					= m_Ripple;
			// The ripple spots and the high jump position are copied as set in the inspector,
			// without RevisionTurn, unlike the entry, jump and exit points.
			param.ripplePoint				= m_RipplePoint;
			param.ripplePoint1				= m_RipplePoint1;
			param.jumpPointHigh				= m_JumpPositionHigh;
			// The minimum and maximum counts are passed through as they are, with no check that
			// the minimum is not larger.
			param.jumpCountMax				= m_JumpCountMAX;
			param.jumpCountMin				= m_JumpCountMIN;
			param.termCountMax				= m_TermCountMAX;
			param.termCountMin				= m_TermCountMIN;
			return CreateParam( changeState, param );
		}
		return null;
	}

	//-------------------------------------------
	public bool IsAnimating() {
		// Looks up the Animation component on this object on every call, so that component has to
		// be present.
		return GetComponent<UnityEngine.Animation>().isPlaying;
	}
	#endregion
	#region スタータメソッドのクラス
	/// <summary>
	/// デコパーツ使用時の入力
	/// </summary>
	public class RoutineParam {
		/// <summary>デコパーツ使用時の入口</summary>
		public UnityEngine.Vector3	entryPoint;
		/// <summary>ジャンプする地点</summary>
		public UnityEngine.Vector3	jumpPoint;
		/// <summary>座って待つ地点</summary>
		public UnityEngine.Vector3	stayPoint;
		/// <summary>デコパーツから出た時の地点</summary>
		public UnityEngine.Vector3	exitPoint;
		/// <summary>地点到達の閾値時間</summary>
		public float				thresholdPointReachTime;
		/// <summary>座ったままの長さ</summary>
		public float				sitTime;
		/// <summary>座って待つ地点に到達するまでの時間</summary>
		public float				stayPointReachTime;
		/// <summary>座って待つアニメーションの再生時間</summary>
		public float				stayAnimTime;
		/// <summary>波紋</summary>
		public UnityEngine.GameObject	ripple;
		/// <summary>波紋が出る場所</summary>
		public UnityEngine.Vector3	ripplePoint;
		/// <summary>波紋が出る場所1</summary>
		public UnityEngine.Vector3	ripplePoint1;
		/// <summary>ジャンプの高い位置</summary>
		public UnityEngine.Vector3 jumpPointHigh;

		/// <summary>jump回数最大</summary>
		public int					jumpCountMax;
		/// <summary>jump回数最低</summary>
		public int					jumpCountMin;
		/// <summary>jumpの間隔 最低値</summary>
		public int					termCountMin;
		/// <summary>jumpの間隔 最大値</summary>
		public int					termCountMax;
	}
	#endregion

}
