/*
 * Hands out seats at a soup shop: IsUsable gives the first free seat to a character with a
 * Customer component, marks its bit in sits and returns a RoutineParam with turn-adjusted points,
 * timings and the shop's ProcessingFacilityManager. Finish clears the bit. While that facility is
 * wrapping or building, the shop is closed, hands out no seats and reports itself as playing an
 * animation.
 */
using UnityEngine;

public class SoupShop : DecopartsManager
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
	private Vector3[] entryPoints;
	[SerializeField]
	private Vector3[] sitPoints;
	[SerializeField]
	private Vector3 sleepPoint;
	/// <summary>
	/// Seat bitmask: bit i stands for entryPoints[i] and sitPoints[i].
	/// </summary>
	private int sits;

	[SerializeField]
	private CharacterState changeState = CharacterState.Decoparts_SoupShop;
	[SerializeField]
	private float sitTime = 0.8f;
	[SerializeField]
	private float sitStartTimiing = 0.7f;
	[SerializeField]
	private float sideSitTime = 0.8f;
	[SerializeField]
	private float sideSitStartTiming = 0.7f;
	[SerializeField]
	private float minSitTime = 5;
	[SerializeField]
	private float maxSitTime = 10;

	public override Vector3[] GetEntryPoints()
	{
		return RevisionTurn(entryPoints);
	}

	public override bool IsBusy()
	{
		return !(sits == 0);
	}

	public override bool IsAllBusy()
	{
		// E.g. two seats give mask 3, and any bits above it are ignored.
		int allSeatsMask = (1 << sitPoints.Length) - 1;
		return (sits & allSeatsMask) == allSeatsMask;
	}

	public override bool IsBusyByEntryPoint(int entryPointIndex)
	{
		return !((sits & 1 << entryPointIndex) == 0);
	}

	public override bool IsPlayingAnimation()
	{
		if(IsAllBusy() || IsSoupShopClose() ) {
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
		sits &= ~useMask;
	}

	protected override Param IsUsable(Character chara)
	{
		if(IsSoupShopClose() ) {
			return null;
		}
		for(int i=0;i<entryPoints.Length;i++) {
			var entryPoint = RevisionTurn(entryPoints[i]);
			int mask = 1 << i;
			if((sits & mask) != 0) continue;
			// Non-customers are turned away, and no distance check is made on the character's
			// position.
			var c = chara.GetComponent<Customer>();
			if(c == null) continue;
			var param = new RoutineParam();
			param.entryPoint = entryPoint;
			param.sitStartTiming = sitStartTimiing;
			param.sitTime = sitTime;
			param.sitPoint = RevisionTurn(sitPoints[i]);
			param.useMask = mask;
			param.sleep = false;
			
			param.minActionTime = this.minSitTime;
			param.maxActionTime = this.maxSitTime;
			param.facility = GetComponent<ProcessingFacilityManager>();
			// The seat is reserved before CreateParam and freed only by Finish with this mask.
			sits |= param.useMask;
			return CreateParam(changeState, param);
		}
		return null;
	}

	public bool IsSoupShopClose()
	{
		var facil = GetComponent<ProcessingFacilityManager>();
		// Without a facility component the shop never counts as closed.
		if(facil != null) {
			if(facil.IsWrapping() || facil.IsBuilding) {
				return true;
			}
		}
		return false;
	}
}
