/*
 * Decoration part where characters take an entry point, tracked as bit i of sits, and are sent to
 * one of two sit points picked at random. IsUsable claims the first free entry point within reach,
 * rolls the sit type and, for type 1, copies the turned waypoints into the param. Tapping plays
 * every particle system in m_particles. Finish releases the given bits and stops all the particle
 * systems, even while other characters still hold points.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class StarFesDome : DecopartsManager {
	/// <summary>RoutineParam.type: 0 sits straight down, 1 walks the waypoints first.</summary>
	public enum ActionType { SIT_ON }
	public class RoutineParam {
		public Vector3		entryPoint;	//!< 開始地点。
		public Vector3		sitPoint;	//!< 座る地点。
		public int			useMask;	//!< 使用フラグ。
		public int			type;
		public float		minActionTime = 0;		// 行動時間最小位置
		public float		maxActionTime = 0;		// 行動時間最大位置
		public List<Vector3>	wayPoint = new List<Vector3>();
	}


	[SerializeField]
	private Vector3[] entryPoints;
	[SerializeField]
	private Vector3[] sitPoints;
	[SerializeField]
	private List<Vector3> m_wayPoint;


	private int sits;

	// 針の菌打ち上げパーティクル。
	[SerializeField]
	private List<ParticleSystem> m_particles;



	[SerializeField] private CharacterState changeState = CharacterState.Decoparts_StarFesDome;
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
		// Mask of the low sitPoints.Length bits, for example 0b11 for two sit points.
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

	// タップした際に呼び出されます.
	public override void TapAction () {
		// Each tap starts every listed particle system at once.
		foreach ( ParticleSystem particle in m_particles ) {
			particle.Play();
		}
	}
	
	// 初期化時.
	
	protected override void Awake () {
		base.Awake();
		sits = 0;
	}
	
	
	// 座敷後の終了.
	
	public void Finish ( int useMask ) {
		sits &= ~useMask;

		foreach ( ParticleSystem particle in m_particles ) {
			particle.Stop();
		}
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
			
			// 2Dへ位置情報コンバート
			Vector2 p2 = new Vector2(entryPoint.x - charaPos.x, entryPoint.y - charaPos.y);
			
			// 指定位置に対するキャラクターの座標測定
			float distanceSqr = p2.sqrMagnitude;
			if ( distanceSqr > ENTRY_DISTANCE_LIMIT_SQR ) {
				continue;
			}
			
			// パラメーターと使用する座標表示パターンを決める
			int type = (UnityEngine.Random.Range(0, 100) > 50) ? 0 : 1;

			// パラメーターを作成
			RoutineParam rp = new RoutineParam();

			// その時の位置情報をVector3にコンバート
			rp.entryPoint	= entryPoint;
			// Random.Range(0,100) yields 0..99. The values 51..99 (49 of 100) give type 0 and
			// 0..50 (51 of 100) give type 1. The type indexes sitPoints, so sitPoints needs at
			// least two entries.
			rp.sitPoint		= RevisionTurn(sitPoints[type]);
			rp.type			= type;
			
			// 判断位置のフラグを立てます
			rp.useMask = useMask;
			
			// 行動時間の決定
			rp.minActionTime	= minSitTime;
			rp.maxActionTime	= maxSitTime;

			// Only type 1 gets waypoints; for type 0 the list stays empty.
			if ( type == 1 ) {
				// 中継地点を生成.
				foreach ( Vector3 pos in  m_wayPoint ) {
					rp.wayPoint.Add(RevisionTurn(pos));
				}
			}

			// The bit is claimed after the param is filled but still before returning, so the slot
			// stays taken until Finish.
			sits |= rp.useMask;

			return CreateParam(changeState, rp);
		}
		
		return null;
	}
}
