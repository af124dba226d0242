/*
 * Offers characters a short routine at a decoration house: walking to the entrance and staying
 * there, or landing on it and sleeping. IsUsable picks the first free entry point within reach,
 * sets its bit in m_UseMask and returns a RoutineParam holding world-space points; Finish clears
 * the bits it is given, which frees those slots again. Door, light and smoke visuals are switched
 * through counters, so the closed, unlit, smokeless look comes back only when no user still needs
 * it. A static list of live houses lets GetRandomDecoHouse pick one whose objManager reports
 * IsFixed and that still has a free slot.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Random = UnityEngine.Random;

/// <summary>
/// <remarks>
/// 外で立ち止まったり寝たりする。
/// 見た目上は侵入しているように見えるが、あくまで家のテクスチャで描かれているもので、
/// 当たり判定や他のオブジェクトとのソートは考慮しない。
/// 部屋が並んでいたら表示に矛盾が生じる可能性がある。
/// </remarks>
/// </summary>
public class HouseWithRide : DecopartsManager {
	/// <summary>
	/// IsUsable's switch maps entry point indices 0 and 1 to ENTERING and 2 or 3 to RIDE.
	/// </summary>
	public enum ActionType {
		RIDE,
		ENTERING,
	};
	
	//![S] -- for inspector
	[SerializeField]
	private List<Vector3> m_EntryPoints;
	
	/// <summary>
	/// Shared by both entering entry points; IsUsable converts these points with TransformPoint on
	/// every claim.
	/// </summary>
	[SerializeField]
	private EnteringParams m_EnteringParams;
	
	/// <summary>
	/// The ride lists are indexed by entry point index minus MAX_ENTERING_COUNT, so entry point 2
	/// uses element 0 of m_LandingPoints and m_SleepPoints.
	/// </summary>
	[SerializeField]
	private RideParams m_RideParams;
	
	[Serializable]
	public class EnteringParams
	{
		public Vector3	m_ThresholdPoint;
		public Vector3	m_StayPoint;
		public int		m_MinStayCount = 3;
		public int 		m_MaxStayCount = 5;
		
		public float    stayAnimTime = 0.8f;
	};

	[Serializable]
	public class RideParams
	{
		public List<Vector3>	m_LandingPoints;
		public List<Vector3>	m_SleepPoints;
		public int				m_MinSleepSec = 10;
		public int				m_MaxSleepSec = 30;
	};

	[SerializeField]
	private List<GameObject> m_CloseDoorObjects;
	[SerializeField]
	private List<GameObject> m_OpenDoorObjects;
	[SerializeField]
	private List<GameObject> m_LightOnObjects;
	[SerializeField]
	private List<GameObject> m_LightOffObjects;
	
	[SerializeField]
	private List<ParticleEmitter> m_SmokeParticles;
	
	[SerializeField]
	private float m_ExitRoomInterval = 1.0f;

	//![E] -- for inspector

	int m_OpenDoorRequestCount;
	/// <summary>
	/// Number of characters on an entering routine; while it is above zero, SetLight and SetSmog
	/// ignore requests to switch off.
	/// </summary>
	int m_EnteringCount;
	/// <summary>
	/// Raised and lowered by RequestLockAnimation; while it is above zero, PlayAnimation and
	/// PlayTapAnimation do nothing.
	/// </summary>
	int m_LockRequestCount;
	
	/// <summary>
	/// Time.time of the last CanExitRoom call that returned true.
	/// </summary>
	float m_LastExitTime;
	
	static readonly int MAX_ENTERING_COUNT = 2;
	static readonly int MAX_RIDE_COUNT = 1;
	
	// 上記を足した数だが、入口側と屋根側などで分けていいかもしれない。
	static readonly int MAX_ACTION_COUNT = MAX_ENTERING_COUNT + MAX_RIDE_COUNT;

	/// <summary>
	/// One bit per entry point, where bit i set means entry point i is claimed: entry point 2 alone
	/// gives 4, and entry points 0 and 2 together give 5.
	/// </summary>
	int m_UseMask = 0;
	
	public class RoutineParam
	{
		public ActionType	actionType;
		public int			useMask;
		public Vector3      entryPoint;

		// ActionType.ENTERING のとき
		public Vector3      thresholdPoint;
		public Vector3      stayPoint;
		public int          minStayCount;
		public int          maxStayCount;
		public float        stayAnimTime;
		
		// ActionType.RIDE のとき
		public Vector3      landingPoint;
		public Vector3      sleepPoint;
		public int			minSleepSec = 10;
		public int			maxSleepSec = 30;
	};
	
	/// <summary>
	/// Static, so it spans all instances; Awake adds each house and OnDestroy removes it.
	/// </summary>
	private static List<HouseWithRide> decoHouses = new List<HouseWithRide>();

	public override Vector3[] GetEntryPoints()
	{
		return RevisionTurn(m_EntryPoints.ToArray());
	}
	public override bool IsBusy()
	{
		return m_UseMask != 0 ? true : false;
	}
	public override bool IsAllBusy()
	{
		// With three entry points eq is (1<<3)-1 = 7, so the house counts as all busy only when
		// bits 0, 1 and 2 are all set.
		int eq = (1 << m_EntryPoints.Count) - 1;
		return (m_UseMask & eq) == eq ? true : false;
	}
	public override bool IsBusyByEntryPoint(int entryPointIndex)
	{
		return (m_UseMask & (1 << entryPointIndex)) != 0 ? true : false;
	}
	public override bool IsPlayingAnimation()
	{
		return IsAllBusy();
	}
	/// <summary>
	/// The entering count drops by one only if the mask touches bit 0 or 1, matching the increment
	/// IsUsable makes for those indices; lights and smoke then go off only if no entering user
	/// remains.
	/// </summary>
	public void Finish(int useMask)
	{
		m_UseMask &= ~useMask;
		if ((useMask & ((1 << MAX_ENTERING_COUNT) - 1)) != 0)
		{
			m_EnteringCount--;
		}
		SetLight(false);
		SetSmog(false);
	}
	
	protected override void Awake()
	{
		base.Awake();
		m_UseMask = 0;
		m_EnteringCount = 0;

		decoHouses.Add(this);
	}

	void OnDestroy()
	{
		decoHouses.Remove(this);
	}

	/// <summary>
	/// Returns null when no house is registered or none passes the filter; integer Random.Range
	/// excludes its upper bound, so the pick is an index from 0 to Length-1.
	/// </summary>
	public static HouseWithRide GetRandomDecoHouse()
	{
		if (decoHouses.Count == 0) return null;
		var filtering = decoHouses.Where(
				(HouseWithRide house) => {
					// A destroyed Unity object compares equal to null, so entries whose object is
					// gone are skipped here.
					if (house == null) return false;
					if (house.objManager == null) return false;

					return (house.objManager.IsFixed()) && (!house.IsAllBusy());
				}
		);
		var houses = filtering.ToArray();
		if (houses.Length <= 0) return null;
		return houses[UnityEngine.Random.Range(0, houses.Length)];
	}

	/// <summary>
	/// Returns null when every slot is busy or no free entry point is close enough; otherwise it
	/// claims the first match, so a non-null result has already changed m_UseMask and, for
	/// entering, m_EnteringCount.
	/// </summary>
	protected override DecopartsManager.Param IsUsable(Character chara)
	{
		if (IsAllBusy())
		{
			return null;
		}

		// The character's offset from the house, compared below against each entry point after
		// RevisionTurn.
		Vector3 local_character_pos = chara.transform.localPosition - transform.localPosition;

		// Slots are tried in index order, so entering slots 0 and 1 are preferred over ride slot
		// 2; m_EntryPoints needs at least MAX_ACTION_COUNT elements.
		for (int i=0; i<MAX_ACTION_COUNT; ++i)
		{
			if (IsBusyByEntryPoint(i))
			{
				continue;
			}
			
			Vector3 local_entry_pos = RevisionTurn(m_EntryPoints[i]);

			// Comparing squared lengths avoids a square root; the limit constant is already
			// squared to match.
			if ((local_entry_pos - local_character_pos).sqrMagnitude > ENTRY_DISTANCE_LIMIT_SQR)
			{
				continue;
			}

			var routine_param = new RoutineParam();
			
			routine_param.entryPoint	= TransformPoint(m_EntryPoints[i]);
			
			// 追加時に詰める方針
			switch (i)
			{
			case 0:
			case 1:
				//![S] -- 戻りルーチン対策
				m_EnteringCount++;
				//![E] -- 戻りルーチン対策
				routine_param.actionType	= ActionType.ENTERING;
				routine_param.thresholdPoint = TransformPoint(m_EnteringParams.m_ThresholdPoint);
				routine_param.stayPoint		= TransformPoint(m_EnteringParams.m_StayPoint);
                routine_param.stayAnimTime  = m_EnteringParams.stayAnimTime;
				routine_param.minStayCount	= m_EnteringParams.m_MinStayCount;
				routine_param.maxStayCount	= m_EnteringParams.m_MaxStayCount;
				break;

			case 2:
			case 3:
				routine_param.actionType	= ActionType.RIDE;
				routine_param.landingPoint	= TransformPoint(m_RideParams.m_LandingPoints[i-MAX_ENTERING_COUNT]);
				routine_param.sleepPoint	= TransformPoint(m_RideParams.m_SleepPoints[i-MAX_ENTERING_COUNT]);
				routine_param.minSleepSec	= m_RideParams.m_MinSleepSec;
				routine_param.maxSleepSec	= m_RideParams.m_MaxSleepSec;
				break;
			}
			// The slot's single bit goes into the result so the caller can hand it back to Finish.
			routine_param.useMask = (1 << i);
			m_UseMask |= routine_param.useMask;
			return CreateParam(CharacterState.Decoparts_HouseWithRide, routine_param);
		}
		
		return null;
	}

	/// <summary>
	/// Locks nest by counting, so each true call needs a matching false call before animations play
	/// again.
	/// </summary>
	public void RequestLockAnimation(bool isLock)
	{
		if (isLock)
		{
			m_LockRequestCount++;
		}
		else
		{
			m_LockRequestCount--;
		}
	}

	/// <summary>
	/// Each open adds a request, and CloseDoor shows the door closed only when the count is back to
	/// zero, so two characters opening it keep it open until both have closed it.
	/// </summary>
	public void OpenDoor()
	{
		m_CloseDoorObjects.ForEach(o => o.SetActive(false));
		m_OpenDoorObjects.ForEach(o => o.SetActive(true));
		m_OpenDoorRequestCount++;
	}
	
	public void CloseDoor()
	{
		m_OpenDoorRequestCount--;

		if (m_OpenDoorRequestCount == 0)
		{
			m_CloseDoorObjects.ForEach(o => o.SetActive(true));
			m_OpenDoorObjects.ForEach(o => o.SetActive(false));
		}
	}

	/// <summary>
	/// Forces the closed, unlit, smokeless look and zeroes the door count; m_EnteringCount is left
	/// unchanged.
	/// </summary>
	public void ResetDoor()
	{
		m_OpenDoorRequestCount = 0;
		m_CloseDoorObjects.ForEach(o => o.SetActive(true));
		m_OpenDoorObjects.ForEach(o => o.SetActive(false));
		
		SetLightForce(false);
		SetSmogForce(false);
	}
	
	/// <summary>
	/// Switching on always applies; switching off applies only when m_EnteringCount is zero.
	/// </summary>
	public void SetLight(bool isEnable)
	{
		if (isEnable)
		{
			m_LightOnObjects.ForEach(o => o.SetActive(true));
			m_LightOffObjects.ForEach(o => o.SetActive(false));
		}
		else if (!isEnable && m_EnteringCount == 0)
		{
			m_LightOnObjects.ForEach(o => o.SetActive(false));
			m_LightOffObjects.ForEach(o => o.SetActive(true));
		}
	}

	private void SetLightForce(bool isEnable)
	{
		m_LightOnObjects.ForEach(o => o.SetActive(isEnable));
		m_LightOffObjects.ForEach(o => o.SetActive(!isEnable));
	}
	
	/// <summary>
	/// Applies the same rule as SetLight to each smoke emitter.
	/// </summary>
	public void SetSmog(bool isEnable)
	{
		m_SmokeParticles.ForEach(smoke => {
			if (isEnable)
			{
				smoke.emit = true;
			}
			else if (!isEnable && m_EnteringCount == 0)
			{
				smoke.emit = false;
			}
		});
	}

	private void SetSmogForce(bool isEnable)
	{
		m_SmokeParticles.ForEach(smoke => {smoke.emit = isEnable;});
	}

	/// <summary>
	/// Only a true result updates m_LastExitTime: with an interval of 1.0, calls at Time.time 5.0,
	/// 5.5 and 6.1 return true, false, true, and a call exactly 1.0 later returns false.
	/// </summary>
	public bool CanExitRoom()
	{
		if (Time.time - m_LastExitTime > m_ExitRoomInterval)
		{
			m_LastExitTime = Time.time;
			return true;
		}
		return false;
	}
	
	/// <summary>
	/// Skipped while any clip plays or the lock count is above zero; if both tap clips exist, both
	/// Play calls run one after the other.
	/// </summary>
	public void PlayTapAnimation()
	{
		// アニメ中、アニメ準備中は、reflash で上書きしない
		if (!IsAnimating() && !IsLockingAnimation())
		{
			if (GetComponent<Animation>().GetClip("DecopartsTap") != null)
			{
				GetComponent<Animation>().Play("DecopartsTap");
			}
			if (GetComponent<Animation>().GetClip("DecopartsTap2") != null)
			{
				GetComponent<Animation>().Play("DecopartsTap2");
			}
		}
	}
	
	public void PlayAnimation()
	{
		// アニメ中、アニメ準備中は、reflash で上書きしない
		if (!IsAnimating() && !IsLockingAnimation())
		{
			// Integer Random.Range excludes its upper bound, so with 4 clips clip_id is 0, 1 or 2,
			// naming "DecoHouse0" to "DecoHouse2".
			int clip_id = UnityEngine.Random.Range(0, GetComponent<Animation>().GetClipCount()-1);
			GetComponent<Animation>().Play("DecoHouse" + clip_id);
		}
	}
	
	public bool IsAnimating()
	{
		return GetComponent<Animation>().isPlaying;
	}

	bool IsLockingAnimation()
	{
		return m_LockRequestCount > 0;
	}
}
