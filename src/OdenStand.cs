/*
 * Hands out seats at a stand to characters, with each seat index kept as a bit in sits. IsUsable
 * picks the first free entry point within reach of the character, sets that bit and bundles the
 * turned entry and sit points with timing values. Finish clears the bits again. The stand counts
 * as closed when its ProcessingFacilityManager is wrapping, or is not cooking and has no waiting
 * items.
 */
using UnityEngine;

public class OdenStand : DecopartsManager
{
	public class RoutineParam
	{
		public Vector3 entryPoint;

		public Vector3 sitPoint;

		public Vector3 sleepPoint;

		public float sitTime;

		public float sitStartTiming;

		public bool sleep;

		public int useMask;

		public float minActionTime;

		public float maxActionTime;

		public ProcessingFacilityManager facility;
	}

	[SerializeField]
	private CharacterState changeState = CharacterState.Decoparts_OdenStand;

	[SerializeField]
	private Vector3[] entryPoints;

	[SerializeField]
	private Vector3[] sitPoints;

	[SerializeField]
	private Vector3 sleepPoint;

	[SerializeField]
	private float sitTime = 0.8f;

	[SerializeField]
	private float sitStartTimiing = 0.7f;

	[SerializeField]
	private float sideSitTime = 0.8f;

	[SerializeField]
	private float sideSitStartTiming = 0.7f;

	[SerializeField]
	private float minSitTime = 5f;

	[SerializeField]
	private float maxSitTime = 10f;

	private int sits;

	public bool closeOdenStand;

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
		// One bit per sit point: with 3 sit points the mask is (1 << 3) - 1 = 0b111, so all seats
		// are busy only when all three bits are set.
		int allSeatsMask = (1 << sitPoints.Length) - 1;
		return (sits & allSeatsMask) == allSeatsMask;
	}

	public override bool IsBusyByEntryPoint(int entryPointIndex)
	{
		return (sits & (1 << entryPointIndex)) != 0;
	}

	public override bool IsPlayingAnimation()
	{
		// Reports the animation as playing while every seat is taken or the stand is closed.
		if (IsAllBusy() || IsOdenStandClose())
		{
			return true;
		}
		return false;
	}

	protected override void Awake()
	{
		base.Awake();
		sits = 0;
	}

	public void Finish(int useMask)
	{
		// Clears only the bits in useMask, so passing one visitor's RoutineParam.useMask frees
		// just that seat.
		sits &= ~useMask;
	}

	protected override Param IsUsable(Character chara)
	{
		// The character's offset from the stand in local space, compared against each turned entry
		// point by squared distance.
		Vector3 charaOffset = chara.transform.localPosition - base.transform.localPosition;
		for (int i = 0; i < entryPoints.Length; i++)
		{
			Vector3 entryPoint = RevisionTurn(entryPoints[i]);
			// Seat i uses bit i, so entry point i and sit point i share an index; sitPoints needs
			// at least as many elements as entryPoints.
			int seatBit = 1 << i;
			if ((sits & seatBit) != 0 || (entryPoint - charaOffset).sqrMagnitude > ENTRY_DISTANCE_LIMIT_SQR)
			{
				continue;
			}
			ProcessingFacilityManager facility = GetComponent<ProcessingFacilityManager>();
			if (facility != null && facility.IsWrapping())
			{
				closeOdenStand = true;
			}
			ProcessingFacilityManager cookingFacility = GetComponent<ProcessingFacilityManager>();
			if (cookingFacility != null && cookingFacility.m_CookingStartTime == 0L && cookingFacility.GetWaitItemList().Count == 0)
			{
				closeOdenStand = true;
			}
			RoutineParam routineParam = new RoutineParam();
			routineParam.entryPoint = entryPoint;
			routineParam.sitStartTiming = sitStartTimiing;
			routineParam.sitTime = sitTime;
			routineParam.sitPoint = RevisionTurn(sitPoints[i]);
			routineParam.useMask = seatBit;
			routineParam.sleep = false;
			routineParam.minActionTime = minSitTime;
			routineParam.maxActionTime = maxSitTime;
			routineParam.facility = GetComponent<ProcessingFacilityManager>();
			// The seat is claimed before returning, so later calls skip it until Finish clears the
			// bit.
			sits |= routineParam.useMask;
			return CreateParam(changeState, routineParam);
		}
		return null;
	}

	public bool IsOdenStandClose()
	{
		// Checks the same two conditions as IsUsable, read fresh on each call, but leaves
		// closeOdenStand untouched.
		ProcessingFacilityManager facility = GetComponent<ProcessingFacilityManager>();
		if (facility != null && facility.IsWrapping())
		{
			return true;
		}
		if (facility != null && facility.m_CookingStartTime == 0L && facility.GetWaitItemList().Count == 0)
		{
			return true;
		}
		return false;
	}
}
