//-------------------------------------
/// <summary>
/// 絵本
/// </summary>
//-------------------------------------
public class PictureBook : DecopartsManager {
	//---------------------------------
	// SerializeField
	//---------------------------------
	/// <summary>デコパーツ使用時の目的地</summary>
	public UnityEngine.Vector3[]	entryPoints;
	/// <summary>アクション座標</summary>
	public UnityEngine.Vector3[]  actionPoints;
	/// <summary>アクション座標経路情報</summary>
	public PictureBook.RouteParam[] routeParam;
	/// <summary>季節のオブジェクト</summary>
	public UnityEngine.GameObject[]    seasonObjs;
	/// <summary>季節のパーティクルオブジェクト</summary>
	public UnityEngine.GameObject[]    seasonParticleObjs;
	/// <summary>ページめくり</summary>
	public exSpriteAnimation    pageAnimation;
	/// <summary>スモーク</summary>
	public UnityEngine.GameObject   smokeObj;
	/// <summary>スモークパーティクル</summary>
	public UnityEngine.ParticleEmitter  smokeParticle;
	/// <summary>波紋エフェクト</summary>
	public UnityEngine.GameObject   rippleEffect;
	/// <summary>落ち葉パーティクル左</summary>
	public UnityEngine.ParticleEmitter  leafParticleLeft;
	/// <summary>落ち葉パーティクル右</summary>
	public UnityEngine.ParticleEmitter  leafParticleRight;
	//---------------------------------
	// フィールド変数
	//---------------------------------
	/// <summary>状態</summary>
	private PictureBook.STATE   m_State;
	/// <summary>季節</summary>
	private PictureBook.SEASON  m_Season;
	/// <summary>古い季節</summary>
	private PictureBook.SEASON  m_OldSeason;
	/// <summary>使用中フラグ</summary>
	private int         m_Used;
	/// <summary>
	/// Used mask seen on the previous frame in WAIT or IN; any difference restarts the wait timer,
	/// so the 4-second waits only count while the set of users stays the same.
	/// </summary>
	private int         m_PrevUsed;
	/// <summary>汎用時間</summary>
	private float       m_WaitTime;
	/// <summary>
	/// Length of the cross-fade in CHANGE2; CHANGE1 sets it to 0.5 seconds.
	/// </summary>
	private float       m_WaitTimeMax;
	/// <summary>季節のスプライトリスト</summary>
	private System.Collections.Generic.List<exSprite>[]    m_SeasonSpriteList = new System.Collections.Generic.List<exSprite>[(int)PictureBook.SEASON.NUM];
	/// <summary>今の季節のスプライトリスト</summary>
	private System.Collections.Generic.List<exSprite>      m_NowSeasonList;
	/// <summary>古い季節のスプライトリスト</summary>
	private System.Collections.Generic.List<exSprite>      m_OldSeasonList;
	/// <summary>スモークリスト</summary>
	private System.Collections.Generic.List<exSpriteAnimation> m_SmokeList = new System.Collections.Generic.List<exSpriteAnimation>();
	/// <summary>キャラクターリスト</summary>
	private System.Collections.Generic.List<Character> m_CharaList = new System.Collections.Generic.List<Character>();
	/// <summary>季節のパーティクルリスト</summary>
	private System.Collections.Generic.List<UnityEngine.ParticleEmitter>[] m_SeasonParticleList = new System.Collections.Generic.List<UnityEngine.ParticleEmitter>[(int)PictureBook.SEASON.NUM];
	/// <summary>
	/// Outstanding locks: one for each character accepted in IsUsable and one for each notification
	/// sent in ChangePrivateState, removed through DecLockRefCount. The WAIT, IN and OUT states
	/// hold back their transitions while it is above zero.
	/// </summary>
	private int m_LockRefCount;

	//-------------------------------------
	/// <summary>
	/// クリア
	/// </summary>
	//-------------------------------------
	private void Clear() {
		// Returns the book to READY with the cover shown. It also drops every user bit, the
		// character list and all locks, so a call from a position or turn change leaves any
		// characters still using the book unregistered.
		m_State            = PictureBook.STATE.READY;
		m_Season           = PictureBook.SEASON.COVER;
		// Set to NUM here; it gets a real season only in ChangePage, before CHANGE2 reads it.
		m_OldSeason        = PictureBook.SEASON.NUM;
		m_Used             = 0;
		m_PrevUsed         = 0;
		m_WaitTime         = 0f;
		m_WaitTimeMax      = 0f;
		m_NowSeasonList    = null;
		m_OldSeasonList    = null;
		m_LockRefCount     = 0;
		
		m_SmokeList.Clear();
		m_CharaList.Clear();
		
		if (smokeParticle != null){ 
			smokeParticle.ClearParticles(); 
		}
		if (pageAnimation != null) { 
			pageAnimation.Stop();
			pageAnimation.gameObject.SetActive(false);
		}
		// SetPageActive also stops that season's particles, so every page and its effects are off
		// before the cover is switched back on.
		for (var i = 0; i < (int)PictureBook.SEASON.NUM; i++){ 
			// 季節オブジェクトのアクティブ切り替え
			SetPageActive(false, (PictureBook.SEASON)i);
		}
		// Leaf emitters are optional and are only switched off here.
		if (leafParticleLeft != null)    { leafParticleLeft.emit  = false; }
		if (leafParticleRight != null)   { leafParticleRight.emit = false; }
		for (var i = 0; i < m_SeasonParticleList.Length; i++) {
			if (m_SeasonParticleList[i] != null) {
				foreach (var seasonParticle in m_SeasonParticleList[i]) { seasonParticle.emit = false; }
			}
		}

		// The cover's alpha is forced back to 1 because an interrupted cross-fade can leave it
		// partly transparent.
		SetPageActive(true, PictureBook.SEASON.COVER);
		m_NowSeasonList  = m_SeasonSpriteList[(int)m_Season];
		SetSeasonAlpha(m_NowSeasonList, 1f);
	}

	//--------------------------------------
	/// <summary>
	/// 季節ごとのパーティクルの切り替え
	/// </summary>
	//--------------------------------------
	private void SeasonParticleActive(PictureBook.SEASON season, bool act) {
		// Re-signs the particle animator's values to match IsTurned, taking Abs first so the
		// stored sign does not matter. A force.x of either -0.3 or 0.3 becomes 0.3 when turned and
		// -0.3 when not. rndForce.x and the rotation axis z take the opposite sign: negative when
		// turned, positive otherwise. Emitters without an animator only have emit switched. After
		// Awake a season without particles has an empty list, so nothing happens for it.
		if (m_SeasonParticleList[(int)season] != null) {
			foreach (var seasonParticle in m_SeasonParticleList[(int)season]) {
				// 法線ベクトルのリバースをするため、絵本のターンに合わせて変更
				var animator = seasonParticle.GetComponent<UnityEngine.ParticleAnimator>();
				if(animator != null){
					var animationRot = animator.worldRotationAxis;
					if(IsTurned()){
						animationRot.z = -UnityEngine.Mathf.Abs(animationRot.z);
					}else{
						animationRot.z = UnityEngine.Mathf.Abs(animationRot.z);
					}
					animator.worldRotationAxis = animationRot;

					var animationRndForce = animator.rndForce;
					if(IsTurned()){
						animationRndForce.x = -UnityEngine.Mathf.Abs(animationRndForce.x);
					}else{
						animationRndForce.x = UnityEngine.Mathf.Abs(animationRndForce.x);
					}
					animator.rndForce = animationRndForce;

					var animationForce = animator.force;
					if(IsTurned()){
						animationForce.x = UnityEngine.Mathf.Abs(animationForce.x);
					}else{
						animationForce.x = -UnityEngine.Mathf.Abs(animationForce.x);
					}
					animator.force = animationForce;
				}
				// エミット
				seasonParticle.emit = act;
			}
		}
	}

	//-----------------------------------------------
	/// <summary>
	/// 経路情報を取得
	/// </summary>
	//-----------------------------------------------
	public PictureBook.RouteParam GetRouteParam(PictureBook.ActionType type) {
		// Linear scan returning the first entry of the given type, or null when none matches;
		// every routeParam element must be non-null.
		for (var i = 0; i < routeParam.Length; i++) {
			if (routeParam[i].type == type) {
				return routeParam[i];
			}
		}
		return null;
	}
	#region パブリック関数
	/// <summary>
	/// 入口座標リストを取得
	/// </summary>
	public override UnityEngine.Vector3[] GetEntryPoints() { return RevisionTurn(entryPoints); }
	#endregion

	#region プロテクト関数
	protected override void Awake() {
		base.Awake();
		// seasonObjs needs one non-null object per season, five in all, indexed by SEASON; only
		// COVER at index 0 starts active.
		for (var i = 0; i < (int)PictureBook.SEASON.NUM; i++) {
			// 季節のスプライトリスト作成
			m_SeasonSpriteList[i] = new System.Collections.Generic.List<exSprite>();
			// スプライトを取得
			var sprites = seasonObjs[i].GetComponentsInChildren<exSprite>();
			// リストに格納
			if(sprites != null){
				for (var ii = 0; ii < sprites.Length; ii++) {
					m_SeasonSpriteList[i].Add(sprites[ii]);
				}
			}
			// 最初は表紙以外非表示
			if (i == 0) {
				seasonObjs[i].SetActive(true);
			} else {
				seasonObjs[i].SetActive(false);
			}
		}

		// Unlike seasonObjs, a seasonParticleObjs slot may be null and then yields an empty list,
		// though the array must still hold five slots.
		for (var i = 0; i < (int)PictureBook.SEASON.NUM; i++) {
			// 季節のパーティクルリスト作成
			m_SeasonParticleList[i] = new System.Collections.Generic.List<UnityEngine.ParticleEmitter>();
			// パーティクルを取得
			if (seasonParticleObjs[i] != null) {
				var particles = seasonParticleObjs[i].GetComponentsInChildren<UnityEngine.ParticleEmitter>();
				// リストに格納
				if (particles != null) {
					for (var ii = 0; ii < particles.Length; ii++) {
						m_SeasonParticleList[i].Add(particles[ii]);
					}
				}
			}
		}
		
		// Clear runs last because it reads the sprite and particle lists built above.
		Clear();
	}

	//------------------------------------------------------------------
	/// <summary>
	/// 季節オブジェクトのアクティブ切り替え
	/// </summary>
	//------------------------------------------------------------------
	public void SetPageActive(bool act, PictureBook.SEASON season) {
		// Showing or hiding a page always switches that season's particles with it.
		seasonObjs[(int)season].SetActive(act);
		SeasonParticleActive(season, act);
	}

	//---------------------------------------------------
	/// <summary>
	/// 季節スプライトリストのアルファ設定
	/// </summary>
	//---------------------------------------------------
	private void SetSeasonAlpha(System.Collections.Generic.List<exSprite> list, float alpha) {
		if (list == null) { return; }
		// Only alpha changes: each sprite keeps its own RGB, and this initial colour is
		// overwritten on the first pass. A null list, such as the old list before any page change,
		// is ignored.
		UnityEngine.Color col = new UnityEngine.Color(1f, 1f, 1f, 1f);
		for (var i = 0; i < list.Count; i++) {
			col   = list[i].color;
			col.a = alpha;
			list[i].color = col;
		}
	}

	//-----------------------------------------------
	/// <summary>
	/// 季節の変更
	/// </summary>
	//-----------------------------------------------
	public void ChangePage(PictureBook.SEASON season) {
		// The outgoing page goes back to full alpha before it becomes the old list, so its
		// fade-out starts opaque. The new page is switched on at alpha 0 for CHANGE2 to fade in.
		// m_Season is updated last so that the old fields capture the previous season.
		SetSeasonAlpha(m_NowSeasonList, 1f);
		m_OldSeason     = m_Season;
		m_OldSeasonList = m_SeasonSpriteList[(int)m_Season];
		m_NowSeasonList = m_SeasonSpriteList[(int)season];
		SetPageActive(true, season);
		SetSeasonAlpha(m_NowSeasonList, 0f);
		// スモークエミット
		if (smokeParticle != null){ 
			// A smoke burst accompanies each page change; the emitter is optional.
			smokeParticle.Emit(); 
		}
		m_Season = season;
	}

	//----------------------
	/// <summary>
	/// リセット処理
	/// </summary>
	//----------------------
	protected override void OnChangePosition() {
		// Any move resets the book completely, including dropping current users and locks.
		Clear();
	}

	//----------------------
	/// <summary>
	/// リセット処理
	/// </summary>
	//----------------------
	protected override void OnChangeTurn() {
		// A turn resets the book the same way as a move.
		Clear();
	}

	//-----------------------------
	/// <summary>
	/// 終了処理
	/// </summary>
	//-----------------------------
	public void Finish(int useFlag, Character chara, int index) {
		// 終了
		m_Used &= ~useFlag;
		// The caller's bit alone has been cleared: m_Used 0b101 with useFlag 0b001 becomes 0b100.
		// Locks are untouched and are released only through DecLockRefCount.
		if(m_CharaList.Contains(chara)){
			m_CharaList.Remove(chara);
		}
	}

	//-----------------------------
	/// <summary>
	/// 状態判定
	/// </summary>
	//-----------------------------
	public bool IsState(PictureBook.STATE check) {
		// Plain equality test against the current state.
		if (m_State == check) { return true; }
		return false;
	}

	//--------------------------------------------------------------
	/// <summary>
	/// 使用できるかどうかを判定
	/// </summary>
	//--------------------------------------------------------------
	protected override DecopartsManager.Param IsUsable(Character chara) {
		// Characters are accepted only in WAIT, before the book opens; from IN onward newcomers
		// are refused.
		if (!IsState(PictureBook.STATE.WAIT)) { return null; }
		// Each position is swapped with a randomly chosen one, so entries are tried in a shuffled
		// order instead of always from index 0.
		var order = new int[entryPoints.Length];
		for (var i = 0; i < order.Length; i++) { order[i] = i; }
		for (var i = 0; i < order.Length; i++) {
			int j = UnityEngine.Random.Range(0,order.Length), r=order[i];
			order[i] = order[j]; order[j] = r;
		}
		//.キャラクター座標
        var playerPos = chara.transform.localPosition - transform.localPosition;
		for (var i2 = 0; i2 < entryPoints.Length; i2++) {
			int i = order[i2];
			var point	= RevisionTurn(entryPoints[i]);
			// Entry i owns bit 1 << i of m_Used, and an entry whose bit is already set is skipped.
			int fg = 1 << i;
			if ((fg & m_Used) != 0) { continue; }
            var diff = point - playerPos;
            // Only x and y count: the squared planar distance must be at most 2.3. A difference of
            // (1.5, 0.2) gives 2.29 and passes; (1.6, 0) gives 2.56 and is refused, whatever the z
            // difference.
            var distance = new UnityEngine.Vector2(diff.x, diff.y).sqrMagnitude;
            if (2.3f < distance) { continue; }
			// 使用中設定
			m_Used |= fg;
			var param = new PictureBook.RoutineParam();
            param.season      = PictureBook.SEASON.COVER;
			param.index       = i;
			param.useFlag     = fg;
            // The distance test used the RevisionTurn point, while the entry point handed on comes
            // from TransformPoint of the raw entry.
            param.entryPoint  = TransformPoint(entryPoints[i]);
			param.actionType  = PictureBook.ActionType.WAIT;
			// A character already in the list is not added twice, but each accepted use still adds
			// a lock below.
			if(!m_CharaList.Contains(chara)){
				m_CharaList.Add(chara);
			}
			AddLockRefCount();
			return CreateParam( CharacterState.Decoparts_PictureBook, param );
		}
        return null;
    }

    /// <summary>
    /// Each call must be balanced by a DecLockRefCount, or WAIT, IN and OUT never advance.
    /// </summary>
    public void AddLockRefCount()
    {
        m_LockRefCount++;
    }

    public void DecLockRefCount()
    {
        // Floored at zero, so surplus releases do nothing.
        if (m_LockRefCount > 0)
        {
            m_LockRefCount--;
        }
    }

    //-----------------------------
    /// <summary>
    /// タップ操作時処理
    /// </summary>
    //-----------------------------
    public override void TapAction() {
        // Adds nothing to the base tap handling.
        base.TapAction();
    }

	//-----------------------------
	/// <summary>
	/// 更新
	/// </summary>
	//-----------------------------
	protected override void Update() {
		// The base update runs first, then one state step per frame. The cycle runs READY, WAIT,
		// IN, OUT, CHANGE1, CHANGE2, then back to IN for the next season. Once the cover comes
		// round again it goes to END, which clears back to READY.
		base.Update();
		switch (m_State) {
			case PictureBook.STATE.READY   : ExecStateReady();   break;
			case PictureBook.STATE.WAIT    : ExecStateWait();    break;
			case PictureBook.STATE.IN      : ExecStateIn();      break;
			case PictureBook.STATE.OUT     : ExecStateOut();     break;
			case PictureBook.STATE.CHANGE1 : ExecStateChange1(); break;
			case PictureBook.STATE.CHANGE2 : ExecStateChange2(); break;
			case PictureBook.STATE.END     : ExecStateEnd();     break;
		}
	}

	//-----------------------
	/// <summary>
	/// 状態：準備
	/// </summary>
	//-----------------------
	private void ExecStateReady() {
		// READY lasts a single frame.
		m_State = PictureBook.STATE.WAIT;
	}
	//-----------------------
	/// <summary>
	/// 状態：待ち
	/// </summary>
	//-----------------------
	private void ExecStateWait() {
		// 使われているか待機
		if (m_Used != 0) {
			// Any join or leave restarts the timer from zero.
			if(m_PrevUsed != m_Used){
				m_WaitTime = 0f;
			}
			m_PrevUsed = m_Used;
			m_WaitTime += UnityEngine.Time.deltaTime;
			// The timer keeps running past 4 seconds while locks are held, so the book opens on
			// the first frame the lock count reaches zero. Opening notifies each character in the
			// book state with the cover season and adds one lock each, which IN then waits on.
			if (m_WaitTime >= 4f && m_LockRefCount <= 0) {
				// さらに4秒待っても使われている場合は開く
				ChangePrivateState(PictureBook.ActionType.NUM, PictureBook.SEASON.COVER);

				m_WaitTime = 0f;
				m_State    = PictureBook.STATE.IN;
			}
		}
	}
	//-----------------------
	/// <summary>
	/// 状態：開始
	/// </summary>
	//-----------------------
	private void ExecStateIn() {
		// 使われているか待機
		if (m_Used != 0) {
			// Same restart rule as in WAIT, measured from the moment IN was entered.
			if(m_PrevUsed != m_Used){
				m_WaitTime = 0f;
			}
			m_PrevUsed = m_Used;
			m_WaitTime += UnityEngine.Time.deltaTime;
			// After 4 stable seconds with no locks, the close notification goes out, again adding
			// one lock per notified character for OUT to wait on.
			if (m_WaitTime >= 4f && m_LockRefCount <= 0) {
				// さらに4秒待っても使われている場合は閉じる
				ChangePrivateState(PictureBook.ActionType.OUT, PictureBook.SEASON.NUM);
				m_WaitTime = 0f;
				m_State    = PictureBook.STATE.OUT;
			}
		} else {
			// Nobody is using the book any more, so reset to READY.
			Clear();
		}
	}
	//-----------------------
	/// <summary>
	/// 状態：終了
	/// </summary>
	//-----------------------
	private void ExecStateOut() {
		// Waits for every lock, including those from the close notification, before the page turn
		// starts.
		if (m_LockRefCount <= 0) { 
			m_WaitTime = 0f;   
			m_State    = PictureBook.STATE.CHANGE1;
		}
	}
	//-----------------------------
	/// <summary>
	/// 状態：季節変更１
	/// </summary>
	//-----------------------------
	private void ExecStateChange1() {
		m_WaitTime += UnityEngine.Time.deltaTime;
		// One-second pause before the page turns.
		if (m_WaitTime >= 1f) {
			// 季節切り替え
			var season  = m_Season + 1;
			// The season advances by one and wraps: WINTER + 1 is NUM, which becomes COVER, so
			// after WINTER the book comes back to its cover.
			if (season >= PictureBook.SEASON.NUM) { season = PictureBook.SEASON.COVER; }
			ChangePage(season);
			m_WaitTime    = 0f;                    // 汎用時間初期化
			m_WaitTimeMax = 0.5f;                  // ブレンド時間
			m_State       = PictureBook.STATE.CHANGE2;
		}
	}
	//-----------------------------
	/// <summary>
	/// 状態：季節変更２
	/// </summary>
	//-----------------------------
	private void ExecStateChange2() {
		m_WaitTime += UnityEngine.Time.deltaTime;
		// Clamped so the last frame reaches a ratio of exactly 1. With the 0.5-second blend, at
		// 0.25 seconds both pages sit at alpha 0.5.
		if (m_WaitTime >= m_WaitTimeMax) { 
			m_WaitTime = m_WaitTimeMax; 
		}
		SetSeasonAlpha(m_OldSeasonList, 1f - (m_WaitTime / m_WaitTimeMax));
		SetSeasonAlpha(m_NowSeasonList, 0f + (m_WaitTime / m_WaitTimeMax));
		
		if (m_WaitTime >= m_WaitTimeMax) {
			// The old page is hidden only once it has faded out fully.
			SetPageActive(false, m_OldSeason);
			// Reaching the cover ends the session with END. Any other season returns to IN with a
			// fresh timer, so each season stays open through another 4-second wait.
			if (m_Season == PictureBook.SEASON.COVER) {
				ChangePrivateState(PictureBook.ActionType.END, PictureBook.SEASON.NUM);
				m_State = PictureBook.STATE.END;
			} else {
				ChangePrivateState(PictureBook.ActionType.NUM, m_Season);
				m_State = PictureBook.STATE.IN;
				m_WaitTime = 0f;
			}
		}
	}
	//-----------------------
	/// <summary>
	/// 状態：終了
	/// </summary>
	//-----------------------
	private void ExecStateEnd() {
		// END holds until every user has called Finish, then resets.
		if (m_Used == 0) {
			Clear();
		}
	}

	//----------------------------------------
	private void ChangePrivateState(PictureBook.ActionType type, PictureBook.SEASON season=PictureBook.SEASON.NUM) {
		CharacterState_Decoparts_PictureBook state = null;
		// Only characters whose current state is the picture book state are notified and locked;
		// others in the list are skipped.
		for(var i = 0; i < m_CharaList.Count; ++i){
			state = m_CharaList[i].CurrentState as CharacterState_Decoparts_PictureBook;
			if(state != null){
                AddLockRefCount();
				state.ChangePrivateState(type, season);
			}
		}
	}
	#endregion
	
	#region スタータメソッドのクラス
	//-------------------------------------
	/// <summary>
	/// 絵本
	/// </summary>
	//-------------------------------------
	public class RoutineParam {
		/// <summary>季節</summary>
		public PictureBook.SEASON  season;
		/// <summary>デコパーツ使用時の入口</summary>
		public UnityEngine.Vector3 entryPoint;
		/// <summary>アクション座標</summary>
		public UnityEngine.Vector3 actionPoint;
		/// <summary>アクション種別</summary>
		public PictureBook.ActionType actionType;
		/// <summary>目的地のインデックス</summary>
		public int index;
		/// <summary>使用フラグ</summary>
		public int useFlag;
	}
	//-------------------------------------
	/// <summary>
	/// アクション経路情報
	/// </summary>
	//-------------------------------------
	[System.Serializable]
	public class RouteParam {
		/// <summary>アクション種別</summary>
		public PictureBook.ActionType type;
		/// <summary>アクション経路</summary>
		public UnityEngine.Vector3[]   path;
	}

	//--------------------------------------------
	/// <summary>
	/// 絵本アクションタイプ
	/// </summary>
	//--------------------------------------------
	public enum ActionType {
		/// <summary>待機</summary>
		WAIT = 0,
		/// <summary>開く</summary>
		IN,
		/// <summary>閉じる</summary>
		OUT,
		/// <summary>本の表紙の木</summary>
		COVER_TREE_SPRING,
		/// <summary>本の表紙の木</summary>
		COVER_TREE_SUMMER,
		/// <summary>本の表紙の木</summary>
		COVER_TREE_WINTER,
		/// <summary>本の表紙の地面・上辺</summary>
		COVER_GROUND_1,
		/// <summary>本の表紙の地面・右辺</summary>
		COVER_GROUND_2,
		/// <summary>本の表紙の地面・左辺</summary>
		COVER_GROUND_3,
		/// <summary>本の表紙の地面・下辺</summary>
		COVER_GROUND_4,
		/// <summary>本の表紙の地面（ヒナタ）</summary>
		COVER_GROUND_5,
		/// <summary>春の木・ブナ</summary>
		SPRING_TREE_1,
		/// <summary>春の木・ブナ</summary>
		SPRING_TREE_2,
		/// <summary>春の木・ブナ</summary>
		SPRING_TREE_3,
		/// <summary>春のベンチ</summary>
		SPRING_BENCH,
		/// <summary>ブランケット</summary>
		SPRING_SHEET_1,
		/// <summary>ブランケット</summary>
		SPRING_SHEET_2,
		/// <summary>ササ小</summary>
		SPRING_1,
		/// <summary>ササ大</summary>
		SPRING_2,
		/// <summary>夏の木</summary>
		SUMMER_TREE_1,
		/// <summary>夏の木</summary>
		SUMMER_TREE_2,
		/// <summary>夏の木</summary>
		SUMMER_TREE_3,
		/// <summary>夏のベンチ</summary>
		SUMMER_BENCH,
		/// <summary>池１</summary>
		SUMMER_POOL_1,
		/// <summary>池２</summary>
		SUMMER_POOL_2,
		/// <summary>夏イタドリ</summary>
		SUMMER_1,
		/// <summary>芝小</summary>
		SUMMER_2,
		/// <summary>秋の木</summary>
		AUTUMN_TREE_1,
		/// <summary>秋の木</summary>
		AUTUMN_TREE_2,
		/// <summary>秋の木</summary>
		AUTUMN_TREE_3,
		/// <summary>秋ベンチ</summary>
		AUTUMN_BENCH,
		/// <summary>池１</summary>
		AUTUMN_POOL_1,
		/// <summary>池２</summary>
		AUTUMN_POOL_2,
		/// <summary>リンドウ小</summary>
		AUTUMN_1,
		/// <summary>ワレモコウ大</summary>
		AUTUMN_2,
		/// <summary>冬の木</summary>
		WINTER_TREE_1,
		/// <summary>冬の木</summary>
		WINTER_TREE_2,
		/// <summary>冬の木</summary>
		WINTER_TREE_3,
		/// <summary>冬ベンチ</summary>
		WINTER_BENCH,
		/// <summary>雪ダルマ</summary>
		WINTER_IGLOO_1,
		/// <summary>雪ダルマ</summary>
		WINTER_IGLOO_2,
		/// <summary>冬ネズミ</summary>
		WINTER_1,
		/// <summary>冬リス</summary>
		WINTER_2,
		/// <summary>リセット</summary>
		END,
		/// <summary>数</summary>
		NUM,
	}
	
	//--------------------------------------------
	/// <summary>
	/// 絵本季節
	/// </summary>
	//--------------------------------------------
	public enum SEASON {
		/// <summary>表紙</summary>
		COVER = 0,
		/// <summary>春</summary>
		SPRING,
		/// <summary>夏</summary>
		SUMMER,
		/// <summary>秋</summary>
		AUTUMN,
		/// <summary>冬</summary>
		WINTER,
		/// <summary>数</summary>
		NUM,
	}

	//--------------------------------------------
	/// <summary>
	/// 状態
	/// </summary>
	//--------------------------------------------
	public enum STATE {
		/// <summary>準備</summary>
		READY = 0,
		/// <summary>待ち</summary>
		WAIT,
		/// <summary>開始</summary>
		IN,
		/// <summary>終了</summary>
		OUT,
		/// <summary>季節変更１</summary>
		CHANGE1,
		/// <summary>季節変更２</summary>
		CHANGE2,
		/// <summary>終了</summary>
		END,
		/// <summary>数</summary>
		NUM,
	}
	#endregion
}
