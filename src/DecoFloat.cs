/*
 * Manages a float part whose entry points are tracked as bits in one int, with bit i standing for
 * entry point i. Without simultaneousUse, any set bit makes the whole part busy, so only one
 * character uses it at a time; with it, each entry point is claimed on its own until every bit is
 * set. IsUsable claims the first free entry point that is close enough and packs that point's row
 * of the parallel per-point arrays into a RoutineParam, whose useFlag Finish later clears.
 */
using UnityEngine;

public class DecoFloat : DecopartsManager
{
	public enum ActionType
	{
		Pull,
		Cheer,
		Jump
	}

	public class RoutineParam
	{
		public Vector3 entryPoint;

		public Vector3 actionPoint;

		public ActionType actionType;

		public int useFlag;

		public float minActionTime;

		public float maxActionTime;

		public int minActionCount;

		public int maxActionCount;
	}

	[SerializeField]
	private bool simultaneousUse;

	/// <summary>
	/// entryPoints, actionPoints, actionTypes and the four min/max arrays are read with the same
	/// index, so each needs at least as many elements as entryPoints.
	/// </summary>
	[SerializeField]
	public Vector3[] entryPoints;

	[SerializeField]
	public Vector3[] actionPoints;

	[SerializeField]
	public ActionType[] actionTypes;

	[SerializeField]
	public Vector3 sitOffset;

	[SerializeField]
	public float sitDownTime = 0.4f;

	[SerializeField]
	private float[] minActionTimes;

	[SerializeField]
	private float[] maxActionTimes;

	[SerializeField]
	private int[] minActionCounts;

	[SerializeField]
	private int[] maxActionCounts;

	[SerializeField]
	private CharacterState changeState = CharacterState.Decoparts_DecoFloat;

	private int used;

	[SerializeField]
	private ParticleSystem dustParticle;

	public void EmmitDustParticle()
	{
		if (dustParticle != null)
		{
			dustParticle.Play();
		}
	}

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
		// With simultaneousUse the full mask is (1 << count) - 1; for 3 entry points that is 7,
		// binary 111, so all three must be claimed before the part is full.
		return (!simultaneousUse && used != 0) || (simultaneousUse && used == (1 << entryPoints.Length) - 1);
	}

	public override bool IsPlayingAnimation()
	{
		if (!simultaneousUse)
		{
			return IsBusy();
		}
		return IsAllBusy();
	}

	public override bool IsBusyByEntryPoint(int entryPointIndex)
	{
		if (simultaneousUse)
		{
			return (1 << entryPointIndex & used) != 0;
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
		// Clears only the bits in useFlag and leaves the other claimed entry points set.
		used &= ~useFlag;
	}

	protected override Param IsUsable(Character chara)
	{
		if (!simultaneousUse && used != 0)
		{
			return null;
		}
		Vector3 charaPos = chara.transform.localPosition - base.transform.localPosition;
		for (int i = 0; i < entryPoints.Length; i++)
		{
			Vector3 entryPos = RevisionTurn(entryPoints[i]);
			int useBit = 1 << i;
			if ((useBit & used) != 0)
			{
				continue;
			}
			if (!((entryPos - charaPos).sqrMagnitude > ENTRY_DISTANCE_LIMIT_SQR))
			{
				used |= useBit;
				RoutineParam routineParam = new RoutineParam();
				routineParam.actionPoint = RevisionTurn(actionPoints[i]);
				routineParam.entryPoint = entryPos;
				routineParam.actionType = actionTypes[i];
				routineParam.minActionTime = minActionTimes[i];
				routineParam.maxActionTime = maxActionTimes[i];
				routineParam.minActionCount = minActionCounts[i];
				routineParam.maxActionCount = maxActionCounts[i];
				routineParam.useFlag = useBit;
				return CreateParam(changeState, routineParam);
			}
		}
		return null;
	}
}
