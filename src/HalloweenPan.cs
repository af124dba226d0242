/*
 * Pan decoration with one or more entry points, tracked as bits in used. IsUsable gives the
 * character the first free entry point within reach, sets its bit and passes that bit in
 * RoutineParam.useFlag; Finish clears those bits and shows the rod again. simultaneousUse decides
 * whether one user makes the whole pan busy or each entry point is claimed separately.
 */
using UnityEngine;

public class HalloweenPan : DecopartsManager
{
	[SerializeField]
	private bool simultaneousUse;

	[SerializeField]
	public Vector3[] entryPoints;

	[SerializeField]
	public Vector3[] landingPoints;

	[SerializeField]
	public Vector3[] sitPoints;

	/// <summary>
	/// Bit i is set while entry point i is taken; zero means unused.
	/// </summary>
	private int used;

	[SerializeField]
	public GameObject m_Rod;

	[SerializeField]
	public GameObject m_WoodBox;

	[SerializeField]
	private ParticleSystem[] dustParticle;

	[SerializeField]
	private float minActionTime = 5f;

	[SerializeField]
	private float maxActionTime = 10f;

	public class RoutineParam
	{
		public Vector3 entryPoint;
		public Vector3 LandingPoint;
		public Vector3 actionPoint;

		public int useFlag;

		public float minActionTime;
		public float maxActionTime;
	}

	[SerializeField]
	private CharacterState changeState = CharacterState.Decoparts_HalloweenPan;

	public override Vector3 [] GetEntryPoints()
	{
		return RevisionTurn(entryPoints);
	}

	public override bool IsBusy()
	{
		return (used != 0);
	}

	public override bool IsAllBusy()
	{
		// With simultaneousUse, all busy means every bit is set: three entry points give (1 << 3)
		// - 1 = 7, binary 111.
		return ((!simultaneousUse && (used != 0)) ||
			   (simultaneousUse && (used == ((1 << entryPoints.Length) - 1))));
	}

	public override bool IsPlayingAnimation()
	{
		return (!simultaneousUse ? IsBusy(): IsAllBusy());
	}

	public override bool IsBusyByEntryPoint(int entryPointIndex)
	{
		if (simultaneousUse)
		{
			return (((1 << entryPointIndex) & used) != 0);
		}

        return (used != 0);
	}

	protected override void Awake()
	{
		base.Awake();

		//	初期化。
		used = 0;
	}

	public void Finish(int useFlag)
	{
		// Clears only the bits given, so another user's entry point stays claimed.
		used &= ~useFlag;

		//	棒をもう一度表示
		SetActiveRod(true);
	}

	protected override Param IsUsable(Character chara)
	{
		// Without simultaneousUse, any set bit blocks a new user, even one standing near a free
		// entry point.
		if (!simultaneousUse && (used != 0))
		{
			//	誰かが使用中。
			return null;
		}

		//	キャラとギミックの距離。
		Vector3 localVect = chara.transform.localPosition - transform.localPosition;

		for (int i = 0; i < entryPoints.Length; ++i)
		{
			Vector3 entryPoint = RevisionTurn(entryPoints[i]);
			int useFlag = (1 << i);
			if ((used & useFlag) != 0)
			{
				//	誰かが使用中。
				continue;
			}

			if ((entryPoint - localVect).sqrMagnitude > ENTRY_DISTANCE_LIMIT_SQR)
			{
				//	入口がキャラから遠すぎる。
				continue;
			}

			used |= useFlag;
			RoutineParam routineParam = new RoutineParam();
			routineParam.entryPoint = RevisionTurn(entryPoints[i]);
			// landingPoints and sitPoints are read with the same index, so each needs at least as
			// many entries as entryPoints.
			routineParam.LandingPoint = RevisionTurn(landingPoints[i]);
			routineParam.actionPoint = RevisionTurn(sitPoints[i]);
			routineParam.useFlag = useFlag;
			routineParam.minActionTime = minActionTime;
			routineParam.maxActionTime = maxActionTime;

			return CreateParam(changeState, routineParam);
		}

		return null;
	}

	/// <summary>
	/// 棒の表示を切り替える。
	/// </summary>
	/// <param name="flag"></param>
	public void SetActiveRod(bool flag)
	{
		m_Rod.SetActive(flag);
	}

	/// <summary>
	/// 木箱の表示を切り替える。
	/// </summary>
	/// <param name="flag"></param>
	public void SetActiveBox(bool flag)
	{
		m_WoodBox.SetActive(flag);
	}
}
