/*
 * Drives a large mole that rises out of the ground, waits, sinks back, and needs several hits
 * before it counts as killed. m_rno splits each state handler called from FarmMoleBase.Update into
 * steps: SETUP runs once, ANIMATE runs every frame, and ResetRoutineParam rewinds to SETUP at each
 * state change. Movement is a vertical slide between HIDE_POS_Y and 0 with a small sideways shake,
 * and OnExit finally reports whether the mole was beaten.
 */
using UnityEngine;

/// <summary>
/// 畑　大きなモグラデコパーツ.
/// </summary>
public class FarmBigMole : FarmMoleBase
{
	[SerializeField]
	private GameObject	m_leftObject;
	[SerializeField]
	private GameObject	m_frontObject;
	[SerializeField]
	private Transform	m_treadTrans;
	
	private Vector3		m_basePos;
	private float		m_waitTime     = 0;
	private float		m_damageTime   = 0;
	private bool		m_isDie        = false;
	private int			m_rno          = 0;
	private float		m_ctr          = 0;
	/// <summary>
	/// Hits left before death; Appear resets it to 5 and each damage cycle removes one, so the
	/// fifth hit kills.
	/// </summary>
	private int			m_hp           = 5;

	/// <summary>
	/// Local y of the fully hidden mole, which is -1.69.
	/// </summary>
	private static readonly float	HIDE_POS_Y = -0.0f - 1.69f;

	// 土台の位置を返す(もぐらたたきの判定用)
	public override Vector3 GetTreadPos()
	{
		return m_treadTrans.localPosition;
	}
	
	// ダメージを与える
	public override void Damage()
	{
		m_state = State.DAMAGE;
		ResetRoutineParam();
		// The SETUP step of OnDamage overwrites this with 1.0.
		m_damageTime = 0.8f;
	}
	// 出現(HPをリセットする)
	public override void Appear( float time )
	{
		m_state = State.APPEAR;
		ResetRoutineParam();
		m_hp = 5;
		m_waitTime = time;
	}
	// 消える
	public override void Disappear()
	{
		// Only APPEAR and WAIT can be cut short; a hit or a retreat in progress finishes on its
		// own.
		if( m_state == State.IDLE || m_state == State.PRE_DAMAGE || m_state == State.DAMAGE || m_state == State.DISAPPEAR )
		{
			return;
		}
		m_isDie = false;
		ResetRoutineParam();
		m_state = State.DISAPPEAR;
	}
	// リセット
	public override void Reset()
	{
		ResetRoutineParam();
		
		// After moving the mole to its hidden position, OnExit returns it to IDLE and fires the
		// exit callback with isDie false.
		m_cacheTrans.localPosition = new Vector3( 0.0f, HIDE_POS_Y, 0.001f );
		
		OnExit( false );
	}

	protected override void OnAppear()
	{
		switch( m_rno )
		{
			case (int)Routine.SETUP:
			{
				// m_basePos is captured only here, and the damage and retreat animations reuse its
				// x and z.
				m_basePos = m_cacheTrans.localPosition;
				m_ctr = 0;
				
				m_rno++;
			}
			break;
			case (int)Routine.ANIMATE:
			{
				m_ctr += Time.deltaTime;
				// 3600 degrees per second gives 10 shake cycles per second, with an amplitude of
				// 0.02 units.
				float xPos = Mathf.Sin(Mathf.Deg2Rad * (m_ctr * 180 * 20)) * 0.02f;
				// Rises linearly over 2 seconds: y is -1.69 at m_ctr 0, -0.845 at 1 and 0 at 2.
				m_cacheTrans.localPosition = new Vector3( m_basePos.x + xPos, (m_ctr / 2.0f - 1f) * -1 * HIDE_POS_Y, m_basePos.z );
				
				if( m_ctr >= 2.0f )
				{
					ResetRoutineParam();
					m_state = State.WAIT;
					m_cacheTrans.localPosition = new Vector3( m_basePos.x, 0.0f, m_basePos.z );
				}
			}
			break;
		}
	}
	
	protected override void OnWait()
	{
		m_waitTime -= Time.deltaTime;
		if( m_waitTime <= 0.0f )
		{
			m_isDie = false;
			ResetRoutineParam();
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
				eft.transform.localPosition = m_treadTrans.localPosition + Vector3.back * 1.0f + Vector3.down * 0.5f;
				
				// Damage lasts 1 second, and the shake runs only while more than 0.6 remains,
				// which is the first 0.4 seconds.
				m_damageTime = 1.0f;
				m_hp--;
				
				m_rno++;
			}
			break;
			case (int)Routine.ANIMATE:
			{
				if( m_damageTime > 0.6f )
				{
					float xPos = Mathf.Sin(Mathf.Deg2Rad * (m_damageTime * 180 * 20)) * 0.01f;
					m_cacheTrans.localPosition = new Vector3( m_basePos.x + xPos, 0.0f, m_basePos.z );
				}
				else
				{
					m_cacheTrans.localPosition = new Vector3( m_basePos.x, 0.0f, m_basePos.z );
				}
				
				m_damageTime -= Time.deltaTime;
				if( m_damageTime <= 0.0f )
				{
					if( m_hp <= 0 )
					{
						m_isDie = true;
						ResetRoutineParam();
						m_state = State.DISAPPEAR;
					}
					else
					{
						// A surviving mole moves to LOOP, which does nothing, so it stays in
						// DAMAGE until Appear, Damage or Reset changes its state.
						m_rno++;
					}
				}
			}
			break;
			case (int)Routine.LOOP:
			{
			}
			break;
		}
	}
	
	protected override void OnDisappear()
	{
		switch( m_rno )
		{
			case (int)Routine.SETUP:
			{
				m_ctr = 0;
				m_rno++;
			}
			break;
			case (int)Routine.ANIMATE:
			{
				m_ctr += Time.deltaTime;
				float xPos = Mathf.Sin(Mathf.Deg2Rad * (m_ctr * 180 * 20)) * 0.02f;
				// Sinks linearly from 0 to -1.69 over 2 seconds, the reverse of OnAppear.
				m_cacheTrans.localPosition = new Vector3( m_basePos.x + xPos, m_ctr / 2.0f * HIDE_POS_Y, m_basePos.z );
				
				if( m_ctr >= 2.0f )
				{
					ResetRoutineParam();
					m_cacheTrans.localPosition = new Vector3( m_basePos.x, HIDE_POS_Y, m_basePos.z );
					
					OnExit( m_isDie );
				}
			}
			break;
		}
	}
	
	private void ResetRoutineParam()
	{
		m_rno = 0;
		m_ctr = 0;
	}
}
