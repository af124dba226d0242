/*
 * Decoration part where each entry point is a slot held by one character at a time, with bit i of
 * sits marking entryPoints[i] as taken. IsUsable gives the first free slot within
 * ENTRY_DISTANCE_LIMIT_SQR a RoutineParam holding the turned entry point, the matching paint point
 * and the sit times, then sets its bit; Finish clears whatever bits it is given. All the busy
 * queries read this same mask.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

// 七夕の大竹パーツ。

public class StarFesBigBamboo : DecopartsManager {


	public class RoutineParam {
		public Vector3	entryPoint;				//!< 来訪位置
		public Vector3	paintPoint;				//!< 短冊を付ける座標
		public int		useMask;				//!< 使用済みフラグ
		public bool		isReverse;				// 座敷座標の左右判定はが逆の場合true
		public float	minActionTime = 0;		// 行動時間最小位置
		public float	maxActionTime = 0;		// 行動時間最大位置
	}


	[SerializeField] private Vector3[] entryPoints;
	[SerializeField] private List<Vector3> m_paintPoints = null;

	// どこに人がいるか判断するのに使用します。
	// 実際は画面にいることを考えるべきですが、
	// キャラクターの歩く空の平面で判断します。
	private	int		sits;	// 短冊を付けているか判断するフラグ(0だと付、1以上での判断となります)


	[SerializeField] private CharacterState changeState = CharacterState.Decoparts_StarFesBigBamboo;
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
		// Mask of the low m_paintPoints.Count bits; for example, 3 paint points give 0b111, and
		// the part is all busy only when every one of those bits is set.
		int tmp = (1 << m_paintPoints.Count) - 1;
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

		// Points are scanned in index order, so the lowest free point within reach wins.
		for ( int i = 0; i < entryPoints.Length; ++i ) {
			// その時の座標をVector3に返還.
			Vector3 entryPoint = RevisionTurn(entryPoints[i]);
			int useMask = 1 << i;
			
			// もしその位置で使用中なら次のループ開始.
			if ( (sits & useMask) != 0 ) {
				continue;
			}
			
			// 2Dへ位置情報コンバート
			Vector2 p2 = new Vector2(entryPoint.x - charaPos.x, entryPoint.y - charaPos.y);
			
			// 指定位置に対するキャラクターの座標測定
			float distanceSqr = p2.sqrMagnitude;
			// Only the x and y offset counts toward reach.
			if ( distanceSqr > ENTRY_DISTANCE_LIMIT_SQR ) {
				continue;
			}
			
			// パラメーターを作成
			RoutineParam rp = new RoutineParam();

			// その時の位置情報をVector3にコンバート
			rp.entryPoint		= entryPoint;
			// m_paintPoints is indexed by entry index, so it needs at least as many elements as
			// entryPoints.
			rp.paintPoint		= RevisionTurn(m_paintPoints[i]);

			// 判断位置のフラグを立てます
			rp.useMask = useMask;
			// The bit is claimed before returning, so no second character can take this slot until
			// Finish clears it.
			sits |= rp.useMask;

			// 座る際の左右判定反転判定
			rp.isReverse = (i == 0);

			// 行動時間の決定

			rp.minActionTime	= minSitTime;
			rp.maxActionTime	= maxSitTime;

			// コールバック発信

			return CreateParam(changeState, rp);
		}

		// Returns null when all slots are busy or none is within reach.
		return null;
	}
}
