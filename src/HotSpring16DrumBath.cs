/*
 * Runs a bath decoration whose entry slots are tracked as bits in m_Used. IsUsable takes the first
 * free slot within 2 units of the character on the x/y plane and sets its bit. It picks IN for
 * slot 0 and OUT for any other slot, then passes a RoutineParam with the matching route to
 * CreateParam. Finish releases the bit, and once none remain Clear resets timers, the character
 * list and both emitters. A splash request is only a flag that Update turns into a ripple instance
 * after 1.9 s; Update also clears everything on each frame while the part is not fixed in place.
 */
using UnityEngine;

public class HotSpring16DrumBath : DecopartsManager
{
	/// <summary>
	/// IsUsable maps slot 0 to IN and every other slot to OUT; NUM only counts the real values.
	/// </summary>
	public enum ActionType
	{
		IN = 0,
		OUT,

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
	public ParticleEmitter steamParticle = null;
	public ParticleEmitter smokeParticle = null;
	public ParticleEmitter rippleDecePrefab = null;
	
	/// <summary>
	/// Bit i set means entry point i is taken, so only indices 0 to 31 map to distinct bits.
	/// </summary>
	private int m_Used = 0;
	private int m_PrevUsed = 0;
	private float m_WaitTime = 0.0f;
	private float m_WaitTimeMax = 0.0f;

	private bool m_SplashFlag = false;
	private float m_SplashTime = 0.0f;
	
	private System.Collections.Generic.List<Character> m_CharaList = new System.Collections.Generic.List<Character>();
	
	/// <summary>
	/// Stops emission and removes live particles as well as resetting counters; it runs on Awake,
	/// on position or turn change, when the last user leaves, and on each Update while not fixed.
	/// </summary>
	private void Clear()
	{
		m_Used = 0;
		m_PrevUsed = 0;
		m_WaitTime = 0.0f;
		m_WaitTimeMax = 0.0f;
		
		m_SplashTime = 0.0f;
		m_SplashFlag = false;
		
		m_CharaList.Clear();
		
		if(steamParticle != null)
		{
			steamParticle.emit = false;
			steamParticle.ClearParticles();
		}
		
		if(smokeParticle != null)
		{
			smokeParticle.emit = false;
			smokeParticle.ClearParticles();
		}
	}

	public void SetSteamParticle(bool act)
	{
		if(steamParticle != null)
		{
			steamParticle.emit = act;
		}		
	}

	public void SetSmokeParticle(bool act)
	{
		if(smokeParticle != null)
		{
			smokeParticle.emit = act;
		}		
	}

	/// <summary>
	/// Only raises the flag; a repeat call before the ripple spawns does not restart the 1.9 s
	/// timer.
	/// </summary>
	public void StartSplashParticle()
	{
		m_SplashFlag = true;
	}
	
	/// <summary>
	/// Flag and timer are reset first, so one request yields one ripple. With a steam emitter
	/// present the ripple sits at the steam's local position moved 0.15 toward negative z; without
	/// one it keeps its instantiated placement.
	/// </summary>
	private void SplashParticle()
	{
		m_SplashFlag = false;
		m_SplashTime = 0.0f;

		if(rippleDecePrefab != null)
		{
			ParticleEmitter decoParticle = (ParticleEmitter)GameObject.Instantiate(rippleDecePrefab);
			
			if(decoParticle == null)
			{
				return;
			}
				
			decoParticle.transform.parent = this.transform;

			if(steamParticle != null)
			{
				Vector3 pos = steamParticle.transform.localPosition;
				pos.z = pos.z - 0.15f;
				decoParticle.transform.localPosition = pos;
			}
		}
	}

	/// <summary>
	/// Returns the first route whose type matches, or null, which IsUsable stores unchecked.
	/// </summary>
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
		// Only the caller's bits are removed: m_Used 0b11 with useFlag 0b01 leaves 0b10.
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
		// Relative to this object, so it matches entry points after RevisionTurn in the same local
		// frame.
		Vector3 charaPos = chara.transform.localPosition 
			- this.transform.localPosition;

		for(int i=0; i<entryPoints.Length; i++)
		{
			int entryPointIndex = i;
			Vector3 entryPoint = RevisionTurn(entryPoints[entryPointIndex]);
			int useMask = 1 << entryPointIndex;
			
			// ビットが立ってたら以下飛ばす.
			if((useMask & m_Used) != 0)
			{
				continue;
			}
				
			Vector3 diff = entryPoint - charaPos;
			// z is ignored: diff (1.5, 1.2, 5) gives 2.25 + 1.44 = 3.69, within the 4.0 limit.
			float magSq = new Vector2(diff.x, (entryPoint-charaPos).y).sqrMagnitude;

			if(magSq <= 2.0f*2.0f)
			{
				// The bit is set before returning, so no later character in the same frame can
				// claim this slot.
				m_Used |= useMask;

				RoutineParam param = new RoutineParam();
				
				// 出入り判定.
				if(entryPointIndex == 0)
				{
					param.actionType = ActionType.IN;
				}
				else
				{
					param.actionType = ActionType.OUT;
				}
				
				param.index = entryPointIndex;
				param.useFlag = useMask;

				// The stored point comes from TransformPoint on the raw entry, not the
				// turn-corrected one used for the distance test.
				param.entryPoint = TransformPoint(entryPoints[i]);
				
				param.param = GetRouteParam(param.actionType);
				
				if(!m_CharaList.Contains(chara))
				{
					m_CharaList.Add(chara);
				}
				
				return CreateParam(CharacterState.Decoparts_HotSpring16DrumBath, param);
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

		if(m_SplashFlag)
		{
			m_SplashTime += Time.deltaTime;
			
			if(m_SplashTime >= 1.9f)
			{
				SplashParticle();
			}	
		}
		
		// 固定配置でなければ初期化.
		if (objManager.IsFixed() == false)
		{
			// Runs after the splash check, so a splash still pending when the part is moved is
			// dropped.
			Clear ();
			return;
		}
	}
}
