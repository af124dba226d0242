/*
 * Assigns bathing spots in a spa decoration: IsUsable reserves the first free entry within reach,
 * chooses an action from the slot index and fills a RoutineParam with turn-adjusted points and the
 * ranges and chances set in the inspector. Finish clears the slot and, once nobody is left, hides
 * the dag and rice props. The RomanBath type also supplies a middle point for each slot. The
 * simultaneousUse flag decides whether one occupant blocks the whole spa or each entry point is
 * tracked alone.
 */
using UnityEngine;

public class Spa : DecopartsManager
{
	public class RoutineParam
	{
		public Vector3 entryPoint;
		public Vector3 preactionPoint;
		public Vector3 actionPoint;
		public Vector3 middlePoint;
		public ActionType actionType;
		public float actionTime;
		public float situpTime;
		public float actionStartTiming;
		public float action2StartTiming;
		public float diveJumpHeight;
		public Vector3 diveLandingOffset;
		public int useFlag;
		public float minSitTime;
		public float maxSitTime;
		public float minSleepTime;
		public float maxSleepTime;
		public float minEnduranceTime;
		public float maxEnduranceTime;
		public float dagParsent;
		public float riceParsent;
		public int minTermCount;
		public int maxTermCount;
		public int minJumpCount;
		public int maxJumpCount;
		public float standParsent;
		public GameObject ripple;
	}

	public enum ActionType
	{
		SitFront,
		SitBack,
		Jump,
		Sleep
	}

	public enum DecopartsType
	{
		Default = 0,
		RomanBath = 1
	}

	[SerializeField]
	private bool simultaneousUse;
	[SerializeField]
	public Vector3[] entryPoints;
	[SerializeField]
	public Vector3[] middlePoints;
	[SerializeField]
	public Vector3[] preactionPoints;
	[SerializeField]
	public Vector3[] actionPoints;
	[SerializeField]
	public float standParsent;
	[SerializeField]
	public GameObject dag;
	[SerializeField]
	public GameObject rice;
	/// <summary>
	/// Bit i set while slot i is in use; actionPoints, preactionPoints and, for RomanBath,
	/// middlePoints are read with the same index.
	/// </summary>
	private int used;

	[SerializeField]
	private GameObject rippleParticle;

	[SerializeField]
	private DecopartsType m_decotype;
	[SerializeField]
	private float minSitTime = 5;
	[SerializeField]
	private float maxSitTime = 10;
	[SerializeField]
	private float minSleepTime = 5;
	[SerializeField]
	private float maxSleepTime = 10;
	[SerializeField]
	private float minEnduranceTime = 0.1f;
	[SerializeField]
	private float maxEnduranceTime = 5;
	[SerializeField]
	private float dagParsent = 0.06f;
	[SerializeField]
	private float riceParsent = 0.03f;
	[SerializeField]
	private int minTermCount = 2;
	[SerializeField]
	private int maxTermCount = 5;
	[SerializeField]
	private int minJumpCount = 3;
	[SerializeField]
	private int maxJumpCount = 5;
	[SerializeField]
	private CharacterState changeState = CharacterState.Decoparts_Spa;

	public bool HasRomanBath()
	{
		return this.m_decotype == DecopartsType.RomanBath;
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
		// With simultaneous use, all busy means every entry bit is set, e.g. seven entry points
		// need used == 127.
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

	public void PlayRippleSound()
	{
		// The ripple sound plays only while this renderer is visible to some camera.
		if( GetComponent<Renderer>().isVisible)
		EL_Singleton<SoundManager>.GetInstance().Play(SoundManager.SE.Ripple, -1);
	}

	private bool _HasAnimationComp()
	{
		// OptionReset hides the props only when both are assigned.
		return this.dag != null && this.rice != null;
	}

	public void OptionReset()
	{
		if( _HasAnimationComp() ) {
			dag.SetActive(false);
			rice.SetActive(false);
		}
	}

	public void DagAnimationPlay()
	{
		if(dag != null) {
			dag.SetActive(true);
			dag.GetComponent<Animation>().Play("Spa_dag");
		}
	}

	public void RiceAnimationPlay()
	{
		if(rice != null) {
			rice.SetActive(true);
			rice.GetComponent<Animation>().Play("Spa_rice");
		}
	}

	protected override void Awake()
	{
		base.Awake();
		used = 0;
	}

	public void Finish(int useFlag)
	{
		used &= ~useFlag;
		// Props are hidden only after the last user leaves, so one bather finishing doesn't cut
		// another's animation.
		if(used == 0) {
			OptionReset();
		}
	}

	protected override Param IsUsable(Character chara)
	{
		if (!simultaneousUse && used != 0) {
			return null;
		}

		// The reach test compares squared lengths in the parent's local space against
		// ENTRY_DISTANCE_LIMIT_SQR.
		var tpos = chara.transform.localPosition - this.transform.localPosition;
		for(int i=0;i<entryPoints.Length;i++) {
			var entryPoint = RevisionTurn(entryPoints[i]);
			int bit = (1 << i);
			if((used & bit) != 0) continue;
			if((entryPoint - tpos).sqrMagnitude > ENTRY_DISTANCE_LIMIT_SQR) continue;
			used |= bit;
			var param = new RoutineParam();
			param.actionPoint = RevisionTurn(actionPoints[i]);
			param.preactionPoint = RevisionTurn(preactionPoints[i]);
			param.entryPoint = entryPoint;
			// The slot index fixes the action: 0 to 2 jump, 3 sleeps, 4 and 5 sit back, 6 and
			// above sit front.
			if(i == 0 || i == 1 || i == 2) {
				param.actionType = ActionType.Jump;
			} else if(i == 3) {
				param.actionType = ActionType.Sleep;
			} else if(i == 4 || i == 5) {
				param.actionType = ActionType.SitBack;
			} else {
				param.actionType = ActionType.SitFront;
			}
			// middlePoint stays at zero unless this spa is a RomanBath.
			if( HasRomanBath() )
			{
				param.middlePoint = RevisionTurn(middlePoints[i]);
			}
			param.useFlag = bit;
			param.minSitTime = minSitTime;
			param.maxSitTime = maxSitTime;
			param.minSleepTime = minSleepTime;
			param.maxSleepTime = maxSleepTime;
			param.minEnduranceTime = this.minEnduranceTime;
			param.maxEnduranceTime = this.maxEnduranceTime;
			param.minTermCount = this.minTermCount;
			param.maxTermCount = this.maxTermCount;
			param.minJumpCount = this.minJumpCount;
			param.maxJumpCount = this.maxJumpCount;
			param.dagParsent = this.dagParsent;
			param.riceParsent = this.riceParsent;
			param.standParsent = this.standParsent;
			// The ripple prefab is passed along in the param, not spawned here.
			param.ripple = this.rippleParticle;
			return CreateParam(this.changeState, param);
		}
		return null;
	}
}
