/*
 * Tracks which sit points of a kotatsu are taken and gives an arriving character a route, a set of
 * world points and a randomly chosen action. Each entry index maps through routes to a sit point,
 * and busyBit holds one bit per sit point, so entries that share a sit point block each other.
 * IsUsable sets the bit and Finish clears it. When no entry's sit point is still busy, the on and
 * off objects for both sides are reset. IsIntoKotatsu switches one side's objects between the two
 * states.
 */
using UnityEngine;

public class Kotatsu : DecopartsManager
{
	public enum ActionType
	{
		Sit,
		Lay,
		Sleep
	}

	[SerializeField]
	bool m_IsRascal;
	[SerializeField]
	public Vector3[] entryPoints;
	[SerializeField]
	public Route[] routes;
	[SerializeField]
	public Vector3[] sitPoints;
	[SerializeField]
	public Vector3[] sitEndPoints;
	[SerializeField]
	public Vector3[] sitLookPoints;
	[SerializeField]
	public Vector3[] sleepPoints;
	[SerializeField]
	public Vector3[] layPoints;
	[SerializeField]
	public float sittingTime = 0.6f;
	[SerializeField]
	public float minSitTime = 20.0f;
	[SerializeField]
	public float maxSitTime = 40.0f;
	[SerializeField]
	public float layParsent = 0.2f;
	[SerializeField]
	public float sleepParsent = 0.2f;

	[SerializeField]
	public GameObject onObjectR;
	[SerializeField]
	public GameObject onObjectL;
	[SerializeField]
	public GameObject offObjectR;
	[SerializeField]
	public GameObject offObjectL;

	/// <summary>
	/// Bit n set means sitPoints[n] is taken. allBusy is the mask with every sit point set.
	/// </summary>
	int busyBit;
	int allBusy;

	public bool IsRascal { get { return m_IsRascal; } }
	/// <summary>
	/// Set by IsUsable when the rascal variant lies down. Nothing in this class clears it.
	/// </summary>
	public bool HasHeadSpriteDisableFlag { get; set; }

	[System.Serializable]
	public class Route
	{
		public Vector3 sitStartPoint;
		public int sitPointIndex;
	}

	[System.Serializable]
	public class RoutineParam
	{
		public Vector3 entryPoint;
		public Vector3 sitStartPoint;
		public Vector3 sitPoint;
		public Vector3 sitEndPoint;
		public Vector3 lookPoint;
		public Vector3 layPoint;
		public Vector3 sleepPoint;
		public int index;
		public Kotatsu.ActionType actionType;
	}

	public override Vector3[] GetEntryPoints()
	{
		return RevisionTurn(entryPoints);
	}

	public override bool IsBusy()
	{
		return busyBit != 0 ? true : false;
	}

	public override bool IsAllBusy()
	{
		return busyBit == allBusy ? true : false;
	}

	public override bool IsPlayingAnimation()
	{
		return false;
	}

	public override bool IsBusyByEntryPoint(int entryPointIndex)
	{
		// The entry index is mapped to its route's sit point, so the result reflects the sit
		// point, not the entry.
		return (busyBit & (1 << routes[entryPointIndex].sitPointIndex)) == 0 ? false : true;
	}

	public override bool IsAnimationEnable()
	{
		return IsBusy() == false;
	}

	public void IsIntoKotatsu(bool isOn, bool isRight)
	{
		// isOn activates the chosen side's on-object and hides its off-object; false does the
		// opposite. Objects that are not assigned are skipped.
		if(isOn)
        {
            if (isRight)
			{
				if (onObjectR != null)
				{
					onObjectR.SetActive(true);
				}
				if (offObjectR != null)
				{
					offObjectR.SetActive(false);
				}
            }
            else
			{
                if (onObjectL != null)
                {
                    onObjectL.SetActive(true);
                }
                if (offObjectL != null)
                {
                    offObjectL.SetActive(false);
                }
            }
        }
        else
        {
            if (isRight)
			{
                if (onObjectR != null)
				{
                    onObjectR.SetActive(false);
                }
                if (offObjectR != null)
				{
                    offObjectR.SetActive(true);
                }
            }
            else
			{
                if (onObjectL != null)
				{
                    onObjectL.SetActive(false);
				} 
                if (offObjectL != null)
				{
                    offObjectL.SetActive(true);
                }
            }
        }

	}

	public void AllResetKotatsu()
	{
		if (onObjectR != null)
		{
            onObjectR.SetActive(false);
        }
		if (onObjectL != null)
		{
            onObjectL.SetActive(false);
        }
		if (offObjectR != null)
		{
            offObjectR.SetActive(true);
        }
		if (offObjectL != null)
		{
			offObjectL.SetActive(true);
        }
	}

	protected override void Awake()
	{
		base.Awake();
		// Example: four sit points give (1<<4)-1 = 15.
		allBusy = (1 << sitPoints.Length) - 1;
	}

	public void Finish(RoutineParam param)
	{
		// Masking the index with 0x1F keeps the shift count within 0 to 31.
		busyBit &= ~(1 << (param.index & 0x1F));

		int resetCount = 0;
		for (int i = 0; i < entryPoints.Length; i++)
		{
			if (IsBusyByEntryPoint(i) == false)
			{
				resetCount++;
			}
		}
		// Both sides return to the off state only when every entry maps to a free sit point.
		if(resetCount == entryPoints.Length)
        {
			AllResetKotatsu();
        }
	}

	protected override Param IsUsable(Character chara)
	{
		// Here RevisionTurn is applied to the character's offset rather than to the entry points,
		// which are then compared unchanged.
		Vector3 charaPos = RevisionTurn(chara.transform.localPosition - transform.localPosition);

		for (int i=0; i<entryPoints.Length; ++i)
		{
			Vector3 entryPoint = entryPoints[i];
			if ((entryPoint - charaPos).sqrMagnitude > ENTRY_DISTANCE_LIMIT_SQR)
			{
				continue;
			}

			Route route = routes[i];
			int useMask = 1 << route.sitPointIndex;

			if ((busyBit & useMask) != 0)
			{
				continue;
			}
			// The sit point is claimed before the parameters are built. The first entry in range
			// whose sit point is free wins.
			busyBit |= useMask;

			var routineParam = new RoutineParam();
			routineParam.entryPoint = TransformPoint(entryPoint);
			routineParam.sitStartPoint = TransformPoint(route.sitStartPoint);
			routineParam.sitPoint = TransformPoint(sitPoints[route.sitPointIndex]);
			routineParam.lookPoint = TransformPoint(sitLookPoints[route.sitPointIndex]);
			routineParam.sitEndPoint = TransformPoint(sitEndPoints[route.sitPointIndex]);
			routineParam.layPoint = TransformPoint(layPoints[route.sitPointIndex]);
			routineParam.sleepPoint = TransformPoint(sleepPoints[route.sitPointIndex]);
			routineParam.index = route.sitPointIndex;
			// Random.value lies between 0 and 1. Example with layParsent 0.2 and sleepParsent 0.2:
			// 0.1 picks Lay, 0.3 picks Sleep and 0.7 picks Sit. Lay and Sleep apply only to sit
			// indices 0 and 3; other seats fall back to Sit.
			float randam = UnityEngine.Random.value;
			if (randam < layParsent)
			{
				if (routineParam.index == 0 || routineParam.index == 3)
				{
					routineParam.actionType = ActionType.Lay;
					if(m_IsRascal)
                    {
						HasHeadSpriteDisableFlag = true;
					}
				}
				else
				{
					routineParam.actionType = ActionType.Sit;
				}
			}
			else if (randam < layParsent + sleepParsent)
			{
				if (routineParam.index == 0 || routineParam.index == 3)
				{
					routineParam.actionType = ActionType.Sleep;
				}
				else
				{
					routineParam.actionType = ActionType.Sit;
				}
			}
			else
			{
				routineParam.actionType = ActionType.Sit;
			}
			

			

			return CreateParam(CharacterState.Decoparts_Kotatsu, routineParam);
		}

		return null;
	}

}
