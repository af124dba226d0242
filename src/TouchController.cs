/*
 * Turns per-frame touch and mouse input into field interaction and camera zoom and pan. Update
 * runs only while the static touch flag is on, and it calls the UI drag check first because the
 * flags that check sets decide whether object dragging, slide and reverb run in the same frame.
 * Pinching comes from two touches, or from the right button (Fire2) with the left button, and it
 * sets the orthographic size of both the game camera and the touch-assist camera. It also pans the
 * game camera so the world point under the pinch midpoint stays put, and CameraPinch clamps that
 * pan to map-dependent bounds that shrink as the view widens. Whenever no pinch is active,
 * PinchOverLimitCheck eases the zoom back into the allowed range.
 */
using UnityEngine;

#pragma warning disable 0414
public partial class TouchController : MonoBehaviour {	
	//スライドしたときのオブジェクト反転(ワールド)
	private const float OFFSET_OF_ZORDER_FOR_MOVING_HITOBJECT = -9f;

	//オブジェクト動かすための長押し判定時間
	private const float START_LIFTING_TIME_SEC = 0.1f;
	/// <summary>
	/// Besides its timing role, this value is added into the slope of the slanted lower-right edge
	/// in CameraPinch's second-map branch, so changing it also moves that camera boundary.
	/// </summary>
	private const float START_LIFTUP_TIME_SEC = 0.4f;

	/// <summary>
	/// PinchOverLimitCheck uses this as the Lerp factor, so each frame closes 20% of the gap: size
	/// 16 against max 14 becomes 15.6, then 15.28, and so on.
	/// </summary>
	private const float SHOW_NAMEPLATE_TIME_SEC = 0.2f;

	//ダイヤ数
	private const int DIAMOND_ONE = 1;
	private const int DIAMOND_FOUR = 4;
	private const int DIAMOND_NINE = 9;
	private const int DIAMOND_SIXTEEN = 16;
	private const int DIAMOND_TWENTYFIVE = 25;

	//カメラ移動限界
	private const float FIRST_CAMERA_X_LIMIT = 80.0f;
	private const float FIRST_CAMERA_Y_LIMIT = 68.0f;
	private const float SECOND_CAMERA_X_LIMIT = 95;
	private const float SECOND_CAMERA_Y_LIMIT = 80f;
	//ロゴオフセット
	private const float FIRST_CAMERA_X_OFFSET = 40f;
	private const float FIRST_CAMERA_Y_OFFSET = 30f;
	private const float SECOND_CAMERA_X_OFFSET = 35f;
	private const float SECOND_CAMERA_Y_OFFSET = 20f;
	
	/// <summary>
	/// Assigned in Awake; SetPinchVal dereferences it, so calling SetPinchVal before any instance
	/// has awoken throws.
	/// </summary>
	public static TouchController sInstance = null;	
	
	//マップコントロール
	public MapController m_MapController;	
	//ゲームのコントロールスクリプト
	public GameController m_GameController;
	//ゲームのカメラ
	public Camera m_GameCamera;
	public Camera m_UICamera;	
	public Camera m_TouchAssistCamera;	

	//マップ番号
	private int m_MapRow;
	private int m_MapCol;
	
	//選択した座標
	private float m_SelectPointX;
	private float m_SelectPointY;

	//状態
	private enum TouchState{
		Ready,		
		Slide,		
		Pinch,		
		Move,			
	};
	/// <summary>
	/// Set to Pinch when a pinch begins and back to Ready when it ends.
	/// </summary>
	private TouchState m_state;

	//置き場
	private ItemList m_HitObjectItem;

	//カメラ中心点
	private float m_CameraCenterPos;

	//ピンチ用変数
	private float backDist;
	private float downSize;
	private float m_Distance;

	//スライド系
	private Vector2 m_SlideTouchBeganPos;
	private Vector2 m_SlideTouchNowPos;
	private Vector2 m_SlideTouchOldNowPos;
	private Vector3 m_CameraTouchBeganPos;
	private Vector3 m_CameraTouchNowPos;

	//スライド系マウス
	private Vector3 m_SlideMouseBeganPos;
	private Vector3 m_SlideMouseNowPos;
	private Vector3 m_CameraMouseBeganPos;
	private Vector3 m_CameraMouseNowPos;
	
	//デバッグ用カメラのサイズ表示用
	private float m_NowCameraSize;

	/// <summary>
	/// Static, so it is shared by every instance and outlives scene loads; ResetStaticValues and
	/// Start switch it back on.
	/// </summary>
	public static bool m_IsTouchEnable = false;

	/// <summary>
	/// Defaults for the zoom bounds that SetPinchVal can replace; the smoothing divisor means 30
	/// pixels of finger travel changes the target size by 1.
	/// </summary>
	private float m_PinchMax = 14f;
	private float m_PinchMin = 5f;
	private float m_PinchSmooth = 30f;

	public static bool m_TouchableFlag
	{
		get { return m_IsTouchEnable; }
		set
		{
			// Every assignment is logged, including assignments that do not change the value.
			Debug.Log(value ? "To On" : "To Off");
			m_IsTouchEnable = value;
		}
	}
	
	//--------------------------------------------------------UI関連フラグ--------------------------------------------------------
	//スクロールパネル	
	private bool m_ScrollFlag;
	//オブジェクト	
	private bool m_ObjTouchFlag;
	//UI
	private bool m_UITouchFlag;
	//ピンチ
	private bool m_PinchFlag;
	//スライド
	private bool m_SlideFlag;
	//それ以外のボタンに触れたフラグ
	private bool m_OthersTouchFlag;
	//耕しすでにしたフラグ
	private bool m_AlreadyFarmingFlag;
	//畑世話すでにしたフラグ
	private bool m_AlreadyAimalCareFlag;
	//オブジェクトを動かす
	public GameObject m_GameObj;
	public GameObject m_GrowMeter;
	private float m_Reverb_X;
	private float m_Reverb_Y;
	public float m_ReverbRate;
	// タッチ移動回数
	private int m_TouchMoveCount;
	// タッチ停止回数
	private int m_TouchStayCount;
	//前回座標
	private Vector3 m_PrevInputPosition;
	// 振れ幅ポジティブフラグ
	private bool m_ReverbPositiveFlag_X;
	private bool m_ReverbPositiveFlag_Y;
	//ヒットしたオブジェクト	
	private GameObject m_HitObj;
	//ひとことまえにヒットしたオブジェクト	
	private GameObject m_OldHitObj;
	//オブジェクト動かす用
	private float m_Deltatime;

	private Vector3 m_MoveMouseBeganPos;
	private Vector3 m_MoveMouseNowPos;
	// タッチ開始時の座標
	private Vector3 m_MoveTouchBeganPos;
	// タッチしている座標
	private Vector3 m_MoveTouchNowsPos;
	// 前回動いたときの座標
	private Vector3 m_MoveTouachNowsPos;
	//動かしたオブジェクトの情報
	private GameObject m_MovingObjInfo;
	//動かすモードに入るフラグ
	private bool m_MovingModeFlag;
	//オブジェクト動かし始めたフラグ
	private bool m_MovingObjFlag;
	// OBJ 触ったフラグ
	private bool m_MoveGameObjectBeganFlag;
	
	//--------------------------------------------------------UIオブジェクト移動系--------------------------------------------------------
	// ヒットUI
	private GameObject m_HitUI;
	//ひとことまえにヒットしたオブジェクト	
	private GameObject m_OldHitUI;
	// 動かせる範囲フラグ
	private bool m_MoveUIFlag;
	private Vector3 m_MoveUIMouseBeganPos;
	private Vector3 m_MoveUIMouseNowPos;
	private Vector3 m_MoveUITouchBeganPos;
	private Vector3 m_MoveUITouchNowPos;
	private Vector3 m_MoveUIBeganPos;
	// UI触ったフラグ
	private bool m_MoveUIObjectBeganFlag;

	public GameObject m_SpriteCharaBox;
	public GameObject m_SmoothMovesCharaBox;

	//設置フラグ
	private bool m_CanPutFlag;	
	//ID
	private int m_ChoiceObjectMapId;
	private int m_HitObjOldId;
	//ボタンだったフラグ	
	private bool m_ObjButtonTouchFlag;
	public exAtlas m_MainAtlas;

	//--------------------------------------------------------各購入状態のフラグ--------------------------------------------------------
	private bool m_PurchaseFlag;
	//ダイヤ拡張フラグ
	private bool m_RubyPurchaseFlag;
	private bool m_RubyPurchaseOKFlag;
	private bool m_RubyPurchaseTransmitting;	//通信中も押せるので制御用

	//リポジトリ途中フラグ
	private bool m_RepositFlag;	

	// 施設アニメーションタップフラグ
	private bool m_FacilityTouchFlag;
	// 施設タップオブジェクト
	private GameObject m_FacilityTouchObj;
	
	// 果物
	private bool m_FruitTouchFlag;
	
	//アイテム使用アニメーション用
	[SerializeField]
	public UseItemAnimation m_UseItemSprite;
	public bool m_IsMoved;

	public bool m_TouchingFlag = false;
	private float m_OldTransZ;

	//ゲームシーンにいるときの木工所入室制限時の警告表示
	public GameObject m_FieldCautionText;
	//UIシーンにいるときの木工所入室制限時の警告表示
	public GameObject m_UICautionText;
	//Rippleプロパティ用オブジェクト
	public GameObject m_Ripple;

	//矢印表示用オブジェクト
	public AssistArrow m_ObjectMoveAssist;
	//●種まき中、収穫中用フラグ
	private bool m_StartHarvest;
	//●猫引き寄せ中にタッチされた時の制御用フラグ
	private bool m_SelectOrderCat;
	private bool m_PushDisideButtonFlag;
	//リピートいじり系用
	private bool m_CareAnimalFlag;
	private GameObject m_LastHitAnimal;
	//指定範囲用の範囲感知用フラグ	
	private bool m_AreaFlag;
	//範囲指定でのタップでAssistArrowを動かす用	
	private bool m_AreaTapMoveFlag;
	private GameObject m_AreaObject;
	private bool m_CutTreeFlag;
	public GameObject m_PurchaseParticle;

	//カメラ移動範囲限界のブレ補正
	[SerializeField]
	private Vector2 m_camLimitRightUp;
	[SerializeField]
	private Vector2 m_camLimitLeftDown;

	/// <summary>
	/// Pinch pan anchor: the world point under the two-finger midpoint and the camera position,
	/// both captured when the pinch began; each Moved frame computes an absolute target from them
	/// instead of adding up deltas.
	/// </summary>
	Vector3 beganDistancePos;
	Vector3 moveDistancePos;
	Vector3 moveOldDistancePos;
	Vector3 moveCameraPos;
	Vector3 beganCameraPos;

	private bool m_SeedsFlag = false;
	private bool m_IsFlowerBedSeed = false;

	//専門店タップ限定
	private readonly ShopType[] m_meshRenableTable = {
		ShopType.EASEL,
	};
	//発泡でのエフェクト位置
	private Vector3 CapsulePos1 = Vector3.zero;
	private Vector3 CapsulePos2;

	private bool m_travelerPresentReceive;

	//動かすモードに入っているか
	public bool MovingModeFlag
	{
		get { return m_MovingModeFlag; }
	}

	//オブジェクトを動かしているか
	public bool MovingObjFlag
	{
		get { return m_MovingObjFlag; }
	}

	//設置可能フラグを取ってくる
	public bool CanPut
	{
		get { return m_CanPutFlag; }
	}

	public static void ResetStaticValues()
	{
		// Static fields survive scene changes, so this puts touch input back into its enabled
		// state.
		m_TouchableFlag = true;
	}

	public GameObject HitObj { get { return m_HitObj; } }

	//UIを掴んでいるか
	public bool Holds
	{
		get { return m_MoveUIFlag; }
	}

	private void Awake() {
		sInstance = this;
	}

	// Use this for initialization
	void Start ()
	{
		// During the start boot, touch is left as it is; otherwise input is enabled from the first
		// frame.
		if (!GameController.IsStartBoot())
		{
			m_TouchableFlag = true;
		}
	}

	void Update()
	{
		bool inFriendIsland = FriendIslandController.In();
		bool inFishing = FishingPoint.IsActive;
		if(m_TouchableFlag)
		{
			// Runs first so that m_UITouchFlag and m_MoveUIFlag are current for the object, slide
			// and reverb checks below.
			CheckMoveUIObj();
			if(!m_UITouchFlag && !m_MoveUIFlag)
			{
				// Exactly one object-drag routine runs per frame; fishing takes precedence over
				// friend island, which takes precedence over the normal field.
				if(inFishing)
				{
					CheckMoveGameObjInFishing();
				}
				else if(inFriendIsland)
				{
					CheckMoveGameObjInFriendIsland();
				}
				else
				{
					CheckMoveGameObj();
				}
			}
			
			// The pinch check runs even while UI or objects are touched; the zoom eases back only
			// on frames when no pinch is active.
			CheckPinch();
			if(m_PinchFlag == false)
			{
				PinchOverLimitCheck();
			}
			// Slide and reverb run only when no object, UI, pinch or held UI claims the input this
			// frame.
			if(!m_ObjTouchFlag && !m_UITouchFlag && !m_PinchFlag && !m_MoveUIFlag)
			{
				CheckSlide();
				UpdateReverb();
			}

			if(!inFriendIsland && m_MoveUIFlag)
			{
				CheckTouchObj();
			}
		}
	}
	
	//各でのカメラ移動限界をとってくる
	private float GetCameraLimitX()
	{				
		// These four getters return the second-map constants only when a PlayerController instance
		// exists and reports SECOND_MAP; with no player they fall back to the first-map values.
		if(PlayerController.sInstance != null && PlayerController.sInstance.GetMapType() == MAP_TYPE.SECOND_MAP)
		{
			return SECOND_CAMERA_X_LIMIT;
		}
		return FIRST_CAMERA_X_LIMIT;
	}

	private float GetCameraLimitY()
	{				
		if(PlayerController.sInstance != null && PlayerController.sInstance.GetMapType() == MAP_TYPE.SECOND_MAP)
		{
			return SECOND_CAMERA_Y_LIMIT;
		}
		return FIRST_CAMERA_Y_LIMIT;
	}

	private float GetCameraOffsetX()
	{				
		if(PlayerController.sInstance != null && PlayerController.sInstance.GetMapType() == MAP_TYPE.SECOND_MAP)
		{
			return SECOND_CAMERA_X_OFFSET;
		}

		return FIRST_CAMERA_X_OFFSET;
	}


	private float GetCameraOffsetY()
	{				
		if(PlayerController.sInstance != null && PlayerController.sInstance.GetMapType() == MAP_TYPE.SECOND_MAP)
		{
			return SECOND_CAMERA_Y_OFFSET;
		}
		
		return FIRST_CAMERA_Y_OFFSET;
	}


	//--------------------------------------------------------カメラ処理--------------------------------------------------------
	//=========================
	//フィールドのピンチ制限サイズ
	//本来はFIELD_PINCH_ZOOM_ORTHOGRAPRHIC_SIZE_Minで定義できるはずだったもの
	//一部に依存しているため、ここで定義している。
	//=========================
	public static void SetPinchVal(float min, float max)
	{
		// Only the bounds change; the current size is brought into the new range over later
		// non-pinch frames by PinchOverLimitCheck.
		sInstance.m_PinchMin = min;
		sInstance.m_PinchMax = max;
	}

	//ピンチ処理
	public void CheckPinch()
	{
		//指が2本でなく、右クリックもしてなかったら終了
		if(Input.touchCount != 2 && !Input.GetButton("Fire2"))
		{
			// Clearing the flag here lets Update run slide handling on the same frame the pinch
			// stops.
			m_PinchFlag = false;
			return;
		}

		//ピンチ状態へ移行
		m_PinchFlag = true;

		//スマホ操作かキーボード操作か
		TouchPhase touchPhase = TouchPhase.Canceled;
		// Canceled stands for no phase; if nothing below matches (for example both fingers
		// stationary), the switch does nothing this frame.
		Vector3 pos0 = Vector3.zero, pos1 = Vector3.zero;

		if(Input.touchCount > 0)
		{
			// If the two fingers are in different phases, Began wins over Ended, and Ended wins
			// over Moved.
			if (Input.GetTouch(0).phase == TouchPhase.Began || Input.GetTouch(1).phase == TouchPhase.Began)
			{
				touchPhase = TouchPhase.Began;
			}
			else if (Input.GetTouch(0).phase == TouchPhase.Ended || Input.GetTouch(1).phase == TouchPhase.Ended)
			{
				touchPhase = TouchPhase.Ended;
			}
			else if (Input.GetTouch(0).phase == TouchPhase.Moved || Input.GetTouch(1).phase == TouchPhase.Moved)
			{
				touchPhase = TouchPhase.Moved;
			}

			pos0 = Input.GetTouch(0).position;
			pos1 = Input.GetTouch(1).position;
		}
		else
		{
			if(Input.GetMouseButtonDown(0))
			{
				touchPhase = TouchPhase.Began;

				//現マウス座標を保存
				m_PrevInputPosition = Input.mousePosition;
			}
			else if(m_PrevInputPosition != Input.mousePosition && Input.GetMouseButton(0))
			{
				touchPhase = TouchPhase.Moved;
			}
			else if(Input.GetMouseButtonUp(0) || Input.GetButtonUp("Fire2"))
			{
				touchPhase = TouchPhase.Ended;
			}

			// Mouse emulation uses the screen centre as a fixed first finger and the pointer as
			// the second one, so the distance from the centre drives the zoom. Moved fires on
			// every frame the pointer differs from where the left button was pressed.
			pos0 = new Vector3(Screen.width / 2.0f, Screen.height / 2.0f);
			pos1 = Input.mousePosition;
		}
		switch(touchPhase)
		{
			case TouchPhase.Began:
				m_state = TouchState.Pinch;
				//スマホではWタッチした時に測るため、キーでも同じように

				//指１と指２の距離を測る
				backDist = Vector2.Distance(pos0, pos1);
				// A floor of 1 keeps the first Moved delta meaningful when both points coincide.
				if(backDist < 1f)
				{
					backDist = 1f;
				}
				//カメラ可動域に制限つける
				//==================
				beganDistancePos = m_TouchAssistCamera.ScreenToWorldPoint(new Vector3((pos0.x + pos1.x) / 2f, (pos0.y + pos1.y) / 2f, 0f));
				//==================
				beganCameraPos = m_GameCamera.transform.position;

				// Starting a pinch outside UI closes all popups and hides the touched object's
				// Focus child, unless an object is being moved.
				if(!m_UITouchFlag)
				{
					//全てのUIをクローズ
					UIController.AllPopUpClose();

					//オブジェクトの枠削除
					if(m_HitObj != null && !m_MovingModeFlag)
					{
						Transform trans = m_HitObj.transform.FindChild("Focus");
						if(trans != null)
						{
							trans.gameObject.SetActive(false);
							UIController.CloseShutter(true);
						}
					}
				}
				break;
			//指をキャンバス上で移動している場合だけ呼ばれる
			case TouchPhase.Moved:
				float currentDist = Vector2.Distance(pos0, pos1);
				if(currentDist < 1f)
				{
					currentDist = 1f;
				}
				//ピンチの距離
				downSize = (backDist - currentDist) / m_PinchSmooth;
				if(downSize != 0)
				{
					float value = m_GameCamera.orthographicSize + downSize;
					m_GameCamera.orthographicSize = Mathf.Lerp(m_GameCamera.orthographicSize, value, 0.5f);
					m_TouchAssistCamera.orthographicSize = Mathf.Lerp(m_TouchAssistCamera.orthographicSize, value, 0.5f);

					// Overshoot is allowed up to max + 5 and down to min − 1 (min − 1.5 for the
					// assist camera), and PinchOverLimitCheck pulls it back after release. With
					// max 14, a target of 19.5 pins both cameras to 19.
					if(value >= m_PinchMax + 5)
                    {
                        m_GameCamera.orthographicSize = m_PinchMax + 5;
                        m_TouchAssistCamera.orthographicSize = m_PinchMax + 5;
                    }
					else if (m_PinchMin - 1f >= value)
                    {
                        m_GameCamera.orthographicSize = m_PinchMin - 1f;
                        m_TouchAssistCamera.orthographicSize = m_PinchMin - 1.5f;
                    }
					backDist = currentDist;
					m_OldTransZ = downSize;
				}
				// The assist camera already has its new size here, so the midpoint maps to a new
				// world point; adding the anchor's drift to the starting camera position keeps the
				// anchored point under the fingers.
				moveDistancePos = m_TouchAssistCamera.ScreenToWorldPoint(new Vector3((pos0.x + pos1.x) / 2f, (pos0.y + pos1.y) / 2f, 0f));
				Vector3 cameraDelta = new Vector3(beganDistancePos.x - moveDistancePos.x
							, beganDistancePos.y - moveDistancePos.y
							, beganDistancePos.z - moveDistancePos.z);
				//カメラはみ出しチェック
				//==============
				Vector3 targetCameraPos = new Vector3(beganCameraPos.x + cameraDelta.x, beganCameraPos.y + cameraDelta.y, beganCameraPos.z);
				CameraPinch(cameraDelta, targetCameraPos);
				//==============
				// オブジェクト移動モードでは、図形表示も合わせてスライド
				if(m_MovingObjInfo != null)
				{
					// Keeps the move-assist buttons on the moving object, because the camera just
					// moved.
					UIController.MoveObjectMoveAssistButtons(m_MovingObjInfo.transform.position);
				}
				break;
			case TouchPhase.Ended:
				//未タッチ状態へ移行
				m_state = TouchState.Ready;
				m_PinchFlag = false;
				// Reverb offsets are cleared so no leftover swing is applied after the pinch.
				m_Reverb_X = 0.0f;
				m_Reverb_Y = 0.0f;
				break;
		}

	}

    //********************************************
    //カメラを縮小したときに画面外に映らないかをチェックする処理
    //********************************************
    void CameraPinch(Vector3 newDistancePos, Vector3 newCameraPos)
    {
        // Picks a region from the signs of the target X and Y, clamps the target to that region's
        // edges, then moves the camera only halfway there (Lerp 0.5), so a clamped edge is reached
        // over several frames.
        float cameramoveX = newCameraPos.x;
        float cameramoveY = newCameraPos.y;
        float cameraLimitX = GetCameraLimitX() - 1.6f * m_GameCamera.orthographicSize;
        float cameraLimitY = GetCameraLimitY() - 1.6f * m_GameCamera.orthographicSize;
		//カメラはみ出しチェック
		//==============
		if(cameramoveX > 0 && PlayerController.sInstance.GetMapType() == MAP_TYPE.SECOND_MAP)
		{
			float x = cameramoveX;
			// Worked at size 10 with x = 57: limits 79 and 64, and (64 / 114 + 0.4) × 57 − 64 ≈
			// −9.2, so y is raised to at least −4.6.
			cameraLimitY = (cameraLimitY / (cameraLimitX + GetCameraOffsetX()) + START_LIFTUP_TIME_SEC) * cameramoveX - cameraLimitY;
			cameraLimitX = ((cameraLimitX + GetCameraOffsetX()) / cameraLimitY) * (cameramoveY + cameraLimitY);
			if(cameramoveX > cameraLimitX + m_CameraCenterPos)
			{
				cameramoveX = cameraLimitX + m_CameraCenterPos;
			}
			if(cameramoveY < cameraLimitY/2)
			{
				cameramoveY = cameraLimitY/2;
			}
			if(cameramoveY >= 0)
			{
				cameraLimitX = GetCameraLimitX() - 1.6f * m_GameCamera.orthographicSize;
				cameraLimitY = GetCameraLimitY() - 1.6f * m_GameCamera.orthographicSize;
				// For a non-negative Y, the offset-shifted rectangle replaces the slanted bounds;
				// Y is clamped only above offsetY, so values between 0 and offsetY pass unchanged.
				cameramoveX = Mathf.Clamp(x, -cameraLimitX + GetCameraOffsetX() + m_CameraCenterPos, cameraLimitX + GetCameraOffsetX() + m_CameraCenterPos);
				if(cameramoveY > GetCameraOffsetY())
				{
					cameramoveY = Mathf.Clamp(cameramoveY, -cameraLimitY/2 + GetCameraOffsetY(), cameraLimitY/2 + GetCameraOffsetY());
				}
				// Inside the m_camLimitRightUp zone at the top-right corner, the Y ceiling drops
				// along slope −y/x from the corner's top edge. With a zone of (10, 5), being 4
				// units into it lowers the ceiling by 2.
				if(cameramoveX >= cameraLimitX + GetCameraOffsetX() - m_camLimitRightUp.x && cameramoveY >= cameraLimitY/2 + GetCameraOffsetY() - m_camLimitRightUp.y)
				{
					float slope = -m_camLimitRightUp.y/m_camLimitRightUp.x;
					float cornerOffsetX = cameramoveX - (cameraLimitX + GetCameraOffsetX() - m_camLimitRightUp.x);
					float cornerY = cameraLimitY/2 + GetCameraOffsetY();
					cameramoveY = Mathf.Clamp(cameramoveY, -cameraLimitY/2 + GetCameraOffsetY(), slope * cornerOffsetX + cornerY);
					cameramoveX = Mathf.Clamp(cameramoveX, -cameraLimitX + m_CameraCenterPos + GetCameraOffsetX(), cameraLimitX + m_CameraCenterPos + GetCameraOffsetX());
				}
			}
			newCameraPos = new Vector3(cameramoveX, cameramoveY, newCameraPos.z);
			m_GameCamera.transform.position = Vector3.Lerp(m_GameCamera.transform.position, newCameraPos, 0.5f);
		}
		else if(cameramoveX > 0 && cameramoveY < 0)
		{
			// A diagonal lower-right edge without the 0.4 term. First map at size 10, x = 52: (52
			// / 104) × 52 − 52 = −26, so y ≥ −13.
			cameraLimitY = (cameraLimitY / (cameraLimitX + GetCameraOffsetX())) * cameramoveX - cameraLimitY;
			cameraLimitX = ((cameraLimitX + GetCameraOffsetX()) / cameraLimitY) * (cameramoveY + cameraLimitY);
			if(cameramoveX > cameraLimitX + m_CameraCenterPos)
			{
				cameramoveX = cameraLimitX + m_CameraCenterPos;
			}
			if(cameramoveY < cameraLimitY/2)
			{
				cameramoveY = cameraLimitY/2;
			}
			// If clamping pushes Y to zero or above, the camera is not moved on this frame.
			if(cameramoveY >= 0)
			{
				return;
			}
			newCameraPos = new Vector3(cameramoveX, cameramoveY, newCameraPos.z);			
			m_GameCamera.transform.position = Vector3.Lerp(m_GameCamera.transform.position, newCameraPos, 0.5f);
		}
		else if(cameramoveX < 0 && cameramoveY > 0)
		{
			// A diagonal upper-left edge built from limitY + offsetY. When the ratio term reaches
			// zero or below, the X limit falls back to the plain negative rectangle limit.
			cameraLimitY = (cameraLimitY + GetCameraOffsetY()) * cameramoveX / cameraLimitX + (cameraLimitY + GetCameraOffsetY());
			if(1f - (cameramoveY + GetCameraOffsetY())/(cameraLimitY + GetCameraOffsetY()) <= 0)
			{
				cameraLimitX = - (GetCameraLimitX() - 1.6f * m_GameCamera.orthographicSize);
			}
			else
			{
				cameraLimitX = cameramoveX / (1f - (cameramoveY + GetCameraOffsetY())/(cameraLimitY + GetCameraOffsetY()));
			}
			if(cameramoveX < cameraLimitX + m_CameraCenterPos)
			{
				cameramoveX = cameraLimitX + m_CameraCenterPos;
			}
			if(cameramoveY > (cameraLimitY + GetCameraOffsetY())/2)
			{
				cameramoveY = (cameraLimitY + GetCameraOffsetY())/2;
			}
			// A target clamped down to Y ≤ 0 leaves the camera where it is on this frame.
			if(cameramoveY <= 0)
			{
				return;
			}
			newCameraPos = new Vector3(cameramoveX, cameramoveY, newCameraPos.z);			
			m_GameCamera.transform.position = Vector3.Lerp(m_GameCamera.transform.position, newCameraPos, 0.5f);
		}
		else if(cameramoveX > 0 && cameramoveY > 0)
		{
			// Upper-right region: X stays inside the offset-shifted rectangle, and Y is clamped
			// only above offsetY.
			cameramoveX = Mathf.Clamp(cameramoveX, - (GetCameraLimitX() - 1.6f * m_GameCamera.orthographicSize) + GetCameraOffsetX() + m_CameraCenterPos, GetCameraLimitX() - 1.6f * m_GameCamera.orthographicSize + GetCameraOffsetX() + m_CameraCenterPos);
			if(cameramoveY > GetCameraOffsetY())
			{
				cameramoveY = Mathf.Clamp(cameramoveY, - (GetCameraLimitY() - 1.6f * m_GameCamera.orthographicSize)/2 + GetCameraOffsetY(), (GetCameraLimitY() - 1.6f * m_GameCamera.orthographicSize)/2 + GetCameraOffsetY());
			}
			cameraLimitX = GetCameraLimitX() - 1.6f * m_GameCamera.orthographicSize;
			cameraLimitY = GetCameraLimitY() - 1.6f * m_GameCamera.orthographicSize;
			if(PlayerController.sInstance != null && PlayerController.sInstance.GetMapType() == MAP_TYPE.SECOND_MAP && cameramoveX >= cameraLimitX + GetCameraOffsetX() - m_camLimitRightUp.x && cameramoveY >= cameraLimitY/2 + GetCameraOffsetY() - m_camLimitRightUp.y)
			{
				float slope = -m_camLimitRightUp.y/m_camLimitRightUp.x;
				float cornerOffsetX = cameramoveX - (cameraLimitX + GetCameraOffsetX() - m_camLimitRightUp.x);
				float cornerY = cameraLimitY/2 + GetCameraOffsetY();
				cameramoveY = Mathf.Clamp(cameramoveY, -cameraLimitY/2 + GetCameraOffsetY(), slope * cornerOffsetX + cornerY);
				cameramoveX = Mathf.Clamp(cameramoveX, - cameraLimitX + m_CameraCenterPos + GetCameraOffsetX(), cameraLimitX + m_CameraCenterPos + GetCameraOffsetX());
			}
			newCameraPos = new Vector3(cameramoveX, cameramoveY, newCameraPos.z);			
			m_GameCamera.transform.position = Vector3.Lerp(m_GameCamera.transform.position, newCameraPos, 0.5f);		
		}
		else
		{
			// Remaining targets (both coordinates ≤ 0, or one of them zero) use the rectangle
			// centred on m_CameraCenterPos, which spans ±limitY/2 vertically.
			if(cameramoveX > (cameraLimitX + m_CameraCenterPos))
			{
				cameramoveX = cameraLimitX + m_CameraCenterPos;
			}
			else if(cameramoveX < (-cameraLimitX + m_CameraCenterPos))
			{
				cameramoveX = -cameraLimitX + m_CameraCenterPos;
			}
			
			if(cameramoveY > cameraLimitY/2)
			{
				cameramoveY = cameraLimitY/2;
			}
			else if(cameramoveY < -cameraLimitY/2)
			{
				cameramoveY = -cameraLimitY/2;
			}
			// On the second map, the m_camLimitLeftDown zone at the bottom-left corner raises the
			// Y floor along a diagonal, trimming that corner.
			if(PlayerController.sInstance != null && PlayerController.sInstance.GetMapType() == MAP_TYPE.SECOND_MAP && cameramoveX < -cameraLimitX + m_camLimitLeftDown.x && cameramoveY < -cameraLimitY/2 + m_camLimitLeftDown.y)
			{
				float slope = m_camLimitLeftDown.y/-m_camLimitLeftDown.x;
				float cornerOffsetX = cameramoveX - (-cameraLimitX + m_camLimitLeftDown.x);
				float cornerY = -cameraLimitY/2;
				cameramoveY = Mathf.Clamp(cameramoveY, slope * cornerOffsetX + cornerY, cameraLimitY/2);
				cameramoveX = Mathf.Clamp(cameramoveX, -cameraLimitX + m_CameraCenterPos, cameraLimitX + m_CameraCenterPos);		
			}				
			newCameraPos = new Vector3(cameramoveX, cameramoveY, newCameraPos.z);			
			m_GameCamera.transform.position = Vector3.Lerp(m_GameCamera.transform.position, newCameraPos, 0.5f);
		}
    }

	//ピンチサイズの最大値最小値がオーバーしてた時に変更して戻す処理
	private void PinchOverLimitCheck()
	{
		// While the shop expansion effect plays, the size is left untouched.
		if (GameCamera.IsPlayingShopExpEffect() == true)
		{
			return;
		}

		// Each frame moves the size 20% toward the violated bound and leaves sizes inside [min,
		// max] alone, which is how pinch overshoot settles.
		if(m_GameCamera.orthographicSize < m_PinchMin)
		{
			m_GameCamera.orthographicSize = Mathf.Lerp(m_GameCamera.orthographicSize, m_PinchMin, SHOW_NAMEPLATE_TIME_SEC);
			m_TouchAssistCamera.orthographicSize = Mathf.Lerp(m_TouchAssistCamera.orthographicSize, m_PinchMin, SHOW_NAMEPLATE_TIME_SEC);
		}
		else if(m_GameCamera.orthographicSize > m_PinchMax)
		{
			m_GameCamera.orthographicSize = Mathf.Lerp(m_GameCamera.orthographicSize, m_PinchMax, SHOW_NAMEPLATE_TIME_SEC);
			m_TouchAssistCamera.orthographicSize = Mathf.Lerp(m_TouchAssistCamera.orthographicSize, m_PinchMax, SHOW_NAMEPLATE_TIME_SEC);
		}
	}

	//--------------------------------------------------------オブジェクト処理--------------------------------------------------------

	//効果音用判定
	public static readonly System.Collections.Generic.HashSet<string> amuseNames = new System.Collections.Generic.HashSet<string>
	{
		ItemList.ACCESSORYSHOP.ToString(),
	};

	//オブジェクト所持のエフェクト名称
	private static string[] m_DecopartsTapAnime =
	{
		"DecopartsTap",
		"DecopartsTap2"
	};
}
