/*
 * Lets characters claim entry points on a bottle decoration and drives the lid, water and ripple
 * visuals while they use it. Claims live in the bitmask `used`, one bit per entry point index.
 * IsUsable claims the first free point near a character and hands CreateParam a RoutineParam built
 * from the same index of each point array. Finish later releases that bit. With simultaneousUse
 * false, a single claim makes the whole bottle busy; with it true, each entry point is tracked
 * separately. Lid and water fades run as chained coroutines, and KillPlay tears the whole use down
 * at once.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class AliceBottle : DecopartsManager
{
	public enum ActionState
	{
		ACTOR,
		VISITOR,
	}
	
	public enum ActorStateType
	{
		BOTTLE,
		BATH,
	}
	
	/// <summary>
	/// State handed to CreateParam whenever IsUsable claims an entry point.
	/// </summary>
	public CharacterState changeState = CharacterState.Decoparts_AliceBottle;
	
	[System.Serializable]
	public class RoutineParam
	{
		public ActionState State;
		public Vector3 entryPoint;
		public Vector3 middlePoint;
		public Vector3 actionPoint;
		public int index;
		public int useFlag;
		public bool ready;
	}
	
	public Vector3 JumpOffset;
	public Vector3 BaseOffset = new Vector3( 0f, 0f, 0.012f );
	
	public float waitTimeOnTop = 0.5F;
	public float SitTime = 0.4F;
	public float JumpHeight = 4f;
	
	[SerializeField] private float m_WaitTime = 6.0f;
	[SerializeField] private float m_MinPlayTime = 10.0f;
	[SerializeField] private float m_MaxPlayTime = 30.0f;
	[SerializeField] private float m_FadeTime = 1.2f;
	
	[SerializeField] private List<RoutineParam> m_HasRoute;
	[SerializeField] private Character m_Actor;
	[SerializeField] private ActorStateType m_ActorStateType;
	
	/// <summary>
	/// IsUsable reads m_EntryPoints, m_MiddlePoints, m_ActionPoints and m_States at the same index,
	/// so the last three must be at least as long as m_EntryPoints.
	/// </summary>
	[SerializeField] private Vector3[] m_EntryPoints;
	[SerializeField] private Vector3[] m_MiddlePoints;
	[SerializeField] private Vector3[] m_ActionPoints;
	
	[SerializeField] private ActionState[] m_States;
	
	[SerializeField] private float m_limitTime;
	
	[SerializeField] private bool simultaneousUse = false;

	/// <summary>
	/// Bit i set means entry point i is claimed; with claims on points 0 and 2, used is 5 (binary
	/// 101).
	/// </summary>
	int used = 0;
	
	[SerializeField] private Animation m_Lid;
	[SerializeField] private exSprite m_Water;

	[SerializeField] private Vector3 m_LidPos;
	
	[SerializeField] private GameObject m_RipplePrefab;
	[SerializeField] private Vector3 m_RippleOffset;

	[SerializeField] private GameObject m_WaterRoot;
	[SerializeField] private bool enableBaseRoute;

	public float WaitTime
	{
		get { return m_WaitTime; }
	}

	public float LimitTime
	{
		get { return m_limitTime; }
		set { m_limitTime = value; }
	}

	public ActorStateType StateType
	{
		get { return m_ActorStateType; }
	}

	public Character Actor
	{
		get { return m_Actor; }
		set { m_Actor = value; }
	}

	public void AddHasRoute(RoutineParam pRoute)
	{
		m_HasRoute.Add(pRoute);
	}

	public override Vector3[] GetEntryPoints()
	{
		return RevisionTurn(m_EntryPoints);
	}
	
	public override bool IsBusy()
	{
		return used != 0;
	}
	
	/// <summary>
	/// In simultaneous mode every bit must be set: with 3 entry points the full mask is (1 &lt;&lt;
	/// 3) - 1 = 7.
	/// </summary>
	public override bool IsAllBusy()
	{
		if (!simultaneousUse && used != 0 ||
			simultaneousUse && (used == ((1 << m_EntryPoints.Length) - 1)))
			return true;
		return false;
	}
	
	public override bool IsPlayingAnimation()
	{
		if (simultaneousUse)
			return IsAllBusy();
		else
			return IsBusy();
	}
	
	/// <summary>
	/// Only simultaneous mode checks the point's own bit; otherwise any claim blocks every point.
	/// </summary>
	public override bool IsBusyByEntryPoint(int entryPointIndex)
	{
		if (simultaneousUse)
			return (1 << entryPointIndex & used) != 0;
		else
			return used != 0;
	}
	
	/// <summary>
	/// Clearing only pFlag keeps other claims: used 5 with pFlag 1 leaves 4. Limit time resets on
	/// every finish, and the route list is emptied only when index 0 finishes.
	/// </summary>
	public void Finish( int pFlag, int pIndex )
	{
		used = used & ~pFlag;
		m_limitTime = 0f;
		if( pIndex == 0 )
		{
			m_HasRoute.Clear();
		}
	}

	public void ResetCharacter()
	{
		if( m_Actor != null )
		{
			m_Actor = null;
		}
	}

	public void ToggleWaterRoot( bool pVisible )
	{
		if( m_WaterRoot != null )
		{
			// SetActive is called only when the requested state differs from the current one.
			if( pVisible && !m_WaterRoot.activeSelf )
			{
				m_WaterRoot.SetActive( pVisible );
			}
			else if( !pVisible && m_WaterRoot.activeSelf )
			{
				m_WaterRoot.SetActive( pVisible );
			}
		}
	}

	/// <summary>
	/// The ripple is placed at pPoint plus the RevisionTurn offset, with identity rotation, and
	/// parented under this object.
	/// </summary>
	public void RippleCreate( Vector3 pPoint )
	{
		if( m_RipplePrefab != null )
		{
			GameObject _Obj = GameObject.Instantiate( m_RipplePrefab );
					
			_Obj.transform.position = pPoint + RevisionTurn( m_RippleOffset );
			_Obj.transform.rotation = Quaternion.identity;

			_Obj.SetParent( transform );

			_Obj.SetActive( true );
		}
	}

	protected override void Awake()
	{
		base.Awake();
		// Replaces any serialized route list with a new empty one, so the list always starts empty
		// at runtime.
		used = 0;
		m_HasRoute = new List<RoutineParam>();
	}

	/// <summary>
	/// Stops the lid and returns it to m_LidPos, then fades the lid and afterwards the water back
	/// in, while hiding the water root.
	/// </summary>
	public void KillPlay()
	{
		m_HasRoute.Clear();

		ResetCharacter();

		ToggleLid( false, false );

		StartCoroutine( _Fade( true ) );
		ToggleWaterRoot( false );
	}

	/// <summary>
	/// Playing forward fades lid and water out (_Fade(false)) and the reverse clip fades them in;
	/// pPlay false instead stops the lid and restores m_LidPos.
	/// </summary>
	public void ToggleLid( bool pPlay = true, bool pReverse = false )
	{
		if( m_Lid == null )
		{
			return;
		}

		if( pPlay )
		{
			string _AnimName = ( !pReverse ) ? "ALICEBOTTLE_LID" : "ALICEBOTTLE_LID_REVERSE";
			
			if( !pReverse )
			{
				m_Lid.Play( _AnimName );
			}
			else
			{
				m_Lid.Play( _AnimName );
			}
			
			StartCoroutine( _Fade( pReverse ) );
		}
		else
		{
			m_Lid.Stop();

			m_Lid.transform.localPosition = m_LidPos;
		}
	}

	/// <summary>
	/// Lerps lid alpha over m_FadeTime; with 1.2 s, at 0.6 s alpha is 0.5. Showing enables the
	/// sprite from the first frame, while hiding disables it only after the loop. The water fade
	/// then runs in the same direction.
	/// </summary>
	private IEnumerator _Fade( bool pVisible)
	{
		for( float _t = 0.0F ; _t < m_FadeTime ; _t += Time.deltaTime )
		{
			if( pVisible )
			{
				m_Lid.gameObject.GetComponent<exSprite>().enabled = pVisible;
				m_Lid.gameObject.GetComponent<exSprite>().color = Color.Lerp( new Color( 1.0F, 1.0F, 1.0F, 0.0F ), Color.white, _t / m_FadeTime );
			}
			else
			{
				m_Lid.gameObject.GetComponent<exSprite>().color = Color.Lerp( Color.white, new Color( 1.0F, 1.0F, 1.0F, 0.0F ), _t / m_FadeTime );
			}

			yield return null;
		}           

		m_Lid.gameObject.GetComponent<exSprite>().enabled = pVisible;

		yield return StartCoroutine( _FadeWater( pVisible ) );
	}

	/// <summary>
	/// Same timing and enable/disable order as _Fade, applied to m_Water.
	/// </summary>
	private IEnumerator _FadeWater( bool pVisible)
	{
		for( float _t = 0.0F ; _t < m_FadeTime ; _t += Time.deltaTime )
		{
			if( pVisible )
			{
				m_Water.enabled = pVisible;
				m_Water.color = Color.Lerp( new Color( 1.0F, 1.0F, 1.0F, 0.0F ), Color.white, _t / m_FadeTime );
			}
			else
			{
				m_Water.color = Color.Lerp( Color.white, new Color( 1.0F, 1.0F, 1.0F, 0.0F ), _t / m_FadeTime );
			}
			
			yield return null;
		}           
		
		m_Water.enabled = pVisible;
		
		yield return null;
	}

	public float GetPlayTime()
	{
		// Float Random.Range, so with the defaults any play time from 10 to 30 seconds.
		return Random.Range( m_MinPlayTime, m_MaxPlayTime );
	}

	/// <summary>
	/// Returns null when full or when no free point lies within ENTRY_DISTANCE_LIMIT_SQR. Points
	/// are tried in index order, and the first free, near one wins.
	/// </summary>
	protected override Param IsUsable( Character chara )
	{
		if( IsAllBusy() )
		{
			return null;
		}
		
		Vector3 charaPos = chara.transform.localPosition - transform.localPosition;
		
		for( int i = 0; i < m_EntryPoints.Length; i++ )
		{
			Vector3 _Point = RevisionTurn( m_EntryPoints[i] );

			int useBit = 1 << i;
			if( (useBit & used) != 0 )
			{
				continue;
			}
			if( ( _Point - charaPos).sqrMagnitude > ENTRY_DISTANCE_LIMIT_SQR)
			{
				continue;
			}
			
			// The bit is set before the param is built, so a later call cannot hand out the same
			// point.
			used |= useBit;
			
			RoutineParam data = new RoutineParam();
			data.entryPoint = RevisionTurn( m_EntryPoints[i] );
			data.middlePoint = RevisionTurn( m_MiddlePoints[i] );
			data.actionPoint = RevisionTurn( m_ActionPoints[i] );
			data.State = m_States[i];
			data.useFlag = useBit;
			data.index = i;
			
			return CreateParam(changeState, data);
		}
		
		return null;
	}
}
