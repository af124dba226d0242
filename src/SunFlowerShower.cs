/*
 * Runs a shower decoration that characters can use at several pour points, and drives its water
 * particles. Occupancy is one integer bitmask in which bit i stands for entry point i and pour
 * point i. IsUsable sets a bit when it hands a character a RoutineParam, and Finish clears it with
 * the same mask. StartParticle and SlowlyStopParticle tween the emitters between a light dribble
 * and full flow, and StopParticle turns emission off. Every velocity choice reads
 * ObjectManager.HasTurned, so Awake must have found that component first.
 */
using UnityEngine;

public class SunFlowerShower : DecopartsManager {
	// シャワーからお湯が出ている間X秒停止
	[SerializeField]
	private float	m_MinActionTime = 5f;
	[SerializeField]
	private float	m_MaxActionTime = 10f;
	// お湯が出ている間慌てだす率
	[SerializeField]
	private int		m_SurprisePercent = 20;
	// お湯が出ていない時のちゃぷちゃぷ加減
	[SerializeField]
	private float	m_StartbeginTime = 0.5f;
	/// <summary>
	/// Emission rates run between these two ranges: the first pair is the dribble rate and the
	/// second pair is the full-flow rate.
	/// </summary>
	private int		m_StartBeginMinEmission = 1;
	private int		m_StartBeginMaxEmission = 2;
	private int		m_MinEmission = 4;
	private int		m_MaxEmission = 8;
	// 初期パーティクルの生み出しベクトル
	private Vector3	m_DefaultParticleVel = new Vector3( 0.7f, -2.0f, 0.0f );
	/// <summary>
	/// Each entry is the full-flow velocity of the emitter at the same index, so there can be at
	/// most five emitters.
	/// </summary>
	private System.Collections.Generic.List<Vector3>	m_ParticleVels = new System.Collections.Generic.List<Vector3>() {
		new Vector3( -0.8f, -2.0f, 0.0f ),
		new Vector3( -0.3f, -2.0f, 0.0f ),
		new Vector3( -0.7f, -2.0f, 0.0f ),
		new Vector3(  0.1f, -2.0f, 0.0f ),
		new Vector3(  0.2f, -2.0f, 0.0f ),
	};
	/// <summary>
	/// The mirrored set, with x negated, is used when HasTurned is true.
	/// </summary>
	private Vector3	m_DefaultRevParticleVel = new Vector3( -0.7f, -2.0f, 0.0f );
	private System.Collections.Generic.List<Vector3>	m_RevParticleVels = new System.Collections.Generic.List<Vector3>() {
		new Vector3(  0.8f, -2.0f, 0.0f ),
		new Vector3(  0.3f, -2.0f, 0.0f ),
		new Vector3(  0.7f, -2.0f, 0.0f ),
		new Vector3( -0.1f, -2.0f, 0.0f ),
		new Vector3( -0.2f, -2.0f, 0.0f ),
	};
	// シャワーからお湯が出る事を開始する位置(ローカル)
	[SerializeField]
	private Vector3[] m_EntryPoints;
	/// <summary>
	/// Pour point i belongs to entry point i, and both share bit i of m_PourPointFlag.
	/// </summary>
	[SerializeField]
	private Vector3[] m_PourPoints;
	// シャワーお湯
	[SerializeField]
	private ParticleEmitter[]	m_ParticleEmitters;

	// シャワーを使用中か
	private int			m_PourPointFlag = 0;

	// 反転状態取得用マネージャー
	private ObjectManager	m_ObjManager;

	// シャワーで使用する際に変更する状態
	[SerializeField]
	private CharacterState	m_ChangeState = CharacterState.Decoparts_Shower;

	// 使用パラメータ
	public class RoutineParam {
		// 開始位置(ローカル)
		public Vector3	entryPoint;
		// シャワーが出る位置(ローカル)
		public Vector3	pourPoint;
		// 使用マスク
		public int		useMask;
		public float	minActionTime;
		public	float	maxActionTime;
		public int		surprisePercent;
	};

	public override Vector3[] GetEntryPoints()
	{
		return RevisionTurn( m_EntryPoints );
	}

	public override bool IsBusy()
	{
		return ( m_PourPointFlag != 0 );
	}

	public override bool IsAllBusy()
	{
		// ポイントビットがすべて立っていたら使用中なので条件を満たす
		int mask = ( 1 << m_PourPoints.Length ) - 1;
		// With two pour points the mask is (1<<2)-1 = 3, and the method returns true only when
		// both bits are set.
		return ( ( m_PourPointFlag & mask ) == mask );
	}

	public override bool IsBusyByEntryPoint(int entryPointIndex)
	{
		// This uses the same bit layout that IsUsable writes.
		return ( ( m_PourPointFlag & (1 << entryPointIndex) ) != 0 );
	}

	public override bool IsPlayingAnimation()
	{
		return IsAllBusy();
	}

	#region コンポーネント処理
	protected override void Awake()
	{
		base.Awake();

		m_PourPointFlag = 0;
		// StartParticle, _StartParticle and _SlowlyStopParticle read HasTurned from this component
		// without checking it for null.
		m_ObjManager = GetComponent<ObjectManager>();
	}
	#endregion

	#region アクションイベント
	/// <summary>
	/// Each emitter starts at the default velocity and the dribble rate, and then a tween from 0 to
	/// 1 over m_StartbeginTime moves it toward full flow.
	/// </summary>
	public void StartParticle()
	{
		for ( int i = 0; i < m_ParticleEmitters.Length; ++i ) {
			if ( m_ObjManager.HasTurned ) {
				m_ParticleEmitters[i].localVelocity = m_DefaultRevParticleVel;
			} else {
				m_ParticleEmitters[i].localVelocity = m_DefaultParticleVel;
			}
			m_ParticleEmitters[i].minEmission = m_StartBeginMinEmission;
			m_ParticleEmitters[i].maxEmission = m_StartBeginMaxEmission;
			m_ParticleEmitters[i].emit = true;

			// The tween is started inside the loop, and each tween's update callback writes every
			// emitter.
			iTween.ValueTo(gameObject, iTween.Hash("from", 0f, "to", 1f, "time", m_StartbeginTime, "onupdate", "_StartParticle"));
		}
	}
	/// <summary>
	/// This is the tween update. At value 0.5 maxEmission is Lerp(2,8,0.5)=5 and minEmission is
	/// Lerp(1,4,0.5)=2.5, while velocity moves halfway from the default toward its per-index
	/// target.
	/// </summary>
	private void _StartParticle( float value )
	{
		for ( int i = 0; i < m_ParticleEmitters.Length; ++i ) {
			if ( m_ObjManager.HasTurned ) {
				m_ParticleEmitters[i].localVelocity = Vector3.Lerp( m_DefaultRevParticleVel, m_RevParticleVels[i], value );
			} else {
				m_ParticleEmitters[i].localVelocity = Vector3.Lerp( m_DefaultParticleVel, m_ParticleVels[i], value );
			}
			m_ParticleEmitters[i].maxEmission = Mathf.Lerp( m_StartBeginMaxEmission, m_MaxEmission, value );
			m_ParticleEmitters[i].minEmission = Mathf.Lerp( m_StartBeginMinEmission, m_MinEmission, value );
		}
	}
	public void StopParticle()
	{
		foreach ( ParticleEmitter emitter in m_ParticleEmitters ) {
			emitter.emit = false;
		}
	}
	/// <summary>
	/// This mirrors StartParticle in reverse and only lowers the rate and velocity. Emission keeps
	/// running until StopParticle sets emit to false.
	/// </summary>
	public void SlowlyStopParticle()
	{
		iTween.ValueTo(gameObject, iTween.Hash("from", 0f, "to", 1f, "time", m_StartbeginTime, "onupdate", "_SlowlyStopParticle"));
	}
	private void _SlowlyStopParticle( float value )
	{
		for ( int i = 0; i < m_ParticleEmitters.Length; ++i ) {
			if ( m_ObjManager.HasTurned ) {
				m_ParticleEmitters[i].localVelocity = Vector3.Lerp( m_RevParticleVels[i], m_DefaultRevParticleVel, value );
			} else {
				m_ParticleEmitters[i].localVelocity = Vector3.Lerp( m_ParticleVels[i], m_DefaultParticleVel, value );
			}
			m_ParticleEmitters[i].maxEmission = Mathf.Lerp( m_MaxEmission, m_StartBeginMaxEmission, value );
			m_ParticleEmitters[i].minEmission = Mathf.Lerp( m_MinEmission, m_StartBeginMinEmission, value );
		}
	}
	public void Finish(int useMask)
	{
		// This clears only the bits in useMask, so other characters' reservations stay in place.
		m_PourPointFlag = m_PourPointFlag & (~useMask);
	}
	#endregion

	protected override Param IsUsable(Character chara)
	{
		// The character's position is taken relative to this object and compared with entry points
		// that RevisionTurn has adjusted.
		Vector3	charaPos = chara.transform.localPosition - transform.localPosition;
		for ( int i = 0; i < m_EntryPoints.Length; i++ ) {
			Vector3 entryPoint = RevisionTurn( m_EntryPoints[i] );
			int bit = 1 << i;
			// 使用中
			if ( ( m_PourPointFlag & bit ) != 0 ) {
				continue;
			}

			// Entry points farther than the base class's squared distance limit are skipped, so
			// the first free point in range wins.
			if ( ( entryPoint - charaPos ).sqrMagnitude > ENTRY_DISTANCE_LIMIT_SQR ) {
				continue;
			}

			// 使用パラメータ生成
			RoutineParam retParam = new RoutineParam();
			retParam.entryPoint = entryPoint;
			retParam.pourPoint = RevisionTurn( m_PourPoints[i] );
			retParam.useMask = bit;
			retParam.minActionTime = m_MinActionTime;
			retParam.maxActionTime = m_MaxActionTime;
			retParam.surprisePercent = m_SurprisePercent;
			
			// The bit is reserved before returning, so a second character in the same frame cannot
			// get the same point.
			m_PourPointFlag |= retParam.useMask;
			
			return CreateParam( m_ChangeState, retParam );
		}

		// This is returned when every point is taken or none is close enough.
		return null;
	}
}
