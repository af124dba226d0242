/*
 * Offers sleigh-chair seats to nearby characters. Each entry point has matching threshold, landing
 * and stay points at the same index, and a bit in used marks a seat as taken. IsUsable claims the
 * first free seat within reach, turns its points with RevisionTurn and packs them with the
 * sit-time range into a RoutineParam, and Finish clears that seat's bit. With simultaneousUse off,
 * one occupant makes the whole chair busy.
 */
using UnityEngine;

public class SleighChair : DecopartsManager {

	[SerializeField] bool simultaneousUse = false;
	int used = 0;
	[SerializeField] Vector3[] m_EntryPoints;
	[SerializeField] Vector3[] m_ThreshouldPoints;
	[SerializeField] Vector3[] m_LandingPoints;
	[SerializeField] Vector3[] m_StayPoints;
	int m_EnteringCount = 0;
	[SerializeField] int m_MaxEnteringCount = 2;

	[SerializeField] int m_MinSitTime = 5;
	[SerializeField] int m_MaxSitTime = 10;

	[SerializeField]
	private CharacterState changeState = CharacterState.Decoparts_SleighChair;

	public class RoutineParam
	{
		public Vector3 entryPoint;
		public Vector3 thresholdPoint;
		public Vector3 landingPoint;
		public Vector3 stayPoint;

		public int minSitTime;
		public int maxSitTime;

		public int useFlag;
	}

	public override Vector3[] GetEntryPoints()
	{
		return RevisionTurn(m_EntryPoints);
	}

	public override bool IsBusy()
	{
		return used != 0;
	}

	public override bool IsAllBusy()
	{
		// Example with three entry points and simultaneousUse on: all busy only when used equals
		// 7, binary 111.
		return !simultaneousUse && used != 0 || simultaneousUse && used == (1 << m_EntryPoints.Length) - 1;
	}

	public override bool IsPlayingAnimation()
	{
		return simultaneousUse ? IsAllBusy() : IsBusy();
	}

	public override bool IsBusyByEntryPoint(int entryPointIndex)
	{
		if(simultaneousUse)
		{
			// Per-seat check when seats can be shared; otherwise any occupant blocks every entry.
			return (1 << entryPointIndex & this.used) != 0;
		}

		return used != 0;
	}

	protected override void Awake()
	{
		base.Awake();
		this.used = 0;
	}

	public void Finish(int useFlag)
	{
		this.used &= ~useFlag;
	}

	protected override Param IsUsable(Character chara)
	{
		if(IsAllBusy())
			return null;

		Vector3 pos = chara.transform.localPosition - transform.localPosition;
		for(int i = 0; i < m_EntryPoints.Length; ++i)
		{
			Vector3 entryPoint = RevisionTurn(m_EntryPoints[i]);
			int mask = 1 << i;

			if((mask & this.used) != 0)
				continue;

			if((entryPoint - pos).sqrMagnitude > ENTRY_DISTANCE_LIMIT_SQR)
				continue;

			this.used |= mask;

			var param = new RoutineParam();

			param.entryPoint = entryPoint;
			// The point arrays are read by the entry index, so each needs at least as many entries
			// as m_EntryPoints.
			param.thresholdPoint = RevisionTurn(m_ThreshouldPoints[i]);
			param.landingPoint = RevisionTurn(m_LandingPoints[i]);
			param.stayPoint = RevisionTurn(m_StayPoints[i]);
			param.minSitTime = m_MinSitTime;
			param.maxSitTime = m_MaxSitTime;
			param.useFlag = mask;

			return this.CreateParam(this.changeState, param);
		}

		return null;
	}

	public bool IsAnimating()
	{
		// Reads the Animation component on this object on each call.
		return GetComponent<Animation>().isPlaying;
	}
}
