/*
 * Runs a spring ride with one or more entry slots, each with its own jump, exit and optional sit
 * point, tracked as bits in used. When simultaneousUse is off, one rider locks the whole spring;
 * when it is on, each slot is taken and freed separately. IsUsable reserves a slot and builds a
 * RoutineParam for the Decoparts_Spring state, and the rider later passes its useFlag to Finish to
 * free it.
 */
using UnityEngine;
using Announcement;

public class Spring : DecopartsManager {

	[SerializeField]
	private bool				simultaneousUse;
	[SerializeField]
	public Vector3[]			entryPoints;
	[SerializeField]
	public Vector3[]			jumpPoints;
	[SerializeField]
	public Vector3[]			exitPoints;
	[SerializeField]
	public Vector3[]			sitPoints;
	/// <summary>
	/// Read at the same slot index as sitPoints, and only for slots that have a sit point.
	/// </summary>
	[SerializeField]
	private float[]				sitTimes;
	[SerializeField]
	private float[]				sitStartTimings;

	public enum ActionType {
		Sit,
	}

	[SerializeField]
	public GameObject			springBody;
	[SerializeField]
	public float				angle;
	[SerializeField]
	public float				angularSpeed;
	[SerializeField]
	public float				minSitTime = 5;
	[SerializeField]
	public float				maxSitTime = 10;
	[SerializeField]
	public float				timeScale = 0.5f;
	[SerializeField]
	public float				exitAngular = 3;
	[SerializeField]
	public float				exitAngularSpeed = 5;
	[SerializeField]
	public float				maxSwingSpeed = 30;
	[SerializeField]
	public float				swingAccele = 10;
	[SerializeField]
	public float				swingCoefficient = 1.2f;
	[SerializeField]
	public float				charaCoefficient = 1.2f;
	[SerializeField]
	public float				firstSwingSpeed = 10;
	[SerializeField]
	public float				maxSwingAngle = 60;
	[SerializeField]
	public float				swingOffset = 1.2f;
	[SerializeField]
	private CharacterState changeState = CharacterState.Decoparts_Spring;

	public class RoutineParam {
		public Vector3			entryPoint;
		public Vector3			jumpPoint;
		public Vector3			exitPoint;
		public Vector3			actionPoint;
		public ActionType		actionType;
		public float			actionTime;
		public float			situpTime;
		public float			actionStartTiming;
		public float			action2StartTiming;

		public int				useFlag;
		public float			minSitTime;
		public float			maxSitTime;
	}

	/// <summary>
	/// Bit i is set while entry slot i is taken.
	/// </summary>
	private int used;

	public override Vector3[] GetEntryPoints() {
		return RevisionTurn(entryPoints);
	}

	public override bool IsBusy() {
		return used != 0;
	}

	public override bool IsAllBusy() {
		// With three entry points and simultaneousUse on, all are busy only when used == 7; with
		// it off, any set bit counts as full.
		return (!simultaneousUse && used != 0) || (simultaneousUse && used == (1 << entryPoints.Length) - 1);
	}

	public override bool IsPlayingAnimation() {
		return !simultaneousUse ? IsBusy() : IsAllBusy();
	}

	public override bool IsBusyByEntryPoint(int entryPointIndex) {
		// Without simultaneousUse, any taken slot makes every entry point report busy.
		return simultaneousUse ? ((1 << entryPointIndex) & used) != 0 : used != 0;
	}

	protected override void Awake() {
		base.Awake();

		used = 0;
	}

	public void Finish(int useFlag) {
		// Clears only the given bits, so other riders' slots stay taken.
		used &= ~useFlag;
	}

	protected override DecopartsManager.Param IsUsable(Character chara) {
		// A single-use spring that is already taken admits no one.
		if (!simultaneousUse && used != 0) {
			return null;
		}

		var diff = chara.transform.localPosition - transform.localPosition;
		for (int i = 0; i < entryPoints.Length; i++) {
			Vector3 entryPoint = RevisionTurn(entryPoints[i]);
			Vector3 jumpPoint = RevisionTurn(jumpPoints[i]);
			Vector3 exitPoint = RevisionTurn(exitPoints[i]);
			int useFlag = 1 << i;
			if ((useFlag & used) != 0) {
				continue;
			}
			if ((entryPoint - diff).sqrMagnitude > ENTRY_DISTANCE_LIMIT_SQR) {
				continue;
			}
			// The slot is reserved before the param is built, so later calls skip it until Finish.
			used |= useFlag;
			var param = new RoutineParam();
			bool hasSitPoint = false;
			// A missing or zero sit point leaves actionType at Sit, its default, with zero
			// timings.
			bool sitPointNotEmpty = i < sitPoints.Length && sitPoints[i] != Vector3.zero;
			if (sitPointNotEmpty) {
				hasSitPoint = sitPointNotEmpty;
			}
			param.entryPoint = entryPoint;
			param.jumpPoint = jumpPoint;
			param.exitPoint = exitPoint;
			// The sit data for slot i is read only when sitPoints[i] is set and non-zero.
			if (hasSitPoint) {
				param.actionStartTiming = sitStartTimings[i];
				param.actionTime = sitTimes[i];
				// Sit-up time reuses the sit time of the same slot.
				param.situpTime = sitTimes[i];
				param.actionPoint = RevisionTurn(sitPoints[i]);
				param.actionType = ActionType.Sit;
			}
			param.useFlag = useFlag;
			// Sit-time limits come from the spring's own settings, the same for every slot.
			param.minSitTime = minSitTime;
			param.maxSitTime = maxSitTime;
			return CreateParam(changeState, param);
		}
		return null;
	}
}
