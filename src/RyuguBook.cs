/*
 * Runs a book-shaped scene gimmick that characters step into and ride through a set of pages.
 * While the book waits, IsUsable admits characters standing near free entry points, and each
 * admitted character claims one bit of m_Used. Update then drives a state machine: it starts after
 * a four-second wait or once all entries are taken, then exits, puffs smoke, turns to the next
 * SEASON page, cross-fades it in and re-enters. Pages cycle COVER, BEACH1, SEA, RYUGU, BEACH2,
 * back to COVER, which leads to END. Each notice to the characters raises m_LockRefCount, and
 * states only advance once DecLockRefCount has brought it back to zero. Clear rebuilds the idle
 * cover state and runs on Awake, on moving, on turning, and on every frame while the object is not
 * fixed.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// 竜宮の城のギミック.
/// </summary>
public class RyuguBook : DecopartsManager
{
	/// <summary>
	/// 行動タイプ.
	/// </summary>
	public enum ActionType
	{
		/// <summary>
		/// 待機.
		/// </summary>
		WAIT = 0,

		/// <summary>
		/// 入場.
		/// </summary>
		IN,

		/// <summary>
		/// 退場.
		/// </summary>
		OUT,

		/// <summary>
		/// 繰覆（表紙での待機）1.
		/// </summary>
		COVER_WAIT_1,

		/// <summary>
		/// 繰覆（表紙での待機）2.
		/// </summary>
		COVER_WAIT_2,

		/// <summary>
		/// 繰覆（表紙での待機）3.
		/// </summary>
		COVER_WAIT_3,

		/// <summary>
		/// 繰覆（表紙での待機）4.
		/// </summary>
		COVER_WAIT_4,


        /// <summary>
        /// 浜辺1 プレイヤー専用.
        /// </summary>
        BEACH1_PLAYER,

		/// <summary>
		/// 浜辺1（石像）専用.
		/// </summary>
		BEACH1_STONE,

		/// <summary>
		/// 浜辺1（木1）専用.
		/// </summary>
		BEACH1_TREE1,

		/// <summary>
		/// 浜辺1（木2）専用.
		/// </summary>
		BEACH1_TREE2,


		/// <summary>
		/// 海中 プレイヤー専用.
		/// </summary>
		SEA_PLAYER,

		/// <summary>
		/// 海中（1）専用.
		/// </summary>
		SEA_WAIT1,

		/// <summary>
		/// 海中（2）専用.
		/// </summary>
		SEA_WAIT2,

		/// <summary>
		/// 海中（3）専用.
		/// </summary>
		SEA_WAIT3,


		/// <summary>
		/// 竜宮 プレイヤー専用.
		/// </summary>
		RYUGU_PLAYER,

		/// <summary>
		/// 竜宮 2F.
		/// </summary>
		RYUGU_2F,

		/// <summary>
		/// 竜宮 1FのWait1.
		/// </summary>
		RYUGU_WAIT1,

		/// <summary>
		/// 竜宮 1FのWait2.
		/// </summary>
		RYUGU_WAIT2,



		/// <summary>
		/// 浜辺2 プレイヤー専用.
		/// </summary>
		BEACH2_PLAYER,

		/// <summary>
		/// 浜辺2（石像）専用.
		/// </summary>
		BEACH2_STONE,

		/// <summary>
		/// 浜辺2（木1）専用.
		/// </summary>
		BEACH2_TREE1,

		/// <summary>
		/// 浜辺2（木2）専用.
		/// </summary>
		BEACH2_TREE2,

		/// <summary>
		/// 退場.
		/// </summary>
		EXIT,
		
		/// <summary>
		/// 終了.
		/// </summary>
		END,

		/// <summary>
		/// 数.
		/// </summary>
		NUM
	}

	/// <summary>
	/// シーズン.
	/// </summary>
	public enum SEASON
	{
		/// <summary>
		/// Values double as indices into seasonObjs and m_SeasonSpriteList, and ExecStateChange1
		/// moves to the next page by adding one, so the declaration order is the page order.
		/// </summary>
		COVER = 0, // 表紙
		BEACH1,    // 浜辺1
		SEA,       // 海中
		RYUGU,     // 竜宮の部屋
		BEACH2,    // 浜辺2
		/// <summary>
		/// Sizes m_SeasonSpriteList, and serves as the "no page" value of m_OldSeason after Clear.
		/// </summary>
		NUM,
	}

	/// <summary>
	/// ステート.
	/// </summary>
	public enum STATE
	{
		/// <summary>
		/// Update advances READY straight to WAIT. The usual cycle is IN, OUT, CHANGE0, CHANGE1,
		/// CHANGE2 and back to IN; returning to the cover leads to END, which only Clear leaves.
		/// </summary>
		READY = 0,    // 初期化
		WAIT,         // 待機状態
		IN,           // 入場
		OUT,          // 退場
		CHANGE0,      // 煙が出る数秒の演出
		CHANGE1,      // ページ変更
		CHANGE2,      // 新ページの演出
		END,          // 超常現象（終了）
		NUM,
	};

	/// <summary>
	/// ルートパラメータ.
	/// </summary>
	[System.Serializable]
	public class RouteParam
	{
		/// <summary>
		/// GetRouteParam matches on this field; for WAIT entries, index must also match.
		/// </summary>
		public RyuguBook.ActionType type;
		public Vector3[] path;
		/// <summary>
		/// Only compared for WAIT routes, where it equals the entry point index that IsUsable
		/// assigned.
		/// </summary>
		public int index;
	}

	/// <summary>
	/// ルーチンパラメータ.
	/// </summary>
	public class RoutineParam
	{
		/// <summary>
		/// IsUsable fills this and hands it to the character state through CreateParam; season
		/// always starts at COVER and actionType at WAIT.
		/// </summary>
		public SEASON season;
		public Vector3 entryPoint;
		public Vector3 actionPoint;
		public RyuguBook.ActionType actionType;
		public int index;
		/// <summary>
		/// A single bit, 1&lt;&lt;index; the character passes it back to Finish to free its entry.
		/// </summary>
		public int useFlag;
		public RouteParam param;
	}

	/// <summary>
	/// Offsets relative to the book before turn correction; entry i owns bit 1&lt;&lt;i of m_Used.
	/// </summary>
	public  Vector3[]      entryPoints;       // 入口.
	public  Vector3[]      actionPoints;      // アクションポイント.
	/// <summary>
	/// Searched linearly by GetRouteParam, so the first matching entry wins.
	/// </summary>
	public  RouteParam[]   routeParam;        // 各ルートプレハブ.

	/// <summary>
	/// One object per SEASON in enum order; Awake collects each one's descendant sprites for
	/// fading, and SetPageActive toggles them.
	/// </summary>
	public  GameObject[]   seasonObjs;        // シーズンによるオブジェ.

	public  ParticleEmitter    smokeParticle; // モクモク.
	public  ParticleEmitter    boxParticle;   // 箱.

	public RyuguCastle ryuguCastleCover;
	public RyuguCastle ryuguCastleStart;

	/// <summary>
	/// Seconds of smoke in CHANGE0; also the countdown used in END.
	/// </summary>
	public  float          smokeParticleTime; // 切り替わり時のエフェクトの切り替わりタイミング.
	/// <summary>
	/// Copied to m_WaitTimeMax in CHANGE1, so it is the full length of the CHANGE2 page-change
	/// phase.
	/// </summary>
	public  float          smokeParticleTimeMax; // 切り替わり時のエフェクトの切り替わりタイミング.
	/// <summary>
	/// Seconds of the cross-fade within CHANGE2; with 1 here and 2 above, the fade ends at 1 s and
	/// the new page holds until 2 s.
	/// </summary>
	public  float          seasonAlphaTime;   // シーズン切り替わりにかかる時間.

	public Transform beachTurtleTrans;
	public Transform beachTurtleFrontTrans;
	/// <summary>
	/// Added, after turn correction, to the turtle's local position by GetBeachTurtlePosition.
	/// </summary>
	public Vector3 beachTurtlePos;
	public Vector3 beachTurtleFrontPos;
	public Transform seaTurtleTrans;

	// 各シーズンのスプライト.
	private List<exSprite>[] m_SeasonSpriteList = new List<exSprite>[(int)SEASON.NUM];
	/// <summary>
	/// Only cleared in the shown code.
	/// </summary>
	private List<exSpriteAnimation> m_SmokeList = new List<exSpriteAnimation>();
	/// <summary>
	/// Characters to notify; filled by IsUsable and emptied by Finish and Clear.
	/// </summary>
	private List<Character> m_CharaList = new List<Character>();

	/// <summary>
	/// ステート.
	/// </summary>
	STATE               m_State;
	/// <summary>
	/// Current page; ChangePage updates it last, after the old page has been recorded.
	/// </summary>
	SEASON              m_Season;
	SEASON              m_OldSeason;
	/// <summary>
	/// Bitmask of occupied entries; for example, 0b101 means entries 0 and 2 are taken.
	/// </summary>
	int                 m_Used;         // 入場口.
	/// <summary>
	/// Last mask seen in WAIT or IN; any change from it restarts the wait timer.
	/// </summary>
	int                 m_PrevUsed;     // 入場口.
	float               m_WaitTime;     // 待ち時間.
	float               m_WaitTimeMax;     // 待ち時間.
	// シーズンごとのスプライトリスト.
	List<exSprite>      m_NowSeasonList;
	List<exSprite>      m_OldSeasonList;
	/// <summary>
	/// Outstanding acknowledgements: raised once per admission and once per notified character,
	/// never dropped below zero, and WAIT, IN and OUT only move on when it is zero or less.
	/// </summary>
	int                 m_LockRefCount; // ギミックを起動するタイミング.
	float               m_SmokeTime;    // スモークエフェクトのタイマー.
	/// <summary>
	/// True from the page turn until CHANGE2 finishes on a non-cover page; read through
	/// IsEffectWaitFlag.
	/// </summary>
	bool                m_EffectWaitFlag; // エフェクト中フラグ.
	/// <summary>
	/// Five slots, matching SEASON.NUM; SeasonParticleActive and Clear skip any slot that is null.
	/// </summary>
	List<ParticleEmitter>[] m_SeasonParticleList = new List<ParticleEmitter>[5];    // シーズンごとのパーティクル.
	/// <summary>
	/// Rest positions captured in Awake, before the first Clear, which writes them back.
	/// </summary>
	Vector3 m_BeachTurtlePos = Vector3.zero;
	Vector3 m_BeachTurtleFrontPos = Vector3.zero;
	Vector3 m_SeaTurtlePos = Vector3.zero;

	/// <summary>
	/// クリア.
	/// </summary>
	private void Clear()
	{
		// Puts everything back to an idle closed cover: stops music and resets the timers, masks
		// and lock count. It empties both lists, stops the particles, resets both castle models
		// and moves the turtles home.
		this.StopBGM();

		/// 状態リセット.
		m_State         = STATE.READY;
		m_Season        = SEASON.COVER;
		m_OldSeason     = SEASON.NUM;
		m_Used          = 0;
		m_PrevUsed      = 0;
		m_WaitTime      = 0.0f;
		m_WaitTimeMax   = 0.0f;
		m_NowSeasonList = null;
		m_OldSeasonList = null;
		m_LockRefCount  = 0;
		m_SmokeTime     = 0.0f;
		m_EffectWaitFlag = false;
		m_SmokeList.Clear();
		m_CharaList.Clear();

		if(smokeParticle != null) {
			smokeParticle.ClearParticles();
			smokeParticle.emit = false;
		}

		if(boxParticle != null) {
			boxParticle.ClearParticles();
		}

		if(ryuguCastleCover != null) {
			ryuguCastleCover.CoverInit();
		}

		if(ryuguCastleStart != null) {
			ryuguCastleStart.StartInit();
		}

		// Restores the turtle's scale and captured position; when turned, x is mirrored, so a
		// stored x of 1.5 becomes -1.5.
		if(beachTurtleTrans != null) {
			beachTurtleTrans.localPosition = m_BeachTurtlePos;
			beachTurtleTrans.localScale = Vector3.one;
			if(this.IsTurned() == true) {
				Vector3 pos = beachTurtleTrans.localPosition;
				pos.x = -m_BeachTurtlePos.x;
				beachTurtleTrans.localPosition = pos;
			}
		}

		if(beachTurtleFrontTrans != null) {
			beachTurtleFrontTrans.localPosition = m_BeachTurtleFrontPos;
			beachTurtleFrontTrans.localScale = Vector3.one;
			if(this.IsTurned() == true) {
				Vector3 pos = beachTurtleFrontTrans.localPosition;
				pos.x = -m_BeachTurtleFrontPos.x;
				beachTurtleFrontTrans.localPosition = pos;
			}
		}

		if(seaTurtleTrans != null) {
			seaTurtleTrans.localPosition = m_SeaTurtlePos;
			seaTurtleTrans.localScale = Vector3.one;
			if(this.IsTurned() == true) {
				Vector3 pos = seaTurtleTrans.localPosition;
				pos.x = -m_SeaTurtlePos.x;
				seaTurtleTrans.localPosition = pos;
			}
		}

		// 全オブジェを非アクティブ.
		for(int i = 0; i < (int)SEASON.NUM; i++) {
			// Deactivating every page also stops that page's particles through SetPageActive.
			this.SetPageActive(false, (SEASON)i);
		}

		// パーティクルをおさえておく.
		for(int i = 0; i < m_SeasonParticleList.Length; i++) {
			// Stops emission in every filled slot, including slots that no page deactivation
			// reaches.
			if(m_SeasonParticleList[i] != null) {
				foreach(ParticleEmitter em in m_SeasonParticleList[i]) {
					em.emit = false;
				}
			}
		}

		// The cover is reactivated after all pages are turned off; only BEACH1 and BEACH2 trigger
		// extra setup on activation, so this does none.
		this.SetPageActive(true, SEASON.COVER);

		// A cross-fade cut short can leave the cover partly transparent, so its sprites are forced
		// fully opaque.
		m_NowSeasonList = m_SeasonSpriteList[(int)m_Season];
		this.SetSeasonAlpha(m_NowSeasonList, 1.0f);
	}

	/// <summary>
	/// エフェクト中フラグチェック.
	/// </summary>
	/// <returns></returns>
	public bool IsEffectWaitFlag()
	{
		return m_EffectWaitFlag;
	}

	/// <summary>
	/// 箱のエフェクトを出す.
	/// </summary>
	public void PlayBoxParticle()
	{
		// Plays the box sound effect, then emits a single burst rather than turning continuous
		// emission on.
		EL_Singleton<SoundManager>.GetInstance().Play(SoundManager.SE.RYUGUBOOK_BOX, -1);

		if(boxParticle != null) {
			boxParticle.Emit();
		}
	}

	/// <summary>
	/// Before turning a page's emitters on or off, the signs of their animator vectors are set from
	/// IsTurned so the particles drift mirrored. For example, force.x of 0.3 becomes -0.3 unturned
	/// and +0.3 turned. Abs makes repeat calls give the same result.
	/// </summary>
	private void SeasonParticleActive(SEASON season, bool act)
	{
		// パーティクル.
		if(m_SeasonParticleList[(int)season] != null) {
			foreach(ParticleEmitter pe in m_SeasonParticleList[(int)season]) {
				ParticleAnimator pa = pe.GetComponent<ParticleAnimator>();
				if(pa != null) {
					// 回転軸.
					Vector3 vec = pa.worldRotationAxis;
					if(this.IsTurned() == true) {
						vec.z = -Mathf.Abs(vec.z);
					} else {
						vec.z = Mathf.Abs(vec.z);
					}
					pa.worldRotationAxis = vec;
					// 回転力YX.
					vec = pa.rndForce;
					if(this.IsTurned() == true) {
						vec.x = -Mathf.Abs(vec.x);
					}else {
						vec.x = Mathf.Abs(vec.x);
					}
					pa.rndForce = vec;
					// 風の力.
					vec = pa.force;
					if(this.IsTurned() == true) {
						vec.x = Mathf.Abs(vec.x);
					}else {
						vec.x = -Mathf.Abs(vec.x);
					}
					pa.force = vec;
				}
				pe.emit = act;
			}
		}
	}

	/// <summary>
	/// ルートの取得.
	/// </summary>
	/// <param name="type"></param>
	/// <returns></returns>
	public RouteParam GetRouteParam(ActionType type, int index = -1)
	{
		// Linear search; for WAIT the index must also match, while other types return their first
		// match whatever the index. Returns null if nothing matches.
		for(int i = 0; i < this.routeParam.Length; i++) {
			if(this.routeParam[i].type == type) {
				if(type == ActionType.WAIT) {
					if(this.routeParam[i].index == index) {
						return this.routeParam[i];
					}
				}else {
					return this.routeParam[i];
				}
			}
		}

		return null;
	}

	/// <summary>
	/// エントリーポイントのチェンジのため.
	/// </summary>
	/// <returns></returns>
	public override Vector3[] GetEntryPoints()
	{
		// Applies the same RevisionTurn correction that IsUsable uses before its distance test.
		return this.RevisionTurn(this.entryPoints);
	}

	/// <summary>
	/// 初期化.
	/// </summary>
	protected override void Awake()
	{
		// The base setup runs first; turtle positions must be captured before Clear, which moves
		// the turtles back to them.
		base.Awake();


		if(beachTurtleTrans != null) {
			m_BeachTurtlePos = beachTurtleTrans.localPosition;
		}

		if(beachTurtleFrontTrans != null) {
			m_BeachTurtleFrontPos = beachTurtleFrontTrans.localPosition;
		}

		if(seaTurtleTrans != null) {
			m_SeaTurtlePos = seaTurtleTrans.localPosition;
		}

		// ギミックのスプライトリストの作成 + 非アクティブ化.
		for(int i = 0; i < seasonObjs.Length; i++) {
			// A slot is filled for each seasonObjs entry; the list holds descendant sprites only,
			// since GetSprite does not check the root.
			m_SeasonSpriteList[i] = new List<exSprite>();
			List<exSprite> col = new List<exSprite>();
			this.GetSprite(col, seasonObjs[i].transform);
			if(col != null) {
				for(int j = 0; j < col.Count; j++) {
					m_SeasonSpriteList[i].Add(col[j]);
				}
			}

			// 初期だけ表紙以外は非アクティブ.
			if(i == 0) {
				// Only the cover starts active; Clear then applies the full page reset.
				seasonObjs[i].SetActive(true);
			}else {
				seasonObjs[i].SetActive(false);
			}
		}

		// Clear also sets the cover sprites to full alpha and enters READY.
		this.Clear();
	}

	/// <summary>
	/// Walks the hierarchy depth-first, appending each descendant's exSprite to the list in child
	/// order.
	/// </summary>
	private void GetSprite(List<exSprite> list, Transform trans)
	{
		Transform childTrans = null;
		exSprite sprite = null;
		for(int i = 0; i < trans.childCount; i++) {
			childTrans = trans.GetChild(i);
			if(childTrans != null) {
				sprite = childTrans.GetComponent<exSprite>();
			}

			if(sprite != null) {
				list.Add(sprite);
			}

			this.GetSprite(list, childTrans);
		}
	}

	/// <summary>
	/// シーズンのページのアクティブ変更.
	/// </summary>
	public void SetPageActive(bool act, SEASON season)
	{
		// A season with no matching object is silently ignored.
		if(seasonObjs.Length <= (int)season) {
			return;
		}

		// Beach pages are reset before they become visible: BEACH1's opening starts with its
		// turtle, and BEACH2's box starts closed.
		if(act == true) {
			if(season == SEASON.BEACH1) {
				this.Beach1OpeningInit(true);
			}
			if(season == SEASON.BEACH2) {
				this.Beach2BoxOpen(false);
			}
		} 

		seasonObjs[(int)season].SetActive(act);
		// The page's particles follow its active state, with their direction fixed for the current
		// turn.
		this.SeasonParticleActive(season, act);
	}

	public void Beach1OpeningInit(bool turtle)
	{
		// Each beach helper does nothing when the page has no RyuguBeach component.
		RyuguBeach beach = seasonObjs[(int)SEASON.BEACH1].GetComponent<RyuguBeach>();
		if(beach != null) {
			beach.OpeningInit(turtle);
		}
	}

	public void Beach2BoxOpen(bool open)
	{
		RyuguBeach beach = seasonObjs[(int)SEASON.BEACH2].GetComponent<RyuguBeach>();
		if(beach != null) {
			beach.EndingInit(open);
		}
	}

	public void Beach2ActiveHige(bool act)
	{
		RyuguBeach beach = seasonObjs[(int)SEASON.BEACH2].GetComponent<RyuguBeach>();
		if(beach != null) {
			beach.SetHigeAct(act);
		}
	}

	/// <summary>
	/// シーズンスプライトのアルファ
	/// </summary>
	/// <param name="list"></param>
	/// <param name="alpha"></param>
	private void SetSeasonAlpha(List<exSprite> list, float alpha)
	{
		// A null list is a no-op. Alpha is clamped to 0..1, and only each sprite's alpha channel
		// changes, keeping its RGB.
		if(list == null) {
			return;
		}
		
		Color col = Color.white;

		if(alpha > 1.0f) {
			alpha = 1.0f;
		}

		if(alpha < 0.0f) {
			alpha = 0.0f;
		}

		// 指定したページスプライトのアルファ適応.
		for(int i = 0; i < list.Count; i++) {
			col = list[i].color;
			col.a = alpha;
			list[i].color = col;
		}
	}
	
	/// <summary>
	/// ページ切り替え.
	/// </summary>
	/// <param name="season"></param>
	public void ChangePage(SEASON season)
	{
		// 今のページを不透明に.
		SetSeasonAlpha(m_NowSeasonList, 1.0f);

		// 古いページへ切り替え.
		m_OldSeason = m_Season;
		// Records the outgoing page so CHANGE2 can fade it out and then deactivate it.
		m_OldSeasonList = m_SeasonSpriteList[(int)m_Season];

		// 新しいページへ切り替え.
		m_NowSeasonList = m_SeasonSpriteList[(int)season];
		// The incoming page is activated but set transparent, so both pages are visible during the
		// fade; for example, COVER to BEACH1 leaves COVER opaque and BEACH1 at 0.
		this.SetPageActive(true, season);

		// 新しいページを透明に.
		SetSeasonAlpha(m_NowSeasonList, 0.0f);

		// カレントページへ代入.
		m_Season = season;
	}

	/// <summary>
	/// 座標変更時の処理.
	/// </summary>
	protected override void OnChangePosition()
	{
		// Any move resets the whole run, including characters mid-ride.
		this.Clear();
	}

	/// <summary>
	/// 反転時の処理.
	/// </summary>
	protected override void OnChangeTurn()
	{
		this.Clear();
	}

	/// <summary>
	/// 終了.
	/// </summary>
	/// <param name="chara"></param>
	/// <param name="index"></param>
	public void Finish(int useFlag, Character chara, int index) 
	{
		// Clears only the caller's bit; for example, 0b101 with a useFlag of 0b100 leaves 0b001.
		// The lock count is left alone.
		m_Used &= ~useFlag;
		if(m_CharaList.Contains(chara) == true) {
			m_CharaList.Remove(chara);
		}
	}

	/// <summary>
	/// 状態かどうかチェック.
	/// </summary>
	/// <param name="check"></param>
	/// <returns></returns>
	public bool IsState(STATE check)
	{
		if(m_State == check) {
			return true;
		}
		return false;
	}

	/// <summary>
	/// 使用できるかどうか.
	/// </summary>
	/// <param name="chara"></param>
	/// <returns></returns>
	protected override DecopartsManager.Param IsUsable(Character chara)
	{
		// 待機状態以外は使えない.
		if (!this.IsState(STATE.WAIT)) {
			// Admission is closed while a run is in progress.
			return null;
		}

		// The character's offset from the book in the shared parent's local space, compared with
		// turn-corrected entry offsets.
		Vector3 pos = chara.transform.localPosition - this.transform.localPosition;

		for(int i = 0; i < entryPoints.Length; i++) {
			int index = i;
			Vector3 entryPos = this.RevisionTurn(entryPoints[index]);

			// Entries already holding a character are skipped, so each entry takes one character.
			int useFlag = 1<<index;
			if((useFlag&m_Used) == 0) {
				Vector3 diff = entryPos - pos;
				// 11 is a squared distance in x and y, so the radius is about 3.32 units. A free
				// entry that is too far away is skipped, so later entries are still tried.
				if(new Vector2(diff.x, diff.y).sqrMagnitude > 11.0f) {
					continue;
				}

				// The entry is claimed before returning, so a second caller in the same frame
				// tries the next entry.
				m_Used |= useFlag;

				RoutineParam param = new RoutineParam();
				param.season     = SEASON.COVER;
				param.index      = index;
				param.useFlag    = useFlag;
				param.entryPoint = this.TransformPoint(entryPoints[index]);
				param.actionType = ActionType.WAIT;
				// WAIT routes are chosen per entry index.
				param.param      = this.GetRouteParam(param.actionType, index);

				// 管理リストへ追加.
				if(m_CharaList.Contains(chara) == false) {
					m_CharaList.Add(chara);
				}

				// ギミック起動チェックのためにカウント増加.
				this.AddLockRefCount();

				return CreateParam(CharacterState.Decoparts_RyuguBook, param);
			}
		}
		
		return null;
	}
	
	public void AddLockRefCount()
	{
		m_LockRefCount++;
	}

	public void DecLockRefCount()
	{
		// Extra decrements stop at zero instead of going negative.
		if(m_LockRefCount > 0) {
			m_LockRefCount--;
		}
	}

	/// <summary>
	/// タップイベント.
	/// </summary>
	public override void TapAction()
	{
		base.TapAction();
	}

	/// <summary>
	/// 更新.
	/// </summary>
	protected override void Update()
	{
		base.Update ();

		// 固定されているかどうかのチェック.
		if(!this.objManager.IsFixed()) {
			// While the object is not fixed, the book is reset on every frame and no state runs.
			this.Clear();
			return;
		}

		switch(m_State) {
			case STATE.READY   : this.ExecStateReady(); break;   // 初期化.
			case STATE.WAIT    : this.ExecStateWait(); break;    // スタンダードwait.
			case STATE.IN      : this.ExecStateIn(); break;      // キャラの中に入ってくる.
			case STATE.OUT     : this.ExecStateOut(); break;     // キャラが入った後状態.
			case STATE.CHANGE0 : this.ExecStateChange0(); break; // モクモクしてる数秒.
			case STATE.CHANGE1 : this.ExecStateChange1(); break; // モクモクの後のページめくり.
			case STATE.CHANGE2 : this.ExecStateChange2(); break; // ページめくり中.
			case STATE.END      : this.ExecStateEnd(); break;    // 超常現象.
		}
	}

	private void ExecStateReady()
	{
		this.m_State = STATE.WAIT;
	}

	private void ExecStateWait()
	{
		// 何かしら入っている.
		if(m_Used != 0) {
			// 今回が初めての場合は入場時間をリセット.
			if(m_PrevUsed != m_Used) {
				// A new arrival or departure restarts the four-second countdown.
				m_WaitTime = 0.0f;
			}
			m_PrevUsed = m_Used;

			m_WaitTime += Time.deltaTime;

			// Builds the all-entries mask; for three entries, 0b111 = 7, so a full book starts at
			// once.
			int check = 0;
			for(int i = 0; i < entryPoints.Length; i++) {
				check |= 1<<(i&31);
			}

			// 誰かが入って動的ギミックを起動させるかどうかのチェック.
			if((m_WaitTime >= 4.0f || m_Used == check) && m_LockRefCount <= 0) {
				
				this.PlayBGM(true);
				
				// Tells every rider, with NUM as the action, that the run begins on the cover.
				this.ChangePrivateState(ActionType.NUM, SEASON.COVER);
				m_WaitTime = 0.0f;
				m_State = STATE.IN;
			}
		}
	}

	/// <summary>
	/// 入場最初のwait.
	/// </summary>
	private void ExecStateIn()
	{
		if(m_Used != 0) {
			// 今回が初めての場合は入場時間をリセット.
			if(m_PrevUsed != m_Used) {
				m_WaitTime = 0.0f;
			}
			m_PrevUsed = m_Used;

			m_WaitTime += Time.deltaTime;

			// 誰かが入って動的ギミックを起動させるかどうかのチェック.
			if(m_WaitTime >= 4.0f && m_LockRefCount <= 0) {
				// 浜辺2以外は一度退場.
				if(m_Season != SEASON.BEACH2) {
					// Characters on BEACH2 get EXIT rather than OUT, since the cycle ends after
					// that page.
					this.ChangePrivateState(ActionType.OUT);
				}else {
					this.ChangePrivateState(ActionType.EXIT);
				}
				m_WaitTime = 0.0f;
				m_State = STATE.OUT;
			}
		}else {
			// Nobody is using the book any more, so reset to READY.
			this.Clear();
		}
	}

	/// <summary>
	/// 退場.
	/// </summary>
	private void ExecStateOut()
	{
		// 下にさがってる状態.
		if(m_LockRefCount <= 0) {
			// Waits in OUT until every rider has acknowledged, then starts the smoke for
			// smokeParticleTime seconds.
			m_WaitTime = 0.0f;

			// もくもくエフェクトと音.
			EL_Singleton<SoundManager>.GetInstance().Play(SoundManager.SE.RYUGUBOOK_SOUP, -1);
			if(smokeParticle != null) {
				smokeParticle.emit = true;
			}
			m_SmokeTime = smokeParticleTime;

			m_State = STATE.CHANGE0;
		}
	}

	/// <summary>
	/// もくもく時間.
	/// </summary>
	private void ExecStateChange0()
	{
		// もくもくしてる時間をカウント.
		m_SmokeTime -= Time.deltaTime;
		// Once the smoke time runs out, emission stops and the page turn happens on the next
		// frame.
		if(m_SmokeTime < 0.0f) {
			m_SmokeTime = 0.0f;
		
			// もくもく切る.
			if(smokeParticle != null) {
				smokeParticle.emit = false;
			}

			m_State = STATE.CHANGE1;
		}
	}

	/// <summary>
	/// ページ切り替え.
	/// </summary>
	private void ExecStateChange1()
	{
		// 次のページ.
		SEASON season = m_Season + 1;
		// Wraps after the last page: BEACH2 + 1 is NUM, which becomes COVER.
		if(season >= SEASON.NUM) {
			season = SEASON.COVER;
		}
		this.ChangePage(season);

		// 各キャラに通知.
		this.ChangePrivateState(ActionType.NUM, season);

		m_EffectWaitFlag = true;
		m_WaitTimeMax = smokeParticleTimeMax;

		m_State = STATE.CHANGE2;
	}

	/// <summary>
	/// ページ切り替え演出中.
	/// </summary>
	private void ExecStateChange2()
	{
		// m_WaitTime carries over from OUT, which set it to 0. With a max of 2 and a fade time of
		// 1, at 0.5 s both pages sit at 0.5 alpha; from 1 s the new page is opaque; at 2 s the
		// phase ends.
		m_WaitTime += Time.deltaTime;
		if(m_WaitTime >= m_WaitTimeMax) {
			m_WaitTime = m_WaitTimeMax;
		}

		float a = m_WaitTime;

		if(a > seasonAlphaTime) {
			a = seasonAlphaTime;
		}

		a /= seasonAlphaTime;
	
		// 古いページのアルファ.
		this.SetSeasonAlpha(m_OldSeasonList, 1.0f - a);

		// 新しいページのアルファ.
		this.SetSeasonAlpha(m_NowSeasonList, a);

		// フィニッシュ.
		if(m_WaitTime >= m_WaitTimeMax) {
			// ここで古いのを非アクティブ.
			this.SetPageActive(false, m_OldSeason);

			// Any page other than the cover goes back to IN; landing on the cover sends END to the
			// riders and restarts the smoke countdown.
			if(m_Season != SEASON.COVER) {
				m_EffectWaitFlag = false;
				// 入場.
				m_State = STATE.IN;
				m_WaitTime = 0;
			}else {
				// 超常現象.
				this.ChangePrivateState(ActionType.END);
				m_SmokeTime = smokeParticleTime;
				m_State = STATE.END;
			}
		}
	}

	private void ExecStateEnd()
	{
		// After the countdown, the book resets as soon as no entry is occupied; until then it
		// stays in END.
		m_SmokeTime -= Time.deltaTime;
		if(m_SmokeTime < 0.0f) {
			if(m_Used == 0) {
				this.Clear();
			}
		}
	}

	/// <summary>
	/// 各キャラに通知.
	/// </summary>
	/// <param name="type"></param>
	private void ChangePrivateState(ActionType type, SEASON season = SEASON.NUM)
	{
		// Only characters whose current state is the book's state are notified, and each one
		// notified adds a lock.
		CharacterState_Decoparts_RyuguBook state = null;
		for(int i = 0; i < m_CharaList.Count; i++) {
			state = m_CharaList[i].CurrentState as CharacterState_Decoparts_RyuguBook;
			if(state != null) {
				this.AddLockRefCount();
				state.ChangePrivateState(type, season);
			}
		}
	}

	/// <summary>
	/// 浜辺1のカメのアニメ開始.
	/// </summary>
	public void BeachTurtlePlayAnim()
	{
		// Plays the default clip, if the turtle has an Animation component.
		if(beachTurtleTrans != null) {
			Animation anim = beachTurtleTrans.GetComponent<Animation>();
			if(anim != null) {
				anim.Play();
			}
		}
	}

	/// <summary>
	/// ビーチのタートルの座標.
	/// </summary>
	/// <returns></returns>
	public Vector3 GetBeachTurtlePosition()
	{
		// Returns the turtle's local position plus its turn-corrected offset, or zero when no
		// turtle is assigned.
		if(beachTurtleTrans != null) {
			return beachTurtleTrans.localPosition + this.RevisionTurn(beachTurtlePos);
		}
		return Vector3.zero;
	}

	/// <summary>
	/// 浜辺1の手前にあるカメの座標.
	/// </summary>
	/// <returns></returns>
	public Vector3 GetBeachTurtleFrontPosition()
	{
		if(beachTurtleFrontTrans != null) {
			return beachTurtleFrontTrans.localPosition + this.RevisionTurn(beachTurtleFrontPos);
		}
		return Vector3.zero;
	}

	/// <summary>
	/// 浜辺1のカメの座標.
	/// </summary>
	public void SetBeach1TurtlePos(Vector3 pos)
	{
		if(beachTurtleFrontTrans != null) {
			// The inverse of GetBeachTurtleFrontPosition, so a later get returns pos.
			beachTurtleFrontTrans.localPosition = pos - this.RevisionTurn(beachTurtleFrontPos);
		}
	}

	/// <summary>
	/// 海底のカメの座標.
	/// </summary>
	/// <returns></returns>
	public Vector3 GetSeaTurtlePosition()
	{
		if(seaTurtleTrans != null) {
			// Returned raw, with no offset or turn correction, unlike the beach turtles.
			return seaTurtleTrans.localPosition;
		}
		return Vector3.zero;
	}
	
	/// <summary>
	/// 海底のカメの座標.
	/// </summary>
	public void SetSeaTurtlePos(Vector3 pos)
	{
		if(seaTurtleTrans != null) {
			seaTurtleTrans.localPosition = pos;
		}
	}
}
