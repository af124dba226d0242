/*
 * Runs a riverbed house decoration that characters can sit or sleep in, tracking occupied entry
 * points as bits in m_UseMask and hands each accepted character a RoutineParam through
 * CreateParam. Every instance joins the static decoHouses list in Awake and leaves it in
 * OnDestroy, so GetRandomDecoHouse picks only among live houses. IsUsable sets a bit and raises
 * m_EnteringCount, and Finish clears the bits and lowers the count. The door, light and smoke
 * helpers use counters, so props change back only when the last user is done.
 */
using UnityEngine;
using Random = UnityEngine.Random;
using System;
using System.Linq;
using System.Collections.Generic;

/// <summary> 川底の家 </summary>
public class SakuraRiverBedHouse : DecopartsManager {

	public enum ActionType {
		SLEEP,		// 睡眠
		SIT,		// 座り
	}

	/// <summary> 睡眠パラメタ </summary>
	[Serializable]
	public class SleepParam : ICloneable {
		public Vector3	thresholdPoint;
		public Vector3	sleepPoint;
		public Int32	minViewSec = 10;
		public Int32	maxViewSec = 30;

		/// <summary>
		/// MemberwiseClone is a shallow copy, but every field here is a value type, so edits to the
		/// clone never reach the serialized template.
		/// </summary>
		public object Clone ()
		{
			return MemberwiseClone();
		}
	}

	/// <summary> 入場パラメタ </summary>
	[Serializable]
	public class Entering : ICloneable {
		public Vector3	thresholdPoint;
		public Vector3	stayPoint;
		public Vector3	teaPoint;
		public Int32	minStaySec = 3;
		public Int32	maxStaySec = 5;
		public Single	sitTime = 0.1f; // 座る時間[秒]

		public object Clone ()
		{
			return MemberwiseClone();
		}
	}

	/// <summary> 乗るパラメタ </summary>
	[Serializable]
	public class Riding : ICloneable {
		public Vector3	thresholdPoint;
		public Vector3	stayPoint;
		public Vector3	teaPoint;
		public Int32	minSleepSec = 10;
		public Int32	maxSleepSec = 30;
		public Single	sitTime = 0.1f; // 座る時間[秒]

		public object Clone ()
		{
			return MemberwiseClone();
		}
	}

	/// <summary>
	/// The list order fixes both the mask bit and the action: index 0 is the sit route, index 1 the
	/// sleep route, and index i uses bit 1 &lt;&lt; i.
	/// </summary>
	[SerializeField]
	private List<Vector3> m_EntryPoints;

	/// <summary> 睡眠 </summary>
	[SerializeField]
	private SleepParam m_sleepParam;

	/// <summary> 入場用パラメタ </summary>
	[SerializeField]
	private Entering m_EnteringParam;

	/// <summary> 乗る用座標 </summary>	
	[SerializeField]
	private Riding m_RidingParam;

	/// <summary> ドアが閉じた時のオブジェクト </summary>
	[SerializeField]
	private GameObject						m_closeDoorObject;

	/// <summary> ドアが開いた時のオブジェクト </summary>
	[SerializeField]
	private GameObject						m_openDoorObject;

	/// <summary> 使用中のライトを付けるオブジェクト </summary>
	[SerializeField]
	private List<GameObject>				m_LightOnObjects;

	/// <summary> 使用中でないライトを付けるオブジェクト </summary>
	[SerializeField]
	private List<GameObject>				m_LightOffObjects;

	/// <summary> 煙を付けるオブジェクト </summary>
	[SerializeField]
	private List<ParticleEmitter>			m_SmokeParticles;

	/// <summary> 窓が閉じた時のオブジェクト </summary>
	[SerializeField]
	private List<GameObject>	m_CloseWindowObjects;

	/// <summary> 窓が開いた時のオブジェクト </summary>
	[SerializeField]
	private List<GameObject>	m_OpenWindowObjects;

	/// <summary>
	/// ドアのアニメーション
	/// </summary>
	[SerializeField]
	private Animation					m_DoorAnimation;

	/// <summary>
	/// ドアアニメーションを開くリクエスト回数
	/// </summary>
	private int		m_OpenDoorRequestCount;

	/// <summary>
	/// 使用中の回数
	/// </summary>
	private int		m_EnteringCount;

	/// <summary>
	/// オブジェクトを出てから、家に入れるまでの時間間隔
	/// </summary>
	[SerializeField]
	private float					m_ExitRoomInterval = 1.0f;							// 出てから入るまでの時間間隔

	/// <summary>
	/// ドアアニメーション名
	/// </summary>
	private readonly string	DOOR_ANIME_NAME = "_Door";			

	/// <summary>
	/// ドアアニメーションを再生する
	/// </summary>
	private readonly string	DOOR_OPEN = "_Open";				

	/// <summary>
	/// ドアアニメーションを止める
	/// </summary>
	private readonly string	DOOR_CLOSE = "_Close";				

	/// <summary>
	/// ドアアニメーションをスピードを0にして止める
	/// </summary>
	private readonly string	DOOR_TURN = "___turn";	

	/// <summary>
	/// アニメーションロックカウント
	/// </summary>
	private int		m_LockRequestCount;

	/// <summary>
	/// 最終退出時間
	/// </summary>
	private float	m_LastExitTime;

	/// <summary>
	/// 使用マスク
	/// </summary>
	private int		m_UseMask;

#region 家の数チェック用
	/// <summary> 睡眠可能な最大数 </summary>
	[SerializeField]
	static private Int32	MAX_SLEEP_COUNT		= 1;
	
	/// <summary> 入場可能な最大数 </summary>
	[SerializeField]
	static private Int32	MAX_ENTERING_COUNT	= 1;

	/// <summary> 乗る可能な最大数 </summary>
	[SerializeField]
	static private Int32	MAX_RIDING_COUNT	= 0;

	/// <summary> 行動可能な最大数 </summary>
	static private Int32	MAX_ACTION_COUNT 
		= MAX_SLEEP_COUNT + MAX_ENTERING_COUNT + MAX_RIDING_COUNT;

	/// <summary> 家の数 </summary>
	static private List<SakuraRiverBedHouse>			decoHouses = new List<SakuraRiverBedHouse>();
#endregion

	/// <summary>
	/// 作成時処理
	/// </summary>
	protected override void Awake()
	{
		base.Awake ();

		m_UseMask = 0;
		m_EnteringCount = 0;
		// Entries are removed in OnDestroy; GetRandomDecoHouse also skips null ones.
		decoHouses.Add(this);
	}

	/// <summary>
	/// 削除時
	/// </summary>
	void OnDestroy()
	{
		decoHouses.Remove(this);
	}

	/// <summary>
	/// エントリーポイントを取得する
	/// </summary>
	public override Vector3[] GetEntryPoints ()
	{
		return RevisionTurn(m_EntryPoints.ToArray());
	}

	/// <summary>
	/// 使用中かどうか
	/// </summary>
	public override bool IsBusy ()
	{
		return m_UseMask != 0;
	}

	/// <summary>
	/// どのエントリーポイントも使用不可かどうか
	/// </summary>
	/// <returns><c>true</c>, もう使用済みの時, もう使用済みでない時<c>false</c>.</returns>
	public override bool IsAllBusy ()
	{
		// With two entry points useFull is (1 << 2) - 1 = 3, binary 11, so the house is full only
		// when bits 0 and 1 are both set. With no entry points useFull is 0 and this returns true.
		Int32	useFull = (1 << m_EntryPoints.Count) - 1;
		return (m_UseMask & useFull) == useFull;
	}

	/// <summary>
	/// エントリーポイント毎の使用中かチェックを取得する
	/// </summary>
	/// <returns><c>true</c>, もう使用済みの時, もう使用済みでない時 <c>false</c>.</returns>
	/// <param name="entryPointIndex">Entry point index.</param>
	public override bool IsBusyByEntryPoint (int entryPointIndex)
	{
		// Entry 1 tests mask value 2; bits above the entry count are ignored here.
		return (m_UseMask & (1 << entryPointIndex)) != 0;
	}

	/// <summary>
	/// アニメーション再生中かどうか
	/// </summary>
	public override bool IsPlayingAnimation ()
	{
		return IsAllBusy();
	}

	/// <summary>
	/// 終了通知
	/// </summary>
	public void Finish(Int32 useMask)
	{
		// The caller passes the useMask from its RoutineParam, so only that character's bit is
		// cleared. The lights and smoke go off below only once m_EnteringCount reaches zero.
		m_UseMask &= ~useMask;
		m_EnteringCount --;

		SetLight(false);
		SetSmog(false);
	}

	/// <summary>
	/// ランダムに家を取得する
	/// </summary>
	static public SakuraRiverBedHouse GetRandomDecoHouse()
	{
		if(decoHouses.Count == 0) {
			return null;
		}
		
		// Only houses that still exist, whose objManager reports IsFixed, and that have a free
		// entry can be chosen.
		var records = decoHouses
			.Where(house => house != null && house.objManager != null && house.objManager.IsFixed() && !house.IsAllBusy())
			.ToArray();
		
		if(records.Length <= 0) {
			return null;
		}
		
		// The int overload of Random.Range excludes its upper bound, so the index is always within
		// the array.
		return records[UnityEngine.Random.Range(0, records.Length)];
	}

	/// <summary>
	/// アニメーションの再生ができるかどうか
	/// </summary>
	protected override Param IsUsable(Character chara)
	{
		if(IsAllBusy()){
			return null;
		}

		// The distance test runs in the parent's local space against the entry point after
		// RevisionTurn, while the points handed to the state go through TransformPoint.
		var	relativePos = chara.transform.localPosition - transform.localPosition;
		for( int i=0; i<m_EntryPoints.Count; ++i)
		{
			if(IsBusyByEntryPoint(i)){
				continue;
			}

			Vector3	entryPos = RevisionTurn(m_EntryPoints[i]);
			if((entryPos - relativePos).sqrMagnitude > ENTRY_DISTANCE_LIMIT_SQR) {
				continue;
			}

			var param = new RoutineParam();
			param.useMask = 1 << i;
			param.entryPoint = TransformPoint(m_EntryPoints[i]);

			// Entries other than 0 and 1 get only a mask and entry point, and actionType keeps its
			// default value, SLEEP.
			switch(i) {
				case 0:
					param.actionType = ActionType.SIT;
					// The template is cloned before its points are transformed, so the serialized
					// values stay in their original space for later calls.
					param.enteringParams = m_EnteringParam.Clone() as Entering;
					param.enteringParams.thresholdPoint = TransformPoint(param.enteringParams.thresholdPoint);
					param.enteringParams.stayPoint = TransformPoint(param.enteringParams.stayPoint);
					param.enteringParams.teaPoint = TransformPoint(param.enteringParams.teaPoint);
					break;
				
				case 1:
					param.actionType = ActionType.SLEEP;
					param.sleepParams = m_sleepParam.Clone() as SleepParam;
					param.sleepParams.thresholdPoint = TransformPoint(param.sleepParams.thresholdPoint);
					param.sleepParams.sleepPoint = TransformPoint(param.sleepParams.sleepPoint);
					break;
			}

			// The bit is set and the count raised only after a route is accepted; Finish with the
			// same mask undoes both.
			m_UseMask |= param.useMask;
			m_EnteringCount++;
			return CreateParam(CharacterState.Decoparts_SakuraRiverBedHouse, param);
		}
		
		return null;
	}

	/// <summary>
	/// ユーザーに設定するアニメーションを再生できるかどうか
	/// </summary>
	public override bool IsAnimationEnable ()
	{
		return !IsBusy();
	}

	/// <summary>
	/// ロックするリクエスト
	/// </summary>
	/// <param name="isLock"></param>
	public void RequestLockAnimation(bool isLock)
	{
		if( isLock)
		{
			++m_LockRequestCount;
		}else
		{
			--m_LockRequestCount;
		}
	}

	public void OpenDoor()
	{
		// The check skips the SetActive calls when the door is already open, but the request is
		// still counted so that each CloseDoor pairs with one OpenDoor.
		if(!m_openDoorObject.activeInHierarchy) {
			m_openDoorObject.SetActive(true);
			m_closeDoorObject.SetActive(false);
		}

		++m_OpenDoorRequestCount;
	}

	public void CloseDoor()
	{
		--m_OpenDoorRequestCount;
		// With two characters inside, the first CloseDoor leaves the count at 1 and the door open;
		// the second brings it to 0 and shows the closed object.
		if(m_OpenDoorRequestCount <= 0) {
			m_openDoorObject.SetActive(false);
			m_closeDoorObject.SetActive(true);
		}
	}

	public void ResetDoor()
	{
		// Zeroes the request count and forces the lights and smoke off even while m_EnteringCount
		// is above zero.
		m_OpenDoorRequestCount = 0;
		m_openDoorObject.SetActive(false);
		m_closeDoorObject.SetActive(true);

		SetLightForce(false);
		SetSmogForce(false);
	}

	public void OpenWindow()
	{
		m_CloseWindowObjects.ForEach(o => o.SetActive(false));
		m_OpenWindowObjects.ForEach(o => o.SetActive(true));
	}

	public void CloseWindow()
	{
		m_CloseWindowObjects.ForEach(o => o.SetActive(true));
		m_OpenWindowObjects.ForEach(o => o.SetActive(false));
	}

	public void SetLight(Boolean isEnable)
	{
		if(isEnable) {
			m_LightOnObjects.ForEach(o => o.SetActive(true));
			m_LightOffObjects.ForEach(o => o.SetActive(false));
		}
		else if(!isEnable && m_EnteringCount == 0) {
			m_LightOnObjects.ForEach(o => o.SetActive(false));
			m_LightOffObjects.ForEach(o => o.SetActive(true));
		}
	}

	private void SetLightForce(Boolean isEnable)
	{
		m_LightOnObjects.ForEach(o => o.SetActive(isEnable));
		m_LightOffObjects.ForEach(o => o.SetActive(!isEnable));
	}

	public void SetSmog(Boolean isEnable)
	{
		m_SmokeParticles.ForEach(smoke =>
		{
			if(isEnable) {
				smoke.emit = true;
			}
			else if(!isEnable && m_EnteringCount == 0) {
				smoke.emit = false;
			}
		});
	}

	private void SetSmogForce(Boolean isEnable)
	{
		m_SmokeParticles.ForEach(smoke =>
		{
			smoke.emit = isEnable;
		});
	}

	/// <summary>
	/// 家を出てインターバル経過しているかどうか
	/// </summary>
	public bool CanExitRoom()
	{
		// A true result also stamps the time, so the check consumes the slot. With an interval of
		// 1.0 and a last exit at 5.0, a call at 5.6 returns false, and a call at 6.2 returns true
		// and stores 6.2.
		if(Time.time - m_LastExitTime > m_ExitRoomInterval) {
			m_LastExitTime = Time.time;

			return true;
		}

		return false;
	}

	/// <summary>
	/// タップされたらアニメーションを再生
	/// </summary>
	public void PlayTapAnimation()
	{
		// Each tap clip is played only if the Animation component has a clip with that name.
		if(!IsAnimating() && !IsLockingAnimation()) {
			if(GetComponent<Animation>().GetClip("DecopartsTap") != null) {
				GetComponent<Animation>().Play("DecopartsTap");
			}

			if(GetComponent<Animation>().GetClip("DecopartsTap2") != null) {
				GetComponent<Animation>().Play("DecopartsTap2");
			}
		}
	}

	/// <summary>
	/// アニメーションを再生する
	/// </summary>
	public void PlayAnimation()
	{
		if(!IsAnimating() && !IsLockingAnimation()) {
			// The int Random.Range excludes its upper bound, so with four clips animeNo is 0, 1 or
			// 2, giving DecoHouse0 to DecoHouse2.
			Int32 animeNo = UnityEngine.Random.Range(0, GetComponent<Animation>().GetClipCount() - 1);
			GetComponent<Animation>().Play("DecoHouse" + animeNo);
		}
	}

	/// <summary>
	/// アニメーションしているかどうか
	/// </summary>
	public bool IsAnimating()
	{
		return false;
	}

	private bool IsLockingAnimation()
	{
		return m_LockRequestCount > 0;
	}
	//============================================
	// ◆　 ステートに引き渡すパラメータ
	//============================================

	/// <summary> ステートに渡すパラメータ </summary>
	public class RoutineParam {
		public Int32		index;
		/// <summary>
		/// Holds the single bit for the chosen entry; the state passes it back to Finish to free
		/// that entry.
		/// </summary>
		public Int32		useMask;
		public Vector3		entryPoint;
		public ActionType	actionType;

		public SleepParam	sleepParams;
		public Entering		enteringParams;
		public Riding		ridingParams;
	}
}
