using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

/// <summary>
/// The component on each cat. It holds the cat's facing, speeds and colour and runs its state machine.
///
/// Seam with CharacterStateBase (part p02; see the comment at the top of that class):
/// - ChangeState(state, param, resume) builds CharacterState_&lt;state&gt; by reflection with the ctor
///   (Character, CharacterAnimeManager, object param, bool resume) and keeps it as the next state. At the
///   cat's next Update the current state ends (OnFinished) and the next one becomes CurrentState, its
///   Execute(param, resume) running as a coroutine on this component. A state whose RoutineTraits hold
///   DelayMovedState is not cut off: it is asked to wind down (RequestAbort) and the next state starts
///   when it has quit. ForceChangeState switches at once.
/// - When Execute ends by itself (the Routine ended or quit) and no state was asked for, the cat goes
///   back to its free walk (DefaultWalk: Walk).
/// - Update calls the current state's Update(); TapReaction its OnTap(); SetStateParam its
///   SetStateParam(); a state of type Work is counted by CatController (BeginWork/EndWork).
/// - OnAfterExecuteRoutine is raised in LateUpdate, after the state's routine has run for the frame.
/// </summary>
public partial class Character : MonoBehaviour
{
	//===================================================================
	// DEFINE
	//===================================================================
	/// <summary>
	/// Two bits: Right (1) says the cat faces right, else left; Back (2) says it faces away from the
	/// camera, else towards it. So the four looks are Left (front left), Right (front right), Back
	/// (back left) and BackRight, and the callers build them by OR-ing a side and a facing. The other
	/// names are the spellings the code also uses for the same values.
	/// </summary>
	[Flags]
	public enum DIRECTION
	{
		None = 0,
		Left = 0,
		Right = 1,
		Back = 2,
		BackRight = 3,

		// Front or back alone, to OR with a side.
		Front = 0,
		FRONT = Front,
		Down = Front,
		DOWN = Front,
		Bottom = Front,
		SHIFT_BOTTOM = Front,
		JAM_NO_MATTER = Front,
		_TURN_OFF = Front,
		AHEAD = Front,
		Up = Back,
		Top = Back,
		SHIFT_TOP = Back,
		SIDE = Back,
		REVERSE = Back,

		LEFT = Left,
		SHIFT_LEFT = Left,
		FrontLeft = Left,
		FRONT_LEFT = Left,
		LEFT_DOWN = Left,
		LOOK_FRONT_LEFT = Left,
		RIGHT = Right,
		SHIFT_RIGHT = Right,
		FrontRight = Right,
		FRONT_RIGHT = Right,
		LOOK_FRONT_RIGHT = Right,
		BACK = Back,
		BackLeft = Back,
		BACK_LEFT = Back,
		LeftBack = Back,
		LEFT_BACK = Back,
		LOOK_BACK_LEFT = Back,
		BACK_RIGHT = BackRight,
		RightBack = BackRight,
		RIGHT_BACK = BackRight,
		RIGHTBACK = BackRight,
		LOOK_BACK_RIGHT = BackRight,
	}

	/// <summary>
	/// The facing bit of DIRECTION alone.
	/// </summary>
	public enum DIRECTION_Y
	{
		Front = 0,
		Back = 2,
	}

	/// <summary>
	/// How a state wants to be treated (CharacterStateBase.RoutineTraits). DelayMovedState: a change
	/// to another state waits until this one has wound down and quit. Menu, MapView, VisiterMode: the
	/// state belongs to a menu, the map view or a friend's island.
	/// </summary>
	[Flags]
	public enum ROUTINE_TRAITS
	{
		None = 0,
		DelayMovedState = 1,
		Menu = 2,
		MapView = 4,
		VisiterMode = 8,
	}

	//===================================================================
	// MEMBERS
	//===================================================================
	/// <summary>
	/// The up of a jump arc: the control point of a jump's curve is the middle of its ends raised by
	/// this times the jump height.
	/// </summary>
	public static readonly Vector3 JumpVector = new Vector3(0f, 1f, 0f);

	/// <summary>The cats' behaviour rates (Param), shipped as Resources/CatParam.param.</summary>
	private const string CAT_PARAM_PATH = "CatParam.param";

	/// <summary>A speed changes by up to this rate (either way) per cat while RandomMoveSpped is set.</summary>
	private const float RANDOM_SPEED_RATE = 0.1f;

	private static CatParam s_CatParam;

	/// <summary>Every character alive, so the inactive ones can still be updated.</summary>
	private static List<Character> s_CharaList = new List<Character>();

	private static Dictionary<CharacterState, ConstructorInfo> s_StateConstructors = new Dictionary<CharacterState, ConstructorInfo>();

	[SerializeField]
	private DIRECTION m_Direction = DIRECTION.Left;

	/// <summary>Map units a second.</summary>
	public float WalkSpeed = 1.0f;
	public float RunningSpeed = 3.0f;
	public float CrawlSpeed = 0.5f;
	/// <summary>How high a jump arcs, in JumpVector lengths.</summary>
	public float JumpHeight = 1.0f;
	/// <summary>When set at Start, the speeds of this cat differ a little from the others'.</summary>
	public bool RandomMoveSpped = true;

	/// <summary>The colour of the body; parts taken out later get it too.</summary>
	[NonSerialized]
	public Color charaColor = Color.white;

	public int m_NId;
	public string m_NName = string.Empty;
	/// <summary>Set to keep the cat's sounds off.</summary>
	public bool Mute;
	/// <summary>Set while the cat runs away from a place it may not stay in.</summary>
	public bool Escaping;
	/// <summary>While above 0, the free states try a decoration every frame (and count this down).</summary>
	public int ForceTryUseDcopartsFrame;
	/// <summary>The decoration the cat used last and when it may use one again (GameController time).</summary>
	public DecopartsManager LastUseDecoparts;
	public long LastUseDecopartsTime;
	/// <summary>The map cell the cat stood on before a welcome walk.</summary>
	public Vector2Int oldPosition;

	[SerializeField]
	private CatParam m_Param;

	private CharacterAnimeManager m_AnimeManager;
	private OtherParamBase m_SubParam;
	private bool m_IsMyTraveler;

	// The state machine.
	private CharacterStateBase m_CurrentState;
	private IEnumerator m_RoutineBody;
	private Coroutine m_Routine;
	private bool m_RoutineRunning;
	private CharacterStateBase m_NextState;
	private object m_NextParam;
	private bool m_NextResume;
	private bool m_Started;
	private CharacterState m_StartState = CharacterState.Walk;
	private object m_StartParam;
	private bool m_StartResume;

	/// <summary>Raised each frame after the state's routine has run.</summary>
	public event Action OnAfterExecuteRoutine;

	public DIRECTION Direction
	{
		get { return m_Direction; }
		set { m_Direction = value; }
	}

	public CharacterAnimeManager animeManager
	{
		get
		{
			if (m_AnimeManager == null)
			{
				m_AnimeManager = GetComponent<CharacterAnimeManager>();
			}
			return m_AnimeManager;
		}
	}

	/// <summary>The cat's behaviour rates (percent chances and sleep times).</summary>
	public CatParam Param
	{
		get
		{
			if (m_Param == null)
			{
				if (s_CatParam == null)
				{
					s_CatParam = Resources.Load<CatParam>(CAT_PARAM_PATH);
				}
				m_Param = s_CatParam;
			}
			return m_Param;
		}
	}

	/// <summary>What a traveler carries (TravelerParam); null for the island's own cats.</summary>
	public OtherParamBase SubParam
	{
		get { return m_SubParam; }
	}

	/// <summary>The state the cat is in (the one it starts with until it runs one).</summary>
	public CharacterState State
	{
		get { return m_CurrentState != null ? m_CurrentState.State : m_StartState; }
	}

	public CharacterStateBase CurrentState
	{
		get { return m_CurrentState; }
	}

	//===================================================================
	// LIFE
	//===================================================================
	private void Awake()
	{
		s_CharaList.Add(this);
		m_AnimeManager = GetComponent<CharacterAnimeManager>();
		_AwakeParts();
	}

	/// <summary>Finds the parts of the cat that Character.Accessories.cs holds.</summary>
	partial void _AwakeParts();

	private void Start()
	{
		if (RandomMoveSpped)
		{
			float rate = UnityEngine.Random.Range(1f - RANDOM_SPEED_RATE, 1f + RANDOM_SPEED_RATE);
			WalkSpeed *= rate;
			RunningSpeed *= rate;
			CrawlSpeed *= rate;
		}
		m_Started = true;
		// A state asked for before Start goes first; else the one SetStartState or Resume gave.
		if (m_NextState == null && m_CurrentState == null)
		{
			ChangeState(m_StartState, m_StartParam, m_StartResume);
		}
	}

	private void Update()
	{
		if (m_SubParam != null)
		{
			m_SubParam.UpdateParam();
		}
		_UpdateState();
	}

	private void LateUpdate()
	{
		if (OnAfterExecuteRoutine != null)
		{
			OnAfterExecuteRoutine();
		}
	}

	/// <summary>
	/// Hiding the object stops its coroutines: shown again, the state's routine goes on from where it
	/// was.
	/// </summary>
	private void OnEnable()
	{
		if (m_RoutineRunning && m_Routine == null && m_RoutineBody != null)
		{
			m_Routine = StartCoroutine(m_RoutineBody);
		}
	}

	private void OnDisable()
	{
		m_Routine = null;
	}

	private void OnDestroy()
	{
		s_CharaList.Remove(this);
		if (m_CurrentState != null && m_CurrentState.Type == CharacterStateType.Work)
		{
			EndWork(m_CurrentState.State);
		}
	}

	/// <summary>
	/// Runs the states of the characters whose object is hidden (the engine updates only active
	/// ones): their state's Update, so a hidden worker still sees its work end.
	/// </summary>
	public static void UpdateInactiveChara()
	{
		for (int i = s_CharaList.Count - 1; i >= 0; i--)
		{
			Character chara = s_CharaList[i];
			if (chara == null || chara.gameObject.activeInHierarchy || chara.m_CurrentState == null)
			{
				continue;
			}
			chara.m_CurrentState.Update();
		}
	}

	/// <summary>Every character alive, the hidden ones too.</summary>
	public static List<Character> GetCharaList()
	{
		return s_CharaList;
	}

	public static void ResetStaticValues()
	{
		s_CharaList.RemoveAll(chara => chara == null);
		s_CatParam = null;
	}

	//===================================================================
	// STATE
	//===================================================================
	/// <summary>
	/// Asks for a state: CharacterState_&lt;state&gt; is built now and takes over at the cat's next
	/// Update (after a DelayMovedState state has quit), when the current state ends (OnFinished). A
	/// later request replaces one not yet taken.
	/// </summary>
	public void ChangeState(CharacterState state, object param = null, bool resume = false)
	{
		CharacterStateBase next = _CreateState(state, param, resume);
		if (next == null)
		{
			return;
		}
		m_NextState = next;
		m_NextParam = param;
		m_NextResume = resume;
		if (m_CurrentState != null)
		{
			m_CurrentState.RequestAbort();
		}
	}

	/// <summary>Changes the state at once, without waiting for the next frame.</summary>
	public void ForceChangeState(CharacterState state, object param = null, bool resume = false)
	{
		ChangeState(state, param, resume);
		_StartNextState();
	}

	/// <summary>The state the cat starts with (Walk when none is given). Call it before Start.</summary>
	public void SetStartState(CharacterState state, object param = null)
	{
		m_StartState = state;
		m_StartParam = param;
		m_StartResume = false;
		if (m_Started)
		{
			ChangeState(state, param);
		}
	}

	/// <summary>Like SetStartState, for a cat whose work goes on from a save: the state runs resumed.</summary>
	public void Resume(CharacterState state, object param = null)
	{
		m_StartState = state;
		m_StartParam = param;
		m_StartResume = true;
		if (m_Started)
		{
			ChangeState(state, param, true);
		}
	}

	/// <summary>Starts the start state again (after Stop).</summary>
	public void Restart(bool resume)
	{
		ChangeState(m_StartState, m_StartParam, resume);
	}

	/// <summary>Ends the current state and stands still until a state is asked for.</summary>
	public void Stop()
	{
		m_NextState = null;
		_EndCurrentState();
		if (animeManager != null)
		{
			animeManager.Stop();
		}
	}

	/// <summary>Ends the state and removes the cat.</summary>
	public void Destroy()
	{
		Stop();
		Destroy(gameObject);
	}

	/// <summary>The shop's cat goes to the counter at position (its state gets it as its param).</summary>
	public void GoShopCounter(Vector3 position)
	{
		SetStateParam(position);
	}

	/// <summary>Back to the free walk.</summary>
	public void DefaultWalk()
	{
		ChangeState(CharacterState.Walk);
	}

	/// <summary>The current state as T; null when the cat is in another state.</summary>
	public T GetStateClass<T>() where T : CharacterStateBase
	{
		return m_CurrentState as T;
	}

	public bool IsWorking()
	{
		return m_CurrentState != null && m_CurrentState.Type == CharacterStateType.Work;
	}

	/// <summary>True when a state was asked for and is not yet running.</summary>
	public bool HasNextState()
	{
		return m_NextState != null;
	}

	public bool IsNextStateWorking()
	{
		return m_NextState != null && m_NextState.Type == CharacterStateType.Work;
	}

	/// <summary>A tap on the cat goes to its state.</summary>
	public void TapReaction()
	{
		if (m_CurrentState != null)
		{
			m_CurrentState.OnTap();
		}
	}

	/// <summary>Hands a value to the running state.</summary>
	public void SetStateParam(object param)
	{
		if (m_CurrentState != null)
		{
			m_CurrentState.SetStateParam(param);
		}
	}

	/// <summary>A work state has begun (CatController counts the island's working cats).</summary>
	protected virtual void BeginWork(CharacterState state, object param, bool resumed)
	{
		CatController.BeginWork(this, state, param, resumed);
	}

	protected virtual void EndWork(CharacterState state)
	{
		CatController.EndWork(this, state);
	}

	/// <summary>What a tap does to a cat that serves a shop; an island cat has no shop.</summary>
	public virtual void TapOpenShop()
	{
	}

	private void _UpdateState()
	{
		if (m_NextState != null && m_Started && !_IsWindingDown())
		{
			_StartNextState();
		}
		if (m_CurrentState != null)
		{
			m_CurrentState.Update();
		}
	}

	/// <summary>True while a DelayMovedState state still runs after a change was asked for.</summary>
	private bool _IsWindingDown()
	{
		return m_RoutineRunning && m_CurrentState != null && (m_CurrentState.RoutineTraits & ROUTINE_TRAITS.DelayMovedState) != ROUTINE_TRAITS.None;
	}

	private void _StartNextState()
	{
		if (m_NextState == null || !gameObject.activeInHierarchy)
		{
			// A hidden object runs no routine: the state waits until the cat is shown again.
			return;
		}
		CharacterStateBase next = m_NextState;
		object param = m_NextParam;
		bool resume = m_NextResume;
		m_NextState = null;
		m_NextParam = null;
		_EndCurrentState();
		if (m_NextState != null)
		{
			// The state that ended asked for another one in its OnFinished: that one wins.
			next = m_NextState;
			param = m_NextParam;
			resume = m_NextResume;
			m_NextState = null;
			m_NextParam = null;
		}
		m_CurrentState = next;
		if (next.Type == CharacterStateType.Work)
		{
			BeginWork(next.State, param, resume);
		}
		m_RoutineRunning = true;
		m_RoutineBody = _ExecuteRoutine(next, param, resume);
		Coroutine routine = StartCoroutine(m_RoutineBody);
		if (m_RoutineRunning && m_CurrentState == next)
		{
			m_Routine = routine;
		}
	}

	private void _EndCurrentState()
	{
		CharacterStateBase prev = m_CurrentState;
		if (m_Routine != null)
		{
			StopCoroutine(m_Routine);
			m_Routine = null;
		}
		m_RoutineRunning = false;
		m_RoutineBody = null;
		m_CurrentState = null;
		if (prev == null)
		{
			return;
		}
		prev.OnFinished();
		if (prev.Type == CharacterStateType.Work)
		{
			EndWork(prev.State);
		}
	}

	private IEnumerator _ExecuteRoutine(CharacterStateBase state, object param, bool resume)
	{
		// Stepped here rather than nested, so that it can go on after the object was hidden.
		IEnumerator routine = state.Execute(param, resume);
		while (true)
		{
			bool alive;
			try
			{
				alive = routine.MoveNext();
			}
			catch (Exception e)
			{
				// A broken routine leaves the cat standing in its state until another is asked for.
				Debug.LogException(e);
				if (m_CurrentState == state)
				{
					m_RoutineRunning = false;
					m_RoutineBody = null;
					m_Routine = null;
				}
				yield break;
			}
			if (!alive)
			{
				break;
			}
			yield return routine.Current;
		}
		// The routine ended by itself: back to the free walk, unless another state was asked for.
		if (m_CurrentState == state)
		{
			m_RoutineRunning = false;
			m_RoutineBody = null;
			m_Routine = null;
			if (m_NextState == null)
			{
				DefaultWalk();
			}
		}
	}

	private CharacterStateBase _CreateState(CharacterState state, object param, bool resume)
	{
		ConstructorInfo ctor;
		if (!s_StateConstructors.TryGetValue(state, out ctor))
		{
			Type type = typeof(Character).Assembly.GetType("CharacterState_" + state);
			if (type != null && typeof(CharacterStateBase).IsAssignableFrom(type))
			{
				ctor = type.GetConstructor(new Type[] { typeof(Character), typeof(CharacterAnimeManager), typeof(object), typeof(bool) });
			}
			s_StateConstructors[state] = ctor;
		}
		if (ctor == null)
		{
			Debug.LogError("Character: no state class for " + state);
			return null;
		}
		try
		{
			return (CharacterStateBase)ctor.Invoke(new object[] { this, animeManager, param, resume });
		}
		catch (TargetInvocationException e)
		{
			Debug.LogException(e.InnerException != null ? e.InnerException : e);
			return null;
		}
	}

	//===================================================================
	// DIRECTION
	//===================================================================
	public static bool IsLeft(DIRECTION direction)
	{
		return (direction & DIRECTION.Right) == DIRECTION.None;
	}

	public static bool IsRight(DIRECTION direction)
	{
		return (direction & DIRECTION.Right) != DIRECTION.None;
	}

	public static bool IsFront(DIRECTION direction)
	{
		return (direction & DIRECTION.Back) == DIRECTION.None;
	}

	public static bool IsBack(DIRECTION direction)
	{
		return (direction & DIRECTION.Back) != DIRECTION.None;
	}

	public static bool IsEqualLeftRight(DIRECTION a, DIRECTION b)
	{
		return IsLeft(a) == IsLeft(b);
	}

	public static bool IsEqualFrontBack(DIRECTION a, DIRECTION b)
	{
		return IsFront(a) == IsFront(b);
	}

	/// <summary>
	/// The opposite direction: the other side and the other facing.
	/// </summary>
	public static DIRECTION Turn(DIRECTION direction)
	{
		return direction ^ DIRECTION.BackRight;
	}

	/// <summary>
	/// The direction mirrored left to right when turned is set (a turned decoration).
	/// </summary>
	public static DIRECTION IfLRTurn(DIRECTION direction, bool turned)
	{
		return turned ? direction ^ DIRECTION.Right : direction;
	}

	public bool IsFront()
	{
		return IsFront(m_Direction);
	}

	public bool IsBack()
	{
		return IsBack(m_Direction);
	}

	public void SetFront()
	{
		m_Direction &= ~DIRECTION.Back;
	}

	public void SetBack()
	{
		m_Direction |= DIRECTION.Back;
	}

	public void SetLeft()
	{
		m_Direction &= ~DIRECTION.Right;
	}

	public void SetRight()
	{
		m_Direction |= DIRECTION.Right;
	}

	public void SetLeftOrRight(bool left)
	{
		if (left)
		{
			SetLeft();
		}
		else
		{
			SetRight();
		}
	}

	/// <summary>Faces a side at random.</summary>
	public void SetLeftOrRight()
	{
		SetLeftOrRight(UnityEngine.Random.Range(0, 2) == 0);
	}

	public void SetFrontOrBack(bool front)
	{
		if (front)
		{
			SetFront();
		}
		else
		{
			SetBack();
		}
	}

	public void FlipLR()
	{
		m_Direction ^= DIRECTION.Right;
	}

	public void FlipFB()
	{
		m_Direction ^= DIRECTION.Back;
	}

	/// <summary>
	/// The direction of a move along vector: right when x grows, back when y grows (up the
	/// screen). A part that does not change keeps the cat's present side or facing.
	/// </summary>
	public DIRECTION GetDirectionByVector(Vector3 vector)
	{
		DIRECTION direction = m_Direction;
		if (vector.x > 0f)
		{
			direction |= DIRECTION.Right;
		}
		else if (vector.x < 0f)
		{
			direction &= ~DIRECTION.Right;
		}
		if (vector.y > 0f)
		{
			direction |= DIRECTION.Back;
		}
		else if (vector.y < 0f)
		{
			direction &= ~DIRECTION.Back;
		}
		return direction;
	}

	public void SetDirectionByVector(Vector3 vector)
	{
		m_Direction = GetDirectionByVector(vector);
	}

	//===================================================================
	// LOOKS
	//===================================================================
	/// <summary>True for a cat in the plain colour (not a worker of another colour, a traveler ...).</summary>
	public bool IsNormal()
	{
		return charaColor == Color.white;
	}

	/// <summary>Shows or hides the cat's body and shadow (its parts: CharacterAnimeManager.ActiveChildObject).</summary>
	public void CurrentVisible(bool visible)
	{
		exSprite sprite = GetComponent<exSprite>();
		if (sprite != null)
		{
			sprite.enabled = visible;
		}
		if (animeManager != null && animeManager.shadow != null)
		{
			animeManager.shadow.SetActive(visible);
		}
	}

	/// <summary>Gives the sprites the cat's colour (all: also the hidden ones).</summary>
	public void UpdateColor(bool all)
	{
		if (animeManager != null)
		{
			animeManager.SetColor(charaColor, all);
		}
	}

	/// <summary>Puts on an option part (such as the apron).</summary>
	public void SetOption(CharaOption option)
	{
		animeManager.ActiveOption(option);
	}

	public void PlayLoopAnime(CharaAnime anime)
	{
		animeManager.PlayLoop(anime);
	}

	//===================================================================
	// TRAVELERS
	//===================================================================
	/// <summary>Makes the cat a traveler carrying param (the island's cats have none).</summary>
	public void SetSubParam(OtherParamBase param, bool isMyTraveler)
	{
		m_SubParam = param;
		m_IsMyTraveler = isMyTraveler;
	}

	/// <summary>A traveler from another island.</summary>
	public bool IsTraveler()
	{
		return m_SubParam != null && !m_IsMyTraveler;
	}

	/// <summary>One of the player's own cats that travels.</summary>
	public bool IsMyTraveler()
	{
		return m_SubParam != null && m_IsMyTraveler;
	}
}
