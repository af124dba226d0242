using UnityEngine;

public class JumpAndSit : DecopartsManager
{
	[SerializeField]
	public Vector3[]		entryPoints;
	[SerializeField]
	public Vector3[]		jumpPoints;
	[SerializeField]
	public Vector3[]		sitStartPoints;
	[SerializeField]
	public Vector3[]		sitEndPoints;
	[SerializeField]
	public Vector3			jumpLookPoint;
	[SerializeField]
	public Vector3			sitLookPoint;
	[SerializeField]
	public float			minSitTime;
	[SerializeField]
	public float			maxSitTime;
	[SerializeField]
	public float			halfSittingTime;
	[SerializeField]
	private bool			m_isRandomEat	= true;

	/// <summary>
	/// Decoparts's param.
	/// </summary>
	[System.Serializable]
	public class RoutineParam
	{
		public int	index;
	}

	private int	busyBit;
	private int	allBusy;

	/// <summary>
	/// 入口地点の取得
	/// </summary>
	public Vector3	GetEntryPoint( int index )
	{
		return	TransformPoint( entryPoints[index] );
	}

	/// <summary>
	/// ジャンプ地点の取得
	/// </summary>
	public Vector3	GetJumpPoint( int index )
	{
		return	TransformPoint( jumpPoints[index] );
	}
	
	/// <summary>
	/// 着席地点の取得
	/// </summary>
	public Vector3	GetSitStartPoint( int index )
	{
		return	TransformPoint( sitStartPoints[index] );
	}
	
	/// <summary>
	/// 着席地点の取得
	/// </summary>
	public Vector3	GetSitEndPoint( int index )
	{
		return	TransformPoint( sitEndPoints[index] );
	}
	
	/// <summary>
	/// ジャンプ時の注視地点の取得
	/// </summary>
	public Vector3	GetJumpLookPoint()
	{
		return	TransformPoint( jumpLookPoint );
	}
	
	/// <summary>
	/// 着席時の注視地点の取得
	/// </summary>
	public Vector3	GetSitLookPoint()
	{
		return	TransformPoint( sitLookPoint );
	}

	/// <summary>
	/// ランダムで食べる固定かどうか
	/// </summary>
	public bool IsRandomEat()
	{
		return	m_isRandomEat;
	}

	/// <summary>
	/// Decoparts's entry points.
	/// </summary>
	public override Vector3[] GetEntryPoints()
	{
		return RevisionTurn( entryPoints );
	}
	
	/// <summary>
	/// Returns busying state.
	/// </summary>
	public override bool IsBusy()
	{
		return !( busyBit == 0 );
	}
	
	/// <summary>
	/// Returns the allbusying state.
	/// </summary>
	public override bool IsAllBusy()
	{
		return busyBit == allBusy;
	}
	
	public override bool IsPlayingAnimation()
	{
		return false;
	}
	
	/// <summary>
	/// Returns busying state for arg index
	/// </summary>
	public override bool IsBusyByEntryPoint(int entryPointIndex)
	{
		return (( 1 << entryPointIndex ) & busyBit) != 0;
	}
	
	public override bool IsAnimationEnable()
	{
		return !IsBusy();
	}

	/// <summary>
	/// Awake this instance.
	/// </summary>
	protected override void Awake()
	{
		base.Awake();
		// Every sit start point must be taken for the bench to count as full; with three points
		// allBusy is 0b111.
		allBusy	= ( 1 << sitStartPoints.Length ) - 1;
	}
	
	/// <summary>
	/// Returns a Param object.
	/// </summary>
	protected override Param IsUsable(Character chara)
	{
		Vector3	charaPos	= chara.transform.localPosition - transform.localPosition;
		for( int i = 0; i < entryPoints.Length ; ++ i )
		{
			Vector3	entryPoint	= RevisionTurn( entryPoints[i] );
			// The distance is checked before the busy bit, so points out of reach are skipped
			// whether or not they are taken.
			if( ( entryPoint - charaPos ).sqrMagnitude > ENTRY_DISTANCE_LIMIT_SQR )
			{
				continue;
			}
			int	bit	= 1 << i;
			if( ( busyBit & bit ) != 0 )
			{
				continue;
			}
			busyBit		|= bit;
			RoutineParam	rp	= new RoutineParam();
			// Only the index is passed on; the character reads the positions through the
			// Get...Point(index) methods.
			rp.index	= i;
			return	CreateParam( CharacterState.Decoparts_JumpAndSit, rp );
		}
		return	null;
	}
	
	public void Finish( int index )
	{
		// index & 31 keeps the shift amount between 0 and 31.
		busyBit			&= ~( 1 << ( index & 31));
	}
}
