/*
 * Tracks which entry slots of a kite decoration are taken, using the sits bitmask, and gives each
 * nearby character a RoutineParam for a free slot. IsUsable sets bit i of sits for entry i, the
 * busy queries read that mask, and Finish clears the bits named by the RoutineParam's useMask when
 * the character is done. The three Play methods switch between the static object and the kite
 * Animation clips named from ANIM_PREFIX.
 */
using UnityEngine;

public class Kite : DecopartsManager
{
	public enum KiteType
	{
		DEFAULT,
	}


	[SerializeField]
	Vector3[] entryPoints;
	[SerializeField]
	Vector3[] actionPoints;

	[SerializeField]
	CharacterState changeState = CharacterState.Decoparts_Kite;
	[SerializeField]
	float sideSitTime = 0.8f;
	[SerializeField]
	float sideSitStartTiming = 0.7f;
	[SerializeField]
	float minSitTime = 5.0f;
	[SerializeField]
	float maxSitTime = 10.0f;
	[SerializeField]
	int sleepPro = 50;

	/// <summary>
	/// One bit per entry index; bit i set means entry i is taken.
	/// </summary>
	int sits;

	[SerializeField]
	string ANIM_PREFIX = string.Empty;

	[SerializeField]
	GameObject stableObject;
	[SerializeField]
	Animation kiteAnimation;
	[SerializeField]
	KiteType currentBowlType;

	public class RoutineParam
	{
		public Vector3 entryPoint;
		public Vector3 actionPoint;
		public int useMask;
		public float minActionTime;
		public float maxActionTime;
		public int sleepPro;
		public KiteType bowlType;
	}

	public override Vector3[] GetEntryPoints()
	{

		return RevisionTurn(entryPoints);
	}

	public override bool IsBusy()
	{
		return sits != 0 ? true : false;
	}

	public override bool IsAllBusy()
	{
		// Example: two action points give (1<<2)-1 = 3, so every slot counts as busy only when
		// bits 0 and 1 are both set.
		int f = (1 << actionPoints.Length) - 1;
		return (sits & f) == f ? true : false;
	}

	public override bool IsBusyByEntryPoint(int entryPointIndex)
	{
		return (sits & (1 << entryPointIndex)) == 0 ? false : true;
	}

	public override bool IsPlayingAnimation()
	{
		return IsAllBusy();
	}

	public void PlayAppearAnimation()
	{
		// Does nothing unless both objects are assigned and a prefix is set. Clip names are the
		// prefix plus "_Appear", "_Disappear" or "_Flying".
		if (stableObject == null || kiteAnimation == null || ANIM_PREFIX == string.Empty) return;
		stableObject.SetActive(false);
		kiteAnimation.Stop();
		kiteAnimation.Play(ANIM_PREFIX + "_Appear");
	}

	public void PlayDisappearAnimation()
	{
		if (stableObject == null || kiteAnimation == null || ANIM_PREFIX == string.Empty) return;
		kiteAnimation.Stop();
		kiteAnimation.Play(ANIM_PREFIX + "_Disappear");
		// stableObject is shown only after the disappear clip has started, the reverse of
		// PlayAppearAnimation.
		stableObject.SetActive(true);
	}

	public void PlayFlyingAnimation()
	{
		if (stableObject == null || kiteAnimation == null || ANIM_PREFIX == string.Empty) return;
		kiteAnimation.Stop();
		kiteAnimation.Play(ANIM_PREFIX + "_Flying");
	}


	// Use this for initialization
	protected override void Awake()
	{
		base.Awake();
		sits = 0;
	}

	public void Finish(int useMask)
	{
		// Clears only the bits passed in, so other characters' claims stay set. Pass the useMask
		// from the RoutineParam.
		sits &= ~useMask;
	}

	protected override Param IsUsable(Character chara)
	{
		Vector3 charaPos = chara.transform.localPosition - transform.localPosition;

		for (int i=0; i<entryPoints.Length; ++i)
		{
			Vector3 entryPoint = RevisionTurn(entryPoints[i]);
			int useMask = 1 << i;

			if ((sits & useMask) != 0)
			{
				continue;
			}

			if ((entryPoint - charaPos).sqrMagnitude > ENTRY_DISTANCE_LIMIT_SQR)
			{
				continue;
			}

			var routineParam = new RoutineParam();
			routineParam.entryPoint = entryPoint;
			routineParam.actionPoint = RevisionTurn(actionPoints[i]);
			routineParam.useMask = useMask;
			routineParam.minActionTime = minSitTime;
			routineParam.maxActionTime = maxSitTime;
			routineParam.sleepPro = sleepPro;
			routineParam.bowlType = currentBowlType;

			// The slot is claimed before the method returns, so the next caller skips it. The
			// first free entry in range wins, and null means no entry qualified.
			sits |= routineParam.useMask;

			return CreateParam(changeState, routineParam);
		}

		return null;
	}
}
