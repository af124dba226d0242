using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Whack-a-mole on the farm: a cat that comes to the entry point starts a game (RequestStartGame).
/// For gameTime the moles (FarmSmallMole, and now and then a FarmBigMole, child objects) pop up;
/// the cat runs along the path nodes (TransNode) to them and stomps them. Each mole knocked out
/// scores a point; when the time is up the cat walks back (CompleteGame) and, after a moment,
/// reacts to the score. Points are in the field's own space.
/// </summary>
public class FarmWhackAMole : DecopartsManager
{
	public class RoutineParam
	{
		public Vector3 entryPoint;
		public List<TransNode> pathNodes;
	}

	private enum State
	{
		IDLE,
		READY,
		PLAYING,
		RESULT,
	}

	[SerializeField] private Vector3 entryPoint;
	/// <summary>The path the cat runs on; node 0 is where it starts and ends.</summary>
	[SerializeField] private List<TransNode> nodes = new List<TransNode>();
	[SerializeField] private float gameTime = 20f;
	[SerializeField] private float minAppearInterval = 0.5f;
	[SerializeField] private float maxAppearInterval = 1.5f;
	[SerializeField] private float minAppearTime = 1.5f;
	[SerializeField] private float maxAppearTime = 3f;
	/// <summary>Chance in percent that a big mole comes up instead, when it is free.</summary>
	[SerializeField] private int bigMolePersent = 10;
	[SerializeField] private float moveSpeed = 1f;
	[SerializeField] private int tumbleProb = 5;
	[SerializeField] private float scoreWaitTime = 1f;

	private FarmSmallMole[] smallMoles = new FarmSmallMole[0];
	private FarmBigMole[] bigMoles = new FarmBigMole[0];
	private State m_State = State.IDLE;
	private float m_Timer;
	private float m_AppearTimer;
	private int m_Score;
	private bool m_Using;

	public override Vector3[] GetEntryPoints()
	{
		return RevisionTurn(new Vector3[] { entryPoint });
	}

	public override bool IsBusy()
	{
		return m_Using;
	}

	public override bool IsAllBusy()
	{
		return IsBusy();
	}

	public override bool IsBusyByEntryPoint(int entryPointIndex)
	{
		return IsBusy();
	}

	public override bool IsPlayingAnimation()
	{
		return m_State == State.PLAYING;
	}

	protected override void Awake()
	{
		base.Awake();
		smallMoles = GetComponentsInChildren<FarmSmallMole>(true);
		bigMoles = GetComponentsInChildren<FarmBigMole>(true);
	}

	void Start()
	{
		int id = 0;
		foreach (FarmSmallMole mole in smallMoles)
		{
			mole.Initialize(id++, this, _OnMoleExit);
		}
		foreach (FarmBigMole mole in bigMoles)
		{
			mole.Initialize(id++, this, _OnMoleExit);
		}
	}

	protected override Param IsUsable(Character chara)
	{
		if (m_Using)
		{
			return null;
		}
		Vector3 charaPos = chara.transform.localPosition - transform.localPosition;
		if ((RevisionTurn(entryPoint) - charaPos).sqrMagnitude > ENTRY_DISTANCE_LIMIT_SQR)
		{
			return null;
		}
		m_Using = true;
		RoutineParam param = new RoutineParam();
		param.entryPoint = RevisionTurn(entryPoint);
		param.pathNodes = nodes;
		return CreateParam(CharacterState.Decoparts_FarmWhackAMole, param);
	}

	public List<TransNode> GetNodeList()
	{
		return nodes;
	}

	public float GetMoveSpeed()
	{
		return moveSpeed;
	}

	public int GetTumbleProb()
	{
		return tumbleProb;
	}

	public void RequestStartGame()
	{
		if (m_State == State.IDLE)
		{
			m_State = State.READY;
		}
	}

	public bool IsGamePlaying()
	{
		return m_State == State.PLAYING;
	}

	/// <summary>The small moles that are up now.</summary>
	public List<FarmMoleBase> GetMoles()
	{
		List<FarmMoleBase> moles = new List<FarmMoleBase>();
		foreach (FarmSmallMole mole in smallMoles)
		{
			if (mole.IsAppear())
			{
				moles.Add(mole);
			}
		}
		return moles;
	}

	public List<FarmBigMole> GetBigMoles()
	{
		return new List<FarmBigMole>(System.Array.FindAll(bigMoles, m => m.IsAppear()));
	}

	/// <summary>The cat is back at the start: the score is shown after a moment.</summary>
	public void CompleteGame()
	{
		m_State = State.RESULT;
		m_Timer = scoreWaitTime;
	}

	public bool IsWaitScore()
	{
		return m_State == State.RESULT && m_Timer > 0f;
	}

	public int GetScore()
	{
		return m_Score;
	}

	public void Finish()
	{
		m_Using = false;
		_ResetMoles();
		m_State = State.IDLE;
	}

	protected override void Update()
	{
		base.Update();
		float dt = Time.deltaTime;
		switch (m_State)
		{
		case State.READY:
			m_Score = 0;
			m_Timer = gameTime;
			m_AppearTimer = 0f;
			m_State = State.PLAYING;
			break;
		case State.PLAYING:
			m_Timer -= dt;
			if (m_Timer <= 0f)
			{
				// Time is up: the moles go down and the cat walks back (CompleteGame).
				foreach (FarmSmallMole mole in smallMoles)
				{
					mole.Disappear();
				}
				foreach (FarmBigMole mole in bigMoles)
				{
					mole.Disappear();
				}
				m_State = State.IDLE;
				break;
			}
			m_AppearTimer -= dt;
			if (m_AppearTimer <= 0f)
			{
				m_AppearTimer = Random.Range(minAppearInterval, maxAppearInterval);
				_AppearMole();
			}
			break;
		case State.RESULT:
			m_Timer -= dt;
			break;
		}
	}

	protected override void OnChangePosition()
	{
		_ResetMoles();
	}

	protected override void OnChangeTurn()
	{
		_ResetMoles();
	}

	void _AppearMole()
	{
		float time = Random.Range(minAppearTime, maxAppearTime);
		FarmBigMole[] freeBig = System.Array.FindAll(bigMoles, m => !m.IsAppear());
		if (freeBig.Length > 0 && Random.Range(0, 100) < bigMolePersent)
		{
			freeBig[Random.Range(0, freeBig.Length)].Appear(time);
			return;
		}
		FarmSmallMole[] free = System.Array.FindAll(smallMoles, m => !m.IsAppear());
		if (free.Length > 0)
		{
			free[Random.Range(0, free.Length)].Appear(time);
		}
	}

	void _OnMoleExit(FarmMoleBase mole, bool isDie)
	{
		if (isDie && m_State == State.PLAYING)
		{
			m_Score++;
		}
	}

	void _ResetMoles()
	{
		foreach (FarmSmallMole mole in smallMoles)
		{
			mole.Reset();
		}
		foreach (FarmBigMole mole in bigMoles)
		{
			mole.Reset();
		}
	}
}
