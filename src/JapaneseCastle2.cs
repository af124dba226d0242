using UnityEngine;
using Random = UnityEngine.Random;
using System;
using System.Linq;
using System.Collections.Generic;

/// <summary>
/// お城のようなもの
/// 座りモーションがいい感じに出来たから作ってみた格好いいのを
/// </summary>
public class JapaneseCastle2 : DecopartsManager {

	/// <summary>
	/// アクションタイプ
	/// </summary>
	public enum ActionType {
		RIDE,
		ENTERING,
	}

	/// <summary>
	/// 入室スタイル
	/// </summary>
	[Serializable]
	public class EnteringParams {
		public List<Vector3>		m_ThresholdPoints;					// スレッショルド
		public Vector3				m_StayPoint;						// 立ち止まるときの座標
		public int					m_MinStayCount			= 3;		// 立ち止まる最小回数
		public int					m_MaxStayCount			= 5;		// 立ち止まる最大回数
		public float				stayAnimTime			= 0.8f;		// 立ち止まるアニメ
	}

	/// <summary>
	/// 着席スタイル
	/// </summary>
	[Serializable]
	public class RideParams{
		public List<Vector3>		m_LandingPoints;					// 着席場所へ行くための経路
		public Vector3				m_SleepPoint;						// 着席場所
		public int					m_MinSleepSec			= 10;		// 最小着席時間
		public int					m_MaxSleepSec			= 30;		// 最大着席時間
	}

	/// <summary>
	/// キャラクターへ渡すパラメータ
	/// </summary>
	public class RoutineParam {
		public ActionType			actionType;							// アクションタイプ
		public int					useMask;							// 利用マスク
		public Vector3				entryPoint;							// 入口
		public Vector3[]			thresholdPoints;					// スレッショルド
		public Vector3				stayPoint;							// 立ち止まるときの座標
		public int					minStayCount;						// 立ち止まる最小回数
		public int					maxStayCount;						// 立ち止まる最大回数
		public float				stayAnimTime;						// 立ち止まるアニメ
		public Vector3[]			landingPoints;						// 着席場所へ行くための経路
		public Vector3				sleepPoint;							// 着席場所
		public int					minSleepSec				= 10;		// 最小着席時間
		public int					maxSleepSec				= 30;		// 最大着席時間
	}
	
	/// <summary>
	/// ドアを閉める時間
	/// </summary>
	[SerializeField]
	private float				m_ExitRoomInterval		= 1.0f;		// 退室にかかる時間
	[SerializeField]
	private List<Vector3>		m_EntryPoints;						// 入口のリスト
	[SerializeField]
	private EnteringParams		m_EnteringParam;					// 入室用のパラメータ
	[SerializeField]
	private List<RideParams>	m_RideParams;						// 着席用のパラメータ
	[SerializeField]
	private List<GameObject>	m_CloseDoorObjects;					// 閉まったドア
	[SerializeField]
	private List<GameObject>	m_OpenDoorObjects;					// 開いたドア
	[SerializeField]
	private List<GameObject>	m_LightOnObjects;					// 照明をつける
	[SerializeField]
	private List<GameObject>	m_LightOffObjects;					// 照明を消す
	[SerializeField]
	private List<ParticleEmitter>	m_SmokeParticles;				// 煙のパーティクル

	/// <summary>
	/// その他
	/// </summary>
	private int					m_OpenDoorRequestCount	= 0;		// ドアの開閉リクエスト数
	private int					m_EnteringCount			= 0;		// 入室中のカウント(正確には入室中というか出てない人もカウントしているので言葉の意味としては使えない)
	private int					m_LockRequestCount		= 0;		// アニメーションのロックリクエスト数
	private float				m_LastExitTime			= 0.0f;		// 最後に退室した時間
	private int					m_UseMask				= 0;
	private static readonly int	MAX_ENTERING_COUNT		= 2;		// 入室の同時利用可能数
	private static readonly int	MAX_RIDE_COUNT			= 2;		// 着席の同時利用可能数
	private static readonly int	MAX_ACTION_COUNT		= MAX_ENTERING_COUNT + MAX_RIDE_COUNT;

	/// <summary>
	/// アニメーションの名前
	/// </summary>
	private readonly string		DOOR_ANIME_NAME			= "_door";
	private readonly string		DOOR_OPEN				= "_open";
	private readonly string		DOOR_CLOSE				= "_close";
	private readonly string		DOOR_TURN				= "___turn";

	/// <summary>
	/// 城のリスト
	/// </summary>
	private static List<JapaneseCastle2>	decoHouses	= new List<JapaneseCastle2>();
	
	/// <summary>
	/// 入口のリストを取得
	/// </summary>
	public override Vector3[] GetEntryPoints() {
		return RevisionTurn( m_EntryPoints.ToArray() );
	}
	
	/// <summary>
	/// 利用されているかをチェックする
	/// </summary>
	public override bool IsBusy() {
		return m_UseMask != 0;
	}
	
	/// <summary>
	/// キャパシティの上限のとき
	/// </summary>
	public override bool IsAllBusy() {
		// Bit i of m_UseMask stands for entry point i, so with three entry points the mask is
		// 0b111 and every point must be taken.
		int	mask = ( 1 << m_EntryPoints.Count ) - 1;
		return ( m_UseMask & mask ) == mask;	
	}
	
	/// <summary>
	/// 指定のポイントがビジーかどうかをチェック
	/// </summary>
	public override bool IsBusyByEntryPoint( int entryPointIndex ) {
		// Entry point index is the bit position: index 2 tests bit value 4.
		return ( m_UseMask & ( 1 << entryPointIndex ) ) != 0;
	}

	/// <summary>
	/// アニメ中かどうか
	/// </summary>
	public override bool IsPlayingAnimation() {
		// The castle counts as animating only while every entry point is claimed.
		return	IsAllBusy();
	}

	/// <summary>
	/// 行動を終える
	/// </summary>
	public void Finish( int useMask ) {
		// Clears only the bits this character held, so other users keep their slots. The entering
		// count is lowered only when the mask holds an entering slot.
		m_UseMask		&= ~useMask;
		if ( ( useMask & ( ( 1 << MAX_ENTERING_COUNT ) - 1 ) ) != 0 ) {
			m_EnteringCount--;
		}
		// 消灯の処理
		SetLight( false );
		// 煙止め
		SetSmog( false );
	}

	/// <summary>
	/// 初期化
	/// </summary>
	protected override void Awake() {
		base.Awake();
		m_UseMask		= 0;
		m_EnteringCount	= 0;
		// Every castle registers itself in the static list so GetRandomDecoHouse can pick among
		// all of them; OnDestroy removes it again.
		decoHouses.Add( this );
	}

	/// <summary>
	/// 破棄された時
	/// </summary>
	void OnDestroy() {
		decoHouses.Remove( this );
	}
	
	/// <summary>
	/// ランダムで城を取得する
	/// </summary>
	public static JapaneseCastle2 GetRandomDecoHouse( ) {
		if ( decoHouses.Count == 0 ){
			return null;
		}
		// Skips destroyed castles, castles without an objManager, castles not yet fixed, and
		// castles with every entry point taken.
		var houses = decoHouses.Where( ( house ) => {
			// クラッシュ対策
			return
				( house != null ) &&
				( house.objManager != null ) &&
				( house.objManager.IsFixed() &&
				  !house.IsAllBusy());
		} ).ToArray();
		if ( houses.Length <= 0 ) {
			return null;
		}
		// Random.Range with int arguments excludes the upper bound, so the index is always valid.
		return houses[ UnityEngine.Random.Range( 0, houses.Length ) ];
	}

	/// <summary>
	/// 利用可能かをチェックする
	/// </summary>
	protected override Param IsUsable( Character chara ) {
		// 全て使われているかどうか
		if ( IsAllBusy() ) {
			return null;
		}
		// キャラの場所
		Vector3	charaPos	= chara.transform.localPosition - transform.localPosition;
		// 最大アクション数繰り返す
		for ( int i = 0; i < MAX_ACTION_COUNT; i++ ){
			// すでに動きがあるならスキップ
			if ( IsBusyByEntryPoint( i ) ) {
				continue;
			}
			// エントリーポイント
			Vector3	entryPoint	= RevisionTurn( m_EntryPoints[ i ] );
			// 遠かったらパス
			if ( ( entryPoint - charaPos ).sqrMagnitude > ENTRY_DISTANCE_LIMIT_SQR ) {
				continue;
			}
			// RoutineParamを作成
			var rp		= new RoutineParam();
			// スタート地点はそのまま
			rp.entryPoint	= TransformPoint( m_EntryPoints[ i ] );
			// インデックスにより挙動が変更する
			switch ( i ){
				// 入室
				case 0:
				case 1:
					/* ------------------------------
					 * 入室者の数を増やす
					 * ------------------------------ */
					m_EnteringCount++;
					/* ------------------------------
					 * 入室時のパラメータ
					 * ------------------------------ */
					rp.actionType		= ActionType.ENTERING;
					rp.thresholdPoints	= TransformPoint( m_EnteringParam.m_ThresholdPoints );
					rp.stayPoint		= TransformPoint( m_EnteringParam.m_StayPoint );
					rp.stayAnimTime		= m_EnteringParam.stayAnimTime;
					rp.minStayCount		= m_EnteringParam.m_MinStayCount;
					rp.maxStayCount		= m_EnteringParam.m_MaxStayCount;
					break;
				// 着席
				case 2:
				case 3:
					/* ------------------------------
					 * 着席時のパラメータ
					 * ------------------------------ */
					rp.actionType		= ActionType.RIDE;
					// Ride slot 2 uses m_RideParams[0] and slot 3 uses m_RideParams[1], so at
					// least two ride entries are needed.
					rp.landingPoints	= TransformPoint( m_RideParams[ i - MAX_ENTERING_COUNT ].m_LandingPoints );
					rp.sleepPoint		= TransformPoint( m_RideParams[ i - MAX_ENTERING_COUNT ].m_SleepPoint );
					rp.minSleepSec		= m_RideParams[ i - MAX_ENTERING_COUNT ].m_MinSleepSec;
					rp.maxSleepSec		= m_RideParams[ i - MAX_ENTERING_COUNT ].m_MaxSleepSec;
					break;
			}
			// エントリーポイントのインデックスのビットを元にマスク作る
			rp.useMask	= 1 << i;
			// マスクを更新する
			m_UseMask	|= rp.useMask;
			// Paramを作成して終了
			return CreateParam( CharacterState.Decoparts_JapaneseCastle2, rp );
		}
		return null;
	}
	
	/// <summary>
	/// アニメーションのロック
	/// </summary>
	public void RequestLockAnimation( bool isLock ) {
		// Lock requests are counted so that nested lock and unlock pairs balance out.
		if ( isLock ) {
			m_LockRequestCount++;
			return;
		}
		m_LockRequestCount--;
	}
	
	/// <summary>
	/// ドアを開ける
	/// </summary>
	public void OpenDoor() {
		m_CloseDoorObjects.ForEach( o => o.SetActive( false ) );
		m_OpenDoorObjects.ForEach( o => o.SetActive( true ) );
		// Each opener adds one request, and the door closes only when every opener has called
		// CloseDoor.
		m_OpenDoorRequestCount++;
	}
	
	/// <summary>
	/// ドアを閉める
	/// </summary>
	public void CloseDoor() {
		// An unbalanced extra CloseDoor makes the count negative, and the door then stays open
		// until ResetDoor.
		m_OpenDoorRequestCount--;
		if ( m_OpenDoorRequestCount == 0 ) {
			m_CloseDoorObjects.ForEach( o => o.SetActive( true ) );
			m_OpenDoorObjects.ForEach( o => o.SetActive( false ) );
		}
	}

	/// <summary>
	/// 状態リセット
	/// </summary>
	public void ResetDoor() {
		// Drops all pending open requests and forces the closed, dark, smokeless state, whatever
		// the counters say.
		m_OpenDoorRequestCount = 0;
		m_CloseDoorObjects.ForEach( o => o.SetActive( true ) );
		m_OpenDoorObjects.ForEach( o => o.SetActive( false ) );
		SetLightForce( false );
		SetSmogForce ( false );
	}
	
	/// <summary>
	/// 照明をつける
	/// </summary>
	public void SetLight( bool isEnable ) {
		// 有効だったらつける
		if ( isEnable ) {
			m_LightOnObjects.ForEach( o => o.SetActive( true ) );
			m_LightOffObjects.ForEach( o => o.SetActive( false ) );
			return;
		}
		// 入室者がいなくて無効だったら消灯
		if ( !isEnable && m_EnteringCount == 0 ) {
			m_LightOnObjects.ForEach( o => o.SetActive( false ) );
			m_LightOffObjects.ForEach( o => o.SetActive( true ) );
		}
	}
	
	/// <summary>
	/// ライトの状態を強制的に設定する
	/// </summary>
	private void SetLightForce( bool isEnable ) {
		m_LightOnObjects.ForEach( o => o.SetActive( isEnable ) );
		m_LightOffObjects.ForEach( o => o.SetActive( !isEnable ) );
	}

	/// <summary>
	/// 煙のセットをするよー
	/// </summary>
	public void SetSmog( bool isEnable ) {
		// 有効だったらつける
		if ( isEnable ) {
			m_SmokeParticles.ForEach( smoke => smoke.emit = true );
			return;
		}
		// 入室者がいなくて無効だったら消灯
		if ( !isEnable && m_EnteringCount == 0 ) {
			m_SmokeParticles.ForEach( smoke => smoke.emit = false );
		}
	}
	
	/// <summary>
	/// 煙の状態を強制的に設定する
	/// </summary>
	private void SetSmogForce( bool isEnable ) {
		m_SmokeParticles.ForEach( smoke => smoke.emit = isEnable );
	}

	/// <summary>
	/// 部屋の退室が可能かどうか
	/// </summary>
	public bool CanExitRoom() {
		// Lets at most one exit through per m_ExitRoomInterval seconds; a successful check
		// restarts the interval.
		if ( Time.time - m_LastExitTime > m_ExitRoomInterval ) {
			m_LastExitTime = Time.time;
			return true;
		}
		return false;
	}

	/// <summary>
	/// アニメを再生
	/// </summary>
	public void PlayTapAnimation() {
		return;
	}

	/// <summary>
	/// アニメを再生
	/// </summary>
	public void PlayAnimation() {
		return;
	}
	
	/// <summary>
	/// アニメ中かどうか
	/// </summary>
	public bool IsAnimating() {
		return	false;
	}
	
	/// <summary>
	/// アニメーションロック中かどうか
	/// </summary>
	bool IsLockingAnimation() {
		return	m_LockRequestCount > 0;
	}
}
