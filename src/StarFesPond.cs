/*
 * Decoration part with a boat ride at entry point 0 and an edge crossing at entry point 1, each
 * tracked as a bit in sits. IsUsable claims a free point within reach and fills the param with
 * that route's turned jump points and the matching wait array; Finish releases the bit. The boat
 * animation methods save the boat's local position when a clip starts and restore it when the clip
 * is stopped. PlaySplash spawns splash copies around the pond and plays a ripple sound.
 */
using System.Collections.Generic;
using UnityEngine;

public class StarFesPond : DecopartsManager {
	/// <summary>
	/// アクションの種類。
	/// </summary>
	public enum ActionType {
		BOAT = 0,		///< 船に乗る。
		STEP_EDGE,		///< 縁を渡る。
		MAX,			///< 総数
	}


	/// <summary>
	/// ルーチンアクションのパラメータ。
	/// </summary>
	public class RoutineParam {
		public Vector3			entryPoint;					///< 開始地点。
		public ActionType		actionType;					///< アクションの種類。
		public List<Vector3>	jumpPoints	= new List<Vector3>();	///< 跳ねる地点のリスト。
		public float[]			jumpWaitTimes;				///< 跳ねる前に見る時間。
		
		public int		useMask;		///< 使用済みフラグ。
	}


	public enum BoatAnimType {
		STAY = 0,		///< 毎ループ。 
		LANDING,		///< 着陸時に１回。

		MAX,			///< 総数
	}

	/// <summary>
	/// Indexed by (int)BoatAnimType, so the order must stay STAY, then LANDING.
	/// </summary>
	private static readonly string[]	m_boatAnimName	= new string[] {
		"Boat_Staying",						// BoatAnimType.STAY
		"Boat_Landing"						// BoatAnimType.LANDING
	};							// これをEnum.ToStringでやると遅かったヤバイと思ったのでこう。

	[SerializeField]
	private Vector3[] entryPoints;

	private	int	sits;


	// 船の上下アニメーション.
	[SerializeField]
	private Animation m_boatAnimation;

	[SerializeField]
	private Vector3[] m_boatJumpPoints;
	[SerializeField]
	private float[] m_boatJumpWaits;

	[SerializeField]
	private Vector3[] m_jumpEdgePoints;
	[SerializeField]
	private float[] m_jumpEdgeWaits;

	// 移動時のパーティクル用
	[SerializeField]
	private GameObject m_splashPrefab;
	[SerializeField]
	private Vector3[] m_splashPosition;


	[SerializeField] private CharacterState changeState = CharacterState.Decoparts_StarFesPond;
	[SerializeField] private float minSitTime = 5f;			// 行動時間最小位置
	[SerializeField] private float maxSitTime = 10f;			// 行動時間最大位置
	
	private Vector3	m_animBasePos = Vector3.zero;
	
	
	// 登場位置リストの取得.
	
	public override Vector3[] GetEntryPoints () {
		return RevisionTurn(entryPoints);
	}
	
	
	// このオブジェクトが人が使用中であるかを判断.
	
	public override bool IsBusy () {
		return sits != 0;
	}
	
	// 全てのフラグが立っているかを判断します
	
	public override bool IsAllBusy () {
		// Mask of the low entryPoints.Length bits, for example 0b11 for two points.
		int tmp = (1 << entryPoints.Length) - 1;
		return (sits & tmp) == tmp;
	}

	
	// 登場ポイントのフラグを取得する.
	
	public override bool IsBusyByEntryPoint(int entryPointIndex) {
		return ((sits & (1 << entryPointIndex)) != 0);
	}
	
	
	public override bool IsPlayingAnimation () {
		return IsAllBusy();
	}
	
	
	// 初期化時.
	
	protected override void Awake () {
		base.Awake();
		sits = 0;
	}
	
	
	// 最後の終了.
	
	public void Finish ( int useMask ) {
		sits &= ~useMask;
	}

	
	// BoatAnimType.STAY指定でアニメーション開始
	// BoatAnimType.LANDING指定で1回だけアニメ再生後何もしなくなる
	public void PlayBoatAnim ( BoatAnimType _type ) {
		// Plays the named clip, then records the boat's local position so that StopBoatAnim can
		// restore it.
		m_boatAnimation.Play(m_boatAnimName[(int)_type]);
		m_animBasePos	= m_boatAnimation.transform.localPosition;
	}

	public void StopBoatAnim() {
		// Acts only while a clip is playing; otherwise the saved position is not reapplied.
		if ( m_boatAnimation.isPlaying ) {
			m_boatAnimation.Stop();

			// アニメーションのほうで座標いじるオブジェクトがあるので事後処理
			m_boatAnimation.transform.localPosition	= m_animBasePos;
		}
	}


	public Transform GetBoatTrans () {
		return m_boatAnimation.transform;
	}

	public void PlaySplash () {
		// Without a prefab there is no splash and no sound.
		if ( m_splashPrefab == null ) {
			return;
		}

		foreach ( Vector3 pos in m_splashPosition ) {
			// Spawns one instance per position, parented to this part at the turned offset; the
			// instances are not tracked or destroyed here.
			GameObject sObj = GameObject.Instantiate(m_splashPrefab);
			sObj.transform.parent = transform;
			sObj.transform.localPosition = RevisionTurn(pos);
		}

		SoundManager sm = SoundManager.GetInstance();
		sm.Play(SoundManager.SE.Ripple);
	}

	// 判断してから呼び出され、その位置を使用するか判断.	
	protected override Param IsUsable ( Character chara ) {
		// 位置情報取得.
		Vector3 charaPos = chara.transform.localPosition - transform.localPosition;
		
		for ( int i = 0; i < entryPoints.Length; ++i ) {
			// その時の座標をVector3に返還.
			Vector3 entryPoint = RevisionTurn(entryPoints[i]);
			// The break below ends the scan at ActionType.MAX, so only entry points 0 and 1 are
			// ever considered.
			int useMask = 1 << i;

			// アクションの種類数を超えたら終了
			if(i >= (int)ActionType.MAX)break;

			// もしその位置で使用中なら次のループ開始.
			if ( (sits & useMask) != 0 ) {
				continue;
			}
			
			// 2Dへ位置情報コンバート
			Vector2 p2 = new Vector2(entryPoint.x - charaPos.x, entryPoint.y - charaPos.y);
			
			// 指定位置に対するキャラクターの座標測定
			float distanceSqr = p2.sqrMagnitude;
			// Reach is measured on x and y only.
			if ( distanceSqr > ENTRY_DISTANCE_LIMIT_SQR ) {
				continue;
			}
			
			// パラメーターを作成
			RoutineParam rp = new RoutineParam();
			rp.entryPoint	= entryPoint;
			rp.actionType	= (ActionType)i;
			rp.useMask		= useMask;
			// Index 0 uses the boat jump points and waits, and any other index uses the edge ones;
			// the wait array is assigned by reference, not copied.
			rp.jumpWaitTimes = (i != 0 ) ? m_jumpEdgeWaits : m_boatJumpWaits;

			Vector3[] jumpPoints	= (i != 0 ) ? m_jumpEdgePoints : m_boatJumpPoints;
			foreach ( Vector3 pos in jumpPoints ) {
				rp.jumpPoints.Add(RevisionTurn(pos));
			}
			

			// 判断位置のフラグを立てます
			sits |= rp.useMask;

			// コールバック発信
			return CreateParam(changeState, rp);
		}
		
		return null;
	}
}
