/*
 * Runs a shop decoration that characters use through five numbered slots. IsUsable gives a
 * character the first free slot whose entry point is close enough, marks it in a bitmask and
 * counts the character inside. It then returns a RoutineParam built from cloned path templates
 * whose point lists are transformed. Finish, given the same mask, releases the slot. Door opening
 * is reference counted, and light and smoke switch off only once nobody is counted inside. A
 * static list of live shops lets callers pick a random shop that is placed and still has a free
 * slot.
 */
using UnityEngine;
using System.Linq;
using System.Collections.Generic;

public class FrenchShop : DecopartsManager
{
	/// <summary>
	/// The slot index decides the action: index 0 enters to the right, index 1 enters to the left
	/// and indices 2 to 4 ride, and IsUsable assigns RIDE_RIGHT to every riding slot.
	/// </summary>
	public enum ActionType
	{
		ENTERING_RIGHT,
		ENTERING_LEFT,
		RIDE_RIGHT,
		RIDE_LEFT
	};

	/// <summary>
	/// Serialized template of local-space path points plus an action count range. Clone is a
	/// shallow MemberwiseClone, so IsUsable replaces each list field on the copy with its
	/// transformed version instead of assigning into the template's own fields.
	/// </summary>
	[System.Serializable]
	public class EnteringAndToRight : System.ICloneable
	{
		public List<Vector3> toDoorPoints;
		public List<Vector3> thresholdPoints;
		public List<Vector3> toStayPoints;
		public int minActionCount = 3;
		public int maxActionCount = 5;

		public EnteringAndToRight()
		{
		}

		public object Clone()
		{
			return MemberwiseClone();
		}
	}

	/// <summary>
	/// Same layout as the right-hand template, cloned and transformed the same way for slot 1.
	/// </summary>
	[System.Serializable]
	public class EnteringAndToLeft : System.ICloneable
	{
		public List<Vector3> toDoorPoints;
		public List<Vector3> thresholdPoints;
		public List<Vector3> toStayPoints;
		public int minActionCount = 3;
		public int maxActionCount = 5;

		public EnteringAndToLeft()
		{
		}

		public object Clone()
		{
			return MemberwiseClone();
		}
	}

	/// <summary>
	/// Template for the riding slots: landing and run paths plus an action count range, cloned and
	/// transformed like the entering templates.
	/// </summary>
	[System.Serializable]
	public class Riding : System.ICloneable
	{
		public List<Vector3> landingPoints;
		public List<Vector3> runPoints;
		public int minActionCount = 2;
		public int maxActionCount = 5;

		public Riding()
		{
		}

		public object Clone()
		{
			return MemberwiseClone();
		}
	}

	/// <summary>
	/// Per-use bundle passed to CreateParam. useMask holds the one bit of the claimed slot and is
	/// what Finish expects back, and only the template that matches actionType is filled.
	/// </summary>
	public class RoutineParam
	{
		public int index = 0;
		public int useMask = 0;
		public Vector3 entryPoint;
		public ActionType actionType;
		public EnteringAndToRight enteringRightParams;
		public EnteringAndToLeft enteringLeftParams;
		public Riding ridingParams;
	}

	private static int MAX_ENTERING_RIGHT_COUNT = 1;
	private static int MAX_ENTERING_LEFT_COUNT = 1;
	private static int MAX_RIDING_COUNT = 3;
	/// <summary>
	/// The counts give index ranges 0, 1 and 2 to 4, so five slots in total, and IsUsable walks
	/// exactly this many indices.
	/// </summary>
	private static int MAX_ACTION_COUNT = MAX_ENTERING_RIGHT_COUNT + MAX_ENTERING_LEFT_COUNT + MAX_RIDING_COUNT;

	/// <summary>
	/// Live shops, added in Awake and removed in OnDestroy, which GetRandomDecoHouse samples from.
	/// </summary>
	private static List<FrenchShop> decoHouses = new List<FrenchShop>();

	[SerializeField] private List<Vector3> m_EntryPoints;
	[SerializeField] private EnteringAndToRight m_EnteringAndToRightParam;
	[SerializeField] private EnteringAndToLeft m_EnteringAndToLeftParam;
	[SerializeField] private Riding m_RidingParam;
	[SerializeField] private List<GameObject> m_CloseDoorObjects;
	[SerializeField] private List<GameObject> m_OpenDoorObjects;
	[SerializeField] private List<GameObject> m_LightOnObjects;
	[SerializeField] private List<GameObject> m_LightOffObjects;
	[SerializeField] private List<ParticleEmitter> m_SmokeParticles;
	[SerializeField] private List<GameObject> m_CloseWindowObjects;
	[SerializeField] private List<GameObject> m_OpenWindowObjects;
	
	/// <summary>
	/// Minimum number of seconds between two CanExitRoom calls that return true.
	/// </summary>
	[SerializeField] private float m_ExitRoomInterval = 1.0f;

	/// <summary>
	/// OpenDoor calls not yet balanced by CloseDoor; the door shows closed again only when this
	/// drops to zero.
	/// </summary>
	private int m_OpenDoorRequestCount;
	/// <summary>
	/// Characters counted inside: raised when IsUsable claims a slot and lowered by Finish, and
	/// light and smoke refuse to switch off while it is above zero.
	/// </summary>
	private int m_EnteringCount;
	/// <summary>
	/// Nesting count for RequestLockAnimation; any value above zero blocks the tap and idle
	/// animations.
	/// </summary>
	private int m_LockRequestCount;
    private float m_LastExitTime;

	/// <summary>
	/// Bit i set means slot i is taken.
	/// </summary>
	private int m_UseMask;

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
		// One bit per entry point: five points give (1 << 5) - 1 = 31, so the shop is full only
		// when all five bits are set.
		int mask = ((1 << m_EntryPoints.Count) - 1);
		return (m_UseMask & mask) == mask;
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
	/// Clears the slot bits and counts one character out before the light and smoke calls. Because
	/// of that order, those calls switch off only when this was the last character inside.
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

	public static FrenchShop GetRandomDecoHouse()
	{
		if (decoHouses.Count == 0)
		{
			return null;
		}

		// Candidates must be non-null, have an objManager reporting IsFixed and keep at least one
		// free slot; when none qualify the result is null.
		var ds = decoHouses.Where(house => house != null && house.objManager != null
			&& house.objManager.IsFixed() && !house.IsAllBusy()).ToArray();
		if (0 < ds.Length)
		{
			// Integer Random.Range excludes the upper bound, so any index from 0 to Length - 1 can
			// come up.
			return ds[Random.Range(0, ds.Length)];
		}

		return null;
	}

	protected override DecopartsManager.Param IsUsable(Character chara)
	{
		if (IsAllBusy())
		{
			// 全部使用中
			return null;
		}

		// Character position relative to the shop, compared below against the turned entry points.
		Vector3 charaPosition = chara.transform.localPosition - transform.localPosition;
		// Slots are tried in index order, so a character near several free entry points takes the
		// lowest one.
		for (int i = 0; i < MAX_ACTION_COUNT; ++i)
		{
			if (IsBusyByEntryPoint(i))
			{
				continue;
			}

			Vector3 entryPoint = RevisionTurn(m_EntryPoints[i]);
			Vector3 diff = entryPoint - charaPosition;
			// Squared distances are compared against the squared limit, which avoids a square
			// root.
			if (diff.sqrMagnitude > ENTRY_DISTANCE_LIMIT_SQR)
			{
				continue;
			}

			RoutineParam param = new RoutineParam();
			param.useMask = 1 << i;
			// The stored entry point goes through TransformPoint, while the distance test above
			// used the RevisionTurn version.
			param.entryPoint = TransformPoint(m_EntryPoints[i]);
			if (i < MAX_ENTERING_RIGHT_COUNT)
			{
				param.actionType = ActionType.ENTERING_RIGHT;
				// Clone first, then assign transformed lists to the copy's fields so the
				// serialized template fields keep their local points.
				param.enteringRightParams = (EnteringAndToRight)m_EnteringAndToRightParam.Clone();
				param.enteringRightParams.toDoorPoints = TransformPointList(param.enteringRightParams.toDoorPoints);
				param.enteringRightParams.thresholdPoints = TransformPointList(param.enteringRightParams.thresholdPoints);
				param.enteringRightParams.toStayPoints = TransformPointList(param.enteringRightParams.toStayPoints);
			}
			else if (i < MAX_ENTERING_RIGHT_COUNT + MAX_ENTERING_LEFT_COUNT)
			{
				param.actionType = ActionType.ENTERING_LEFT;
				param.enteringLeftParams = (EnteringAndToLeft)m_EnteringAndToLeftParam.Clone();
				param.enteringLeftParams.toDoorPoints = TransformPointList(param.enteringLeftParams.toDoorPoints);
				param.enteringLeftParams.thresholdPoints = TransformPointList(param.enteringLeftParams.thresholdPoints);
				param.enteringLeftParams.toStayPoints = TransformPointList(param.enteringLeftParams.toStayPoints);
			}
			else if (i < MAX_ENTERING_RIGHT_COUNT + MAX_ENTERING_LEFT_COUNT + MAX_RIDING_COUNT)
			{
				param.actionType = ActionType.RIDE_RIGHT;
				param.ridingParams = (Riding)m_RidingParam.Clone();
				param.ridingParams.landingPoints = TransformPointList(param.ridingParams.landingPoints);
				param.ridingParams.runPoints = TransformPointList(param.ridingParams.runPoints);
			}

			// Claim the slot and count the character inside before returning; Finish undoes both.
			m_UseMask |= param.useMask;
			m_EnteringCount++;

			return CreateParam(CharacterState.Decoparts_FrenchShop, param);
		}

		return null;
	}

	public override bool IsAnimationEnable()
	{
		// Only true while no slot at all is in use.
		return !IsBusy();
	}

	/// <summary>
	/// アニメーションの固定要求
	/// </summary>
	public void RequestLockAnimation(bool isLock)
	{
		// Calls nest: each true needs a matching false before PlayTapAnimation and PlayAnimation
		// can run again.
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
	/// ドアをあける
	/// </summary>
	public void OpenDoor()
	{
		// Shows the open door on every call, then counts the request so CloseDoor knows how many
		// openers are still outstanding.
		m_CloseDoorObjects.ForEach(o =>
		{
			o.SetActive(false);
		});
		m_OpenDoorObjects.ForEach(o =>
		{
			o.SetActive(true);
		});

		m_OpenDoorRequestCount++;
	}

	/// <summary>
	/// ドアを閉める
	/// </summary>
	public void CloseDoor()
	{
		// Only the call that brings the count back to zero swaps the objects, so two OpenDoor
		// calls need two CloseDoor calls.
		m_OpenDoorRequestCount--;
		if (m_OpenDoorRequestCount == 0)
		{
			m_CloseDoorObjects.ForEach(o =>
			{
				o.SetActive(true);
			});
			m_OpenDoorObjects.ForEach(o =>
			{
				o.SetActive(false);
			});
		}
	}

	/// <summary>
	/// ドアをリセット
	/// </summary>
	public void ResetDoor()
	{
		// Unlike CloseDoor, this ignores outstanding requests and the entering count, forcing the
		// door shut and light and smoke off.
		m_OpenDoorRequestCount = 0;
		m_CloseDoorObjects.ForEach(o =>
		{
			o.SetActive(true);
		});
		m_OpenDoorObjects.ForEach(o =>
		{
			o.SetActive(false);
		});

		SetLightForce(false);
		SetSmogForce(false);
	}

	/// <summary>
	/// 窓をあける
	/// </summary>
	public void OpenWindow()
	{
		// Windows are not reference counted: each call simply swaps the two object sets.
		m_CloseWindowObjects.ForEach(o =>
		{
			o.SetActive(false);
		});
		m_OpenWindowObjects.ForEach(o =>
		{
			o.SetActive(true);
		});
	}

	/// <summary>
	/// 窓を閉める
	/// </summary>
	public void CloseWindow()
	{
		m_CloseWindowObjects.ForEach(o =>
		{
			o.SetActive(true);
		});
		m_OpenWindowObjects.ForEach(o =>
		{
			o.SetActive(false);
		});
	}

	/// <summary>
	/// 灯りをつける
	/// </summary>
	public void SetLight(bool isEnable)
	{
		// Switching on always takes effect; switching off is handled in the branch below.
		if (isEnable)
		{
			m_LightOnObjects.ForEach(o => { o.SetActive(true); });
			m_LightOffObjects.ForEach(o => { o.SetActive(false); });
		}
		// 使用中のキャラクタが残っているときは消さない
		else if (!isEnable && m_EnteringCount == 0)
		{
			m_LightOnObjects.ForEach(o => { o.SetActive(false); });
			m_LightOffObjects.ForEach(o => { o.SetActive(true); });
		}
	}

	private void SetLightForce(bool isEnable)
	{
		// Applies the state without checking m_EnteringCount; ResetDoor uses it.
		m_LightOnObjects.ForEach(o => { o.SetActive(isEnable); });
		m_LightOffObjects.ForEach(o => { o.SetActive(!isEnable); });
	}

	/// <summary>
	/// 煙を出す
	/// </summary>
	public void SetSmog(bool isEnable)
	{
		// Same rule as SetLight, applied per emitter: emitting starts at once but stops only when
		// m_EnteringCount is zero.
		m_SmokeParticles.ForEach(smoke =>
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
		m_SmokeParticles.ForEach(smoke =>
		{
			smoke.emit = isEnable;
		});
	}

    /// <summary>
    /// キャラクタが退室できるかどうか
    /// </summary>
    public bool CanExitRoom()
    {
        // Throttle: a true result records the time. With an interval of 1.0, a call at 5.2 seconds
        // succeeds and later calls fail until after 6.2. A false result leaves the recorded time
        // alone.
        if(Time.time - m_LastExitTime > m_ExitRoomInterval)
        {
            m_LastExitTime = Time.time;
            return true;
        }
        return false;
    }

	/// <summary>
	/// タップアニメーション
	/// </summary>
	public void PlayTapAnimation()
	{
		// アニメーション中、または固定中でないか確認
		if (!IsAnimating() && !IsLockingAnimation())
		{
            // タップ時のアニメーション
            if (GetComponent<Animation>().GetClip("DecopartsTap") != null)
            {
                // Each tap clip is played only if the Animation component holds it.
                GetComponent<Animation>().Play("DecopartsTap");
            }
            // タップ時のアニメーション2
            if (GetComponent<Animation>().GetClip("DecopartsTap2") != null)
            {
                GetComponent<Animation>().Play("DecopartsTap2");
            }
		}
	}

	/// <summary>
	/// アニメーション
	/// </summary>
	public void PlayAnimation()
	{
		if(!IsAnimating() && !IsLockingAnimation()){
			// アニメーションを選択
			int index = Random.Range(0,GetComponent<Animation>().GetClipCount()-1);
			// Integer Random.Range excludes its upper bound, so with four clips index runs from 0
			// to 2 and one of DecoHouse0 to DecoHouse2 is played.
			GetComponent<Animation>().Play("DecoHouse"+index);
		}
	}

	/// <summary>
	/// アニメーションが実行中かどうか
	/// </summary>
	public bool IsAnimating()
	{
		return GetComponent<Animation>().isPlaying;
	}

	/// <summary>
	/// アニメーションの固定中かどうか
	/// </summary>
	private bool IsLockingAnimation()
	{
		return (m_LockRequestCount > 0);
	}
}
