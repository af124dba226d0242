/*
 * Maps each entry point to a template RoutineParam in m_Param. IsUsable takes the first free entry
 * point within reach of the character and marks its bit in used. It then deep-copies the template,
 * turns its entry and action points, maps its landing routes into placed coordinates and wraps the
 * result with changeState. Finish clears the bits that come back as useFlag. simultaneousUse
 * chooses whether one user locks the whole part or each entry point is held on its own.
 */
using UnityEngine;
using System;

public class JumpToBench : DecopartsManager
{
	[SerializeField]
	bool			simultaneousUse;
	public Vector3[]		entryPoints;
	public Vector3[]		sitPoints;
	public Vector3[]		divePoints;
	public Vector3[]		sleepPoints;
	float[]					sitTimes;
	float[]					sitStartTimings;
	float					diveParsent;
	float[]					diveTimes;
	float[]					diveStartTimings;
	float[]					diveJumpHeight;
	float[]					diveAnimeSwitchTimings;
	float[]					diveSitupTimes;
	Vector3[]				diveLandingOffset;
	
	float minSitTime = 5f;
	float maxSitTime = 10f;
	
	public RoutineParam[]	m_Param;
	
	[Serializable]
	public class Route : ICloneable
	{
		public Vector3	p;
		public bool		turn;
		public bool		front;
		public bool		end;
		public object Clone()
		{
			return this.MemberwiseClone();
		}
	}

	public enum ActionType
	{
		Sit,
		Dive,
	}

	[Serializable]
	public class RoutineParam : ICloneable
	{
		public Vector3	entryPoint;
		public Route[]	landingPoints;
		public Vector3	actionPoint;
		public Vector3	sleepPoint;
		
		public ActionType	actionType;
		public float	actionTime;
		public float	situpTime;
		public float	actionStartTiming;
		public float	action2StartTiming;
		public float	diveJumpHeight;
		public Vector3	diveLandingOffset;
		
		public int	useFlag;
		
		public float minSitTime;
		public float maxSitTime;
		
		static Route[] RoutesClone(Route[] routes)
		{
			Route[]	r	= new Route[routes.Length];
			for( int i = 0; i < r.Length; ++ i )
			{
				r[i]	= (Route)routes[i].Clone();
			}
			return	r;
		}
		/// <summary>
		/// The landing routes are copied one Route at a time because _NormalizeRoutes rewrites each
		/// p in place. With a shallow copy, the template routes would be transformed again on every
		/// use.
		/// </summary>
		public object Clone()
		{
			RoutineParam	o	= (RoutineParam)this.MemberwiseClone();
			o.landingPoints		= RoutesClone( landingPoints );
			return	o;
		}
	}
	int		used;
	[SerializeField]
	ParticleSystem	dustParticle;
	[SerializeField]
	CharacterState	changeState		= CharacterState.Decoparts_JumpToBench;
	
	public void EmmitDustParticle()
	{
		if( dustParticle != null )
		{
			dustParticle.Play();
		}
	}
	
	public override Vector3[] GetEntryPoints()
	{
		return RevisionTurn( entryPoints );
	}
	
	public override bool IsBusy()
	{
		return used!=0;
	}
	
	public override bool IsAllBusy()
	{
		// In shared mode with three entry points the full mask is (1 << 3) - 1 = 7, so the part
		// counts as full only when bits 0, 1 and 2 are all set. In single mode any set bit counts
		// as full.
		return	(!simultaneousUse && (used != 0)) || (simultaneousUse && (used == ( 1 << entryPoints.Length )-1 ));
	}
	
	public override bool IsPlayingAnimation()
	{
		return	( !simultaneousUse ? IsBusy() : IsAllBusy() ) ;
	}
	
	public override bool IsBusyByEntryPoint(int entryPointIndex)
	{
		if( simultaneousUse )
		{
			// The shift binds tighter than &, so this tests bit entryPointIndex of used.
			return ( 1 << entryPointIndex & used ) != 0;
		}
		return	used!=0;
	}
	
	protected override void Awake()
	{
		base.Awake();
		used	= 0;
	}
	
	public void Finish( int useFlag )
	{
		used				&= ~useFlag;
	}
	
	protected override Param IsUsable(Character chara)
	{
		// In single mode any held bit rejects a new user before any distance is checked.
		if( !simultaneousUse && used != 0 )
		{
			return null;
		}
		Vector3	charaPos	= chara.transform.localPosition - transform.localPosition;
		for( int i = 0; i < entryPoints.Length ; ++ i )
		{
			Vector3	entryPoint	= RevisionTurn( entryPoints[i] );
			int		bit			= 1 << i;
			if( ( bit & used ) != 0 )
			{
				continue;
			}
			if( ( entryPoint - charaPos ).sqrMagnitude > ENTRY_DISTANCE_LIMIT_SQR )
			{
				continue;
			}
			used		|= bit;
			// m_Param is indexed by entry point, so it needs at least as many entries as
			// entryPoints.
			RoutineParam	rp	= (RoutineParam)m_Param[i].Clone();
			rp.entryPoint		= RevisionTurn( rp.entryPoint );
			rp.actionPoint		= RevisionTurn( rp.actionPoint );
			_NormalizeRoutes( rp.landingPoints );
			// The caller must pass this bit back to Finish, or the entry point stays reserved.
			rp.useFlag			= bit;
			rp.minSitTime		= minSitTime;
			rp.maxSitTime		= maxSitTime;
			return	CreateParam( changeState, rp );
		}
		return	null;
	}
	
	void _NormalizeRoutes( Route[] routes )
	{
		for( int i = 0; i < routes.Length; ++ i )
		{
			routes[i].p	= TransformPoint( routes[i].p );
		}
	}
}
