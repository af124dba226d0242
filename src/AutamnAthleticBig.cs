using UnityEngine;
using System;

public class AutamnAthleticBig : DecopartsManager
{
	public enum ActionType
	{
		RUN,
		JUMP,
		SLIDE,
		TUMBLE,
		ROPE,
		CRAWL,
		ACTION
	}

	public enum State
	{
		START,
		WAIT,
		ROPE,
		SLIDE,
		END
	}

	public enum ActorType
	{
		CRAWL_VISITOR,
		ROPE_VISITOR_LEFT,
		ROPE_VISITOR_RIGHT,
		NONE
	}

	[Serializable]
	public class Route : System.ICloneable
	{
		public Vector3			point;				//Point move to
		public float			slideSpeed	= 2f;	//Speed type slide
		public float			runningSpeed= 1f;	//Speed type running
		public float			jumpHeight	= 0f;	//Default jump height
		public bool				slidePoint	= false;//Slide point
		public bool				standBy		= false;//Standby point
		public bool				end			= false;//End point
		public bool				interruption= false;
		public Vector3			crawlOffset	= Vector3.zero;	//Offset crawl process type
		public ActionType		actionType	= 0;	//Action type

		public object Clone()
		{
			return this.MemberwiseClone();
		}
	}

	[Serializable]
	public class RoutineParam : ICloneable
	{
		public Route[] 		routes;				//Route info
		public Route[]		slide;				//Route slide
		public Vector3		entryPoint;			//Entry point
		public Vector3		endPoint;			//End point
		public int 			useFlag;			//Avoid other actor touch too
		public int			index;				//index to free list
		public float		timer;				//Timer wait process
		public bool			Playing		= false;//Is playing
		public State		State;				//Current state
		public ActorType	Ctype;				//Character type

		static Route[] RoutesClone( Route[] routes )
		{
			Route[]	ret	= new Route[ routes.Length ];
			for( int i = 0; i < ret.Length; i++ )
				ret[i]	= (Route)routes[i].Clone();
			return ret;
		}

		public object Clone()
		{
			RoutineParam	ret	= (RoutineParam)this.MemberwiseClone();
			// Both route arrays are copied again by hand, because MemberwiseClone would leave them
			// shared between visitors.
			ret.routes	= RoutesClone( routes );
			ret.slide	= RoutesClone( slide );
			return ret;
		}
	}

	//Public variable
	public			Vector3[]				m_EntryPoints;		//Position start process
	public			Vector3[]				m_EndPoints;		//Position end process
	public			ActorType[]				m_ActorTypes;		//Actor type   -- <( 0 : Crawl, 1 : Rope Left, 2 : Rope right ) >
	public			Vector3					m_SitdownOffset;	//Position sit down offset
	public			Vector3					m_TumbleOffset;		//Position tumble effect offset
	public			Vector3					m_BaseOffset 		= new Vector3( 0f, 0f, 0.012f );
	public			Vector3					m_JumpOffset;		//Position jump offset
	public			Vector3					m_SlideEndOffset;	//Position end slide effect
	public			float					jumpSpeed			= 7.2f;	//Speed run by jump
	public			float					slideSpeed			= 2f;	//Speed run by slide
	public			float					sitdownTime;				//Time sit down
	public			float					tumbleTime;					//Time tumble
	public			float					endParsent			= 30f;	//Parsent use end block
	public			float					waitTimeOnTop		= 0.5f;	//Time for wait at top routine
	public			float					reverseParsent		= 100f;	//Parsent reverse
	public			float					tumblePercent		= 50f;	//Parsent do tumble action
	public			float					minPlayTime			= 10f;	//Min time play
	public			float					maxPlayTime			= 20f;	//Max time play
	public			float					waitTime			= 10f;	//Wait time
	[SerializeField]
	private			RoutineParam[]			m_param;
	[SerializeField]
	private			bool					simultaneousUse		;		//Avoid process by the other porcess play
	[SerializeField]
	private			CharacterState			m_CurrentState		= CharacterState.Decoparts_AutamnAthleticBig;
	//Private variable
	[SerializeField]
	private 		RoutineParam[]			m_HasRoute			;		//List is playing our current

	private			int						used				= 0;

	//Public function
	public override Vector3[] GetEntryPoints()
	{
		return RevisionTurn( m_EntryPoints );
	}

	public override bool IsBusy()
	{
		return used != 0;
	}

	public override bool IsAllBusy()
	{
		// Same bitmask rule as the small course: entry point i owns bit 1 << i, and two entry
		// points count as full at used == 3.
		return		( !simultaneousUse && used != 0 )
				||	(  simultaneousUse && used == (1 << m_EntryPoints.Length ) - 1 );
	}

	public override bool IsPlayingAnimation()
	{
		return simultaneousUse ? IsAllBusy() : IsBusy();
	}

	public override bool IsBusyByEntryPoint( int entryPointIndex )
	{
		if( simultaneousUse )
			return (1 << entryPointIndex & used ) != 0;
		else
			return used != 0;
	}

	public bool CanStateSlide()
	{
		var count = 0;
		for( int i = 0 ; i < m_HasRoute.Length ; i++ ) {
			if(m_HasRoute[i] == null )continue;
			// True while any visitor is sliding; with every slot null the result is false.
			if( m_HasRoute[i].State == State.SLIDE ) {
				count++;
			}
		}
		return count > 0;
	}

	public bool CanStateWait()
	{
		var count = 0;
		for( int i = 0 ; i < m_HasRoute.Length ; i++ ) {
			if(m_HasRoute[i] == null )continue;
			if( m_HasRoute[i].State == State.WAIT ) {
				count++;
			}
		}
		return !( count == 0 );
	}

	public bool HasStateRopeLeft()
	{
		var count		= 0;
		for( int i = 0 ; i < m_HasRoute.Length ; i++ ) {
			if(m_HasRoute[i] == null )continue;
			if( m_HasRoute[i].Playing && m_HasRoute[i].Ctype == ActorType.ROPE_VISITOR_LEFT ) {
				count++;
			}
		}
		// These three checks need two or more playing actors of one type, not just one; a single
		// actor returns false.
		return count > 1;
	}

	public bool HasStateRopeRight()
	{
		var count		= 0;
		for( int i = 0 ; i < m_HasRoute.Length ; i++ ) {
			if(m_HasRoute[i] == null )continue;
			if( m_HasRoute[i].Playing && m_HasRoute[i].Ctype == ActorType.ROPE_VISITOR_RIGHT ) {
				count++;
			}
		}
		return count > 1;
	}

	public bool HasStateCrawl()
	{
		var count		= 0;
		for( int i = 0 ; i < m_HasRoute.Length ; i++ ) {
			if(m_HasRoute[i] == null )continue;
			if(m_HasRoute[i].Playing && m_HasRoute[i].Ctype == ActorType.CRAWL_VISITOR ) {
				count++;
			}
		}
		return count > 1;
	}

	/// <summary>
	/// Gets the wait character count.
	/// </summary>
	public int GetWaitCharacterCount()
	{
		var count = 0;
		for( int i = 0 ; i < m_HasRoute.Length ; i++ ) {
			if(m_HasRoute[i] == null )continue;
			if( m_HasRoute[i].State == State.WAIT ) {
				count++;
			}
		}
		return count;
	}

	public bool CanTumble()
	{
		// The int overload gives 0 to 99, so tumblePercent 50 gives exactly 50 hits out of 100; 0
		// never tumbles and 100 or more always does.
		var roll = UnityEngine.Random.Range ( 0 , 100 );
		return roll < (float)tumblePercent;
	}
	
	protected override void Awake()
	{
		base.Awake();
		// m_HasRoute runs parallel to m_param; slot i holds the live param of the visitor who
		// entered through entry point i, or null.
		m_HasRoute	= new RoutineParam[ m_param.Length ];
		used		= 0;
	}

	/* Callback finish process, free memory */
	public void Finish( int pUseFlag, int pIndex )
	{
		used &= ~pUseFlag;
		// Only slot pIndex is cleared; its bit and its slot are released together so the busy
		// checks and the state queries stay in step.
		for( int i = 0 ; i < m_HasRoute.Length ; i++ ) {
			if( i == pIndex ) {
				m_HasRoute[i] = null;
			}
		}
	}

	public void OnMove()
	{
		// Wipes every slot and bit after the object is moved, without waiting for the visitors to
		// call Finish.
		m_HasRoute	= new RoutineParam[ m_param.Length ];
		used		= 0;
	}

	void _NormalizeRoutes( Route[] routes )
	{
		for( int i = 0; i < routes.Length; i++ )
			routes[i].point	= TransformPoint( routes[i].point );
	}

	//Protect function
	protected override DecopartsManager.Param IsUsable( Character chara )
	{
		//Return null if other actor process is running
		if( !simultaneousUse && used != 0 )
			return null;
		
		Vector3 charaPos	= chara.transform.localPosition - transform.localPosition;
		for( int i = 0; i < m_EntryPoints.Length; i++ ) 
		{
			var entryPoint	= RevisionTurn( m_EntryPoints[i] );
			int useFlag		= 1 << i;
			if( (useFlag & used) != 0 )continue;
			if( (entryPoint-charaPos).sqrMagnitude > ENTRY_DISTANCE_LIMIT_SQR )continue;
			
			used					|= useFlag;
			// Both routes and slide are deep-copied by Clone, so the world-space conversion below
			// changes only this visitor's copy.
			RoutineParam param		= (RoutineParam)m_param[i].Clone();	//Clone for using each person
			param.State				= State.START;						//State for init process
			param.useFlag			= useFlag;					//User flag
			param.index				= i;						//Index memory
			// Unlike the small course, the entry and end points go through TransformPoint rather
			// than RevisionTurn.
			param.entryPoint		= TransformPoint( m_EntryPoints[i] );	//Transform point from local to world
			param.endPoint			= TransformPoint( m_EndPoints[i] );		//Transform point from local to world
			// m_EntryPoints, m_EndPoints, m_ActorTypes and m_param are read by the same index, so
			// they must all have at least as many elements as there are entry points.
			param.Ctype				= m_ActorTypes[i];						//Get Character type current process
			_NormalizeRoutes( param.routes );
			_NormalizeRoutes( param.slide );
			m_HasRoute[i]			= param;								//Init has current parameter
			return CreateParam( m_CurrentState, param );
		}
		return null;
	}
}
