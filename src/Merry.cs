/*
 * Seats characters on a merry-go-round. IsUsable claims the first free entry point near the
 * character and hands it a RoutineParam, sits holds one bit per claimed seat, and Finish releases
 * seats, stopping the sprite animation and BGM once the last one leaves. PlayMerryAnimation and
 * RequestPlayBGM let callers start them.
 */
using UnityEngine;

public class Merry : DecopartsManager
{
	/// <summary>
	/// Data handed to the rider through CreateParam; useMask is the bit the rider later passes to
	/// Finish.
	/// </summary>
	public class RoutineParam
	{
		public Vector3 entryPoint;
		public Vector3 sitPoint;

		public int     useMask;
		public float   minActionTime;
		public float   maxActionTime;
		public int     sleepPro;
		public string  animName;
	}

	[SerializeField]
	private Vector3[]       entryPoints;

	[SerializeField]
	private Vector3[]       sitPoints;

	// 使用済みフラグ
	private int             sits;

	// メリーゴーランドのアニメーション
	[SerializeField]
	private exSpriteAnimation    merryAnimation;
	[SerializeField]
	private string			  animationName;

	[SerializeField]
	private CharacterState changeState       = CharacterState.Decoparts_Merry;
	[SerializeField]
	private float          sideSitTime       = 0.8f;
	[SerializeField]
	private float          sideSitStartTiming = 0.7f;
	[SerializeField]
	private float          minSitTime        = 5f;
	[SerializeField]
	private float          maxSitTime        = 10f;
	[SerializeField]
	private int            sleepPro          = 50;

	[SerializeField]
	private bool           isPlayingBGM      = true;


	public override Vector3[] GetEntryPoints()
	{
		return RevisionTurn(entryPoints);
	}

	public override bool IsBusy()
	{
		return (sits == 0) ? false : true;
	}

	public override bool IsAllBusy()
	{
		// One bit per sit point, so 4 points give 0b1111 = 15.
		int mask = (1 << sitPoints.Length) - 1;
		return ((sits & mask) == mask);
	}

	public override bool IsBusyByEntryPoint(int entryPointIndex)
	{
		return (((sits & (1 << entryPointIndex)) == 0) ? false : true);
	}
	
	public override bool IsPlayingAnimation()
	{
		return IsAllBusy();
	}

	#region MonoBehaviour functions

	protected override void Awake()
	{
		base.Awake();
		sits = 0;
	}

	#endregion MonoBehaviour functions

	public void Finish(int useMask)
	{
		sits &= ~useMask;

		// The last rider leaving stops the ride and its music.
		if (sits == 0)
		{
			StopMerryAnimation();
			StopBGM();
		}
	}

	protected override DecopartsManager.Param IsUsable(Character chara)
	{
		Vector3 charaPoint = chara.transform.localPosition - transform.localPosition;

		// Seat i uses entryPoints[i] and sitPoints[i], so sitPoints must be at least as long; the
		// first free seat within ENTRY_DISTANCE_LIMIT_SQR is taken.
		for (int i = 0; i < entryPoints.Length; i++)
		{
			Vector3 entryPoint = RevisionTurn(entryPoints[i]);

			int mask = 1 << i; // 0001 0010 0100 1000

			if ((sits & mask) != 0)
			{
				continue;
			}

			if ((entryPoint - charaPoint).sqrMagnitude > ENTRY_DISTANCE_LIMIT_SQR)
			{
				continue;
			}

			RoutineParam param = new RoutineParam();
			param.entryPoint = entryPoint;
			param.sitPoint = RevisionTurn(sitPoints[i]);
			param.useMask = mask;
			param.minActionTime = minSitTime;
			param.maxActionTime = maxSitTime;
			param.sleepPro = sleepPro;
			param.animName = animationName;
			// The seat is claimed before the character reaches it, so others skip it.
			sits |= param.useMask;

			return CreateParam(changeState, param);
		}

		return null;
	}

	public void PlayMerryAnimation(string animName)
	{
		// Skips the call when that animation is already playing, so a later rider does not restart
		// it.
		if (!merryAnimation.IsPlaying(animName))
		{
			merryAnimation.Play(animName);
		}
	}

	public void StopMerryAnimation()
	{
		merryAnimation.Stop();
	}

	public void RequestPlayBGM()
	{
		// BGM starts only when isPlayingBGM is enabled.
		if (isPlayingBGM) PlayBGM(true);
	}
}
