/*
 * Manages a house decoration that characters walk into. Nearby characters are admitted up to a
 * capacity, each is given a route of entry, threshold and stay points, and each is released
 * through Finish. Every instance adds itself to a shared static list on Awake and leaves it on
 * OnDestroy, and GetRandomDecoHouse picks from that list a house that is fixed and has room. Door
 * visuals and idle animations are driven by counters that callers must pair: OpenDoor with
 * CloseDoor, and lock requests of true with false.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

public class AppleHouse : DecopartsManager
{
	[SerializeField]
	private Vector3 m_EntryPoint;
	[SerializeField]
	private float m_ThresholdPointReachTime = 0.8f;
	[SerializeField]
	private Vector3 m_ThresholdPoint;
	[SerializeField]
	private float m_StayPointReachTime = 0.8f;
	[SerializeField]
	private Vector3 m_StayPoint;
	[SerializeField]
	private float m_StayAnimTime = 0.8f;
	[SerializeField]
	private int m_MaxEnteringCount  = 2;
	[SerializeField]
	private int m_MinStayCount = 3;
	[SerializeField]
	private int m_MaxStayCount = 5;
	[SerializeField]
	private GameObject m_CloseDoorObject;
	[SerializeField]
	private GameObject m_OpenDoorObject;
	[SerializeField]
	private float m_ExitRoomInterval = 1f;
	[SerializeField]
	private CharacterState changeState = CharacterState.Decoparts_AppleHouse;
	private int m_OpenDoorRequestCount;
	private int m_EnteringCount;
	private int m_LockRequestCount;
	private float m_LastExitTime;

	public class RoutineParam
	{
		public Vector3 entryPoint;
		public Vector3 thresholdPoint;
		public Vector3 stayPoint;
		public float thresholdPointReachTime;
		public float stayPointReachTime;
		public float stayAnimTime;
		public int minStayCount;
		public int maxStayCount;
	}
	
	/// <summary>
	/// Shared by all instances, so GetRandomDecoHouse tests each entry for null before using it.
	/// </summary>
	private static List<AppleHouse>	decoHouses	= new List<AppleHouse>();

	public override Vector3[] GetEntryPoints()
	{
		return RevisionTurn( new Vector3[]{ m_EntryPoint } );
	}

	public override bool IsBusy()
	{
		return m_EnteringCount > 0;
	}

	public override bool IsAllBusy()
	{
		return m_EnteringCount >= m_MaxEnteringCount;
	}

	/// <summary>
	/// There is only one entry point, so the index is ignored and the answer is whether capacity is
	/// reached.
	/// </summary>
	public override bool IsBusyByEntryPoint( int i )
	{
		return IsAllBusy();
	}

	public override bool IsPlayingAnimation()
	{
		return IsAllBusy();
	}

	/// <summary>
	/// Returns the slot taken by a successful IsUsable, so calls should match those one for one.
	/// </summary>
	public void Finish()
	{
		m_EnteringCount--;
	}

	protected override void Awake()
	{
		base.Awake();
		m_EnteringCount	= 0;
		decoHouses.Add( this );
	}

	void OnDestroy()
	{
		decoHouses.Remove( this );
	}

	public static AppleHouse GetRandomDecoHouse()
	{
		if( decoHouses.Count == 0 )
			return null;

		// A house qualifies only when its manager reports it fixed and it still has a free slot,
		// and the pick among qualifiers is uniform.
		AppleHouse[] usableHouses = (from house in decoHouses
		                            where house != null && house.objManager != null &&
									house.objManager.IsFixed() == true && !house.IsAllBusy()
		                            select house).ToArray();
		
		if( usableHouses.Length <= 0 )
			return null;
		
		return usableHouses[UnityEngine.Random.Range( 0, usableHouses.Length )];
	}

	protected override DecopartsManager.Param IsUsable( Character chara )
	{
		if( IsAllBusy() )
			return null;

		// The character's offset from the house is compared against the entry point after
		// RevisionTurn has rotated it.
		Vector3 charaPos	= chara.transform.localPosition - transform.localPosition;
		
		var entryPoint	= RevisionTurn( m_EntryPoint );
		{
			if(m_MaxEnteringCount > 0)
			{
				if( (entryPoint-charaPos).sqrMagnitude > ENTRY_DISTANCE_LIMIT_SQR )
					return null;

				// The slot is claimed here, before the caller runs the routine, and Finish must
				// later give it back.
				m_EnteringCount++;
				var param				= new AppleHouse.RoutineParam();
				param.entryPoint		= entryPoint;
				param.thresholdPoint	= RevisionTurn( m_ThresholdPoint );
				param.stayPoint			= RevisionTurn( m_StayPoint );
				param.thresholdPointReachTime	= m_ThresholdPointReachTime;
				param.stayPointReachTime		= m_StayPointReachTime;
				param.stayAnimTime				= m_StayAnimTime;
				param.minStayCount				= m_MinStayCount;
				param.maxStayCount				= m_MaxStayCount;
				return CreateParam( changeState, param );
			}
		}

		return null;
	}

	public void RequestLockAnimation( bool isLock )
	{
		if( isLock )
		{
			m_LockRequestCount++;
		}
		else
		{
			m_LockRequestCount--;
		}
	}

	public void OpenDoor()
	{
		m_CloseDoorObject.SetActive( false );
		m_OpenDoorObject.SetActive( true );
		m_OpenDoorRequestCount++;
	}

	public void CloseDoor()
	{
		// Each OpenDoor adds a request, and the closed door shows again only when every request is
		// matched. For example, if two characters open it, it stays open until the second
		// CloseDoor.
		m_OpenDoorRequestCount--;
		if( m_OpenDoorRequestCount == 0 )
		{
			m_CloseDoorObject.SetActive( true );
			m_OpenDoorObject.SetActive( false );
		}
	}

	public void ResetDoor()
	{
		m_OpenDoorRequestCount = 0;
		m_CloseDoorObject.SetActive( true );
		m_OpenDoorObject.SetActive( false );
	}

	public bool CanExitRoom()
	{
		// Limits how often characters can exit. With an interval of 1 and a last exit at 5.0, a
		// call at 5.8 returns false, and a call at 6.2 returns true and records 6.2.
		if( Time.time - m_LastExitTime > m_ExitRoomInterval )
		{
			m_LastExitTime = Time.time;
			return true;
		}
		return false;
	}

	public void PlayTapAnimation()
	{
		// Taps are ignored while any clip is playing or while a lock request is outstanding.
		if(! IsAnimating() && ! IsLockingAnimation() )
		{
			if( GetComponent<Animation>().GetClip( "DecopartsTap" ) != null )
			{
				GetComponent<Animation>().Play( "DecopartsTap" );
			}
			if( GetComponent<Animation>().GetClip( "DecopartsTap2" ) != null )
			{
				GetComponent<Animation>().Play( "DecopartsTap2" );
			}
		}
	}

	public void PlayAnimation()
	{
		if( ! IsAnimating() && ! IsLockingAnimation() )
		{
			// Integer Range excludes the upper bound, so with three clips the index is 0 or 1,
			// which plays DecoHouse0 or DecoHouse1.
			int index	= Random.Range( 0, GetComponent<Animation>().GetClipCount() - 1 );
			GetComponent<Animation>().Play( "DecoHouse" + index );
		}
	}

	public bool IsAnimating()
	{
		return GetComponent<Animation>().isPlaying;
	}

	private bool IsLockingAnimation()
	{
		return m_LockRequestCount > 0;
	}
}
