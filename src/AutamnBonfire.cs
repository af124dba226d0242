using UnityEngine;
using System.Collections;
using System.Linq;
using System.Collections.Generic;
using System;

public class AutamnBonfire : DecopartsManager
{
	public class RoutineParam
	{
		public ActionType	type;
		public Vector3		entryPoint;
		public Vector3		middlePoint;
		public Vector3		stayPoint;
		public Vector3		sitOffset;
		public float		thresholdPointReachTime;
		public float		stayPointReachTime;
		public float		stayAnimTime;
		public float		minTime;
		public float		maxTime;
		public int			index;
		public int			useFlag;
	}

	public enum ActionType
	{
		DEFAULT,
		RANDOM,
		ACTION
	}

	public enum DECO_TYPE
	{
		BONFIRE
	}
	
	[SerializeField]
	protected Vector3[]				m_EntryPoint;
	[SerializeField]
	protected Vector3[]				m_MiddlePoint;
	[SerializeField]
	protected Vector3[]				m_StayPoint;
	[SerializeField]
	protected Vector3[]				m_SitOffset;
	
	[SerializeField]
	private int						m_MaxEnteringCount;
	[SerializeField]
	public float[]					m_ThresholdPointReachTime;
	[SerializeField]
	public float[]					m_StayPointReachTime;
	[SerializeField]
	private bool					simultaneousUse;
	[SerializeField]
	public DECO_TYPE				m_DecoType;
	[SerializeField]
	private ActionType[] 			m_Types;
	[SerializeField]
	private ParticleEmitter[]		m_Particles;
	
	[SerializeField]
	public float					waitTimeOnTop 		= 0.5f;
	private int 					m_EnteringCount;
	private int 					m_LockRequestCount;
	private int 					m_OpenDoorRequestCount;
	private float					m_LastExitTime;
	[SerializeField]
	public GameObject				m_Fire;
	[SerializeField]
	public GameObject				m_Potato;

	[SerializeField]
	public float					m_StayAnimTime 		= 0.8f;
	[SerializeField]
	public static float				m_BonfirePercent 	= 50f;
	[SerializeField]
	public float					m_ExitRoomInterval 	= 1f;
	private static List<AutamnBonfire>	decoHouses		= new List<AutamnBonfire>();
	[SerializeField]
	public float					m_MinTime 			= 10f;
	[SerializeField]
	public float					m_MaxTime 			= 30f;
	[SerializeField]
	private CharacterState 			changeState 		= CharacterState.Decoparts_AutamnBonFire;
	
	[SerializeField]
	private float fadeTime	= 2f;
	public Color transparent = new Color( 1f,1f,1f,0f );
	private Color fullColor = new Color( 1f,1f,1f,1f );
	public bool Playing {
		get;
		set;
	}

	public override Vector3[] GetEntryPoints()
	{
		return RevisionTurn( m_EntryPoint );
	}

	public override bool IsBusy()
	{
		return m_EnteringCount > 0;
	}

	public override bool IsAllBusy()
	{
		return m_EnteringCount >= m_MaxEnteringCount;
	}

	public override bool IsBusyByEntryPoint( int i )
	{
		return IsAllBusy();
	}

	public override bool IsPlayingAnimation()
	{
		return IsAllBusy();
	}

	public void Finish( int pIndex )
	{
		Playing = false;
		m_EnteringCount--;
		if( m_EnteringCount < 0 )
			m_EnteringCount = 0;
	}

	public void ResetBonfire()
	{
		_Reset();
	}

	void _Reset()
	{
		Playing			= false;
		FireHandleEvent( false );
		Fade( false );
		StopSE();
		m_EnteringCount	= 0;
	}

	protected override void Awake()
	{
		base.Awake();		
		decoHouses.Add( this );
		Playing = false;
	}

	void OnDestroy()
	{
		decoHouses.Remove( this );
	}

	public void HidePotate()
	{
		m_Potato.GetComponent<exSprite>().color = transparent;
		m_Potato.GetComponent<exSprite>().enabled = false;
	}
	
	public void FireHandleEvent( bool visible )
	{
		if( m_DecoType != DECO_TYPE.BONFIRE )
			return;
		if( visible )
		{
			m_Fire.GetComponent<exSprite>().color = Color.white;
			m_Fire.GetComponent<exSprite>().enabled = true;
		}

		if( m_Particles.Length > 0 ) m_Particles[0].emit = visible && IsBusy();

		if(visible)
			SoundManager.GetInstance().Play(bgm);
	}

	public void Fade( bool usedelay = true )
	{
		if( m_DecoType != DECO_TYPE.BONFIRE )
			return;
		if( usedelay )
		{
			#if UNITY_IPHONE || UNITY_ANDROID || UNITY_EDITOR
			StartCoroutine( _fade( m_Potato, false ) );
			#endif
		}
		else
		{
			m_Fire.GetComponent<exSprite>().enabled = false;
			m_Fire.GetComponent<exSprite>().color = Color.white;
			m_Potato.GetComponent<exSprite>().color = Color.white;
			m_Potato.GetComponent<exSprite>().enabled = true;
		}
	}

	IEnumerator _fade( GameObject go , bool visible = false )
	{
		var _s	= go.GetComponent<exSprite>();

		if( _s == null )
			yield break;

		for( float _t=0f; _t<fadeTime; _t+=Time.deltaTime )
		{
			_s.color	= Color.Lerp( transparent, Color.white, _t/fadeTime );
			_s.enabled  = true;

			yield return null;
		}

		yield return null;
	}

	public void StopSE()
	{
		SoundManager.GetInstance().StopSE(bgm);
	}

	public static AutamnBonfire GetRandomDecoHouse()
	{
		if( decoHouses.Count == 0 )
			return null;
		
		AutamnBonfire[] usableHouses = (from house in decoHouses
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

		Vector3 charaPos	= chara.transform.localPosition - transform.localPosition;
		
		if( m_MaxEnteringCount > 0 ) 
		{
			for( int i = 0; i < m_MaxEnteringCount; i++ )
			{
				var entryPoint	= RevisionTurn( m_EntryPoint[i] );
				if( (entryPoint-charaPos).sqrMagnitude > ENTRY_DISTANCE_LIMIT_SQR )
					continue;
	
				var param				= new AutamnBonfire.RoutineParam();
				param.entryPoint		= RevisionTurn( m_EntryPoint[m_EnteringCount] );;
				param.stayPoint			= RevisionTurn( m_StayPoint[m_EnteringCount] );
				param.middlePoint		= RevisionTurn( m_MiddlePoint[m_EnteringCount] );
				param.sitOffset			= RevisionTurn( m_SitOffset[m_EnteringCount] );
				param.type				= m_Types[m_EnteringCount];
				param.stayAnimTime		= m_StayAnimTime;
				param.minTime			= m_MinTime;
				param.maxTime			= m_MaxTime;
				param.index				= m_EnteringCount;
				param.thresholdPointReachTime	= m_ThresholdPointReachTime[m_EnteringCount];
				param.stayPointReachTime		= m_StayPointReachTime[m_EnteringCount];
				
				m_EnteringCount++;
				return CreateParam( changeState, param );
			}
		}
		
		return null;
	}
}
