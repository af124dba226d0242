/*
 * Runs a pond decoration with a boat, whose entry points are used either one at a time or, with
 * simultaneousUse, one character per entry point. IsUsable reserves the first free, close enough
 * entry point by setting its bit in used and returns a RoutineParam whose points all pass through
 * RevisionTurn; Finish clears the bit again. The remaining methods drive the boat's Animation and
 * spawn ripple objects with a sound effect.
 */
using UnityEngine;
using System.Collections.Generic;

public class TangledPond : DecopartsManager
{
	public class RoutineParam
	{
		public Vector3 entryPoint;
		public Vector3 jumpStartPoint;
		public Vector3[] jumpPoint = new Vector3[3];
		public Vector3 jumpFinishPoint;
		public Vector3 exitPoint;
		public Vector3 sitPoint;
		public Vector3 landingPoint;
		public float minSitTime;
		public float maxSitTime;
		public int sitPro;
		public int useFlag;
		public bool isSit;
	}

	[SerializeField] private bool					simultaneousUse;

	[SerializeField] private Vector3[]				entryPoint;
	[SerializeField] private Vector3[]				jumpStartPoint;

	[SerializeField] private Vector3[]				jumpPoint;
	[SerializeField] private Vector3[]				jumpFinishPoint;
	[SerializeField] private Vector3[]				exitPoint;
	[SerializeField] private Vector3				landingPoint;
	[SerializeField] private Vector3				sitPoint;
	[SerializeField]
	private float		minSitTime = 5.0f;
	[SerializeField]
	private float		maxSitTime = 10.0f;
	[SerializeField] private Animation				boat;
	[SerializeField] private GameObject				ripple;
	[SerializeField] private Vector3[]				ripplePosition;

	[SerializeField]
	private CharacterState	changeState = CharacterState.Decoparts_TangledPond;

	private int				used;
	private List<bool>		entry = new List<bool>();

	public override Vector3[] GetEntryPoints()
	{
		return RevisionTurn(entryPoint);
	}

	public override bool IsBusy()
	{
		return used != 0; 
	}

	public override bool IsAllBusy()
	{
		// Without simultaneousUse any reservation fills the pond; with it all bits must be set,
		// e.g. 2 entry points need used == 3.
		return (!simultaneousUse && used != 0) || 
				(simultaneousUse && used == (1 << entryPoint.Length) - 1); 
	}
	public override bool IsBusyByEntryPoint(int entryPointIndex)
	{
		if(simultaneousUse) return (1 << entryPointIndex & used) != 0; 
		else				return used != 0;
	}

	public override bool IsPlayingAnimation()
	{
		return IsAllBusy();
	}

	public void Finish(int useFlag)
	{
		used &= ~useFlag;
	}

	protected override void Awake()
	{
		base.Awake();
		used = 0;
	}

	protected override DecopartsManager.Param IsUsable(Character chara)
	{
		if(!simultaneousUse && used != 0) {
			return null;
		}

		Vector3 charaPos = chara.transform.localPosition - this.transform.localPosition;
		
		// GetEntryPoints is evaluated on each iteration, and jumpStartPoint, jumpFinishPoint and
		// exitPoint need at least as many elements as entryPoint.
		for(int i=0; i<entryPoint.Length; i++) {
			Vector3 entPos = GetEntryPoints()[i];
			Vector3 jumStaPos = RevisionTurn(jumpStartPoint[i]);
			Vector3 finPos = RevisionTurn(jumpFinishPoint[i]);
			Vector3 exiPos = RevisionTurn(exitPoint[i]);

			int bit = 1 << i;

			// 使用中か
			if((bit & used) != 0) {
				continue;
			}

			// XZ で比較する
			Vector3 entDiff = entPos - charaPos;
			if(entDiff.sqrMagnitude > ENTRY_DISTANCE_LIMIT_SQR) {
				continue;
			}

			// The bit is set before the parameter is built, so a non-null result already holds the
			// slot until Finish(useFlag) is called.
			used |= bit;

			TangledPond.RoutineParam param = new TangledPond.RoutineParam();

			// RevisionTurn
			param.entryPoint = entPos;
			param.jumpStartPoint = jumStaPos;
			// param.jumpPoint has three elements, so the serialized jumpPoint array may hold at
			// most three or this copy throws.
			for(int j=0; j<jumpPoint.Length; j++) {
				param.jumpPoint[j] = RevisionTurn(jumpPoint[j]);
			}
			param.jumpFinishPoint = finPos;
			param.exitPoint = exiPos;

			param.sitPoint = RevisionTurn(sitPoint);
			param.landingPoint = RevisionTurn(landingPoint);
			param.minSitTime = minSitTime;
			param.maxSitTime = maxSitTime;

			// Entry point 0 is the only one that gets isSit false.
			if(i == 0) {
				param.isSit = false;
			}
			else {
				param.isSit = true;
			}
			param.useFlag = bit;

			return CreateParam(changeState, param);
		}

		return null;
	}

	public bool IsAnimating()
	{
		return GetComponent<Animation>().isPlaying;
	}

	public void LandingAnimation()
	{
		boat.Play ("Boat_Landing");
	}

	public void StayAnimation()
	{
		boat.Play ("Boat_Staying");
	}

	public void BoatAnimationStop()
	{
		boat.Stop();
		boat.transform.localPosition = new Vector3(0, 0, -0.01f);
	}

	public void PlayRipple()
	{
		// Without a ripple prefab nothing is spawned and no sound plays.
		if(ripple == null) return;

		for(int i = 0; i < ripplePosition.Length; ++i) {
			// One instance per entry of ripplePosition, parented to the pond and placed at the
			// RevisionTurn of that position in the pond's local space.
			GameObject ripples = Instantiate(ripple);
			ripples.transform.parent = this.transform;
			ripples.transform.localPosition = RevisionTurn(ripplePosition[i]);
		}

		EL_Singleton<SoundManager>.GetInstance().Play(SoundManager.SE.Ripple, -1);
	}
}
