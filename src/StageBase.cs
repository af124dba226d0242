using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// What the stages (Stage, FunassyiStage, Halloween15Stage, PKidsStage, IceStage,
/// ThemeParkParadeStage) share: cats that come to an entry point become performers, who queue at
/// the wait points, or visitors, who take the seats in front. Once enough performers wait for one
/// of the stage's performances, the stage hands it to them (StartPerformance): they go on, stand
/// by, and perform together while the visitors cheer. A performer that leaves mid-show spoils it
/// for everyone (NotifyLeave). If visitors stay to the end, the performers may be called back for
/// an encore. Each stage says, through the hooks below, which states its performers and visitors
/// run and what its performances are.
/// Points are in the stage's own space; the getters return them in map space.
/// </summary>
public abstract class StageBase : DecopartsManager
{
	public enum VisitorAction
	{
		None,
		Glad,
		AngryOrHeartBroken,
	}

	/// <summary>The steps of a performer in a performance.</summary>
	[System.Serializable]
	public class PerformerAction
	{
		public CharaAnime anime = CharaAnime.Wait;
		/// <summary>Faces away from the visitors' side.</summary>
		public bool left;
		public int loopCount = 1;
	}

	[System.Serializable]
	public class Performance
	{
		/// <summary>Where each performer stands; its length is how many perform.</summary>
		public Vector3[] startPoint = new Vector3[0];
		/// <summary>How many times the loop actions are played between the first and last ones.</summary>
		public int loopCount = 1;
		public List<PerformerAction> firstActions = new List<PerformerAction>();
		public List<PerformerAction> loopActions = new List<PerformerAction>();
		public List<PerformerAction> lastActions = new List<PerformerAction>();
		public List<PerformerAction> singerFirstActions = new List<PerformerAction>();
		public List<PerformerAction> singerLoopActions = new List<PerformerAction>();
		public List<PerformerAction> singerLastActions = new List<PerformerAction>();
	}

	public class RoutineParam
	{
		/// <summary>The entry point the cat came to, in map space.</summary>
		public Vector3 entryPoint;
	}

	public class Performer
	{
		/// <summary>The performer's place: its wait point and, in a show, its start point.</summary>
		public int index;
		public Character chara;
		public CharacterState_DecopartsBase state;
	}

	public class Visitor
	{
		/// <summary>The visitor's seat.</summary>
		public int index;
		public Character chara;
		public CharacterState_DecopartsBase state;
	}

	/// <summary>The performer states' flags (the same numbers in every performer state).</summary>
	protected const int WAIT = 1 << 0;
	protected const int START_PERFORMANCE = 1 << 1;
	protected const int STAND_BY = 1 << 2;
	protected const int NOW_PERFORMANCE = 1 << 3;
	protected const int END_PERFORMANCE = 1 << 4;
	protected const int MOVE = 1 << 5;

	private const int PERFORMER_PERSENT = 40;
	private const int ENCORE_PERSENT = 50;
	private const float CHEER_INTERVAL = 1.0f;

	[SerializeField] public Vector3[] entryPoints = new Vector3[0];
	[SerializeField] public Vector3[] perfomerWaitPoints = new Vector3[0];
	[SerializeField] public Vector3[] visitorPoints = new Vector3[0];
	[SerializeField] public Vector3 visitorCenter;
	/// <summary>What the visitors look at.</summary>
	[SerializeField] public Vector3 lookPoint;
	[SerializeField] public Vector3[] perfomerRepeatRoute = new Vector3[0];
	/// <summary>Where each performer goes after the show.</summary>
	[SerializeField] public Vector3[] perfomerLastPoint = new Vector3[0];
	[SerializeField] public float minVisitorActionInterval = 2.0f;
	[SerializeField] public float maxVisitorActionInterval = 5.0f;
	[SerializeField] protected SoundManager.SE cheerSE = SoundManager.SE.NONE;
	[SerializeField] protected GameObject[] lights = new GameObject[0];
	/// <summary>One per performer place.</summary>
	[SerializeField] protected GameObject[] micstands = new GameObject[0];

	/// <summary>Set when a show starts (visitors cheer the performers on), cleared by the performers at their places.</summary>
	public bool EntryPerformer { get; set; }

	/// <summary>True while a performer performs.</summary>
	public bool NowPerformance
	{
		get { return m_ShowPerformers.Exists(p => (PerformerStateOf(p) & NOW_PERFORMANCE) != 0); }
	}

	private List<Performer> m_Performers = new List<Performer>();
	private List<Visitor> m_Visitors = new List<Visitor>();
	private List<Performer> m_ShowPerformers = new List<Performer>();
	private int m_SingerIndex;
	private bool m_Abort;
	private bool m_EncoreDecided;
	private float m_CheerTimer;

	#region what each stage tells

	/// <summary>The state a performer (the first) or a visitor (the second) runs.</summary>
	protected abstract CharacterState PerformerCharacterState { get; }
	protected abstract CharacterState VisitorCharacterState { get; }

	protected abstract int GetPerformanceCount();
	/// <summary>How many perform in this performance.</summary>
	protected abstract int GetPerformerCount(int performance);
	protected abstract void StartPerformance(Performer performer, int performance);
	/// <summary>The performer state's flags (WAIT, STAND_BY, ...).</summary>
	protected abstract int PerformerStateOf(Performer performer);
	protected abstract bool IsPerformerAborted(Performer performer);
	protected abstract void NotifyLeave(Performer performer, CharacterState_DecopartsBase leaver);
	protected abstract void Encore(Performer performer);
	protected abstract void VisitorActionTo(Visitor visitor, VisitorAction action, long period);

	#endregion

	#region DecopartsManager

	public override Vector3[] GetEntryPoints()
	{
		return RevisionTurn(entryPoints);
	}

	public override bool IsBusy()
	{
		return m_ShowPerformers.Count > 0;
	}

	public override bool IsAllBusy()
	{
		return !_HasPerformerPlace() && !_HasVisitorSeat();
	}

	public override bool IsBusyByEntryPoint(int entryPointIndex)
	{
		return IsAllBusy();
	}

	public override bool IsPlayingAnimation()
	{
		return NowPerformance;
	}

	protected override Param IsUsable(Character chara)
	{
		if (IsAllBusy())
		{
			return null;
		}
		Vector3 charaPos = chara.transform.localPosition - transform.localPosition;
		foreach (Vector3 entryPoint in entryPoints)
		{
			if ((RevisionTurn(entryPoint) - charaPos).sqrMagnitude > ENTRY_DISTANCE_LIMIT_SQR)
			{
				continue;
			}
			RoutineParam param = new RoutineParam();
			param.entryPoint = TransformPoint(entryPoint);
			bool performer = _HasPerformerPlace() && (!_HasVisitorSeat() || Random.Range(0, 100) < PERFORMER_PERSENT);
			return CreateParam(performer ? PerformerCharacterState : VisitorCharacterState, param);
		}
		return null;
	}

	protected override void Update()
	{
		base.Update();
		m_CheerTimer -= Time.deltaTime;
		if (m_ShowPerformers.Count == 0)
		{
			// A spoilt show is over once its performers have gone.
			m_Abort = false;
			_TryStartShow();
			return;
		}
		// The show is over when none of its performers is still on the way or on the stage.
		const int IN_SHOW = START_PERFORMANCE | STAND_BY | NOW_PERFORMANCE;
		if (!m_EncoreDecided && m_ShowPerformers.Exists(p => (PerformerStateOf(p) & END_PERFORMANCE) != 0))
		{
			m_EncoreDecided = true;
			if (!m_Abort && GetVisitors() > 0 && Random.Range(0, 100) < ENCORE_PERSENT)
			{
				m_ShowPerformers.ForEach(Encore);
			}
		}
		if (!m_ShowPerformers.Exists(p => (PerformerStateOf(p) & IN_SHOW) != 0))
		{
			m_ShowPerformers.Clear();
			EntryPerformer = false;
		}
	}

	#endregion

	#region performers

	public Performer AssignPerformer(Character chara, CharacterState_DecopartsBase state)
	{
		int index = _FreeIndex(m_Performers.ConvertAll(p => p.index), perfomerWaitPoints.Length);
		if (index < 0)
		{
			return null;
		}
		Performer performer = new Performer();
		performer.index = index;
		performer.chara = chara;
		performer.state = state;
		m_Performers.Add(performer);
		return performer;
	}

	public void ReleasePerformer(Performer performer)
	{
		m_Performers.Remove(performer);
		m_ShowPerformers.Remove(performer);
	}

	/// <summary>The performers of the show now on, else all that wait.</summary>
	public List<Performer> GetPerformers()
	{
		return new List<Performer>(m_ShowPerformers.Count > 0 ? m_ShowPerformers : m_Performers);
	}

	/// <summary>True when a show is on without this performer: there is no room for it.</summary>
	public bool FullPerformer(Performer performer)
	{
		return m_ShowPerformers.Count > 0 && !m_ShowPerformers.Contains(performer);
	}

	public bool IsAllStandby()
	{
		const int READY = STAND_BY | NOW_PERFORMANCE | END_PERFORMANCE;
		return m_ShowPerformers.TrueForAll(p => (PerformerStateOf(p) & READY) != 0);
	}

	public bool IsSinger(Performer performer)
	{
		return performer.index == m_SingerIndex;
	}

	/// <summary>A performer left the show: the others and the visitors take it badly.</summary>
	public void NotifyLeave(CharacterState_DecopartsBase leaver)
	{
		m_Abort = true;
		foreach (Performer performer in m_ShowPerformers)
		{
			if (performer.state != leaver)
			{
				NotifyLeave(performer, leaver);
			}
		}
		foreach (Visitor visitor in m_Visitors)
		{
			VisitorActionTo(visitor, VisitorAction.AngryOrHeartBroken, -1);
		}
	}

	public bool IsPerformerAbort()
	{
		return m_Abort || m_ShowPerformers.Exists(IsPerformerAborted);
	}

	public Vector3 GetPerformerWaitPoint(Performer performer)
	{
		return TransformPoint(perfomerWaitPoints[performer.index]);
	}

	#endregion

	#region visitors

	public Visitor AssignVisitor(Character chara, CharacterState_DecopartsBase state)
	{
		int index = _FreeIndex(m_Visitors.ConvertAll(v => v.index), visitorPoints.Length);
		if (index < 0)
		{
			return null;
		}
		Visitor visitor = new Visitor();
		visitor.index = index;
		visitor.chara = chara;
		visitor.state = state;
		m_Visitors.Add(visitor);
		return visitor;
	}

	public void ReleaseVisitor(Visitor visitor)
	{
		m_Visitors.Remove(visitor);
	}

	public int GetVisitors()
	{
		return m_Visitors.Count;
	}

	public bool ExistVisitor()
	{
		return m_Visitors.Count > 0;
	}

	public Vector3 GetVisitorPosition(Visitor visitor)
	{
		return TransformPoint(visitorPoints[visitor.index]);
	}

	public Vector3 GetVisitorCenter()
	{
		return TransformPoint(visitorCenter);
	}

	public Vector3 GetLookPoint()
	{
		return TransformPoint(lookPoint);
	}

	#endregion

	#region show

	public void PlayStageBGM()
	{
		PlayBGM(true);
	}

	public void StopStageBGM()
	{
		StopBGM();
	}

	/// <summary>The visitors' cheer, at most once a second however many cheer.</summary>
	public void PlayCheerSE()
	{
		if (m_CheerTimer > 0f || cheerSE == SoundManager.SE.NONE || SoundManager.GetInstance() == null)
		{
			return;
		}
		m_CheerTimer = CHEER_INTERVAL;
		SoundManager.GetInstance().Play(cheerSE, SoundManager.ObjectManagerToSubIndex(objManager));
	}

	public void SetLight(bool on)
	{
		foreach (GameObject light in lights)
		{
			if (light != null)
			{
				light.SetActive(on);
			}
		}
	}

	public GameObject SetActiveMicstand(Performer performer)
	{
		if (performer.index >= micstands.Length || micstands[performer.index] == null)
		{
			return null;
		}
		micstands[performer.index].SetActive(true);
		return micstands[performer.index];
	}

	public void SetInactiveMicstand(GameObject micstand)
	{
		micstand.SetActive(false);
	}

	#endregion

	/// <summary>
	/// Starts the largest performance that the waiting performers fill; they take its places in
	/// the order they came, and one of them sings.
	/// </summary>
	void _TryStartShow()
	{
		List<Performer> waiting = m_Performers.FindAll(p => (PerformerStateOf(p) & (WAIT | MOVE)) != 0);
		int best = -1;
		for (int i = 0; i < GetPerformanceCount(); i++)
		{
			int count = GetPerformerCount(i);
			if (count > 0 && count <= waiting.Count && (best < 0 || count > GetPerformerCount(best)))
			{
				best = i;
			}
		}
		if (best < 0)
		{
			return;
		}
		int size = GetPerformerCount(best);
		waiting.Sort((a, b) => a.index - b.index);
		m_ShowPerformers = waiting.GetRange(0, size);
		// The show's performers take places 0..size-1; those left keep waiting behind them.
		List<Performer> others = m_Performers.FindAll(p => !m_ShowPerformers.Contains(p));
		for (int i = 0; i < m_ShowPerformers.Count; i++)
		{
			m_ShowPerformers[i].index = i;
		}
		for (int i = 0; i < others.Count; i++)
		{
			others[i].index = size + i;
		}
		m_SingerIndex = Random.Range(0, size);
		m_EncoreDecided = false;
		EntryPerformer = true;
		foreach (Performer performer in m_ShowPerformers)
		{
			StartPerformance(performer, best);
		}
	}

	bool _HasPerformerPlace()
	{
		return m_ShowPerformers.Count == 0 && m_Performers.Count < perfomerWaitPoints.Length;
	}

	bool _HasVisitorSeat()
	{
		return m_Visitors.Count < visitorPoints.Length;
	}

	static int _FreeIndex(List<int> used, int count)
	{
		for (int i = 0; i < count; i++)
		{
			if (!used.Contains(i))
			{
				return i;
			}
		}
		return -1;
	}
}
