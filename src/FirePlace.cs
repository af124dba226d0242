/*
 * Seats characters at a fireplace, where entry point i pairs with sit point i. A seat is claimed
 * as bit i in sits when a character within the entry distance limit asks to use it. The routine
 * parameter carries the turned seat position, the sit time range and the sleep value, and Finish
 * clears the seat's bit.
 */
using UnityEngine;

public class FirePlace : DecopartsManager
{
	public class RoutineParam
	{
		public Vector3 entryPoint;

		public Vector3 sitPoint;

		public int useMask;

		public float minActionTime;

		public float maxActionTime;

		public int sleepPro;
	}

	[SerializeField]
	private Vector3[] entryPoints;

	[SerializeField]
	private Vector3[] sitPoints;

	[SerializeField]
	private CharacterState changeState = CharacterState.Decoparts_FirePlace;

	private int sits;

	[SerializeField]
	private float sideSitTime = 0.8f;

	[SerializeField]
	private float sideSitStartTiming = 0.7f;

	[SerializeField]
	private float minSitTime = 5f;

	[SerializeField]
	private float maxSitTime = 10f;

	[SerializeField]
	private int sleepPro = 50;

	public override Vector3[] GetEntryPoints()
	{
		return RevisionTurn(entryPoints);
	}

	public override bool IsBusy()
	{
		return sits != 0;
	}

	public override bool IsAllBusy()
	{
		// Example: three sit points give the mask 0b111, so the fireplace is all busy only when
		// all three bits are set.
		int allSeatsMask = (1 << sitPoints.Length) - 1;
		return (sits & allSeatsMask) == allSeatsMask;
	}

	public override bool IsBusyByEntryPoint(int entryPointIndex)
	{
		return (sits & (1 << entryPointIndex)) != 0;
	}

	public override bool IsPlayingAnimation()
	{
		return IsAllBusy();
	}

	protected override void Awake()
	{
		base.Awake();
		sits = 0;
	}

	public void Finish(int useMask)
	{
		sits &= ~useMask;
	}

	protected override DecopartsManager.Param IsUsable(Character chara)
	{
		Vector3 charaOffset = chara.transform.localPosition - base.transform.localPosition;
		for (int i = 0; i < entryPoints.Length; i++)
		{
			Vector3 entryPoint = RevisionTurn(entryPoints[i]);
			int seatBit = 1 << i;
			// Seats are tried in index order. A seat qualifies when its bit is free and its turned
			// entry point lies within the squared distance limit.
			if ((sits & seatBit) == 0 && !((entryPoint - charaOffset).sqrMagnitude > DecopartsManager.ENTRY_DISTANCE_LIMIT_SQR))
			{
				RoutineParam routineParam = new RoutineParam();
				routineParam.entryPoint = entryPoint;
				// sitPoints needs at least as many elements as entryPoints.
				routineParam.sitPoint = RevisionTurn(sitPoints[i]);
				routineParam.useMask = seatBit;
				routineParam.minActionTime = minSitTime;
				routineParam.maxActionTime = maxSitTime;
				routineParam.sleepPro = sleepPro;
				// The seat stays reserved until Finish receives this same useMask.
				sits |= routineParam.useMask;
				return CreateParam(changeState, routineParam);
			}
		}
		return null;
	}
}
