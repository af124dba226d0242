/*
 * Manages a donut shop decoration tied to a ProcessingFacilityManager on the same object. While
 * the facility is neither wrapping nor building, IsUsable reserves the first free seat bit in sits
 * for a character that has a Customer component, and Finish frees it. IsWaitLine offers a queued
 * place whenever the facility reports a blank wait line.
 */
using UnityEngine;

public class DonutShop : DecopartsManager {
	public class RoutineParam {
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
	CharacterState changeState = CharacterState.Decoparts_DonutShop;
	
	[SerializeField]float sitTime = 0.8f;
	[SerializeField]float sitStartTimiing = 0.7f;

	[SerializeField]float sideSitTime = 0.8f;
	[SerializeField]float sideSitStartTiming = 0.7f;

	[SerializeField]float minSitTime = 5f;
	[SerializeField]float maxSitTime = 10f;
	[SerializeField]Vector3[] entryPoints;
	[SerializeField]Vector3[] sitPoints;
	[SerializeField]Vector3 sleepPoint;
	
	int sits;
	
	public override Vector3[] GetEntryPoints() {
		return RevisionTurn (entryPoints);
	}
	
	public override bool IsBusy() {
		return sits != 0; 
	}
	public override bool IsAllBusy() {
		// Only sitPoints.Length low bits are checked, such as 0b1111 for four seats.
		int check = (1 << sitPoints.Length) - 1;
		return (sits & check) == check; 
	}
	public override bool IsBusyByEntryPoint(int entryPointIndex) {
		return (sits & (1 << entryPointIndex)) != 0; 
	}
	public override bool IsPlayingAnimation() {
		if (IsAllBusy() || IsDonutShopClose())
		{
			return true;
		}
		return false;
	}
	protected override void Awake() {
		base.Awake ();
		sits = 0;
	}
	
	public void Finish(int useMask) {
		sits &= ~useMask;
	}

	protected override Param IsWaitLine(Character chara)
	{
		// The returned line number is not kept. The param carries only the facility, so no seat
		// bit is reserved for a waiting character.
		ProcessingFacilityManager facility = GetComponent<ProcessingFacilityManager>();
		int line = facility.GetBlankWaitLine(-1);
		if (line == -1) {
			return null;
		}

		RoutineParam param = new RoutineParam ();

		param.facility = this.GetComponent<ProcessingFacilityManager>();

		return CreateParam (changeState, param); 
	}
	
	protected override Param IsUsable(Character chara) {
		if (IsDonutShopClose ()) {
			return null; 
		}
		
		for (int i = 0; i < entryPoints.Length; i++) {
			
			Vector3 entry = RevisionTurn (entryPoints [i]);
			
			int currentIndexMask = 1 << i;
			
			if ((sits & currentIndexMask) != 0) {
				continue; 
			}
			
			// Characters without a Customer component are refused. Because the check sits inside
			// the loop, such a character runs through every slot and gets null.
			Customer customer = chara.GetComponent<Customer>();
			if (customer == null) {
				continue; 
			}
			
			
			RoutineParam param = new RoutineParam ();
			param.entryPoint = entry;
			param.sitStartTiming	= this.sitStartTimiing;
			param.sitTime			= this.sitTime;
			param.sitPoint			= RevisionTurn (sitPoints [i]);
			param.useMask = currentIndexMask;
			param.sleep = false;
			param.minActionTime = minSitTime;
			param.maxActionTime = maxSitTime;
			param.facility = this.GetComponent<ProcessingFacilityManager>();
			sits |= param.useMask;
			return CreateParam (changeState, param); 
		}
		
		return null; 
	}

	/// <summary>
	/// Returns false when the object has no ProcessingFacilityManager, so the shop then counts as
	/// open.
	/// </summary>
	public bool IsDonutShopClose()
	{
		ProcessingFacilityManager facility = GetComponent<ProcessingFacilityManager>();
		if (facility != null) 
		{
			if (facility.IsWrapping() || facility.IsBuilding)
			{
				return true;
			}
		}

		return false;
	}

}
