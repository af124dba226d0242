/*
 * Provides the shared state machine for whack-a-mole moles: Update dispatches each frame to the
 * OnAppear, OnWait, OnDisappear or OnDamage hook chosen by m_state, and subclasses switch states
 * themselves. Initialize has to run before the hooks, since it caches the transform, stores the
 * parent and exit callback, and records which of the parent's nodes lie near the mole. OnExit
 * returns the mole to IDLE and passes it and its death flag to the callback.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 畑　もぐらの基底クラス.
/// </summary>
public abstract class FarmMoleBase : MonoBehaviour
{
	[SerializeField]
	private Vector3 m_rangeOffset = Vector3.zero;	// 表示しているモデルの位置とこのオブジェクトの位置にズレがある場合のオフセット
	[SerializeField]
	private float	m_nodeRange = 0;				// ノードからの距離
	
	[SerializeField]
	protected Object	m_hitEffectObj;
	
	/// <summary>
	/// Indices into the parent's node list, filled once in Initialize; moving the mole later does
	/// not refresh them.
	/// </summary>
	private List<int>	m_nearNodeIndex = new List<int>();
	
	protected Transform	m_cacheTrans;
	protected State		m_state;
	protected FarmWhackAMole m_parent;
	
	private int		m_id;
	
	private System.Action<FarmMoleBase, bool> m_onExit;
	
	// 状態
	protected enum State
	{
		IDLE = 0,		// 何も起きていない
		APPEAR,			// 出現中
		WAIT,			// 出現しきって次の処理待ち
		DISAPPEAR,		// 消え中
		PRE_DAMAGE,		// 叩かれる直前
		DAMAGE,			// 叩かれた時
	}

	// ルーチン番号
	protected enum Routine
	{
		SETUP = 0,		// 初期化
		ANIMATE,		// 繰り返し
		LOOP,			// 終わり
	}
	
	// 初期化
	public void Initialize( int _id, FarmWhackAMole _parent, System.Action<FarmMoleBase, bool> _onExit )
	{
		m_id		= _id;
		m_parent	= _parent;
		m_onExit	= _onExit;
		m_cacheTrans = transform;
		
		SearchNodeList();
	}

	// リセット
	public abstract void Reset();
	
	// 土台の位置を返す(もぐらたたきの判定用)
	public virtual Vector3 GetTreadPos()
	{
		return m_cacheTrans.localPosition;
	}
	// ダメージを与える
	public abstract void Damage();
	// 出現
	public abstract void Appear( float time );
	// 消える
	public abstract void Disappear();

	// IDを返す
	public int GetID()
	{
		return m_id;
	}
	
	// ニアノードを探す(ポップアップ更新用)
	private void SearchNodeList()
	{
		List<TransNode>	node = m_parent.GetNodeList();
		m_nearNodeIndex.Clear();
		
		for( int i = 0; i < node.Count; i++ )
		{
			// World-space distance from each node to this object shifted by m_rangeOffset; a node
			// at exactly m_nodeRange is included, and with the default range of 0 only coincident
			// nodes match.
			float	range = Vector3.Distance( node[i].transform.position, transform.position + m_rangeOffset );
			if( range <= m_nodeRange )
			{
				m_nearNodeIndex.Add( i );
			}
		}
	}
	
	public List<int> GetNearNodeIndex()
	{
		return m_nearNodeIndex;
	}

	// 出現中かどうかを返す
	public bool IsAppear()
	{
		// True in every state except IDLE, including PRE_DAMAGE and DAMAGE.
		return m_state != State.IDLE;
	}
	public bool IsWait()
	{
		return m_state == State.WAIT;
	}
	
	public void PreDamage()
	{
		// PRE_DAMAGE has no hook in Update, so the mole stays frozen until another call changes
		// its state.
		m_state = State.PRE_DAMAGE;
	}

	protected virtual void OnAppear()
	{
	}
	
	protected virtual void OnWait()
	{
	}
	
	protected virtual void OnDisappear()
	{
	}

	protected virtual void OnDamage()
	{
	}
	
	protected virtual void Update()
	{
		switch( m_state )
		{
			case State.APPEAR:
			{
				OnAppear();
			}
			break;
			case State.WAIT:
			{
				OnWait();
			}
			break;
			case State.DISAPPEAR:
			{
				OnDisappear();
			}
			break;
			case State.PRE_DAMAGE:
			{
			}
			break;
			case State.DAMAGE:
			{
				OnDamage();
			}
			break;
		}
	}
	
	protected virtual void OnExit( bool isDie )
	{
		// The state is reset before the callback runs, so the callback already sees the mole as
		// idle.
		m_state = State.IDLE;
		if( m_onExit != null )
		{
			m_onExit( this, isDie );
		}
	}
}
