/*
 * Manages a massage chair decoration in which each entry slot is claimed as a bit in m_Used.
 * IsUsable gives a character the first free slot within 1 unit on the x/y plane, always with the
 * IN action and its route. Finish releases that bit, and once the last one is gone Clear resets
 * the state. Position or turn changes and each Update while the part is not fixed also call Clear.
 */
using UnityEngine;

public class HotSpring16MassageChair : DecopartsManager
{
	public enum ActionType
	{
		/// <summary>
		/// IN is the only action, so every slot uses the same route.
		/// </summary>
		IN = 0,
		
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
	
	
	public Vector3[] entryPoints;
	public RouteParam[] routeParam;
	
	private int m_Used = 0;
	private int m_PrevUsed = 0;
	private float m_WaitTime = 0.0f;
	private float m_WaitTimeMax = 0.0f;

	private System.Collections.Generic.List<Character> m_CharaList = new System.Collections.Generic.List<Character>();

	private void Clear()
	{
		m_Used = 0;
		m_PrevUsed = 0;
		m_WaitTime = 0.0f;
		m_WaitTimeMax = 0.0f;
		
		m_CharaList.Clear();
	}
	
	public RouteParam GetRouteParam(ActionType type)
	{
		for(int i=0; i<routeParam.Length; i++)
		{
			if(routeParam[i].type == type)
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
		// Removes only the caller's bits, keeping other seated characters' slots reserved.
		m_Used &= ~useFlag;
		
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
		
		// Relative to this object, matching the turn-corrected entry points in the same local
		// frame.
		Vector3 charaPos = chara.transform.localPosition 
			- this.transform.localPosition;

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
			// Only x and y count: diff (0.6, 0.7, 3) gives 0.36 + 0.49 = 0.85, within the 1.0
			// limit.
			float magSq = new Vector2(diff.x, (entryPoint-charaPos).y).sqrMagnitude;
			
			if(magSq <= 1.0f*1.0f)
			{
				// Claiming the bit before returning stops a second character from taking the same
				// seat.
				m_Used |= useMask;

				RoutineParam param = new RoutineParam();
				
				param.actionType = ActionType.IN;
				
				param.index = entryPointIndex;
				param.useFlag = useMask;

				// Stored via TransformPoint on the raw entry rather than the turn-corrected value
				// tested above.
				param.entryPoint = TransformPoint(entryPoints[i]);
				
				param.param = GetRouteParam(param.actionType);

				if(!m_CharaList.Contains(chara))
				{
					m_CharaList.Add(chara);
				}
				
				return CreateParam(CharacterState.Decoparts_HotSpring16MassageChair, param);
			}
		}

		return null;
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
			// Resetting every frame while not fixed means a moved chair frees all seats
			// immediately.
			Clear ();
			return;
		}
	}
}
