/*
 * Runs the theatre on its own, without StageBase. It owns the performer and visitor lists, hands
 * out wait points and seats by the lowest free index, and tries to start a show from Update
 * whenever none is on. IsUsable decides at an entry point whether an arriving character becomes a
 * performer or a visitor. The character states then call back into the Assign methods, the
 * position getters, the door, light and screen switches, and the Release methods. A show ends once
 * every performer picked for it is released. After an abort, no show starts until all performers
 * have left.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The anniversary theatre: performers (CharacterState_Decoparts_SecondannivStagePerfomer) come in
/// through the first-floor door, wait inside, go up through the second-floor door onto the stage
/// when enough of them wait for one of its performances, and perform under the screens; visitors
/// (CharacterState_Decoparts_SecondannivStageVisitor) come to their seats and watch. A performer
/// that waits in vain calls the show off (_AbortPerformance) and the visitors leave.
/// Points are in the theatre's own space, except the getters', which are in map space.
/// </summary>
public class StageSecondanniv : DecopartsManager
{
	public enum VisitorAction
	{
		None,
		Glad,
		AngryOrHeartBroken,
	}

	[System.Serializable]
	public class PerformerAction
	{
		public CharaAnime anime = CharaAnime.Wait;
		public bool left;
		public int loopCount = 1;
	}

	[System.Serializable]
	public class Performance
	{
		public Vector3[] startPoint = new Vector3[0];
		/// <summary>How many times the loop actions are played between the first and last ones.</summary>
		public int loopActionLoopCount = 1;
		/// <summary>Every second performer does the actions mirrored.</summary>
		public bool isMirror;
		/// <summary>Which picture the main screen shows.</summary>
		public int mainScreenGenre;
		public List<PerformerAction> firstActions = new List<PerformerAction>();
		public List<PerformerAction> loopActions = new List<PerformerAction>();
		public List<PerformerAction> lastActions = new List<PerformerAction>();
		public List<PerformerAction> singerFirstActions = new List<PerformerAction>();
		public List<PerformerAction> singerLoopActions = new List<PerformerAction>();
		public List<PerformerAction> singerLastActions = new List<PerformerAction>();
	}

	/// <summary>The performers' ways through the building.</summary>
	[System.Serializable]
	public class PerformerDefines
	{
		/// <summary>From the door to the wait points.</summary>
		public Vector3[] ToWaitPoints = new Vector3[0];
		public Vector3[] WaitPoints = new Vector3[0];
		/// <summary>Up onto the stage, and back down.</summary>
		public Vector3[] InRoute = new Vector3[0];
		public Vector3[] OutRoute = new Vector3[0];
		/// <summary>Out through the door.</summary>
		public Vector3[] ToOutPoint = new Vector3[0];
		/// <summary>Where each performer goes at the end.</summary>
		public Vector3[] LastPoint = new Vector3[0];
	}

	public class RoutineParam
	{
		public Vector3 entryPoint;
	}

	public class Performer
	{
		public int index;
		public Character chara;
		public CharacterState_Decoparts_SecondannivStagePerfomer state;
	}

	public class Visitor
	{
		public int index;
		public Character chara;
		public CharacterState_Decoparts_SecondannivStageVisitor state;
	}

	/// <summary>
	/// Percent chance that an arriving character becomes a performer when both a performer place
	/// and a seat are free.
	/// </summary>
	private const int PERFORMER_PERSENT = 40;

	[SerializeField] public Vector3[] entryPoints = new Vector3[0];
	[SerializeField] public PerformerDefines m_PerformerDefines = new PerformerDefines();
	[SerializeField] public List<Performance> performances = new List<Performance>();
	/// <summary>Each seat: the way to it, the seat, and where the visitor goes after.</summary>
	[SerializeField] public Vector3[] visitorFromPoints = new Vector3[0];
	[SerializeField] public Vector3[] visitorWaitPoints = new Vector3[0];
	[SerializeField] public Vector3[] visitorToPoints = new Vector3[0];
	[SerializeField] public Vector3 visitorCenter;
	[SerializeField] public Vector3 lookPoint;
	[SerializeField] private SoundManager.SE cheerSE = SoundManager.SE.NONE;
	[SerializeField] private GameObject firstFloorDoorOpen;
	[SerializeField] private GameObject firstFloorDoorClose;
	[SerializeField] private GameObject secondFloorDoorOpen;
	[SerializeField] private GameObject secondFloorDoorClose;
	[SerializeField] private GameObject windowLight;
	[SerializeField] private GameObject subscreen;
	/// <summary>One picture per genre.</summary>
	[SerializeField] private GameObject[] mainScreens = new GameObject[0];
	[SerializeField] private ParticleSystem[] particles = new ParticleSystem[0];

	/// <summary>The performance on the stage, null when none.</summary>
	public Performance m_NowPerformance;
	/// <summary>Set when a show starts (visitors cheer), cleared by the performers on the stage.</summary>
	public bool IsPerformerEntering { get; set; }

	/// <summary>
	/// Every performer that holds a wait point, whether on the show or not.
	/// </summary>
	private List<Performer> m_Performers = new List<Performer>();
	private List<Visitor> m_Visitors = new List<Visitor>();
	/// <summary>
	/// Performers picked for the current show; empty when no show is on.
	/// </summary>
	private List<Performer> m_ShowPerformers = new List<Performer>();
	/// <summary>
	/// Index of the singing performer. During a show, the show performers hold indices 0..count-1.
	/// </summary>
	private int m_SingerIndex;
	/// <summary>
	/// Set by _AbortPerformance and cleared by Update only once no performer is left, which holds
	/// back new shows until then.
	/// </summary>
	private bool m_Abort;

	#region DecopartsManager

	public override Vector3[] GetEntryPoints()
	{
		return RevisionTurn(entryPoints);
	}

	public override bool IsBusy()
	{
		return m_NowPerformance != null;
	}

	public override bool IsAllBusy()
	{
		// True only when a newcomer could become neither a performer nor a visitor.
		return !_HasPerformerPlace() && !_HasVisitorSeat();
	}

	public override bool IsBusyByEntryPoint(int entryPointIndex)
	{
		// The entry point index is not used, because every entry point shares the theatre's one
		// state.
		return IsAllBusy();
	}

	public override bool IsPlayingAnimation()
	{
		return m_NowPerformance != null;
	}

	protected override void Awake()
	{
		base.Awake();
		ResetOptionObjects();
	}

	protected override Param IsUsable(Character chara)
	{
		if (IsAllBusy())
		{
			return null;
		}
		// Makes the character's position relative to the theatre so it can be compared with the
		// entry points after RevisionTurn.
		Vector3 charaPos = chara.transform.localPosition - transform.localPosition;
		foreach (Vector3 entryPoint in entryPoints)
		{
			// Compares squared distances, so no square root is needed. The first entry point in
			// range is the one used.
			if ((RevisionTurn(entryPoint) - charaPos).sqrMagnitude > ENTRY_DISTANCE_LIMIT_SQR)
			{
				continue;
			}
			RoutineParam param = new RoutineParam();
			param.entryPoint = TransformPoint(entryPoint);
			// With both a place and a seat free, Random.Range(0, 100) gives 0..99, so 40 of 100
			// arrivals become performers. With no seat free, everyone who fits becomes a
			// performer; with no place free, everyone becomes a visitor.
			bool performer = _HasPerformerPlace() && (!_HasVisitorSeat() || Random.Range(0, 100) < PERFORMER_PERSENT);
			return CreateParam(performer ? CharacterState.Decoparts_SecondannivStagePerfomer : CharacterState.Decoparts_SecondannivStageVisitor, param);
		}
		return null;
	}

	protected override void Update()
	{
		base.Update();
		if (m_ShowPerformers.Count == 0)
		{
			if (m_NowPerformance != null)
			{
				// Clears the show once its last performer has been released.
				m_NowPerformance = null;
				IsPerformerEntering = false;
			}
			if (m_Performers.Count == 0)
			{
				m_Abort = false;
			}
			if (!m_Abort)
			{
				_TryStartShow();
			}
		}
	}

	#endregion

	#region performers

	public Performer AssignPerformer(Character chara, CharacterState_Decoparts_SecondannivStagePerfomer state)
	{
		if (!_HasPerformerPlace())
		{
			return null;
		}
		Performer performer = new Performer();
		// Takes the lowest unused wait point index; for example, with 0 and 2 taken out of four,
		// the newcomer gets 1. The place check keeps the count below the number of wait points, so
		// a free index always exists while indices stay distinct.
		performer.index = _FreeIndex(m_Performers.ConvertAll(p => p.index), m_PerformerDefines.WaitPoints.Length);
		performer.chara = chara;
		performer.state = state;
		m_Performers.Add(performer);
		return performer;
	}

	public void ReleasePerformer(Performer performer)
	{
		// Removing from both lists does no harm when the performer is missing from one of them.
		m_Performers.Remove(performer);
		m_ShowPerformers.Remove(performer);
	}

	public List<Performer> GetPerformers()
	{
		// Returns a copy, so callers can iterate while performers are released. It holds the show
		// performers during a show and everyone otherwise.
		return new List<Performer>(m_ShowPerformers.Count > 0 ? m_ShowPerformers : m_Performers);
	}

	public List<Vector3> GetPerformerToWaitPoint()
	{
		return new List<Vector3>(TransformPoint(m_PerformerDefines.ToWaitPoints));
	}

	public Vector3 GetPerformerWaitPoint(Performer performer)
	{
		return TransformPoint(m_PerformerDefines.WaitPoints[performer.index]);
	}

	public bool IsAllStandby()
	{
		// Relies on the order of the PerformerState values: StandBy and every later value count as
		// ready. An empty show list counts as all ready.
		return m_ShowPerformers.TrueForAll(p => p.state.m_PerformerState >= CharacterState_Decoparts_SecondannivStagePerfomer.PerformerState.StandBy);
	}

	public bool IsSinger(Performer performer)
	{
		return performer.index == m_SingerIndex;
	}

	/// <summary>The show is off: every performer gives up and the visitors leave.</summary>
	public void _AbortPerformance()
	{
		m_Abort = true;
		foreach (Performer performer in m_Performers)
		{
			// Flags every performer, including those waiting who were not picked for the show.
			performer.state.m_IsPerformanceAbort = true;
		}
	}

	public bool IsAnyPerformerAbort()
	{
		return m_Abort || m_Performers.Exists(p => p.state.m_IsPerformanceAbort);
	}

	#endregion

	#region visitors

	public Visitor AssignVisitor(Character chara, CharacterState_Decoparts_SecondannivStageVisitor state)
	{
		// Seats are counted from visitorWaitPoints. visitorFromPoints and visitorToPoints are read
		// with the same index, so they need at least as many entries.
		int index = _FreeIndex(m_Visitors.ConvertAll(v => v.index), visitorWaitPoints.Length);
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

	public int GetVisitorCount()
	{
		return m_Visitors.Count;
	}

	public Vector3 GetVisitorFromPosition(Visitor visitor)
	{
		return TransformPoint(visitorFromPoints[visitor.index]);
	}

	public Vector3 GetVisitorWaitPosition(Visitor visitor)
	{
		return TransformPoint(visitorWaitPoints[visitor.index]);
	}

	public Vector3 GetVisitorToPosition(Visitor visitor)
	{
		return TransformPoint(visitorToPoints[visitor.index]);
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

	#region building

	public void PlayStageBGM()
	{
		PlayBGM(true);
	}

	public void StopStageBGM()
	{
		StopBGM();
	}

	public void PlayCheerSE()
	{
		// Does not restart the cheer while it is already playing, so many visitors cheering at
		// once give a single sound.
		if (cheerSE != SoundManager.SE.NONE && SoundManager.GetInstance() != null && !SoundManager.GetInstance().IsPlayingSE(cheerSE))
		{
			SoundManager.GetInstance().Play(cheerSE, SoundManager.ObjectManagerToSubIndex(objManager));
		}
	}

	public void OpenFirstFloorDoor()
	{
		_SetDoor(firstFloorDoorOpen, firstFloorDoorClose, true);
	}

	public void CloseFirstFloorDoor()
	{
		_SetDoor(firstFloorDoorOpen, firstFloorDoorClose, false);
	}

	public void OpenSecondFloorDoor()
	{
		_SetDoor(secondFloorDoorOpen, secondFloorDoorClose, true);
	}

	public void CloseSecondFloorDoor()
	{
		_SetDoor(secondFloorDoorOpen, secondFloorDoorClose, false);
	}

	public void OnWindowLight()
	{
		_SetActive(windowLight, true);
	}

	public void OffWindowLight()
	{
		_SetActive(windowLight, false);
	}

	public void OnSubscreen()
	{
		_SetActive(subscreen, true);
	}

	public void OffSubscreen()
	{
		_SetActive(subscreen, false);
	}

	public void OnMainScreen(int genre)
	{
		for (int i = 0; i < mainScreens.Length; i++)
		{
			// Turns on only the screen at genre. A genre outside 0..length-1, such as
			// OffMainScreen's -1, turns them all off.
			_SetActive(mainScreens[i], i == genre);
		}
	}

	public void OffMainScreen()
	{
		OnMainScreen(-1);
	}

	public void PlayParticles()
	{
		foreach (ParticleSystem particle in particles)
		{
			if (particle != null)
			{
				particle.Play();
			}
		}
	}

	/// <summary>Doors shut, lights and screens off.</summary>
	public void ResetOptionObjects()
	{
		CloseFirstFloorDoor();
		CloseSecondFloorDoor();
		OffWindowLight();
		OffSubscreen();
		OffMainScreen();
	}

	#endregion

	/// <summary>Starts the largest performance that the waiting performers fill.</summary>
	void _TryStartShow()
	{
		// Only performers in the Wait state count; those still walking in are left for a later
		// frame.
		List<Performer> waiting = m_Performers.FindAll(p => p.state.m_PerformerState == CharacterState_Decoparts_SecondannivStagePerfomer.PerformerState.Wait);
		int best = -1;
		for (int i = 0; i < performances.Count; i++)
		{
			int count = performances[i].startPoint.Length;
			// Strict greater-than keeps the earlier performance on a tie. For example, with start
			// point counts 2, 3 and 5 and four performers waiting, 2 and 3 fit but 5 does not, so
			// the performance with 3 is chosen.
			if (count > 0 && count <= waiting.Count && (best < 0 || count > performances[best].startPoint.Length))
			{
				best = i;
			}
		}
		if (best < 0)
		{
			return;
		}
		m_NowPerformance = performances[best];
		// Sorting first means the lowest-index waiters go on stage, following wait point order.
		waiting.Sort((a, b) => a.index - b.index);
		m_ShowPerformers = waiting.GetRange(0, m_NowPerformance.startPoint.Length);
		List<Performer> others = m_Performers.FindAll(p => !m_ShowPerformers.Contains(p));
		// Renumbers so show performers hold 0..k-1 and the others follow, which keeps every index
		// below the wait point count. The others' wait points change with their new index.
		for (int i = 0; i < m_ShowPerformers.Count; i++)
		{
			m_ShowPerformers[i].index = i;
		}
		for (int i = 0; i < others.Count; i++)
		{
			others[i].index = m_ShowPerformers.Count + i;
		}
		m_SingerIndex = Random.Range(0, m_ShowPerformers.Count);
		IsPerformerEntering = true;
		foreach (Performer performer in m_ShowPerformers)
		{
			performer.state.StartPerformance(m_NowPerformance);
		}
	}

	bool _HasPerformerPlace()
	{
		// No new performer joins while a show is on, even if wait points are free.
		return m_NowPerformance == null && m_Performers.Count < m_PerformerDefines.WaitPoints.Length;
	}

	bool _HasVisitorSeat()
	{
		return m_Visitors.Count < visitorWaitPoints.Length;
	}

	static void _SetDoor(GameObject open, GameObject close, bool isOpen)
	{
		_SetActive(open, isOpen);
		_SetActive(close, !isOpen);
	}

	static void _SetActive(GameObject obj, bool active)
	{
		if (obj != null)
		{
			obj.SetActive(active);
		}
	}

	static int _FreeIndex(List<int> used, int count)
	{
		// Linear search for the lowest index not in used; returns -1 when all of 0..count-1 are
		// taken.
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
