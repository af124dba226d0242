/*
 * Seats characters on a sofa decoration: IsUsable finds the first free entry point within reach of
 * the character, reserves its bit in used and returns a RoutineParam with that seat's timings and
 * turn-adjusted points. Finish clears the bit when the sit ends. With simultaneousUse off, the
 * whole sofa is busy once any seat is taken; with it on, each entry point is tracked separately.
 */
using UnityEngine;

public class Sofa : DecopartsManager
{
	public class RoutineParam
	{
		public Vector3 entryPoint;
		public Vector3 actionPoint;
		public ActionType actionType;
		public float actionTime;
		public float situpTime;
		public float actionStartTiming;
		public float action2StartTiming;
		public int useFlag;
		public float minSitTime;
		public float maxSitTime;
	}
	public enum ActionType
	{
		Sit
	}
	[SerializeField]
	private bool simultaneousUse;
	[SerializeField]
	public Vector3[] entryPoints;
	[SerializeField]
	public Vector3[] sitPoints;
	[SerializeField]
	private float[] sitTimes;
	[SerializeField]
	private float[] sitStartTimings;
	/// <summary>
	/// Bit i set while entry point i is taken; sitPoints, sitTimes and sitStartTimings are read
	/// with the same index, so each needs at least as many entries as entryPoints.
	/// </summary>
	private int used;

	[SerializeField]
	private ParticleSystem dustParticle;

	[SerializeField]
	private TapSound m_actionSound;

	[SerializeField]
	private float minSitTime = 5;

	[SerializeField]
	private float maxSitTime = 10;

	[SerializeField]
	private CharacterState changeState = CharacterState.Decoparts_Sofa;

	public void EmmitDustParticle()
	{
		if( dustParticle != null )
			dustParticle.Play();
	}

	public void FluffyBound()
	{
	}

	public void PlayFluffySE()
	{
		PlayRandomSE();
	}

	private void PlayRandomSE()
	{
		if( m_actionSound != null )
			m_actionSound.PlayForceRandomSE();
	}

	public override Vector3[] GetEntryPoints()
	{
		return RevisionTurn(entryPoints);
	}

	public override bool IsBusy()
	{
		return !(used == 0);
	}

	public override bool IsAllBusy()
	{
		// With simultaneous use, all busy means every entry bit is set, e.g. three entries need
		// used == 7.
		return (!this.simultaneousUse && used != 0) || (this.simultaneousUse && used == (1 << entryPoints.Length) - 1);
	}

	public override bool IsPlayingAnimation()
	{
		return !simultaneousUse? IsBusy() : IsAllBusy();
	}

	public override bool IsBusyByEntryPoint(int entryPointIndex)
	{
		if (this.simultaneousUse) {
			return (1 << entryPointIndex & used) != 0;
		}
		return !(used == 0);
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

	protected override Param IsUsable(Character chara)
	{
		// Without simultaneous use, any occupant blocks the whole sofa.
		if (!simultaneousUse && used != 0) {
			return null;
		}

		// The reach test works in the parent's local space and compares squared lengths, so no
		// square root is taken.
		var tpos = chara.transform.localPosition - this.transform.localPosition;
		for(int i=0;i<entryPoints.Length;i++) {
			var entryPoint = RevisionTurn(entryPoints[i]);
			int bit = (1 << i);
			if((used & bit) != 0) continue;
			if((entryPoint - tpos).sqrMagnitude > ENTRY_DISTANCE_LIMIT_SQR) continue;
			// The slot is reserved at once, before CreateParam, and freed only by Finish with this
			// bit.
			used |= bit;
			var param = new RoutineParam();
			param.actionStartTiming = sitStartTimings[i];
			param.actionTime = sitTimes[i];
			// Sit-up time reuses the sit time, and action2StartTiming keeps its default of 0.
			param.situpTime = sitTimes[i];
			param.actionPoint = RevisionTurn(sitPoints[i]);
			param.entryPoint = entryPoint;
			param.actionType = ActionType.Sit;
			param.useFlag = bit;
			param.minSitTime = this.minSitTime;
			param.maxSitTime = this.maxSitTime;
			return CreateParam(this.changeState, param);
		}
		return null;
	}
}
