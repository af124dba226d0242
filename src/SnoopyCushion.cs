/*
 * Manages a set of cushions, each claimed by the bit for its entry point in used. IsUsable claims
 * the first free cushion within reach. It builds a dive routine from the per-cushion arrays at
 * that index: timings, jump height, landing offset and look point. Finish releases a cushion by
 * its useFlag bit, and EmmitDustParticle plays the dust effect when called.
 */
using UnityEngine;

public class SnoopyCushion : DecopartsManager {

	public class RoutineParam {
		public Vector3 entryPoint;
		public Vector3 jumpPoint;
		public Vector3 actionPoint;

		public float actionTime;
		public float situpTime;

		public float actionStartTiming;
		public float action2StartTiming;
		public float diveJumpHeight;
		
		public Vector3 diveLandingOffset;
		public Vector3 diveLookPoint;

		public int useFlag;


		public float minSitTime;
		public float maxSitTime;
	}
	

	[SerializeField]
	public Vector3[] entryPoints;
	[SerializeField]
	public Vector3[] sitPoints;
	[SerializeField]
	public Vector3[] divePoints;
	[SerializeField]
	private float[] sitTimes;
	[SerializeField]
	private float[] sitStartTimings;
	[SerializeField]
	private float diveParsent;
	[SerializeField]
	private float[] diveTimes;
	[SerializeField]
	private float[] diveStartTimings;
	[SerializeField]
	private float[] diveJumpHeight;
	[SerializeField]
	private float[] diveAnimeSwitchTimings;
	[SerializeField]
	private float[] diveSitupTimes;
	[SerializeField]
	private Vector3[] diveLandingOffset;
	[SerializeField]
	private Vector3[] diveLookPoints;

	private int used						= 0;				// 使用中フラグ


	[SerializeField]
	private ParticleSystem dustParticle;
	
	/// <summary>
	/// Does nothing when no particle system is set.
	/// </summary>
	public void EmmitDustParticle()
	{
		if(dustParticle != null){
			dustParticle.Play();
		}
	}


	/// <summary>
	/// Read only by IsBusyByEntryPoint; IsUsable decides by the per-cushion bit alone.
	/// </summary>
	[SerializeField]
	private bool simultaneousUse		= true;				// クッションを同時に使えるか
	[SerializeField]
	private float minSitTime			= 5.0f;
	[SerializeField]
	private float maxSitTime			= 10.0f;
	[SerializeField]
	private CharacterState changeState	= CharacterState.Decoparts_SnoopyCushion;
	

	public override Vector3[] GetEntryPoints()
	{
		return RevisionTurn(entryPoints);
	}
	
	public override bool IsBusy()
	{
		return (used != 0);
	}

	public override bool IsAllBusy()
	{
		// Full when the low bit for every sit point is set: with 2 sit points the mask is 3, so
		// used 11 is full and 01 is not.
		int mask = (1 << sitPoints.Length) - 1;
		
		return ((used & mask) == mask);
	}

	public override bool IsPlayingAnimation()
	{
		return IsAllBusy();
	}

	public override bool IsBusyByEntryPoint(int entryPointIndex){
		if(simultaneousUse){
			return ((used & (1 << entryPointIndex)) != 0 );
		}else{
			// When cushions are not shared, a single claim makes every entry point report busy.
			return (used != 0);
		}
	}

	protected override void Awake() {
		base.Awake();
		used = 0;
	}

	public void Finish(int useFlag){
		// Clears just this cushion's bit and leaves other sitters' claims in place.
		used &= ~ useFlag;
	}
		
	//	キャラクターが使えるか確認
	protected override Param IsUsable(Character chara)
	{
		var charaPos = chara.transform.localPosition - transform.localPosition;
		for(int i = 0; i < entryPoints.Length; i++)
		{
			var entryPoint	= RevisionTurn(entryPoints[i]);
			var flag = 1 << i;
			if((flag & used) != 0){
				continue;
			}

			// Squared distance against the shared limit, so no square root is taken.
			if((entryPoint - charaPos).sqrMagnitude > ENTRY_DISTANCE_LIMIT_SQR){
				continue;
			}


			// Claimed before the param is built, so a second character near the same cushion is
			// skipped.
			used |= flag;
			var p = new RoutineParam();
			// Every per-cushion array is read at index i, so each must be at least as long as
			// entryPoints.
			p.actionStartTiming = diveStartTimings[i];
			p.actionTime = diveTimes[i];

			// Only the entry and dive points are turned; the landing offset and look point are
			// passed on as authored.
			p.actionPoint	= RevisionTurn(divePoints[i]);
			p.situpTime		= diveSitupTimes[i];
			p.action2StartTiming	= diveAnimeSwitchTimings[i];
			p.diveJumpHeight = diveJumpHeight[i];
			p.diveLandingOffset = diveLandingOffset[i];
			p.entryPoint	= entryPoint;
			p.diveLookPoint = diveLookPoints[i];
			p.useFlag		= flag;
			
			p.minSitTime	= minSitTime;
			p.maxSitTime	= maxSitTime;
			return CreateParam(changeState, p);
		}
		return null;
	}
}
