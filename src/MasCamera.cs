/*
 * Moves one orthographic camera each frame toward a tracked Transform or a fixed point, resizing
 * it in step, and runs a separate iTween-driven zoom effect. The static entry points forward to
 * the instance registered in Awake and do nothing before it exists. Each start first sets the
 * target size; then _ResetParam records the start position and size and derives one duration, and
 * Update advances elapsedTime against that duration through _GetNextPosition. The mode field picks
 * the path. The zoom effect only begins from None and blocks touch input until its completion
 * callback runs.
 */
using UnityEngine;

public class GameCamera : MonoBehaviour
{

	// ---------- Mode ----------

	private enum Mode {
		None, Tracking, Move, ShopExpEffect
	}

	public static Vector3 POSITION_DEFAULT = new Vector3( -27.0f, -5.0f, -1000.0f );       //アイランド１のデフォルト値.
    public static Vector3 POSITION_DEFAULT_ISLAND2 = new Vector3( -18.5f, -4.5f, -1000.0f ); //アイランド２のデフォルト値.
    public static Vector3 POSITION_SEASIDE = new Vector3( -31.0f, -15.0f, -1000.0f );       //アイランド１の御殿シーン中のデフォルト値.
    public static Vector3 POSITION_SEASIDE_ISLAND2 = new Vector3( -18.5f, -4.5f, -1000.0f ); //アイランド２の御殿シーン中のデフォルト値.
    public static Vector3 POSITION_CRUISESHIP = new Vector3( -50.0f, -15.0f, -1000.0f );    //クルーズ船のデフォルト値.

	public static int DEFAULT_SIZE = 8;
     
	private static GameCamera sInstance;
	private Mode mode = Mode.None;
	private static Camera s_Camera; // this camera

	/// <summary>
	/// elapsedTime and estimatedTime give the shared progress t (elapsedTime / estimatedTime,
	/// clamped to 0..1), which drives both position and size; IsFinish compares the two directly.
	/// </summary>
	private float elapsedTime = 0;
	private float estimatedTime;
	private float firstCameraSize;

	public static Camera Get() {
		return s_Camera;
	}

	public static float TrackingCameraSpeed {
		get { return sInstance.trackingCameraSpeed; }
	}
    
	public static float TrackingCameraHighSpeed {
		get { return sInstance.trackingCameraHighSpeed; }
	}

	// 初期カメラ位置.
	private Vector2 firstCameraPosition = Vector2.zero;

	// 追跡用
	private Transform trackingTarget = null;
	[SerializeField] private float trackingCameraSpeed = 2;
	[SerializeField] private float trackingCameraHighSpeed = 6;
	/// <summary>
	/// Any negative value keeps the size the camera has when tracking starts, via
	/// _SetTargetCameraSize.
	/// </summary>
	[SerializeField] private float trackingCameraSize = -1; // サイズ指定しない場合は現在のサイズを使用する
	private Vector2 trackingOffset = Vector2.zero;
	private Vector2 sumTrackingTargetPosition;

	// 中央移動用
	[SerializeField] private float moveCameraSpeed = 5;
	[SerializeField] private float moveCameraHighSpeed = 5;

	private Vector2 m_TargetPosition = Vector2.zero;

    
    private float targetCameraSize; // 目標とするカメラサイズ
    [SerializeField] private float sizeMoveCoefficient = 0.2f; // 目標サイズと現在サイズの差に対する移動時間係数.
    
    private System.Action m_OnComplete;
    /// <summary>
    /// Ring buffer of the last five offset target positions. sumTrackingTargetPosition holds their
    /// sum, so each frame the average costs one subtraction and one addition instead of a loop.
    /// </summary>
    private Vector2[] trackingTargetPositionHistory = new Vector2[5]; // 追跡位置の履歴.
	private int historyCount;

    // ショップの経験値エフェクトの演出用カメラズーム.
	[SerializeField] private iTween.EaseType expEffectEaseType;
	[SerializeField] private float expEffectTime;
	[SerializeField] private float expEffectReturnTime;
	[SerializeField] private float expEffectReturnDelay;
    [SerializeField] private float expEffectMargin = 2;
    private float expEffectFromCameraSize;
    private float expEffectToCameraSize;  // ズームアウト後のカメラサイズ.
    private Vector3 zoomShopExpEffectBasePosition = Vector3.zero;    // z軸補正済みの演出開始時のカメラ位置.
	private Vector3 cameraTargetPosition = Vector3.zero; // カメラの移動先.


	/// <summary>
	/// Advances time by one frame and returns the next camera position; it also resizes the camera
	/// and can end a Move and fire its callback as side effects.
	/// </summary>
	private Vector2 _GetNextPosition(Vector2 cur) {
		elapsedTime += Time.deltaTime;
		float t = Mathf.Clamp01(elapsedTime / estimatedTime);

		Vector2 nextPosition = cur;

		// final size アップデートで反映. 

		if (firstCameraSize != targetCameraSize) {
			s_Camera.orthographicSize =  Mathf.Lerp(firstCameraSize, targetCameraSize, t);
		}

		switch (mode) {
			case Mode.None: 
				break;
			case Mode.Tracking:
				Vector2 trackingPosition = trackingTarget.position;
				trackingPosition = trackingPosition + trackingOffset;
				// Swaps the oldest slot's contribution in the running sum for the newest position.
				// For example, with five slots seeded at (0,0) and the target jumping to (5,0),
				// the average reaches (1,0) on the first frame and (5,0) after five frames.
				sumTrackingTargetPosition = sumTrackingTargetPosition - trackingTargetPositionHistory [historyCount] + trackingPosition;
				trackingTargetPositionHistory [historyCount] = trackingPosition;
				historyCount = (historyCount + 1) % trackingTargetPositionHistory.Length;
				trackingPosition = sumTrackingTargetPosition / trackingTargetPositionHistory.Length;
				// The ease starts from the position captured at start and heads toward a moving
				// average, so the camera lags and smooths jitter instead of snapping. Tracking
				// never ends here; only StopTracking or another start changes the mode.
				nextPosition = (Vector2)Tween.easeInOutQuad(firstCameraPosition, trackingPosition, t);
				break;
			case Mode.Move:
				// Move ends when the full duration has elapsed or as soon as the screen is
				// touched. The callback then runs once and is cleared, before this frame's lerped
				// position is returned and applied.
				if (t >= 1) {
					mode = Mode.None;
				}

				if (TouchController.GetTouchingFlag()) {
					mode = Mode.None;
				}

				if (mode == Mode.None && m_OnComplete != null) {
                    m_OnComplete.Invoke();
					m_OnComplete = null;
				}

				nextPosition = Vector2.Lerp(firstCameraPosition, m_TargetPosition, t);
				break;
		}
		return nextPosition;
	}

	void Update () {
		switch (mode) {
			case Mode.None: break;
			case Mode.Tracking:
			case Mode.Move:
				Vector3 position = transform.position;
				Vector3 nextPosition = _GetNextPosition (position);
				// Keeps the camera's depth; only x and y follow the computed position.
				nextPosition.z = position.z;
				transform.position = nextPosition;
				break;
			// iTween moves the transform in this mode, so Update leaves it alone.
			case Mode.ShopExpEffect:
				break;
		}
	}

	/**
		カメラの目標地点、速さ、サイズの初期化.
	 */
	private void _ResetParam(Mode mode, Vector2 targetPosition, float speed) {
		// Must run after _SetTargetCameraSize, because sizeScaleTime reads targetCameraSize. The
		// duration is the longer of travel and resize time. Example: a distance of 10 at speed 5
		// gives 2 s, and a size change from 8 to 4 with coefficient 0.2 gives 4 / (5 × 0.2) = 4 s,
		// so both finish together after 4 s. Every start also calls UIController.AllPopUpClose.
		this.mode = mode;
		elapsedTime = 0;
		firstCameraPosition = transform.position;
		firstCameraSize = s_Camera.orthographicSize;
		
		float travelTime = (firstCameraPosition - targetPosition).magnitude / speed;
		float sizeScaleTime = Mathf.Abs(firstCameraSize - targetCameraSize) / (speed * sizeMoveCoefficient);

		estimatedTime = Mathf.Max(travelTime, sizeScaleTime);
		UIController.AllPopUpClose();
	}

	private void _StartTracking(Transform target, Vector2 offset) {
		_StartTracking(target, offset, trackingCameraSpeed, trackingCameraSize);
	}

	private void _StartTrackingHighSpeed(Transform target, Vector2 offset, float size) {
		_StartTracking(target, offset, trackingCameraHighSpeed, size);
	}

	private void _StartTrackingWithSpeed(Transform target, Vector2 offset, float speed, float size) {
		_StartTracking(target, offset, speed, size);
	}

	/// <summary>
	/// Fills every history slot with the current target position so the first averages are not
	/// pulled toward stale positions from an earlier tracking.
	/// </summary>
	private void _StartTracking(Transform target, Vector2 offset, float cameraSpeed, float cameraSize) {
		Vector2 position = target.position;
		position += offset;

		sumTrackingTargetPosition = Vector3.zero;
		for (var i = 0; i < trackingTargetPositionHistory.Length; ++i) {
			sumTrackingTargetPosition += position;            
			trackingTargetPositionHistory[i] = position;
		}

		_SetTargetCameraSize(cameraSize);
		_ResetParam(Mode.Tracking, position, cameraSpeed);
		// The target and offset are read by _GetNextPosition from the next Update on.
		trackingTarget = target;
		trackingOffset = offset;
	}

	private void _StopTracking() {
		mode = Mode.None;
	}

	private void _MoveAndSpeed(Vector2 position, float cameraSize, float speed, System.Action onComplete) {
		m_TargetPosition = position;
		m_OnComplete = onComplete;

		_SetTargetCameraSize(cameraSize);
		_ResetParam(Mode.Move, position, speed);
	}

	private void _Move(Vector2 position, float cameraSize, bool highSpeed, System.Action onComplete) {
		m_TargetPosition = position;
		m_OnComplete = onComplete;

		_SetTargetCameraSize(cameraSize);
		_ResetParam(Mode.Move, position, highSpeed ? moveCameraHighSpeed : moveCameraSpeed);
	}

	/// <summary>
	/// Only a size of exactly -1 keeps the current size. The mode is not changed, so an active move
	/// or tracking keeps driving the position on the next Update.
	/// </summary>
	private void _InstantMove(Vector3 position, float size) {
		transform.position = position;
		if (size != -1) {
			s_Camera.orthographicSize = size;
		}
	}

    /// <summary>
    /// A negative size means "keep the current size"; this is why the public methods default to -1.
    /// </summary>
    private void _SetTargetCameraSize(float cameraSize)
    {
        if (cameraSize < 0)
        {
			targetCameraSize = s_Camera.orthographicSize;
        }
        else
        {
            targetCameraSize = cameraSize;
        }
    }

	void Awake()
	{
		// Every static method reads these two fields; until this runs, Get returns null and the
		// guarded methods do nothing.
		sInstance = this;
		s_Camera = GetComponent<Camera>();
	}

	public static void StartTracking(Transform target, Vector2 offset) {
		if (sInstance)
			sInstance._StartTracking(target, offset);
	}

	public static void StartTrackingHighSpeed(Transform target, Vector2 offset, float cameraSize = -1)
	{
		if (sInstance)
			sInstance._StartTrackingHighSpeed(target, offset, cameraSize);
	}

	public static void StartTrackingToDefaultSize(Transform target, Vector2 offset) {
		if (sInstance)
			sInstance._StartTrackingWithSpeed(target, offset, sInstance.trackingCameraSpeed, DEFAULT_SIZE);
    }

	public static void StartTrackingToDefaultSizeHighSpeed(Transform target, Vector2 offset) {
		if (sInstance)
			sInstance._StartTrackingWithSpeed(target, offset, sInstance.trackingCameraHighSpeed, DEFAULT_SIZE);
	}

	public static void StartTrackingWithDetail(Transform target, Vector2 offset, float speed, float size) {
		if (sInstance)
			sInstance._StartTrackingWithSpeed(target, offset, speed, size);
	}

	public static void StopTracking() {
		if (sInstance)
			sInstance._StopTracking();
	}

	/// <summary>
	/// Unlike Move, the speed is passed in directly instead of taken from the serialized move
	/// speeds.
	/// </summary>
	public static void MoveAndSpeed(Vector2 position, float cameraSize = -1, float speed = 8, System.Action onComplete = null) {
		if (sInstance)
			sInstance._MoveAndSpeed(position, cameraSize, speed, onComplete);
	}

	public static void Move(Vector2 position, float cameraSize = -1, System.Action onComplete = null) {
		if (sInstance)
			sInstance._Move(position, cameraSize, false, onComplete);
	}

	public static void MoveHighSpeed(Vector2 position, float cameraSize = -1, System.Action onComplete = null) {
		if (sInstance)
			sInstance._Move(position, cameraSize, true, onComplete);
	}

	public static void InstantMove(Vector3 position, float size = -1) {
		if (sInstance)
			sInstance._InstantMove(position, size);
	}

	public static bool IsMoved() {
		// True in any active mode, including the zoom effect.
		return sInstance && sInstance.mode != Mode.None;
	}

	public static bool IsTrackingFinish() {
		// Compares elapsed and estimated time only, whatever the current mode is.
		return sInstance && sInstance.IsFinish();
	}

	public static Vector3 Position {
		get {
			if (sInstance == null) {
				return Vector3.zero;
			}
			return sInstance.transform.position;
		}
	}

	/**
		スクリーン座標[0,0], [1136,720]
		$params Vector3 screenPoint: スクリーン座標.
		$return Ray at screenPoint.
	 */
	public static Ray GetRay(Vector3 screenPoint) {
		return s_Camera.ScreenPointToRay(screenPoint);
	}

	// ショップの販売時経験値エフェクトの演出用カメラズーム.

	/**
		カメラをズームして指定した座標のショップ経験値演出を見せる.
		$params Vector3 pos: 最初に中心に映したいワールド座標.
	 */
	public static void ZoomShopExpEffect(Vector3 pos) 
	{
        sInstance._ZoomShopExpEffect((Vector2)pos);
	}

	/// <summary>
	/// Returns the corner of the CATHOUSE collider bounds, grown by expEffectMargin in x and y,
	/// that lies farthest from v. Example: v (0,0), bounds (1,1)..(3,2), margin 2 give corners
	/// (-1,-1), (5,4), (-1,4) and (5,-1) with squared distances 2, 41, 17 and 26, so (5,4) is
	/// returned. If the object is missing, v itself comes back.
	/// </summary>
	private Vector2 _GetCatHouseFarPoint(Vector2 v) {
		GameObject catHouse = GameObject.Find("Game/CATHOUSE");

		if(catHouse == null) return v; // ネコ小屋が見つからない.

		Vector2 zoomCenter = v;
		Vector3 offset = new Vector3(expEffectMargin, expEffectMargin);
		Bounds b = catHouse.GetComponent<Collider>().bounds;

		Vector2 p1 = b.min - offset;
		Vector2 p2 = b.max + offset;

		Vector2[] aPointOfCatHouse = new Vector2[4];
		aPointOfCatHouse[0] = p1;
		aPointOfCatHouse[1] = p2;
		aPointOfCatHouse[2] = new Vector3(p1.x, p2.y);
		aPointOfCatHouse[3] = new Vector3(p2.x, p1.y);

		Vector2 maxCatHousePoint = aPointOfCatHouse[0];
		float maxPointDistanceSq = (maxCatHousePoint - zoomCenter).sqrMagnitude;
		for (int i = 1; i < aPointOfCatHouse.Length; i++) {
			float dsq = (aPointOfCatHouse[i] - zoomCenter).sqrMagnitude;
			if (maxPointDistanceSq < dsq) {
				maxCatHousePoint = aPointOfCatHouse[i];
				maxPointDistanceSq = dsq;
			}
		}

		return maxCatHousePoint;
	}

	private void _StopZoomShopEffect() {
		// Re-enables touch and halts this object's tweens, so no completion callback follows.
		TouchController.m_TouchableFlag = true;
		iTween.Stop(gameObject);
	}

    public static bool IsPlayingShopExpEffect()
    {
        if (sInstance == null)
        {
            return false;
        }
        return sInstance.mode == Mode.ShopExpEffect;
    }

	/// <summary>
	/// Frames pos together with the far cat-house corner. Example: pos (0,0), corner (5,4), margin
	/// 2 push pos 4 units away to about (-3.12,-2.50). The centre p is then about (0.94,0.75), and
	/// the needed half-height is the larger of 3.25 and the height-scaled x distance.
	/// </summary>
	private void _ZoomShopExpEffect(Vector2 pos) {
        if (mode != Mode.None)
        {
            return;
        }

        mode = Mode.ShopExpEffect;
		TouchController.m_TouchableFlag = false;

		Vector2 zoomCenter = _GetCatHouseFarPoint(pos);

		// カメラを移動する分.
		pos += (pos - zoomCenter).normalized * (expEffectMargin + expEffectMargin);

		Vector3 p = (pos + zoomCenter) * 0.5f;

		Debug.Log(pos + " " + zoomCenter);
		expEffectFromCameraSize = s_Camera.orthographicSize;

        float yDis = Mathf.Abs(zoomCenter.y - p.y);
        // orthographicSize is a half-height, so the horizontal half-extent is turned into the
        // half-height that would show it: for 1136×720 pixels, 4.06 becomes about 2.57.
        float xDis = Mathf.Abs(zoomCenter.x - p.x) * s_Camera.pixelHeight / s_Camera.pixelWidth; // スクリーン読み込み時に大体2/3になる.
        expEffectToCameraSize = Mathf.Max(xDis, yDis);
        // The effect only ever zooms out: a current size of 8 stays 8 even when the frame needs
        // only 3.25.
        expEffectToCameraSize = Mathf.Max(expEffectToCameraSize, expEffectFromCameraSize); // 一度ズームした後に再度ズームしない.

        zoomShopExpEffectBasePosition = transform.position;

		p.z = transform.position.z;
		cameraTargetPosition = p;

		// On arrival _OnCompleteZoomShopExpEffect runs, restoring touch and the None mode.
		iTween.MoveTo(gameObject, iTween.Hash(
			"position", p,
            "time", expEffectTime,
			"easetype", expEffectEaseType,
			"onupdatetarget", gameObject,
			"onupdate", "_UpdateZoomOutShopExpEffect",
			"oncompletetarget", gameObject,
			"oncomplete", "_OnCompleteZoomShopExpEffect"
		));
	}

	private void _UpdateZoomOutShopExpEffect() {
        // Progress is the fraction of the base-to-target distance already covered: 1 at the target
        // and 0 back at the base. This lets the same handler zoom out on the way there and back in
        // on a return trip.
        float t = Mathf.Clamp01(1 - (transform.position - cameraTargetPosition).magnitude /
			                   (zoomShopExpEffectBasePosition - cameraTargetPosition).magnitude);
        s_Camera.orthographicSize =  Mathf.Lerp(expEffectFromCameraSize, expEffectToCameraSize, t);
	}

	private void _OnCompleteZoomOutShopExpEffect() {
		// Tweens back to the saved start position after expEffectReturnDelay; the shared update
		// handler shrinks the size toward expEffectFromCameraSize as the camera nears that
		// position.
		iTween.MoveTo(gameObject, iTween.Hash(
			"position", zoomShopExpEffectBasePosition,
            "time", expEffectReturnTime,
			"easetype", expEffectEaseType,
			"onupdate", "_UpdateZoomOutShopExpEffect",
			"onupdatetarget", gameObject,
			"oncomplete", "_OnCompleteZoomShopExpEffect",
			"oncompletetarget", gameObject,
			"delay", expEffectReturnDelay
		));
	}

	private void _OnCompleteZoomShopExpEffect() {
		// The guard means a completion arriving after another mode has taken over changes nothing.
		if (mode == Mode.ShopExpEffect)
        {
		    TouchController.m_TouchableFlag = true;
            mode = Mode.None;
        }
	}

	public bool IsFinish() {
		if (elapsedTime >= estimatedTime) return true;
		return false;
	}

	/// 指定座標が画面外であるかをチェックする
	static public bool OutOfScreen(Vector2 targetPosition, float radius) {
		Camera cam = GameCamera.Get ();
		if(cam == null) return false;

		Vector3 pos = cam.transform.position;

		float height = cam.orthographicSize;
		float width = cam.aspect * height;

		float cx = pos.x;
		float cy = pos.y;

		float tx = targetPosition.x;
		float ty = targetPosition.y;
		float clampedX = Mathf.Clamp (tx, cx - width, cx + width);
		float clampedY = Mathf.Clamp (ty, cy - height, cy + height);

		float deltaX = clampedX-tx;
		float deltaY = clampedY-ty;

		return deltaX*deltaX + deltaY*deltaY > radius * radius;
	}
}

// ---------- GameObject の便利メソッドたち ----------

public static class GameObjectExtension
{
	// 自分及び、親に存在するコンポーネント.

    public static T GetComponentInParents<T>(this GameObject go) where T : Component
    {
        if (go == null)
        {
            return null;
        }

        T result = go.GetComponent<T>();
        if (result == null)
        {
            for (Transform tr = go.transform.parent; tr != null && result == null; tr = tr.parent)
            {
                result = tr.gameObject.GetComponent<T>();
            }
        }
	    return result;
    }

    // ワールド座標.

    public static void SetPosition(this GameObject go, Vector3 pos) {
		go.transform.position = pos;
	}

    public static void SetlocalPosition(this GameObject go, Vector3 pos) {
		go.transform.localPosition = pos;
	}

    public static void SetlocalOneScale(this GameObject go) {
		go.transform.localScale = Vector3.one;
	}

	public static void SetParent(this GameObject go, Transform parent) {
		// Assigning Transform.parent keeps the object's world position, adjusting its local
		// transform.
		go.transform.parent = parent;
	}

	public static Vector3 GetlocalPosition(this GameObject go) {
		return go.transform.localPosition;
	}
}
