/*
 * Turns a house decoration into a place that characters can enter through a window or the front
 * door, or ride on top of. While they are inside, it switches the door, window, light and smoke
 * models. An int bitmask records which entry-point slots are taken. IsUsable claims the first free
 * slot within reach and builds a RoutineParam of world-space points, and Finish releases that
 * slot's bits. Counters for open-door requests, occupants and animation locks make the models
 * revert only when the last request or occupant is gone. A static list of live instances lets
 * GetRandomDecoHouse pick a house that still has a free slot.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// 家オブジェクト
/// Scene上にオブジェクトが固定配置
/// </summary>
public class HouseWithPhenom : DecopartsManager
{
	[SerializeField] private static int MAX_ENTERING_AND_WINDOW_COUNT = 1;
	[SerializeField] private static int MAX_ENTERING_COUNT = 2;
	[SerializeField] private static int MAX_RIDING_COUNT = 0;
	/// <summary>
	/// Static initializers run in textual order, so this sum reads the three counts above: 1 + 2 +
	/// 0 = 3 slots. Slot 0 is the window, slots 1 and 2 are the front door, and there are no riding
	/// slots. The sum sizes offsetOfEachChara and bounds the slot loop in IsUsable.
	/// </summary>
	private static int MAX_ACTION_COUNT = MAX_ENTERING_AND_WINDOW_COUNT + MAX_ENTERING_COUNT + MAX_RIDING_COUNT;

	/** 入り口 */
	[SerializeField] private List<Vector3> m_EntryPoints;
	/** 窓から入る時の挙動 */
	[SerializeField] private EnteringAndWindow m_EnteringAndWindowParam;
	/** 玄関から入る時の挙動 */
	[SerializeField] private Entering m_EnteringParam;
	/** 屋根に登る時の挙動 */
	[SerializeField] private Riding m_RidingParam;
	/** 入った時でない状態のドアモデル */
	[SerializeField] private List<GameObject> m_CloseDoorObjects;
	/** 入った時のドアモデル */
	[SerializeField] private List<GameObject> m_OpenDoorObjects;
	/** 電気がOnの時のモデル */
	[SerializeField] private List<GameObject> m_LightOnObjects;
	/** 電気がOffの時のモデル */
	[SerializeField] private List<GameObject> m_LightOffObjects;
	/** 煙突の煙エフェクト */
	[SerializeField] private List<ParticleEmitter> m_SmokeParticles;
	/** 閉じた窓のモデル */
	[SerializeField] private List<GameObject> m_CloseWindowObjects;
	/** 開いた窓のモデル */
	[SerializeField] private List<GameObject> m_OpenWindowObjects;
	/** オブジェクトが使用しているアニメーション名 */
	[SerializeField] private List<string> m_PhenomAnimationNames;
	/** 再生するまでに消しておくオブジェクト */
	[SerializeField] private List<GameObject> m_PhenomObjects;
	/** 開いているドアの管理カウント */
	private int m_OpenDoorRequestCount;
	/** 中にいる人数 */
	private int m_EnteringCount;
	/** アニメーション操作受付のブロックカウント */
	private int m_LockRequestCount;
	/** 最後に退出した時間 */
	private float m_LastExitTime;
	/** 次の退出が許可される為のインターバル */
	[SerializeField] private float m_ExitRoomInterval = 1.0f;
	/** 使用状況（bit16つなげて1個の値として使用） */
	private int m_UseMask;
	/** キャラの立ち位置がオブジェクトからずれないよう調整する */
	[SerializeField] private float[] offsetOfEachChara = new float[MAX_ACTION_COUNT];

	/// <summary>
	/// Cached in Awake from this object's Animation component. PlayPhenomAnimation tolerates it
	/// being null.
	/// </summary>
	Animation decoAnimation;

	/// <summary>
	/// Shared by every house. Each instance adds itself in Awake and removes itself in OnDestroy,
	/// so GetRandomDecoHouse sees only live houses.
	/// </summary>
	private static List<HouseWithPhenom> decoHouses = new List<HouseWithPhenom>();

	#region PublicMethod

	public override Vector3[] GetEntryPoints ()
	{
		return RevisionTurn (m_EntryPoints.ToArray ());
	}

	public override bool IsBusy ()
	{
		return (m_UseMask != 0);
	}

	public override bool IsAllBusy ()
	{
		// Builds a mask with one bit per entry point. For example, 3 points give (1 << 3) - 1 = 7
		// (binary 111), so the result is true only when all three bits are set. An empty list
		// gives mask 0, which counts as all busy.
		int use_mask = (1 << m_EntryPoints.Count) - 1;
		return ((m_UseMask & use_mask) == use_mask);
	}

	public override bool IsBusyByEntryPoint (int entryPointIndex)
	{
		// Bit i of m_UseMask stands for entry point i, as set by IsUsable.
		return ((m_UseMask & (1 << entryPointIndex)) != 0);
	}

	public override bool IsPlayingAnimation ()
	{
		return IsAllBusy ();
	}

	public void Finish (int useMask)
	{
		// Expects the useMask from the RoutineParam that IsUsable returned. Each call decrements
		// the occupant count once, so it should pair with exactly one successful IsUsable. Lights
		// and smoke go off only once that count reaches zero.
		m_UseMask &= ~(useMask);
		m_EnteringCount--;
		
		SetLight (false);
		SetSmog (false);
	}

	#endregion

	#region UnityMethod
	protected override void Awake ()
	{
		base.Awake();
		m_UseMask = 0;
		m_EnteringCount = 0;
		// Registers this house for GetRandomDecoHouse.
		HouseWithPhenom.decoHouses.Add (this);
		decoAnimation = this.transform.GetComponent<Animation>();
	}

	private void OnDestroy ()
	{
		HouseWithPhenom.decoHouses.Remove (this);
	}

	public static HouseWithPhenom GetRandomDecoHouse ()
	{
		if (HouseWithPhenom.decoHouses.Count == 0) {
			return null;
		}

		// Keeps houses that are non-null (Unity reports destroyed objects as null), whose
		// objManager reports IsFixed, and that still have a free slot.
		var house_array = HouseWithPhenom.decoHouses.Where (house => {
			return (house != null) && (house.objManager != null) && (house.objManager.IsFixed() && !house.IsAllBusy());
		});

		if (house_array.Count() <= 0) {
			return null;
		}

		// The int overload of Random.Range excludes its max, so any index from 0 to Count - 1 can
		// be picked.
		return house_array.ToArray () [UnityEngine.Random.Range (0, house_array.Count ())];
	}

	protected override DecopartsManager.Param IsUsable (Character chara)
	{
		if (IsAllBusy ())
		{
			return null;
		}

		// Uses the character's offset from the house in local space, so it can be compared with
		// the entry points after RevisionTurn.
		Vector3 p = chara.transform.localPosition - this.transform.localPosition;

		// Slots are scanned in index order, so the window slot wins when several free slots are in
		// range. m_EntryPoints must hold an entry for each index the loop reaches.
		for (int i = 0; i < MAX_ACTION_COUNT; i++) {
			if (IsBusyByEntryPoint (i)) {
				continue;
			}

			Vector3 e = RevisionTurn (m_EntryPoints [i]);
			// Compares squared distances, which avoids a square root.
			if ((e - p).sqrMagnitude > ENTRY_DISTANCE_LIMIT_SQR) {
				continue;
			}

			RoutineParam param = new RoutineParam();

			// For example, slot 2 gives mask 4, and Finish later clears the same bit.
			param.useMask = (1 << i);
			param.entryPoint = TransformPoint (m_EntryPoints [i]);

			// 侵入方法選択
			if (i < MAX_ENTERING_AND_WINDOW_COUNT) {
				// 窓から侵入
				param.actionType = ActionType.WINDOW;
				// MemberwiseClone is shallow, so the clone still shares the serialized lists.
				// AdjustPosList returns new lists, which leaves the inspector template untouched.
				param.enteringAndWindowParams = (EnteringAndWindow) m_EnteringAndWindowParam.Clone ();
				// The per-slot z offset is applied in local space first; TransformPointList then
				// converts the shifted points to world space.
				param.enteringAndWindowParams.toDoorPoints = AdjustPosList(param.enteringAndWindowParams.toDoorPoints, i);
				param.enteringAndWindowParams.thresholdPoints = AdjustPosList(param.enteringAndWindowParams.thresholdPoints, i);
				param.enteringAndWindowParams.stayPoint = AdjustPos(param.enteringAndWindowParams.stayPoint, i);
				param.enteringAndWindowParams.windowFromPoint = AdjustPos(param.enteringAndWindowParams.windowFromPoint, i);
				param.enteringAndWindowParams.windowThresholdPoint = AdjustPos(param.enteringAndWindowParams.windowThresholdPoint, i);
				param.enteringAndWindowParams.windowToPoint = AdjustPos(param.enteringAndWindowParams.windowToPoint, i);
				param.enteringAndWindowParams.toDoorPoints = TransformPointList (param.enteringAndWindowParams.toDoorPoints);
				param.enteringAndWindowParams.thresholdPoints = TransformPointList (param.enteringAndWindowParams.thresholdPoints);
				param.enteringAndWindowParams.stayPoint = TransformPoint (param.enteringAndWindowParams.stayPoint);
				param.enteringAndWindowParams.windowFromPoint = TransformPoint (param.enteringAndWindowParams.windowFromPoint);
				param.enteringAndWindowParams.windowThresholdPoint = TransformPoint (param.enteringAndWindowParams.windowThresholdPoint);
				param.enteringAndWindowParams.windowToPoint = TransformPoint (param.enteringAndWindowParams.windowToPoint);
			} else if (i < MAX_ENTERING_AND_WINDOW_COUNT + MAX_ENTERING_COUNT) {
				// 玄関から侵入
				param.actionType = ActionType.ENTERING;
				param.enteringParams = (Entering) m_EnteringParam.Clone ();
				param.enteringParams.toDoorPoints = AdjustPosList(param.enteringParams.toDoorPoints, i);
				param.enteringParams.thresholdPoints = AdjustPosList(param.enteringParams.thresholdPoints, i);
				param.enteringParams.stayPoint = AdjustPos(param.enteringParams.stayPoint, i);
				param.enteringParams.toDoorPoints = TransformPointList (param.enteringParams.toDoorPoints);
				param.enteringParams.thresholdPoints = TransformPointList (param.enteringParams.thresholdPoints);
				param.enteringParams.stayPoint = TransformPoint (param.enteringParams.stayPoint);
			} else if (i < MAX_ENTERING_AND_WINDOW_COUNT + MAX_ENTERING_COUNT + MAX_RIDING_COUNT) {
				// 上に乗る
				param.actionType = ActionType.RIDE;
				param.ridingParams = (Riding) m_RidingParam.Clone ();
				// AdjustPosArray returns a new array, so the shared landingPoints of the template
				// is not altered.
				param.ridingParams.landingPoints = AdjustPosArray(param.ridingParams.landingPoints, i);
				param.ridingParams.sleepPoint = AdjustPos(param.ridingParams.sleepPoint, i);
				param.ridingParams.landingPoints = TransformPoint (param.ridingParams.landingPoints);
				param.ridingParams.sleepPoint = TransformPoint (param.ridingParams.sleepPoint);
			}
		
			// The slot is claimed and the occupant counted before returning, so the next caller
			// skips this slot.
			m_UseMask |= param.useMask;
			m_EnteringCount++;

			return CreateParam(CharacterState.Decoparts_HouseWithPhenom, param);
		}

		// Returned when every free slot is out of reach.
		return null;
	}

	public void PlayPhenomAnimation ()
	{
		if (decoAnimation != null && m_PhenomAnimationNames.Count > 0)
		{
			// Stops any playing clip so the chosen one starts from the beginning.
			if (decoAnimation.isPlaying){
				decoAnimation.Stop ();
			}
			
			// Chooses the first or second name in m_PhenomAnimationNames. The "___turn" variant is
			// used when IsTurned reports true.
			if (Random.value > ENTRY_DISTANCE_LIMIT_SQR){
				if (IsTurned()) {decoAnimation.Play (m_PhenomAnimationNames[0] + "___turn");}
				else {decoAnimation.Play(m_PhenomAnimationNames[0]);}
			} else {
				if (IsTurned()) {decoAnimation.Play (m_PhenomAnimationNames[1] + "___turn");}
				else {decoAnimation.Play(m_PhenomAnimationNames[1]);}
			}
		}
	}

	public override bool IsAnimationEnable ()
	{
		// Decoration animation is allowed only while no slot is claimed.
		return !IsBusy ();
	}

	public void RequestLockAnimation(bool isLock)
	{
		if (isLock) {
			// Locks nest: the lock holds while the count is above zero, so each true call needs a
			// matching false call.
			++m_LockRequestCount;
		}
		else {
			--m_LockRequestCount;
		}
	}

	/// <summary>
	/// 一人一人の立ち位置がオブジェクトからずれないように調整する
	/// </summary>
	/// <returns>インデックスを受け取り、offsetOfEachCharaの内容に応じてオブジェクトの立ち位置がずれる</returns>
	private Vector3 AdjustPos(Vector3 pos, int index)
	{
		float offset = 0;
		// Indices past the array get no offset. For example, with offsets {0, 0.5, -0.5}, slot 1
		// moves each point +0.5 along local z.
		if (index < offsetOfEachChara.Length) { offset = offsetOfEachChara.ElementAtOrDefault (index); }
		pos.z += offset;
		return pos;
	}

	private List<Vector3> AdjustPosList(List<Vector3> posList, int index)
	{
		// Builds a new list rather than editing posList, which may belong to the serialized
		// template.
		List<Vector3> list = new List<Vector3>();
		foreach(Vector3 pos in posList)
		{
			list.Add(AdjustPos(pos, index));
		}
		return list;
	}

	private Vector3[] AdjustPosArray(Vector3[] array, int index)
	{
		Vector3[] newArray = new Vector3[array.Length];
		for(int i = 0; i < array.Length; ++i)
		{
			newArray[i] = AdjustPos(array[i], index);
		}
		return newArray;
	}
	
	/// <summary>
	/// ドアを開く
	/// 入室時、退室時に動作する
	/// </summary>
	public void OpenDoor ()
	{
		// ドアの開閉
		m_CloseDoorObjects.ForEach (o => o.SetActive (false));
		m_OpenDoorObjects.ForEach (o => o.SetActive (true));
		// Counts openers. For example, two characters open the door (count 2); the first close
		// leaves it open (count 1), and the second close shuts it (count 0).
		m_OpenDoorRequestCount++;
	}

	/// <summary>
	/// ドアを閉じる
	/// 入室後、退室後に動作する
	/// </summary>
	public void CloseDoor ()
	{
		m_OpenDoorRequestCount--;
		// The closed models come back only when the last outstanding open request is closed.
		if (m_OpenDoorRequestCount == 0) {
			m_CloseDoorObjects.ForEach (o => o.SetActive (true));
			m_OpenDoorObjects.ForEach (o => o.SetActive (false));
		}
	}

	/// <summary>
	/// ドアの状態をリセットする（開かれている为に閉じる）
	/// </summary>
	public void ResetDoor ()
	{
		// Drops every outstanding request at once. The forced setters below ignore how many
		// characters are inside.
		m_OpenDoorRequestCount = 0;
		m_CloseDoorObjects.ForEach (o => o.SetActive (true));
		m_OpenDoorObjects.ForEach (o => o.SetActive (false));

		// 証明を消す
		SetLightForce (false);
		// スモーク
		SetSmogForce (false);
	}

	/// <summary>
	/// 現象が起こる前のオブジェクトをリセットする
	/// </summary>
	public void ResetPhenomObject()
	{
		// Hides the objects that should not show before the animation plays, and stops any clip
		// already running.
		m_PhenomObjects.ForEach (o => o.SetActive (false));
		if (decoAnimation.isPlaying)
		{
			decoAnimation.Stop();
		}
	}

	/// <summary>
	/// 窓を開ける
	/// 窓から侵入の場合は、中で開ける
	/// </summary>
	public void OpenWindow ()
	{
		// The window keeps no counter: the latest call of OpenWindow or CloseWindow decides its
		// state.
		m_CloseWindowObjects.ForEach (o => o.SetActive (false));
		m_OpenWindowObjects.ForEach (o => o.SetActive (true));
	}

	/// <summary>
	/// 窓を閉じる
	/// 窓から侵入の場合は、外で閉じる
	/// </summary>
	public void CloseWindow ()
	{
		m_CloseWindowObjects.ForEach (o => o.SetActive (true));
		m_OpenWindowObjects.ForEach (o => o.SetActive (false));
	}

	/// <summary>
	/// 証明を点滅させる
	/// </summary>
	public void SetLight (bool isEnable)
	{
		// Turning the lights on always works. Turning them off waits until nobody is inside, so
		// when one of two occupants leaves, the lights stay on.
		if (isEnable) {
			m_LightOnObjects.ForEach (o => o.SetActive (true));
			m_LightOffObjects.ForEach (o => o.SetActive (false));
		}
		else if (!isEnable && m_EnteringCount == 0) {
			m_LightOnObjects.ForEach (o => o.SetActive (false));
			m_LightOffObjects.ForEach (o => o.SetActive (true));
		}
	}

	private void SetLightForce (bool isEnable)
	{
		// Unlike SetLight, this ignores the occupant count.
		m_LightOnObjects.ForEach (o => o.SetActive (isEnable));
		m_LightOffObjects.ForEach (o => o.SetActive (!isEnable));
	}

	/// <summary>
	/// 煙突から煙を流す
	/// </summary>
	public void SetSmog (bool isEnable)
	{
		// Follows the same rule as SetLight for each emitter: it starts emitting at once, but
		// stops only when m_EnteringCount is zero.
		m_SmokeParticles.ForEach (smoke => {
			if (isEnable) {
				smoke.emit = true;
			}
			else if (!isEnable && m_EnteringCount == 0) {
				smoke.emit = false;
			}
		});
	}

	private void SetSmogForce (bool isEnable)
	{
		m_SmokeParticles.ForEach (smoke => smoke.emit = isEnable);
	}

	public bool CanExitRoom ()
	{
		// Rate-limits exits across all occupants of this house, and the time is stamped only when
		// an exit is granted. With an interval of 1.0 and a grant at t=5.0, a call at 5.6 is
		// refused and one at 6.1 is granted.
		if (Time.time - m_LastExitTime > m_ExitRoomInterval) {
			m_LastExitTime = Time.time;
			return true;
		}
		return false;
	}

	public void PlayTapAnimation()
	{
		if (!IsAnimating() && !IsLockingAnimation()) {
			// Each tap clip plays only if it exists. When both exist, DecopartsTap2 is started
			// after DecopartsTap.
			if (GetComponent<Animation> ().GetClip ("DecopartsTap") != null) {
				GetComponent<Animation> ().Play ("DecopartsTap");
			}
			
			if ( GetComponent<Animation> ().GetClip ("DecopartsTap2") != null) {
				GetComponent<Animation> ().Play ("DecopartsTap2");
			}
		}
	}
	
	public void PlayAnimation ()
	{
		if (!IsAnimating () && !IsLockingAnimation()) {
			// The max of the int Random.Range is exclusive. For example, with 4 clips, i is 0, 1
			// or 2, giving "DecoHouse0" to "DecoHouse2".
			int i = Random.Range (0, GetComponent<Animation> ().GetClipCount () - 1);
			GetComponent<Animation> ().Play ("DecoHouse" + i);
		}
	}

	public bool IsAnimating ()
	{
		return decoAnimation.isPlaying;
	}

	private bool IsLockingAnimation()
	{
		return (m_LockRequestCount > 0);
	}

	#endregion

	#region Type
	/// <summary>
	/// IsUsable sets this per slot: WINDOW for slot 0, ENTERING for slots 1 and 2.
	/// </summary>
	public enum ActionType
	{
		RIDE,
		WINDOW,
		ENTERING,
	}

	/// <summary>
	/// 着地地点に上り、2分ぐらい休む
	/// </summary>
	[System.Serializable]
	public class Riding : System.ICloneable
	{
		/** 着地点女人地点 */
		public Vector3[] landingPoints;
		/** 休む地点（土台に沿う方向） */
		public Vector3 sleepPoint;
		/** 休み終わってから消えるまでの時間 */
		public int minSleepSec = 10;
		/** 休み終わってから消えるまでの時間 */
		public int maxSleepSec = 30;

		public object Clone ()
		{
			// Shallow copy: landingPoints still refers to the original array until IsUsable
			// replaces it.
			return MemberwiseClone();
		}
	}

	/// <summary>
	/// 玄関から入って、前に進んでからインターバルに消え、人間は柱の前に棒立ち
	/// </summary>
	[System.Serializable]
	public class Entering : System.ICloneable
	{
		public List<Vector3> toDoorPoints;
		public List<Vector3> thresholdPoints;
		public Vector3 stayPoint;
		public int minStaySec = 3;
		public int maxStaySec = 5;

		public object Clone ()
		{
			return MemberwiseClone();
		}
	}
	
	/// <summary>
	/// 窓から入って、入室後に物が置かれていて足に躓きつつ、インターバルに消え、人間は柱の前に棒立ち
	/// </summary>
	[System.Serializable]
	public class EnteringAndWindow : System.ICloneable
	{
		public List<Vector3> toDoorPoints;
		public List<Vector3> thresholdPoints;
		public Vector3 stayPoint;
		public Vector3 windowFromPoint;
		public Vector3 windowThresholdPoint;
		public Vector3 windowToPoint;
		public bool isLieProne;
		/** 休み終わってから消えるまでの時間 */
		public int minViewSec = 10;
		/** 休み終わってから消えるまでの時間 */
		public int maxViewSec = 30;

		public object Clone ()
		{
			return MemberwiseClone();
		}
	}

	/// <summary>
	/// Built by IsUsable. Only the params field that matches actionType is filled, and useMask is
	/// the value to pass back to Finish.
	/// </summary>
	public class RoutineParam
	{
		public int index;
		public int useMask;
		public Vector3 entryPoint;
		public ActionType actionType;
		public EnteringAndWindow enteringAndWindowParams;
		public Entering enteringParams;
		public Riding ridingParams;
	}
	#endregion
}
