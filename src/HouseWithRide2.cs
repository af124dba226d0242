/*
 * Hands characters a routine at a decoration house, either entering and staying or landing and
 * sleeping, and tries the entry points in shuffled order. IsUsable sets the chosen entry point's
 * bit in m_UseMask and fills a RoutineParam with world-space points; Finish clears the bits passed
 * to it. A claim on entry points 0 to 3 raises m_EnteringCount and every Finish lowers it, so
 * lights switch off only once that count is back at zero, while the door follows its own
 * open-request counter. Awake and OnDestroy keep a static list of live houses, from which
 * GetRandomDecoHouse draws one that is fixed and not fully busy.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// <remarks>
/// 外で立ち止まったり寝たりする。
/// 見た目上は侵入しているように見えるが、あくまで家のテクスチャで描かれているもので
/// 当たり判定や他のオブジェクトとのソートは考慮しない。
/// </remarks>
/// </summary>
public class HouseWithRide2 : DecopartsManager {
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
	
	[SerializeField]
	private EnteringParams m_EnteringParams;
	
	/// <summary>
	/// The ride lists are indexed by entry point index minus MAX_ENTERING_COUNT, and IsUsable reads
	/// all three at the same index, so m_LastPoints needs as many elements as the other two.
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
		public List<Vector3>	m_LastPoints;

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
	/// Counts active routines of both kinds; while it is above zero, SetLight ignores requests to
	/// switch off.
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
		public Vector3      lastPoint;

		public int			minSleepSec = 10;
		public int			maxSleepSec = 30;
	};
	
	/// <summary>
	/// Static, so it spans all instances; Awake adds each house and OnDestroy removes it.
	/// </summary>
	private static List<HouseWithRide2> decoHouses = new List<HouseWithRide2>();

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
	/// Lowers m_EnteringCount on every call, matching the increment IsUsable makes for both routine
	/// kinds; lights then go off only if the count has reached zero.
	/// </summary>
	public void Finish(int useMask)
	{
		m_UseMask &= ~useMask;
		m_EnteringCount--;
		SetLight(false);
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

	public static HouseWithRide2 GetRandomDecoHouse()
	{
		if (decoHouses.Count == 0) return null;
		var filtering = decoHouses.Where(
				(HouseWithRide2 house) => {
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
	/// Returns null when every slot is busy or no tried entry point is free and close enough; a
	/// non-null result has already changed m_UseMask and m_EnteringCount.
	/// </summary>
	protected override DecopartsManager.Param IsUsable(Character chara)
	{
		if (IsAllBusy())
		{
			return null;
		}
		// Builds the identity list of entry point indices, then swaps each position with a random
		// one, so the scan below visits entry points in a shuffled order: with three points, swaps
		// r = 2, 2, 0 turn [0,1,2] into [2,1,0], then [2,0,1], then [1,0,2].
		int[] Indexes = new int[m_EntryPoints.Count];

		for (int i=0; i<Indexes.Length; ++i)
		{
			Indexes[i] = i ;
		}
		for (int i=0; i<Indexes.Length; ++i)
		{
			int r = UnityEngine.Random.Range(0, Indexes.Length);
			int tmp = Indexes[i];
			Indexes[i] = Indexes[r];
			Indexes[r] = tmp;
		}

		Vector3 local_character_pos = chara.transform.localPosition - transform.localPosition;

		// Only the first MAX_ACTION_COUNT shuffled indices are tried, so m_EntryPoints needs at
		// least three elements, and with more, some indices are not tried on a given call.
		for (int i=0; i<MAX_ACTION_COUNT; ++i)
		{
			int Index = Indexes[i];
			if (IsBusyByEntryPoint(Index))
			{
				continue;
			}
			
			Vector3 local_entry_pos = RevisionTurn(m_EntryPoints[Index]);

			// Comparing squared lengths avoids a square root; the limit constant is already
			// squared to match.
			if ((local_entry_pos - local_character_pos).sqrMagnitude > ENTRY_DISTANCE_LIMIT_SQR)
			{
				continue;
			}

			var routine_param = new RoutineParam();
			
			routine_param.entryPoint	= TransformPoint(m_EntryPoints[Index]);
			
			// 追加時に詰める方針
			switch (Index)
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

			// Ride routines also get the entering points and counts and raise m_EnteringCount, so
			// riders keep the lights on just as entering characters do.
			case 2:
			case 3:
				//![S] -- 戻りルーチン対策
				m_EnteringCount++;
				//![E] -- 戻りルーチン対策
				routine_param.actionType	= ActionType.RIDE;
				routine_param.landingPoint	= TransformPoint(m_RideParams.m_LandingPoints[Index - MAX_ENTERING_COUNT]);
				routine_param.sleepPoint	= TransformPoint(m_RideParams.m_SleepPoints[Index - MAX_ENTERING_COUNT]);
				routine_param.lastPoint		= TransformPoint(m_RideParams.m_LastPoints[Index - MAX_ENTERING_COUNT]);
				routine_param.minSleepSec	= m_RideParams.m_MinSleepSec;
				routine_param.maxSleepSec	= m_RideParams.m_MaxSleepSec;
				routine_param.thresholdPoint = TransformPoint(m_EnteringParams.m_ThresholdPoint);
				routine_param.stayPoint		= TransformPoint(m_EnteringParams.m_StayPoint);
                routine_param.stayAnimTime  = m_EnteringParams.stayAnimTime;
				routine_param.minStayCount	= m_EnteringParams.m_MinStayCount;
				routine_param.maxStayCount	= m_EnteringParams.m_MaxStayCount;
				break;
			}
			// The slot's single bit goes into the result so the caller can hand it back to Finish.
			routine_param.useMask = (1 << Index);
			m_UseMask |= routine_param.useMask;
			return CreateParam(CharacterState.Decoparts_HouseWithRide2, routine_param);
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
	/// Forces the closed and unlit look and zeroes the door count; m_EnteringCount is left
	/// unchanged.
	/// </summary>
	public void ResetDoor()
	{
		m_OpenDoorRequestCount = 0;
		m_CloseDoorObjects.ForEach(o => o.SetActive(true));
		m_OpenDoorObjects.ForEach(o => o.SetActive(false));
		
		SetLightForce(false);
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
	/// Only a true result updates m_LastExitTime: with an interval of 1.0, calls at Time.time 5.0,
	/// 5.5 and 6.1 return true, false, true.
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
