/*
 * Runs a decoration house that characters can use by claiming one of its entry points. Each entry
 * point index maps to an action by range: index 0 is WINDOW, indices 1 to 3 are ENTERING and index
 * 4 is RIDE. IsUsable claims a free, nearby slot by setting its bit in m_UseMask and raising
 * m_EnteringCount, and it hands a RoutineParam to the character state. Finish undoes both. Lights
 * and smoke stay on while that count is above zero. A static list of live houses supports random
 * house selection.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

public class HouseWithWindow : DecopartsManager
{
	[SerializeField]
	private static int MAX_ENTERING_AND_WINDOW_COUNT = 1;
	[SerializeField]
	private static int MAX_ENTERING_COUNT = 3;
	[SerializeField]
	private static int MAX_RIDING_COUNT = 1;
	/// <summary>
	/// Evaluates to 1 + 3 + 1 = 5, so IsUsable scans entry indices 0 to 4.
	/// </summary>
	private static int MAX_ACTION_COUNT = MAX_ENTERING_AND_WINDOW_COUNT + MAX_ENTERING_COUNT + MAX_RIDING_COUNT;

	public enum ActionType
	{
		RIDE,
		WINDOW,
		ENTERING,
	};

	[System.Serializable]
	public class EnteringAndWindow : System.ICloneable
	{
		public Vector3 thresholdPoint;
		public Vector3 stayPoint;
		public Vector3 windowFromPoint;
		public Vector3 windowThresholdPoint;
		public Vector3 windowToPoint;

		public int minViewSec = 10;
		public int maxViewSec = 30;

		public object Clone()
		{
			return base.MemberwiseClone();
		}
	}

	[System.Serializable]
	public class Entering : System.ICloneable
	{
		public Vector3 thresholdPoint;
		public Vector3 stayPoint;
		public int minStaySec = 3;
		public int maxStaySec = 5;

		public object Clone()
		{
			return base.MemberwiseClone();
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
			return base.MemberwiseClone();
		}
	}

	[SerializeField]
	private List<Vector3> m_EntryPoints = null;

	[SerializeField]
	private EnteringAndWindow m_EnteringAndWindowParam = null;
	[SerializeField]
	private Entering m_EnteringParam = null;
	[SerializeField]
	private Riding m_RidingParam = null;

	[SerializeField]
	private List<GameObject> m_CloseDoorObjects = null;
	[SerializeField]
	private List<GameObject> m_OpenDoorObjects = null;

	[SerializeField]
	private List<GameObject> m_LightOnObjects = null;
	[SerializeField]
	private List<GameObject> m_LightOffObjects = null;
	[SerializeField]
	private List<ParticleEmitter> m_SmokeParticles = null;

	[SerializeField]
	private List<GameObject> m_CloseWindowObjects = null;
	[SerializeField]
	private List<GameObject> m_OpenWindowObjects = null;

	[SerializeField]
	private float m_ExitRoomInterval = 1.0f;

	/// <summary>
	/// Carries one claimed slot to the character state. Only the parameter object that matches
	/// actionType is filled; the other two stay null.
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
	/// Instances add themselves in Awake and remove themselves in OnDestroy, so the list holds
	/// houses that have not been destroyed.
	/// </summary>
	private static List<HouseWithWindow> decoHouses = new List<HouseWithWindow>();

	public override Vector3[] GetEntryPoints()
	{
		return RevisionTurn(m_EntryPoints.ToArray());
	}

	public override bool IsBusy()
	{
		return (m_UseMask != 0);
	}

	public override bool IsAllBusy()
	{
		// Builds one bit per entry point. For example, 5 points give (1 << 5) - 1 = 31, so the
		// house is all busy only when bits 0 to 4 are all set.
		int mask = (1 << m_EntryPoints.Count) - 1;
		return (m_UseMask & mask) == mask;
	}

	public override bool IsBusyByEntryPoint(int entryPointIndex)
	{
		return ((m_UseMask & (1 << entryPointIndex)) != 0);
	}

	public override bool IsPlayingAnimation()
	{
		return IsAllBusy();
	}

	/// <summary>
	/// Counts outstanding OpenDoor calls, so the door closes only after a matching CloseDoor for
	/// each one.
	/// </summary>
	private int m_OpenDoorRequestCount = 0;
	private int m_EnteringCount = 0;

	private int m_LockRequestCount = 0;

	private float m_LastExitTime = 0;

	/// <summary>
	/// Bit i set means entry point i is claimed by a character.
	/// </summary>
	private int m_UseMask = 0;

	public void Finish(int useMask)
	{
		// Clears only the bits passed in, normally the useMask from the RoutineParam that IsUsable
		// returned. The count drops before SetLight and SetSmog run, so they switch off only when
		// the last occupant leaves.
		m_UseMask &= ~useMask;
		--m_EnteringCount;
		SetLight(false);
		SetSmog(false);
	}

	override protected void Awake()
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

	public static HouseWithWindow GetRandomDecoHouse()
	{
		if (decoHouses.Count == 0)
		{
			return null;
		}

		// Skips destroyed houses, houses without an objManager, houses whose objManager is not
		// fixed, and houses with every slot taken.
		var houses = decoHouses.Where(house =>
			{
				if (house == null || house.objManager == null)
				{
					return false;
				}
				if (house.objManager.IsFixed() == false)
				{
					return false;
				}
				return (house.IsAllBusy() == false);
			}).ToArray();

		if (houses.Length <= 0)
		{
			return null;
		}

		return houses[Random.Range(0, houses.Length)];
	}

	override protected Param IsUsable(Character chara)
	{
		if (IsAllBusy())
		{
			return null;
		}

		// The character offset is measured in local space so it can be compared against the
		// house's own entry points.
		var pos = chara.transform.localPosition - this.transform.localPosition;

		for (int index = 0; index < MAX_ACTION_COUNT; ++index)
		{
			if (IsBusyByEntryPoint(index))
			{
				continue;
			}

			var entryPos = (RevisionTurn(m_EntryPoints[index]));

			// The comparison uses squared distance, so ENTRY_DISTANCE_LIMIT_SQR must already be
			// squared.
			if ((entryPos - pos).sqrMagnitude > ENTRY_DISTANCE_LIMIT_SQR)
			{
				continue;
			}

			var routineParams = new RoutineParam();

			routineParams.useMask = (1 << index);
			routineParams.entryPoint = TransformPoint(m_EntryPoints[index]);

			// The index picks the action. For example, index 2 fails index < 1 but passes index <
			// 4, so it becomes ENTERING.
			if (index < MAX_ENTERING_AND_WINDOW_COUNT)
			{
				routineParams.actionType = ActionType.WINDOW;
				// The serialized template is cloned so that the TransformPoint rewrites below
				// leave the inspector values untouched. The clone is shallow, and landingPoints is
				// replaced with TransformPoint's result rather than edited in place.
				routineParams.enteringAndWindowParams = (EnteringAndWindow)(m_EnteringAndWindowParam.Clone());
				routineParams.enteringAndWindowParams.thresholdPoint = TransformPoint(routineParams.enteringAndWindowParams.thresholdPoint);
				routineParams.enteringAndWindowParams.stayPoint = TransformPoint(routineParams.enteringAndWindowParams.stayPoint);
				routineParams.enteringAndWindowParams.windowFromPoint = TransformPoint(routineParams.enteringAndWindowParams.windowFromPoint);
				routineParams.enteringAndWindowParams.windowThresholdPoint = TransformPoint(routineParams.enteringAndWindowParams.windowThresholdPoint);
				routineParams.enteringAndWindowParams.windowToPoint = TransformPoint(routineParams.enteringAndWindowParams.windowToPoint);
			}
			else if (index < (MAX_ENTERING_AND_WINDOW_COUNT + MAX_ENTERING_COUNT))
			{
				routineParams.actionType = ActionType.ENTERING;
				routineParams.enteringParams = (Entering)(m_EnteringParam.Clone());
				routineParams.enteringParams.thresholdPoint = TransformPoint(routineParams.enteringParams.thresholdPoint);
				routineParams.enteringParams.stayPoint = TransformPoint(routineParams.enteringParams.stayPoint);
			}
			else if (index < (MAX_ENTERING_AND_WINDOW_COUNT + MAX_ENTERING_COUNT + MAX_RIDING_COUNT))
			{
				routineParams.actionType = ActionType.RIDE;
				routineParams.ridingParams = (Riding)(m_RidingParam.Clone());
				routineParams.ridingParams.landingPoints = TransformPoint(routineParams.ridingParams.landingPoints);
				routineParams.ridingParams.sleepPoint = TransformPoint(routineParams.ridingParams.sleepPoint);
			}

			// The slot is claimed before returning, so a second character cannot take the same
			// index until Finish releases it.
			m_UseMask |= routineParams.useMask;
			++m_EnteringCount;

			return CreateParam(CharacterState.Decoparts_HouseWithWindow, routineParams);
		}

		return null;
	}

	public override bool IsAnimationEnable()
	{
		return (IsBusy() == false);
	}

	public void RequestLockAnimation(bool isLock)
	{
		if (isLock)
		{
			++m_LockRequestCount;
		}
		else
		{
			--m_LockRequestCount;
		}
	}

	public void OpenDoor()
	{
		m_CloseDoorObjects.ForEach(o => o.SetActive(false));
		m_OpenDoorObjects.ForEach(o => o.SetActive(true));
		++m_OpenDoorRequestCount;
	}

	public void CloseDoor()
	{
		// For example, two OpenDoor calls followed by one CloseDoor leave the count at 1, and the
		// door stays open.
		--m_OpenDoorRequestCount;
		if (m_OpenDoorRequestCount == 0)
		{
			m_CloseDoorObjects.ForEach(o => o.SetActive(true));
			m_OpenDoorObjects.ForEach(o => o.SetActive(false));
		}
	}

	public void ResetDoor()
	{
		// Zeroes the door count and uses the forced setters, which ignore m_EnteringCount.
		m_OpenDoorRequestCount = 0;
		m_CloseDoorObjects.ForEach(o => o.SetActive(true));
		m_OpenDoorObjects.ForEach(o => o.SetActive(false));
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

	public void SetLight(bool isEnable)
	{
		if (isEnable)
		{
			{
				m_LightOnObjects.ForEach(o => o.SetActive(true));
				m_LightOffObjects.ForEach(o => o.SetActive(false));
			}
		}
		else if (isEnable == false)
		{
			// Turning lights off is ignored while any character is still inside.
			if (m_EnteringCount == 0)
			{
				m_LightOnObjects.ForEach(o => o.SetActive(false));
				m_LightOffObjects.ForEach(o => o.SetActive(true));
			}
		}
	}

	private void SetLightForce(bool isEnable)
	{
		m_LightOnObjects.ForEach(o => o.SetActive(isEnable));
		m_LightOffObjects.ForEach(o => o.SetActive(isEnable == false));
	}

	public void SetSmog(bool isEnable)
	{
		m_SmokeParticles.ForEach(smoke => 
				{
					if (isEnable)
					{
						{
							smoke.emit = true;
						}
					}
					else if (isEnable == false)
					{
						// Smoke behaves like the lights: emitters stop only when no character is
						// inside.
						if (m_EnteringCount == 0)
						{
							smoke.emit = false;
						}
					}
				});
	}

	private void SetSmogForce(bool isEnable)
	{
		m_SmokeParticles.ForEach(smoke => smoke.emit = isEnable);
	}

	public bool CanExitRoom()
	{
		// Both checks and consumes. A true result stores the current time, so further calls return
		// false until m_ExitRoomInterval has passed again.
		if (Time.time - m_LastExitTime > m_ExitRoomInterval)
		{
			m_LastExitTime = Time.time;
			return true;
		}


		return false;
	}

	public void PlayTapAnimation()
	{
		// Tap animations are suppressed while another clip plays or while any lock request is
		// outstanding.
		if (IsAnimating() == false && IsLockingAnimation() == false)
		{
			if(GetComponent<Animation>().GetClip("DecopartsTap")!=null)
			GetComponent<Animation>().Play("DecopartsTap");
			
			if(GetComponent<Animation>().GetClip("DecopartsTap2")!=null)
			GetComponent<Animation>().Play("DecopartsTap2");
			
			
		}
		
		
		
	}

	public void PlayAnimation()
	{
		if (IsAnimating() == false && IsLockingAnimation() == false)
		{
			// Random.Range with int arguments excludes its maximum. For example, 4 clips give rand
			// from 0 to 2, which plays "DecoHouse0" to "DecoHouse2".
			var rand = Random.Range(0, GetComponent<Animation>().GetClipCount() - 1);
			GetComponent<Animation>().Play("DecoHouse" + rand);
		}
	}

	public bool IsAnimating()
	{
		return GetComponent<Animation>().isPlaying;
	}

	private bool IsLockingAnimation()
	{
		// RequestLockAnimation raises or lowers this counter, so calls with true and false must be
		// paired for animations to resume.
		return (m_LockRequestCount > 0);
	}
}
