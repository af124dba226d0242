/*
 * Runs a milk bath decoration with slot claiming like the other baths: IsUsable takes the first
 * free entry whose squared x/y distance is at most 8, sets its bit, picks IN1 for slot 0 or IN2
 * otherwise, and fetches the route for that type. Two independent splash channels each turn a
 * start request into one ripple instance after 1.9 s in Update. Finish frees a slot and calls
 * Clear when none remain, which also cancels pending splashes. Position or turn changes and each
 * Update while the part is not fixed clear all state.
 */
using UnityEngine;

public class HotSpring16MilkBath : DecopartsManager
{
	public enum ActionType
	{
		/// <summary>
		/// Slot 0 gets IN1 and every later slot IN2, so slots past 1 share one route.
		/// </summary>
		IN1 = 0,
		IN2,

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
	public ParticleEmitter rippleDecePrefab = null;
	
	private int m_Used = 0;
	private int m_PrevUsed = 0;
	private float m_WaitTime = 0.0f;
	private float m_WaitTimeMax = 0.0f;

	/// <summary>
	/// Separate flag and timer per channel let two splashes overlap without resetting each other.
	/// </summary>
	private bool m_Splash1Flag = false;
	private float m_Splash1Time = 0.0f;
	private bool m_Splash2Flag = false;
	private float m_Splash2Time = 0.0f;
	
	private System.Collections.Generic.List<Character> m_CharaList = new System.Collections.Generic.List<Character>();

	
	private void Clear()
	{
		m_Used = 0;
		m_PrevUsed = 0;
		m_WaitTime = 0.0f;
		m_WaitTimeMax = 0.0f;

		m_Splash1Time = 0.0f;
		m_Splash1Flag = false;
		
		m_Splash2Time = 0.0f;
		m_Splash2Flag = false;
		
		m_CharaList.Clear();
	}

	/// <summary>
	/// Only sets the flag; Update spawns the ripple once 1.9 s have built up.
	/// </summary>
	public void StartSplash1Particle()
	{
		m_Splash1Flag = true;
	}
	
	public void StartSplash2Particle()
	{
		m_Splash2Flag = true;
	}
	
	/// <summary>
	/// Flag and timer reset first so one request gives one ripple; the copy is parented to this
	/// object and its position is left as instantiated.
	/// </summary>
	private void Splash1Particle()
	{
		m_Splash1Flag = false;
		m_Splash1Time = 0.0f;
		
		if(rippleDecePrefab != null)
		{
			ParticleEmitter decoParticle = (ParticleEmitter)GameObject.Instantiate(rippleDecePrefab);
			
			if(decoParticle == null)
			{
				return;
			}
			
			decoParticle.transform.parent = this.transform;
		}
	}
	
	private void Splash2Particle()
	{
		m_Splash2Flag = false;
		m_Splash2Time = 0.0f;
		
		if(rippleDecePrefab != null)
		{
			ParticleEmitter decoParticle = (ParticleEmitter)GameObject.Instantiate(rippleDecePrefab);
			
			if(decoParticle == null)
			{
				return;
			}
			
			decoParticle.transform.parent = this.transform;
		}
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
		// Only the caller's bits are cleared, so the other slot stays occupied.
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
		// キャラとの距離を確認.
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
			// A squared limit of 8 is a radius of about 2.83: diff (2, 2) gives 8 and is accepted,
			// (2, 2.1) gives 8.41 and is not.
			float magSq = new Vector2(diff.x, diff.y).sqrMagnitude;
			
			if(magSq <= 8.0f)
			{
				// Set before returning so the slot can't be claimed twice.
				m_Used |= useMask;

				RoutineParam param = new RoutineParam();
				
				// 入る位置判定.
				if(entryPointIndex == 0)
				{
					param.actionType = ActionType.IN1;
				}
				else
				{
					param.actionType = ActionType.IN2;
				}
				
				param.index = entryPointIndex;
				param.useFlag = useMask;

				// Stored via TransformPoint on the raw entry, unlike the turn-corrected point used
				// for the distance test.
				param.entryPoint = TransformPoint(entryPoints[i]);
				
				param.param = GetRouteParam(param.actionType);

				if(!m_CharaList.Contains(chara))
				{
					m_CharaList.Add(chara);
				}
				
				return CreateParam(CharacterState.Decoparts_HotSpring16MilkBath, param);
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

		// 1番目のしぶきこだわり処理.
		if(m_Splash1Flag)
		{
			m_Splash1Time += Time.deltaTime;
			
			if(m_Splash1Time >= 1.9f)
			{
				Splash1Particle();
			}	
		}
		
		// 2番目のしぶきこだわり処理.
		if(m_Splash2Flag)
		{
			m_Splash2Time += Time.deltaTime;

			if(m_Splash2Time >= 1.9f)
			{
				Splash2Particle();
			}	
		}

		// 固定配置でなければ初期化.
		if (objManager.IsFixed() == false)
		{
			// Runs after both splash checks, so moving the bath cancels splashes that have not yet
			// fired.
			Clear ();
			return;
		}
	}
}
