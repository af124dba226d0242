/*
 * Drives a hand-bell decoration with several entry points, where each point can be claimed by one
 * character through its own bit in used. IsUsable gives the first free entry point in reach a
 * RoutineParam that carries the turned route points and that slot's BellData. Characters register
 * their routes with AddHasRoute and poll CanPlayBell to decide when the group starts. PlayBGM and
 * StopBGM check a static list of HandBell instances, so the looping music starts only when no
 * other bell is playing and stops only when none still is. Finish releases one slot bit, and
 * KillPlay resets everything and returns the bells to the positions recorded in Awake.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

public class HandBell : DecopartsManager 
{
	[SerializeField]
	List<RoutineParam> m_HasRoute;
	[SerializeField]
	Vector3[] m_EntryPoints;
	[SerializeField]
	Vector3[] m_MiddlePoints;
	[SerializeField]
	Vector3[] m_ActionPoints;
	[SerializeField]
	Vector3[] m_EndPoints;
	[SerializeField]
	BellData[] m_Bells;
	[SerializeField]
	float m_WaitTime = 6f;
	[SerializeField]
	int maxCharacterCount = 6;

	// 鐘を演奏中か
	[SerializeField]
	float m_PlayingTime;

	[SerializeField]
	float m_limitTime;

	[SerializeField]
	bool simultaneousUse;

	int used;

	[SerializeField]
	bool enableBaseRoute;
	[SerializeField]
	bool enableBellPoint;

	public CharacterState changeState = CharacterState.Decoparts_HandBells;
	public Vector3 BaseOffset = new Vector3( 0.0f, 0.0f, 0.012f );
	public float waitTimeOnTop = 0.5f;
	public float bgmPlayTime = 36f;
	public float SitTime = 0.4f;
	public Vector3 SitdownOffset;
	public enum ActionState
	{
		START,
		WAIT,
		PLAYING,
		END,
	}

	[System.Serializable]
	public class BellData
	{
		public Transform CurrentBell;
		public Transform[] BellLists;
		public Vector3[] InitPosition;
		public Vector3[] InitFlipPosition;
		public Vector3[] PickOffset;
		public string AnimationName = "XMAS2015HANDBELL_MiniBell";
		int m_Index;
		public int Index
		{
			// The getter ignores m_Index and returns a random index from 0 to BellLists.Length -
			// 1; the setter only affects where NextIndex continues from.
			get{ return Random.Range( 0, BellLists.Length ); }
			set{ m_Index = value; }
		}
		public int NextIndex()
		{
			// Wraps around: with 3 bells, m_Index 2 becomes 0, and any other value increments.
			if(m_Index == BellLists.Length - 1)
			{
				m_Index = 0;
			}
			else
			{
				m_Index ++;
			}
			return m_Index;
		}
		public bool Pick
		{
			get{ return CurrentBell != null; }
		}
		public void BellMove()
		{
			if( CurrentBell != null )
			{
				CurrentBell.gameObject.GetComponent<Animation>().Play( AnimationName );
			}
		}
		public void BellMoveEnd()
		{
			if( CurrentBell != null )
			{
				CurrentBell.gameObject.GetComponent<Animation>().Stop();
				// Stopping the clip leaves the bell tilted, so its world rotation is reset to
				// identity.
				CurrentBell.rotation = Quaternion.Euler( 0, 0, 0 );
			}
		}
	}

	[System.Serializable]
	public class RoutineParam
	{
		public BellData Bell;
		public ActionState State;
		public Vector3 entryPoint;
		public Vector3 middlePoint;
		public Vector3 actionPoint;
		public Vector3 endPoint;
		public int index;
		public int useFlag;
		public bool ready;
	}

	public bool Playing
	{
		get;
		set;
	}

	public float PlayingTime 
	{
		get { return bgmPlayTime; }
	}

	public List<RoutineParam> HasRoute 
	{
		get { return m_HasRoute; }
	}

	public int MaxCharacterCount
	{
		get { return maxCharacterCount; }
	}

	public float WaitTime 
	{
		get { return m_WaitTime; }
	}

	public float LimitTime 
	{
		get { return m_limitTime; }
		set { m_limitTime = value; }
	}

	public Transform GetBell( Character pCharacter, BellData pBell, int pIndex )
	{
		Transform bell = pBell.BellLists[pIndex];

		return bell;
	}

	public void AddHasRoute( RoutineParam pRoute )
	{
		m_HasRoute.Add( pRoute );
	}

	public bool CanPlayBell()
	{
		// While fewer routes than maxCharacterCount are registered, the result depends on the wait
		// timer. Once the list is full, the timer resets and the result is true if a ready route
		// comes before any null entry; routes that are not ready are skipped.
		if( m_HasRoute.Count != maxCharacterCount ) { return _GetLimitTimer(); }
		else
		{
			LimitTime = 0f;
			for( int i = 0; i < m_HasRoute.Count; i++ )
			{
				if( m_HasRoute[i] == null ) { return false; }
				else
				{
					if( m_HasRoute[i].ready ) { return true; }
				}
			}
		}
		return false;
	}

	bool _GetLimitTimer()
	{
		// The loop body runs at most once per call: it adds one frame's deltaTime and returns
		// false. The call returns true once m_limitTime reaches m_WaitTime, which for 6 s at 60
		// fps takes about 360 calls.
		while( m_limitTime < m_WaitTime )
		{
			m_limitTime += Time.deltaTime;
			return false;
		}
		return true;
	}

	public override Vector3[] GetEntryPoints() 
	{
		return RevisionTurn(m_EntryPoints);
	}


	public override bool IsBusy() 
	{
		return used != 0;
	}

	public override bool IsAllBusy() 
	{
		// In simultaneous mode every entry bit must be set; with 3 entry points the mask is (1 <<
		// 3) - 1 = 7. Otherwise any single claim makes the bell all busy.
		return ( !simultaneousUse && used != 0) || ( simultaneousUse && used == (1 << m_EntryPoints.Length) - 1);
	}

	public override bool IsPlayingAnimation() 
	{
		return (!simultaneousUse)? IsBusy(): IsAllBusy();
	}

	public override bool IsBusyByEntryPoint( int entryPointIndex ) 
	{
		if(simultaneousUse) 
		{
			// The shift binds tighter than &, so this tests bit entryPointIndex of used.
			return ((1 << entryPointIndex & used) != 0);
		}
		else 
		{
			return used != 0;
		}
	}

	public void Finish( int pFlag, int pIndex ) 
	{
		// pFlag is the caller's RoutineParam.useFlag, and clearing it frees that entry point. Only
		// the index-0 character clears the shared route list, and StopBGM receives true only when
		// no slot remains claimed.
		used &= ~pFlag;
		m_limitTime = 0f;
		if(pIndex == 0) m_HasRoute.Clear();
		StopBGM( !IsBusy() );
	}

	/// <summary>
	/// A registry shared by every HandBell, filled from OnEnable and emptied from OnDestroy, that
	/// CanStopBgm scans.
	/// </summary>
	static List<HandBell> HandBells = new List<HandBell>();

	void OnDestroy()
	{
		HandBells.Remove( this );
	}

	void OnEnable()
	{
		HandBells.Add( this );
	}


	protected override void Awake() 
	{
		base.Awake();
		used = 0;
		Playing = false;
		m_limitTime = 0f;
		m_HasRoute = new List<RoutineParam>();
		_SetBells();
	}

	public void KillPlay()
	{
		Playing = false;
		m_limitTime = 0f;
		m_HasRoute.Clear();
		_ResetBells();
		StopBGM( true );
	}

	public void PlayBGM()
	{
		if( !Playing ) 
		{
			// Only the first bell to start triggers the loop and lowers the BGM volume; later
			// bells just mark themselves as playing.
			if( CanStopBgm() )
			{
			EL_Singleton<SoundManager>.GetInstance().PlayLoop( bgm, SoundManager.ObjectManagerToSubIndex( this.GetComponent<ObjectManager>() ) );			
			EL_Singleton<SoundManager>.GetInstance().FadeToLowVolumeBGM(1f);
			}
			Playing = true;
		}
	}

	bool CanStopBgm() 
	{
		return HandBells.Where( arg => arg.Playing ).Count() == 0;
	}

	public void StopBGM( bool busy )
	{
		if( busy )
		{
			// The bell clears its own flag first so that it does not block the CanStopBgm check.
			Playing = false;
			if( CanStopBgm() ) 
			{
				EL_Singleton<SoundManager>.GetInstance().FadeToDefaultVolumeBGM();

				EL_Singleton<SoundManager>.GetInstance().StopSE( bgm );
			}
		}
	}

	void _ResetBells() 
	{
		for( int i = 0; i < m_Bells.Length; i++ ) 
		{
			for( int j = 0; j < m_Bells[ i ].BellLists.Length; j++ ) 
			{
				if( m_Bells[ i ].BellLists[ j ] != null ) 
				{
					// Picks the saved normal or mirrored position according to the current turn,
					// so the bells sit on the correct side.
					if( !IsTurned() ) 
					{
						m_Bells[ i ].BellLists[ j ].localPosition = m_Bells[ i ].InitPosition[ j ];
					} 
					else 
					{
						m_Bells[ i ].BellLists[ j ].localPosition = m_Bells[ i ].InitFlipPosition[ j ];
					}
					m_Bells[ i ].BellLists[ j ].rotation = Quaternion.Euler( 0, 0, 0 );
					Animation animation = m_Bells[ i ].BellLists[ j ].gameObject.GetComponent<Animation>();
					if( animation != null )
					{
						animation.Stop();
					}
				}
			}
		}
	}

	void _SetBells()
	{
		for( int i = 0; i < m_Bells.Length; i++ ) 
		{
			// Positions are recorded from the current local positions, and the flipped copy
			// negates x: (0.2, 0, 1) becomes (-0.2, 0, 1). Null bell entries keep zero vectors.
			m_Bells[i].InitPosition = new Vector3[m_Bells[ i ].BellLists.Length];
			m_Bells[i].InitFlipPosition = new Vector3[m_Bells[ i ].BellLists.Length];
			for( int j = 0; j < m_Bells[ i ].BellLists.Length; j++ ) 
			{
				if( m_Bells[ i ].BellLists[ j ] != null ) 
				{
					m_Bells[ i ].InitPosition[ j ] = m_Bells[ i ].BellLists[ j ].localPosition;
					Vector3 pPosition = m_Bells[ i ].InitPosition[ j ];
					pPosition.x = pPosition.x * -1f;
					m_Bells[ i ].InitFlipPosition[ j ] = pPosition;
				}
			}
		}
	}

	protected override Param IsUsable( Character chara ) 
	{
		// The arrays m_MiddlePoints, m_ActionPoints, m_EndPoints and m_Bells are indexed by the
		// entry index i, so each needs at least as many elements as m_EntryPoints.
		if( IsAllBusy() ) 
		{
			return null;
		}
		Vector3 currentPoint = chara.transform.localPosition - transform.localPosition;
		for( int i = 0, n = m_EntryPoints.Length; i < n; i++ ) 
		{
			// Here the entry point is turned and compared with the raw offset, instead of turning
			// the offset.
			Vector3 entryPoint = RevisionTurn( m_EntryPoints[ i ] );
			int useFlag = 1 << i;
			if ( ( useFlag & used ) != 0 ) 
			{
				continue;
			}

			if ( ( entryPoint - currentPoint ).sqrMagnitude > ENTRY_DISTANCE_LIMIT_SQR ) 
			{
				continue;
			}

			used |= useFlag;

			var param = new RoutineParam();
			param.entryPoint  = RevisionTurn( m_EntryPoints[ i ] );
			param.middlePoint = RevisionTurn( m_MiddlePoints[ i ] );
			param.actionPoint = RevisionTurn( m_ActionPoints[ i ] );
			param.endPoint 	  = RevisionTurn( m_EndPoints[ i ] );
			param.State 	  = ActionState.START;
			param.Bell 		  = m_Bells[i];
			param.useFlag = useFlag;
			param.index = i;
			return CreateParam( changeState, param );
		}
		return null;
	}
}
