/*
 * Runs a decorative house that characters can visit, with one entry slot for each of three
 * actions: look out of the window, go in and come back out, or rest on the roof. IsUsable hands
 * the first free slot near a character to it. It marks that slot's bit in m_UseMask, counts the
 * visitor in m_EnteringCount, and returns a RoutineParam whose waypoints are copied from a
 * template, shifted for that slot and moved into place by TransformPoint. Finish must later be
 * called with the same mask to free the slot. Every live house is kept in a static list for
 * GetRandomDecoHouse. Door, window, light and smoke visuals are swapped by activating object
 * lists, and counters decide when the door closes and when animations may play.
 */
using UnityEngine;
using Random = UnityEngine.Random;
using System;
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// おもちゃ風船の家クラス
/// </summary>
public class ToyBalloonHouse : DecopartsManager
{
	/// <summary>
	/// 窓の使用可能回数
	/// </summary>
	[SerializeField]
	private static int MAX_ENTERING_AND_WINDOW_COUNT = 1;

	/// <summary>
	/// ドアの使用可能回数
	/// </summary>
	[SerializeField]
	private static int MAX_ENTERING_COUNT = 1;

	/// <summary>
	/// 屋根の使用可能回数
	/// </summary>
	[SerializeField]
	private static int MAX_RIDING_COUNT = 1;

	/// <summary>
	/// 上記3つを足した値（最大行動回数）
	/// </summary>
	private static int MAX_ACTION_COUNT = MAX_ENTERING_AND_WINDOW_COUNT + MAX_ENTERING_COUNT + MAX_RIDING_COUNT;

	/// <summary>
	/// Per-slot z offsets read by AdjustPos, one entry per action slot (three with the default
	/// counts). An index past the end of the array gets an offset of 0.
	/// </summary>
	[SerializeField]
	private float[] offsetOfEachChara = new float[MAX_ACTION_COUNT];

	/// <summary>
	/// 入り口位置リスト
	/// </summary>
	[SerializeField]
	private List<Vector3> m_EntryPoints;

	/// <summary>
	/// 窓からリスト
	/// </summary>
	[Serializable]
	public class EnteringAndWindow : ICloneable
	{
		/// <summary>
		/// Clone uses MemberwiseClone, which is a shallow copy, so a clone shares these lists with
		/// the serialized template. IsUsable therefore replaces them with new lists instead of
		/// editing them in place.
		/// </summary>
		public List<Vector3> toDoorPoints;
		public List<Vector3> thresholdPoints;
		public Vector3 stayPoint;
		public Vector3 windowFromPoint;
		public Vector3 windowThresholdPoint;
		public Vector3 windowToPoint;
		public bool isLieProne;
		public int minViewSec =  10;
		public int maxViewSec = 30;
		
		/// <summary>
		/// Shallow copy: value-type fields such as the points and second ranges are copied, while
		/// reference fields still point to the template's objects.
		/// </summary>
		public object Clone(){
			return this.MemberwiseClone();
		}
	}
	
	/// <summary>
	/// ドアからリスト
	/// </summary>
	[Serializable]
	public class Entering : ICloneable
	{
		/// <summary>
		/// As with the window template, the point lists stay shared after Clone until IsUsable
		/// swaps in adjusted copies.
		/// </summary>
		public List<Vector3> toDoorPoints;
		public List<Vector3> thresholdPoints;
		public Vector3 stayPoint;
		public int minStaySec = 3;
		public int maxStaySec = 5;
		
		public object Clone(){
			return this.MemberwiseClone();
		}
	}

	/// <summary>
	/// 屋根リスト
	/// </summary>
	[Serializable]
	public class Riding : ICloneable
	{
		/// <summary>
		/// The array is shared after Clone, so AdjustPosArray builds a new one rather than changing
		/// it.
		/// </summary>
		public Vector3[] landingPoints;
		public Vector3 sleepPoint;
		public int minSleepSec = 10;
		public int maxSleepSec = 30;
		
		public object Clone(){
			return this.MemberwiseClone();
		}
	}

	/// <summary>
	/// 家に来た後、何をするか
	/// </summary>
	public enum ActionType
	{
		/// <summary>
		/// The enum order differs from the slot order: IsUsable maps slot 0 to WINDOW, slot 1 to
		/// ENTERING and slot 2 to RIDE.
		/// </summary>
		RIDE, // 屋根に乗って休憩する
		WINDOW, // 入って窓から外を見る
		ENTERING, // 入って出る
	}
	
	/// <summary>
	/// パラメータクラス
	/// </summary>
	public class RoutineParam
	{
		public int index;
		/// <summary>
		/// Holds a single bit (1 &lt;&lt; slot), which is the value Finish expects in order to
		/// release the slot.
		/// </summary>
		public int useMask;
		public Vector3 entryPoint;
		public ActionType actionType;
		public EnteringAndWindow enteringAndWindowParams;
		public Entering enteringParams;
		public Riding ridingParams;
	}

	/// <summary>
	/// アクションごとのパラメータ
	/// </summary>
	[SerializeField]
	private EnteringAndWindow m_EnteringAndWindowParam;
	[SerializeField]
	private Entering m_EnteringParam;
	[SerializeField]
	private Riding m_RidingParam;
	
	/// <summary>
	/// ドアを閉じている時のオブジェクト
	/// </summary>
	[SerializeField]
	private List<GameObject> m_CloseDoorObjects;

	/// <summary>
	/// ドアを開けている時のオブジェクト
	/// </summary>
	[SerializeField]
	private List<GameObject> m_OpenDoorObjects;

	/// <summary>
	/// ライトオン演出のオブジェクト
	/// </summary>
	[SerializeField]
	private List<GameObject> m_LightOnObjects;

	/// <summary>
	/// ライトオフ演出のオブジェクト
	/// </summary>
	[SerializeField]
	private List<GameObject> m_LightOffObjects;

	/// <summary>
	/// 煙
	/// </summary>
	[SerializeField]
	private List<ParticleEmitter> m_SmokeParticles;

	/// <summary>
	/// 窓をを閉じている時のオブジェクト
	/// </summary>
	[SerializeField]
	private List<GameObject> m_CloseWindowObjects;

	/// <summary>
	/// 窓をを開けている時のオブジェクト
	/// </summary>
	[SerializeField]
	private List<GameObject> m_OpenWindowObjects;

	/// <summary>
	/// デコレーションアニメーション
	/// </summary>
	[SerializeField]
	private Animation decoAnimation;

	/// <summary>
	/// ドアを開けるためのリクエスト数
	/// </summary>
	private int m_OpenDoorRequestCount;

	/// <summary>
	/// 入室中のキャラの数
	/// </summary>
	private int m_EnteringCount;

	/// <summary>
	/// アニメーションロックリクエスト数
	/// </summary>
	private int m_LockRequestCount;

	/// <summary>
	/// 最後に退出した時間
	/// </summary>
	private float m_LastExitTime;
	
	/// <summary>
	/// Minimum number of seconds between two exits allowed by CanExitRoom.
	/// </summary>
	[SerializeField]
	private float m_ExitRoomInterval = 1.0f;
	
	/// <summary>
	/// 使われているかどうかのマスクフラグ
	/// </summary>
	private int m_UseMask;

	/// <summary>
	/// Registry shared by every house instance: Awake adds to it and OnDestroy removes from it.
	/// </summary>
	private static List<ToyBalloonHouse> decoHouses = new List<ToyBalloonHouse>();

	[SerializeField]
	private CharacterState changeState = CharacterState.Decoparts_ToyBalloonHouse;

	/// <summary>
	/// 入り口座標を返す
	/// </summary>
	/// <returns>入り口座標</returns>
	public override Vector3[] GetEntryPoints ()
	{
		return RevisionTurn(m_EntryPoints.ToArray());
	}

	/// <summary>
	/// 何かに使っているか
	/// </summary>
	/// <returns>The busy.</returns>
	public override bool IsBusy ()
	{
		return m_UseMask != 0;
	}

	/// <summary>
	/// 全部埋まっているか
	/// </summary>
	/// <returns>The busy.</returns>
	public override bool IsAllBusy ()
	{
		// Builds a mask with one bit per entry point. For example, 3 entry points give 0b111, so a
		// use mask of 0b101 means one slot is still free.
		int fillUseMask = ( 1 << m_EntryPoints.Count) - 1;
		
		return ((m_UseMask & fillUseMask) == fillUseMask);
	}

	/// <summary>
	/// 特定の入り口が使われているかどうか
	/// </summary>
	/// <returns><c>true</c>, if busy by entry point was ised, <c>false</c> otherwise.</returns>
	/// <param name="entryPointIndex">Entry point index.</param>
	public override bool IsBusyByEntryPoint (int entryPointIndex)
	{
		// Tests the bit that IsUsable set for this slot.
		return (m_UseMask & (1 << entryPointIndex)) != 0;
	}

	/// <summary>
	/// 全部埋まっているか（演出中扱い）
	/// </summary>
	/// <returns><c>true</c>, if playing animation was ised, <c>false</c> otherwise.</returns>
	public override bool IsPlayingAnimation ()
	{
		return IsAllBusy();
	}

	/// <summary>
	/// 行動終了
	/// </summary>
	/// <param name="useMask">Use mask.</param>
	public void Finish (int useMask)
	{
		// Clears only the given bits, so other visitors keep their slots. SetLight(false) and
		// SetSmog(false) take effect only once the count has dropped to zero.
		m_UseMask &= ~useMask;
		--m_EnteringCount;
		SetLight(false);
		SetSmog(false);
	}

	protected override void Awake ()
	{
		base.Awake ();
		m_UseMask = 0;
		m_EnteringCount = 0;
		// Counters start at zero before the house is registered and can be chosen.
		decoHouses.Add(this);
	}

	void OnDestroy(){
		decoHouses.Remove(this);
	}

	public static ToyBalloonHouse GetRandomDecoHouse() {
		if (decoHouses.Count == 0) {
			return null;
		}
		
		// Skips entries that compare equal to null and houses whose objManager is missing or not
		// fixed, then keeps only houses with at least one free slot.
		ToyBalloonHouse[] usableHouses =
			decoHouses
			.Where(house=>house != null && house.objManager != null && house.objManager.IsFixed())
			.Where(house=>!house.IsAllBusy())
				.ToArray();
		
		if (usableHouses.Length <= 0) {
			return null;
		}
		
		// The integer Random.Range excludes its upper bound, so any index from 0 to Length-1 can
		// be returned.
		return usableHouses[UnityEngine.Random.Range(0, usableHouses.Length)];
	}

	public void PlayDecoAnimation() {
		// Starting the clip only when it is idle avoids restarting it on repeated calls.
		if (!decoAnimation.isPlaying) {
			decoAnimation.Play();
		}
	}
	
	/// <summary>
	/// 対象キャラクターが入りたいかどうか
	/// </summary>
	/// <returns>The usable.</returns>
	/// <param name="chara">Chara.</param>
	protected override Param IsUsable(Character chara)
	{
		if (IsAllBusy()) {
			return null;
		}
		
		// The character's offset from the house in local space, compared against the
		// turn-corrected entry points.
		Vector3 charaRelativePos = chara.transform.localPosition - this.transform.localPosition;
		// Slots are tried in order 0, 1, 2, so when several are free and close enough the lowest
		// index, the window action, wins.
		for(int i = 0; i < MAX_ACTION_COUNT ; i++)
		{
			if (IsBusyByEntryPoint (i)) {
				continue;
			}
			
			// 入り口から近いかどうか
			Vector3 entryPoint = RevisionTurn(m_EntryPoints[i]);
			// Squared lengths are compared so no square root is needed.
			if ((entryPoint - charaRelativePos).sqrMagnitude > ENTRY_DISTANCE_LIMIT_SQR) {
				continue;
			}

			RoutineParam returnParam = new RoutineParam ();
			returnParam.useMask = 1 << i;
			returnParam.entryPoint = TransformPoint (m_EntryPoints [i]);
			
			// 入り口のインデックスに応じてActionTypeを決める
			if (i < MAX_ENTERING_AND_WINDOW_COUNT) {
				returnParam.actionType = ActionType.WINDOW;
				returnParam.enteringAndWindowParams = (EnteringAndWindow) m_EnteringAndWindowParam.Clone();
				// Each point gets its slot offset in local coordinates first and is transformed
				// afterwards, so the shift follows the house's orientation.
				returnParam.enteringAndWindowParams.toDoorPoints = AdjustPosList(returnParam.enteringAndWindowParams.toDoorPoints, i);
				returnParam.enteringAndWindowParams.thresholdPoints = AdjustPosList(returnParam.enteringAndWindowParams.thresholdPoints, i);
				returnParam.enteringAndWindowParams.stayPoint = AdjustPos(returnParam.enteringAndWindowParams.stayPoint, i);
				returnParam.enteringAndWindowParams.windowFromPoint = AdjustPos(returnParam.enteringAndWindowParams.windowFromPoint, i);
				returnParam.enteringAndWindowParams.windowThresholdPoint = AdjustPos(returnParam.enteringAndWindowParams.windowThresholdPoint, i);
				returnParam.enteringAndWindowParams.windowToPoint = AdjustPos(returnParam.enteringAndWindowParams.windowToPoint, i);
				returnParam.enteringAndWindowParams.toDoorPoints = TransformPointList (returnParam.enteringAndWindowParams.toDoorPoints);
				returnParam.enteringAndWindowParams.thresholdPoints = TransformPointList (returnParam.enteringAndWindowParams.thresholdPoints);
				returnParam.enteringAndWindowParams.stayPoint = TransformPoint (returnParam.enteringAndWindowParams.stayPoint);
				returnParam.enteringAndWindowParams.windowFromPoint = TransformPoint (returnParam.enteringAndWindowParams.windowFromPoint);
				returnParam.enteringAndWindowParams.windowThresholdPoint = TransformPoint (returnParam.enteringAndWindowParams.windowThresholdPoint);
				returnParam.enteringAndWindowParams.windowToPoint = TransformPoint (returnParam.enteringAndWindowParams.windowToPoint);
			}
			else if (i < MAX_ENTERING_AND_WINDOW_COUNT + MAX_ENTERING_COUNT) {
				returnParam.actionType = ActionType.ENTERING;
				returnParam.enteringParams = (Entering) m_EnteringParam.Clone();
				returnParam.enteringParams.toDoorPoints = AdjustPosList(returnParam.enteringParams.toDoorPoints, i);
				returnParam.enteringParams.thresholdPoints = AdjustPosList(returnParam.enteringParams.thresholdPoints, i);
				returnParam.enteringParams.stayPoint = AdjustPos(returnParam.enteringParams.stayPoint, i);
				returnParam.enteringParams.toDoorPoints = TransformPointList (returnParam.enteringParams.toDoorPoints);
				returnParam.enteringParams.thresholdPoints = TransformPointList (returnParam.enteringParams.thresholdPoints);
				returnParam.enteringParams.stayPoint = TransformPoint (returnParam.enteringParams.stayPoint);
			}
			else if (i < MAX_ENTERING_AND_WINDOW_COUNT + MAX_ENTERING_COUNT + MAX_RIDING_COUNT) {
				returnParam.actionType = ActionType.RIDE;
				returnParam.ridingParams = (Riding) m_RidingParam.Clone();
				returnParam.ridingParams.landingPoints = AdjustPosArray(returnParam.ridingParams.landingPoints, i);
				returnParam.ridingParams.sleepPoint = AdjustPos(returnParam.ridingParams.sleepPoint, i);
				returnParam.ridingParams.landingPoints = TransformPoint (returnParam.ridingParams.landingPoints);
				returnParam.ridingParams.sleepPoint = TransformPoint (returnParam.ridingParams.sleepPoint);
			}

			// The slot is claimed before returning, so a second caller cannot receive the same
			// slot until Finish clears this bit.
			m_UseMask |= returnParam.useMask;
			m_EnteringCount++;
			return CreateParam(changeState, returnParam);
		}
		
		// Reached when every free slot is farther away than the distance limit.
		return null;
	}

	public override bool IsAnimationEnable()
	{
		// Animation is allowed only while no slot is in use.
		return !IsBusy();
	}

	/// <summary>
	/// A counter rather than a flag: every lock request needs a matching unlock, and animations
	/// stay blocked while the count is above zero.
	/// </summary>
	public void RequestLockAnimation(bool isLock) {
		if (isLock) {
			++m_LockRequestCount;
		}
		else{
			--m_LockRequestCount;
		}
	}

	/// <summary>
	/// キャラごとに位置をずらす
	/// </summary>
	/// <returns>The position.</returns>
	/// <param name="pos">Position.</param>
	/// <param name="index">Index.</param>
	private Vector3 AdjustPos(Vector3 pos, int index){
		
		// Example: offsets {0, 0.5, -0.5} and index 1 turn pos (1, 0, 2) into (1, 0, 2.5).
		float offset = 0;
		if (index < offsetOfEachChara.Length) {
			offset = offsetOfEachChara.ElementAtOrDefault(index);
		}
		pos.z += offset;
		
		return pos;
	}

	/// <summary>
	/// キャラごとに位置をずらす
	/// </summary>
	/// <returns>The position list.</returns>
	/// <param name="posList">Position list.</param>
	/// <param name="index">Index.</param>
	private List<Vector3> AdjustPosList(List<Vector3> posList, int index)
	{
		// Writing into a new list leaves the shared template list unchanged for later visitors.
		List <Vector3> returnPosList = new List<Vector3> ();
		foreach (Vector3 pos in  posList) {
			returnPosList.Add(AdjustPos(pos, index));
		}
		
		return returnPosList;
	}

	/// <summary>
	/// キャラごとに位置をずらす
	/// </summary>
	/// <returns>The position array.</returns>
	/// <param name="array">Position array.</param>
	/// <param name="index">Index.</param>
	private Vector3[] AdjustPosArray(Vector3[] positions, int index)
	{
		Vector3[] returnPosArray = new Vector3[positions.Length];
		for (int i = 0; i < positions.Length; i++) {
			returnPosArray [i] = AdjustPos(positions [i], index);
		}
		
		return returnPosArray;
	}

	/// <summary>
	/// Each open adds one request, and CloseDoor restores the closed visuals only when the count
	/// returns to zero. For example, with two visitors, the first close takes the count from 2 to 1
	/// and the door stays open.
	/// </summary>
	public void OpenDoor() {
		m_CloseDoorObjects.ForEach (o => o.SetActive (false));
		m_OpenDoorObjects.ForEach (o => o.SetActive (true));
		++m_OpenDoorRequestCount;
	}

	public void CloseDoor() {
		--m_OpenDoorRequestCount;
		if (m_OpenDoorRequestCount == 0) {
			m_CloseDoorObjects.ForEach (o => o.SetActive (true));
			m_OpenDoorObjects.ForEach (o => o.SetActive (false));
		}
	}

	/// <summary>
	/// ドアの状態をリセットする
	/// </summary>
	public void ResetDoor() {
		// Clears every outstanding open request at once and forces the light and smoke off,
		// whatever the visitor count is.
		m_OpenDoorRequestCount = 0;
		m_CloseDoorObjects.ForEach (o => o.SetActive (true));
		m_OpenDoorObjects.ForEach (o => o.SetActive (false));
		// その家の中のライトの状態をリセットしておく
		SetLightForce(false);
		SetSmogForce(false);
	}

	/// <summary>
	/// 窓を開ける
	/// </summary>
	public void OpenWindow() {
			// The window has no request counter: the last call always decides its state.
			m_CloseWindowObjects.ForEach (o => o.SetActive (false));
			m_OpenWindowObjects.ForEach (o => o.SetActive (true));
	}
	
	/// <summary>
	/// 窓を閉める
	/// </summary>
	public void CloseWindow() {
			m_CloseWindowObjects.ForEach (o => o.SetActive (true));
			m_OpenWindowObjects.ForEach (o => o.SetActive (false));
	}

	/// <summary>
	/// ライトのOn/Off切替
	/// </summary>
	/// <param name="isEnable">If set to <c>true</c> is enable.</param>
	public void SetLight (bool isEnable) {
		// Turning on always applies. Turning off applies only when no visitor is counted inside.
		if (isEnable) {
			m_LightOnObjects.ForEach (o => o.SetActive (true));
			m_LightOffObjects.ForEach (o => o.SetActive (false));
		} else if (! isEnable && m_EnteringCount == 0) {
			m_LightOnObjects.ForEach (o => o.SetActive (false));
			m_LightOffObjects.ForEach (o => o.SetActive (true));
		}
	}
	
	/// <summary>
	/// ライトのOn/Offを強制で切替
	/// </summary>
	/// <param name="isEnable">If set to <c>true</c> is enable.</param>
	private void SetLightForce (bool isEnable) {
		// Ignores m_EnteringCount, unlike SetLight.
		m_LightOnObjects.ForEach (o => o.SetActive (isEnable));
		m_LightOffObjects.ForEach (o => o.SetActive (! isEnable));
	}

	/// <summary>
	/// スモークのOn/Off切替
	/// </summary>
	/// <param name="isEnable">If set to <c>true</c> is enable.</param>
	public void SetSmog (bool isEnable) {
		// Same rule as SetLight: emission starts on any request but stops only when
		// m_EnteringCount is zero.
		m_SmokeParticles.ForEach (smoke => {
			if (isEnable) {
				smoke.emit = true;
			} else if (! isEnable && m_EnteringCount == 0) {
				smoke.emit = false;
			}
		});
	}

	/// <summary>
	/// スモークのOn/Offを強制で切替
	/// </summary>
	/// <param name="isEnable">If set to <c>true</c> is enable.</param>
	private void SetSmogForce (bool isEnable) {
		// Sets emission directly without checking the visitor count.
		m_SmokeParticles.ForEach (smoke => {
			smoke.emit = isEnable;
		});
	}

	public bool CanExitRoom() {
		// Records the time when it returns true, so exits are spaced out. With an interval of 1.0
		// and a last exit at 10.0, a call at 10.6 returns false and a call at 11.2 returns true.
		if (Time.time - m_LastExitTime > m_ExitRoomInterval) {
			m_LastExitTime = Time.time;
			return true;
		} else {
			return false;
		}
	}
	
	/// <summary>
	/// 家のデコパーツに反応したちゃったときのアクション
	/// </summary>
	public void PlayTapAnimation(){
		// Tap clips play only when nothing is animating and no lock is held. Each clip is played
		// only if the component has it.
		if(!IsAnimating() && !IsLockingAnimation()) {
			if(this.GetComponent<Animation>().GetClip("DecopartsTap") != null) {
				this.GetComponent <Animation>().Play("DecopartsTap");
			}
			
			if(this.GetComponent<Animation>().GetClip("DecopartsTap2") != null) {
				this.GetComponent <Animation>().Play("DecopartsTap2");
			}
		}
	}
	
	public void PlayAnimation(){
		if(!IsAnimating() && !IsLockingAnimation()) {
			// The integer Range excludes its upper bound, so with 4 clips the index is 0, 1 or 2
			// and the clip played is one of "DecoHouse0" to "DecoHouse2".
			int useIndex = UnityEngine.Random.Range(0, this.GetComponent<Animation>().GetClipCount() - 1);
			this.GetComponent <Animation>().Play("DecoHouse" + useIndex);
		}
	}
	
	public bool IsAnimating(){
		// Reads the Animation component on this object, which is used by the tap and random
		// animation checks.
		return this.GetComponent <Animation>().isPlaying;
	}
	
	private bool IsLockingAnimation(){
		// True while at least one RequestLockAnimation(true) is still waiting for its matching
		// unlock.
		return m_LockRequestCount > 0;
	}	
}
