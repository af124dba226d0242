/*
 * Runs a rain cloud whose pour points characters claim while its particle emitters ramp up and
 * down. IsUsable skips claimed slots and entry points beyond ENTRY_DISTANCE_LIMIT_SQR, sets the
 * matching bit in m_PourPointFlag and passes a RoutineParam to CreateParam. Finish clears that bit
 * when the character is done. StartParticle switches the emitters on at start-up rates and tweens
 * them toward the per-emitter velocities and normal emission counts; SlowlyStopParticle tweens the
 * other way. Both read HasTurned so that mirrored velocities are used when the object is flipped.
 */
using UnityEngine;
using System.Collections.Generic;

public class CloudRain : DecopartsManager
{
	/// <summary>
	/// Entry point i pairs with pour point i, and both go through RevisionTurn before use.
	/// </summary>
	[SerializeField] private Vector3[] m_EntryPoints;
	[SerializeField] private Vector3[] m_PourPoints;
	[SerializeField]
	CharacterState m_ChangeState = CharacterState.Decoparts_Shower;
	[SerializeField]
	float m_MinActionTime = 5f;//最低行動時間(秒）
	[SerializeField]
	float m_MaxActionTime = 10f;//最高行動時間（秒）
	[SerializeField]
	int m_SurprisePercent = 20;//オブジェクト毎のビックリ確率（%）

	[SerializeField]
	private ParticleEmitter[] m_ParticleEmitters;
	
	[SerializeField]
	float m_StartbeginTime = 0.5f;//開始時の初速ー＞通常実行に要する時間（秒）
	[SerializeField]
	int m_StartBeginMinEmission = 1;//開始時の最小パーティクル粒
	[SerializeField]
	int m_StartBeginMaxEmission = 2;//開始時の最大パーティクル粒
	[SerializeField]
	int m_MinEmission = 4;//通常時の最小パーティクル粒
	[SerializeField]
	int m_MaxEmission = 8;//通常時の最大パーティクル粒
	[SerializeField]
	Vector3 m_DefaultParticleVel = new Vector3(0.7f,-2f,0.0f);//左側の傾きを初期位置に設定 引数は振れ幅
	/// <summary>
	/// Indexed by emitter position, so this list needs at least as many entries as
	/// m_ParticleEmitters.
	/// </summary>
	[SerializeField]
	List<Vector3> m_ParticleVels = new List<Vector3>(){
		new Vector3(-0.8f,-2f,0.0f),//左から一つめ
		new Vector3(-0.3f,-2f,0.0f),//左から二つめ
		new Vector3(-0.7f,-2f,0.0f),//右から二つめ
		new Vector3(0.1f,-2f,0.0f) //右から一つめ
	};
	[SerializeField]
	Vector3 m_DefaultRevParticleVel = new Vector3(-0.7f,-2f,0.0f);//右側の傾きを初期位置に設定　引数は振れ幅
	/// <summary>
	/// Used in place of m_ParticleVels when the object has turned, with each x negated; it has the
	/// same length requirement.
	/// </summary>
	[SerializeField]
	List<Vector3> m_RevParticleVels = new List<Vector3>(){
		new Vector3(0.8f,-2f,0.0f),//左から一つめ
		new Vector3(0.3f,-2f,0.0f),//左から二つめ
		new Vector3(0.7f,-2f,0.0f),//右から二つめ
		new Vector3(-0.1f,-2f,0.0f) //右から一つめ
	};
	
	
	/// <summary>
	/// Bit i set means slot i is taken; for example, with slots 0 and 2 in use the value is 5
	/// (binary 101).
	/// </summary>
	int m_PourPointFlag;

	ObjectManager m_ObjManager;

	public override Vector3[] GetEntryPoints()
	{
		return RevisionTurn(m_EntryPoints);
	}

	public override bool IsBusy()
	{
		return m_PourPointFlag != 0;
	}

	public override bool IsAllBusy()
	{
		// With three pour points MaxUsed is 7, so the cloud counts as fully busy only when the low
		// three bits are all set.
		var MaxUsed = (1 << m_PourPoints.Length) - 1;
		return (m_PourPointFlag & MaxUsed) == MaxUsed;
	}

	public override bool IsBusyByEntryPoint(int entryPointIndex)
	{
		return (m_PourPointFlag & (1 << entryPointIndex)) != 0;
	}

	/// <summary>
	/// Counts set bits across the entry point range; the stop methods use this count to keep the
	/// rain running while another slot is still claimed.
	/// </summary>
	public int IsBusyCount()
	{
		int count = 0;
		for (int i = 0; i < m_EntryPoints.Length; i++)
		{
			if (IsBusyByEntryPoint(i))
			{
				count++;
			}
		}
		return count;
	}

	public override bool IsPlayingAnimation()
	{
		return IsAllBusy();
	}

	// Use this for initialization
	protected override void Awake()
	{
		base.Awake();
		
		m_PourPointFlag = 0;
		
		m_ObjManager = transform.GetComponent<ObjectManager>();
	}

	public void StartParticle(){
		for(int i=0; i<m_ParticleEmitters.Length; i++){
			if(m_ObjManager.HasTurned){
				m_ParticleEmitters[i].localVelocity = m_DefaultRevParticleVel;
			}else{
				m_ParticleEmitters[i].localVelocity = m_DefaultParticleVel;
			}
			m_ParticleEmitters[i].minEmission = m_StartBeginMinEmission;
			m_ParticleEmitters[i].maxEmission = m_StartBeginMaxEmission;
			m_ParticleEmitters[i].emit = true;
			// The tween moves a value from 0 to 1 over m_StartbeginTime seconds and calls
			// _StartParticle by name on every update.
			iTween.ValueTo(this.gameObject,iTween.Hash("from",0.0f,"to",1.0f,"time",m_StartbeginTime,"onupdate","_StartParticle"));
		}
	}
	void _StartParticle(float value){
		for(int i=0; i<m_ParticleEmitters.Length; i++){
			if(m_ObjManager.HasTurned){
				m_ParticleEmitters[i].localVelocity = Vector3.Lerp(m_DefaultRevParticleVel,m_RevParticleVels[i],value);
			}else{
				m_ParticleEmitters[i].localVelocity = Vector3.Lerp(m_DefaultParticleVel,m_ParticleVels[i],value);
			}
			// At value 0.5 with the defaults, max emission is Lerp(2, 8, 0.5) = 5 and min emission
			// is Lerp(1, 4, 0.5) = 2.5.
			m_ParticleEmitters[i].maxEmission = Mathf.Lerp(m_StartBeginMaxEmission,m_MaxEmission,value);
			m_ParticleEmitters[i].minEmission = Mathf.Lerp(m_StartBeginMinEmission,m_MinEmission,value);
		}
	}
	public void StopParticle(){
		// When this is called while the caller's own bit is still set, a count of one means the
		// caller is the only user left.
		if(IsBusyCount() > 1)
			return;
		foreach (ParticleEmitter p in m_ParticleEmitters)
		{
			// The emitters stop at once, skipping the eased return to start-up values that
			// SlowlyStopParticle performs.
			p.emit = false;
		}
	}
	
	public void SlowlyStopParticle(){
		if(IsBusyCount() > 1)
			return;
		// Runs the reverse of _StartParticle and leaves emit switched on.
		iTween.ValueTo(this.gameObject,iTween.Hash("from",0.0f,"to",1.0f,"time",m_StartbeginTime,"onupdate","_SlowlyStopParticle"));
	}
	void _SlowlyStopParticle(float value){
		for(int i=0; i<m_ParticleEmitters.Length; i++){
			if(m_ObjManager.HasTurned){
				m_ParticleEmitters[i].localVelocity = Vector3.Lerp(m_RevParticleVels[i],m_DefaultRevParticleVel,value);
			}else{
				m_ParticleEmitters[i].localVelocity = Vector3.Lerp(m_ParticleVels[i],m_DefaultParticleVel,value);
			}
			m_ParticleEmitters[i].maxEmission = Mathf.Lerp(m_MaxEmission,m_StartBeginMaxEmission,value);
			m_ParticleEmitters[i].minEmission = Mathf.Lerp(m_MinEmission,m_StartBeginMinEmission,value);
		}
	}
	
	public void Finish(int useMask)
	{
		// useMask is the single bit that IsUsable stored in RoutineParam, so clearing it leaves
		// other slots claimed.
		m_PourPointFlag &= ~useMask;
	}

	protected override DecopartsManager.Param IsUsable(Character chara)
	{
		var pos = chara.transform.localPosition - transform.localPosition;

		for (int i = 0; i < m_EntryPoints.Length; i++)
		{
			var entryPoint = RevisionTurn(m_EntryPoints[i]);
			var useMask = 1 << i;
		
			if ((m_PourPointFlag & useMask) != 0)
			{
				continue;
			}

			// Compares squared distances, so no square root is needed.
			if ((entryPoint - pos).sqrMagnitude > ENTRY_DISTANCE_LIMIT_SQR)
			{
				continue;
			}

			RoutineParam param = new RoutineParam();
			
			param.entryPoint = entryPoint;
			param.pourPoint = RevisionTurn(m_PourPoints[i]);
			param.useMask = useMask;
			param.minActionTime = m_MinActionTime;
			param.maxActionTime = m_MaxActionTime;
			param.surprisePercent = m_SurprisePercent;

			// Claims the slot before returning, so the next IsUsable call skips this entry point.
			m_PourPointFlag |= param.useMask;

			return CreateParam(m_ChangeState, param);
		}
		return null;
	}
	
	/// <summary>
	/// Carries the turn-corrected points, the slot bit to hand back to Finish, and the action time
	/// range and surprise chance copied from the inspector.
	/// </summary>
	public class RoutineParam
	{
		public Vector3 entryPoint;
		public Vector3 pourPoint;
		public int useMask;
		public float minActionTime;
		public float maxActionTime;
		public int surprisePercent;
	}
}
