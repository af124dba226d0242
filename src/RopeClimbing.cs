/*
 * Runs a rope climbing decoration in which each action point is a slot tracked by one bit of
 * m_UseMask. IsUsable takes the first free slot whose entry point is near the character, sets its
 * bit and returns a RoutineParam with points passed through TransformPoint; Finish clears those
 * bits. When simultaneousUse is off, any set bit makes the whole part busy. When it is on, each
 * slot is busy on its own and the part is full only when every bit is set.
 */
using UnityEngine;

public class RopeClimbing : DecopartsManager {
	[System.Serializable]
	public class RoutineParam
	{
		public int								useFlag = 0;
        public Vector3                            entryPoint;
		public Vector3[]						toActionPoints;
        public Vector3							actionPoint;
		public Vector3							startSlidePoint;

		public Vector3							exitPoint;
		public CLIMBING_DIRECTION				direction;
	}

	public enum CLIMBING_DIRECTION
	{
		LEFT = 0,
		RIGHT,
	}

	[System.Serializable]
	public class ActionPointParam
	{
		public Vector3	EntryPoint;
		public Vector3[]				ToActionPoints{ get { return m_toActionPoints; } }
		public Vector3				ActionPoint { get { return m_actionPoint; } }
		public CLIMBING_DIRECTION	Direction { get { return m_direction; } }

		[SerializeField]
		private Vector3[]			m_toActionPoints;
		[SerializeField]
		private Vector3				m_actionPoint;
		[SerializeField]
		private CLIMBING_DIRECTION	m_direction;
	}

	[SerializeField]
	private bool				simultaneousUse;
	[SerializeField]
	private ActionPointParam[]	m_actionPointParam;
	[SerializeField]
	private Vector3				m_ExitPoint;

	private Vector3[]           entryPointsArray;

	/// <summary>
	/// Bit i set means action point i is in use; for example 0b101 means points 0 and 2 are taken.
	/// </summary>
	private int					m_UseMask;

	public Vector3[] EntryPointsArray
	{
		get
		{
			// Built once on first access and then reused, so it reflects m_actionPointParam as it
			// was at that moment.
			if(this.entryPointsArray == null)
			{
				int cnt = this.m_actionPointParam.Length;
				this.entryPointsArray = new Vector3[cnt];
				for(int i=0; i<cnt; ++i) this.entryPointsArray[i] = this.m_actionPointParam[i].EntryPoint;
			}
			return this.entryPointsArray;
		}
	}

	public override Vector3[] GetEntryPoints()
	{
		return RevisionTurn(EntryPointsArray);
	}

	public override bool IsBusy()
	{
		return (m_UseMask != 0);
	}
	public override bool IsAllBusy()
	{
        // With three action points the full mask is (1 << 3) - 1 = 7, meaning all three bits are
        // set.
        return (!simultaneousUse && m_UseMask != 0) || (simultaneousUse && m_UseMask == ((1 << m_actionPointParam.Length) - 1));
	}

	public override bool IsPlayingAnimation()
	{
		return simultaneousUse ? IsAllBusy() : IsBusy();
	}

	public override bool IsBusyByEntryPoint(int entryPointIndex)
	{
		if(simultaneousUse)
		{
			return ((1 << entryPointIndex) & m_UseMask) != 0;
		}

		return (m_UseMask != 0);
	}

	protected override void Awake()
	{
		base.Awake();
		this.m_UseMask = 0;
	}

	public void OnDecopartsMoving()
	{
	}

	/// <summary>
	/// useFlag is the bit given out in RoutineParam; clearing it frees that slot, and passing
	/// several bits frees them all.
	/// </summary>
	public void Finish(int useFlag)
	{
		m_UseMask &= ~useFlag;
	}

	protected override Param IsUsable(Character chara)
	{
		if(!simultaneousUse && m_UseMask != 0)
		{
			return null;
		}

		Vector3 deltaPos = chara.transform.localPosition - this.transform.localPosition;

		for(int i=0; i<m_actionPointParam.Length; ++i)
		{
			// The range test uses the turned entry point against the local offset, while the param
			// below carries points through TransformPoint.
			Vector3 entryPoint = RevisionTurn(m_actionPointParam[i].EntryPoint);
			int useFlag = 1 << i;

			if((useFlag & m_UseMask) != 0) // 既に誰か使ってる
			{
                continue;
			}

			if((entryPoint - deltaPos).sqrMagnitude > ENTRY_DISTANCE_LIMIT_SQR)
			{
                continue;
			}

			/*******使えるので使うぞ******/
			m_UseMask |= useFlag;

			RopeClimbing.RoutineParam param = new RopeClimbing.RoutineParam()
			{
				useFlag = useFlag,
				entryPoint = TransformPoint(m_actionPointParam[i].EntryPoint),
				toActionPoints = TransformPoint(m_actionPointParam[i].ToActionPoints),
				actionPoint = TransformPoint(m_actionPointParam[i].ActionPoint),
				exitPoint = TransformPoint(m_ExitPoint),
				direction = m_actionPointParam[i].Direction,
			};

			return CreateParam(this.nextCharacterState, param);
		}

        return null;
	}

	public SoundManager.SE m_actionSE;

    [SerializeField]
    private CharacterState nextCharacterState = CharacterState.Decoparts_RopeClimbing;
}
