/*
 * Models a house that characters enter up to m_MaxEnteringCount at a time, with door, light and
 * chimney smoke visuals. IsUsable admits a character standing near the turned entry point, bumps
 * m_EnteringCount and returns a RoutineParam of turned points and timings via CreateParam. Finish
 * lowers the count, and light and smoke go off only when it reaches zero. Door opening and
 * animation locking use request counters, so open/close and lock/unlock calls must pair. Every
 * awake house sits in a shared static list from which GetRandomDecoHouse picks one with room left.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

//インゲーム設備:煙突つき家
public class HouseWithChimney : DecopartsManager
{
	//システム用データ
	public class RoutineParam
	{
		/// <summary>
		/// Points and timings copied into each admission by IsUsable; the points are already passed
		/// through RevisionTurn.
		/// </summary>
		public Vector3 entryPoint;
		public Vector3 thresholdPoint;
		public Vector3 stayPoint;
		public float thresholdPointReachTime;
		public float stayPointReachTime;
		public float stayAnimTime;
		public int minStayCount;
		public int maxStayCount;
	}

	[SerializeField]	private Vector3 m_EntryPoint;
	[SerializeField]	private Vector3 m_ThresholdPoint;
	[SerializeField]	private Vector3 m_StayPoint;

	[SerializeField]	private float m_ThresholdPointReachTime = 0.8f;
	[SerializeField]	private float m_StayPointReachTime = 0.8f;
	[SerializeField]	private float m_StayAnimTime = 0.8f;
	[SerializeField]	private int m_MaxEnteringCount = 2;
	[SerializeField]	private int m_MinStayCount = 3;
	[SerializeField]	private int m_MaxStayCount = 5;

	[SerializeField]	private float m_ExitRoomInterval = 1.0f;

	[SerializeField]	private GameObject m_CloseDoorObject;
	[SerializeField]	private GameObject m_OpenDoorObject;
	[SerializeField]	private GameObject m_LightOnObject;
	[SerializeField]	private GameObject m_LightOffObject;
	[SerializeField]	private List<ParticleEmitter> m_SmokeParticles;

	/// <summary>
	/// Outstanding OpenDoor calls; the door shows closed again only when this returns to zero.
	/// </summary>
	private int m_OpenDoorRequestCount = 0;
	private int m_EnteringCount;
	/// <summary>
	/// Positive while any lock request is active, which blocks both animation methods.
	/// </summary>
	private int m_LockRequestCount = 0;
	/// <summary>
	/// Time.time of the last permitted exit, read by CanExitRoom.
	/// </summary>
	private float m_LastExitTime = 0f;

	//シーンに存在する家
	static List<HouseWithChimney> decoHouses = new List<HouseWithChimney>();

	public override Vector3[] GetEntryPoints()
	{
		// A single entry point, so index 0 is the only one.
		return RevisionTurn(new Vector3[]{ m_EntryPoint });
	}

	/// <summary>
	/// 使用中.
	/// </summary>
	public override bool IsBusy()
	{
		return m_EnteringCount > 0;
	}

	/// <summary>
	/// Determines whether this instance is all busy.
	/// </summary>
	/// <conment>
	/// Dの使用条件は手数のみ.
	/// </conment>
	/// <returns><c>true</c> if this instance is all busy; otherwise, <c>false</c>.</returns>
	public override bool IsAllBusy()
	{
		// Example: with m_MaxEnteringCount 2, the house is full once two characters are inside.
		return m_EnteringCount >= m_MaxEnteringCount;
	}

	/// <summary>
	/// Determines whether this instance is busy the specified i.
	/// </summary>
	/// <returns><c>true</c> if this instance is busy the specified i; otherwise, <c>false</c>.</returns>
	/// <param name="i">The index.</param>
	public override bool IsBusyByEntryPoint(int i)
	{
		// The house has one entry point, so the index is ignored and capacity alone decides.
		return IsAllBusy();
	}

	/// <summary>
	/// 使用済みの設備を完了させる
	/// </summary>
	public void Finish()
	{
		// The decrement comes first because SetLight and SetSmog switch off only at a count of
		// zero. With two inside, the first to finish leaves light and smoke on.
		m_EnteringCount -= 1;
		SetLight(false);
		SetSmog(false);
	}

	//モーション再生中か
	public override bool IsPlayingAnimation()
	{
		return IsAllBusy();
	}

	protected override void Awake()
	{
		base.Awake();
		m_EnteringCount = 0;
		// Registration makes this house a candidate for GetRandomDecoHouse until OnDestroy removes
		// it from the shared list.
		decoHouses.Add(this);
	}

	private void OnDestroy()
	{
		decoHouses.Remove(this);
	}

	//ランダムに、現在利用可能な煙突つき家を取得
	public static HouseWithChimney GetRandomDecoHouse()
	{
		if(decoHouses.Count <= 0){
			return null;
		}

		//休憩室が固定化されたゲームオブジェクトを「かつ」、
		//現在手数的に利用可能な煙突つき家を
		//候補リストとして作成しておく
		var list = decoHouses
			.Where(house => house != null && house.objManager != null
				&& house.objManager.IsFixed() && !house.IsAllBusy())
			.ToArray();
		// Null when no house is both fixed in place and below capacity.
		if(list.Length <= 0){
			return null;
		}

		//ランダムに休憩室を選択する
		int i = Random.Range(0, list.Length);
		// Random.Range with ints excludes the upper bound, so each candidate is equally likely.
		return list[i];
	}

	/// <summary>
	/// 使えるかどうか
	/// </summary>
	/// <returns>使える時パラメータ、使えない時null</returns>
	/// <param name="chara">Chara.</param>
	protected override DecopartsManager.Param IsUsable(Character chara)
	{
		//もし手数的双方で利用不可能なら、そもそも利用可能かのチェックすらしない
		if (IsAllBusy())
			return null;

		//家の中に入れるかのチェック
		Vector3 charaPos = chara.transform.localPosition - transform.localPosition;
		// Compared against the character's offset from the house, with the entry point turned to
		// match the house.
		Vector3 enterPointPos = RevisionTurn(m_EntryPoint);
		if(0 < m_MaxEnteringCount)
		{
			//対象地点と近いか.
			if ((enterPointPos - charaPos).sqrMagnitude > ENTRY_DISTANCE_LIMIT_SQR)
				return null;

			//家にまだ入っていなくて、近くにいる
			m_EnteringCount += 1;
			// The count is raised before the parameters are built, so the next IsUsable call
			// already sees this admission.
			RoutineParam param = new RoutineParam();
			param.entryPoint = enterPointPos;
			param.thresholdPoint = RevisionTurn(m_ThresholdPoint);
			param.stayPoint = RevisionTurn(m_StayPoint);
			param.thresholdPointReachTime = m_ThresholdPointReachTime;
			param.stayPointReachTime = m_StayPointReachTime;
			param.stayAnimTime = m_StayAnimTime;
			param.minStayCount = m_MinStayCount;
			param.maxStayCount = m_MaxStayCount;
			return CreateParam(CharacterState.Decoparts_HouseWithChimney, param);
		}

		return null;
	}

	public void RequestLockAnimation(bool isLock)
	{
		// Each true call must be matched by a false call; the lock holds while the count is above
		// zero.
		if (isLock == true)
			m_LockRequestCount++;
		else
			m_LockRequestCount--;
	}

	public void OpenDoor()
	{
		m_CloseDoorObject.SetActive(false);
		m_OpenDoorObject.SetActive(true);
		// Example: two OpenDoor calls followed by one CloseDoor leave the door open; the second
		// CloseDoor shows it closed.
		m_OpenDoorRequestCount++;
	}
	
	public void CloseDoor()
	{
		m_OpenDoorRequestCount--;
		if (m_OpenDoorRequestCount == 0)
		{
			m_CloseDoorObject.SetActive(true);
			m_OpenDoorObject.SetActive(false);
		}
	}

	public void ResetDoor()
	{
		// Forces the closed state and switches light and smoke off, whatever m_EnteringCount or
		// the pending open requests.
		m_OpenDoorRequestCount = 0;
		m_CloseDoorObject.SetActive(true);
		m_OpenDoorObject.SetActive(false);

		SetLightForce(false);
		SetSmogForce(false);
	}

	public void SetLight(bool isEnable)
	{
		// Turning on always applies; turning off applies only when nobody is inside.
		if (isEnable == true)
		{
			m_LightOnObject.SetActive(true);
			m_LightOffObject.SetActive(false);
		}
		else if(isEnable == false && m_EnteringCount == 0)
		{
			m_LightOnObject.SetActive(false);
			m_LightOffObject.SetActive(true);
		}
	}

	private void SetLightForce(bool isEnable)
	{
		m_LightOnObject.SetActive(isEnable);
		m_LightOffObject.SetActive(!isEnable);
	}

	public void SetSmog(bool isEnable)
	{
		m_SmokeParticles.ForEach(smoke =>
		{
			if (isEnable == true)
				smoke.emit = true;
			else if (isEnable == false && m_EnteringCount == 0)
				smoke.emit = false;
		});
	}

	private void SetSmogForce(bool isEnable)
	{
		m_SmokeParticles.ForEach(smoke => smoke.emit = isEnable);
	}

	public bool CanExitRoom()
	{
		// Allows at most one exit per m_ExitRoomInterval seconds. With 1.0, calls at 5.0, 5.5 and
		// 6.1 give true, false, true, and the time is stored only when true is returned.
		if (Time.time - m_LastExitTime > m_ExitRoomInterval)
		{
			m_LastExitTime = Time.time;
			return true;
		}
		return false;
	}

	public void PlayTapAnimation()
	{
		// Skipped while any clip plays or a lock request is active.
		if (IsAnimating() || IsLockingAnimation())
			return;
		
		if(GetComponent<Animation>().GetClip("DecopartsTap") != null)
		{
			GetComponent<Animation>().Play("DecopartsTap");
		}
		
		if(GetComponent<Animation>().GetClip("DecopartsTap2") != null)
		{
			GetComponent<Animation>().Play("DecopartsTap2");
		}
	}
	
	public void PlayAnimation()
	{
		if (IsAnimating() || IsLockingAnimation())
			return;

		// The integer upper bound is exclusive, so with 4 clips rnd is 0, 1 or 2, naming
		// DecoHouse0 to DecoHouse2.
		int rnd = UnityEngine.Random.Range(0, GetComponent<Animation>().GetClipCount()-1);
		GetComponent<Animation>().Play("DecoHouse" + rnd);
	}

	public bool IsAnimating()
	{
		// True while any clip of this object's Animation component is playing.
		return GetComponent<Animation>().isPlaying;
	}

	private bool IsLockingAnimation()
	{
		return m_LockRequestCount > 0;
	}
}
