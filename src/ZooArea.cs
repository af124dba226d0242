/*
 * Runs a zoo area decoration whose entry points are tracked as a bit mask. IsUsable picks a random
 * routine, reserves its bit if it is free and the character is close, and returns a copy with
 * points converted through TransformPoint; Finish releases the bit. Component and sprite
 * animations tick on random timers through AnimationParam while the object is fixed, and are
 * cleared on awake, on moves, on turns and on every frame the object is not fixed.
 */
using UnityEngine;
using System.Collections.Generic;

public class ZooArea : DecopartsManager
{
	// 動作パラメータ
	[System.Serializable]
	public class RoutineParam : System.ICloneable
	{
		public	ActionType			actionType;		// アクションの種別
		public	Vector3				entryPoint;		// 入場位置
		public System.Collections.Generic.List<Vector3> actionRoute;	// 滞在位置(配列)
		public	float				minActionTime;	// 滞在時間最小
		public	float				maxActionTime;	// 滞在時間最大
		public	Vector3				exitPoint;		// 退場位置
		public	int					index;			// ポイントのインデックス
		public	int					useMask;		// 使用フラグ

		static	Vector3	PosClone( Vector3 pos ) { return new Vector3( pos.x, pos.y, pos.z ); }

		public object Clone()
		{
			RoutineParam ret = (RoutineParam)MemberwiseClone();
			ret.entryPoint = PosClone( this.entryPoint );
			// The route list is copied so _NormalizePositions on the clone leaves the serialized
			// points unchanged.
			ret.actionRoute = new List<Vector3>( this.actionRoute );
			ret.exitPoint = PosClone( this.exitPoint );
			return ret;
		}
	}

	// アニメーション再生用パラメータ
	// 周期起動を実装するのが面倒だったので Characterクラスみたいに単純にした
	[System.Serializable]
	public class AnimationParam : System.ICloneable
	{
		public	Animation			objAnimation;
		public	exSpriteAnimation	spriteAnimation;
		public	float				minActionTime = 1.0f;
		public	float				maxActionTime = 5.0f;
		/// <summary>
		/// Seconds left until the next Play; Clear and Update draw it between minActionTime and
		/// maxActionTime.
		/// </summary>
		private	float				nowTime;

		public object Clone()
		{
			// The copy shares the same Animation and sprite components.
			AnimationParam ret = (AnimationParam)MemberwiseClone();
			ret.objAnimation = this.objAnimation;
			ret.spriteAnimation = this.spriteAnimation;
			ret.minActionTime = this.minActionTime;
			ret.maxActionTime = this.maxActionTime;
			return ret;
		}

		public	void	Clear()
		{
			// Restarts the countdown and stops both animations, putting the sprite on frame 0 of
			// its default clip.
			nowTime = UnityEngine.Random.Range(minActionTime,maxActionTime);
			if( objAnimation != null ) objAnimation.Stop();
			if( spriteAnimation != null )
			{
				spriteAnimation.SetFrame( spriteAnimation.defaultAnimation.name, 0 );
				spriteAnimation.Stop();
			}
		}

		public	void	Play()
		{
			if( objAnimation != null )
			{
				// A running animation is never restarted.
				if( objAnimation.isPlaying == false ) objAnimation.Play();
			}
			if( spriteAnimation != null )
			{
				if( spriteAnimation.IsPlaying( spriteAnimation.defaultAnimation.name ) == false )
				{
					spriteAnimation.PlayDefault();
				}
			}
		}

		public	void	Update()
		{
			// With the defaults 1 and 5, a play is triggered every 1 to 5 seconds.
			nowTime -= Time.deltaTime;
			if( nowTime <= 0.0f )
			{
				Play();
				nowTime = UnityEngine.Random.Range(minActionTime,maxActionTime);
			}
		}
	}

	// コンポーネント
	[SerializeField]
	List<Vector3>			m_EntryPoints;
	[SerializeField]
	AnimationParam[]		m_Anime;		// コンポーネント用アニメーション再生用データ
	[SerializeField]
	AnimationParam[]		m_SpriteAnime;	// SPRITE用アニメーション再生用データ

	[SerializeField]
	List<RoutineParam> paramList;

	public enum ActionType
	{
		GUEST_LEFT_01,
		GUEST_RIGHT_01,
		GUEST_SONG_LEFT_01,
		GUEST_SONG_RIGHT_01
	}

	/// <summary>
	/// Bit i (1 &lt;&lt; i) marks entry point i as used.
	/// </summary>
	private int			m_UseMask = 0;		// 使用フラグ

	//-------------------------------------------
	public override Vector3[]	GetEntryPoints()
	{
		return RevisionTurn( m_EntryPoints.ToArray() );
	}

	/// <summary>
	/// 家具が使用中かどうか
	/// </summary>
	public override bool IsBusy()
	{
		return m_UseMask != 0;
	}

	/// <summary>
	/// すべて使用中かどうか
	/// </summary>
	public override bool	IsAllBusy()
	{
		// Two entry points give mask 3; bits beyond the count are ignored.
		int	mask = ((1 <<  m_EntryPoints.Count) - 1);
		return (m_UseMask & mask) == mask;
	}

	public override bool	IsBusyByEntryPoint( int entryPointIndex )
	{
		return (m_UseMask & 1 << entryPointIndex) != 0;
	}

	/// <summary>
	/// 現在アニメーションをしているかどうか
	/// </summary>
	public override bool	IsPlayingAnimation()
	{
		return IsAllBusy();
	}

	/// <summary>
	/// Takes a mask: passing the routine's useMask releases just its bit.
	/// </summary>
	public void Finish( int useMask )
	{
		m_UseMask &= ~useMask;
	}

	/**
		コンストラクタ
	*/
	protected override void Awake()
	{
		base.Awake();
		m_UseMask = 0;
		Clear();
	}

	/// <summary>
	/// Moving restarts the timers and stops the animations.
	/// </summary>
	protected override void OnChangePosition()
	{
		Clear();
	}

	protected override void OnChangeTurn()
	{
		Clear();
	}

	private void Clear()
	{
		AnimeClear( m_Anime );
		AnimeClear( m_SpriteAnime );
	}


	/**
		使用可能かどうか
	*/
	protected override DecopartsManager.Param IsUsable( Character chara )
	{
		// 全部使用中の場合はその時点でアウト
		if( IsAllBusy() )
		{
			return null;
		}

		// The random routine's index, not its list position, picks the bit, and the clone is taken
		// from paramList at that index.
		var	param = ArrayUtility_.RandomElement(paramList);
		var	i = param.index;
		var	mask = 1 << i;

		// A taken bit rejects the character outright instead of trying another routine.
		if( (mask & m_UseMask) != 0 ) return null;

		var	r = (RoutineParam)paramList[i].Clone();

		// The conversion to Vector2 drops z, so only local x and y distance counts; beyond 2 units
		// the character is rejected before the bit is reserved.
		if(Vector2.Distance(chara.transform.localPosition,this.transform.localPosition) > 2.0f)
			return null;
		// 使用
		m_UseMask |= mask;

		// 座標を正規化
		r.entryPoint = TransformPoint( r.entryPoint );
		r.exitPoint = TransformPoint( r.exitPoint );
		// 正規化する
		_NormalizePositions( r.actionRoute );
		// Carried in the routine so Finish can release this reservation.
		r.useMask = mask;
		return CreateParam(CharacterState.Decoparts_ZooArea, r);
	}

	private void _NormalizePositions( Vector3 pos )
	{
		pos = TransformPoint( pos );
	}

/**
	座標データの正規化
*/
	private	void	_NormalizePositions( System.Collections.Generic.List<Vector3> poses )
	{
		for( int i = 0; i < poses.Count; i++ )
		{
			poses[i] = TransformPoint( poses[i] );
		}
	}

/**
	アニメーションを有効にしてよいかどうか
	使用中でなければ有効とする。
*/
	public override bool IsAnimationEnable()
	{
		// Animations are allowed only while no entry point is used.
		return !IsBusy();
	}

	// コンポーネントアニメーション手動再生
	public void PlayTapAnimation()
	{
		// Unlike ZooArch, no lock or playing check gates these plays.
		if( GetComponent<Animation>().GetClip( "DecopartsTap" ) != null )
		{
			GetComponent<Animation>().Play( "DecopartsTap" );
		}
		if( GetComponent<Animation>().GetClip( "DecopartsTap2" ) != null )
		{
			GetComponent<Animation>().Play( "DecopartsTap2" );
		}
	}

	/**
		フレーム間更新
	*/
	protected override void Update()
	{
		base.Update();

		// While the object is not fixed the timers are reset every frame, so nothing plays until
		// it is placed.
		if( objManager != null && objManager.IsFixed() == false )
		{
			Clear();
			return;
		}
		AnimeUpdate( m_Anime );
		AnimeUpdate( m_SpriteAnime );
	}

	private void AnimeUpdate( AnimationParam[] anims )
	{
		// Each entry counts down by Time.deltaTime once per frame.
		for( int i = 0; i < anims.Length; i++ ) anims[i].Update();
	}

	private void AnimeClear( AnimationParam[] anims )
	{
		for( int i = 0; i < anims.Length; i++ ) anims[i].Clear();
	}
}
