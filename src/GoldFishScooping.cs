/*
 * Decides whether a nearby character may use the goldfish-scooping decoration and, if so, builds
 * the RoutineParam handed to CreateParam with the state changeState. Occupancy lives in the used
 * bitmask, one bit per entry point: IsUsable sets a bit when it grants an entry point, the param
 * carries that bit as useFlag, and Finish clears it, so each grant needs a matching Finish. The
 * busy queries read the same mask. Separately, Start and Update keep the fish animations playing,
 * picking the turned clips when the object is turned.
 */
using UnityEngine;

public class GoldFishScooping : DecopartsManager {

	/// <summary>
	/// Filled by IsUsable for one character's visit. The dive fields stay at their defaults on the
	/// sitting path, and actionType comes from the inspector array there but is always Dive on the
	/// diving path.
	/// </summary>
	public class RoutineParam {
		public Vector3 entryPoint;
		public Vector3 actionPoint;
		public Vector3 sleepPoint;
		public ActionType actionType;

		public float actionTime;
		public float situpTime;
		public float actionStartTiming;    // loop timings (0.0 <= loop timing <= 1.0)
		public float action2StartTiming;
		public float diveJumpHeight;
		public Vector3 diveLandingOffset;

		public int useFlag;
		public float minSitTime;
		public float maxSitTime;
	}

	public enum ActionType {
		Sit,
		Dive,
		Scooping,
	}

	[SerializeField] float minSitTime = 5.0f;
	[SerializeField] float maxSitTime = 10.0f;
	[SerializeField] CharacterState changeState = CharacterState.Decoparts_GoldFishScooping;
	
	[SerializeField] bool simultaneousUse = false;

	[SerializeField] public Vector3[] entryPoints = null;
	[SerializeField] public Vector3[] sitPoints = null;
	[SerializeField] public Vector3[] divePoints = null;
	[SerializeField] public Vector3[] sleepPoints = null;
  	[SerializeField] public ActionType[] actionType;
	[SerializeField] public Animation[] fishAnimations = null;

	private const string ANIM_NAME = "GoldFishScooping_Fish_";

	// About Sitting.
	[SerializeField] private float[] sitTimes = null;
	[SerializeField] private float[] sitStartTimings = null;

	// About Diving.
	[SerializeField] float diveParsent = 0.5f;
	[SerializeField] private float[] diveTimes = null;
	[SerializeField] private float[] diveStartTimings = null;
	[SerializeField] private float[] diveJumpHeight = null;
	[SerializeField] private float[] diveAnimeSwitchTimings = null;
	[SerializeField] private float[] diveSitupTimes = null;
	[SerializeField] private Vector3[] diveLandingOffset = null;



	/// <summary>
	/// Bit i is set while entry point i is occupied; with simultaneousUse off, any set bit blocks
	/// the whole decoration.
	/// </summary>
	private int used = 0;

	#region  public accessor

	public void EmmitDustParticle ()
	{
		if ( null != dustParticle ) {
			dustParticle.Play();
		}
	}

	#endregion

	#region private accessor

	[SerializeField] private ParticleSystem dustParticle = null;


	public void PlayFishAnimation ()
	{
		// Clip names are the prefix plus the array index, e.g. element 2 plays
		// "GoldFishScooping_Fish_2" or "GoldFishScooping_Fish_2___turn".
		for ( int i = 0; i < fishAnimations.Length; ++i ) {
			if ( this.IsTurned() ) {
				fishAnimations[i].Play(ANIM_NAME + i + "___turn");
			} else {
				fishAnimations[i].Play(ANIM_NAME + i);
			}
		}
	}

	#endregion

	#region override methods

	public override Vector3[] GetEntryPoints()
	{
		return RevisionTurn( entryPoints );
	}

	// Override.
	public override bool IsBusy()
	{
		return !(used == 0);
	}

	/// <summary>
	/// In simultaneous mode every entry point's bit must be set, e.g. three entry points need used
	/// == 7 (binary 111).
	/// </summary>
	public override bool IsAllBusy() {
		return !simultaneousUse && used != 0
		|| simultaneousUse && used == ((1 << entryPoints.Length) - 1);
	}

	public override bool IsPlayingAnimation()
	{
		return IsAllBusy();
	}
	
	public override bool IsBusyByEntryPoint( int entryPointIndex ) {
		if ( simultaneousUse ) {
			return !((1 << entryPointIndex & used) == 0);
		} else {
			return !(used == 0);
		}
	}

	// Override.
	protected override void Awake()
	{
		base.Awake();
		
		used = 0;
	}

	protected override void Update() {
		base.Update();

		if ( !objManager.IsFixed() ) {
			this.PlayFishAnimation();
		}
	}

	void Start ()
	{
		if ( null != fishAnimations
			&& fishAnimations.Length > 0 ) {
			this.PlayFishAnimation();
		}
	}

	#endregion

	/// <summary>
	/// Clears only the given bits, so other characters' claims in simultaneous mode survive.
	/// </summary>
	public void Finish (int useFlag) {
		used &= ~useFlag;
	}

	protected override DecopartsManager.Param IsUsable( Character chara ) {

		if ( !simultaneousUse && used != 0 ) {
			return null;
		}

		Vector3 localPos = chara.transform.localPosition - this.transform.localPosition;
		// Takes the first free entry point within ENTRY_DISTANCE_LIMIT_SQR of the character,
		// measured in local positions relative to this object, and returns at once; null means
		// none qualified.
		for (int i = 0; i < entryPoints.Length; ++i)
		{
			Vector3 entryPoint = RevisionTurn(entryPoints[i]);
			int useBit = (1 << i);

			if ((useBit & used) != 0)
			{
				continue;
			}

			if ( (entryPoint - localPos).sqrMagnitude > ENTRY_DISTANCE_LIMIT_SQR )
			{
				continue;
			}

			// The bit is claimed before the sit and dive checks, so the skip below has to release
			// it again.
			used |= useBit;
			var param = new RoutineParam();
			bool useSitting = true;

			// A zero vector marks an entry point without a sit or dive spot; with neither,
			// useSitting is false and the dive branch runs. An entry point past the end of the
			// dive points, with no sit spot either, is released and skipped.
			bool sittingPointExists = (i < sitPoints.Length && sitPoints[i] != Vector3.zero);
			bool divingPointExists = (i < divePoints.Length && divePoints[i] != Vector3.zero);

			if ( !sittingPointExists && i >= divePoints.Length ) {
				used &= ~useBit;
				continue;
			}

			if ( sittingPointExists && divingPointExists ) {
				useSitting = ( UnityEngine.Random.value < diveParsent ) ? false : true;
			} else {
				useSitting = sittingPointExists ? true : false;
			}

			// The per-point arrays read here (sitStartTimings, sitTimes, actionType, and
			// sleepPoints when non-empty) must be at least as long as entryPoints for any point
			// that can sit; situpTime reuses the sit time.
			if ( useSitting ) {
				param.actionStartTiming = sitStartTimings[i];
				param.actionTime = sitTimes[i];
				param.situpTime = sitTimes[i];
				param.actionPoint = RevisionTurn(sitPoints[i]);
				param.entryPoint = entryPoint;
				param.actionType = actionType[i];
				if ( sleepPoints.Length > 0 ) {
					param.sleepPoint = RevisionTurn(sleepPoints[i]);
				}
			} else {
				// The dive arrays must likewise cover index i; the landing offset is copied
				// without RevisionTurn, unlike the dive point.
				param.actionStartTiming = diveStartTimings[i];
				param.actionTime = diveTimes[i];
				param.actionPoint = RevisionTurn(divePoints[i]);
				param.situpTime = diveSitupTimes[i];
				param.action2StartTiming = diveAnimeSwitchTimings[i];
				param.diveJumpHeight = diveJumpHeight[i];
				param.diveLandingOffset = diveLandingOffset[i];
				param.entryPoint = entryPoint;
				param.actionType = ActionType.Dive;
			}

			param.useFlag = useBit;
			param.minSitTime = minSitTime;
			param.maxSitTime = maxSitTime;
			
			return CreateParam(changeState, param);
		}

		return null;
	}

}
