/*
 * Decoration part where each entry point leads to its own sit point, with bit i of sits marking
 * entryPoints[i] as taken. IsUsable gives the first free point within reach a param with the
 * turned entry and sit points and the sit times, then claims its bit; Finish clears whatever bits
 * are passed in.
 */
using UnityEngine;

public class StarFesTelescope : DecopartsManager {
	public class RoutineParam {
		public Vector3	entryPoint;				//!< 開始位置
		public Vector3	sitPoint;				//!< 座る位置
		public int			useMask;				//!< 使用フラグ
		public float		minActionTime = 0;		// 行動時間最小位置
		public float		maxActionTime = 0;		// 行動時間最大位置
	}


	[SerializeField]
	private Vector3[] entryPoints;
	[SerializeField]
	private Vector3[] sitPoints;


	// どこに人がいるか判断するのに使用する
	// 実際は画面にいることを考えるべきだが
	// キャラクターの歩く空の平面で判断する
	private int sits;


	[SerializeField] private CharacterState changeState = CharacterState.Decoparts_StarFesTelescope;
	[SerializeField] private float sideSitTime = 0.8f;			// 座る座標の手前での持ち直す時間.
	[SerializeField] private float sideSitStartTiming = 0.7f;	// 座る座標への座らせ始める時間.
	[SerializeField] private float minSitTime = 5f;			// 行動時間最小位置
	[SerializeField] private float maxSitTime = 10f;			// 行動時間最大位置
	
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
		// The all-busy check uses the sitPoints count; for example, 2 sit points give the mask
		// 0b11.
		int tmp = (1 << sitPoints.Length) - 1;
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
	
	
	// 座敷後の終了.
	
	public void Finish ( int useMask ) {
		sits &= ~useMask;
	}


	// 判断してから呼び出され、その位置を使用するか判断.
	protected override Param IsUsable ( Character chara ) {
		// 位置情報取得.
		Vector3 charaPos = chara.transform.localPosition - transform.localPosition;
		
		for ( int i = 0; i < entryPoints.Length; ++i ) {
			// その時の座標をVector3に返還.
			Vector3 entryPoint = RevisionTurn(entryPoints[i]);
			int useMask = 1 << i;
			
			// もしその位置で使用中なら次のループ開始.
			if ( (sits & useMask) != 0 ) {
				continue;
			}
			
			// 指定位置に対するキャラクターの座標測定
			float distanceSqr = (entryPoint - charaPos).sqrMagnitude;
			// This distance uses the full 3D offset, so z counts toward reach here, unlike the
			// other parts.
			if ( distanceSqr > ENTRY_DISTANCE_LIMIT_SQR ) {
				continue;
			}
			
			// パラメーターを作成
			RoutineParam rp = new RoutineParam();
			
			// その時の位置情報をVector3にコンバート
			rp.entryPoint	= entryPoint;
			// sitPoints is indexed by entry index, so it needs at least as many elements as
			// entryPoints.
			rp.sitPoint		= RevisionTurn(sitPoints[i]);
			rp.useMask		= useMask;
		
			// 行動時間の決定
			rp.minActionTime	= minSitTime;
			rp.maxActionTime	= maxSitTime;
			
			// 判断位置のフラグを立てます
			sits |= rp.useMask;
			
			// コールバック発信
			return CreateParam(changeState, rp);
		}
		
		// Returns null when every point is taken or none is within reach.
		return null;
	}
}
