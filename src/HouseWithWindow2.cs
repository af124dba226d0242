/*
 * Lets characters claim numbered entry slots on a house decoration, with bit i of m_UseMask
 * marking slot i and m_EntryPoints[i] as taken. IsUsable finds the first free slot close to a
 * character, sets its bit and raises m_EnteringCount. It returns a copy of that slot's route
 * points, each shifted by a per-slot offset and then passed through TransformPoint. Finish clears
 * the same bit and lowers the count. Door opening is counted across callers, while lights and
 * smoke switch off only once m_EnteringCount is back to zero. Each instance joins a static list in
 * Awake and leaves it in OnDestroy, so GetRandomDecoHouse can pick among registered houses.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class HouseWithWindow2 : DecopartsManager
{
	public enum ActionType
	{
		RIDE,
		WINDOW,
		ENTERING,
	}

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
		public int minViewSec = 10;
		public int maxViewSec = 30;
		public object Clone()
		{
			return this.MemberwiseClone();
		}
	}

	[System.Serializable]
	public class Entering : System.ICloneable
	{
		public List<Vector3> toDoorPoints;
		public List<Vector3> thresholdPoints;
		public Vector3 stayPoint;
		public int minStaySec = 3;
		public int maxStaySec = 5;

		public object Clone()
		{
			return this.MemberwiseClone();
		}
	}

	[System.Serializable]
	public class Riding : System.ICloneable
	{
		public Vector3[] landingPoints;
		public Vector3 sleepPoint;
		public int minSleepSec = 10;
		public int maxSleepSec = 30;

		public object Clone()
		{
			return this.MemberwiseClone();
		}
	}

	/// <summary>
	/// Per-claim data handed to CreateParam: useMask holds the single bit of the claimed slot and
	/// entryPoint its transformed entry position. IsUsable fills only the params object that
	/// matches actionType, so the other two stay null.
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


	/// <summary>
	/// Extra z offset for each slot, indexed like the use mask bits. It is sized from
	/// MAX_ACTION_COUNT, which is 3 with the counts below, so slots 0 to 2 each get their own shift
	/// of the shared route points.
	/// </summary>
	[SerializeField]
	private float[] offsetOfEachChara = new float[MAX_ACTION_COUNT];

	[SerializeField]
	private List<Vector3> m_EntryPoints;

	/// <summary>
	/// IsUsable derives slot ranges from these counts in order: indices below the first count are
	/// WINDOW slots, the next MAX_ENTERING_COUNT are ENTERING slots, then RIDE slots. With 1, 2 and
	/// 0, slot 0 is WINDOW and slots 1 and 2 are ENTERING.
	/// </summary>
	[SerializeField]
	static private int MAX_ENTERING_AND_WINDOW_COUNT = 1;
	[SerializeField]
	static private int MAX_ENTERING_COUNT = 2;
	[SerializeField]
	static private int MAX_RIDING_COUNT = 0;
	static private int MAX_ACTION_COUNT = MAX_ENTERING_AND_WINDOW_COUNT + MAX_ENTERING_COUNT + MAX_RIDING_COUNT;

	[SerializeField]
	private EnteringAndWindow m_EnteringAndWindowParam;
	[SerializeField]
	private Entering m_EnteringParam;
	[SerializeField]
	private Riding m_RidingParam;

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
	private List<GameObject> m_CloseWindowObjects;
	[SerializeField]
	private List<GameObject> m_OpenWindowObjects;

	/// <summary>
	/// Number of OpenDoor calls not yet matched by CloseDoor; the door objects swap back only when
	/// CloseDoor brings it to zero.
	/// </summary>
	private int m_OpenDoorRequestCount = 0;
	/// <summary>
	/// Characters currently holding a slot, raised in IsUsable and lowered in Finish.
	/// SetLight(false) and SetSmog(false) take effect only while it is zero.
	/// </summary>
	private int m_EnteringCount;

	private int m_LockRequestCount = 0;

	private float m_LastExitTime;
	[SerializeField]
	private float m_ExitRoomInterval = 1.0f;

	private int m_UseMask;

	/// <summary>
	/// Registry shared by all houses; instances add themselves in Awake and remove themselves in
	/// OnDestroy.
	/// </summary>
	private static List<HouseWithWindow2> decoHouses = new List<HouseWithWindow2>();

	public override Vector3[] GetEntryPoints()
	{
		return RevisionTurn(m_EntryPoints.ToArray());
	}

	public override bool IsBusy()
	{
		return m_UseMask != 0;
	}

	public override bool IsAllBusy()
	{
		// One bit per entry point: 3 points give 0b111 = 7. A use mask of 0b101 is then not all
		// busy, because bit 1 is clear.
		int allUsedMask = (1 << m_EntryPoints.Count) - 1;
		return (m_UseMask & allUsedMask) == allUsedMask;
	}

	public override bool IsBusyByEntryPoint(int entryPointIndex)
	{
		return (m_UseMask & (1 << entryPointIndex)) != 0;
	}

	public override bool IsPlayingAnimation()
	{
		return IsAllBusy();
	}

	/// <summary>
	/// Releases the bits in useMask, which should be the RoutineParam.useMask handed out by
	/// IsUsable. The count drops before SetLight and SetSmog, so the last character to leave turns
	/// them off while earlier leavers leave them on.
	/// </summary>
	public void Finish(int useMask)
	{
		m_UseMask &= ~useMask;
		m_EnteringCount--;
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

	private void OnDestroy()
	{
		decoHouses.Remove(this);
	}

	public static HouseWithWindow2 GetRandomDecoHouse()
	{
		if (decoHouses.Count == 0)
		{
			return null;
		}

		// house != null also drops destroyed Unity objects. Houses whose objManager is not fixed,
		// or whose slots are all taken, are excluded too.
		var validDecoHouses = decoHouses.Where((house) =>
		{
			return house != null &&
				house.objManager != null &&
				house.objManager.IsFixed() &&
				!house.IsAllBusy();
		}).ToArray();

		if (0 < validDecoHouses.Length)
		{
			// The integer Random.Range excludes its upper bound, so any of the valid houses can be
			// picked.
			return validDecoHouses[Random.Range(0, validDecoHouses.Length)];
		}

		return null;
	}

	/// <summary>
	/// Claims the first slot, in index order, that is free and whose turned entry point lies within
	/// ENTRY_DISTANCE_LIMIT_SQR of the character. Returns null when every slot is busy or none is
	/// near enough.
	/// </summary>
	protected override Param IsUsable(Character chara)
	{
		if (this.IsAllBusy())
		{
			return null;
		}

		Vector3 relativePosition = chara.transform.localPosition - this.transform.localPosition;
		for (int idx = 0; idx < MAX_ACTION_COUNT; idx++)
		{
			if (this.IsBusyByEntryPoint(idx))
			{
				continue;
			}

			Vector3 convertedEntryPoint = this.RevisionTurn(this.m_EntryPoints[idx]);
			// Squared distance is compared with the squared limit, so no square root is needed.
			float sqrDist = (convertedEntryPoint - relativePosition).sqrMagnitude;
			if (sqrDist > ENTRY_DISTANCE_LIMIT_SQR)
			{
				continue;
			}

			var rp = new RoutineParam();
			rp.useMask = 1 << idx;
			rp.entryPoint = this.TransformPoint(this.m_EntryPoints[idx]);

			if (idx < MAX_ENTERING_AND_WINDOW_COUNT)
			{
				rp.actionType = ActionType.WINDOW;
				// Clone is a memberwise copy and still shares the serialized lists. AdjustPosList
				// returns new lists, so the steps below leave m_EnteringAndWindowParam itself
				// unchanged.
				rp.enteringAndWindowParams = (EnteringAndWindow)(this.m_EnteringAndWindowParam.Clone());
				// The slot offset is added to the untransformed points first; all points then go
				// through TransformPoint below.
				rp.enteringAndWindowParams.toDoorPoints = this.AdjustPosList(rp.enteringAndWindowParams.toDoorPoints, idx);
				rp.enteringAndWindowParams.thresholdPoints = this.AdjustPosList(rp.enteringAndWindowParams.thresholdPoints, idx);
				rp.enteringAndWindowParams.stayPoint = this.AdjustPos(rp.enteringAndWindowParams.stayPoint, idx);
				rp.enteringAndWindowParams.windowFromPoint = this.AdjustPos(rp.enteringAndWindowParams.windowFromPoint, idx);
				rp.enteringAndWindowParams.windowThresholdPoint = this.AdjustPos(rp.enteringAndWindowParams.windowThresholdPoint, idx);
				rp.enteringAndWindowParams.windowToPoint = this.AdjustPos(rp.enteringAndWindowParams.windowToPoint, idx);

				rp.enteringAndWindowParams.toDoorPoints = this.TransformPointList(rp.enteringAndWindowParams.toDoorPoints);
				rp.enteringAndWindowParams.thresholdPoints = this.TransformPointList(rp.enteringAndWindowParams.thresholdPoints);
				rp.enteringAndWindowParams.stayPoint = this.TransformPoint(rp.enteringAndWindowParams.stayPoint);
				rp.enteringAndWindowParams.windowFromPoint = this.TransformPoint(rp.enteringAndWindowParams.windowFromPoint);
				rp.enteringAndWindowParams.windowThresholdPoint = this.TransformPoint(rp.enteringAndWindowParams.windowThresholdPoint);
				rp.enteringAndWindowParams.windowToPoint = this.TransformPoint(rp.enteringAndWindowParams.windowToPoint);
			}
			else if (idx < MAX_ENTERING_AND_WINDOW_COUNT + MAX_ENTERING_COUNT)
			{
				rp.actionType = ActionType.ENTERING;
				rp.enteringParams = (Entering)(this.m_EnteringParam.Clone());
				rp.enteringParams.toDoorPoints = this.AdjustPosList(rp.enteringParams.toDoorPoints, idx);
				rp.enteringParams.thresholdPoints = this.AdjustPosList(rp.enteringParams.thresholdPoints, idx);
				rp.enteringParams.stayPoint = this.AdjustPos(rp.enteringParams.stayPoint, idx);

				rp.enteringParams.toDoorPoints = this.TransformPointList(rp.enteringParams.toDoorPoints);
				rp.enteringParams.thresholdPoints = this.TransformPointList(rp.enteringParams.thresholdPoints);
				rp.enteringParams.stayPoint = this.TransformPoint(rp.enteringParams.stayPoint);
			}
			else if (idx < MAX_ENTERING_AND_WINDOW_COUNT + MAX_ENTERING_COUNT + MAX_RIDING_COUNT)
			{
				rp.actionType = ActionType.RIDE;
				rp.ridingParams = (Riding)(this.m_RidingParam.Clone());
				rp.ridingParams.landingPoints = this.AdjustPosArray(rp.ridingParams.landingPoints, idx);
				rp.ridingParams.sleepPoint = this.AdjustPos(rp.ridingParams.sleepPoint, idx);

				rp.ridingParams.landingPoints = this.TransformPoint(rp.ridingParams.landingPoints);
				rp.ridingParams.sleepPoint = this.TransformPoint(rp.ridingParams.sleepPoint);
			}

			// The bit and count are taken only once a slot qualifies, and Finish must later be
			// called with rp.useMask to give them back.
			this.m_UseMask |= rp.useMask;
			this.m_EnteringCount++;
			return this.CreateParam(CharacterState.Decoparts_HouseWithWindow2, rp);
		}
		return null;
	}

	public override bool IsAnimationEnable()
	{
		return !(this.IsBusy());
	}

	/// <summary>
	/// Calls must be paired: each true raises the count and each false lowers it. Tap and random
	/// animations stay blocked while the count is above zero.
	/// </summary>
	public void RequestLockAnimation(bool isLock)
	{
		if (isLock)
			this.m_LockRequestCount++;
		else
			this.m_LockRequestCount--;
	}

	/// <summary>
	/// Adds the slot's offset to z. With offsetOfEachChara {0, 0.5, -0.5}, index 1 turns (1, 0, 2)
	/// into (1, 0, 2.5).
	/// </summary>
	private Vector3 AdjustPos(Vector3 pos, int index)
	{
		float offset = 0;
		// An index beyond the array leaves the offset at 0, so the point is returned unchanged.
		if (index < this.offsetOfEachChara.Length)
			offset = this.offsetOfEachChara.ElementAtOrDefault(index);

		pos.z += offset;

		return pos;
	}

	private List<Vector3> AdjustPosList(List<Vector3> posList, int index)
	{
		List<Vector3> list = new List<Vector3>();
		foreach (var pos in posList)
		{
			list.Add(AdjustPos(pos, index));
		}
		return list;
	}

	private Vector3[] AdjustPosArray(Vector3[] array, int index)
	{
		Vector3[] list = new Vector3[array.Length];
		for (int i = 0; i < array.Length; i++)
		{
			list[i] = AdjustPos(array[i], index);
		}
		return list;
	}

	/// <summary>
	/// Shows the open-door objects and counts the request. If two characters open the door, the
	/// count is 2 and the door stays open until both have called CloseDoor.
	/// </summary>
	public void OpenDoor()
	{
		this.m_CloseDoorObjects.ForEach((o) =>
		{
			o.SetActive(false);
		});
		this.m_OpenDoorObjects.ForEach((o) =>
		{
			o.SetActive(true);
		});

		this.m_OpenDoorRequestCount++;
	}

	public void CloseDoor()
	{
		this.m_OpenDoorRequestCount--;

		if (m_OpenDoorRequestCount == 0)
		{
			this.m_CloseDoorObjects.ForEach((o) =>
			{
				o.SetActive(true);
			});
			this.m_OpenDoorObjects.ForEach((o) =>
			{
				o.SetActive(false);
			});
		}
	}

	/// <summary>
	/// Forces the closed state whatever requests are pending, and turns lights and smoke off even
	/// if m_EnteringCount is above zero.
	/// </summary>
	public void ResetDoor()
	{
		m_OpenDoorRequestCount = 0;
		this.m_CloseDoorObjects.ForEach((o) =>
		{
			o.SetActive(true);
		});
		this.m_OpenDoorObjects.ForEach((o) =>
		{
			o.SetActive(false);
		});

		SetLightForce(false);
		SetSmogForce(false);
	}

	public void OpenWindow()
	{
		this.m_CloseWindowObjects.ForEach((o) =>
		{
			o.SetActive(false);
		});
		this.m_OpenWindowObjects.ForEach((o) =>
		{
			o.SetActive(true);
		});
	}

	public void CloseWindow()
	{
		this.m_CloseWindowObjects.ForEach((o) =>
		{
			o.SetActive(true);
		});
		this.m_OpenWindowObjects.ForEach((o) =>
		{
			o.SetActive(false);
		});
	}

	/// <summary>
	/// true always lights the house; false takes effect only when no character holds a slot, so one
	/// leaver does not darken it for the others.
	/// </summary>
	public void SetLight(bool isEnable)
	{
		if (isEnable)
		{
			m_LightOnObjects.ForEach((o) =>
			{
				o.SetActive(true);
			});

			m_LightOffObjects.ForEach((o) =>
			{
				o.SetActive(false);
			});
		}
		else if (!isEnable && m_EnteringCount == 0)
		{
			m_LightOnObjects.ForEach((o) =>
			{
				o.SetActive(false);
			});

			m_LightOffObjects.ForEach((o) =>
			{
				o.SetActive(true);
			});
		}
	}

	private void SetLightForce(bool isEnable)
	{
		m_LightOnObjects.ForEach((o) =>
		{
			o.SetActive(isEnable);
		});

		m_LightOffObjects.ForEach((o) =>
		{
			o.SetActive(!isEnable);
		});
	}

	/// <summary>
	/// Same rule as SetLight, applied to each emitter's emit flag.
	/// </summary>
	public void SetSmog(bool isEnable)
	{
		m_SmokeParticles.ForEach((smoke) =>
		{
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
		m_SmokeParticles.ForEach((smoke) =>
		{
			smoke.emit = isEnable;
		});
	}

	/// <summary>
	/// Throttles exits and records the time of each allowed one. With an interval of 1.0 and a last
	/// exit at 5.0, a call at 5.6 returns false; a call at 6.2 returns true and stores 6.2.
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

	public void PlayTapAnimation()
	{
		if (!this.IsAnimating() && !this.IsLockingAnimation())
		{
			// Each present clip is played in turn. Animation.Play in its default mode stops other
			// clips on the same layer, so when both exist, the second one is the one left playing.
			if (this.GetComponent<Animation>().GetClip("DecopartsTap") != null)
			{
				this.GetComponent<Animation>().Play("DecopartsTap");
			}

			if (this.GetComponent<Animation>().GetClip("DecopartsTap2") != null)
			{
				this.GetComponent<Animation>().Play("DecopartsTap2");
			}
		}
	}

	public void PlayAnimation()
	{
		if (!this.IsAnimating() && !this.IsLockingAnimation())
		{
			// The integer range excludes its maximum, so with 3 clips the index is 0 or 1 and
			// "DecoHouse0" or "DecoHouse1" is played.
			int randomTap = UnityEngine.Random.Range(0, this.GetComponent<Animation>().GetClipCount() - 1);
			this.GetComponent<Animation>().Play("DecoHouse" + randomTap);
		}
	}

	public bool IsAnimating()
	{
		return this.GetComponent<Animation>().isPlaying;
	}

	private bool IsLockingAnimation()
	{
		return this.m_LockRequestCount > 0;
	}
}
