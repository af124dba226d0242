/*
 * Lets a beach house serve one or several characters from parallel per-entry arrays. In exclusive
 * mode one admitted character blocks the whole house; in simultaneous mode each entry point has
 * its own bit in used. IsUsable claims the first free entry within range and copies that index's
 * points and action settings, along with the shared timing limits, into a RoutineParam. The
 * character later passes the param's useFlag back to Finish to free that bit. Tap sounds, and
 * action sounds played only while visible, are picked at random from serialized lists.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class BeachHouse : DecopartsManager {

	/// <summary>
	/// Carries one entry's route, converted by TransformPoint, plus its bit so that Finish can free
	/// exactly that entry.
	/// </summary>
	public class RoutineParam
	{
		public Vector3 entryPoint;
		public Vector3 middlePoint;
		public Vector3 turnPoint;
		public Vector3 turnEndPoint;
		public Vector3 breakPoint;
		public Vector3 breakEndPoint;
		public Vector3 actionPoint;
		public ActionType actionType;
		public float actionTime;
		public float actionStartTiming;
		public int useFlag;
		//　記録用
		public float minActionTime;
		public float maxActionTime;
		public float minPlayTime;
		public float maxPlayTime;
		public float poseProbability;
		public Vector3 jumpOffset;
		public Vector3 reverseTurnOffset;
		public float sittingTime;
	}

	public enum ActionType
	{
		SIT_AROUND,
		RANDOM_POSE,
		JUMP_SLEEP,
	}
	[SerializeField]
	private bool simultaneousUse = false;
	/// <summary>
	/// The arrays below are read with the same index as entryPoints, so each must have at least as
	/// many elements.
	/// </summary>
	[SerializeField]
	private Vector3[] entryPoints;
	[SerializeField]
	private Vector3[] middlePoints;
	[SerializeField]
	private Vector3[] turnPoints;
	[SerializeField]
	private Vector3[] turnEndPoints;
	[SerializeField]
	private Vector3[] breakPoints;
	[SerializeField]
	private Vector3[] breakEndPoints;
	[SerializeField]
	private Vector3[] actionPoints;
	[SerializeField]
	private ActionType[] ActionTypes;
	[SerializeField]
	private float[] sitTimes;
	[SerializeField]
	private float[] sitStartTimings;
	[SerializeField]
	private float[] sittingTimes;
		
	[SerializeField]
	private Vector3 jumpOffset;
	[SerializeField]
	private Vector3 reverseTurnOffset;
	
	[SerializeField]
	protected List<SoundManager.SE> tapSE;
	[SerializeField]
	protected List<SoundManager.SE> actionSE;
	[SerializeField]
	private Renderer objectRenderer;
	
	[SerializeField]
	private float minActionTime = 5.0f;
	[SerializeField]
	private float maxActionTime = 10.0f;
	[SerializeField]
	private float minPlayTime = 3.0f;
	[SerializeField]
	private float maxPlayTime = 10.0f;
	[SerializeField]
	private float poseProbability = 0.1f;

	int used;

	public override Vector3[] GetEntryPoints ()
	{
		return RevisionTurn (entryPoints);
	}

	public override bool IsBusy ()
	{
		return used != 0;
	}

	public override bool IsAllBusy ()
	{
		// Simultaneous mode needs every bit set: with three entry points, used must equal (1 << 3)
		// - 1, which is 7.
		return (!simultaneousUse && used != 0) || (simultaneousUse && used == (1 << entryPoints.Length) - 1);
	}

	public override bool IsPlayingAnimation ()
	{
		// In exclusive mode IsBusy and IsAllBusy agree, so both branches give the same result as
		// IsAllBusy.
		return (!simultaneousUse) ? IsBusy () : IsAllBusy ();
	}
	public override bool IsBusyByEntryPoint (int entryPointIndex)
	{
		if (simultaneousUse) {
			return ((1 << entryPointIndex) & used) != 0;
		} else {
			return (used != 0);
		}
	}

	protected override void Awake ()
	{
		base.Awake ();

		used = 0;
	}

	public override void TapAction ()
	{
		if (tapSE.Count != 0) {
			// The integer overload of Range excludes its upper bound, so rand is a valid index
			// from 0 to Count - 1.
			int rand = UnityEngine.Random.Range (0, tapSE.Count);
			EL_Singleton<SoundManager>.GetInstance().Play(tapSE[rand]);
		}
	}

	public void PlaySE ()
	{
		// Nothing plays when the list is empty or the renderer is off screen, although a sound
		// index is drawn before the visibility test.
		if (actionSE.Count != 0) {
			var rand = UnityEngine.Random.Range (0, actionSE.Count);
			if (objectRenderer.isVisible) {	//	カメラによる描画範囲内であれば
				EL_Singleton<SoundManager>.GetInstance().Play(actionSE[rand]);
				
			}
		}
	}
	
	public void Finish (int useFlag) {
		used &= ~useFlag;
	}

	protected override DecopartsManager.Param IsUsable (Character chara)
	{
		// Exclusive mode rejects as soon as any bit is set; simultaneous mode goes on and skips
		// only the entries already taken.
		if (!simultaneousUse && used != 0) {
			return null;
		}
		
		Vector3 charaPoint = chara.transform.localPosition - this.transform.localPosition;
		for (int i = 0; i < entryPoints.Length; ++i) {
			Vector3 entributePoint = RevisionTurn (entryPoints [i]);
			int useFlag = (1 << i);
			if ((useFlag & used) != 0) {
				continue;
			}
			// The first free entry within range, in array order, is taken, and its bit is set
			// before the param is built.
			if ((entributePoint - charaPoint).sqrMagnitude <= ENTRY_DISTANCE_LIMIT_SQR) {
				used |= useFlag;
				RoutineParam param = new RoutineParam();
				param.entryPoint			= TransformPoint( entryPoints[i] );
				param.middlePoint		= TransformPoint( middlePoints[i] );
				param.turnPoint			= TransformPoint( turnPoints[i] );
				param.turnEndPoint		= TransformPoint( turnEndPoints[i] );
				param.breakPoint		= TransformPoint( breakPoints[i] );
				param.breakEndPoint		= TransformPoint( breakEndPoints[i] );
				param.actionPoint		= TransformPoint( actionPoints[i] );	
				param.actionType		= ActionTypes[i];
				param.actionTime		= sitTimes[i];
				param.actionStartTiming	= sitStartTimings[i];
				param.sittingTime		= sittingTimes[i];
				param.useFlag			= useFlag;
				//　記録用
				param.minActionTime		= minActionTime;
				param.maxActionTime		= maxActionTime;
				param.minPlayTime		= minPlayTime;
				param.maxPlayTime		= maxPlayTime;
				param.poseProbability	= poseProbability;
				param.jumpOffset		= jumpOffset;
				param.reverseTurnOffset	= reverseTurnOffset;
				
				return CreateParam (CharacterState.Decoparts_BeachHouse, param);
			}
		}
		return null;
	}
}
