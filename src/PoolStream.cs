/*
 * Manages a stream-under-bridge decoration with one bridge entry and four pool entries, following
 * ACTION_TYPE, each claimed as a bit in m_UsedMask. IsUsable takes the first free entry within
 * reach and draws a pool type at random using the configured weights. It then passes a
 * RoutineParam to CreateParam with the PoolStream character state, and Finish clears the bits
 * again. Pool characters take turns through a first-in, first-out queue that is emptied every
 * frame while objManager reports the part is not fixed. The splash particle systems are stopped in
 * Awake and played on request.
 */
using UnityEngine;
using System.Collections.Generic;


/// <summary>
/// 橋の下.
/// </summary>
public class PoolStream : DecopartsManager
{
	[SerializeField]
	private ParticleSystem m_MainSplash;							//!< 川岸にごく稀に出る飛沫.
	[SerializeField]
	private List< ParticleSystem > m_Splashes;						//!< 骨２つ目(中央付近) と骨３つ目 が浮かんでいる時に出る飛沫.
	/// <summary>
	/// Bit i set means entry i, in ACTION_TYPE order, is claimed; the busy queries, IsUsable and
	/// Finish all share this mask.
	/// </summary>
	private int   		 m_UsedMask;							//!< 使用中のマスク

	[SerializeField]
	public List< Vector3 > m_EntryPointList     = new List< Vector3 >();    //!< 入口.
	[SerializeField]
	public List< Vector3 > m_ExitPointList   	= new List< Vector3 >();    //!< 出口.
	[SerializeField]
	public List< Vector3 > m_BridgePointList  	= new List< Vector3 >();    //!< 発着点.
	[SerializeField]
	public Vector3         m_PoolStartPoint    = Vector3.zero;    		   //!< 泳ぎの発着点.
	[SerializeField]
	public List< Vector3 > m_PoolWaitPointList  = new List< Vector3 >();    //!< 泳ぎの待機点.
	[SerializeField]
	public Vector3         m_PoolEndPoint    	= Vector3.zero;            //!< 泳ぎの終点.
	public float 		   m_PoolWaveSwingInterval = 0.5f;					//!< 揺れの間隔.
	public float 		   m_PoolWaveUpSwing 	   =  0.5f;					//!< 上がる高さ.
	public float 		   m_PoolWaveDownSwing 	   = -0.5f;					//!< 下がる高さ.
	[SerializeField]
	public List< Vector3 > m_PoolPointList   	= new List< Vector3 >();    //!< 中間点.
 	public float 		   m_PoolFloatTotalTime = 10.0f;					//!< 泳ぎ全体の時間.
	public float 		   m_PoolFloatSplashTimeFlont =  3.0f;				//!< 泳ぎ飛沫の時間 前方.
	public float 		   m_PoolFloatSplashTimeBack  =  4.0f;				//!< 泳ぎ飛沫の時間 後方.
	[SerializeField]
	public List< Vector3 > m_SwimFrontPointList  = new List< Vector3 >();  //!< 渡り時泳ぎ前半発着点.
	[SerializeField]
	public List< Vector3 > m_SwimBackPointList   = new List< Vector3 >();  //!< 渡り時泳ぎ後半発着点.
	public float		   m_SwimSpeed 			 = 1.5f;					//!< 泳ぎの物理移動速度.
	public float 		   m_SwimBackTotalTime 	 = 10.0f;					//!< 泳ぎ全体の時間.
	public float 		   m_SwimSplashTimeFlont =  3.0f;					//!< 泳ぎ飛沫の時間 前方.
	public float 		   m_SwimSplashTimeBack  =  4.0f;					//!< 泳ぎ飛沫の時間 後方.
	[SerializeField]
	public List< Vector3 > m_BallPointList   	 = new List< Vector3 >();   //!< 浮きわっかの位置.
	public float 		   m_BallTotalTime 		 = 10.0f;					//!< 浮きわっか全体の時間.
	public float 		   m_BallSplashTimeFlont =  3.0f;					//!< 浮きわっか飛沫の時間 前方.
	public float 		   m_BallSplashTimeBack  =  4.0f;					//!< 浮きわっか飛沫の時間 後方.
	/// <summary>
	/// Relative weights for RandomPoolType; with all three at 1, each pool type has a one-in-three
	/// chance.
	/// </summary>
	[SerializeField]
	private float			m_BallWeight = 1.0f;							//!< 浮きわっかの出現重み
	[SerializeField]
	private float			m_PoolFloatWeight = 1.0f;							//!< 浮輪の出現重み
	[SerializeField]
	private float			m_SwimWeight = 1.0f;							//!< 泳いでる人の出現重み
	public enum ACTION_TYPE									//!< 入口の種類
	{
		BRIDGE1,
		POOL1,
		POOL2,
		POOL3,
		POOL4,
	}

	public enum POOL_TYPE			//!< プールの種類
	{
		SWIM,
		FLOAT,
		BALL,
	}

	/// <summary>
	/// Swim order: the character at the head of the queue is the one allowed to start.
	/// </summary>
	Queue< CharacterState_Decoparts_PoolStream > m_PoolQueue = new Queue<CharacterState_Decoparts_PoolStream>();






	public List< Vector3 > EntryPointList      	 { get { return TransformPointList( m_EntryPointList ); } }  //!< 入口.
	public List< Vector3 > ExitPointList       	 { get { return TransformPointList( m_ExitPointList ); 	} }  //!< 出口.
	public List< Vector3 > BridgePointList       { get { return TransformPointList( m_BridgePointList ); } }  //!< 発着点
	public Vector3 		   PoolStartPoint        { get { return TransformPoint( m_PoolStartPoint ); } }  //!< 泳ぎの発着点.
	public List< Vector3 > PoolWaitPointList     { get { return TransformPointList( m_PoolWaitPointList ); } }  //!< 泳ぎの待機点.
	public Vector3		   PoolEndPoint          { get { return TransformPoint( m_PoolEndPoint ); } }  //!< 泳ぎの終点.
	public List< Vector3 > PoolPointList      	 { get { return TransformPointList( m_PoolPointList ); } }  //!< 泳ぎ中間点.
	public List< Vector3 > SwimFrontPointList    { get { return TransformPointList( m_SwimFrontPointList ); } }  //!< 渡り時泳ぎ前半発着点.
	public List< Vector3 > SwimBackPointList     { get { return TransformPointList( m_SwimBackPointList ); } }  //!< 渡り時泳ぎ後半発着点.
	public List< Vector3 > BallPointList      	 { get { return TransformPointList( m_BallPointList ); } }  //!< 浮きわっかの位置.



	//!< 入口を返していく
	public override Vector3[] GetEntryPoints()
	{
		return RevisionTurn( m_EntryPointList ).ToArray();
	}

	//!< どれか一人でも埋まってるかどうか
	public override bool IsBusy()
	{
		return m_UsedMask != 0;
	}

	//!< 全てが埋まっているかどうか
	public override bool IsAllBusy()
	{
		// With five entries the full mask is (1 << 5) - 1 = 31.
		var useMask = ( (1 << m_EntryPointList.Count )-1);
		return (m_UsedMask & useMask) == useMask;
	}
	//!< 指定したポイントに泊まれないかどうか
	public override bool IsBusyByEntryPoint( int entryPointIndex )
	{
		return ( m_UsedMask & ( 1 << entryPointIndex ) ) != 0;
	}

	//!< 泳運している人がいるかどうか
	public override bool IsPlayingAnimation()
	{
		return IsAllBusy();
	}

	//!< アニメーションが再生できるかどうか
	public override bool IsAnimationEnable()
	{
		// Animation is allowed only while no entry is claimed.
		return !IsBusy();
	}
	//===============================
	//	初期化
	//===============================
	/// <summary>
	/// 使用情報.
	/// </summary>
	public class RoutineParam
	{
		public ACTION_TYPE actionType;			//!< 入り口の種類
		public POOL_TYPE   poolType;			//!< プールの種類
		public int   	   index;				//!< 当たった入り口の情報
		public int   	   usemask;				//!< 入り口の使
	}

	//!< 初期化
	protected override void Awake()
	{
		base.Awake ();
		// Only the first two splashes are stopped by index, so m_Splashes needs at least two
		// elements.
		m_Splashes [0].Stop ();
		m_Splashes [1].Stop ();
		m_MainSplash.Stop ();
		m_UsedMask = 0;
	}


	//!< 処理の終了
	public void Finish( int useMask )
	{
		m_UsedMask &= ~useMask;
	}

	// 泳ぎ開始
	public void EnqueuePool( CharacterState_Decoparts_PoolStream chara )
	{
		m_PoolQueue.Enqueue (chara);
	}
	// 泳ぎ開始順番取り
	public bool IsPoolQueuePeek( CharacterState_Decoparts_PoolStream chara )
	{
		// Requires a non-empty queue, because Queue.Peek throws InvalidOperationException when it
		// is empty, for example right after Update clears it.
		if (m_PoolQueue.Peek () == chara)
			return true;
		return false;
	}
	// 泳ぎ開始順番終了
	public void DequeuePool()
	{
		// Removes the head without checking who it is, so only the character that found itself at
		// the head should call this.
		m_PoolQueue.Dequeue ();
	}

	// 泳ぐ時の飛沫を起動する
	public void PlaySplash( int index )
	{
		// index selects an element of m_Splashes and must lie within the list.
		m_Splashes [index].Play ();
	}

	// 足場にあたると飛沫を起動する
	public void PlayMainSplash()
	{
		m_MainSplash.Play ();
	}

	public void Update()
	{
		base.Update ();
		if ( objManager != null )
		{
			if ( objManager.IsFixed() == false )
			{
				// Every queued character loses its place while the part is not fixed.
				m_PoolQueue.Clear ();
			}
		}
	}
	/// <summary>
	/// 入り口が使用可能かどうか.
	/// </summary>
	/// <returns>使用するための情報.使用不可ならnull.</returns>
	/// <param name="chara">Chara.</param>
	protected override Param IsUsable( Character chara )
	{
		if (IsAllBusy ())
			return null;

		var chara_vec = chara.transform.localPosition - this.transform.localPosition;
		// Loops over the five ACTION_TYPE values instead of the entry list, so m_EntryPointList
		// needs at least five entries.
		for( int i = 0 ; i <  System.Enum.GetNames( typeof( ACTION_TYPE ) ).Length ; i ++ )
		{
			int useMask = 1 << i;
			if ((m_UsedMask & useMask) != 0)
			{
				continue;
			}
			var entryPoint = RevisionTurn( m_EntryPointList[i] );
			if( ( entryPoint - chara_vec ).sqrMagnitude > ENTRY_DISTANCE_LIMIT_SQR )
			{
				continue;
			}

			RoutineParam param = new RoutineParam();
			// The entry index also sets the action: 0 is BRIDGE1 and 1 to 4 are POOL1 to POOL4.
			param.actionType = (ACTION_TYPE)i;
			// A pool type is drawn even for the bridge entry.
			param.poolType   = RandomPoolType( );
			param.index      = i;
			param.usemask    = useMask;
			// The entry is claimed before CreateParam; the state hands usemask to Finish to
			// release it.
			m_UsedMask |= param.usemask;

			return CreateParam( CharacterState.Decoparts_PoolStream, param );
		}

		return null;
	}

	// 出現重みに従ってプールの種類を決める
	private POOL_TYPE RandomPoolType()
	{
		float weightmax = m_BallWeight + m_PoolFloatWeight + m_SwimWeight;
		float area = UnityEngine.Random.Range (0, weightmax);
		// With ball 1, float 2 and swim 1 the total is 4: area 0.5 gives BALL, 2.5 (below 3) gives
		// FLOAT and 3.2 gives SWIM.
		if ( area < m_BallWeight )
			return POOL_TYPE.BALL;
		if ( area < (m_BallWeight + m_PoolFloatWeight) )
			return POOL_TYPE.FLOAT;
		else
			return POOL_TYPE.SWIM;
	}
}
