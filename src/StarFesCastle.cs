/*
 * Decoration part with two kinds of visit, chosen by entry index: index 0 goes in and out through
 * the door points, and every other index climbs the castle and ends at the sing point. Bit i of
 * sits marks entryPoints[i] as taken; IsUsable claims a free point within reach and builds its
 * route, and Finish releases it. The door and light methods only toggle objects and sprite colours
 * and are not called from this class. Awake switches the lights off before the base setup runs.
 */
using System.Collections.Generic;
using UnityEngine;

public class StarFesCastle : DecopartsManager {
	/// <summary>
	/// アクションの種類。
	/// </summary>
	public enum ActionType {
		ENTER = 0,	///< ニャンコ御殿に入る。
		CLIMB,		///< 城を登る。
		MAX,		///< 総数
	}

	/// <summary>
	/// ルーチンアクションのパラメータ。
	/// </summary>
	public class RoutineParam {
		public ActionType			type;		///< アクションの種類。
		public Vector3				entryPoint;	///< 開始地点。
		public List<Vector3>		inPoints	= new List<Vector3>();	///< 侵入地点。
		public List<Vector3>		outPoints	= new List<Vector3>();	///< 出口地点。
		public int					useMask;	///< 使用済みフラグ。
		public float				waitTime;	///< 待機時間。
	}


	[SerializeField]
	private Vector3[] entryPoints;

	[SerializeField]
	private List<Vector3> m_climbPoints;

	[SerializeField]
	private Vector3 m_singPoint;

	[SerializeField]
	private List<Vector3> m_enterPoints;
	[SerializeField]
	private List<Vector3> m_leavePoints;


	// どこに人がいるか判断するのに使用します
	// 実際は画面にいることを考えるべきですが、
	// キャラクターの歩く空の平面で判断します
	private int sits;

	[SerializeField]
	private float m_climbWaitTime;

	[SerializeField]
	private float m_enterWaitTime;


	[SerializeField]
	private GameObject m_openedDoor;
	[SerializeField]
	private GameObject m_closedDoor;

	[SerializeField]
	private List<exSprite> m_lumpSprites;

	[SerializeField] private CharacterState changeState = CharacterState.Decoparts_StarFesCastle;
	
	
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
		// Example: two entry points give the mask 0b11.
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
		// The lights start disabled.
		SetLump(false);
		base.Awake();
		sits = 0;
	}
	
	
	// 座敷後の終了.
	
	public void Finish ( int useMask ) {
		sits &= ~useMask;
	}






	// 開き扉に変更.
	public void OpenDoor () {
		// Hides the closed door and shows the open one; CloseDoor does the reverse.
		m_closedDoor.SetActive(false);
		m_openedDoor.SetActive(true);
	}
	// 閉じ扉に変更.
	public void CloseDoor () {
		m_closedDoor.SetActive(true);
		m_openedDoor.SetActive(false);
	}

	// 光の有効化.
	public void SetLump ( bool isEnable ) {
		foreach ( exSprite sprite in m_lumpSprites ) {
			sprite.enabled = isEnable;
		}
	}


	// 光のアルファ値の変更.
	public void SetLumpAlpha ( float a ) {
		foreach ( exSprite sprite in m_lumpSprites ) {
			// Sets the colour to white with the given alpha, replacing any earlier tint.
			sprite.color = new Color(1F, 1F, 1F, a);
		}
	}


	// 判断してから呼び出され、その位置を使用するか判断.
	protected override Param IsUsable ( Character chara ) {
		// 位置情報取得.
		Vector3 charaPos = chara.transform.localPosition - transform.localPosition;
		
		for ( int i = 0; i < entryPoints.Length; ++i ) {
			// その時の座標をVector3に返還.
			Vector3 entryPoint = RevisionTurn(entryPoints[i]);
			// Using 1 << i limits tracking to 32 entry points.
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
			rp.type			= (ActionType)i;
			rp.entryPoint	= entryPoint;
			rp.useMask		= useMask;
			// Index 0 waits m_enterWaitTime, and every other index waits m_climbWaitTime.
			rp.waitTime		= (i == 0) ? m_enterWaitTime : m_climbWaitTime;

			// Enter route: inPoints come from m_enterPoints and outPoints from m_leavePoints, each
			// turned with RevisionTurn.
			if ( i == 0 ) {
				// 侵入地点。
				foreach ( Vector3 pos in m_enterPoints ) {
					rp.inPoints.Add(RevisionTurn(pos));
				}

				// 退去地点。
				foreach ( Vector3 pos in m_leavePoints ) {
					rp.outPoints.Add(RevisionTurn(pos));
				}
			}
			else {
				// 登場地点。
				foreach ( Vector3 pos in m_climbPoints ) {
					// The climb points come first and the sing point is appended after them, so it
					// is always the last in-point; the only out-point is entry point 0.
					rp.inPoints.Add(RevisionTurn(pos));
				}

				// 歌う地点。
				rp.inPoints.Add(RevisionTurn(m_singPoint));

				// 退去地点。
				rp.outPoints.Add(RevisionTurn(entryPoints[0]));
			}

			// 判断位置のフラグを立てます
			sits |= rp.useMask;
			
			// コールバック発信
			return CreateParam(changeState, rp);
		}
		
		// Returns null when every point is taken or none is within reach.
		return null;
	}
}
