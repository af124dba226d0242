/*
 * Runs a handheld-firework decoration with a single slot, tracked as bit 0 of m_useBit. IsUsable
 * claims the slot for a character near the entry point and hands over the stand point, firework
 * object and sway animation. A coroutine started by InitState checks m_state every frame. After
 * StartDeco sets ACTIVE, a 16-second countdown ends in END, which the character reads through
 * IsStateEnd. Finish releases the bit and, once no bit is left, resets the state and the timer.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
/// <summary>
/// 手持ち花火のデコパーツ
/// </summary>
public class HandFireWorks : DecopartsManager
{
	[SerializeField]
	Vector3                     m_EntryPoint;					//入り口の座標
	[SerializeField]
	Vector3						m_StandPoint;					//手持ちの座標

	[SerializeField]
	GameObject			   		m_HandFireWork;					//手持ち花火
	[SerializeField]
	Animation			   		m_SwayAnim;						//振るアニメーション

	State				   		m_state;						//自身のリストステート
	int					   		m_useBit;						//使われているビットたち
	float						m_timer;						//制御用のタイマー
	//保持しておくパラメーター
	public class RoutineParam
	{
		public Vector3 entryPoint;
		public Vector3 standPoint;
		public ActionType type;
		public GameObject handFireWork;
		public Animation swayAnim;
	}

	public enum ActionType
	{
		CUSTOMER_00,
		/// <summary>
		/// CUSTOMER_00 is 0 and serves as the shift amount, while BIT_CUSTOMER_00 = 1 is its bit.
		/// BIT_ALL equals that same mask because there is one slot, and MAX = 2 means no free slot.
		/// </summary>
		BIT_CUSTOMER_00	 = 0x1,
		BIT_ALL			 = 0x1,
		MAX				 = 2,
	}

	private enum State
	{
		DEFAULT,	//初期状態
		ACTIVE,		//使用している
		END,		//終了した状態
	}

	protected override void Awake()
	{
		base.Awake();
		m_useBit = 0;
        InitState();
	}

	void OnEnable()
	{
		InitState();
	}

    void InitState()
    {
	    ResetAll();
	    // Awake and OnEnable both call this, so stopping by name before starting keeps a single
	    // OnUpdate running; Unity's string-based StopCoroutine matches coroutines started by that
	    // name.
	    StopCoroutine( "OnUpdate" );
	    StartCoroutine( "OnUpdate" );
    }

	/// <summary>
	/// 何かしらに使用しているかどうか
	/// </summary>
	/// <returns></returns>
	public override bool IsBusy()
	{
		return m_useBit != 0;
	}

	public override bool IsAllBusy()
	{
		return (m_useBit & (int)ActionType.BIT_ALL) == (int)ActionType.BIT_ALL;
	}

	public override bool IsBusyByEntryPoint( int entryPointIndex )
	{
		int typeBit = 1 << entryPointIndex;
		return (m_useBit & typeBit) == typeBit;
	}

	/// <summary>
	/// キャラクターから処理をスタートさせるために使う
	/// </summary>
	public void StartDeco()
	{
		m_state = State.ACTIVE;
	}
	/// <summary>
	/// 開放するために使う
	/// </summary>
	public void ReleaseDeco()
	{
		m_state = State.DEFAULT;
	}

	/// <summary>
	/// ステートが終了したかどうか
	/// </summary>
	/// <returns></returns>
	public bool IsStateEnd()
    {
		return m_state == State.END;
	}

	IEnumerator OnUpdate()
	{
		while( true )
		{
		    // DEFAULT does nothing and END has no case, so END persists until ReleaseDeco or
		    // ResetAll changes it.
		    switch( m_state )
		    {
			    case State.DEFAULT:		OnDefault();	break;
			    case State.ACTIVE:		OnActive();		break;
			}
			yield return null;
		}
	}

	//初期化
	void OnDefault()
	{

	}

	//花火を持っている間
	void OnActive()
	{
		//一定時間が経つと自動的に花火をおろす
		m_timer -= Time.deltaTime;
		// m_timer starts at 16 from ResetTimer, so ACTIVE lasts about 16 seconds. Only ResetAll
		// restores the timer, and Finish calls it when the last bit clears.
		if( m_timer <= 0 )
		{
			m_state = State.END;
		}
	}

	/// <summary>
	/// 全て再生開始前の状態にします
	/// </summary>
	void ResetAll()
	{
        m_state = State.DEFAULT;
        ResetTimer();
	}
	void ResetTimer()
	{
		m_timer = 16;
	}

	/// <summary>
	/// 入口の座標を返します
	/// </summary>
	/// <returns></returns>
	public override Vector3[] GetEntryPoints()
	{
		return RevisionTurn( new[] { m_EntryPoint } );
	}

	public override bool IsAnimationEnable()
	{
		// Animation is enabled only while the slot is free.
		return IsAllBusy() ? false : true;
	}


	/// <summary>
	/// キャラクターが処理が終わったら呼ぶ
	/// </summary>
	/// <param name="_type"></param>
	public void Finish( ActionType _type )
	{
		// The bit index is the enum value, so CUSTOMER_00 clears bit 1 << 0 = 1.
		m_useBit &= ~( 1 << (int)_type );

		//終了したらすぐにリセットを呼んで初期化しておく
		if( m_useBit == 0 )
		{
			ResetAll();
		}
	}
	/// <summary>
	/// つかえます？
	/// </summary>
	/// <param name="chara"></param>
	/// <returns></returns>
	protected override Param IsUsable(Character chara)
	{
		if( IsAllBusy() ) {
			return null;
		}

		Vector3 currentPoint = chara.transform.localPosition - transform.localPosition;
		Vector3 entryPoint = RevisionTurn( m_EntryPoint );
		if( (entryPoint - currentPoint).sqrMagnitude > ENTRY_DISTANCE_LIMIT_SQR )
		{
			return null;
		}

		ActionType type = GetFreeAction();
		if( type == ActionType.MAX )
		{
			return null;
		}
		// For CUSTOMER_00 this sets bit 1, which makes IsAllBusy true until Finish.
		m_useBit |= 1 << (int)type;

		var param = new RoutineParam();
		param.entryPoint = entryPoint;
		param.standPoint = RevisionTurn( m_StandPoint );
		param.type = type;
		param.handFireWork = m_HandFireWork;
		param.swayAnim = m_SwayAnim;
		return CreateParam( CharacterState.Decoparts_HandFireWorks, param );
	}
	/// <summary>
	/// 指定したアクションポイントを返します
	/// </summary>
	/// <param name="_type"></param>
	/// <returns></returns>
	Vector3 GetRoutePoints( ActionType _type )
	{
		switch( _type )
		{
			// Returns the raw, unturned stand point for CUSTOMER_00 and zero for any other value.
			case ActionType.CUSTOMER_00:		return m_StandPoint;		
		}
		return Vector3.zero;
	}

	/// <summary>
	/// 未使用のActionPointを返します
	/// </summary>
	/// <returns></returns>
	public ActionType GetFreeAction()
	{
		// Returns MAX at once when bit 1 is already taken.
		if( !IsFreeAction( ActionType.BIT_CUSTOMER_00 ) )
		{
			return ActionType.MAX;
		}

		Dictionary< ActionType, ActionType > dic = new Dictionary< ActionType, ActionType >()
		{
			{ ActionType.BIT_CUSTOMER_00, ActionType.CUSTOMER_00 },
		};

		// Ordering by a fresh Guid per key shuffles the keys; with the single key here the list is
		// just that key.
		List< ActionType > _list = dic.Keys.OrderBy( key => System.Guid.NewGuid() ).ToList();

		foreach( var type in _list )
		{
			if( IsFreeAction( type ) )
			{
				return dic[type];
			}
		}
		return ActionType.MAX;
	}

	/// <summary>
	/// この場所使用しているかどうか + ビット値で判断する
	/// </summary>
	/// <param name="_typeBit"></param>
	/// <returns></returns>
	bool IsFreeAction( ActionType _typeBit )
	{
		if( ( m_useBit & (int)_typeBit ) == (int)_typeBit )
		{
			return false;
		}
		return true;
	}
}
