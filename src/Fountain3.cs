/*
 * Hands out action routines at a fountain. Entry point i comes with that index's middle point,
 * action point, action type, timings and look position. Claims are bits in used. Without
 * simultaneousUse, a single claim makes the whole fountain busy; with it, each entry is claimed
 * separately. Finish clears the bits it is given.
 */
using UnityEngine;

public class Fountain3 : DecopartsManager
{
	public enum ActionType
	{
		SitAround = 0,
		PlayInPool = 1,
		Sleep = 2,
		Stand = 3
	}

	public class RoutineParam
	{
		public Vector3 entryPoint;

		public Vector3 middlePoint;

		public Vector3 actionPoint;

		public ActionType actionType;

		public float actionTime;

		public float actionStartTiming;

		public GameObject ripple;

		public int useFlag;

		public float minSitTime;

		public float maxSitTime;

		public Vector3 lookPosition;
	}

	[SerializeField]
	private bool simultaneousUse;

	[SerializeField]
	public Vector3[] entryPoints;

	[SerializeField]
	public Vector3[] middlePoints;

	[SerializeField]
	public Vector3[] actionPoints;

	[SerializeField]
	private ActionType[] ActionTypes;

	[SerializeField]
	private float[] sitTimes;

	[SerializeField]
	private float[] sitStartTimings;

	[SerializeField]
	private GameObject m_Ripple;

	[SerializeField]
	private Vector3[] lookPositions;

	private int used;

	[SerializeField]
	private float minSitTime = 5f;

	[SerializeField]
	private float maxSitTime = 10f;

	[SerializeField]
	private CharacterState changeState = CharacterState.Decoparts_Fountain3;

	public override Vector3[] GetEntryPoints()
	{
		return RevisionTurn(entryPoints);
	}

	public override bool IsBusy()
	{
		return used != 0;
	}

	public override bool IsAllBusy()
	{
		// Example: with simultaneousUse and four entries, all busy needs used = 0b1111. Without
		// simultaneousUse, any claim counts.
		return (!simultaneousUse && used != 0) || (simultaneousUse && used == (1 << entryPoints.Length) - 1);
	}

	public override bool IsPlayingAnimation()
	{
		return (!simultaneousUse) ? IsBusy() : IsAllBusy();
	}

	public override bool IsBusyByEntryPoint(int entryPointIndex)
	{
		if (simultaneousUse)
		{
			return ((1 << entryPointIndex) & used) != 0;
		}
		return used != 0;
	}

	protected override void Awake()
	{
		base.Awake();
		used = 0;
	}

	public void Finish(int useFlag)
	{
		used &= ~useFlag;
	}

	protected override DecopartsManager.Param IsUsable(Character chara)
	{
		// Single-use mode refuses as soon as anything is claimed.
		if (!simultaneousUse && used != 0)
		{
			return null;
		}
		Vector3 charaOffset = chara.transform.localPosition - base.transform.localPosition;
		for (int i = 0; i < entryPoints.Length; i++)
		{
			Vector3 entryPoint = RevisionTurn(entryPoints[i]);
			int useBit = 1 << i;
			// Reach is tested with the turned entry point, while the stored points pass through
			// TransformPoint.
			if ((useBit & used) == 0 && !((entryPoint - charaOffset).sqrMagnitude > DecopartsManager.ENTRY_DISTANCE_LIMIT_SQR))
			{
				// The bit is claimed before the parameter is built, and Finish must receive
				// useFlag to free it.
				used |= useBit;
				RoutineParam routineParam = new RoutineParam();
				routineParam.entryPoint = TransformPoint(entryPoints[i]);
				routineParam.middlePoint = TransformPoint(middlePoints[i]);
				routineParam.actionPoint = TransformPoint(actionPoints[i]);
				// ActionTypes, sitTimes, sitStartTimings, middlePoints and actionPoints are
				// indexed by i and need an element for each entry.
				routineParam.actionType = ActionTypes[i];
				routineParam.actionTime = sitTimes[i];
				routineParam.actionStartTiming = sitStartTimings[i];
				routineParam.ripple = m_Ripple;
				routineParam.useFlag = useBit;
				routineParam.minSitTime = minSitTime;
				routineParam.maxSitTime = maxSitTime;
				// lookPositions may be shorter than entryPoints. Entries without a look position
				// fall back to the transformed origin.
				if (i < lookPositions.Length)
				{
					routineParam.lookPosition = TransformPoint(lookPositions[i]);
				}
				else
				{
					routineParam.lookPosition = TransformPoint(Vector3.zero);
				}
				return CreateParam(changeState, routineParam);
			}
		}
		return null;
	}
}
