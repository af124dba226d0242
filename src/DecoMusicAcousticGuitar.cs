/*
 * Runs a one-player guitar seat. IsUsable checks whether a character stands near an entry point,
 * claims the single PLAYER bit in m_useBit and returns a parameter for the sit-and-play character
 * state. RegistGuitar and UnregistGuitar swap the stand guitar for the playing one, and PlaySound
 * and StopSound drive the base class BGM. OnFinish clears the bit, and once no bit remains the
 * music stops and the stand guitar returns. An empty per-frame coroutine is restarted each time
 * the object wakes or is enabled.
 */
using UnityEngine;
using System.Collections;

public class DecoMusicAcousticGuitar : DecopartsManager
{
	public enum ActionType
	{
		PLAYER 	= 0,
		NONE	= 1,
		
		/// <summary>
		/// BIT_PLAYER is 1 &lt;&lt; 0 = 1, the same value as NONE. Masks use the BIT_ values, while
		/// single actions serve as shift counts.
		/// </summary>
		BIT_PLAYER	= 1		<< PLAYER,
		BIT_ALL 	= BIT_PLAYER,
	}

	[SerializeField]	private GameObject m_standGuitar;			// 背景ギター
	[SerializeField]	private Transform m_playGuitar;				// 演奏ギター
	[SerializeField]	public Vector3[] m_entryPoints;				// 座る位置
	[SerializeField]	private Vector3[] m_movePoints;				// ギターの位置
	[SerializeField]	private Vector3 m_sitPoint;					// 座る位置
	[SerializeField]	private float m_time;						// 演奏の時間
	
	public class RoutineParam
	{
		public ActionType type;
		public Vector3 entryPoint;
		public Vector3[] movePoints;
		public Vector3 sitPoint;
		public float time;
	}

	/// <summary>
	/// Bit n is set while action n is taken. Only bit 0 (PLAYER) is ever set here, so the value is
	/// 0 or 1.
	/// </summary>
	private int m_useBit;

	/// <summary>ギターを演奏する</summary>
	public void PlaySound()
	{
		PlayBGM( true );
	}
	/// <summary>ギターの演奏をやめる</summary>
	public void StopSound()
	{
		StopBGM();
	}
	
	/// <summary>演奏用のギターに切り替える</summary>
	public void RegistGuitar()
	{
		m_standGuitar.SetActive( false );
		m_playGuitar.gameObject.SetActive( true );
	}
	/// <summary>置いてあるギターに戻す</summary>
	public void UnregistGuitar()
	{
		m_standGuitar.SetActive( true );
		m_playGuitar.gameObject.SetActive( false );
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
		// Stopping by name before starting keeps just one OnUpdate running when Awake and OnEnable
		// both fire on first activation.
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
		// Because NONE equals 1, the same bit as PLAYER, this is true exactly when the single
		// player slot is taken.
		return (m_useBit & (int)ActionType.NONE) == (int)ActionType.NONE;
	}

	/// <summary>入口座標が使われているか</summary>
	/// <returns>使用時true</returns>
	public override bool IsBusyByEntryPoint( int entryPointIndex )
	{
		// Tests bit number entryPointIndex of the action mask. Index 0 reads the PLAYER bit; any
		// other index reads a bit this class never sets.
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
		// PLAYER is 0, so this clears bit value 1. Clearing an already clear bit changes nothing.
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
		UnregistGuitar();
	}

	/// <summary>使用できる場合はUseParamを返します。使用できない場合nullを返します</summary>
	/// <param name="chara">キャラクター</param>
	/// <returns>UseParam</returns>
	protected override DecopartsManager.Param IsUsable( Character chara )
	{
		// The character's offset from this part, compared below in x and y only.
		Vector3 pos = chara.transform.localPosition - transform.localPosition;
		if( IsAllBusy() )
		{
			return null;
		}

		for( int index = 0; index < m_entryPoints.Length; ++index )
		{
			Vector3 p = RevisionTurn( m_entryPoints[index] );
			// z is ignored. For example, entry (1,0,5) against a character at (1,0.5,0) gives
			// sqrMagnitude 0.25.
			Vector2 v = new Vector2( p.x, p.y ) - new Vector2( pos.x, pos.y );

			if( v.sqrMagnitude > ENTRY_DISTANCE_LIMIT_SQR )
			{
				continue;
			}
			
			ActionType type = GetFreeAction();
			if( type == ActionType.NONE )
			{
				// break rather than continue, because the free action does not depend on the
				// entry, so no later entry can succeed either.
				break;
			}
			
			Vector3[] posArray = GetRoutePoints( type );
			if( posArray == null )
			{
				break;
			}

			// The slot is claimed here and stays set until Finish clears it.
			m_useBit |= 1 << ((int)type);

			RoutineParam param = new RoutineParam();
			param.type = type;
			param.entryPoint = p;
			param.movePoints = RevisionTurn( posArray );
			// The sit point and route go through RevisionTurn, the same conversion GetEntryPoints
			// applies to entries.
			param.sitPoint = RevisionTurn( m_sitPoint );
			param.time = m_time;

			return CreateParam( CharacterState.Decoparts_MusicSitGuitar, param );
		}

		return null;
	}

	private Vector3[] GetRoutePoints( ActionType _type )
	{
		// Ignores the action type; every action shares m_movePoints.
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
			// Yields every frame and does nothing else.
			yield return null;
		}
	}
}
