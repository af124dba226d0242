/*
 * Runs a one-player standing guitar spot. IsUsable finds an entry point within reach of a
 * character in x and y, claims the single PLAYER bit of m_useBit and returns a parameter for the
 * stand-and-play character state with turned entry and route points. RegistGuitar and
 * UnregistGuitar show the playing guitar in place of the stand one and back, while PlaySound and
 * StopSound use the base class BGM. OnFinish clears the bit, and when none remain the guitar is
 * put back and the sound stopped. An empty coroutine is restarted on Awake and OnEnable.
 */
using UnityEngine;
using System.Collections;

public class DecoMusicElectricGuitar : DecopartsManager
{
	public enum ActionType
	{
		PLAYER	 	= 0,
		NONE		= 1,
		
		/// <summary>
		/// BIT_PLAYER equals 1 &lt;&lt; 0 = 1, the same value as NONE.
		/// </summary>
		BIT_PLAYER	= 1		<< PLAYER,
		BIT_ALL 	= BIT_PLAYER,
	}

	[SerializeField]	private GameObject m_standGuitar;			// 背景ギター
	[SerializeField]	private Transform m_playGuitar;				// 演奏ギター
	[SerializeField]	public Vector3[] m_entryPoints;				// 座る位置
	[SerializeField]	private Vector3[] m_movePoints;				// ギターの位置
	[SerializeField]	private float m_time;						// 演奏の時間
	
	public class RoutineParam
	{
		public ActionType type;
		public Vector3 entryPoint;
		public Vector3[] movePoints;
		public float time;
	}

	/// <summary>
	/// Only bit 0 (PLAYER) is ever set, so this is 0 when free and 1 when taken.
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
		// Restarting by name leaves a single OnUpdate running even though Awake and OnEnable both
		// call this on first activation.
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
		// NONE is 1, the same bit as PLAYER, so this is true exactly when the one player slot is
		// held.
		return (m_useBit & (int)ActionType.NONE) == (int)ActionType.NONE;
	}

	/// <summary>入口座標が使われているか</summary>
	/// <returns>使用時true</returns>
	public override bool IsBusyByEntryPoint( int entryPointIndex )
	{
		// Reads bit number entryPointIndex of the action mask. Index 0 reads the PLAYER bit; other
		// indices read bits never set here.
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
		// PLAYER is 0, so this clears bit value 1.
		m_useBit &= ~( 1 << (int)_type );
		
		if( m_useBit == 0 )
		{
			ResetAll();
		}
	}
	
	/// <summary>終了する</summary>
	private void ResetAll()
	{
		UnregistGuitar();
		StopSound();
	}
	
	/// <summary>使用できる場合はUseParamを返します。使用できない場合nullを返します</summary>
	/// <param name="chara">キャラクター</param>
	/// <returns>UseParam</returns>
	protected override DecopartsManager.Param IsUsable( Character chara )
	{
		// Offset of the character from the part; only x and y are used in the distance test.
		Vector3 pos = chara.transform.localPosition - transform.localPosition;
		if( IsAllBusy() )
		{
			return null;
		}

		for( int index = 0; index < m_entryPoints.Length; ++index )
		{
			Vector3 p = RevisionTurn( m_entryPoints[index] );
			// For example, entry (2,0,3) against a character at (2,1,0) gives sqrMagnitude 1,
			// since z is ignored.
			Vector2 v = new Vector2( p.x, p.y ) - new Vector2( pos.x, pos.y );
			
			if( v.sqrMagnitude > ENTRY_DISTANCE_LIMIT_SQR )
			{
				continue;
			}
			
			ActionType type = GetFreeAction();
			if( type == ActionType.NONE )
			{
				// The free action is the same for every entry, so the loop stops instead of trying
				// the next entry.
				break;
			}
			
			Vector3[] posArray = GetRoutePoints( type );
			if( posArray == null )
			{
				break;
			}

			// Held until Finish clears it.
			m_useBit |= 1 << ((int)type);

			RoutineParam param = new RoutineParam();
			param.type = type;
			param.entryPoint = p;
			param.movePoints = RevisionTurn( posArray );
			param.time = m_time;

			return CreateParam( CharacterState.Decoparts_MusicStandGuitar, param );
		}

		return null;
	}

	private Vector3[] GetRoutePoints( ActionType _type )
	{
		// Every action type gets the same m_movePoints.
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
			// Empty loop that yields once per frame.
			yield return null;
		}
	}
}
