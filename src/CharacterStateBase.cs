using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Base of every character state (CharacterState_X). A state's Routine is a coroutine that calls
/// the helpers below: each "async" helper (PlayAnimeAsync, GotoWalkLiner, RunAsyncAndBlockedResume,
/// ...) queues a sub-routine, and the Routine's next yield lets the queued sub-routines run to their
/// end, in the order they were called, before the Routine goes on. QuitCurrentState (or ChangeState)
/// ends the state at that yield.
///
/// Seam with Character (part p01):
/// - Character builds the state with its ctor (Character, CharacterAnimeManager, object param, bool
///   resume), makes it the current state (Character.CurrentState) and starts
///   <c>Execute(param, resume)</c> as a coroutine on the Character. Execute runs Routine together with
///   the sub-routines its helpers queue; a coroutine of Routine alone would not run them.
/// - Execute ends when the Routine has ended, when QuitCurrentState (or this class's ChangeState, which
///   asks Character.ChangeState for the next state) was called, or when the state is no longer the
///   character's current state. When it ends and no next state was asked for, the character goes
///   to its free state.
/// - Character calls OnFinished() when the state ends, Update() each frame, OnTap() when the cat is
///   tapped (Character.TapReaction), SetStateParam(object) for Character.SetStateParam, and
///   RequestAbort() to ask a running state to wind down (the state sees RequestingAbort() and quits
///   when it is ready; RoutineTraits tells how a state wants to be treated); Exit() ends it too.
/// - The state reads from Character: transform, Direction, SetDirectionByVector, SetLeft/SetRight,
///   SetFront, WalkSpeed, RunningSpeed, CrawlSpeed, JumpVector, CurrentState, ChangeState,
///   IsNextStateWorking, Escaping, LastUseDecopartsTime.
/// Positions are the character's localPosition (the map space the decorations' points are in); a
/// "normalized" position has its z taken from its y, so that lower characters draw in front.
/// </summary>
public abstract partial class CharacterStateBase
{
	//===================================================================
	// DEFINE
	//===================================================================
	/// <summary>
	/// The same bits as Character.DIRECTION (a side OR a facing), for states that build one.
	/// </summary>
	[Flags]
	public enum DIRECTION
	{
		LEFT = 0,
		RIGHT = 1,
		FRONT = 0,
		BACK = 2,
	}

	public delegate bool ConditionDelegate();
	public delegate IEnumerator CharacterRoutine();

	/// <summary>Horizontal speed of a jump, in units per second.</summary>
	public const float DEFAULT_JUMP_SPEED = 7.2f;
	/// <summary>Height of a jump's arc above the straight line, in units.</summary>
	public const float DEFAULT_JUMP_HEIGHT = 1.0f;
	/// <summary>What a normalized position adds to its y to get its z.</summary>
	public const float NORMALIZE_POSITION_REVISION = -0.1f;
	/// <summary>Where the shadow sits under the character.</summary>
	public static readonly Vector3 DEFAULT_SHADOW_LOCALPOSITION = Vector3.zero;

	/// <summary>The four grid neighbours (up, right, down, left) and, by index, their opposites.</summary>
	protected static readonly Vector2Int[] DirectionGridOffset4 = new Vector2Int[]
	{
		new Vector2Int(0, 1),
		new Vector2Int(1, 0),
		new Vector2Int(0, -1),
		new Vector2Int(-1, 0),
	};
	protected static readonly int[] OppsiteDirectionIndex = new int[] { 2, 3, 0, 1 };

	/// <summary>Squared distance (in x and y) within which the character stands on a point.</summary>
	private const float ADJUST_DISTANCE_SQR = 0.0001f;
	/// <summary>How many sub-routine steps one frame may take before the rest waits a frame.</summary>
	private const int MAX_STEPS_PER_FRAME = 100;
	/// <summary>Frames between two checks of IsNotMovableLight.</summary>
	private const int LIGHT_CHECK_INTERVAL = 10;
	private const string CAT_PARAM_PATH = "CatParam.param";

	/// <summary>
	/// One running routine: the state's Routine or a sub-routine queued by an async helper.
	/// </summary>
	private class RoutineFrame
	{
		public IEnumerator routine;
		public TapReactionContext tapReaction;
		public Action onEnd;
		public bool interrupt;
		public bool move;
		public bool done;
		/// <summary>Sub-routines queued while this one ran; they run before it goes on.</summary>
		public List<RoutineFrame> queued;
		/// <summary>What this routine yielded besides null, handed to the engine after its queue.</summary>
		public object instruction;

		public RoutineFrame(IEnumerator routine, TapReactionContext tapReaction, Action onEnd)
		{
			this.routine = routine;
			this.tapReaction = tapReaction;
			this.onEnd = onEnd;
		}
	}

	private class Interrupt
	{
		public ConditionDelegate condition;
		public CharacterRoutine routine;
		public Action action;
	}

	//===================================================================
	// FIELDS
	//===================================================================
	public Character character;
	public CharacterAnimeManager animeManager;

	private CharacterState m_State;
	private CharacterStateType m_Type;

	private static CatParam s_Param;

	private readonly List<RoutineFrame> m_Stack = new List<RoutineFrame>();
	private readonly List<RoutineFrame> m_Injected = new List<RoutineFrame>();
	private readonly List<Interrupt> m_Interrupts = new List<Interrupt>();
	private RoutineFrame m_CurrentFrame;
	private bool m_Quit;
	private bool m_AbortRequested;
	private bool m_MoveOnLastLinear;
	private int m_LightCheckFrame = -LIGHT_CHECK_INTERVAL;
	private bool m_LightCheckResult;

	protected CharacterStateBase(Character chara, CharacterAnimeManager anime, CharacterState state, CharacterStateType type)
	{
		character = chara;
		animeManager = anime;
		m_State = state;
		m_Type = type;
	}

	//===================================================================
	// PROPERTIES
	//===================================================================
	public CharacterState State
	{
		get { return m_State; }
	}

	public CharacterStateType Type
	{
		get { return m_Type; }
	}

	/// <summary>How the state wants to be treated when its decoration moves, a menu opens and so on.</summary>
	public Character.ROUTINE_TRAITS RoutineTraits { get; protected set; }

	/// <summary>What a tap does while no running sub-routine brings its own reaction.</summary>
	protected TapReactionContext DefaultTapReaction { get; set; }

	/// <summary>The cats' shared chances and times (percent rolls while walking, sleep length ...).</summary>
	protected CatParam Param
	{
		get
		{
			if (s_Param == null)
			{
				s_Param = Resources.Load<CatParam>(CAT_PARAM_PATH);
			}
			return s_Param;
		}
	}

	/// <summary>True while a path move runs its last straight piece.</summary>
	protected bool MoveOnLastLinear
	{
		get { return m_MoveOnLastLinear; }
	}

	/// <summary>Drops the loaded CatParam, so that the next state loads it again.</summary>
	public static void ClearParams()
	{
		s_Param = null;
	}

	//===================================================================
	// VIRTUALS
	//===================================================================
	public virtual IEnumerator Routine(object param, bool resumed)
	{
		yield break;
	}

	public virtual void Update()
	{
	}

	public virtual void OnFinished()
	{
	}

	/// <summary>A value handed to the running state by Character.SetStateParam.</summary>
	public virtual void SetStateParam(object param)
	{
	}

	/// <summary>The loop anime of a move at this speed: a run when it is nearer the running speed.</summary>
	public virtual CharaAnime _GetMoveAnime(float speed)
	{
		return speed * 2f >= character.WalkSpeed + character.RunningSpeed ? CharaAnime.Run : CharaAnime.Walk;
	}

	//===================================================================
	// RUNNING (Character side)
	//===================================================================
	/// <summary>
	/// Runs Routine with the sub-routines its helpers queue, one step a frame, until the state ends.
	/// </summary>
	public IEnumerator Execute(object param, bool resumed)
	{
		m_Quit = false;
		m_Stack.Clear();
		m_Stack.Add(new RoutineFrame(Routine(param, resumed), null, null));
		while (!_IsOver())
		{
			object instruction = _Step();
			if (_IsOver())
			{
				break;
			}
			yield return instruction;
		}
		m_Stack.Clear();
		m_Injected.Clear();
	}

	/// <summary>The tap reaction of the innermost running routine that has one, else the default.</summary>
	public void OnTap()
	{
		for (int i = m_Stack.Count - 1; i >= 0; i--)
		{
			if (m_Stack[i].tapReaction != null)
			{
				m_Stack[i].tapReaction.Invoke();
				return;
			}
		}
		if (DefaultTapReaction != null)
		{
			DefaultTapReaction.Invoke();
		}
	}

	/// <summary>Asks the state to end when it is ready (RequestingAbort turns true).</summary>
	public void RequestAbort()
	{
		m_AbortRequested = true;
	}

	public bool RequestingAbort()
	{
		return m_AbortRequested;
	}

	bool _IsOver()
	{
		return m_Quit || m_Stack.Count == 0 || (character != null && character.CurrentState != this);
	}

	/// <summary>
	/// Runs routines until one waits for the next frame (or for the yield instruction it returns).
	/// </summary>
	object _Step()
	{
		_CheckInterrupts();
		if (_IsOver())
		{
			return null;
		}
		if (m_Injected.Count > 0)
		{
			RoutineFrame top = m_Stack[m_Stack.Count - 1];
			if (top.queued == null)
			{
				top.queued = new List<RoutineFrame>();
			}
			top.queued.InsertRange(0, m_Injected);
			m_Injected.Clear();
		}

		for (int step = 0; step < MAX_STEPS_PER_FRAME; step++)
		{
			if (_IsOver())
			{
				return null;
			}
			RoutineFrame top = m_Stack[m_Stack.Count - 1];
			if (top.queued != null && top.queued.Count > 0)
			{
				RoutineFrame child = top.queued[0];
				top.queued.RemoveAt(0);
				m_Stack.Add(child);
				continue;
			}
			if (top.instruction != null)
			{
				object waiting = top.instruction;
				top.instruction = null;
				return waiting;
			}
			if (top.done)
			{
				_Pop(top);
				continue;
			}

			bool alive;
			m_CurrentFrame = top;
			try
			{
				alive = top.routine.MoveNext();
			}
			finally
			{
				m_CurrentFrame = null;
			}
			if (_IsOver())
			{
				return null;
			}
			if (!alive)
			{
				// What it queued on its way out still runs before its caller goes on.
				top.done = true;
				continue;
			}

			object current = top.routine.Current;
			if (current is IEnumerator)
			{
				m_Stack.Add(new RoutineFrame((IEnumerator)current, null, null));
				continue;
			}
			if (current is int)
			{
				current = null;
			}
			if (top.queued != null && top.queued.Count > 0)
			{
				top.instruction = current;
				continue;
			}
			return current;
		}
		return null;
	}

	void _Pop(RoutineFrame frame)
	{
		int index = m_Stack.IndexOf(frame);
		if (index < 0)
		{
			return;
		}
		m_Stack.RemoveAt(index);
		if (frame.onEnd != null)
		{
			frame.onEnd();
		}
	}

	/// <summary>
	/// Immediate interrupts call their action whenever their condition holds. A routine interrupt,
	/// while no interrupt routine runs, drops every sub-routine and runs its routine; the state's
	/// Routine goes on after it.
	/// </summary>
	void _CheckInterrupts()
	{
		for (int i = 0; i < m_Interrupts.Count; i++)
		{
			Interrupt interrupt = m_Interrupts[i];
			if (interrupt.action != null && interrupt.condition())
			{
				interrupt.action();
				if (_IsOver())
				{
					return;
				}
			}
		}
		for (int i = 0; i < m_Stack.Count; i++)
		{
			if (m_Stack[i].interrupt)
			{
				return;
			}
		}
		for (int i = 0; i < m_Interrupts.Count; i++)
		{
			Interrupt interrupt = m_Interrupts[i];
			if (interrupt.routine != null && interrupt.condition())
			{
				m_Stack.RemoveRange(1, m_Stack.Count - 1);
				m_Stack[0].queued = null;
				m_Stack[0].instruction = null;
				m_Injected.Clear();
				RoutineFrame frame = new RoutineFrame(interrupt.routine(), null, null);
				frame.interrupt = true;
				m_Stack.Add(frame);
				return;
			}
		}
	}

	/// <summary>Queues a sub-routine after the ones the running routine already queued.</summary>
	void _RunAsync(RoutineFrame frame)
	{
		RoutineFrame parent = m_CurrentFrame;
		if (parent == null)
		{
			// Called from outside the routines (a tap, an interrupt action): it runs before the
			// routine that waits now goes on.
			m_Injected.Add(frame);
			return;
		}
		if (parent.queued == null)
		{
			parent.queued = new List<RoutineFrame>();
		}
		parent.queued.Add(frame);
	}

	void _RunMove(IEnumerator routine, TapReactionContext tapReaction)
	{
		RoutineFrame frame = new RoutineFrame(routine, tapReaction, null);
		frame.move = true;
		_RunAsync(frame);
	}

	//===================================================================
	// ROUTINE CONTROL (state side)
	//===================================================================
	/// <summary>
	/// Runs the routine before the calling routine goes on; while it runs, taps go to tapReaction
	/// when it is given, and onEnd is called when it has ended.
	/// </summary>
	protected void RunAsyncAndBlockedResume(IEnumerator routine, TapReactionContext tapReaction = null, Action onEnd = null)
	{
		_RunAsync(new RoutineFrame(routine, tapReaction, onEnd));
	}

	/// <summary>Ends the state at the running routine's next yield.</summary>
	protected void QuitCurrentState()
	{
		m_Quit = true;
	}

	/// <summary>Leaves the state, like QuitCurrentState (also asked from outside, e.g. by CustomerManager).</summary>
	public void Exit()
	{
		QuitCurrentState();
	}

	/// <summary>Asks the character for the state; this one ends at the running routine's next yield.</summary>
	protected void ChangeState(CharacterState state, object param = null)
	{
		character.ChangeState(state, param);
		QuitCurrentState();
	}

	protected bool IsNextStateWorking()
	{
		return character.IsNextStateWorking();
	}

	/// <summary>While condition holds, the routine runs in place of the sub-routines.</summary>
	protected object RegisterInterrupt(ConditionDelegate condition, CharacterRoutine routine)
	{
		Interrupt interrupt = new Interrupt();
		interrupt.condition = condition;
		interrupt.routine = routine;
		m_Interrupts.Add(interrupt);
		return interrupt;
	}

	/// <summary>While condition holds, action is called each frame.</summary>
	protected object RegisterInterruptImmediateAction(ConditionDelegate condition, Action action)
	{
		Interrupt interrupt = new Interrupt();
		interrupt.condition = condition;
		interrupt.action = action;
		m_Interrupts.Add(interrupt);
		return interrupt;
	}

	protected void UnregisterInterrupt(object interrupt)
	{
		m_Interrupts.Remove(interrupt as Interrupt);
	}

	/// <summary>Stops the move that runs now; the routine that queued it goes on.</summary>
	protected void ResetMove()
	{
		for (int i = m_Stack.Count - 1; i > 0; i--)
		{
			if (m_Stack[i].move)
			{
				m_Stack.RemoveRange(i, m_Stack.Count - i);
				m_MoveOnLastLinear = false;
				return;
			}
		}
	}

	//===================================================================
	// POSITION
	//===================================================================
	protected Vector3 GetPosition()
	{
		return character.transform.localPosition;
	}

	/// <summary>The character's position in the world (not the map's local space).</summary>
	protected Vector3 GetGlobalPos()
	{
		return character.transform.position;
	}

	protected void SetPosition(Vector3 position)
	{
		character.transform.localPosition = position;
	}

	/// <summary>
	/// The position with its z taken from its y: as deep as a one-cell object standing at that y (ObjectManager.SetOnMap
	/// draws it one unit under its grid point, at z = y + 1), a little in front of it.
	/// </summary>
	public static Vector3 NormalizePosition(Vector3 position)
	{
		return new Vector3(position.x, position.y, position.y + 1f + NORMALIZE_POSITION_REVISION);
	}

	protected void SetNormalizePosition()
	{
		SetPosition(NormalizePosition(GetPosition()));
	}

	protected void SetNormalizePosition(Vector3 position)
	{
		SetPosition(NormalizePosition(position));
	}

	/// <summary>True when the character stands on the point (x and y).</summary>
	protected bool IsAdjusted(Vector3 position)
	{
		Vector3 d = GetPosition() - position;
		return d.x * d.x + d.y * d.y <= ADJUST_DISTANCE_SQR;
	}

	protected float GetRotate()
	{
		return character.transform.localEulerAngles.z;
	}

	protected void SetRotate(float angle)
	{
		character.transform.localEulerAngles = new Vector3(0f, 0f, angle);
	}

	/// <summary>Places the character as a ride tells it: position, tilt and, when given, facing.</summary>
	protected void SetTransform(CharaTransform trans)
	{
		SetPosition(trans.position);
		SetRotate(trans.rotate);
		if (trans.direction.HasValue)
		{
			character.Direction = trans.direction.Value;
		}
	}

	/// <summary>Turns the character towards the point.</summary>
	protected void SetLookDirection(Vector3 target)
	{
		Vector3 d = target - GetPosition();
		if (d.x * d.x + d.y * d.y > ADJUST_DISTANCE_SQR)
		{
			character.SetDirectionByVector(d);
		}
	}

	/// <summary>Turns the character left or right towards the point (away from it when reverse).</summary>
	protected void SetLookDirectionLR(Vector3 target, bool reverse = false)
	{
		bool right = target.x > GetPosition().x;
		if (right != reverse)
		{
			character.SetRight();
		}
		else
		{
			character.SetLeft();
		}
	}

	//===================================================================
	// SHADOW
	//===================================================================
	protected void HideShadow()
	{
		if (animeManager.shadow != null)
		{
			animeManager.SetActiveShadow(false);
		}
	}

	protected void RestoreShadow()
	{
		if (animeManager.shadow != null)
		{
			animeManager.SetActiveShadow(true);
			animeManager.shadow.transform.localPosition = DEFAULT_SHADOW_LOCALPOSITION;
		}
	}

	protected bool IsShadowEnable()
	{
		return animeManager.shadow != null && animeManager.shadow.activeSelf;
	}

	//===================================================================
	// ANIME
	//===================================================================
	/// <summary>Loops the anime from now on (not async).</summary>
	protected void PlayLoop(CharaAnime anime)
	{
		animeManager.PlayLoop(anime);
	}

	/// <summary>
	/// Plays the anime count times and waits for it. With loop the anime then goes on looping,
	/// else it holds its last frame.
	/// </summary>
	protected void PlayAnimeAsync(CharaAnime anime, int count = 1, bool loop = false)
	{
		RunAsyncAndBlockedResume(_PlayAnime(anime, count, loop, null));
	}

	protected void PlayAnimeAsync(CharaAnime anime, bool loop)
	{
		RunAsyncAndBlockedResume(_PlayAnime(anime, 1, loop, null));
	}

	/// <summary>Plays the anime once, calling each callback at its frame.</summary>
	protected void PlayAnimeAsync(CharaAnime anime, CharacterAnimeManager.CALLBACK_INFO[] callbacks)
	{
		RunAsyncAndBlockedResume(_PlayAnime(anime, 1, false, callbacks));
	}

	IEnumerator _PlayAnime(CharaAnime anime, int count, bool loop, CharacterAnimeManager.CALLBACK_INFO[] callbacks)
	{
		bool completed = false;
		Action onCompleted = delegate { completed = true; };
		bool started = callbacks != null
			? animeManager.PlayWithCallbacks(anime, onCompleted, callbacks, true)
			: animeManager.Play(anime, Mathf.Max(count, 1), onCompleted, true);
		if (started)
		{
			yield return _WaitAnimeEnd(() => completed);
		}
		if (loop)
		{
			animeManager.PlayLoop(anime, true);
		}
	}

	/// <summary>
	/// Waits until the anime reports its end, or until its clip has stopped for two checks in a
	/// row (a clip that is missing never reports).
	/// </summary>
	IEnumerator _WaitAnimeEnd(Func<bool> completed)
	{
		int stopped = 0;
		while (!completed() && stopped < 2)
		{
			stopped = animeManager.IsPlaying() ? 0 : stopped + 1;
			if (stopped < 2)
			{
				yield return null;
			}
		}
	}

	/// <summary>The length of the anime's clip in seconds; 0 when it has none.</summary>
	protected float GetAnimeLength(CharaAnime anime)
	{
		exSpriteAnimation sprite = animeManager.exSpriteAnime;
		if (sprite == null)
		{
			return 0f;
		}
		exSpriteAnimState state = sprite.GetAnimation(CharacterAnimeManager.GetAnimeName(anime, character.Direction));
		return state != null ? state.length : 0f;
	}

	/// <summary>Loops the anime and waits for one round of it.</summary>
	protected void PlayLoopOnlyOnce(CharaAnime anime)
	{
		RunAsyncAndBlockedResume(_PlayLoopOnlyOnce(anime));
	}

	IEnumerator _PlayLoopOnlyOnce(CharaAnime anime)
	{
		animeManager.PlayLoop(anime, true);
		yield return _Wait(GetAnimeLength(anime), null);
	}

	/// <summary>Plays the anime and waits for the length of its clip.</summary>
	protected void PlayAnimeAndWaitTime(CharaAnime anime, bool loop = false, Action onEnd = null)
	{
		RunAsyncAndBlockedResume(_PlayAnimeAndWaitTime(anime, loop), null, onEnd);
	}

	/// <summary>Loops the anime for the time.</summary>
	protected void PlayAnimeAndWaitTime(CharaAnime anime, float time)
	{
		animeManager.PlayLoop(anime, true);
		RunAsyncAndBlockedResume(_Wait(time, null));
	}

	IEnumerator _PlayAnimeAndWaitTime(CharaAnime anime, bool loop)
	{
		if (loop)
		{
			animeManager.PlayLoop(anime, true);
		}
		else
		{
			animeManager.Play(anime, null, true);
		}
		yield return _Wait(GetAnimeLength(anime), null);
	}

	protected void PlayAngryOrHeartBrokenAnimeAsync()
	{
		PlayAnimeAsync(UnityEngine.Random.Range(0, 2) == 0 ? CharaAnime.Angry : CharaAnime.Heartbroken);
	}

	/// <summary>Is glad, then quits the state.</summary>
	protected IEnumerator GladAndQuitRoutine()
	{
		PlayAnimeAsync(CharaAnime.Glad, 2);
		yield return null;
		QuitCurrentState();
		yield return null;
	}

	protected void GladAndQuit()
	{
		RunAsyncAndBlockedResume(GladAndQuitRoutine());
	}

	/// <summary>Glad or farm care, half and half.</summary>
	protected IEnumerator GladOrFarmCare()
	{
		PlayAnimeAsync(UnityEngine.Random.Range(0, 2) == 0 ? CharaAnime.Glad : CharaAnime.FarmCare, 2);
		yield return null;
	}

	/// <summary>One time in chance, the character is glad.</summary>
	protected void SometimeGlad(int chance)
	{
		if (UnityEngine.Random.Range(0, Mathf.Max(chance, 1)) == 0)
		{
			PlayAnimeAsync(CharaAnime.Glad, 2);
		}
	}

	/// <summary>A walking cat's answer to a tap: glad, tumble, angry or surprised, by the CatParam chances.</summary>
	protected IEnumerator WalkTapReaction()
	{
		int per = UnityEngine.Random.Range(0, 100);
		CharaAnime anime = CharaAnime.Surprise;
		if (per < Param.GladInWalkingTap)
		{
			anime = CharaAnime.Glad;
		}
		else if (per < Param.GladInWalkingTap + Param.TumbleInWalkingTap)
		{
			anime = CharaAnime.Tumble;
		}
		else if (per < Param.GladInWalkingTap + Param.TumbleInWalkingTap + Param.AngryInWalkingTap)
		{
			anime = CharaAnime.Angry;
		}
		PlayAnimeAsync(anime);
		yield return null;
	}

	/// <summary>Plays the special (lying) motion count times.</summary>
	protected void PlaySleep(CharaAnime anime, int count)
	{
		PlayAnimeAsync(anime, count);
	}

	/// <summary>Waters the target: turns to it and plays the watering anime.</summary>
	protected IEnumerator Watering(Component target)
	{
		if (target != null)
		{
			SetLookDirectionLR(target.transform.localPosition);
		}
		PlayAnimeAsync(CharaAnime.Watering);
		yield return null;
	}

	/// <summary>
	/// Sleeps for the time, or until an abort is requested or abort (when given) turns true.
	/// </summary>
	protected void PlaySleepingAnimeWithRequestingAbort(float time, ConditionDelegate abort = null)
	{
		RunAsyncAndBlockedResume(_PlaySleeping(time, abort));
	}

	IEnumerator _PlaySleeping(float time, ConditionDelegate abort)
	{
		animeManager.PlayLoop(CharaAnime.Sleeping);
		while (time > 0f && !RequestingAbort() && (abort == null || !abort()))
		{
			yield return null;
			time -= Time.deltaTime;
		}
	}

	/// <summary>Looks left and right in turn for the time, or until an abort is requested.</summary>
	protected void LookAround(float time, bool waitAnime = true, float interval = 1f)
	{
		RunAsyncAndBlockedResume(_LookAround(time, waitAnime, interval));
	}

	IEnumerator _LookAround(float time, bool waitAnime, float interval)
	{
		if (waitAnime)
		{
			animeManager.PlayLoop(CharaAnime.Wait);
		}
		float untilTurn = interval;
		while (time > 0f && !RequestingAbort())
		{
			yield return null;
			time -= Time.deltaTime;
			untilTurn -= Time.deltaTime;
			if (untilTurn <= 0f)
			{
				untilTurn += interval;
				if (Character.IsLeft(character.Direction))
				{
					character.SetRight();
				}
				else
				{
					character.SetLeft();
				}
			}
		}
	}

	/// <summary>Trembles in place for the time, swinging by amplitude every interval.</summary>
	protected void Shudder(float time, float amplitude, float interval)
	{
		RunAsyncAndBlockedResume(_Shudder(time, amplitude, interval));
	}

	IEnumerator _Shudder(float time, float amplitude, float interval)
	{
		Vector3 basePosition = GetPosition();
		float untilSwing = 0f;
		float side = 1f;
		while (time > 0f)
		{
			untilSwing -= Time.deltaTime;
			if (untilSwing <= 0f)
			{
				untilSwing += interval;
				side = -side;
				SetPosition(basePosition + new Vector3(amplitude * side, 0f, 0f));
			}
			yield return null;
			time -= Time.deltaTime;
		}
		SetPosition(basePosition);
	}

	//===================================================================
	// WAIT
	//===================================================================
	protected void WaitForSecond(float time)
	{
		RunAsyncAndBlockedResume(_Wait(time, null));
	}

	/// <summary>Waits for the time; unless isRunning, the anime stops meanwhile.</summary>
	protected void WaitAsync(float time, bool isRunning = true)
	{
		if (!isRunning)
		{
			animeManager.Stop();
		}
		RunAsyncAndBlockedResume(_Wait(time, null));
	}

	/// <summary>Stands waiting for the time.</summary>
	protected void GotoWait(float time)
	{
		animeManager.PlayLoop(CharaAnime.Wait);
		RunAsyncAndBlockedResume(_Wait(time, null));
	}

	IEnumerator _Wait(float time, ConditionDelegate until)
	{
		while (time > 0f && (until == null || !until()))
		{
			yield return null;
			time -= Time.deltaTime;
		}
	}

	//===================================================================
	// STRAIGHT MOVES
	//===================================================================
	/// <summary>
	/// Moves along the points at the speed. anime (when given) loops meanwhile, restarted when
	/// restartAnime; with turn the character faces each piece; with isNormalize each point's z is
	/// taken from its y.
	/// </summary>
	IEnumerator _MoveLiner(IList<Vector3> points, float speed, CharaAnime? anime, bool isNormalize, bool turn, bool restartAnime)
	{
		for (int i = 0; i < points.Count; i++)
		{
			m_MoveOnLastLinear = i == points.Count - 1;
			Vector3 target = isNormalize ? NormalizePosition(points[i]) : points[i];
			Vector3 from = GetPosition();
			Vector3 d = target - from;
			float length = new Vector2(d.x, d.y).magnitude;
			if (turn && length > 0f)
			{
				character.SetDirectionByVector(d);
			}
			if (anime.HasValue && (length > 0f || restartAnime))
			{
				animeManager.PlayLoop(anime.Value, restartAnime);
			}
			float moved = 0f;
			while (speed > 0f && moved < length)
			{
				moved += speed * Time.deltaTime;
				SetPosition(Vector3.Lerp(from, target, moved / length));
				if (moved < length)
				{
					yield return null;
				}
			}
			SetPosition(target);
		}
		m_MoveOnLastLinear = false;
	}

	/// <summary>Moves to the point over the time, without touching the anime or facing.</summary>
	IEnumerator _MoveWithTime(Vector3 target, float time, float? rotate)
	{
		Vector3 from = GetPosition();
		float fromRotate = GetRotate();
		float t = 0f;
		while (t < time)
		{
			t += Time.deltaTime;
			float rate = Mathf.Clamp01(t / time);
			SetPosition(Vector3.Lerp(from, target, rate));
			if (rotate.HasValue)
			{
				SetRotate(Mathf.LerpAngle(fromRotate, rotate.Value, rate));
			}
			if (t < time)
			{
				yield return null;
			}
		}
		SetPosition(target);
		if (rotate.HasValue)
		{
			SetRotate(rotate.Value);
		}
	}

	static Vector3[] _One(Vector3 position)
	{
		return new Vector3[] { position };
	}

	float _WalkSpeed(float rate)
	{
		return character.WalkSpeed * rate;
	}

	float _RunSpeed(float rate)
	{
		return character.RunningSpeed * rate;
	}

	/// <summary>Walks to the point; its z is taken from its y.</summary>
	protected void GotoWalkLiner(Vector3 position, TapReactionContext tapReaction = null)
	{
		GotoWalkLiner(_One(position), tapReaction);
	}

	protected void GotoWalkLiner(IList<Vector3> path, TapReactionContext tapReaction = null)
	{
		float speed = _WalkSpeed(1f);
		_RunMove(_MoveLiner(path, speed, _GetMoveAnime(speed), true, true, false), tapReaction);
	}

	/// <summary>Walks to the point as it is, at speedRate times the walking speed.</summary>
	protected void GotoWalkLinerNoNormalize(Vector3 position, TapReactionContext tapReaction = null, float speedRate = 1f)
	{
		GotoWalkLinerNoNormalize(_One(position), tapReaction, speedRate);
	}

	protected void GotoWalkLinerNoNormalize(Vector3 position, float speedRate)
	{
		GotoWalkLinerNoNormalize(_One(position), null, speedRate);
	}

	protected void GotoWalkLinerNoNormalize(IList<Vector3> path, TapReactionContext tapReaction = null, float speedRate = 1f)
	{
		float speed = _WalkSpeed(speedRate);
		_RunMove(_MoveLiner(path, speed, _GetMoveAnime(speed), false, true, false), tapReaction);
	}

	/// <summary>
	/// Runs to the point; isNormalize takes its z from its y, followLookDirection faces the way
	/// the character runs.
	/// </summary>
	protected void GotoRunningLiner(Vector3 position, bool isNormalize = true, bool followLookDirection = true)
	{
		GotoRunningLiner(_One(position), isNormalize, followLookDirection);
	}

	protected void GotoRunningLiner(IList<Vector3> path, bool isNormalize = true, bool followLookDirection = true)
	{
		float speed = _RunSpeed(1f);
		_RunMove(_MoveLiner(path, speed, _GetMoveAnime(speed), isNormalize, followLookDirection, false), null);
	}

	/// <summary>
	/// Runs to the point as it is (unless isNormalize), at speed times the running speed;
	/// restart_frame starts the run anime over.
	/// </summary>
	protected void GotoRunningLinerNoNormalize(Vector3 position, bool isNormalize = false, float speed = 1f, bool restart_frame = false)
	{
		GotoRunningLinerNoNormalize(_One(position), isNormalize, speed, restart_frame);
	}

	protected void GotoRunningLinerNoNormalize(IList<Vector3> path, bool isNormalize = false, float speed = 1f, bool restart_frame = false)
	{
		float runSpeed = _RunSpeed(speed);
		_RunMove(_MoveLiner(path, runSpeed, _GetMoveAnime(runSpeed), isNormalize, true, restart_frame), null);
	}

	/// <summary>Runs to the point keeping the facing; without changeAnime the anime is kept too.</summary>
	protected void GotoRunningLinerNoDirection(Vector3 position, bool isNormalize = false, bool changeAnime = true, bool restart_frame = false)
	{
		GotoRunningLinerNoDirection(_One(position), isNormalize, changeAnime, restart_frame);
	}

	protected void GotoRunningLinerNoDirection(IList<Vector3> path, bool isNormalize = false, bool changeAnime = true, bool restart_frame = false)
	{
		float speed = _RunSpeed(1f);
		CharaAnime? anime = changeAnime ? _GetMoveAnime(speed) : (CharaAnime?)null;
		_RunMove(_MoveLiner(path, speed, anime, isNormalize, false, restart_frame), null);
	}

	/// <summary>Goes on to the point the way the character moves now: running on if it runs, else walking.</summary>
	protected void KeepGotoNoNormalize(Vector3 position)
	{
		float speed = animeManager.CurrentAnime == CharaAnime.Run ? _RunSpeed(1f) : _WalkSpeed(1f);
		_RunMove(_MoveLiner(_One(position), speed, null, false, true, false), null);
	}

	/// <summary>Walks to the point as it is, or runs when an abort is requested.</summary>
	protected void GotoRunningOrWalkNoNormalizeIfAbort(Vector3 position)
	{
		GotoRunningOrWalkNoNormalizeIfAbort(_One(position));
	}

	protected void GotoRunningOrWalkNoNormalizeIfAbort(IList<Vector3> path)
	{
		if (RequestingAbort())
		{
			GotoRunningLinerNoNormalize(path);
		}
		else
		{
			GotoWalkLinerNoNormalize(path);
		}
	}

	/// <summary>Crawls to the point as it is, at speedRate times the crawling speed.</summary>
	protected void GotoCrawalLinerNoNomalize(Vector3 position, float speedRate = 1f)
	{
		float speed = character.CrawlSpeed * speedRate;
		CharaAnime anime = Character.IsFront(character.Direction) ? CharaAnime.CrawlFront : CharaAnime.CrawlBack;
		_RunMove(_MoveLiner(_One(position), speed, anime, false, false, false), null);
	}

	/// <summary>Moves to the point at the speed with the given loop anime.</summary>
	protected void GotoLinerAssignedCharaAnime(Vector3 position, float speed, CharaAnime anime, bool turn = true, bool baseEndup = true)
	{
		_RunMove(_GotoLinerAssigned(position, speed, anime, turn, baseEndup), null);
	}

	protected void GotoLinerAssignedCharaAnime(Vector3 position, CharaAnime anime)
	{
		GotoLinerAssignedCharaAnime(position, _WalkSpeed(1f), anime);
	}

	/// <summary>baseEndup goes back to waiting on arrival; without it the anime goes on.</summary>
	IEnumerator _GotoLinerAssigned(Vector3 position, float speed, CharaAnime anime, bool turn, bool baseEndup)
	{
		yield return _MoveLiner(_One(position), speed, anime, false, turn, false);
		if (baseEndup)
		{
			animeManager.PlayLoop(CharaAnime.Wait);
		}
	}

	/// <summary>Walks to the point (normalized); while it walks, taps are answered only when tapEnable.</summary>
	protected void GotoCustomerWalkLiner(Vector3 position, bool tapEnable)
	{
		GotoWalkLiner(position, _CustomerTap(tapEnable));
	}

	protected void GotoCustomerRunningLiner(Vector3 position, bool tapEnable, bool isNormalize = true)
	{
		float speed = _RunSpeed(1f);
		_RunMove(_MoveLiner(_One(position), speed, _GetMoveAnime(speed), isNormalize, true, false), _CustomerTap(tapEnable));
	}

	TapReactionContext _CustomerTap(bool tapEnable)
	{
		return tapEnable ? null : TapReactionContext.CreateImmediate(delegate { });
	}

	/// <summary>Moves to the point at the speed, keeping anime and facing.</summary>
	protected void MoveLinearAsync(Vector3 position, float speed)
	{
		_RunMove(_MoveLiner(_One(position), speed, null, false, false, false), null);
	}

	protected void MoveLinearAsyncWithTime(Vector3 position, float time)
	{
		_RunMove(_MoveWithTime(position, time, null), null);
	}

	/// <summary>
	/// Goes along the path, each leg the way its point says (walk, run or jump), walking and
	/// running at speedRate times their speeds.
	/// </summary>
	protected void MovePathAsync(MovePath path, float speedRate)
	{
		_RunMove(_MovePath(path, speedRate), null);
	}

	IEnumerator _MovePath(MovePath path, float speedRate)
	{
		foreach (MovePath.Point point in path.points)
		{
			if (point.type == MovePath.Type.Jump)
			{
				yield return _Jump(point.position, true);
			}
			else
			{
				float speed = point.type == MovePath.Type.Running ? _RunSpeed(speedRate) : _WalkSpeed(speedRate);
				yield return _MoveLiner(_One(point.position), speed, _GetMoveAnime(speed), false, true, false);
			}
		}
	}

	/// <summary>Moves to the point at the speed, tilting to the angle on the way.</summary>
	protected void MoveRotateLinearAsync(Vector3 position, float rotate, float speed)
	{
		Vector3 d = position - GetPosition();
		float time = speed > 0f ? new Vector2(d.x, d.y).magnitude / speed : 0f;
		_RunMove(_MoveWithTime(position, time, rotate), null);
	}

	//===================================================================
	// ANIME WITH MOTION
	//===================================================================
	/// <summary>
	/// Follows base() + offset for the time (the anime's length when time is negative), moving from
	/// where it starts with the easing, while the anime plays once (or loops).
	/// </summary>
	IEnumerator _AnimeAndMove(CharaAnime anime, bool loop, GetBasePositionDelegate target, Vector3 offset, float? rotate, float time, iTween.EaseType? ease)
	{
		if (loop)
		{
			animeManager.PlayLoop(anime, true);
		}
		else
		{
			animeManager.Play(anime, null, true);
		}
		if (time < 0f)
		{
			time = GetAnimeLength(anime);
		}
		Vector3 from = GetPosition();
		float fromRotate = GetRotate();
		float t = 0f;
		while (t < time)
		{
			t += Time.deltaTime;
			float rate = _Ease(ease, Mathf.Clamp01(t / time));
			SetPosition(Vector3.LerpUnclamped(from, target() + offset, rate));
			if (rotate.HasValue)
			{
				SetRotate(Mathf.LerpAngle(fromRotate, rotate.Value, rate));
			}
			if (t < time)
			{
				yield return null;
			}
		}
		SetPosition(target() + offset);
		if (rotate.HasValue)
		{
			SetRotate(rotate.Value);
		}
	}

	static float _Ease(iTween.EaseType? ease, float t)
	{
		if (!ease.HasValue)
		{
			return t;
		}
		switch (ease.Value)
		{
			case iTween.EaseType.easeInQuad:
				return t * t;
			case iTween.EaseType.easeInCubic:
				return t * t * t;
			case iTween.EaseType.easeOutCubic:
				return 1f - (1f - t) * (1f - t) * (1f - t);
			default:
				return t;
		}
	}

	protected void PlayAnimeAndMoveAsync(CharaAnime anime, Vector3 position)
	{
		PlayAnimeAndMoveAsync(anime, position, -1f);
	}

	protected void PlayAnimeAndMoveAsync(CharaAnime anime, Vector3 position, float time)
	{
		RunAsyncAndBlockedResume(_AnimeAndMove(anime, false, () => position, Vector3.zero, null, time, null));
	}

	protected void PlayAnimeAndMoveAsync(CharaAnime anime, GetBasePositionDelegate basePosition, Vector3 offset, float time)
	{
		RunAsyncAndBlockedResume(_AnimeAndMove(anime, false, basePosition, offset, null, time, null));
	}

	protected void PlayAnimeAndMoveAsync(CharaAnime anime, GetBasePositionDelegate basePosition, Vector3 offset, iTween.EaseType ease, float time)
	{
		RunAsyncAndBlockedResume(_AnimeAndMove(anime, false, basePosition, offset, null, time, ease));
	}

	/// <summary>Loops the anime while moving to the point at the walking speed.</summary>
	protected void PlayLoopAnimeAndMoveAsync(CharaAnime anime, Vector3 position)
	{
		Vector3 d = position - GetPosition();
		PlayLoopAnimeAndMoveAsync(anime, position, new Vector2(d.x, d.y).magnitude / Mathf.Max(character.WalkSpeed, Mathf.Epsilon));
	}

	protected void PlayLoopAnimeAndMoveAsync(CharaAnime anime, Vector3 position, float time)
	{
		RunAsyncAndBlockedResume(_AnimeAndMove(anime, true, () => position, Vector3.zero, null, time, null));
	}

	/// <summary>Plays the anime once while moving to the point and tilting to the angle.</summary>
	protected void PlayAnimeAndTransformAsync(CharaAnime anime, Vector3 position, float rotate)
	{
		PlayAnimeAndTransformAsync(anime, position, rotate, -1f);
	}

	protected void PlayAnimeAndTransformAsync(CharaAnime anime, Vector3 position, float rotate, float time, TapReactionContext tapReaction = null)
	{
		RunAsyncAndBlockedResume(_AnimeAndMove(anime, false, () => position, Vector3.zero, rotate, time, null), tapReaction);
	}

	protected void PlayLoopAnimeAndTransformAsync(CharaAnime anime, Vector3 position, float time)
	{
		RunAsyncAndBlockedResume(_AnimeAndMove(anime, true, () => position, Vector3.zero, null, time, null));
	}

	protected void PlayLoopAnimeAndTransformAsync(CharaAnime anime, Vector3 position, float rotate, float time)
	{
		RunAsyncAndBlockedResume(_AnimeAndMove(anime, true, () => position, Vector3.zero, rotate, time, null));
	}

	/// <summary>Like PlayLoopAnimeAndTransformAsync; taps on the way get the default reaction only when tapEnable.</summary>
	protected void PlayLoopAnimeAndTransformAsyncWithTapReaction(CharaAnime anime, Vector3 position, float rotate, float time, bool tapEnable)
	{
		TapReactionContext tapReaction = tapEnable ? DefaultTapReaction : TapReactionContext.CreateImmediate(delegate { });
		RunAsyncAndBlockedResume(_AnimeAndMove(anime, true, () => position, Vector3.zero, rotate, time, null), tapReaction);
	}

	//===================================================================
	// JUMP
	//===================================================================
	/// <summary>
	/// Flies in an arc from from() to to() + offset (both followed while they move), height above
	/// the straight line along Character.JumpVector, at speed units per second; the Jump2 anime
	/// loops meanwhile. onEnd is called on landing.
	/// </summary>
	IEnumerator _JumpMotion(GetBasePositionDelegate from, GetBasePositionDelegate to, Vector3 offset, float speed, float height, Action onEnd)
	{
		animeManager.PlayLoop(CharaAnime.Jump2, true);
		Vector3 d = to() + offset - from();
		float length = new Vector2(d.x, d.y).magnitude + 2f * Mathf.Abs(height);
		float time = speed > 0f ? length / speed : 0f;
		float t = 0f;
		while (t < time)
		{
			t += Time.deltaTime;
			float rate = Mathf.Clamp01(t / time);
			Vector3 line = Vector3.Lerp(from(), to() + offset, rate);
			SetPosition(line + Character.JumpVector * (height * 4f * rate * (1f - rate)));
			if (t < time)
			{
				yield return null;
			}
		}
		SetPosition(to() + offset);
		if (onEnd != null)
		{
			onEnd();
		}
	}

	protected void PlayJumpMotionAsync(Vector3 position, float speed = DEFAULT_JUMP_SPEED, float height = DEFAULT_JUMP_HEIGHT, Action onEndRequest = null)
	{
		Vector3 start = GetPosition();
		RunAsyncAndBlockedResume(_JumpMotion(() => start, () => position, Vector3.zero, speed, height, onEndRequest));
	}

	/// <summary>Jumps from a moving thing (from() + offset) down to the ground point.</summary>
	protected void PlayJumpMotionToGroundAsync(Vector3 position, GetBasePositionDelegate from, Vector3 offset, float speed = DEFAULT_JUMP_SPEED, float height = DEFAULT_JUMP_HEIGHT)
	{
		PlayJumpMotionToGroundAsync(() => position, from, offset, speed, height);
	}

	protected void PlayJumpMotionToGroundAsync(GetBasePositionDelegate position, GetBasePositionDelegate from, Vector3 offset, float speed = DEFAULT_JUMP_SPEED, float height = DEFAULT_JUMP_HEIGHT)
	{
		RunAsyncAndBlockedResume(_JumpMotion(() => from() + offset, position, Vector3.zero, speed, height, null));
	}

	/// <summary>Jumps onto a moving thing, landing on target() + offset.</summary>
	protected void PlayJumpMotionToDynamicObjectAsync(GetBasePositionDelegate target, Vector3 offset, float speed = DEFAULT_JUMP_SPEED, float height = DEFAULT_JUMP_HEIGHT)
	{
		Vector3 start = GetPosition();
		RunAsyncAndBlockedResume(_JumpMotion(() => start, target, offset, speed, height, null));
	}

	/// <summary>
	/// A whole jump to the point: takes off (Jump1), flies, lands (Jump3). turn faces the point,
	/// isNormalize takes its z from its y.
	/// </summary>
	protected void Jump(Vector3 position, bool turn = false, bool isNormalize = false)
	{
		RunAsyncAndBlockedResume(_Jump(isNormalize ? NormalizePosition(position) : position, turn));
	}

	IEnumerator _Jump(Vector3 position, bool turn)
	{
		if (turn)
		{
			SetLookDirection(position);
		}
		PlayAnimeAsync(CharaAnime.Jump1);
		yield return null;
		PlayJumpMotionAsync(position);
		yield return null;
		PlayAnimeAsync(CharaAnime.Jump3);
		yield return null;
	}
}
