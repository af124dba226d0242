/*
 * Lets characters claim seats on a shaved-ice machine through the sits bitmask. IsUsable scans
 * entry points, claims the first free one within reach and returns a RoutineParam through
 * CreateParam with changeState, carrying points passed through RevisionTurn plus timings; Finish
 * clears the bits again with the same mask. IsBusy, IsAllBusy, IsBusyByEntryPoint and
 * IsPlayingAnimation all read that mask. The remaining public helpers start or stop decoration
 * animations and particle emitters, or hide the option sprites.
 */
using UnityEngine;

public class ShavedIceMachine : DecopartsManager
{
	#region Define

	[SerializeField]
	private float			m_ActionMinTime								= 30f;
	[SerializeField]
	private float			m_ActionMaxTime								= 60f;

	[SerializeField]
	private float			m_SitTime									= 0.8f;
	[SerializeField]
	private float			m_SitStartTiming							= 0.7f;

	[SerializeField]
	private float			m_SideSitTime								= 0.8f;
	[SerializeField]
	private float			m_SideSitStartTiming						= 0.7f;

	[SerializeField]
	private float			m_SleepingMinTime							= 30f;
	[SerializeField]
	private float			m_SleepingMaxTime							= 60f;

	[SerializeField]
	private float			m_JumpHeightRate							= 0.5f;
	
	[SerializeField]
	private float			m_ShavedIceTime								= 2f;
	
	[SerializeField]
	private int				m_CloseMinTime								= 10;
	[SerializeField]
	private int				m_CloseMaxTime								= 20;

	[SerializeField]
	private int				m_JumpRate									= 50;

	[SerializeField]
	private bool			m_IsSleep									= true;

	[SerializeField]
	private Vector3[]			m_EntryPoints;

	[SerializeField]
	private Vector3[]			m_SitPoints;
	[SerializeField]
	private Vector3			m_SleepPoint;
	[SerializeField]
	private Vector3[]			m_ExitPoints;

	[SerializeField]
	private DecoParticle[]	m_DecoParticles;

	[SerializeField]
	private DecoAnimation[]	m_DecoAnimations;

	[SerializeField]
	private DecoOptionSprite[]	m_DecoOptionSprites;

	[System.Serializable]
	public class DecoParticle
	{
		public ParticleEmitter	particle;

		public Vector3			point;

		public float			afterGrowTime;
	}

	[System.Serializable]
	public class DecoAnimation
	{
		public exSpriteAnimation	anim;

		public Vector3				point;
	}

	[System.Serializable]
	public class DecoOptionSprite
	{
		public exSprite		sprite;

		public int			index;
	}


    [SerializeField]
    private CharacterState changeState = CharacterState.Decoparts_ShavedIceMachine;

	// 使用フラグ
	private int				sits;

	/// <summary>
	/// Fully transparent white; ResetOptionSprites applies it and IsUsable passes it on in
	/// RoutineParam.
	/// </summary>
	private Color defaultColor = new Color(1f, 1f, 1f, 0f);

	#endregion


	#region public 


	// アニメーション再生
	public void PlayDecoAnimation()
	{
		if(m_DecoAnimations.Length <= 0)
		{
			return;
		}

		for(int i = 0; i < m_DecoAnimations.Length; ++i)
		{
			m_DecoAnimations[i].anim.PlayDefault();
		}
	}

	//　アニメーション停止
	public void StopDecoAnimation()
	{
		if(m_DecoAnimations.Length <= 0)
		{
			return;
		}

		for(int i = 0; i < m_DecoAnimations.Length; ++i)
		{
			m_DecoAnimations[i].anim.Stop();
		}
	}

	// パーティクル再生
	public void PlayDecoParticle()
	{
		if(m_DecoParticles.Length <= 0)
		{
			return;
		}

		for(int i = 0; i < m_DecoParticles.Length; ++i)
		{
			// Toggles the emitter flag only; point and afterGrowTime are not read in this class.
			m_DecoParticles[i].particle.emit = true;
		}
	}

	//　パーティクル停止
	public void StopDecoParticle()
	{
		if(m_DecoParticles.Length <= 0)
		{
			return;
		}

		for(int i = 0; i < m_DecoParticles.Length; ++i)
		{
			m_DecoParticles[i].particle.emit = false;
		}
	}

	// 装飾品のスプライト初期化
	public void ResetOptionSprites()
	{
		if(m_DecoOptionSprites.Length <= 0)
		{
			return;
		}

		for(int i = 0; i < m_DecoOptionSprites.Length; ++i)
		{
			// カラー 透明に
			m_DecoOptionSprites[i].sprite.color = defaultColor;

			m_DecoOptionSprites[i].sprite.enabled = false;

		}
	}

	//　座る位置を返す
	public override Vector3[] GetEntryPoints()
	{
		return RevisionTurn ( m_EntryPoints );
	}
	
	//　使用中かどうか
	public override bool	IsBusy()
	{
		return sits != 0;
	}

	//　すべてのフラグが立っているか(2つとも座ってる)
	public override bool	IsAllBusy()
	{
		// Bit i belongs to entry point i; the mask spans m_SitPoints.Length bits, so 3 sit points
		// give 7. A sleep claim sets every bit (-1), so it also counts as all busy.
		int		all = (1<<m_SitPoints.Length) - 1;
		return (sits & all) == all;
	}

	//　座る位置から使用してるかどうかを返す
	public override bool	IsBusyByEntryPoint(int entryPointIndex)
	{
		return (sits & (1<<entryPointIndex)) != 0;
	}

	// アニメーション中か？
	public override bool IsPlayingAnimation()
	{
		return IsAllBusy();
	}

	// フラグを折る
	public void		Finish(int useMask)
	{
		// Clears exactly the given bits; the sleep claim's -1 releases every seat at once.
		sits &= ~useMask;
	}
	
	#endregion


	#region protected


	protected override void Awake()
	{
		base.Awake();

		sits = 0;
	}
	
	/// <summary>
	/// Returns for the first free entry point within ENTRY_DISTANCE_LIMIT_SQR, claiming its bit
	/// before returning so later calls skip it; null when none qualifies. m_ExitPoints and
	/// m_SitPoints must cover every entry index.
	/// </summary>
	protected override DecopartsManager.Param IsUsable(Character chara)
    {
		// size 2以上の場合はここ
		if(IsAllBusy()){ return null;}

		// chara のこのGameObjectに対する相対位置
		Vector3		cpos = chara.transform.localPosition - transform.localPosition;

		// エントリーポイントを走査
		for(int i=0; i<m_EntryPoints.Length; ++i)
		{
			Vector3	entryPoint = RevisionTurn(m_EntryPoints[i]);
			Vector3	exitPoint = RevisionTurn(m_ExitPoints[i]);
			int		mask = 1 << i;

			// このエントリーポイントは既に使われていないかを確認
			if((sits & mask) != 0)
			{
				continue;
			}
				
			// エントリ可能距離内か確認
			if((entryPoint - cpos).sqrMagnitude > ENTRY_DISTANCE_LIMIT_SQR)
			{
				continue;
			}

			RoutineParam param = new RoutineParam();

			param.entryPoint = entryPoint;
			param.exitPoint = exitPoint;

			//　条件を満たしてたら座る
			if((sits == 0)
				&& (Random.Range(0, 100) < chara.Param.CenterSleepOnWhiteBench)
				&& m_IsSleep)
			{
				// Sleep needs an empty machine, m_IsSleep, and Random.Range(0, 100), which yields
				// 0–99, landing below CenterSleepOnWhiteBench (30 means a 30% chance). Only the
				// timings depend on whether the entry is the middle index (Length / 2, e.g. 1 of
				// 3); the sit point is always the middle one.
				bool isCenter = (m_SitPoints.Length / 2) == i ? true : false;

				param.sitStartTiming = isCenter ? m_SitStartTiming : m_SideSitStartTiming;
				param.sitTime = isCenter ? m_SitTime : m_SideSitTime;

				param.sitPoint = RevisionTurn(m_SitPoints[m_SitPoints.Length / 2]);

				// Claims every bit, so nobody else enters until Finish releases them; action times
				// stay 0 here, as sleeping times do in the other branch.
				param.useMask = -1;
				param.sleep = true;

				param.sleepPoint = RevisionTurn(m_SleepPoint);
				param.sleepingMinTime = m_SleepingMinTime;
				param.sleepingMaxTime = m_SleepingMaxTime;
			}
			else
			{
				param.sitStartTiming = m_SitStartTiming;
				param.sitTime = m_SitTime;

				param.sitPoint = RevisionTurn(m_SitPoints[i]);
				param.useMask = mask;
				param.sleep = false;

				param.actionMinTime = m_ActionMinTime;
				param.actionMaxTime = m_ActionMaxTime;
			}

			param.jumpRate = m_JumpRate;	
			param.closeMinTime = m_CloseMinTime;
			param.closeMaxTime = m_CloseMaxTime;
			param.jumpHeightRate = m_JumpHeightRate;
			param.shavedIceTime = m_ShavedIceTime;
			param.optionSprites = m_DecoOptionSprites;
			param.defaultColor = defaultColor;

			sits |= param.useMask;

			return CreateParam(changeState, param);
		}

        return null;
    }

	// Animation再生中か
	public bool IsAnimating()
	{
		// Needs an Animation component on this object.
		return GetComponent<Animation>().isPlaying;
	}

	#endregion

	public class RoutineParam
    {
		public Vector3 entryPoint;
		
		public Vector3 sitPoint;

		public Vector3 sleepPoint;

		public Vector3 exitPoint;

		/// <summary>
		/// 座っている時間
		/// </summary>
		public float	sitTime;
		public float	actionMinTime;
		public float	actionMaxTime;

		public float	sleepingMinTime;
		public float	sleepingMaxTime;

		public float	closeMinTime;
		public float	closeMaxTime;

		public float	jumpHeightRate;
		public float	shavedIceTime;

		public int		sleepLibCloseRate;
		public int		jumpRate;


		public bool sleep;

		public float sitStartTiming;
		
		public DecoOptionSprite[] optionSprites;
		public int	useMask;

		public Color defaultColor;
    }
}
