/*
 * Lets characters use a microphone stand. IsUsable claims a free entry point near the character,
 * records it as a bit in used and hands back per-position timings; Finish clears the bit. With
 * simultaneousUse off, any single user makes the whole stand busy; with it on, each entry point is
 * claimed separately.
 */
using System;
using UnityEngine;
using Random = UnityEngine.Random;

public class MikeStand : DecopartsManager
{
	public class RoutineParam
	{
		public Vector3 entryPoint;
		public Vector3 actionPoint;
		public float   actionTime;
		public float   singTime;
		public float   actionStartTiming;
		public float   action2StartTiming;
		public int     useFlag;
		public float   minSingTime;
		public float   maxSingTime;
	}

	[SerializeField]
	private bool          simultaneousUse;

	[SerializeField]
	public Vector3[]      entryPoints;

	[SerializeField]
	public Vector3[]      singPoints;

	[SerializeField]
	private float[]       singTimes;

	[SerializeField]
	private float[]       singStartTimings;

	private int           used;

	[SerializeField]
	private ParticleSystem singParticle;

	[SerializeField]
	private float         minSingTime = 5f;
	[SerializeField]
	private float         maxSingTime = 10f;

	[SerializeField]
	private CharacterState changeState = CharacterState.Decoparts_Sing;

	public void EmmitDustParticle()
	{
	}

	public override Vector3[] GetEntryPoints()
	{
		return RevisionTurn(entryPoints);
	}

	public override bool IsBusy()
	{
		return (used == 0) ? false : true;
	}

	public override bool IsAllBusy()
	{
		// With simultaneousUse on and three entry points, the stand is all busy only when used
		// equals 7.
		return ((!simultaneousUse && used != 0) ||
			(simultaneousUse && used == ((1 << entryPoints.Length) - 1)));
	}

	public override bool IsPlayingAnimation()
	{
		return (!simultaneousUse) ? IsBusy() : IsAllBusy();
	}

	public override bool IsBusyByEntryPoint(int entryPointIndex)
	{
		if (simultaneousUse)
		{
			return (((1 << entryPointIndex & used) == 0) ? false : true);
		}
		else
		{
			// In single-user mode, any user blocks every entry point.
			return (used == 0) ? false : true;
		}
	}

	#region MonoBehaviour functions

	protected override void Awake()
	{
		base.Awake();
		used = 0;
	}

	#endregion MonoBehaviour functions

	public void Finish(int useFlag)
	{
		used &= ~useFlag;
	}

	protected override DecopartsManager.Param IsUsable(Character chara)
	{
		// In single-user mode, a stand that is already in use turns everyone away.
		if (!simultaneousUse && used != 0)
		{
			return null;
		}

		Vector3 charaPoint = chara.transform.localPosition - transform.localPosition;

		// singPoints, singTimes and singStartTimings are read at index i, so each must be at least
		// as long as entryPoints.
		for (int i = 0; i < entryPoints.Length; ++i)
		{
			Vector3 entryPoint = RevisionTurn(entryPoints[i]);

			int useBit = 1 << i;
			if ((useBit & used) != 0)
			{
				continue;
			}

			if ((entryPoint - charaPoint).sqrMagnitude > ENTRY_DISTANCE_LIMIT_SQR)
			{
				continue;
			}

			// The bit is set before building the parameters, so later calls skip this position.
			used |= useBit;

			RoutineParam param = new RoutineParam();

			param.actionStartTiming = singStartTimings[i];
			// actionTime and singTime both take the same per-position value from singTimes.
			param.actionTime = singTimes[i];
			param.singTime = singTimes[i];

			param.actionPoint = RevisionTurn(singPoints[i]);
			param.entryPoint = entryPoint;

			param.useFlag = useBit;

			param.minSingTime = minSingTime;
			param.maxSingTime = maxSingTime;

			return CreateParam(changeState, param);
		}

		return null;
	}
}
