/*
 * Lets up to m_MaxEnteringCount characters use a piano decoration, by default one. IsUsable checks
 * the character's distance to the single entry point and reserves a slot by raising
 * m_EnteringCount. It then packs the turn-corrected points and the timing settings into a
 * RoutineParam for the character state. Every busy query reads that same counter. Finish frees a
 * slot and restores the sound, so it is needed once for each successful IsUsable.
 */
using UnityEngine;

public class Piano : DecopartsManager {
	#region SerializeField
	/// <summary>デコパーツ使用時の入口</summary>
	[SerializeField]
	private UnityEngine.Vector3 m_EntryPoint;
	/// <summary>演奏する地点</summary>
	[SerializeField]
	private UnityEngine.Vector3 m_PlayPoint;
	/// <summary>デコパーツから出た時の地点</summary>
	[SerializeField]
	private UnityEngine.Vector3 m_ExitPoint;
	/// <summary>デコパーツを使用できる数</summary>
	[SerializeField]
	private int					m_MaxEnteringCount		= 1;
	/// <summary>最短演奏時間</summary>
	[SerializeField]
	private float				m_MinPlayTime			= 30f;
	/// <summary>最長演奏時間</summary>
	[SerializeField]
	private float				m_MaxPlayTime			= 60f;
	/// <summary>座ったままの長さ</summary>
	[SerializeField]
	private float				m_SitTime;
	/// <summary>ピアノを弾く際の演奏開始タイミング</summary>
	[SerializeField]
	private float				m_SitStartTiming;
	#endregion
	#region フィールド変数
	/// <summary>オブジェクトマネージャー</summary>
	[SerializeField]
	private ObjectManager		m_ObjectManager;
	/// <summary>使用中の個数</summary>
	private int					m_EnteringCount;
	#endregion
	/// <summary>
	/// State handed to CreateParam when a character is accepted; being serialized, a scene can set
	/// a state other than this default.
	/// </summary>
	[SerializeField] private CharacterState	changeState = CharacterState.Decoparts_Piano;
	#region パブリック関数
	/// <summary>
	/// 入口座標リストを取得
	/// </summary>
	public override UnityEngine.Vector3[] GetEntryPoints() {
        // Wrapped in a one-element array to fit the base class's array-based entry query, and
        // passed through RevisionTurn like every point this class hands out.
        return RevisionTurn(new UnityEngine.Vector3[1]{ m_EntryPoint });
	}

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
		// カウント
		m_EnteringCount = 1 <= m_EnteringCount ? m_EnteringCount - 1 : 0;
		// The count above is floored at zero, so an extra Finish leaves it at 0 rather than below
		// it; the BGM fade and the piano sound effect stop run on every call, even when no slot
		// was held.
		EL_Singleton<SoundManager>.GetInstance().FadeToDefaultVolumeBGM(0f, false, null);
		EL_Singleton<SoundManager>.GetInstance().StopSE(SoundManager.SE.Piano);
	}
	#endregion
	#region プロテクト関数
	protected override void Awake() {
		base.Awake();
		// Each wake starts with no slot held, so only a successful IsUsable makes the piano busy.
		m_EnteringCount	= 0;
		// SE読みこみ
		SoundDelayLoad(SEClips.SE118);
	}

	//--------------------------------------------------------------
	/// <summary>
	/// 使用できるかどうかを判定
	/// </summary>
	//--------------------------------------------------------------
	protected override DecopartsManager.Param IsUsable(Character chara) {
		// When every slot is taken, the character is refused before any distance check is made.
		if (IsAllBusy()) { return null; }
		//.キャラクター座標
        var playerPos = chara.transform.localPosition - transform.localPosition;
		var entryPoint = RevisionTurn(m_EntryPoint);
		// ここで使用できるかどうか判定
		if (m_EnteringCount < m_MaxEnteringCount) {
            // The character's position is taken relative to this object and compared as a squared
            // length against the squared limit, so no square root is needed; a character too far
            // from the entry is refused without taking a slot.
            if ((entryPoint - playerPos).sqrMagnitude > ENTRY_DISTANCE_LIMIT_SQR) { return null; }
			// カウント
			++m_EnteringCount;
			// The slot is counted before the parameters are built; the play and exit points are
			// turn-corrected like the entry, while the times are copied unchanged.
			var param			= new RoutineParam();
			param.entryPoint	= entryPoint;
			param.playPoint		= RevisionTurn(m_PlayPoint);
			param.exitPoint		= RevisionTurn(m_ExitPoint);
			param.minPlayTime	= m_MinPlayTime;
			param.maxPlayTime	= m_MaxPlayTime;
			param.sitTime		= m_SitTime;
			param.sitStartTimings = m_SitStartTiming;
			param.objectManager	= m_ObjectManager;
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
		/// <summary>演奏する地点</summary>
		public UnityEngine.Vector3	playPoint;
		/// <summary>デコパーツから出た時の地点</summary>
		public UnityEngine.Vector3	exitPoint;
		/// <summary>オブジェクトマネージャー</summary>
		public ObjectManager objectManager;
		/// <summary>最短演奏時間</summary>
		public float				minPlayTime;
		/// <summary>最長演奏時間</summary>
		public float				maxPlayTime;
		/// <summary>座ったままの長さ</summary>
		public float				sitTime;
		/// <summary>ピアノを弾く際の演奏開始タイミング</summary>
		public float				sitStartTimings;
	}
	#endregion
}
