/*
 * Runs a one-player piano seat. IsUsable checks in x and y whether a character is near an entry
 * point, claims the single PLAYER bit of m_useBit and returns a parameter with turned route points
 * for the piano character state. PlaySound and StopSound start and stop the base class BGM.
 * OnFinish clears the bit and, when nothing is held, stops the sound. An empty coroutine is
 * restarted whenever the object wakes or is enabled.
 */
using UnityEngine;
using System.Collections;

public class DecoMusicPiano : DecopartsManager
{
	public enum ActionType
	{
		PLAYER 		= 0,
		NONE		= 1,
		
		/// <summary>
		/// 1 &lt;&lt; 0 = 1, the same value as NONE.
		/// </summary>
		BIT_PLAYER	= 1		<< PLAYER,
		BIT_ALL 	= BIT_PLAYER,
	}

	[SerializeField]	public Vector3[] m_entryPoints;				// 座る位置
	[SerializeField]	private Vector3[] m_movePoints;
	[SerializeField]	private float m_time;						// 演奏の時間
	
	public class RoutineParam
	{
		public ActionType type;
		public Vector3 entryPoint;
		public Vector3[] movePoints;
		public float time;
	}

	/// <summary>
	/// Holds only bit 0 (PLAYER), so it is 0 or 1.
	/// </summary>
	private int m_useBit;
	
	/// <summary>ピアノを演奏する</summary>
	public void PlaySound()
	{
		PlayBGM( true );
	}
	/// <summary>ピアノを演奏をやめる</summary>
	public void StopSound()
	{
		StopBGM();
	}

	protected override void Awake()
	{
		base.Awake();
		
		m_useBit = 0;
		
		InitState();
	}
	
	private void OnEnable()
	{
		InitState();
	}
	
	private void InitState()
	{
		// Stop-then-start by name keeps one OnUpdate instance across Awake and OnEnable.
		StopCoroutine( "OnUpdate" );
		StartCoroutine( "OnUpdate" );
		
	}
	
	/// <summary>デコパーツケースを使われているか</summary>
	/// <returns>使用時true</returns>
	public override bool IsBusy()
	{
		return m_useBit != 0;
	}

	/// <summary>デコパーツが全て使われているか</summary>
	/// <returns>全て使われている</returns>
	public override bool IsAllBusy()
	{
		// NONE equals the PLAYER bit, so this is true exactly while the piano is in use.
		return (m_useBit & (int)ActionType.NONE) == (int)ActionType.NONE;
	}

	/// <summary>入口座標が使われているか</summary>
	/// <returns>使用時true</returns>
	public override bool IsBusyByEntryPoint( int entryPointIndex )
	{
		// Bit number entryPointIndex of the action mask; only index 0 can be set.
		int bit = 1 << entryPointIndex;
		return (m_useBit & bit) == bit;
	}
	
	/// <summary>入口座標を取得する</summary>
	public override Vector3[] GetEntryPoints()
	{
		return RevisionTurn( m_entryPoints );
	}
	
	public override void OnFinish()
	{
		Finish( ActionType.PLAYER );
	}
	
	/// <summary>終了する</summary>
	public void Finish( ActionType _type )
	{
		// Clears bit value 1 for PLAYER; when the mask reaches 0, ResetAll stops the music.
		m_useBit &= ~( 1 << (int)_type );
		
		if( m_useBit == 0 )
		{
			ResetAll();
		}
	}
	
	/// <summary>終了する</summary>
	private void ResetAll()
	{
		StopSound();
	}

	/// <summary>使用できる場合はUseParamを返します。使用できない場合nullを返します</summary>
	/// <param name="chara">キャラクター</param>
	/// <returns>UseParam</returns>
	protected override DecopartsManager.Param IsUsable( Character chara )
	{
		Vector3 pos = chara.transform.localPosition - transform.localPosition;
		if( IsAllBusy() )
		{
			return null;
		}
		
		for( int index = 0; index < m_entryPoints.Length; ++index )
		{
			Vector3 p = RevisionTurn( m_entryPoints[index] );
			// z is dropped. For example, entry (0,0,4) against a character at (0.5,0,0) gives
			// sqrMagnitude 0.25.
			Vector2 v = new Vector2( p.x, p.y ) - new Vector2( pos.x, pos.y );
			
			if( v.sqrMagnitude > ENTRY_DISTANCE_LIMIT_SQR )
			{
				continue;
			}
			
			ActionType type = GetFreeAction();
			if( type == ActionType.NONE )
			{
				// The result does not depend on the entry index, so the search ends here.
				break;
			}
			
			Vector3[] posArray = GetRoutePoints( type );
			if( posArray == null )
			{
				break;
			}

			// Claimed here, released by Finish.
			m_useBit |= 1 << ((int)type);
			
			RoutineParam param = new RoutineParam();
			param.type = type;
			param.entryPoint = p;
			param.movePoints = RevisionTurn( posArray );
			param.time = m_time;
			
			return CreateParam( CharacterState.Decoparts_MusicPiano, param );
		}
		
		return null;
	}
	
	private Vector3[] GetRoutePoints( ActionType _type )
	{
		// The same m_movePoints for every action type.
		return m_movePoints;
	}

	public ActionType GetFreeAction()
	{
		if( IsFreeAction( ActionType.BIT_PLAYER ) ) return ActionType.PLAYER;
		
		return ActionType.NONE;
	}

	private bool IsFreeAction( ActionType _typeBit )
	{
		return (m_useBit & (int)_typeBit) != (int)_typeBit;
	}
	
	private IEnumerator OnUpdate()
	{
		while( true )
		{
			yield return null;
		}
	}
}
