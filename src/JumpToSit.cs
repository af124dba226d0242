/*
 * Lets characters claim entry points held as bits in used. Each claimed entry point has a template
 * RoutineParam in m_Param. IsUsable takes the first free entry point within reach, copies its
 * template, turns the entry, action and landing points and adds the sit-time range before wrapping
 * it with changeState. Finish clears the returned useFlag bits. simultaneousUse switches between
 * one user for the whole part and one user per entry point.
 */
using UnityEngine;
using System;

public class JumpToSit : DecopartsManager
{
	[SerializeField]
	bool			simultaneousUse;
	public Vector3[]		entryPoints;
	float[]					sitTimes;
	float[]					sitStartTimings;
	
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
	}

	[Serializable]
	public class RoutineParam : ICloneable
	{
		public Vector3	entryPoint;
		public Vector3	landingPoint;
		public Vector3	actionPoint;
		
		public ActionType	actionType;
		public float	actionTime;
		public float	situpTime;
		public float	actionStartTiming;
		public float	action2StartTiming;
		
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
		/// A shallow copy is enough here because every field of RoutineParam is a value type.
		/// </summary>
		public object Clone()
		{
			return	this.MemberwiseClone();
		}
	}
	int		used;
	[SerializeField]
	CharacterState	changeState		= CharacterState.Decoparts_JumpToSit;
	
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
		// With two entry points in shared mode, the part is full only at used == 3. In single mode
		// a single bit already makes it full.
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
			// The shift binds tighter than &, so this reads bit entryPointIndex of used.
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
		// In single mode any held bit ends the search early and returns null.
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
			// Each user gets a copy of its entry point's param, so turning the points leaves the
			// shared m_Param template unchanged.
			RoutineParam	rp	= (RoutineParam)m_Param[i].Clone();
			rp.entryPoint		= RevisionTurn( rp.entryPoint );
			rp.actionPoint		= RevisionTurn( rp.actionPoint );
			rp.landingPoint		= RevisionTurn( rp.landingPoint );
			// Finish needs this same bit back to free the entry point for the next character.
			rp.useFlag			= bit;
			rp.minSitTime		= minSitTime;
			rp.maxSitTime		= maxSitTime;
			return	CreateParam( changeState, rp );
		}
		return	null;
	}
}
