/*
 * Lets a character take one seat of a multi-seat cup, or, on a random roll while the cup is empty,
 * take the middle seat and nap while holding every seat. IsUsable picks the first free entry point
 * that is close enough to the character. It marks that entry's bit in sits and hands a
 * RoutineParam to CreateParam with changeState. Finish later clears the same mask. All busy
 * queries read that bit field, so seat i is bit i, and the entry, exit and seat arrays are indexed
 * together.
 */
using UnityEngine;

public class TeaCup : DecopartsManager {

	[SerializeField]private float	m_ActionMinTime	   = 30.0f;		// 行動を開始する最小秒数
	[SerializeField]private float	m_ActionMaxTime	   = 60.0f;		// 行動を開始する最大秒数
	[SerializeField]private float	m_SitTime		   = 0.8f;		// 自然な座り姿勢に変更するまでの秒数
	[SerializeField]private float	m_SitStartTiming   = 0.7f;		// 座るモーションを開始する秒数
	[SerializeField]private float	m_SideSitTime	   = 0.8f;		// 自然な座り姿勢に変更するまでの秒数
	[SerializeField]private float	m_SideSitStartTiming   = 0.7f;	// 座るモーションを開始する秒数
	[SerializeField]private float	m_SleepingMinTime  = 30.0f;		// 眠る最小秒数
	[SerializeField]private float	m_SleepingMaxTime  = 60.0f;		// 眠る最大秒数
	[SerializeField]private int		m_CloseMinTime	   = 10;		// 崖等から離れる最小秒数
	[SerializeField]private int		m_CloseMaxTime	   = 20;		// 崖等から離れる最大秒数
	[SerializeField]private int		m_JumpRate		   = 50;		// ジャンプ確率
	//**Page change
	[SerializeField]private bool	m_IsSleep		= true;
	private CharacterState			changeState	= CharacterState.Decoparts_TeaCup;
    public class RoutineParam
	{
		public Vector3	entryPoint;
		public Vector3	sitPoint;
		public Vector3	sleepPoint;
		public Vector3	exitPoint;
		public bool		sleep;
		public float	sitStartTiming;
		public float	sitTime;
		public float	actionMinTime;
		public float	actionMaxTime;
		public float	sleepingMinTime;
		public float	sleepingMaxTime;
		public float	closeMinTime;
		public float	closeMaxTime;
		public int		sleepLibCloseRate;
		public int		jumpRate;
		public int		useMask;
	}
#region IDecopartsEntryPoisints override methods
	public override Vector3[] GetEntryPoints()
	{
		return RevisionTurn( m_EntryPoints );	// 入口の位置を返します
	}
	
#endregion

#region IDecopartsAction override methods
	// 座ってる人が居る場合にTrueを返します
	public override bool IsBusy()
	{
		return sits != 0;
	}
	// 全ての席が埋まっている場合にTrueを返します
	public override bool IsAllBusy()
	{
		// One low bit per seat forms the full mask: with three seats a is 7 (binary 111), so sits
		// of 5 leaves seat 1 free and this returns false.
		int a = ( 1 << m_SitPoints.Length ) - 1;
		return ( sits & a ) == a;
	}
	public override bool IsBusyByEntryPoint( int entryPointIndex )
	{
		return ( sits & ( 1 << entryPointIndex ) ) != 0;
	}
#endregion

#region Monobehaviour default methods
	protected override void Awake()
	{
		base.Awake();
		sits = 0;
	}
#endregion


#region Object private methods

#endregion

#region IDecopartsAction override methods
	public override  bool IsPlayingAnimation()
	{
		return IsAllBusy();
	}
#endregion
	/// <summary>
	/// Pass the useMask from the RoutineParam that IsUsable handed out; for a nap it is -1, which
	/// clears every bit at once.
	/// </summary>
	public void Finish( int useMask )
	{
		sits &= ~useMask;
	}

	protected override Param IsUsable( Character chara )
	{
		if( IsAllBusy() )
		{
			return null;
		}
		// The character's offset from the cup, in the same local space as the entry points it is
		// measured against.
		Vector3 v = chara.transform.localPosition - transform.localPosition;
		for( int i = 0; i < m_EntryPoints.Length; i++ )
		{
			Vector3 entryPoint = RevisionTurn( m_EntryPoints[i] );
			Vector3 exitPoint  = RevisionTurn( m_ExitPoints[i] );
			int j = 1 << i;
			if( ( sits & j ) != 0 )
			{
				continue;
			}
			//入口から行けるか判定
			if( ( entryPoint - v ).sqrMagnitude > ENTRY_DISTANCE_LIMIT_SQR )
			{
				continue;
			}
			//飼主さんが座って寝てる時にキャラは昼寝をする
			RoutineParam param = new RoutineParam();
			param.entryPoint = entryPoint;
			param.exitPoint  = exitPoint;
			// The nap is only offered while no seat is taken, since it claims all of them; the
			// roll runs 0 to 99, so CenterSleepOnWhiteBench acts as a percentage.
			if( sits == 0 && Random.Range( 0, 100) < chara.Param.CenterSleepOnWhiteBench && m_IsSleep)
			{
				// Integer division picks the middle seat, 1 for three seats; reaching the nap from
				// that entry uses the main timings, any other entry the side timings.
				bool first = ( m_SitPoints.Length / 2 ) == i;
				param.sitStartTiming   = first ? m_SitStartTiming : m_SideSitStartTiming;
				param.sitTime          = first ? m_SitTime : m_SideSitTime;
				param.sitPoint         = RevisionTurn( m_SitPoints[m_SitPoints.Length / 2] );
				// All bits set, so IsAllBusy and every IsBusyByEntryPoint report true until Finish
				// clears them, keeping other characters out while this one sleeps.
				param.useMask          = -1;
				param.sleep            = true;
				param.sleepPoint       = RevisionTurn( m_SleepPoint );
				param.sleepingMinTime  = m_SleepingMinTime;
				param.sleepingMaxTime  = m_SleepingMaxTime;
				param.jumpRate         = m_JumpRate;
				param.closeMinTime     = m_CloseMinTime;
				param.closeMaxTime     = m_CloseMaxTime;

			}
			else
			{
				param.sitStartTiming   = m_SitStartTiming;
				param.sitTime          = m_SitTime;
				param.sitPoint         = RevisionTurn( m_SitPoints[i] );
				param.useMask          = j;
				param.sleep            = false;
				param.actionMinTime    = m_ActionMinTime;
				param.actionMaxTime    = m_ActionMaxTime;
				param.jumpRate         = m_JumpRate;
				param.closeMinTime     = m_CloseMinTime;
				param.closeMaxTime     = m_CloseMaxTime;
			}

			// The seat is reserved here, before the character walks over, so a second caller skips
			// it.
			sits |= param.useMask;
			
			return CreateParam( changeState, param );
		}
		return null;
	}
	public bool IsAnimating()
	{
		return this.GetComponent<Animation>().isPlaying;
	}

	/// <summary>
	/// m_EntryPoints drives the loop in IsUsable, so m_ExitPoints and m_SitPoints must hold at
	/// least as many elements.
	/// </summary>
	[SerializeField] private Vector3[] m_EntryPoints;		// 入口
	[SerializeField] private Vector3[] m_SitPoints;			// ティーカップへ乗るポイント
	[SerializeField] private Vector3   m_SleepPoint;		// 飼主さんが座って寝てる時にキャラは昼寝する
	[SerializeField] private Vector3[] m_ExitPoints;		// 出口

	private int sits;

}
