/*
 * Seats up to one character per chair at a tea table and drives the pot and tea-bag animations on
 * two child locators. IsUsable reserves the first free, reachable chair by setting its bit in
 * m_UsingBits and returns a RoutineParam through CreateParam. Only chair 1 is flagged as the
 * center seat and given the jump point. The Pot and Tea methods start the matching clips. Finish,
 * called with the same mask and center flag, frees the chair; for the center seat it also returns
 * both animations to their default clips.
 */
using UnityEngine;

public class TeaPartyTableForThree : DecopartsManager
{

	public class RoutineParam
	{
		public int		index;
		public int		useMask;
		public Vector3	entryPoint;

		public Vector3	sitStartPoint;
		public Vector3	sitPoint;

        public bool     isCenter;
		public Vector3	toJumpPoint;

		public float 	sitSpeedTime;
		public float	teaWaitTime;	
		public float	minSittingTime;
		public float	maxSittingTime;
		public int		continuancePercent;
    }

	private static string POT_ANIME_BEGIN   = "PotAnimationBegin";
	private static string POT_ANIME_BEGIN_R = "PotAnimationBegin_r";
	
	private static string POT_ANIME_END     = "PotAnimationEnd";
	private static string POT_ANIME_END_R   = "PotAnimationEnd_r";
	
	private static string POT_ANIME_DEF		= "PotAnimationDef";
	
	private static string TEA_ANIME_BEGIN   = "TeaAnimationBegin";
	private static string TEA_ANIME_END     = "TeaAnimationEnd";
	
	private static string TEA_ANIME_DEF		= "TeaAnimationDef";

	[SerializeField]private bool		m_DebugSphere = false;
	[SerializeField]private Vector3[]	m_EntryPoints;		// 入口
	[SerializeField]private Vector3[]	m_SitStartPoints;		// 椅子への位置
	[SerializeField]private Vector3[]	m_SitPoints;		// 椅子に座る位置
	[SerializeField]private Vector3		m_ToJumpPoint;		// ポストへ飛び上るポジション
	[SerializeField]private float		m_SitSpeedTime;		// 椅子に座ってくるくる回る時間
	[SerializeField]private float	   	m_TeaWaitTime;		// カップを配ってるモーションの最大待ち時間
	[SerializeField]private float		m_MinSitTime;		// 座ってる最小時間
	[SerializeField]private float		m_MaxSitTime;		// 座ってる最大時間
	[SerializeField]private int			m_ContinuancePercent;	// 連続で使われる確率
	[SerializeField]private GameObject	m_PotLocater;		// ポットのロケータへの参照
	[SerializeField]private GameObject	m_TeaLocater;		// ティーパックのロケータへの参照

    private Animation					m_PotAnimation;		// ポットの回転用コンポーネント
	private Animation					m_TeaAnimation;		// ティーパックの上下用コンポーネント

	/// <summary>
	/// Bit i stands for chair i; with three chairs IsAllBusy compares against 7, so a value of 3
	/// leaves only chair 2 free.
	/// </summary>
	private int							m_UsingBits;		// 何番目の椅子に誰かが座っているか( 座っているビットが0以外 )

	#region IDecopartsEntryPoisints interface methods

	public override Vector3[] GetEntryPoints()
	{
		return RevisionTurn( m_EntryPoints );	// 入口の位置を返します
	}

	#endregion

	#region IDecopartsAction interface methods

	public override bool IsBusy()
	{
		return m_UsingBits != 0;
	}

	public override bool IsAllBusy()
	{
		int a = ( 1 << m_SitPoints.Length ) - 1;
		return ( m_UsingBits & a ) == a;
	}

	public override bool IsBusyByEntryPoint( int entryPointIndex )
	{
	   	return ( m_UsingBits & ( 1 << entryPointIndex ) ) != 0;
	}

	public override bool IsPlayingAnimation()
	{
		return IsAllBusy();
	}

	#endregion


	#region Monobehaviour default methods

	protected override void Awake()
	{
		base.Awake();

		m_UsingBits = 0;
		// Both locators need an Animation component; these cached references are used by Finish
		// and by every Pot and Tea method.
		m_PotAnimation = m_PotLocater.GetComponent<Animation>();
		m_TeaAnimation = m_TeaLocater.GetComponent<Animation>();
    }

	#endregion

	#region TeaParty private methods

	public void Finish( int useMask, bool isCenter )
    {
		m_UsingBits &= ~useMask;
        // Only the center seat works the pot and tea bag, so only it resets them, stopping any
        // running clip before playing the default one.
        if ( isCenter )
        {
			if ( m_PotAnimation.isPlaying )
			{
				m_PotAnimation.Stop();
			}
			m_PotAnimation.Play( POT_ANIME_DEF );

			if ( m_TeaAnimation.isPlaying )
			{
				m_TeaAnimation.Stop();
			}
			m_TeaAnimation.Play( TEA_ANIME_DEF );
        }
    }

    protected override Param IsUsable(Character chara)
	{
		Vector3 v = chara.transform.localPosition - transform.localPosition;
		for (int i = 0; i < m_EntryPoints.Length; i++)
		{
			int j = 1 << i;
			if ((m_UsingBits & j) != 0)
			{
				continue;
			}
			//入口から行けるか判定
			if ((RevisionTurn(m_EntryPoints[i]) - v).sqrMagnitude > ENTRY_DISTANCE_LIMIT_SQR)
			{
				continue;
			}
			RoutineParam param = new RoutineParam();
			param.index           = i;
			param.useMask         = j;
			param.entryPoint      = RevisionTurn(m_EntryPoints[i]);
			// m_EntryPoints drives the loop, so m_SitStartPoints and m_SitPoints must hold at
			// least as many elements.
			param.sitStartPoint   = RevisionTurn(m_SitStartPoints[i]);
			param.sitPoint        = RevisionTurn(m_SitPoints[i]);
			// Chair 1 is the center seat; every other chair keeps isCenter false and a zero
			// toJumpPoint.
			if( i == 1 )
            {
				param.isCenter    = true;
				param.toJumpPoint = RevisionTurn( m_ToJumpPoint );
			}
			param.sitSpeedTime    = m_SitSpeedTime;
			param.teaWaitTime     = m_TeaWaitTime;
			param.minSittingTime  = m_MinSitTime;
			param.maxSittingTime  = m_MaxSitTime;
			param.continuancePercent = m_ContinuancePercent;

			// The chair is reserved as soon as it is handed out, so the next caller skips it until
			// Finish clears the bit.
			m_UsingBits |= j;
			
			return CreateParam( CharacterState.Decoparts_TeaPartyTableForThree, param);
		}
		return null;
	}

#endregion

#region TeaParty public methods

	public void PotAnimationBegin()
	{
		if (!m_PotAnimation.IsPlaying( POT_ANIME_BEGIN ) || !( m_PotAnimation.IsPlaying( POT_ANIME_BEGIN_R ) ) )
		{
			// The _r variant is played when objManager.HasTurned is true, otherwise the plain
			// clip.
			if( objManager.HasTurned )
			{
				m_PotAnimation.Play( POT_ANIME_BEGIN_R );
			}
			else
			{
				m_PotAnimation.Play( POT_ANIME_BEGIN );
			}
		}
	}
	public void PotAnimationEnd()
	{	
		if (!m_PotAnimation.IsPlaying( POT_ANIME_END ) || !( m_PotAnimation.IsPlaying( POT_ANIME_END_R ) ) )
		{
			if( objManager.HasTurned )
			{
				m_PotAnimation.Play( POT_ANIME_END_R );
			}
			else
			{
				m_PotAnimation.Play( POT_ANIME_END );
			}
		}
	}
	public void TeaAnimationBegin()
	{
		// Skipping Play while this clip is already running keeps a repeated call from restarting
		// it from the beginning.
		if (!m_TeaAnimation.IsPlaying( TEA_ANIME_BEGIN ))
		{
			m_TeaAnimation.Play( TEA_ANIME_BEGIN );
		}
	}
	public void TeaAnimationEnd()
	{	   
		if (!m_TeaAnimation.IsPlaying( TEA_ANIME_END ))
		{
			m_TeaAnimation.Play( TEA_ANIME_END );
		}
	}

	#endregion
}
