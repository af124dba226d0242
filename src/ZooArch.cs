/*
 * Runs a zoo-arch decoration that characters walk through. Each instance registers in a static
 * list, so GetRandomDecoHouse can pick one that is placed and not fully used. IsUsable hands a
 * nearby character a cloned, world-space route for a free entry point. Entry-point use is a bit
 * mask in used, set by IsUsable and cleared by Finish with the same flag. When partner state is
 * on, one slot per entry point records the assigned character and its WAIT or RUN state, and new
 * characters are refused while Playing. Tapping launches fruit tip bounce coroutines, and door,
 * cycle, box and effect visuals are toggled by callers and reset by DecopartsMoved.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

public class ZooArch : DecopartsManager
{


	/********************************/
	/* 定数とパラメータ             */
	/********************************/
	public	float	WaitTimeOnTop = 0.5f;	//頂点で待機する時間
	public	float	StayAnimTime = 0.8f;	//アニメ時間
	public float MaxWaitTimeSecond;
	/// <summary>
	/// Finish resets this to 0 when partner state is enabled.
	/// </summary>
	public float LimitTime;

	public	float	MinPlayTime = 10.0f;	//再生させる時間の最小値（秒）
	public	float	MaxPlayTime = 24.0f;	//再生させる時間の最大値（秒）
	[SerializeField]
	private	float	m_LateActionPercent = 25.0f;	//遅延させる確率
	public		float	ExitRoomInterval	= 1.0f;	//退場させるときのキャラごとの時間差

	/********************************/
	/* ワークとメンバ               */
	/********************************/

	[SerializeField]
	private float m_TipsAliveAtTime = 6.0f;    //無の文字が生きてる時間
	[SerializeField]
	private float m_EffectKeepTime = 1.0f;  // エフェクトを出す時間

	public		float	DelayTime = 2.0f;	//歩みの遅延が発生するまで時間
	/// <summary>
	/// Overwritten by every GetRandomAnime call, so it holds the last random pick.
	/// </summary>
	public	CharaAnime	ActionAnime;	//アニメ
	public CharacterState changeState = CharacterState.Decoparts_ZooArch;

	/// <summary>
	/// One slot per entry point in partner mode, indexed by RoutineParam.index; partner is null and
	/// state NONE while the slot is free.
	/// </summary>
	private class PartnerState
	{
		public CharacterState_Decoparts_ZooArch	partner;
		public CharaState state;
	}

	/// <summary>
	/// Awake fills this with EntryPoint.Length empty slots only when m_IsPartnerState is set;
	/// Assign and the other partner calls index it directly by RoutineParam.index.
	/// </summary>
	[SerializeField]
	private List<PartnerState>	m_AssignedCharacter = new List<PartnerState>();

	/********************************/
	/* Public変数　　               */
	/********************************/
	public bool Playing { get; set; }
	public float SetTotalTime { get; set; }
	public	enum CharaState
	{
		NONE,
		WAIT,
		RUN,
	}

	/********************************/
	/* 追記                         */
	/********************************/
	public Vector3[]				EntryPoint;			//入口点群
	public Vector3[]				ThresholdPoint;	//敷居点群
	public	Vector3[]				MiddlePoint;		//右側点群(初期 点群[1])
	public	Vector3[]				StayPoint;			//到達点群
	public Vector3					SitOffset;			//座る用のオフセット座標
	public	Vector3					ThresholdPointReverseOffset;		//敷居点移動を逆にした場合用のオフセット座標

	public	float[]					ThresholdPointReachTime;			//敷居点に到達するまでの時間
	public	float[]					StayPointReachTime;					//終点に到達するまでの時間

	public float[]				WaitactionInterval;			//環境物が歩いている間にCharacterのアクションをいれる間隔


	public Animation[] AnimalsObj;

	//中継地点[2地点目]
	public float ReverseOffset;		//半分ずらす時に使用する

	[SerializeField]
	RoutineParam[]		m_DecoRoute;
	[SerializeField]
	ActionType[]		m_ActionType;
	[SerializeField]
	GameObject m_CloseDoorObject;// 扉（閉まってる）
	[SerializeField]
	GameObject m_OpenDoorObject;// 扉（開いてる）
	[SerializeField]
	bool		simultaneousUse;	//いっぺんに(同時に)動いて良いかどうか
	[SerializeField]
	float		m_LastExitTime;

	// 偶数で使用中フラグOFF、奇数で使用中フラグON
	[SerializeField]
	int		m_LockRequestCount;
	[SerializeField]
	int		m_OpenDoorRequestCount;

	/// <summary>
	/// Bit mask of occupied entry points: bit i is 1 &lt;&lt; i, set by IsUsable and cleared by
	/// Finish; with three entry points a fully used arch holds 7.
	/// </summary>
	int		used;

	[SerializeField]
	ParticleEmitter[]	m_TapEffect;

	[SerializeField]
	FruitsTip[]	tips;

	[Serializable]
	public class FruitsTip
	{
		public GameObject Tips;
		public Vector3 DefaultPosition;
		public Vector3 TurnDefaultPosition;

		public Vector3 BouncePosition;
		public Vector3 TurnBouncePosition;
		public Vector3 BezierOffset;

		public float bounceTime = 2.0f;

		public bool move {get;set;}




	}

	[SerializeField]
	exSpriteAnimation	m_CycleAnimation;

	[SerializeField]
	GameObject	m_InaboxMiddleObject;
	[SerializeField]
	GameObject	m_InaboxCloseObject;
	[SerializeField]
	exSpriteAnimation	m_InaboxOpenObject;
	[SerializeField]
	ParticleEmitter		m_InaboxEffect;


	/// <summary>
	/// Enables partner tracking: Awake creates the slots, Finish clears them, and CanArchState
	/// requires it.
	/// </summary>
	[SerializeField]
	bool				m_IsPartnerState;

	/// <summary>
	/// Percent chance, 0 to 100, read by CanSleep.
	/// </summary>
	[SerializeField]
	float		m_SleepPercent;

	[SerializeField]
	bool		enableBasePath;
	[SerializeField]
	bool		enableFruitsTipPath;
	[SerializeField]
	bool		enableRroundPath;

	/***********************************/
	/* プロパティ                      */
	/***********************************/

	[Serializable]
	public class RoutineParam : ICloneable
	{
		//内回り
		public Route[] aroundRoute;
		//エントリーポイント
		public Vector3 entryPoint;
		//敷居点
		public Vector3 thresholdPoint;
		//終着点
		public Vector3 stayPoint;
		//右回りポイント
		public Vector3 middlePoint;
		//オフセット座標
		public Vector3 roofOffset;
		//新幹線用のポイント
		public Vector3 upperPoint;
		public Vector3 upperEndPoint;

        //アクションのタイプ
        public ActionType actionType;

		//敷居点まで到達する時間
		public float	thresholdPointReachTime;
		//終点まで到達する時間
		public float	stayPointReachTime;
		//環境物が歩いている間にCharacterのアクションをいれる間隔
		public float	waitActionInterval;
		//アニメ再生時の待機時間
		public float	stayAnimTime;

        /// <summary>
        /// Entry point index set by IsUsable; also the slot used in m_AssignedCharacter.
        /// </summary>
        public int index;

		/// <summary>
		/// The 1 &lt;&lt; index bit this route holds in used; passing it to Finish releases the
		/// entry point.
		/// </summary>
		public	int	useFlag;

		/***********************************/
		/* private                         */
		/***********************************/

		static Route[] RoutesClone( Route[] routes )
		{
			// Clones each Route so the copy's points can be rewritten without touching the
			// serialized array.
			Route[] ret = new Route[routes.Length];
			for( int i = 0; i < ret.Length; i++ )
			{
				ret[i] = (Route)routes[i].Clone();
			}
			return ret;
		}

		/***********************************/
		/* public                          */
		/***********************************/

		public object	Clone()
		{
			// MemberwiseClone would leave aroundRoute shared, so it is replaced with a per-element
			// copy; IsUsable relies on this before _NormalizePoint converts the points in place.
			RoutineParam ret = (RoutineParam)MemberwiseClone();
			ret.aroundRoute = RoutesClone( this.aroundRoute );
			return ret;
		}
	}


    [System.Serializable]
    public class Route : ICloneable
    {
        public Vector3 Point;
        public bool LateAction = false;
        public bool End = false;
        public bool SetWalk = false;
        public bool SpriteAction = false;
		public bool LongAction = false;
        public	bool	routeJump = false;	// ルートの始まりと終わりのワープが無かったらtrue

        public SpriteActionType type;
        public enum SpriteActionType{
            None,
            Shadow,
            Smoke
        }

		public LongActionType actionType;
		public enum LongActionType
		{
			None,
			Sleep,
			Rundom,
		}

		public object Clone()
		{
			// Every field is a value type or enum, so a member-wise copy is independent of the
			// source.
			return MemberwiseClone();
		}
    }

    public	enum	ActionType
    {
        IN_HOUSE_ACT,			//家の中で回転する用
        SIDE_ACT,				//住宅のサイドで行う用
        UPPER_TREE_ACT,			//住宅の上部（木）
        BED_ACT,				//住宅の真ん中に一度止まる
        CYCLE_ACT,				//住宅で自転車を押す
        CYCLE_BACKWARD_ACT,		//住宅で自転車を押して戻ってくる
        ARCH_ACT,				//住宅でアーチを跨る
        BOX_ACT,				//住宅から箱ごとに出てくる
    };

	public enum ANIMAL
	{
		BIRD1,
		BIRD2,
		BIRD3,
		BIRD4,
		BIRD5,
		ELEPHANT,
		GIRAFFE,
		KOALA,
		PANDA,
		PEACOCK,
		NUM
	}

	/// <summary>
	/// Every ZooArch adds itself in Awake and removes itself in OnDestroy; GetRandomDecoHouse
	/// filters this list.
	/// </summary>
	public	static	List<ZooArch> decoHouses = new List<ZooArch>();

	/***********************************/
	/* public                          */
	/***********************************/
	bool CanArchState()
	{
		// True only in partner mode once slots exist; IsUsable combines it with Playing to refuse
		// new characters.
		return m_AssignedCharacter.Count > 0 && m_IsPartnerState;
	}

	public void Assign( CharacterState_Decoparts_ZooArch chara, RoutineParam param )
	{
		// Needs partner mode, since the slots exist only after Awake creates them; the character
		// starts in WAIT until SetRunMode.
		m_AssignedCharacter[param.index].partner = chara;
		m_AssignedCharacter[param.index].state = CharaState.WAIT;
	}

	public	void	SetRunMode( RoutineParam param )
	{
		// Only an occupied slot moves to RUN; after Finish has cleared the partner the slot stays
		// NONE.
		if( m_AssignedCharacter[param.index].partner != null )
		{
			m_AssignedCharacter[param.index].state = CharaState.RUN;
		}
	}

	public	CharaState	GetPartnerState( RoutineParam param )
	{
		// A slot without a partner reports NONE regardless of its stored state.
		if( m_AssignedCharacter[param.index].partner == null ) return CharaState.NONE;
		return m_AssignedCharacter[param.index].state;
	}

	public	CharacterState_Decoparts_ZooArch	GetPartner( RoutineParam param )
	{
		// Pairs slot 0 with slot 1: index 0 yields the partner at 1 and index 1 the one at 0, null
		// if that slot is empty.
		return m_AssignedCharacter[1 - param.index].partner;
	}

	private bool IsRunning()
	{
		foreach( PartnerState p in m_AssignedCharacter )
		{
			if( p.state == CharaState.RUN ) return true;
		}
		return false;
	}

	public CharaAnime GetRandomAnime()
	{
		// Range with int arguments excludes the upper bound, so cases 0 to 3 are equally likely
		// and default is never reached; the pick is also stored in ActionAnime.
		switch( UnityEngine.Random.Range( 0, 4 ) )
		{
		case 0:
			ActionAnime = CharaAnime.DrumNoTool;
			break;
		case 1:
			ActionAnime = CharaAnime.Glad;
			break;
		case 2:
			ActionAnime = CharaAnime.Sing;
			break;
		case 3:
			ActionAnime = CharaAnime.HipDance;
			break;
		default:
			break;
		}
		return ActionAnime;
	}

	//-------------------------------------------
	public override Vector3[]	GetEntryPoints()
	{
		// Passed through RevisionTurn, the same correction IsUsable applies before measuring
		// distance.
		return RevisionTurn( EntryPoint );
	}

	// 家具が使用中かどうか
	public override	bool	IsBusy() { return used != 0; }

	// すべて使用中かどうか
	public override bool	IsAllBusy()	{ return (!simultaneousUse && used != 0) || (simultaneousUse && used == ((1 << EntryPoint.Length) - 1)); }

	// 現在アニメーションをしているかどうか
	public override bool IsPlayingAnimation()
	{
		// In simultaneous mode the arch counts as animating only when every entry point is taken
		// (used == 7 for three entries), otherwise as soon as one is.
		return simultaneousUse ? IsAllBusy() : IsBusy();
	}

	/// <summary>
	/// Shift binds tighter than &amp;, so this tests bit 1 &lt;&lt; entryPointIndex; without
	/// simultaneous use any occupied entry makes every entry busy.
	/// </summary>
	public override bool	IsBusyByEntryPoint( int entryPointIndex )
	{
		if( simultaneousUse )
		{
			return (1 << entryPointIndex & used) != 0;
		}
		return used != 0;
	}

	/// <summary>
	/// pIndex is applied as a mask, not a position: passing useFlag 4 for entry 2 clears only bit
	/// 2. In partner mode Playing drops once no entry is used, and the slot is emptied.
	/// </summary>
	public void	Finish( int pIndex, RoutineParam pParam )
	{
		used &= ~pIndex;

		if( m_IsPartnerState )
		{
			if( used == 0 && Playing ) Playing = false;
			LimitTime = 0;
			m_AssignedCharacter[pParam.index].partner = null;
			m_AssignedCharacter[pParam.index].state = CharaState.NONE;
		}

		// Puts the box back in its non-visible state; InaboxOpen also plays its sound whenever the
		// box objects exist.
		InaboxOpen( false );
	}

	//---------------------------------------

	protected override void Awake()
	{
		base.Awake();
		// Registration makes the arch selectable by GetRandomDecoHouse.
		decoHouses.Add( this );
		_TipsSetup();

		// パートナー状態を使う場合はm_AssignedCharacterのchildrenを作成する
		if( m_IsPartnerState )
		{
			// One slot per entry point, so slot indexes line up with RoutineParam.index and the
			// used bits.
			for( int i = 0; i < EntryPoint.Length; i++ )
			{
				m_AssignedCharacter.Add( new PartnerState() );
			}
		}
	}

	public void Start()
	{
		SetCycleAnimation( false );
	}

	public bool CanSleep()
	{
		// Int Range yields 0 to 99, so m_SleepPercent 25 gives a 25 percent chance, 0 never and
		// 100 or more always.
		return UnityEngine.Random.Range(0, 100) < m_SleepPercent;
	}

	/// <summary>
	/// Captures each tip's scene position as its default and mirrors x of both default and bounce
	/// positions, so a turned arch animates tips on the other side.
	/// </summary>
	void _TipsSetup()
	{
		if(_CanTips())
		{
			for(int i = 0; i < tips.Length; i++)
			{
				tips[i].DefaultPosition = tips[i].Tips.transform.localPosition;
				Vector3 turnPosition = tips[i].DefaultPosition;
				turnPosition.x = turnPosition.x * -1;
				tips[i].TurnDefaultPosition = turnPosition;

				Vector3 upPos = tips[i].BouncePosition;
				upPos.x = upPos.x * -1;
				tips[i].TurnBouncePosition = upPos;
			}
		}
	}

	bool _CanTips()
	{
		return tips != null && tips.Length > 0;
	}

    /// <summary>
    /// Returns every visual to idle after the arch is moved: tips, door counter, cycle sprite, box
    /// and effect emitter.
    /// </summary>
    public void DecopartsMoved()
    {
        _InitTips();
        ResetDoor();
        SetCycleAnimation( false );
        InaboxOpen( false );
		_InaboxEffectStop();
    }

	void _InitTips()
	{
		if(_CanTips())
		{
			for(int i = 0; i < tips.Length; i++)
			{
				// StopAllCoroutines ends every coroutine on this component, including bounce runs
				// and the box effect, before the tips are reset; move is cleared so taps can start
				// them again.
				StopAllCoroutines();
				exSprite sprite = tips[i].Tips.GetComponent<exSprite>();
				sprite.color = new Color(1,1,1,1);
				tips[i].Tips.transform.rotation = Quaternion.Euler(0,0,0);
				// A negative x scale mirrors the sprite when the arch is turned.
				tips[i].Tips.transform.localScale = IsTurned() ? new Vector3(-1,1,1) : Vector3.one;
				tips[i].Tips.transform.localPosition = IsTurned() ? tips[i].TurnDefaultPosition : tips[i].DefaultPosition;
				tips[i].move = false;
			}
		}
	}


	public override void TapAction()
	{
		base.TapAction ();

		if(_CanTips())
		{
			// Range excludes its upper bound, so loop is 0 to tips.Length and the first loop tips
			// are launched; with three tips, 0 launches none and 3 launches all.
			int loop = UnityEngine.Random.Range(0, tips.Length + 1);
			for(int i = 0; i < loop ; i++)
			{
				// Tips already in flight are skipped; each started tip gets a delay of i/100
				// seconds, which also scales its spin.
				if(tips[i].move == false)
					StartCoroutine( _RandomFruitsTipAction(tips[i], i/100f));
			}
		}
	}

	/// <summary>
	/// Flies one tip along a curve to its bounce position, spins it, fades it out, then regrows it
	/// at its start through _WaitOnFruitsTips; move stays true throughout.
	/// </summary>
	IEnumerator _RandomFruitsTipAction(FruitsTip tips, float interval = 0)
	{
		tips.move = true;
		yield return new WaitForSeconds(interval);

		exSprite sprite = tips.Tips.GetComponent<exSprite>();

		// ベジェ曲線
		Vector3 jCurves = tips.BezierOffset;
		Vector3 startPosition = IsTurned() ? tips.TurnDefaultPosition : tips.DefaultPosition;
		Vector3 toPosition = IsTurned() ? tips.TurnBouncePosition : tips.BouncePosition;//中心 2回バウンドさせるからここは固定
		// The control point is start plus end plus BezierOffset, scaled by bounceTime/4; with
		// bounceTime 2 that factor is 0.5.
		Bezier2 bezier = new Bezier2(startPosition, (startPosition +  toPosition + jCurves) * tips.bounceTime/4, toPosition);

		// Flight lasts bounceTime/4 seconds of t, but past its first third t advances twice as
		// fast, so with bounceTime 2 the 0.5 flight ends after about 0.33 real seconds.
		float time = tips.bounceTime/4;
		float t = 0;
		while (t < time)
		{
			float normalizedTime = Mathf.Clamp01 (t / time);
			tips.Tips.transform.localPosition = bezier.GetPointAtTime (normalizedTime);

			if(t > time/3)
				t += Time.deltaTime*2f;
			else
				t += Time.deltaTime;

			yield return null;
		}
		// Snaps to the exact end, since the loop stops at an arbitrary step.
		tips.Tips.transform.localPosition = toPosition;
		yield return null;

		// 「無」をランダムで回転
		float rotStart = 0;
		// Int Range gives 10 to 359 degrees, swept at 100 degrees per second.
		float rotEnd = UnityEngine.Random.Range(10,360);    // 回転値をランダム
		while(rotStart < rotEnd)
		{
			// zの回転が大きいと上下に濁って斜めに無が飛んでくように見せることができる
			rotStart += Time.deltaTime * 100f;
			// The angles scale with interval, so the first tip, whose interval is 0, stays
			// unrotated while this loop still runs its full duration.
			tips.Tips.transform.rotation = Quaternion.Euler(-rotStart * interval/2, 0, rotStart * interval);

			yield return null;
		}


		// 無の文字が消滅する

		yield return new WaitForSeconds(m_TipsAliveAtTime/4);

		// Alpha falls as t2 / m_TipsAliveAtTime * 2, reaching 0 as the loop ends at half the alive
		// time; with 6 seconds the tip holds 1.5 then fades over 3.
		for(float t2 = 0; t2 < m_TipsAliveAtTime/2; t2 += Time.deltaTime)
		{
			sprite.color = new Color(1f,1f,1f,1f - Mathf.Clamp01( t2 / m_TipsAliveAtTime * 2 ));
			yield return null;
		}
		// 非表示状態で
		yield return StartCoroutine( _WaitOnFruitsTips(tips));
	}

	/// <summary>
	/// Puts the tip back at its start with zero scale and grows it in.
	/// </summary>
	IEnumerator _WaitOnFruitsTips(FruitsTip tips)
	{
		tips.Tips.transform.rotation = Quaternion.Euler(0,0,0);
		tips.Tips.transform.localPosition = IsTurned() ? tips.TurnDefaultPosition : tips.DefaultPosition;
		tips.Tips.transform.localScale = Vector3.zero;

		exSprite sprite = tips.Tips.GetComponent<exSprite>();
		yield return null;
		for(float t = 0; t < m_TipsAliveAtTime/2; t += Time.deltaTime)
		{
			// Scale and alpha reach 1 at one fifteenth of the alive time, 0.4 seconds for 6, and
			// hold there until the loop ends at half of it.
			float scale = 0 + Mathf.Clamp01( t / m_TipsAliveAtTime * 15 );
			sprite.color = new Color(1f,1f,1f,scale);
			tips.Tips.transform.localScale = new Vector3(IsTurned() ? -scale : scale, scale, scale);
			yield return null;
		}
		yield return null;
		sprite.color = new Color(1f,1f,1f,1f);
		tips.Tips.transform.localScale = IsTurned() ? new Vector3(-1,1,1) : Vector3.one;
		// Clearing move lets TapAction launch this tip again.
		tips.move = false;

		yield return null;
	}

	void	OnDestroy()
	{
		decoHouses.Remove( this );
	}

	/***********************************/
	/* 環境物を検索する                */
	/***********************************/
	public static	ZooArch	GetRandomDecoHouse()
	{
        //使用してはじめてCharacter_Decoparts_ZooArchの
        //ステートになるのでオブジェの存在だけで終了
		if( decoHouses.Count == 0 ) return null;

		// Skips destroyed entries, arches without an object manager, ones not fixed in place and
		// ones with no free entry; null is returned when none qualify.
		var	decoPartsList = decoHouses.Where( house =>
		{
			if( house == null ) return false;
			if( house.objManager == null ) return false;
			return (house.objManager.IsFixed()) && !house.IsAllBusy();
        	});

		ZooArch[]	foundList = decoPartsList.ToArray();
		if( foundList.Length <= 0 ) return null;

        return foundList[UnityEngine.Random.Range( 0, foundList.Length )];
	}

	protected override DecopartsManager.Param IsUsable( Character chara )
	{
		// In partner mode a running play blocks new characters even if an entry point is free.
		if( IsAllBusy() || (CanArchState() && Playing) )
		{
			return null;
		}

		// Positions are compared relative to the arch in local space.
		var	chara_pos = chara.transform.localPosition - transform.localPosition;
		for( var i = 0; i < EntryPoint.Length; i++ )
		{
			var	entry = RevisionTurn(EntryPoint[i]);
			var	flag = (1 << i);

			//使われているかどうか
			if( (flag & used) != 0 ) continue;

			//距離が離れすぎているかどうか
			var distance = (entry - chara_pos);
			// Squared length against the base limit avoids a square root; a too-far entry is
			// skipped so a nearer free one can still match.
			if( distance.sqrMagnitude > ENTRY_DISTANCE_LIMIT_SQR ) continue;

			//使用
			used |= flag;

			//デコパーツプロパティ
			var param = (RoutineParam)m_DecoRoute[i].Clone();
			// The template is cloned so the turned positions belong to this character only; the
			// parallel arrays are indexed by i, so each must be at least as long as EntryPoint.
			param.entryPoint= RevisionTurn( EntryPoint[i] );
			param.thresholdPoint = RevisionTurn( ThresholdPoint[i] );
			param.stayPoint = RevisionTurn( StayPoint[i] );
			param.middlePoint = RevisionTurn(MiddlePoint[i]);
			param.actionType = m_ActionType[i];
			param.stayAnimTime = StayAnimTime;
			param.index = i;
			param.useFlag = flag;

			//敷居点経由する場合はワープ座標
			param.thresholdPointReachTime = ThresholdPointReachTime[i];

			//ゴールまでにかかる時間
			param.stayPointReachTime	 = StayPointReachTime[i];

			// Only arch routes get the action interval and have their around points converted
			// through TransformPoint; other types keep the route as cloned.
			if( param.actionType == ActionType.ARCH_ACT )
			{
				param.waitActionInterval		 = WaitactionInterval[i];

				//正規化しておく
				_NormalizePoint( param.aroundRoute );
			}


			// The first free, near-enough entry point wins, scanning from index 0.
			return CreateParam( changeState, param );
		}
		return null;
	}


	/// <summary>
	/// Calls must pair: each true needs a later false, since any positive count blocks
	/// PlayTapAnimation.
	/// </summary>
	public	void	RequestLockAnimation( bool isLock )
	{
		if( isLock )
		{
			m_LockRequestCount++;
		}
		else
		{
			m_LockRequestCount--;
		}
	}

	public	float	GetPlayTime()
	{
		// Float Range, so any duration between MinPlayTime and MaxPlayTime seconds.
		return UnityEngine.Random.Range( MinPlayTime, MaxPlayTime );
	}

	bool HasDoorObject()
	{
		return m_CloseDoorObject != null && m_OpenDoorObject != null;
	}

	/// <summary>
	/// Each open adds a request so overlapping users keep the door open; CloseDoor shows the closed
	/// door only when the count returns to 0, and ResetDoor forces it there.
	/// </summary>
	public void OpenDoor()
	{
		if( HasDoorObject() )
		{
			m_CloseDoorObject.SetActive( false );
			m_OpenDoorObject.SetActive( true );
			m_OpenDoorRequestCount++;
		}
	}

	public void CloseDoor()
	{
		if( HasDoorObject() )
		{
			m_OpenDoorRequestCount--;
			// With two openers the first close leaves the door open and the second closes it.
			if( m_OpenDoorRequestCount == 0 )
			{
				m_CloseDoorObject.SetActive( true );
				m_OpenDoorObject.SetActive( false );
			}
			ToggleLightUp();
		}
	}

	public void ResetDoor()
	{
		if( HasDoorObject() )
		{
			m_OpenDoorRequestCount = 0;
			m_CloseDoorObject.SetActive( true );
			m_OpenDoorObject.SetActive( false );
		}
	}

	public	void	ToggleLightUp()
	{
	}

	public void PlayTapAnimation()
	{
		// Skipped while the Animation component is playing or any lock request is held.
		if( !IsAnimating() && !IsLockingAnimation() )
		{
			if( GetComponent<Animation>().GetClip( "DecopartsTap" ) != null )
			{
				GetComponent<Animation>().Play( "DecopartsTap" );
			}
			if( GetComponent<Animation>().GetClip( "DecopartsTap2" ) != null )
			{
				GetComponent<Animation>().Play( "DecopartsTap2" );
			}
		}
	}

	public virtual void PlayAnimation()
	{
	}

	//自転車のアニメを再生
	public void SetCycleAnimation( bool pEnable )
	{
		if( m_CycleAnimation != null )
		{
			// The clip name is the object name, an underscore and the cycle object name; the frame
			// is set before enabling, so a disabled sprite rests on that clip.
			m_CycleAnimation.SetFrame( this.gameObject.name.ToString() + "_" + m_CycleAnimation.gameObject.name.ToString(), -1 );
			m_CycleAnimation.enabled = pEnable;
			if( pEnable )
			{
				m_CycleAnimation.Play( this.gameObject.name.ToString() + "_" + m_CycleAnimation.gameObject.name.ToString() );
			}
		}
	}

	bool	CanInaboxEvent()
	{
		return m_InaboxMiddleObject != null && m_InaboxOpenObject != null && m_InaboxCloseObject != null;
	}

	public void InaboxStart( bool pVisible = true )
	{
		if( CanInaboxEvent() )
		{
			// Shows either the closed box or the middle object, never both.
			m_InaboxMiddleObject.SetActive( !pVisible );
			m_InaboxCloseObject.SetActive( pVisible );
		}
	}

	public void InaboxOpen( bool pVisible = true, Action pCallback = null )
	{
		if( CanInaboxEvent() )
		{
			// Resets the open sprite to its stopped image first, then runs the callback before the
			// visibility switch.
			InaboxClose( false );
			if( pCallback != null ) pCallback();
			m_InaboxMiddleObject.SetActive( !pVisible );
			m_InaboxCloseObject.SetActive( false );
			m_InaboxOpenObject.gameObject.SetActive( pVisible );
			EL_Singleton<SoundManager>.GetInstance().Play( SoundManager.SE.RASCAL6 );
		}
	}

	public void InaboxClose( bool pEnable = true )
	{
		if( CanInaboxEvent() )
		{
			string imageName = "3111_RASCALINABOX_1";
			exSprite sprite = m_InaboxOpenObject.gameObject.GetComponent<exSprite>();
			// Restores the open-box sprite image and reports it to the dynamic atlas before the
			// frame is set.
			SpriteUtility.SetSpriteFromName( sprite, imageName, ItemMaterialType.Default );
			DynamicAtlas.DynamicSpriteManager.NotifyBlitComplete( sprite, imageName );

			m_InaboxOpenObject.SetFrame( this.gameObject.name.ToString() + "_box", -1 );
			// With pEnable false the sprite stays on the set frame and does not play
			// automatically.
			m_InaboxOpenObject.enabled = pEnable;
			m_InaboxOpenObject.playAutomatically = pEnable;
			if( pEnable )
			{
				m_InaboxOpenObject.Play( this.gameObject.name.ToString() + "_box" );
			}
		}
	}

	public void InaboxEffect()
	{
		StartCoroutine( _InaboxEffect() );
	}

	/// <summary>
	/// An emitter left on by a coroutine that StopAllCoroutines ended is turned off here, called
	/// from DecopartsMoved.
	/// </summary>
	void _InaboxEffectStop()
	{
		if( m_InaboxEffect != null )
		{
			m_InaboxEffect.emit = false;
		}
	}

	IEnumerator _InaboxEffect()
	{
		if( m_InaboxEffect != null )
		{
			// Emits for m_EffectKeepTime seconds, then stops.
			m_InaboxEffect.emit = true;

			float t = 0;
			while( t < m_EffectKeepTime )
			{
				t += Time.deltaTime;
				yield return null;
			}
			m_InaboxEffect.emit = false;
			yield return null;
		}
	}

	
	public bool IsAnimating()
	{
		return GetComponent<Animation>().isPlaying;
	}

	//タップアニメ等を抑止しているかどうか
	bool IsLockingAnimation()
	{
		return m_LockRequestCount > 0;
	}
	/***********************************/
	/* 座標データの正規化              */
	/***********************************/
	void	_NormalizePoint( Route[] pRoute )
	{
		for( int i = 0; i < pRoute.Length; i++ )
		{
			// Converts in place; IsUsable passes the clone's copied routes, so the serialized
			// template stays in local coordinates.
			pRoute[i].Point = TransformPoint( pRoute[i].Point );
		}
	}

	public void SetActiveAnimal(ANIMAL animal, bool act)
	{
		if(AnimalsObj == null)
			return;
		// Out-of-range values such as NUM are ignored.
		if((int)animal < 0 || (int)animal >= AnimalsObj.Length)
			return;
		// SetActive is called only on a change.
		if(AnimalsObj[(int)animal].gameObject.activeInHierarchy != act)
			AnimalsObj[(int)animal].gameObject.SetActive(act);
	}

	protected override void Update()
	{
		base.Update();
		for( int i = 0; i < AnimalsObj.Length; i++ )
		{
			if( AnimalsObj[i] != null )
			{
				// Int Range 0 to 199 makes <= 1 true for two of 200 values, a 1 percent chance per
				// frame for each animal.
				if( UnityEngine.Random.Range( 0, 200 ) <= 1 ) AnimalsObj[i].Play();
			}
		}

	}
}
