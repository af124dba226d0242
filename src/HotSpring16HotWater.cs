/*
 * Coordinates a hot water decoration where several characters join slots and then act together.
 * IsUsable claims the first free slot within 2 units on x/y, marks slots 0 to 2 as FRONT and the
 * rest as BACK, and looks up a route by type and slot index. Update drives a state machine: READY
 * moves to WAIT once any slot is taken. WAIT moves to PLAY once every occupied slot has called
 * SetReady, provided that 5 s passed with no change in occupancy or every entry point holds a
 * character. PLAY ends after 15 s. New users are refused outside READY and WAIT, and Clear, run
 * when the last user finishes, when the part is not fixed, or when its position or turn changes,
 * returns to READY.
 */
using UnityEngine;

public class HotSpring16HotWater : DecopartsManager
{
	public enum ActionType
	{
		FRONT = 0,
		BACK,

		NUM
	}

	[System.Serializable]
	public class RouteParam
	{
		public ActionType type;
		public Vector3[] path;

		public int index;
	}

	// 使用するキャラ指定時情報.
	public class RoutineParam
	{
		// 現在のタッチポイント.
		public Vector3 entryPoint;
		// キャラが向き変更するポイント.
		public Vector3 actionPoint;
		// 行動種別.
		public ActionType actionType;

		// 現在の使用中インデックス.
		public int index;
		// 使用中のフラグ.
		public int useFlag;
		// ルートパラメータ.
		public RouteParam param;
	}

	/// <summary>
	/// Moves forward only; END does no work and holds until Clear resets to READY.
	/// </summary>
	public enum STATE
	{
		READY = 0,
		WAIT,
		PLAY,
		END,

		NUM
	}

	public Vector3[] entryPoints;
	public RouteParam[] routeParam;
	
	public Vector3[] itaFrontPoints;
	public Vector3[] itaBackPoints;
	public ParticleEmitter rippleDecoPrefab = null;
	public Vector3 itaFrontEffect;
	public Vector3 itaBackEffect;

	private STATE m_State;
	private int m_Used = 0;
	private int m_PrevUsed = 0;
	private float m_WaitTime = 0.0f;
	private float m_WaitTimeMax = 0.0f;
	/// <summary>
	/// Bits set through SetReady; PLAY starts only when this equals m_Used exactly.
	/// </summary>
	private int m_UsedReady = 0;
	
	private System.Collections.Generic.List<Character> m_CharaList = new System.Collections.Generic.List<Character>();
	
	private void Clear()
	{
		m_State = STATE.READY;

		m_Used = 0;
		m_PrevUsed = 0;
		m_WaitTime = 0.0f;
		m_WaitTimeMax = 0.0f;
		m_UsedReady = 0;
		
		m_CharaList.Clear();
	}

	/// <summary>
	/// Needs both type and index to match, so routeParam needs one entry per slot or IsUsable gets
	/// null.
	/// </summary>
	public RouteParam GetRouteParam(ActionType type, int index)
	{
		for(int i=0; i<routeParam.Length; i++)
		{
			if(routeParam[i].type == type && routeParam[i].index == index)
			{
				return routeParam[i];
			}	
		}
		
		return null;
	}

	public bool IsActive(int index)
	{
		if((m_Used & (1<<index)) != 0)
		{
			return true;
		}
		return false;
	}

	// 入室地点を取得.
	public override Vector3[] GetEntryPoints()
	{
		return RevisionTurn(entryPoints);
	}
	
	// レイヤーの初期化.
	protected override void Awake()
	{
		base.Awake();
		Clear();
	}

	// 座標変換処理.
	protected override void OnChangePosition()
	{
		Clear();
	}

	// ターン変換処理.
	protected override void OnChangeTurn()
	{
		Clear();
	}
	
	// キャラの状態を終了状態へ.
	public void Finish(int useFlag, Character chara, int index)
	{
		m_Used &= ~useFlag;
		// Dropping the ready bit together with the used bit keeps the equality check in WAIT
		// reachable.
		m_UsedReady &= ~useFlag;
		
		if(m_CharaList.Contains(chara))
		{
			m_CharaList.Remove(chara);
		}
		
		if(m_Used == 0)
		{
			Clear();
		}
	}
	
	// 空いてくれば近づいて行動を開始.
	protected override DecopartsManager.Param IsUsable(Character chara)
	{
		Vector3 charaPos = chara.transform.localPosition 
			- this.transform.localPosition;

		// Late arrivals are refused once the group is playing or ended.
		if(!IsState(STATE.READY) && !IsState(STATE.WAIT))
		{
			return null;
		}

		for(int i=0; i<entryPoints.Length; i++)
		{
			int entryPointIndex = i;
			Vector3 entryPoint = RevisionTurn(entryPoints[entryPointIndex]);
			int useMask = 1 << entryPointIndex;
			
			// ビットが立っていたら以下飛ばす.
			if((useMask & m_Used) != 0)
			{
				continue;
			}
				
			Vector3 diff = entryPoint - charaPos;
			float magSq = new Vector2(diff.x, (entryPoint-charaPos).y).sqrMagnitude;
			
			if(magSq <= 2.0f*2.0f)
			{
				m_Used |= useMask;

				RoutineParam param = new RoutineParam();
				
				// 表裏判定.
				if(entryPointIndex < 3)
				{
					param.actionType = ActionType.FRONT;
				}
				else
				{
					param.actionType = ActionType.BACK;
				}
				
				param.index = entryPointIndex;
				param.useFlag = useMask;
				
				param.entryPoint = TransformPoint(entryPoints[i]);
				
				param.param = GetRouteParam(param.actionType, i);

				if(!m_CharaList.Contains(chara))
				{
					m_CharaList.Add(chara);
				}
				
				return CreateParam(CharacterState.Decoparts_HotSpring16HotWater, param);
			}
		}

		return null;
	}

	/// <summary>
	/// The ripple is not parented; it is placed at the given world position plus the turn-corrected
	/// front or back offset, and any negative index takes the back offset.
	/// </summary>
	public void CreateRipple(Vector3 pos, int index)
	{
		if(rippleDecoPrefab != null)
		{
			ParticleEmitter decoParticle = (ParticleEmitter)GameObject.Instantiate(rippleDecoPrefab);
			
			if(decoParticle != null)
			{
				if(0 <= index && index < 3)
				{
					pos += RevisionTurn(itaFrontEffect);
				}
				else
				{
					pos += RevisionTurn(itaBackEffect);
				}
				
				decoParticle.transform.localPosition = Vector3.zero;
				decoParticle.transform.position = pos;
			}
		}

	}

	public void SetReady(int index)
	{
		// Masking with 31 keeps the shift within an int: index 33 sets bit 1.
		m_UsedReady |= (1 << (index&31));
	}

	public override void TapAction()
	{
		base.TapAction();
	}

	// 更新処理.
	protected override void Update()
	{
		base.Update ();
		// 固定配置でなければ初期化.
		if (objManager.IsFixed() == false)
		{
			// Clearing here puts the state back to READY before the switch can advance it.
			Clear ();
			return;
		}

		switch(m_State)
		{
		case STATE.READY:
			ExecStateReady();
			break;
		case STATE.WAIT:
			ExecStateWait();
			break;
		case STATE.PLAY:
			ExecStatePlay();
			break;
		case STATE.END:
			ExecStateEnd();
			break;
		}
	}

	/// <summary>
	/// Chooses the front or back point by the character's facing; Vector3.zero comes back for a
	/// negative or out-of-range index or for neither facing.
	/// </summary>
	public Vector3 GetPoint(Character chara, int index)
	{
		if(index < 0)
		{
			return Vector3.zero;
		}
		
		if(chara.IsFront())
		{
			if(itaFrontPoints.Length <= index)
			{
				return Vector3.zero;
			}
			
			return RevisionTurn(itaFrontPoints[index]);
		}
		
		if(chara.IsBack())
		{
			if(itaBackPoints.Length <= index)
			{
				return Vector3.zero;
			}
			
			return RevisionTurn(itaBackPoints[index]);
		}
		
		return Vector3.zero;
	}
	
	// 行動状態(合図を待つ)
	private void ExecStateReady()
	{
		if(m_Used != 0)
		{
			m_State = STATE.WAIT;
		}
	}
	
	// 行動状態(すべて揃うまで待機)
	private void ExecStateWait()
	{
		// 一定時間だけ待ち.
		m_WaitTime += Time.deltaTime;
		// 待機使用確認.
		if(m_Used != m_PrevUsed)
		{
			// Any join or leave restarts the 5 s window, so a steady trickle of arrivals keeps the
			// group waiting.
			m_PrevUsed = m_Used;
			// 待機中に使用状況に変更があった場合に時間をリセットする.
			m_WaitTime = 0.0f;
		}

		if(m_WaitTime >= 5.0f || m_CharaList.Count >= entryPoints.Length)
		{
			// Example: m_Used 0b011 with m_UsedReady 0b001 stays in WAIT even after 5 s until slot
			// 1 calls SetReady.
			if(m_UsedReady == m_Used)
			{
				m_WaitTime = 0.0f;
				m_State = STATE.PLAY;
			}
		}
	}
	
	// 行動状態(各自動作)
	private void ExecStatePlay()
	{
		m_WaitTime += Time.deltaTime;
		
		if(m_WaitTime > 15.0f)
		{
			m_WaitTime = 0.0f;
			// END stops IsUsable from accepting anyone until a Clear returns the state to READY.
			m_State = STATE.END;
		}
	}

	// 行動状態(終了)
	private void ExecStateEnd()
	{
	}

	public bool IsState(STATE state)
	{
		if(m_State == state)
		{
			return true;
		}
		
		return false;
	}
}
