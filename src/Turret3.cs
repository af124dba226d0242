/*
 * Manages a turret decoration that several characters enter one after another. Each character gets
 * a deep-copied set of route templates whose points have been run through TransformPoint, and the
 * turret counts how many are inside. IsUsable admits a character into the next routine slot.
 * Finish or KillPlay releases them, and when the last one leaves the looping sound effect stops
 * and the main background music fades back in. SummonVisitor pulls nearby walking characters in as
 * onlookers. GetLastRouteAction decides when to act, using the recorded routes or a timer. The
 * canPlaySe flag gates new entries: only the CanPlaySe setter clears it, and Awake, KillPlay and
 * the last Finish set it again.
 */
using UnityEngine;
using System;
using System.Linq;
using System.Collections.Generic;
using System.Runtime.CompilerServices;

public class Turret3 : DecopartsManager
{
	[SerializeField]public Vector3[] m_ExitPoints;
	[SerializeField]public Vector3 m_EntryPoint;
	[SerializeField]public Vector3 m_BaseOffset = new Vector3(0f, 0f, 0.012f);
	[SerializeField]public Vector3 m_JumpOffset;
	[SerializeField]public float m_JumpSpeed = 7.2f;
	[SerializeField]public float m_PlayTime;
	[SerializeField]public float m_WaitTimeOnTop = 0.5f;
	[SerializeField]private bool simultaneousUse;
	[SerializeField]private CharacterState currentState = CharacterState.Decoparts_Turret3;
	[SerializeField]private SoundManager.SE currentSound;
	[SerializeField]private int m_MaxEnteringCount = 7;
	[SerializeField]public float m_LimitTime = 10.0f;
	/// <summary>
	/// Number of characters currently inside. It also selects the m_param template and m_ExitPoints
	/// entry for the next entrant, so m_ExitPoints needs at least as many elements as m_param.
	/// </summary>
	private int m_EnteringCount;
	/// <summary>
	/// Seconds accumulated by _GetLimitTimer. It goes back to zero whenever the turret is left or
	/// killed.
	/// </summary>
	private float limitTime;
	[SerializeField]public Turret3.RoutineParam[] m_param;
	[SerializeField]public List<Turret3.Route> m_currentRoutes;
	/// <summary>
	/// Bounds in seconds for the random m_PlayTime chosen on each entry.
	/// </summary>
	private float minActionTime = 30.0f;
	private float maxActionTime = 90.0f;
	
	public bool Playing { get; private set; }
	
	private int used;
	
	[SerializeField]private Vector3[] m_VisitorPoints;
	[SerializeField]private Vector3[] m_VisitorStartPoints;
	[SerializeField]private Vector3[] m_VisitorExitPoints;
	
	private bool canPlaySe;
	
	public bool CanPlaySe
	{
		get
		{
			return canPlaySe;
		}
		set
		{
			canPlaySe = value;
		}
	}
	
	
	public class VisitorParam
	{
		public Turret3 m_Instance;
		public Vector3 m_Offset;
		public Vector3 m_ActionPoint;
		public Vector3 m_ExitPoint;
	}
	
	[SerializeField]
	public enum ActionType
	{
		RUN,
		JUMP,
		ACTION,
		TURRET,
		TURRET_BACK,
		WAIT
	}
	
	[Serializable]
	public class Route : ICloneable
	{
		public Vector3 p;
		public Vector3 bezierOffset;
		public Turret3.ActionType actionType;
		public float runningSpeed = 1f;
		public bool action;
		public bool end;
		public bool turretHandInitialize;
		
		public object Clone()
		{
			return this.MemberwiseClone();
		}
	}
	
	[Serializable]
	public class RoutineParam : ICloneable
	{
		public Turret3.Route[] routes;
		public Turret3.Route[] action;
		public Turret3.Route[] exit;
		public Vector3 entryPoint;
		public bool used;
		public int index;
		public int useFlag;
		
		/// <summary>
		/// Copies each Route so that the copy can be rewritten in place. A null array throws, so
		/// routes, action and exit must all be set on every template.
		/// </summary>
		private static Turret3.Route[] RoutesClone(Turret3.Route[] routes)
		{
			Turret3.Route[] clones = new Turret3.Route[routes.Length];
			for (int i = 0; i < clones.Length; i++)
			{
				clones[i] = (Turret3.Route)routes[i].Clone();
			}
			return clones;
		}
		
		/// <summary>
		/// MemberwiseClone alone would share the three arrays, so each is replaced with an array of
		/// cloned Routes. Route holds only value fields, so editing a copy's points never alters
		/// the serialized template.
		/// </summary>
		public object Clone()
		{
			Turret3.RoutineParam routineParam = (Turret3.RoutineParam)this.MemberwiseClone();
			routineParam.routes = Turret3.RoutineParam.RoutesClone(this.routes);
			routineParam.action = Turret3.RoutineParam.RoutesClone(this.action);
			routineParam.exit = Turret3.RoutineParam.RoutesClone(this.exit);
			return routineParam;
		}
	}
	
	public override Vector3[] GetEntryPoints()
	{
		return this.RevisionTurn(new Vector3[]
		{
			this.m_EntryPoint
		});
	}
	
	public override bool IsBusy()
	{
		return this.m_EnteringCount > 0;
	}
	
	public override bool IsAllBusy()
	{
		// Full once every m_param slot holds a character. With three templates, the fourth
		// IsUsable call is refused.
		return this.m_EnteringCount >= this.m_param.Length;
	}
	
	/// <summary>
	/// The index is ignored: the turret has a single entry point, so busyness is all-or-nothing.
	/// </summary>
	public override bool IsBusyByEntryPoint(int i)
	{
		return this.IsAllBusy();
	}
	
	public override bool IsPlayingAnimation()
	{
		return this.IsAllBusy();
	}
	
	public void Finish(int useFlag)
	{
		// The count is clamped at zero after the zero check, so an extra Finish never leaves it
		// negative. LeaveVisitor runs on every call, not only the last, so it resets Playing, the
		// timer and the route list shared by all riders.
		this.m_EnteringCount--;
		// Only the last leaver stops the sound and re-opens entry through canPlaySe.
		if(this.m_EnteringCount == 0){
			canPlaySe = true;
			StopSE();
		}
		if (this.m_EnteringCount < 0)
		{
			this.m_EnteringCount = 0;
		}
		this.LeaveVisitor();
	}
	
	/// <summary>
	/// Empties the turret at once. Because the count is already zero, a later Finish is clamped
	/// back to zero.
	/// </summary>
	public void KillPlay()
	{
		this.m_EnteringCount = 0;
		this.limitTime = 0;
		canPlaySe = true;
		this.LeaveVisitor();
		StopSE();
	}
	
	private void Awake()
	{
		base.Awake();
		this.m_EnteringCount = 0;
		this.limitTime = 0;
		this.used = 0;
		canPlaySe = true;
		m_currentRoutes = new List<Route>();
		SoundDelayLoad((SEClips)currentSound);
	}
	
	/// <summary>
	/// Rewrites each route point in place through TransformPoint. Because it mutates the routes, it
	/// must only be given cloned routes.
	/// </summary>
	private void _NormalizeRoutes(Turret3.Route[] routes)
	{
		for (int i = 0; i < routes.Length; i++)
		{
			routes[i].p = this.TransformPoint(routes[i].p);
		}
	}
	
	public void SetCurrentLastRoute(Route route,int index)
	{
		m_currentRoutes.Add(route);
	}
	
	/// <summary>
	/// When exactly m_MaxEnteringCount routes are recorded, it scans them in order. It returns true
	/// at the first route flagged action, and false at the first null or if none is flagged. Any
	/// other count falls back to the timer.
	/// </summary>
	public bool GetLastRouteAction()
	{
		if(m_currentRoutes.Count == m_MaxEnteringCount){
			for(int i = 0;i < m_currentRoutes.Count;i++){
				if(m_currentRoutes[i] == null){
					return false;
				}
				if(m_currentRoutes[i].action){
					return true;
				}
			}
			return false;
		}else{
			return _GetLimitTimer();
		}
	}
	
	/// <summary>
	/// The check comes before adding, so the call that crosses the limit still returns false. With
	/// m_LimitTime 10 and limitTime 9.99, a 0.02 s frame makes it 10.01 and returns false; the next
	/// call returns true.
	/// </summary>
	private bool _GetLimitTimer()
	{
		if(!(limitTime >= m_LimitTime)){
			limitTime += Time.deltaTime;
			return false;
		}else{
			return true;
		}
	}
	
	public void LeaveVisitor()
	{
		this.Playing = false;
		this.used = 0;
		limitTime = 0;
		m_currentRoutes.Clear();
	}
	
	/// <summary>
	/// Asks for as many nearby free characters as there are visitor start points, excluding the
	/// player. The three visitor point arrays therefore need at least that many entries, and
	/// returned character j gets the turned points at index j.
	/// </summary>
	public void SummonVisitor(Character player)
	{
		this.Playing = true;
		int[] visitorOrder = new int[this.m_VisitorStartPoints.Length];
		Character[] nearFreeCat = CatController.GetNearFreeCat(base.transform.localPosition, visitorOrder.Length, new Character[]
		{
			player
		}, false);
		for (int i = 0; i < visitorOrder.Length; i++)
		{
			visitorOrder[i] = i;
		}
		ArrayUtility_.Shuffle<int>(visitorOrder);
		for (int j = 0; j < nearFreeCat.Length; j++)
		{
			Turret3.VisitorParam visitorParam = new Turret3.VisitorParam();
			visitorParam.m_Instance = this;
			visitorParam.m_Offset = this.RevisionTurn(this.m_VisitorStartPoints[j]);
			visitorParam.m_ActionPoint = this.RevisionTurn(this.m_VisitorPoints[j]);
			visitorParam.m_ExitPoint = this.RevisionTurn(this.m_VisitorExitPoints[j]);
			// Only characters that are walking and not already riding the turret become visitors.
			// Others are skipped, but they still use up their point index.
			if (nearFreeCat[j].State != CharacterState.Decoparts_Turret3)
			{
				if (nearFreeCat[j].State == CharacterState.Walk)
				{
					nearFreeCat[j].ChangeState(CharacterState.Decoparts_TurretVisitor3, visitorParam, false);
				}
			}
		}
	}
	
	/// <summary>
	/// Entry is refused with null if the turret is full, the sound gate is closed, there are no
	/// templates, the character is too far from the turned entry point, or the first template is
	/// flagged used.
	/// </summary>
	protected override DecopartsManager.Param IsUsable(Character chara)
	{
		if (this.IsAllBusy())
		{
			return null;
		}
		if(!canPlaySe){
			return null;
		}
		Vector3 offset = chara.transform.localPosition - base.transform.localPosition;
		Vector3 entryPoint = this.RevisionTurn(this.m_EntryPoint);
		if (0 >= this.m_param.Length)
		{
			return null;
		}
		if ((entryPoint - offset).sqrMagnitude > DecopartsManager.ENTRY_DISTANCE_LIMIT_SQR)
		{
			return null;
		}
		if (this.m_param[0].used)
		{
			return null;
		}
		// Random.Range with floats returns a value from 30 to 90 inclusive.
		this.m_PlayTime = UnityEngine.Random.Range(minActionTime,maxActionTime);
		// The slot is the current count, so the first entrant gets m_param[0] and m_ExitPoints[0],
		// the second gets index 1, and so on. The count is raised only after the param is built.
		Turret3.RoutineParam routineParam = (Turret3.RoutineParam)this.m_param[this.m_EnteringCount].Clone();
		this._NormalizeRoutes(routineParam.routes);
		this._NormalizeRoutes(routineParam.action);
		this._NormalizeRoutes(routineParam.exit);
		routineParam.entryPoint = base.TransformPoint(this.m_ExitPoints[this.m_EnteringCount]);
		routineParam.index = this.m_EnteringCount;
		routineParam.used = true;
		this.m_EnteringCount++;
		return CreateParam(currentState, routineParam);
	}
	
	public void PlaySE()
	{
		SoundManager.GetInstance().StopAllSE();
		// Every sound effect is stopped first so only this turret's loop is heard, and the
		// background music fades out over one second.
		SoundManager.GetInstance().PlayLoop(currentSound,SoundManager.ObjectManagerToSubIndex(GetComponent<ObjectManager>()));
		SoundManager.GetInstance().FadeoutBGM(1.0f, null);
	}
	
	public void StopSE()
	{
		// Destroys the audio children whose names end with this part's coordinate, then stops the
		// sub-index channel. The main music fades back in only when no BGM is current.
		AudioSource[] compo = SoundManager.GetInstance().GetComponentsInChildren<AudioSource>();
		for(int i = 0;i < compo.Length;i++){
			if(compo[i].name == "SE(Clone)_" + GetComponent<ObjectManager>().m_Coord){
				GameObject.Destroy(compo[i].gameObject);
			}
		}
		SoundManager.GetInstance().StopSE(SoundManager.ObjectManagerToSubIndex(GetComponent<ObjectManager>()));
		if(SoundManager.GetInstance().getCurrentBGM() == null)
			SoundManager.GetInstance().FadeinBGM(1.0f, SoundManager.GetMainBGM(), null);
	}
	
	public bool IsAnimating()
	{
		return GetComponent<Animation>().isPlaying;
	}
	
	public void TurretAime()
	{
		// Nothing happens while any clip is playing, so repeated calls do not restart the motion
		// midway.
		if(!IsAnimating())GetComponent<Animation>().Play("TurretMove");
	}
}
