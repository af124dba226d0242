/*
 * Runs a hot-spring decoration with several sit points that share one entry point, where sits[]
 * marks which seats are taken. IsUsable picks the first free seat for a character near the entry,
 * with the stair and exit points shifted in z per seat, and Finish frees a seat by its index.
 * Heart effects from CreateHeartEffect are kept in a list. Update destroys each effect whose
 * Animation has stopped, and moving or turning the decoration destroys all of them.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// はーと温泉
/// </summary>
public class HeartBath : DecopartsManager 
{
	[SerializeField]
	Vector3 m_EntryPoint;
	[SerializeField]
	Vector3 m_StairPoint;
	[SerializeField]
	Vector3 m_StayPoint;
	[SerializeField]
	Vector3[] sitPoints;
	[SerializeField]
	Vector3 m_ExitPoint;
	[SerializeField]
	GameObject m_Ripple;
	[SerializeField]
	Vector3 m_RipplePoint;
	[SerializeField]
	Vector3 m_RipplePoint1;
	[SerializeField]
	float m_ThresholdPointReachTime = 0.05f;
	[SerializeField]
	float[] offsetOfEachChara;
	[SerializeField]
	float m_SitTime = 0.05f;
	[SerializeField]
	CharacterState changeState = CharacterState.Decoparts_HeartBath;

	/// <summary>
	/// Allocated in Awake with one flag per sit point.
	/// </summary>
	bool[] sits;

	[SerializeField]
	GameObject m_HeartEffectPrefab;
	List<GameObject> m_HeartEffectList = new List<GameObject>();

	public class RoutineParam
	{
		public int index;
		public Vector3 entryPoint;
		public Vector3 stairPoint;
		public Vector3 sitPoint;
		public Vector3 exitPoint;
		public float sitTime;
		public float stayPointReachTime;
		public float stayAnimTime;
		public GameObject ripple;
		public Vector3 ripplePoint;
		public Vector3 ripplePoint1;
	}

	public override Vector3[] GetEntryPoints()
	{
		return RevisionTurn( new[] { m_EntryPoint } );
	}

	protected override void OnChangePosition()
	{
		Clear(); 
	}

	protected override void OnChangeTurn()
	{
		Clear(); 
	}
	public override bool IsBusy() 
	{
		for( int index = 0; index < sitPoints.Length; index ++ ) 
		{
			if(sits[index]) 
			{
				return true;
			}
		}
		return false;
	}

	public override bool IsAllBusy() 
	{
		for( int index = 0; index < sitPoints.Length; index ++ ) 
		{
			if(!sits[index]) 
			{
				return false;
			}
		}
		return true;
	}

	public override bool IsBusyByEntryPoint(int i) 
	{
		// The index is ignored because all seats share one entry, so the decoration is busy here
		// only when every seat is taken.
		return IsAllBusy();
	}

	public override bool IsPlayingAnimation() 
	{
		return IsAllBusy();
	}

	public void Finish( int n ) 
	{
		// Out-of-range indices, or a call made before Awake has allocated sits, are ignored.
		if ( sits == null || n < 0 || sits.Length <= n ) 
		{
			return;
		}
		sits[ n ] = false;
	}

	protected override void Awake()
	{
		base.Awake();
		sits = new bool[sitPoints.Length];
	}

	Vector3 AdjustPos( Vector3 pos, int index ) 
	{
		float offset = 0f;
		// Seats beyond the offset array get 0; with offsets {0, 0.01}, seat 2 is not shifted.
		if( index < offsetOfEachChara.Length ) 
		{
			offset = offsetOfEachChara.ElementAtOrDefault( index );
		}
		pos.z += offset;
		return pos;
	}

	protected override Param IsUsable(Character chara) 
	{
		if(IsAllBusy()) 
		{
			return null;
		}
		Vector3 currentPoint = chara.transform.localPosition - transform.localPosition;
		Vector3 entryPoint = RevisionTurn(m_EntryPoint);
		for(int i = 0; i < sitPoints.Length; i++) 
		{
			if (sits[i]) 
			{
				continue;
			} 
			// The distance check does not depend on i, so the first free seat decides: a character
			// out of reach gets null without other seats being tried.
			if((entryPoint - currentPoint).sqrMagnitude > ENTRY_DISTANCE_LIMIT_SQR)
			{
				return null;
			}

			sits[i] = true;

			var param = new RoutineParam();
			Vector3 stairPoint = AdjustPos(m_StairPoint, i);
			Vector3 exitPoint = AdjustPos(m_ExitPoint, i);

				param.index          = i;
				param.entryPoint 	 = entryPoint;
				param.stairPoint 	 = RevisionTurn( stairPoint );
				param.sitPoint 		 = RevisionTurn( sitPoints[i] );
				param.exitPoint 	 = RevisionTurn( exitPoint );
				param.sitTime 		 = m_SitTime;
				param.ripple		 = m_Ripple;
				// The ripple points are passed without RevisionTurn, unlike the route points
				// above.
				param.ripplePoint	 = m_RipplePoint;
				param.ripplePoint1	 = m_RipplePoint1;
			return CreateParam( changeState, param );
		}
		return null;
	}

	public bool IsAnimating()
	{
		return GetComponent<Animation>().isPlaying;
	}

	public bool CreateHeartEffect( Vector3 pos )
	{
		if( m_HeartEffectPrefab == null )
		{
			return false;
		}

		GameObject _ef = Instantiate( m_HeartEffectPrefab );
		if( _ef == null )
		{
			return false;
		}

		// The effect is parented to the decoration's parent, so pos uses the same local space as
		// this decoration's localPosition.
		_ef.transform.parent		= transform.parent;
		_ef.transform.localPosition = pos;
		m_HeartEffectList.Add( _ef );
		return true;
	}

	void Clear()
	{
		for( int i = 0; i < m_HeartEffectList.Count; i++ )
		{
			if( m_HeartEffectList[i] != null ) Destroy( m_HeartEffectList[i] );
		}
		m_HeartEffectList.Clear();
	}

	void UpdateEffect()
	{
		for( int i = 0; i < m_HeartEffectList.Count; i++ )
		{
			if( m_HeartEffectList[i] != null )
			{
				Animation _anim = m_HeartEffectList[i].GetComponent<Animation>();
				if( _anim != null )
				{
					if( !_anim.isPlaying )
					{
						Destroy( m_HeartEffectList[i] );
						// Stepping i back after RemoveAt keeps the element that shifted into slot
						// i from being skipped. Null entries and effects without an Animation stay
						// in the list until Clear.
						m_HeartEffectList.RemoveAt( i );
						i--;
					}
				}
			}
		}
	}

	protected override void Update()
	{
		base.Update();
		UpdateEffect();
	}
}
