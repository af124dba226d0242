/*
 * Runs a decoration house with four use slots: two entrances where characters go inside and two
 * perches where they ride on the structure. A static registry of live houses lets callers pick a
 * random house that is placed and not fully occupied. IsUsable reserves a slot for a nearby
 * character by setting its bit in m_UseMask and counting entrants, and Finish releases it again.
 * Light and smoke stay on until the last entrant has left. Door state and animation locking are
 * counted requests, so each OpenDoor or lock request needs a matching CloseDoor or unlock.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

public class TallHouse : DecopartsManager
{
	#region 定数定義
	/// <summary>
	/// Slot indices 0 and 1 are entrances and 2 and 3 are perches, so MAX_ACTION_COUNT is 4 and
	/// IsUsable reads m_EntryPoints[0..3]; the entry point list needs at least that many elements.
	/// </summary>
	private readonly static int MAX_ENTERING_COUNT = 2;
	private readonly static int MAX_RIDE_COUNT = 2;
	private readonly static int MAX_ACTION_COUNT = MAX_ENTERING_COUNT + MAX_RIDE_COUNT;
	#endregion

	// =============================================================================
	// Static
	// =============================================================================

	private static List<TallHouse> decoHouses = new List<TallHouse>();

	/// <summary>
	/// <para>入口ポイント</para>
	/// </summary>
	[SerializeField] private List<Vector3> m_EntryPoints;

	/// <summary>
	/// <para>入り口パラメータ</para>
	/// </summary>
	[System.Serializable]
	public class EnteringParams {
		/// <summary>
		/// Positions in house-local space; IsUsable passes them through TransformPoint before
		/// handing them to the character.
		/// </summary>
		public Vector3 m_ThresholdPoint;
		public Vector3 m_StayPoint;
		public int m_MinStayCount = 3;
		public int m_MaxStayCount = 5;
		public float stayAnimTime = 0.8f;
	}

	/// <summary>
	/// <para>止まり木パラメータ</para>
	/// </summary>
	[System.Serializable]
	public class RideParams {
		/// <summary>
		/// Each list is indexed by perch number (slot index minus MAX_ENTERING_COUNT), so each
		/// needs at least two elements.
		/// </summary>
		public List<Vector3> m_LandingPoints;
		public List<Vector3> m_SleepPoints;
		public List<Vector3> m_SitPoints;
		public int m_MinSleepSec = 10;			//最短滞在時間[s]
		public int m_MaxSleepSec = 30;			//最長滞在時間[s]
		public float m_SitTime = 0.5f;			//着席時間[s]
		public float m_SitStartTiming = 0.5f;		//着席開始タイミング[0.0〜1.0][0.0=0s 1.0=m_SitTime秒後 ]
	}

	[SerializeField] private EnteringParams m_EnteringParams;
	[SerializeField] private RideParams m_RideParams;

	// =============================================================================
	// private
	// =============================================================================

	[SerializeField] private List<GameObject> m_CloseDoorObjects;
	[SerializeField] private List<GameObject> m_OpenDoorObjects;
	[SerializeField] private List<GameObject> m_LightOnObjects;
	[SerializeField] private List<GameObject> m_LightOffObjects;
	[SerializeField] private List<ParticleEmitter> m_SmokeParticles;

	/// <summary>
	/// <para>ドア開コール数</para>
	/// 0: 閉
	/// 1<: 開
	/// </summary>
	private int m_OpenDoorRequestCount = 0;

	/// <summary>
	/// <para>入線数</para>
	/// </summary>
	private int m_EnteringCount = 0;

	/// <summary>
	/// <para>アニメーションロックカウント</para>
	/// </summary>
	private int m_LockRequestCount = 0;

	/// <summary>
	/// <para>Roomを出た時のタイマー</para>
	/// </summary>
	[SerializeField] private float m_ExitRoomInterval = 1.00f;
	/// <summary>
	/// Time.time of the last exit CanExitRoom granted; it starts at 0, so the first call succeeds
	/// once the game has run longer than m_ExitRoomInterval.
	/// </summary>
	private float m_LastExitTime = 0f;

	/// <summary>
	/// 使用中フラグ
	/// </summary>
	private int m_UseMask;

	protected override void Awake()
	{
		base.Awake();

		m_UseMask = 0;

		m_EnteringCount = 0;

		// Registers the instance for GetRandomDecoHouse; OnDestroy removes it again.
		decoHouses.Add(this);
	}

	void OnDestroy()
	{
		decoHouses.Remove(this);
	}

	/// <summary>
	/// 遊び中でないランダムなデコ家を返す
	/// </summary>
	public static TallHouse GetRandomDecoHouse()
	{
		if(decoHouses.Count == 0) {
			return null;
		}

		// Keeps houses whose Unity object is still alive, whose objManager exists and reports
		// IsFixed, and which still have a free slot.
		var houses = decoHouses.Where(house => { 
			return house != null && //(Unityオブジェクトの判定なのでnullではなく、== null)
				(house.objManager) && //Unityオブジェクトの判定を書くのを忘れずに！
				house.objManager.IsFixed() && //設置されていたら、（移設時はhide、fixは呼ばれないのでsetActiveは呼ばれない）
				!house.IsAllBusy(); //利用中ではないか
		}).ToArray();
		if(houses.Length <= 0) {
			return null;
		}
		else {
			// Random.Range with int arguments excludes the upper bound, so with three candidates
			// it returns index 0, 1 or 2.
			return houses[UnityEngine.Random.Range(0, houses.Length)];
		}
	}

	public override Vector3[] GetEntryPoints()
	{
		return RevisionTurn(m_EntryPoints.ToArray());
	}

	/// <summary>
	/// <para>
	/// キャラから利用可能かどうか判定され、
	/// trueが戻されたタイミングで利用予定済みになる。
	/// ※処理に重いものをしない
	/// </para>
	/// </summary>
	protected override DecopartsManager.Param IsUsable(Character chara)
	{
		if(IsAllBusy()) {
			return null;
		}

		// Character position relative to the house, in the same space as
		// RevisionTurn(m_EntryPoints[i]), so the two can be subtracted.
		Vector3 charaPos = chara.transform.localPosition - this.transform.localPosition;
		for(int i=0; i<MAX_ACTION_COUNT; ++i) {
			// 利用中ならスキップ
			if(IsBusyByEntryPoint(i)) continue;

			// XZ で比較する
			Vector3 entDiff = RevisionTurn(m_EntryPoints[i]) - charaPos;
			// Entry points beyond the base class squared-distance limit are skipped; the first
			// free, close enough slot in index order wins.
			if(entDiff.sqrMagnitude > ENTRY_DISTANCE_LIMIT_SQR) {
				continue;
			}

			RoutineParam param = new RoutineParam();
			param.entryPoint = TransformPoint(m_EntryPoints[i]);

			switch(i) {
			case 0:
			case 1:
				// 入り口の場合
				m_EnteringCount++;

				// Entrants are counted at reservation time; Finish decrements the count, and
				// SetLight and SetSmog only switch off once it is back to 0.
				param.actionType = ActionType.ENTERING;

				param.thresholdPoint = TransformPoint(m_EnteringParams.m_ThresholdPoint);
				param.stayPoint = TransformPoint(m_EnteringParams.m_StayPoint);
				param.stayAnimTime = m_EnteringParams.stayAnimTime;

				param.minStayCount = m_EnteringParams.m_MinStayCount;
				param.maxStayCount = m_EnteringParams.m_MaxStayCount;
				break;
			case 2:
			case 3:
				// 止まり木の場合
				param.actionType = ActionType.RIDE;

				// Perch lists are offset by the entrance count: slot 2 uses element 0 and slot 3
				// uses element 1.
				param.landingPoint = TransformPoint(m_RideParams.m_LandingPoints[i - MAX_ENTERING_COUNT]);
				param.sleepPoint = TransformPoint(m_RideParams.m_SleepPoints[i - MAX_ENTERING_COUNT]);
				param.sitPoint = TransformPoint(m_RideParams.m_SitPoints[i - MAX_ENTERING_COUNT]);

				param.minSleepSec = m_RideParams.m_MinSleepSec;
				param.maxSleepSec = m_RideParams.m_MaxSleepSec;
				param.sitTime = m_RideParams.m_SitTime;
				param.sitStartTiming = m_RideParams.m_SitStartTiming;
				break;
			}

			// Reserving here makes a non-null result a booking: slot 3 gives useMask 8, and the
			// caller must later pass that mask to Finish to free the slot.
			param.useMask = (1 << i);
			m_UseMask |= param.useMask;

			return CreateParam(CharacterState.Decoparts_TallHouse, param);
		}

		return null;
	}

	public override bool IsBusy()
	{
		return m_UseMask != 0;
	}

	public override bool IsAllBusy()
	{
		// With four entry points checkMask is (1<<4)-1 = 15; a mask of 7 (slots 0 to 2 taken) is
		// not all busy, while 15 is.
		int checkMask = ((1 << m_EntryPoints.Count) - 1);
		return (m_UseMask & checkMask) == checkMask; 
	}
	public override bool IsBusyByEntryPoint(int entryPointIndex)
	{
		return (m_UseMask & (1 << entryPointIndex)) != 0; 
	}

	public override bool IsPlayingAnimation()
	{
		// Reports animation playing only when every slot is reserved, not when the Animation
		// component is playing.
		return IsAllBusy();

	}

	public enum ActionType {
		RIDE,
		ENTERING,
	}

	public class RoutineParam
	{
		public ActionType actionType;
		public int useMask;
		public Vector3 entryPoint;

		// 入場用
		public Vector3 thresholdPoint;
		public Vector3 stayPoint;
		public int minStayCount;
		public int maxStayCount;
		public float stayAnimTime;

		// 止まり木用
		public Vector3 landingPoint;
		public Vector3 sleepPoint;
		public Vector3 sitPoint;
		public int minSleepSec = 10; //最短滞在時間[s]
		public int maxSleepSec = 30; //最長滞在時間[s]
		public float sitTime = 0.5f;       //着席時間[s]
		public float sitStartTiming = 0.5f;       //着席開始タイミング[0.0～1.0][0.0=0s 1.0=sitTime秒後 ]
	}

	/// <summary>
	/// <para>Roomを利用し終えた時の処理</para>
	/// </summary>
	public void Finish(int useMask)
	{
		// Clears only the bits in useMask; entrance bits are 1 and 2, so (useMask & 3) != 0
		// decides whether an entrant left: useMask 2 decrements the count, useMask 4 does not.
		m_UseMask &= ~useMask;
		if ((useMask & ((1 << MAX_ENTERING_COUNT) - 1)) != 0)
		{
			m_EnteringCount--;
		}

		// Called after the count update so the last entrant leaving turns light and smoke off,
		// while a perch user leaving changes nothing if someone is still inside.
		SetLight(false);
		SetSmog(false);
	}

	/// <summary>
	/// 照明の状態を変更する
	/// </summary>
	/// <param name="isEnable"></param>
	public void SetLight(bool isEnable)
	{
		if(isEnable) {
			//点灯は即時
			m_LightOnObjects.ForEach(o => o.SetActive(true));
			m_LightOffObjects.ForEach(o => o.SetActive(false));
		}
		else {
			if(m_EnteringCount == 0) {
				//消灯は二人とも降りた時
				m_LightOnObjects.ForEach(o => o.SetActive(false));
				m_LightOffObjects.ForEach(o => o.SetActive(true));
			}
		}
	}

	/// <summary>
	/// 内部的な処理にそのまま対応させる
	/// </summary>
	/// <param name="isEnable"></param>
	private void SetLightForce(bool isEnable)
	{
		// Ignores m_EnteringCount, unlike SetLight; ResetDoor uses this and SetSmogForce to put
		// the house back to its off state.
		m_LightOnObjects.ForEach(o => o.SetActive(isEnable));
		m_LightOffObjects.ForEach(o => o.SetActive(!isEnable));
	}

	/// <summary>
	/// 煙状態を変更する
	/// </summary>
	/// <param name="isEnable"></param>
	public void SetSmog(bool isEnable)
	{
		m_SmokeParticles.ForEach(smoke => {
			if(isEnable) {
				//点灯時は即時
				smoke.emit = isEnable;
			}
			else {
				//消灯は二人とも降りた時
				if(m_EnteringCount == 0) smoke.emit = isEnable;
			}
		});
	}

	/// <summary>
	/// 内部的な処理にそのまま対応させる
	/// </summary>
	/// <param name="isEnable"></param>
	private void SetSmogForce(bool isEnable)
	{
		m_SmokeParticles.ForEach(smoke => {
			smoke.emit = isEnable;
		});
	}

	/// <summary>
	/// <para>Roomを離れてもよいタイミングかどうか</para>
	/// </summary>
	public bool CanExitRoom()
	{
		// =========================
		// 最後に出てから m_ExitRoomInterval 秒経過していなかったら判定を返さない
		// =========================
		if(Time.time - m_LastExitTime > m_ExitRoomInterval) {
			// Granting an exit restarts the interval: with an interval of 1.0, an exit at 10.5 s
			// blocks further exits until after 11.5 s.
			m_LastExitTime = Time.time;
			return true;
		}

		return false;
	}

	/// <summary>
	/// 入り口でのタッチ時専用のアニメーション再生
	/// </summary>
	public void PlayTapAnimation()
	{
		// アニメーション中か、ロック中かどうか
		if(IsAnimating() || IsLockingAnimation()) return;

		// Each clip is played only if the Animation component has it; when both exist, both Play
		// calls are issued in order.
		if(GetComponent<Animation>().GetClip("DecopartsTap") != null) {
			GetComponent<Animation>().Play("DecopartsTap");
		}
		if(GetComponent<Animation>().GetClip("DecopartsTap2") != null) {
			GetComponent<Animation>().Play("DecopartsTap2");
		}
	}

	/// <summary>
	/// Entering時のアニメーション再生
	/// </summary>
	public void PlayAnimation()
	{
		// アニメーション中か、ロック中かどうか
		if(IsAnimating() || IsLockingAnimation()) return;

		// Clip names are DecoTallHouse plus a number; with int arguments Random.Range excludes the
		// upper bound, so for 4 clips the number is 0, 1 or 2.
		int count = UnityEngine.Random.Range(0, GetComponent<Animation>().GetClipCount() - 1);
		GetComponent<Animation>().Play("DecoTallHouse" + count);
	}

	/// <summary>
	/// <para>ドアを開く</para>
	/// </summary>
	public void OpenDoor()
	{
		m_CloseDoorObjects.ForEach(o => o.SetActive(false));
		m_OpenDoorObjects.ForEach(o => o.SetActive(true));
		// Counted so several users can hold the door open; two OpenDoor calls need two CloseDoor
		// calls before the closed objects reappear.
		++m_OpenDoorRequestCount;
	}

	/// <summary>
	/// <para>ドアを閉じる</para>
	/// </summary>
	public void CloseDoor()
	{
		--m_OpenDoorRequestCount;
		// Closes only when the count reaches exactly 0, so each CloseDoor must follow a matching
		// OpenDoor.
		if(0 == m_OpenDoorRequestCount) {
			m_CloseDoorObjects.ForEach(o => o.SetActive(true));
			m_OpenDoorObjects.ForEach(o => o.SetActive(false));
		}
	}

	public void ResetDoor()
	{
		// Discards outstanding open requests and forces door, light and smoke to their closed, off
		// state regardless of m_EnteringCount.
		m_OpenDoorRequestCount = 0;
		m_CloseDoorObjects.ForEach(o => o.SetActive(true));
		m_OpenDoorObjects.ForEach(o => o.SetActive(false));

		//照明を点けていたら戻しておく
		SetLightForce(false);
		//煙が出ていたら戻しておく
		SetSmogForce(false);
	}

	/// <summary>
	/// <para>アニメーションのロックリクエスト</para>
	/// </summary>
	/// <param name="isLock"></param>
	public void RequestLockAnimation(bool isLock)
	{
		if(isLock) {
			// Lock requests nest: two locks need two unlocks before PlayTapAnimation and
			// PlayAnimation run again.
			++m_LockRequestCount;
		}
		else {
			--m_LockRequestCount;
		}
	}

	/// <summary>
	/// アニメーション再生中かどうか
	/// </summary>
	public bool IsAnimating()
	{
		return GetComponent<Animation>().isPlaying;
	}

	/// <summary>
	/// アニメーションがロックされているかどうか
	/// </summary>
	private bool IsLockingAnimation()
	{
		return m_LockRequestCount > 0;
	}
}
