/*
 * Lets characters take one of a table's seats with no props to animate. IsUsable picks the first
 * entry point in reach whose seat is free, sets that seat's bit in busyBit and returns a
 * RoutineParam, and Finish clears the bit again.
 */
using UnityEngine;
using System;

public class TableFourNonAction : DecopartsManager
{
	/// <summary>
	/// routes[i] belongs to entryPoints[i]; sitPointIndex picks the seat.
	/// </summary>
	[Serializable]
	public class Route 
	{
		public Vector3 sitStartPoint;
		public int sitPointIndex;
	}

	[Serializable]
	public class RoutineParam 
	{
		public Vector3 entryPoint;
		public Vector3 sitStartPoint;
		public Vector3 sitPoint;
		public Vector3 lookPoint;
		public int index;
	}

	[SerializeField] public Vector3[] entryPoints;
	[SerializeField] public Route[] routes;
	[SerializeField] public Vector3[] sitPoints;
	[SerializeField] public Vector3[] sitLookPoints;
	[SerializeField] public float sittingTime = 0.6f;
	[SerializeField] public float minSitTime = 20f;
	[SerializeField] public float maxSitTime = 40f;

	public override Vector3[] GetEntryPoints() { return RevisionTurn(entryPoints); }

	/// <summary>
	/// Bit n is set while sit point n is taken; allBusy sets one bit per sit point, e.g. four seats
	/// give 15.
	/// </summary>
	private int busyBit = 0;
	private int allBusy = 0;

	public override bool IsBusy() {
		return busyBit == 0 ? false : true;
	}
	public override bool IsAllBusy() {
		return busyBit == allBusy;
	}
	public override bool IsPlayingAnimation()
	{
		return false;
	}
	public override bool IsBusyByEntryPoint(int entryPointIndex)
	{
		return (1 << routes[entryPointIndex].sitPointIndex & busyBit) == 0 ? false : true;
	}
	public override bool IsAnimationEnable()
	{
		return !IsBusy();
	}
	protected override void Awake()
	{
		base.Awake();
		allBusy = (1 << sitPoints.Length) - 1;
	}

	public void Finish(RoutineParam param)
    {
		// index must be the sitPointIndex that IsUsable stored, or another seat's bit is cleared.
		busyBit &= ~(1 << (param.index & 0x1f));
    }
	protected override Param IsUsable (Character chara) {
		var relativePos = RevisionTurn(chara.transform.localPosition - transform.localPosition);
		for (int i = 0; i < entryPoints.Length; i++) {
			var entryPoint = entryPoints[i];
			if ((entryPoint - relativePos).sqrMagnitude > ENTRY_DISTANCE_LIMIT_SQR) {
				continue;
			}
			var route = routes[i];
			int bit = 1 << route.sitPointIndex;
			if ((busyBit & bit) != 0) {
				continue;
			}
			// Claiming the seat here makes later calls skip it until Finish runs.
			busyBit |= bit;
			var retParam = new RoutineParam ();
			retParam.entryPoint = TransformPoint (entryPoint);
			retParam.sitStartPoint = TransformPoint (route.sitStartPoint);
			retParam.sitPoint = TransformPoint (sitPoints [route.sitPointIndex]);
			retParam.lookPoint = TransformPoint (sitLookPoints [route.sitPointIndex]);
			retParam.index = route.sitPointIndex;
			return CreateParam (CharacterState.Decoparts_TableFourNonAction, retParam);
		}
		// Null when no entry point is in reach or every reachable seat is taken.
		return null;
	}
}
