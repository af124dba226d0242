/*
 * Drives a small mole that changes its look by toggling four child objects instead of moving, and
 * a single hit kills it. Appear and Disappear each finish in one frame: OnAppear shows the visible
 * object and goes straight to WAIT, while OnDisappear shows the hidden object and calls OnExit. A
 * hit shows the damage object and a hit effect, and after 0.8 seconds the mole retreats with its
 * death flag set.
 */
using UnityEngine;

/// <summary>
/// 畑　小さなモグラデコパーツ.
/// </summary>
public class FarmSmallMole : FarmMoleBase
{
	[SerializeField]
	private GameObject	m_hideObject;
	[SerializeField]
	private GameObject	m_leftObject;
	[SerializeField]
	private GameObject	m_frontObject;
	[SerializeField]
	private GameObject	m_damageObject;

	private float		m_waitTime     = 0;
	private float		m_damageTime   = 0;
	private bool		m_isDie        = false;
	private int			m_rno          = 0;
	private int			m_ctr          = 0;
	
	private int			m_lrCnt        = 0;
	private bool		m_isLeft       = true;
	
	// ダメージを与える
	public override void Damage()
	{
		m_state		 = State.DAMAGE;
		m_rno        = 0;
		// Counted down in the ANIMATE step of OnDamage; unlike the large mole, SETUP does not
		// change it.
		m_damageTime = 0.8f;
	}
	// 出現
	public override void Appear( float time )
	{
		m_state    = State.APPEAR;
		m_rno      = 0;
		m_ctr      = 0;
		m_waitTime = time;
	}
	// 消える
	public override void Disappear()
	{
		// Only APPEAR and WAIT can be ended early.
		if( m_state == State.IDLE || m_state == State.PRE_DAMAGE || m_state == State.DAMAGE || m_state == State.DISAPPEAR )
		{
			return;
		}
		m_isDie = false;
		m_state = State.DISAPPEAR;
	}
	// リセット
	public override void Reset()
	{
		// After the hidden look is restored, OnExit sets IDLE and fires the exit callback with
		// isDie false.
		m_hideObject.SetActive( true );
		m_leftObject.SetActive( false );
		m_frontObject.SetActive( false );
		m_damageObject.SetActive( false );
		
		OnExit( false );
	}

	protected override void OnAppear()
	{
		m_hideObject.SetActive( false );
		m_leftObject.SetActive( true );
		m_frontObject.SetActive( false );
		m_damageObject.SetActive( false );
		m_ctr     = 0;
		// The integer Random.Range excludes its upper bound, so this gives 60 to 119.
		m_lrCnt   = Random.Range( 60, 120 );
		m_isLeft  = true;
		
		m_state = State.WAIT;
	}
	
	protected override void OnWait()
	{
		m_waitTime -= Time.deltaTime;
		if( m_waitTime <= 0.0f )
		{
			m_isDie = false;
			m_state = State.DISAPPEAR;
		}
	}

	protected override void OnDamage()
	{
		switch( m_rno )
		{
			case (int)Routine.SETUP:
			{
				GameObject	eft = (GameObject)Instantiate( m_hitEffectObj );
				eft.transform.parent        = transform;
				eft.transform.localPosition = new Vector3( 0, 0.5f, -1 );
				
				m_hideObject.SetActive( false );
				m_leftObject.SetActive( false );
				m_frontObject.SetActive( false );
				m_damageObject.SetActive( true );
				m_rno++;
			}
			break;
			case (int)Routine.ANIMATE:
			{
				m_damageTime -= Time.deltaTime;
				if( m_damageTime <= 0.0f )
				{
					// Every hit ends in death, because this mole keeps no hit-point count.
					m_isDie = true;
					m_state = State.DISAPPEAR;
				}
			}
			break;
		}
	}
	
	protected override void OnDisappear()
	{
		m_hideObject.SetActive( true );
		m_leftObject.SetActive( false );
		m_frontObject.SetActive( false );
		m_damageObject.SetActive( false );
		
		OnExit( m_isDie );
	}
}
