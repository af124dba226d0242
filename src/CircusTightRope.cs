/*
 * Runs a circus tightrope decoration that several characters can join at once, one per entry
 * point. IsUsable claims a free entry point near a character by setting its bit in a use mask. It
 * then clones that point's RoutineParam template, fills in positions turned to the object's
 * facing, and returns it through CreateParam. Callers drive the act through HasRoute, SetRope,
 * CycleAnime and VisibleBar. CanReadyCycleRoute, GetStateCycleStart and GetAllEndedRoute read the
 * shared HasRoute list to coordinate the group, and Finish or KillPlay return ropes, pulley
 * sprites, bar and timers to their start.
 */
using UnityEngine;
using System.Collections.Generic;

using System;

public class CircusTightRope : DecopartsManager {

	public enum CharacterType {
		ACTOR,
		WAITVISITOR,
		END,
	}

	public enum ActionType {
		RUN,
		JUMP,
		CYCLE,
		ACTION,
	}

	public enum ActionState {
		ROUTE,
		CYCLESTART,
		CYCLEMOVE,
		CYCLESTOP,
		CYCLEEND,
		VISITOR,
	}

	public Vector3 SitdownOffset;
	public Vector3 CycleOffset;
	/// <summary>
	/// Templates by entry point index; IsUsable works on a clone. It reads m_EntryPoints,
	/// m_TumblePoints, m_VisitPoints and m_Ctype at the same index, so every one of these arrays
	/// needs an entry for each entry point.
	/// </summary>
	public RoutineParam[] m_param;

	public CharacterState changeState = CharacterState.Decoparts_CircusTightRope;
	public bool Playing { get; set; } 			//	サーカス綱渡りの状態を監視する
	public Character ActorChara { get; set; } 	//	Actor情報
	public Vector3 BaseOffset = new Vector3(0f, 0f, 0.012f);

	public float jumpSpeed = 7.2f; 			//	サーカス綱渡り全体の移動速度
	public float waitTimeOnTop = 0.5f; 		//	綱渡りの一番上で止まる時間
	public float minPlayTime = 10f;
	public float maxPlayTime = 20f;
	public float tumblePercent = 20f;

	public string AnimeName = "CIRCUSTIGHTROPE_CYCLE";

	[SerializeField] private Vector3[] m_EntryPoints;
	[SerializeField] private Vector3[] m_TumblePoints;
	[SerializeField] private Vector3[] m_VisitPoints;
	[SerializeField] private CharacterType[] m_Ctype;

	[SerializeField] private exSpriteAnimation m_Anime;
	[SerializeField] private exSprite[] m_CycleList;
	[SerializeField] private GameObject[] m_RopeList;
	[SerializeField] private GameObject m_Bar;

	[SerializeField] private float m_PlayingTime;

	/// <summary>
	/// When false, one claimed entry point makes the whole object busy; when true, each entry point
	/// is busy on its own, and the object is fully busy only once every bit in used is set.
	/// </summary>
	[SerializeField] private bool simultaneousUse;

	[SerializeField] private bool enableBaseRoute;
	[SerializeField] private bool enableRouteEdit;
	[SerializeField] private bool enableCycleEdit;
	[SerializeField] private bool enableSlideEdit;

	/// <summary>
	/// Assigned by reference as cyclePoints to each ACTOR param, so all actors and this object
	/// share one array.
	/// </summary>
	public Vector3[] cycleRoute = new Vector3[5] {
		new Vector3(-0.85f, 3.6f, -0.02f), 	//	滑車のルーティン移動
		new Vector3(-0.85f, 3.6f, -0.02f),
		new Vector3(-0.85f, 3.6f, -0.02f),
		new Vector3(-0.85f, 3.6f, -0.02f),
		new Vector3(-0.85f, 3.6f, -0.02f)
	};
	[SerializeField] public Vector3 CycleInitPosition = new Vector3(-1.2f, 4.8f, -0.04f);

	[SerializeField] private float minTumbleTime = 2f;
	[SerializeField] private float maxTumbleTime = 8f;

	[SerializeField] private float waitTime = 10f;
	[SerializeField] private int maxCharacterCount = 3;

	[System.Serializable]
	public class Route : System.ICloneable {
		public ActionType type;		//	ルートの移動状態
		public Vector3 point;		//	経由地点
		public float cycleSpeed = 2f;
		public float runningSpeed = 1f;
		public bool IsSetFront;

		public bool end;			//	強制終了
		public bool canTihgtRope;
		public bool canTumble;
		public bool cycleTurn;		//	滑車を逆回転させるか
		public bool barHidden;		//	Barを不可視にするか
		public bool ropeReset;		//	縄を再設定するか

		public object Clone() {
			return base.MemberwiseClone();
		}
	}

	[System.Serializable]
	public class RoutineParam : System.ICloneable {
		public CharacterType Ctype;
		public ActionState State;
		public Route[] routes;
		public Route[] slides;			//	滑車で登る時のルート情報
		public Vector3[] cyclePoints;	//	滑車がルーティン移動に変更した際の情報

		public Vector3 entryPoint;
		public Vector3 tumblePoint;
		public Vector3 visitPoint;

		public int index;
		public int useFlag;
		public bool ready;

		private static Route[] RoutesClone(Route[] routes) {
			var clone = new Route[routes.Length];
			for (int i = 0; i < clone.Length; ++i) {
				clone[i] = (Route)routes[i].Clone();
			}

			return clone;
		}

		/// <summary>
		/// MemberwiseClone alone would share the routes and slides arrays with the template, and
		/// IsUsable rewrites their points in place, so each Route is copied to keep the template
		/// untouched. cyclePoints stays shared, and routes and slides must not be null because
		/// RoutesClone reads their Length.
		/// </summary>
		public object Clone() {
			var copy = (RoutineParam)MemberwiseClone();
			copy.routes = RoutesClone(routes);
			copy.slides = RoutesClone(slides);
			return copy;
		}
	}

	private Color transparent = new Color(1f, 1f, 1f, 0f);
	private float limitTime;
	/// <summary>
	/// Bit mask of claimed entry points: bit i set means entry point i is taken, e.g. points 0 and
	/// 2 taken gives 0b101 = 5.
	/// </summary>
	private int used;

	[SerializeField] private List<RoutineParam> m_HasRoute;

	public float PlayingTime {
		get { return m_PlayingTime; }
	}

	///<sump>持っているRouteList</sump>
	public List<RoutineParam> HasRoute {
		get { return m_HasRoute; }
	}

	public Transform CycleTransform {
		get { return m_CycleList[0].transform; }
	}

	public int MaxCharacterCount {
		get { return maxCharacterCount; }
	}

	public exSprite[] CycleList {
		get { return m_CycleList; }
	}

	///<sump>持っているRouteリストに追加する</sump>
	public void AddHasRoute(RoutineParam pRoute) {
		m_HasRoute.Add(pRoute);
	}

	///<sump>滑車の移動開始が可能かを取得</sump>
	public bool CanReadyCycleRoute() {
		if(m_HasRoute.Count != maxCharacterCount) {
			return _GetLimitTimer();
		}

		limitTime = 0f;

		for(int i = 0; i < m_HasRoute.Count; i++) {
			if (m_HasRoute[i] == null) {
				return false;
			}

			if (m_HasRoute[i].ready) {
				return true;
			}
		}

		// 最大キャラ数になった && 滑車の移動開始が出来るキャラがいない時
		return false;
	}

	///<sump>制限時間が過ぎたか</sump>
	private bool _GetLimitTimer() {
		while(limitTime < waitTime) {
			limitTime += Time.deltaTime;
			return false;
		}

		return true;
	}

	///<sump>Route完全終了の取得</sump>
	public bool GetAllEndedRoute() {
		var count = 0;
		for(int i = 0; i < m_HasRoute.Count; i++) {
			if (m_HasRoute[i].State == ActionState.CYCLEEND || m_HasRoute[i].State == ActionState.VISITOR) {
				count++;
			}
		}

		if (count == m_HasRoute.Count) {
			return true;
		}

		return false;
	}

	///<sump>滑車から始まるがどうかを取得</sump>
	public bool GetStateCycleStart() {
		var count = 0;
		for(int i = 0; i < m_HasRoute.Count; i++) {
			if(m_HasRoute[i].State == ActionState.CYCLEMOVE || m_HasRoute[i].State == ActionState.VISITOR) {
				count++;
			}
		}

		if(count == m_HasRoute.Count) {
			return true;
		}

		return false;
	}

	///<sump>ActorCharaを削除する</sump>
	public void SetNull() {
		ActorChara = null;
	}

	///<sump>Barの表示非表示</sump>
	public void VisibleBar(bool visible) {
		m_Bar.SetActive(visible);
	}

	///<sump>滑車の回転アニメーション</sump>
	public void PlayCycleAnime() {
		if (GetAnimeComponent != null) {
		}
	}

	public Animation GetAnimeComponent;

	public override Vector3[] GetEntryPoints() {
		return RevisionTurn(m_EntryPoints);
	}

	public override bool IsBusy() {
		return used != 0;
	}

	public override bool IsAllBusy() {
		// Example with three entry points and simultaneousUse on: the full mask is (1 << 3) - 1 =
		// 7, so used must be 0b111. Playing blocks new users in either mode.
		return Playing || (!simultaneousUse && used != 0 || simultaneousUse && used == (1 << m_EntryPoints.Length) - 1);
	}

	public override bool IsPlayingAnimation() {
		return simultaneousUse ? IsAllBusy() : IsBusy();
	}

	public override bool IsBusyByEntryPoint(int entryPointIndex) {
		return simultaneousUse ? (1 << entryPointIndex & used) != 0 : used != 0;
	}

	/// <summary>
	/// Releases the caller's bit and resets rope, timer, pulley animation and bar. Only the entry
	/// point 0 caller also clears Playing and HasRoute, so the act as a whole ends when that
	/// character finishes.
	/// </summary>
	public void Finish(int pFlag, int pIndex) {
		used &= ~pFlag;
		_InitRope();
		limitTime = 0f;
		CycleAnime(false);
		VisibleBar(false);

		if (pIndex == 0) {
			Playing = false;
			m_HasRoute.Clear();
		}
	}

	protected override void Awake() {
		base.Awake();
		used = 0;
		Playing = false;
		limitTime = 0f;
		VisibleBar(Playing);
		m_HasRoute = new List<RoutineParam>();
	}

	///<sump>再生中のLoopを止める</sump>
	public void KillPlay() {
		CycleAnime(false);
		_InitRope();
		_InitCycleList();

		Playing = false;
		limitTime = 0f;

		m_HasRoute.Clear();
	}

	///<sump>縄を初期化する</sump>
	private void _InitRope() {
		for(int i = 0; i < m_RopeList.Length; i++) {
			m_RopeList[i].SetActive(i == 0 ? true : false);
		}
	}

	///<sump>滑車を初期化する</sump>
	private void _InitCycleList() {
		foreach(var cycleSprite in CycleList) {
			cycleSprite.color = transparent;
			cycleSprite.enabled = false;
		}

		CycleTransform.localPosition = RevisionTurn(CycleInitPosition);
	}

	///<sump>アニメーション動作</sump>
	public void CycleAnime(bool playing) {
		m_Anime.enabled = playing;
		m_Anime.playAutomatically = playing;

		if (playing) {
			m_Anime.Play(gameObject.name.ToString());
		} else {
			m_Anime.Stop();
		}
	}

	///<sump>縄の再配置</sump>
	public void SetRope(int pIndex, bool reset = false) {
		// Without reset, moves the shown rope from pIndex - 1 to pIndex, e.g. pIndex 2 hides rope
		// 1 and shows rope 2; an index past the list end changes nothing.
		if(!reset) {
			if (pIndex < m_RopeList.Length) {
				m_RopeList[pIndex - 1].SetActive(false);
				m_RopeList[pIndex].SetActive(true);
			}
		}
		else {
			for (int i = 0; i < m_RopeList.Length; i++) {
				m_RopeList[i].SetActive(i == 0);
			}
		}
	}

	///<sump>確率による綱渡りの状態決定</sump>
	public bool CanTumble() {
		// Range with int arguments returns 0 to 99, so with tumblePercent 20 the values 0 to 19
		// pass: a 20 percent chance.
		var rate = UnityEngine.Random.Range(0, 100);
		if (rate < tumblePercent) {
			return true;
		}

		return false;
	}

	///<sump>滑車の可視状態描画</sump>
	public void VisibleAnimeCycle(bool visible = false) {
		foreach (var item in CycleList) {
			item.color = visible ? Color.white : transparent;
			item.enabled = visible;
		}
	}

	///<sump>GameObjectの向きに合わせた、Vector3の座標を返す</sump>
	private void _NormalizeRoutes(Route[] routes) {
		for (int routeIndex = 0; routeIndex < routes.Length; routeIndex += 1) {
			// Rewrites each point in place; IsUsable calls this only on cloned arrays, so the
			// templates in m_param keep their original points.
			routes[routeIndex].point = TransformPoint(routes[routeIndex].point);
		}
	}

	///<sump>滑車を操作するかの判断</sump>
	protected override DecopartsManager.Param IsUsable(Character chara) {
		if (IsAllBusy() || Playing) {
			return null;
		}

		// Compared with each turned entry point; the first free point within
		// ENTRY_DISTANCE_LIMIT_SQR, in index order, is claimed.
		Vector3 delta = chara.transform.localPosition - transform.localPosition;

        for (int entryPointIndex = 0; entryPointIndex < m_EntryPoints.Length; entryPointIndex += 1) {
            Vector3 entryPoint = RevisionTurn(m_EntryPoints[entryPointIndex]);

            int useBit = 1 << entryPointIndex;
            if ((useBit & used) != 0) continue;
            if ((entryPoint - delta).sqrMagnitude > ENTRY_DISTANCE_LIMIT_SQR) continue;

            used |= useBit;
            m_PlayingTime = UnityEngine.Random.Range(minPlayTime, maxPlayTime); //	アニメーションの再生時間

			var param = (RoutineParam)m_param[entryPointIndex].Clone();
			param.entryPoint = RevisionTurn(m_EntryPoints[entryPointIndex]);
			param.tumblePoint = RevisionTurn(m_TumblePoints[entryPointIndex]);
			param.visitPoint = RevisionTurn(m_VisitPoints[entryPointIndex]);
			param.Ctype = m_Ctype[entryPointIndex];
			param.useFlag = useBit;
			param.index = entryPointIndex;

			// Only ACTOR characters get the pulley route and are recorded as ActorChara; a later
			// ACTOR claim replaces it.
			if (param.Ctype == CharacterType.ACTOR) {
				param.cyclePoints = cycleRoute;
				ActorChara = chara; //	アイテムを操作しているキャラクターを調べる
			}

            param.State = ActionState.ROUTE;

			_NormalizeRoutes(param.routes);
			_NormalizeRoutes(param.slides);

            return CreateParam(changeState, param);
        }

        return null;
    }
}
