/*
 * Drives the harbor ship between hidden, anchored, entering-port and voyage states. Update
 * re-derives the state each frame from which Animation clip is playing, and snaps the ship back to
 * anchorage when none is. Animation events call back into the class to fire one-shot completion
 * callbacks. Tapping the anchored ship either opens the friend-island dialog, resumes the
 * island-name tutorial, or sails away, then notifies every callback registered by key. A looping
 * iTween value bobs the child ship mesh independently of the root's position.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using ManagerSocket;
using System;
using Network;

public class ShipController : Singleton<ShipController> {

	/* ------------------------------------------
	 *	定数
	------------------------------------------ */
	private readonly Vector3 HIDE_POSITION = new Vector3( -6.0f, -49.0f, -30.0f );
	private readonly Vector3 ANCHORAGE_POSITION = new Vector3( -45.0f, -24.0f, -30.0f );
	private readonly Vector3 ANCHORAGE_POS_ISLAND2 = new Vector3( -66.95f, 18.8f, -30.0f );
	/// <summary>
	/// Indexed by the integer value of ShipState, so the entries must follow the enum order. HIDE
	/// and ANCHORAGE have no clip.
	/// </summary>
	private readonly string[] AnimationName = new string[] { string.Empty, string.Empty, "ShipEnterPort", "ShipStartVoyage" };

	private enum ShipState {
		HIDE,
		ANCHORAGE,
		ENTER_PORT,
		START_VOYAGE
	}

	/* ------------------------------------------
	 *	メンバ変数
	------------------------------------------ */
	public delegate void OnPushShipCallback();
	/// <summary>
	/// Shared by key across instances. It is created in Awake, so registration must come after
	/// that.
	/// </summary>
	private static Dictionary<string, OnPushShipCallback> sm_OnPushShips;

	[SerializeField]
	private GameObject m_ShipObject;
	[SerializeField]
	private SailorCatLoopAnimation m_SailorCat;
	[SerializeField]
	private Transform m_CameraAnchor;

	/// <summary>
	/// The two end points of the bobbing motion applied to the child ship object. By default y
	/// moves between -0.25 and -0.5.
	/// </summary>
	[SerializeField]
	private Vector3[] WaveMotion = new Vector3[] { new Vector3( 0, -0.25f, 35 ), new Vector3( 0, -0.5f, 35 ) };

	private Transform m_CachedTrans = null;
	private Transform m_ShipCachedTrans = null;
	private ShipState m_CurrentState = ShipState.HIDE;

	/// <summary>
	/// The parent's original local position, captured in Start. The second-map offset is always
	/// added to this value rather than to the current position.
	/// </summary>
	Vector3 m_parentPos = Vector3.zero;

	private System.Action m_OnFinishEnterPort = null;
	private System.Action m_OnReachRelayPointVoyage = null;
	private System.Action m_OnFinishVoyage = null;

	protected override void Initialize() { }

	/* ------------------------------------------
	 *	初期化フロー
	------------------------------------------ */
	private void Awake() {
		// Hidden until Start decides whether the ship is enabled.
		transform.localPosition = HIDE_POSITION;
		m_CachedTrans = transform;
		m_ShipCachedTrans = m_ShipObject.transform;

		sm_OnPushShips = new Dictionary<string, OnPushShipCallback>();
		sm_OnPushShips.Clear();
	}

	/// <summary>
	/// When a parent exists, its local position is recorded before any anchorage adjustment moves
	/// it.
	/// </summary>
	private void Start() {
		// Map2ならシーソーの位置を考慮したオフセットをドックと港に入れて調整
		// 親がシーソーになっているの
		if (m_CachedTrans.parent != null) m_parentPos = m_CachedTrans.parent.localPosition;

		StartBobbing();
		SetEnableShip( FriendIslandController.In() || FriendIslandController.HasRegisterFinished );
	}


	/* ------------------------------------------
	 *	シップの状態管理
	------------------------------------------ */
	private void Update() {
		// While the ship is not hidden, a playing clip sets the state. When both clips have ended,
		// the ship returns to ANCHORAGE and its fixed position.
		switch( m_CurrentState ) {
			case ShipState.ANCHORAGE:
			case ShipState.ENTER_PORT:
			case ShipState.START_VOYAGE:
			if( GetComponent<Animation>().IsPlaying( AnimationName[ (int)ShipState.ENTER_PORT ] ) ) {
				m_CurrentState = ShipState.ENTER_PORT;
			}
			else if( GetComponent<Animation>().IsPlaying( AnimationName[ (int)ShipState.START_VOYAGE ] ) ) {
				m_CurrentState = ShipState.START_VOYAGE;
			}
			else {
				m_CurrentState = ShipState.ANCHORAGE;
				m_CachedTrans.localPosition = ANCHORAGE_POSITION;

				// Map2以外では無効
				if(PlayerController.I.GetMapType() == MAP_TYPE.SECOND_MAP) {
						// The parent is shifted by ANCHORAGE_POS_ISLAND2 − ANCHORAGE_POSITION =
						// (−21.95, 42.8, 0) from its recorded position.
						m_CachedTrans.parent.localPosition = m_parentPos + ANCHORAGE_POS_ISLAND2 - ANCHORAGE_POSITION ;
				}
				
			}
			break;
		// HIDE is never left from Update; SetEnableShip(true) or entering the port (StartEnterPort) brings the ship back.
		case ShipState.HIDE:
			break;
		}
	}


	/* ------------------------------------------
	 *	外部参照メソッド
	------------------------------------------ */
	public static void RegisterOnPushShip( string key, OnPushShipCallback callback ) {
		// Dictionary.Add throws on a duplicate key, so each key must be unregistered before it is
		// registered again.
		sm_OnPushShips.Add( key, callback );
	}

	public static void UnregisterOnPushShip( string key ) {
		// Removing an absent key does nothing.
		sm_OnPushShips.Remove( key );
	}

	public void SetEnableShip( bool isEnable ) {
		if( isEnable ) {
			m_CurrentState = ShipState.ANCHORAGE;
			m_CachedTrans.localPosition = ANCHORAGE_POSITION;

			// Map2以外では無効
			if(PlayerController.I.GetMapType() == MAP_TYPE.SECOND_MAP) {
					m_CachedTrans.parent.localPosition = m_parentPos + ANCHORAGE_POS_ISLAND2 - ANCHORAGE_POSITION;
			}

			m_SailorCat.StartWaitFront();
		}
		else {
			m_CurrentState = ShipState.HIDE;
			m_SailorCat.StartStayBack();
		}
	}

	/// <summary>
	/// Ignored unless the ship is anchored. Fishing is aborted before the clip starts, and both
	/// callbacks are kept for the animation events.
	/// </summary>
	public void StartVoyage( System.Action onReachRelayPoint, System.Action onFinish ) {
		if( m_CurrentState == ShipState.ANCHORAGE ) {
			FishingController.AbortFishing();

			m_CurrentState = ShipState.START_VOYAGE;
			m_OnReachRelayPointVoyage = onReachRelayPoint;
			m_OnFinishVoyage = onFinish;
			Animation a = GetComponent<Animation>();
			a.Play( AnimationName[ (int)ShipState.START_VOYAGE ] );
			m_SailorCat.StartGladBackLoop();
		}

	}

	// ドーラのアニメーションイベントから呼ぶ
	// 船が島の端に着いた時
	public void OnReachRelayPointVoyage() {
		// Each completion callback is cleared after it runs, so a repeated animation event cannot
		// fire it twice.
		if( m_OnReachRelayPointVoyage != null ) {
			m_OnReachRelayPointVoyage();
			m_OnReachRelayPointVoyage = null;
		}
	}

	// ドーラのアニメーションイベントから呼ぶ
	public void OnFinishStartVoyage() {
		if( m_OnFinishVoyage != null ) {
			m_OnFinishVoyage();
			m_OnFinishVoyage = null;
		}

		m_SailorCat.StartWaitFront();
	}

	/// <summary>
	/// Unlike StartVoyage, this also works from HIDE, which brings a hidden ship back into play.
	/// </summary>
	public void StartEnterPort( System.Action onFinish ) {
		if( m_CurrentState == ShipState.ANCHORAGE || m_CurrentState == ShipState.HIDE ) {
			m_CurrentState = ShipState.ENTER_PORT;
			m_OnFinishEnterPort = onFinish;
			GetComponent<Animation>().Play( AnimationName[ (int)ShipState.ENTER_PORT ] );
			m_SailorCat.StartGladBack();
		}
	}

	// ドーラのアニメーションイベントから呼ぶ
	public void OnFinishEnterPort() {
		if( m_OnFinishEnterPort != null ) {
			m_OnFinishEnterPort();
			m_OnFinishEnterPort = null;
		}

		m_SailorCat.StartWaitFront();
	}

	/* ------------------------------------------
	 *	船クリック
	------------------------------------------ */
	public void OnPushShip() {
		// Taps are handled only while anchored, so taps during a clip or while hidden do nothing.
		if( m_CurrentState == ShipState.ANCHORAGE ) {
			bool isInFriendIsland = FriendIslandController.In();
			Tutorial_InputIslandName Tutorial_InputIslandName = null;

			// 2Dt1特別チュートリアル
			if( !isInFriendIsland && !FriendIslandController.HasRegisterFinished ) {
				Tutorial_InputIslandName = TutorialController.GetTutorial<Tutorial_InputIslandName>();
				if( Tutorial_InputIslandName == null ) {
					// 特別診断にとりチュートリアルが始まるより先に船をすっとばした場合はそのまま登録を進める
					FriendIslandController.HasRegisterFinished = true;
					AutoSave.SaveWhenNextFrame( true );
				}
			}
			
			// In a friend island the dialog opens directly. At home the ship sails, and touch is
			// restored at the relay point where the dialog opens.
			if ( FriendIslandController.HasRegisterFinished || isInFriendIsland ) {
				if( isInFriendIsland ) {
					Tutorial_InFriendIsland.OnTapShip();
					UIController.OpenDialog( "DialogMoveFriendIsland", null);
				}
				else {
					MoveFriendIslandDialog.ClearRecommendIsland();

					// 乗り込みSE
					SoundManager.GetInstance().Play( SoundManager.SE.EnterPort );

					TouchController.m_TouchableFlag = false;
					GameCamera.StartTrackingHighSpeed( m_CameraAnchor, new Vector2( 0, 0 ) );

					StartVoyage( () => {
						// 航海中
						UIController.OpenDialog( "DialogMoveFriendIsland", null);
						TouchController.m_TouchableFlag = true;
					}, () => {
						// 航海終了
						GameCamera.StopTracking();
						if(PlayerController.sInstance.IsFirstMap() ) {
							GameCamera.InstantMove( GameCamera.POSITION_SEASIDE );
						} else {
							GameCamera.InstantMove( GameCamera.POSITION_SEASIDE_ISLAND2 );
						}

					} );
				}
			 }
			else {
				// Reached only when registration is unfinished and the tutorial exists, because a
				// missing tutorial sets HasRegisterFinished above.
				Tutorial_InputIslandName.ResumeInputIslandName();
			}

			// 登録してるコールバックを呼ぶ
			List<OnPushShipCallback> OtherCallbacks = new List<OnPushShipCallback>( sm_OnPushShips.Values );
			for (int i = 0; i < OtherCallbacks.Count; i++) {
				OtherCallbacks[i]();
			}
		}
	}
	/// <summary>
	/// 自分の島に戻し、マップを開く
	/// </summary>
	private IEnumerator _BackToMyIsland() {
		yield return new WaitForSeconds(0.25f);
		FriendIslandController.BackToHome(false);
	}




	/* ------------------------------------------
	 *	ボビング
	------------------------------------------ */
	private void StartBobbing() {
		// iTween calls _Bobbing by name each update with a value that ping-pongs between 0 and 1
		// every 1.5 s.
		iTween.ValueTo( this.gameObject, iTween.Hash( "from", 0.0f, "to", 1.0f, "time", 1.5f, "easetype", "easeInQuad", "looptype", iTween.LoopType.pingPong, "onupdate", "_Bobbing" ) );
	}

	private void _Bobbing( float value ) {
		// Only the child ship object moves, so bobbing never overwrites the root position set by
		// the state logic and clips.
		m_ShipCachedTrans.localPosition = Vector3.Lerp( WaveMotion[ 0 ], WaveMotion[ 1 ], value );
	}
}
