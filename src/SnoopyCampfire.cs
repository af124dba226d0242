/*
 * Manages campfire seats, each claimed by a bit in used, bit i for entry point i. Without
 * simultaneousUse, any claim blocks the whole fire; with it, each seat is taken separately.
 * PlayMode sets the action for everyone who sits. In Cooking mode only the first MAX_COOKING_NUM
 * seats are offered, and Finish draws a new mode at random once the last sitter leaves.
 */
using UnityEngine;

public class SnoopyCampfire : DecopartsManager {
	
	public enum ActionType
	{
		SitAround,
		Cooking,
		Waiting,
		MAX,
	};

	public class RoutineParam {
		public Vector3 entryPoint;
		public Vector3 middlePoint;
		public Vector3 actionPoint;
		public ActionType actionType;

		public int useFlag;

		public float minSitTime;
		public float maxSitTime;
	}

	[SerializeField]
	private bool simultaneousUse;
	
	[SerializeField]
	public Vector3[] entryPoints;					//	待機場所
	[SerializeField]
	public Vector3[] middlePoints;					//	オートで座る場所
	[SerializeField]
	public Vector3[] actionPoints;					//	座る場所
	
	/// <summary>
	/// Bit mask of claimed seats; 0 means the fire is free.
	/// </summary>
	private int used						= 0;				// 使用中フラグ
	[HideInInspector]
	public ActionType	PlayMode;
	[HideInInspector]
	public int			WAIT_PERCENT		= 10;				// %
	[HideInInspector]
	public int			SURPRISE_PERCENT	= 10;				// %

	[SerializeField]
	public int MAX_COOKING_NUM				= 3;
	[HideInInspector]
	public float minSitTime					= 5.0f;
	[HideInInspector]
	public float maxSitTime					= 10.0f;
	private CharacterState changeState = CharacterState.Decoparts_SnoopyCampfire;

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
		if(!simultaneousUse && used != 0)			return true;
		// Full when every seat bit is set: with 3 entry points the mask is (1 << 3) - 1 = 7,
		// binary 111.
		if( simultaneousUse && used == (1 << entryPoints.Length) - 1)			return true;
		return false;
	}

	public override bool IsPlayingAnimation()
	{
		if(  simultaneousUse == false ) return IsBusy();
		return IsAllBusy();
	}

	public override bool IsBusyByEntryPoint(int entryPointIndex){
		if(simultaneousUse){
			return ((1 << entryPointIndex & used) != 0 );
		}else{
			return (used != 0);
		}
	}

	protected override void Awake() {
		base.Awake();
		used = 0;
		PlayMode = ActionType.Cooking;
	}
	
	public void Finish(int useFlag){
		// Clears only the caller's bit: used 101 with useFlag 100 leaves 001.
		used &= ~ useFlag;

		if(used == 0){
			// Random.Range with int bounds excludes the upper bound, so this picks SitAround,
			// Cooking or Waiting but never MAX.
			PlayMode		= (ActionType)Random.Range(0, (int)ActionType.MAX);
		}
	}	

	//	キャラクターが使えるか確認
	protected override Param IsUsable(Character chara)
	{
		if(!simultaneousUse && used != 0)
		{
			return null;
		}

		var charaPos = chara.transform.localPosition - transform.localPosition;
		int endIndex = 0;
		// Cooking limits the seats on offer while other modes scan every entry point, so
		// MAX_COOKING_NUM must not exceed entryPoints.Length.
		if(PlayMode == ActionType.Cooking){
			endIndex			= MAX_COOKING_NUM;
		}else{
			endIndex			= entryPoints.Length;
		}
		for(int i = 0; i < endIndex; i++)
		{
			var entryPoint	= RevisionTurn(entryPoints[i]);
			var flag = 1 << i;
			if((flag & used) != 0){
				continue;
			}

			// Fixed squared radius: 0.4 is a distance of about 0.63 units.
			if((entryPoint - charaPos).sqrMagnitude > 0.4f){
				continue;
			}

			used |= flag;
			var p = new RoutineParam();
			// The returned points go through TransformPoint; middlePoints and actionPoints share
			// index i with entryPoints and must be at least as long.
			p.entryPoint	= TransformPoint(entryPoints[i]);
			p.middlePoint	= TransformPoint(middlePoints[i]);
			p.actionPoint	= TransformPoint(actionPoints[i]);
			p.actionType	= PlayMode;
			p.useFlag		= flag;
			
			p.minSitTime	= minSitTime;
			p.maxSitTime	= maxSitTime;
			return CreateParam(changeState, p);
		}
		return null;
	}
}
