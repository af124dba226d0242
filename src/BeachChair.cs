/*
 * Gives a beach chair a single seat guarded by the sleep flag. IsUsable admits one character
 * within entry distance, sets the flag and returns the entry, sit and sleep points. Finish clears
 * the flag so the chair can be used again, and every busy check reads that same flag.
 */
using UnityEngine;

public class BeachChair : DecopartsManager {

	public class RoutineParam
	{
		public Vector3 entryPoint;
		public Vector3 sitPoint;
		public Vector3 sleepPoint;
	}

	[SerializeField]
	public Vector3 entryPoint;
	[SerializeField]
	public Vector3 sitPoint;
	[SerializeField]
	public Vector3 sleepPoint;
	/// <summary>
	/// Serialized so that a scene can send the admitted character into a state other than the
	/// default beach chair state.
	/// </summary>
	[SerializeField]
	private CharacterState changeState = CharacterState.Decoparts_BeachChair;

	[SerializeField]
	public float sitTime = 0.8f;
	[SerializeField]
	public float sitStartTiming = 0.7f;
	[SerializeField]
	public float minSleepTime = 10.0f;
	[SerializeField]
	public float maxSleepTime = 20.0f;

	[SerializeField]
	public float maxSwingSpeed = 30f;
	[SerializeField]
	public float swingAccele = 10f;
	[SerializeField]
	public float swingCofficient = 1.2f;
	[SerializeField]
	public float firstSwingSpeed = 10f;
	[SerializeField]
	public float maxSwingAngle = 60f;
	[SerializeField]
	public float swingOffset = 1.2f;

	/// <summary>
	/// Stays true from admission until Finish, so the chair remains busy for as long as Finish is
	/// not called.
	/// </summary>
	bool sleep = false;

	public override Vector3[] GetEntryPoints ()
	{
		return RevisionTurn (new Vector3[] { entryPoint });
	}

	public override bool IsBusy ()
	{
		return sleep;
	}

	public override bool IsAllBusy ()
	{
		return sleep;
	}

	public override bool IsBusyByEntryPoint (int i)
	{
		return IsAllBusy();
	}

	public override bool IsPlayingAnimation ()
	{
		return IsBusy();
	}

	public void Finish ()
	{
		sleep = false;
	}

	protected override void Awake ()
	{
		base.Awake ();

		sleep = false;
	}

	protected override DecopartsManager.Param IsUsable (Character chara)
	{
		if (sleep) {
			return null;
		}

		Vector3 charaPoint = chara.transform.localPosition - this.transform.localPosition;
		Vector3 entributePoint = RevisionTurn (entryPoint);

		if ((entributePoint - charaPoint).sqrMagnitude > ENTRY_DISTANCE_LIMIT_SQR) {
			return null;
		}
		sleep = true;
		RoutineParam param = new RoutineParam ();
		param.entryPoint		= RevisionTurn( entryPoint );
		param.sitPoint = RevisionTurn (sitPoint);
		param.sleepPoint = RevisionTurn (sleepPoint);

		return CreateParam (changeState, param);
	}
}
