/*
 * Runs a bucket-and-pulley water decoration whose entry slots are claimed as bits in m_UseMask.
 * Slots 0 to 2 are targets and later slots are audience places, in Type enum order. IsUsable
 * claims the first free slot near the character and passes a RoutineParam to CreateParam with the
 * PoolBigBucket character state, and Finish releases slots by mask. Target character states are
 * kept in m_TargetCharacters for the TargetState queries. The animation methods drive the bucket
 * sprite animations and a timed sound-and-particle coroutine, and Update resets every animation
 * while objManager reports the part is not fixed.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class PoolBigBucket : DecopartsManager
{
	/// <summary>
	/// 使用情報.
	/// </summary>
	[System.Serializable]
	public class TargetParams
	{
		/// <summary>
		/// The pool coroutine waits fallSoundTime seconds before starting the pool sound, then
		/// waits aquaParticleTime seconds more before playing the bubble particles, so the
		/// particles start after the sum of the two.
		/// </summary>
		public float fallingTime;	//<! 落ちていく時間
		public float fallSoundTime; //<! 水が落ちきるまでの時間
		public float aquaParticleTime;	//<! パーティクル開始時間
	}
	public class AudienceParams
	{

	}
	[System.Serializable]
	public class Animes
	{
		public List< exSpriteAnimation >	pulleyList;			//<! ぎぃこぎぃこ
		public exSpriteAnimation		bucket;					//<! 桶全体
		public exSpriteAnimation		inWater;				//<! 桶の中に入っている水
		public exSpriteAnimation		inWater2;				//<! 桶の中に入っている水
		public exSpriteAnimation		fallWater;				//<! 落ちていく水
		public exSpriteAnimation		faucetWater;			//<! 蛇口から出る水
	}
	[SerializeField]
	public TargetParams 	m_TargetParams;					//<! ターゲットパラメーター
	[SerializeField]
	public AudienceParams	m_AudienceParams;						//<! 見てるだけパラメーター
	[SerializeField]
	private Animes			m_Animes;						//<! アニメーション管理
	public List< ParticleSystem > m_AquaParticleList;		//<! 水泡エフェクト

	[SerializeField]
	public List<Vector3>	m_EntryPointList	= new List<Vector3>();		//<! 入口
	[SerializeField]
	public List<Vector3>	m_WaitOtherPointList= new List<Vector3>();		//<! ほかの人が使ってるときの待機場所
	[SerializeField]
	public List<Vector3>	m_ExitPointList		= new List<Vector3>();		//<! 渡り終わった場所
	[SerializeField]
	public List<Vector3>	m_InPointList		= new List<Vector3>();		//<! インした場所
	[SerializeField]
	public List<Vector3>	m_WaitFallPointList = new List<Vector3>();		//<! 渡り始まる前の待機場所
	[SerializeField]
	public List<Vector3>	m_OutPointList		= new List<Vector3>();		//<! アウトした場所
	[SerializeField]
	public List<Vector3>	m_AudiencePointList = new List<Vector3> ();		//<! 鑑賞位置

	public static int 	   MAX_TARGET_COUNT = 3;	//<! 参加できる最大人数
	/// <summary>
	/// Each of these properties runs TransformPointList on its matching serialized local list every
	/// time it is read.
	/// </summary>
	public List< Vector3 > EntryPointList	 	   { get { return TransformPointList (m_EntryPointList); 	 } }	//<! 入口
	public List< Vector3 > WaitOtherPointList	   { get { return TransformPointList (m_WaitOtherPointList); } }	//<! ほかの人が使ってるときの待機場所
	public List< Vector3 > ExitPointList		   { get { return TransformPointList (m_ExitPointList); 	 } }	//<! 渡り終わった場所
	public List< Vector3 > InPointList			   { get { return TransformPointList (m_InPointList); 		 } }	//<! インした場所
	public List< Vector3 > WaitFallPointList	   { get { return TransformPointList (m_WaitFallPointList);  } }	//<! 渡り始まる前の待機場所
	public List< Vector3 > OutPointList			   { get { return TransformPointList (m_OutPointList); 		 } }	//<! アウトした場所
	public List< Vector3 > AudiencePointList	   { get { return TransformPointList (m_AudiencePointList); } }	//<! 鑑賞位置

	/// <summary>
	/// Holds the target states added through RegisterTarget, with no duplicates; the TargetState
	/// queries below iterate this list.
	/// </summary>
	public List< CharacterState_Decoparts_PoolBigBucket > m_TargetCharacters = new List< CharacterState_Decoparts_PoolBigBucket>();	//!< ターゲットに登録したキャラクター



	/// <summary>
	/// Bit i set means entry slot i is claimed; bits 0, 1 and 2 are the target slots.
	/// </summary>
	private int m_UseMask;				//!< 使用中のマスク

	public enum Type 					//!< 入り口の種類
	{
		TARGET1,
		TARGET2,
		TARGET3,
		AUDIENCE1,
		AUDIENCE2,
		AUDIENCE3,
		AUDIENCE4,
	}

	//!< 入り口を返す
	public override Vector3[] GetEntryPoints()
	{
		return RevisionTurn (m_EntryPointList.ToArray());
	}

	//!< 一人でもいたらBUSY
	public override bool IsBusy()
	{
		return m_UseMask != 0;
	}

	//!< 全員がいたらBUSY
	public override bool IsAllBusy()
	{
		// With 7 entry points the usable mask is (1 << 7) - 1 = 127, so only bits of existing
		// entries are compared.
		var usableMask = ((1 << m_EntryPointList.Count) - 1);
		return (m_UseMask & usableMask) == usableMask;
	}

	//!< すべての入り口が一杯かどうか
	public bool IsTargetAllBusy()
	{
		// Tests bit values 1, 2 and 4, meaning the three target slots, no matter how many audience
		// slots are taken.
		return (m_UseMask & 1) != 0 && (m_UseMask & 2) != 0 && (m_UseMask & 4) != 0;
	}



	//!< 指定した入り口かどうか
	public override bool IsBusyByEntryPoint(int entryPointIndex)
	{
		// Target slots are busy only when their own bit is set; audience slots also count as busy
		// until all three targets are filled.
		if ( entryPointIndex == 0 || entryPointIndex == 1 || entryPointIndex == 2 )
			return (m_UseMask & (1 << entryPointIndex)) != 0;

		// ターゲットが全て埋まるまでは鑑賞位置を使わせない
		return IsTargetAllBusy() == false || (m_UseMask & (1 << entryPointIndex)) != 0;
	}

	//!< このアクションを使っているキャラクターがいるかどうか
	public override bool IsPlayingAnimation()
	{
		return IsAllBusy();
	}

	public void Update()
	{

		base.Update ();

		// While objManager reports the part is not fixed, all bucket animations are reset every
		// frame.
		if ( objManager != null )
		{
			if ( objManager.IsFixed() == false )
				AllResetAnimation (0);
		}
	}

	//!< 入り口が使用できるかどうか
	//!< 使用できたらそのパラメーター、できなかったらnull
	protected override DecopartsManager.Param IsUsable( Character chara)
	{
		if (IsAllBusy ())
			return null;

		var chara_vec = chara.transform.localPosition - this.transform.localPosition;
		for( int i = 0 ; i < m_EntryPointList.Count ; i ++ )
		{
			// Audience slots report busy until every target is taken, so early arrivals can only
			// be given target slots.
			if ( IsBusyByEntryPoint(i) )
				continue;

			var entryPoint = RevisionTurn( m_EntryPointList[i] );

			// 距離が遠い
			if( ( entryPoint - chara_vec ).sqrMagnitude > ENTRY_DISTANCE_LIMIT_SQR )
				continue;

			RoutineParam param = new RoutineParam();
			param.index     = i;
			// The slot index maps straight onto Type: 0 to 2 give TARGET1 to TARGET3 and 3 to 6
			// give AUDIENCE1 to AUDIENCE4.
			param.actionType= (Type)i;
			param.useMask   = 1 << i;
			// The slot is claimed before CreateParam; the state passes useMask back to Finish to
			// release it.
			m_UseMask |= param.useMask;

			return CreateParam( CharacterState.Decoparts_PoolBigBucket, param );
		}

		return null;
	}

	//!< ターゲットの登録
	public void RegisterTarget( CharacterState_Decoparts_PoolBigBucket chara )
	{
		// Registering the same character twice is ignored.
		if(!m_TargetCharacters.Contains( chara ) )
			m_TargetCharacters.Add( chara );
	}
	public void UnregisterTarget( CharacterState_Decoparts_PoolBigBucket chara )
	{
		if(m_TargetCharacters.Contains( chara ) )
			m_TargetCharacters.Remove( chara );
	}

	public bool IsTargetExist()
	{
		return m_TargetCharacters.Count > 0;
	}

	/// <summary>
	/// True as soon as one target has reached or passed the given state in enum order; false when
	/// no target is registered.
	/// </summary>
	public bool IsAnyTargetStateOver( CharacterState_Decoparts_PoolBigBucket.TargetState state )
	{
		for ( int i = 0 ; i < m_TargetCharacters.Count ; i ++ )
		{
			if ( state <= m_TargetCharacters[i].m_TargetState )
				return true;
		}
		return false;
	}

	/// <summary>
	/// True only if every target has reached the state; an empty list also returns true, so pair
	/// this with IsTargetExist when that matters.
	/// </summary>
	public bool IsAllTargetStateOver( CharacterState_Decoparts_PoolBigBucket.TargetState state )
	{
		for ( int i = 0 ; i < m_TargetCharacters.Count ; i ++ )
		{
			if ( m_TargetCharacters[i].m_TargetState < state )
				return false;
		}
		return true;
	}

	public int GetTargetCount()
	{
		return m_TargetCharacters.Count;
	}

	public CharacterState_Decoparts_PoolBigBucket.TargetState GetTargetState( int index )
	{
		return m_TargetCharacters[0].m_TargetState;
	}
	public List<CharacterState_Decoparts_PoolBigBucket> GetTargetCharacters()
	{
		return m_TargetCharacters;
	}




	/// <summary>
	/// 処理の終了.
	/// </summary>
	/// <param name="useMask">終了する入り口.</param>
	public void Finish(int useMask)
	{
		m_UseMask &= ~useMask;
	}

	/// <summary>
	/// 使用情報.
	/// </summary>
	public class RoutineParam
	{
		public int   	   index;			//!< 当たった入り口の情報
		public int   	   useMask;			//!< 入り口の使
		public Type		   actionType;		//<! 入り口の種類
	}

	protected override void Awake()
	{
		base.Awake ();
		// Bubble particles stay stopped until the coroutine started by FallWaterAnimation plays
		// them.
		foreach( var particle in m_AquaParticleList )
		{
			particle.Stop ();
		}
		m_UseMask = 0;
	}

	//===============================
	//	起動
	//===============================
	//!< 鎖車和こぎぃこぎぃこ
	public void StartPulley()
	{
		for ( int i = 0 ; i < m_Animes.pulleyList.Count ; i ++ )
		{
			// Each pulley plays its own default animation by name.
			m_Animes.pulleyList[i].Play( m_Animes.pulleyList[i].defaultAnimation.name );
		}
	}
	//!< 鎖車和こぎぃこぎぃこ
	public void StopPulley()
	{
		for ( int i = 0 ; i < m_Animes.pulleyList.Count ; i ++ )
		{
			m_Animes.pulleyList[i].Stop();
		}
	}
	//!< 水入ったり水落としたり、水追加したり
	public void FallWaterAnimation( int index )
	{
		// Only index 0 does anything here, as in ReverseAnimation, ReplenishAnimation and
		// AllResetAnimation; other indexes play nothing.
		if ( index == 0 )
		{
			m_Animes.inWater.Play( "POOLBIGBUCKET_BucketInWater_Start" );
			m_Animes.inWater2.Play( "POOLBIGBUCKET_BucketInWater2_Start" );
			m_Animes.fallWater.Play( "POOLBIGBUCKET_BucketFallWater_Start" );
			m_Animes.bucket.Play( "POOLBIGBUCKET_BucketMain_Start" );
			StartPulley ();
			// The coroutine runs by itself, so calling this again starts a second timer chain.
			StartCoroutine ( _PlayPoolSound () );
			return;
		}
	}

	IEnumerator _PlayPoolSound()
	{
		{
			float nowTime = 0.0f;
			float maxTime = m_TargetParams.fallSoundTime;
			// Counts up frame time: with fallSoundTime 1.5 at 60 frames per second it resumes
			// after about 90 frames.
			while ( nowTime < maxTime )
			{
				nowTime += Time.deltaTime;
				yield return null;
			}
		}
		EL_Singleton<SoundManager>.GetInstance().Play( SoundManager.SE.pool, -1 );
		{
			float nowTime = 0.0f;
			float maxTime = m_TargetParams.aquaParticleTime;
			while ( nowTime < maxTime )
			{
				nowTime += Time.deltaTime;
				yield return null;
			}
		}
		// Particles start aquaParticleTime after the sound; with 1.5 and 2.0 that is 3.5 seconds
		// after FallWaterAnimation.
		for ( int i = 0 ; i < m_AquaParticleList.Count ; i ++ )
		{
			m_AquaParticleList[i].Play();
		}
	}
	//!< 水入ったり水落としたり、水追加したり
	public void ReverseAnimation( int index )
	{
		if ( index == 0 )
		{
			// The bucket and the first inner water play their reverse clips, while the second
			// inner water and the falling water go straight to their reset clips.
			m_Animes.bucket.Play( "POOLBIGBUCKET_BucketMain_Reverse" );
			m_Animes.inWater.Play( "POOLBIGBUCKET_BucketInWater_Reverse" );
			m_Animes.inWater2.Play( "POOLBIGBUCKET_BucketInWater2_Reset" );
			m_Animes.fallWater.Play( "POOLBIGBUCKET_BucketFallWater_Reset" );
			return;
		}
	}
	public void ReplenishAnimation( int index )
	{
		if ( index == 0 )
		{
			// Stops the pulley and plays the faucet and refill clips for the bucket water.
			StopPulley ();
			m_Animes.faucetWater.Play( "POOLBIGBUCKET_BucketFaucetWater_Start" );
			m_Animes.inWater.Play( "POOLBIGBUCKET_BucketInWater_Replenish" );
		}
	}
	public void AllResetAnimation( int index )
	{
		if ( index == 0 )
		{
			// Puts every sprite animation on its reset clip; Update calls this with index 0 each
			// frame while the part is not fixed.
			StopPulley ();
			m_Animes.bucket.Play( "POOLBIGBUCKET_BucketMain_Reset" );
			m_Animes.faucetWater.Play( "POOLBIGBUCKET_BucketFaucetWater_Reset" );
			m_Animes.inWater.Play( "POOLBIGBUCKET_BucketInWater_Reset" );
			m_Animes.inWater2.Play( "POOLBIGBUCKET_BucketInWater2_Reset" );
			m_Animes.fallWater.Play( "POOLBIGBUCKET_BucketFallWater_Reset" );
			return;
		}
	}

	public void OnFallWater()
	{
		// Shows or hides the faucet water object by activating or deactivating its GameObject.
		m_Animes.faucetWater.gameObject.SetActive( true );
	}
	public void OffFallWater()
	{
		m_Animes.faucetWater.gameObject.SetActive( false );
	}

}
