/*
 * Runs an autumn athletics decoration where each entry point is a lane that a nearby character can
 * claim. Claims are kept as bits in used, one per entry point. IsUsable sets a bit and hands the
 * character a cloned, rotated route, and Finish clears the bit with the same flag. With
 * simultaneousUse off, any claim blocks the whole piece; with it on, lanes fill independently.
 */
using UnityEngine;
using System;

public class AutamnAthletic : DecopartsManager
{
	public enum ActionType
	{
		Walk,
		Run,
		Jump,
		Swing,
		SitUp,
	}
	[Serializable]
	public class Route : System.ICloneable
	{
		public Vector3			p;
		public float			speed		= 1f;
		public Vector3[]		movePath;
		public ActionType		type		= 0;
		public bool				turn		= false;
		public bool				front		= false;
		public bool				end		= false;
		public bool				waitPoint1	= false;
		public bool				waitPoint2	= false;
		public float			jumpTurnRate= 0.5f;

		public object Clone()
		{
			return this.MemberwiseClone();
		}
	}

	[Serializable]
	public class RoutineParam : ICloneable
	{
		public Vector3		entryPoint;
		public Vector3		exitPoint;
		public Route[]		landingPoints;
		public Vector3		actionPoint;
		public int			useFlag;
		public float		sitTime;
		public bool 		reverse 	= false;
		public bool 		swing 	= false;
		/// <summary>
		/// Copies each route separately, so per-character edits to landing points leave the
		/// serialized template untouched.
		/// </summary>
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
			// MemberwiseClone would leave the array shared, so landingPoints is replaced with
			// copies before _NormalizeRoutes rewrites them.
			ret.landingPoints	= RoutesClone( landingPoints );
			return ret;
		}
	}

	[SerializeField]
	private bool					simultaneousUse		= false;
	public Vector3[]				m_EntryPoints;
	public Vector3[]				m_SitPoints;
	public Vector3[]				m_ExitPoints;
	public RoutineParam[]			m_Param;
	[SerializeField]
	private CharacterState			changeState			= CharacterState.Decoparts_AutamnAthletic;

	private int						used				= 0;
	public float m_SitTime = 0.2f;

	[SerializeField] private GameObject swing;
	[SerializeField] public Vector3 swingFromPoint;
	[SerializeField] public Vector3 swingToPoint;
	[SerializeField] public float swingSpeed;
	[SerializeField] public Vector3 charaOffset;
	[SerializeField] public float acceleration ;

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
		// With three entry points, all-busy under simultaneous use means used equals 7, which is
		// binary 111.
		return			( !simultaneousUse && used != 0 )
					||	(  simultaneousUse && used == (1 << m_EntryPoints.Length ) - 1 );
	}

	public override bool IsPlayingAnimation()
	{
		return simultaneousUse ? IsAllBusy() : IsBusy();
	}

	public override bool IsBusyByEntryPoint( int entryPointIndex )
	{
		// Shift binds tighter than the bitwise and. For entry 1 with used at 5 (binary 101), 2 & 5
		// gives 0, so entry 1 is free.
		if( simultaneousUse )
			return (1 << entryPointIndex & used ) != 0;
		else
			return used != 0;
	}

	protected override void Awake()
	{
		base.Awake();
		used	= 0;
		Swing = false;
		WaitPoint1 = false;
		WaitPoint2 = false;
	}

	public bool Swing {
		get;
		set;
	}

	public bool WaitPoint1 {
		get;
		set;
	}

	public bool WaitPoint2 {
		get;
		set;
	}

	public void Finish( int useFlag )
	{
		// Clears only the bits in useFlag and leaves the other lanes claimed.
		used &= ~useFlag;
	}

	protected override DecopartsManager.Param IsUsable( Character chara )
	{
		if( !simultaneousUse && used != 0 )
			return null;
		
		Vector3 charaPos	= chara.transform.localPosition - transform.localPosition;
		
		for( int i = 0; i < m_EntryPoints.Length; i++ )
		{
			var entryPoint	= RevisionTurn( m_EntryPoints[i] );
			int useFlag		= 1 << i;
			if( (useFlag & used) != 0 )
				continue;

			if( (entryPoint-charaPos).sqrMagnitude > ENTRY_DISTANCE_LIMIT_SQR )
				continue;

			used |= useFlag;
			// Index i ties each entry point to its own template in m_Param, so both arrays need
			// the same order and length.
			RoutineParam param		= (RoutineParam)m_Param[i].Clone();
			param.entryPoint		= RevisionTurn( param.entryPoint );
			param.exitPoint			= RevisionTurn( param.exitPoint );
			param.actionPoint		= RevisionTurn( param.actionPoint );
			_NormalizeRoutes( param.landingPoints );
			param.useFlag			= useFlag;
			param.sitTime			= m_SitTime;
			return CreateParam( changeState, param );
		}

		return null;
	}

	void _NormalizeRoutes( Route[] routes )
	{
		for( int i = 0; i < routes.Length; i++ )
			routes[i].p	= TransformPoint( routes[i].p );
	}

	public void SetSwingPosition( Vector3 pos )
	{
		swing.transform.localPosition = pos;
	}

	public void ResetSwingPosition()
	{
		// Puts the swing back at its start point, rotated by RevisionTurn the same way as the
		// entry points.
		SetSwingPosition( RevisionTurn( swingFromPoint ) );
	}
}
