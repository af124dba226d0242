/*
 * Runs a multi-page book decoration as a per-frame state machine. In WAIT1, characters claim entry
 * points (bitmask m_Used). After 4 seconds with no change in claims, or once every point is taken,
 * pages advance COVER, PLANING, MEASUREMENT, CREATE, COMPLETION and back to COVER. At each step,
 * every joined character in CharacterState_Decoparts_ApparelDrarivanBook is told to change its
 * private state. m_LockRefCount gates progress: claims and notifications raise it, and most states
 * wait until DecLockRefCount brings it to zero. Clear resets everything and runs on move, turn, or
 * whenever objManager is not fixed.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class ApparelDrarivanBook : DecopartsManager
{
	public enum ActionType
	{
		WAIT,
		
		IN,
		OUT,
		
		COVER_WAIT_1,
		COVER_WAIT_2,
		COVER_WAIT_3,
		COVER_WAIT_4,
		
		PLANING,
		
		MEASURE_CRAWL,
		MEASURE_SIT,
		MEASURE_FRONT,
		MEASURE_BACK,
		
		CREATE_POOL,
		CREATE_SLEEP,
		CREATE_CHEST,
		CREATE_TORSO,

		COMPLETION_LEFT,
		COMPLETION_RIGHT,
		
		EXIT,
		END,
		
		NUM,
	};
	
	public enum STATE
	{
		READY,
		WAIT1,
		WAIT2,
		WAIT3,
		IN,
		OUT,
		CHANGE0,
		CHANGE1,
		CHANGE2,
		END,
		NUM,
	};
		
	public enum SEASON
	{
		COVER,
		PLANING,
		MEASUREMENT,
		CREATE,
		COMPLETION,
		NUM,
	};
	
	/// <summary>
	/// Handed to a character on claim; param is the RouteParam for WAIT with this entry index, or
	/// null if none matches.
	/// </summary>
	public class RoutineParam
	{
		public SEASON season;
		public Vector3 entryPoint;
		public Vector3 actionPoint;
		public ActionType actionType;
		public int index;
		public int useFlag;
		
		public RouteParam param;
	}
	
	[System.Serializable]
	public class RouteParam
	{
		public ActionType type;
		public Vector3[] path;
		/// <summary>
		/// Lets several RouteParams share one ActionType; see GetRouteParam.
		/// </summary>
		public int index;
	}
	
	public Vector3[] entryPoints;
	
	public RouteParam[] routeParam;
	
	/// <summary>
	/// Filled in Awake from seasonObjs in order, so each seasonObjs slot must match its SEASON
	/// value.
	/// </summary>
	List<exSprite>[] m_SeasonSpriteList = new List<exSprite>[(int)SEASON.NUM];
	public GameObject[] seasonObjs;
	
	List<exSpriteAnimation> m_SmokeList = new List<exSpriteAnimation>();
	public ParticleEmitter smokeParticle;
	
	public ParticleEmitter[] buttonParticle;
	
	// 絵の切り替え
	STATE m_State;
	
	SEASON m_Season;
	SEASON m_OldSeason;
	
	int m_Used;
	/// <summary>
	/// Compared with m_Used each frame; any change restarts the wait timer.
	/// </summary>
	int m_PrevUsed;
	float m_WaitTime;
	float m_WaitTimeMax;
	
	public float seasonAlphaTime;
	
	List<exSprite> m_NowSeasonList;
	List<exSprite> m_OldSeasonList;
	
	List<Character> m_CharaList = new List<Character>();
	
	/// <summary>
	/// Raised per claim and per character notified; progression waits while it is above zero.
	/// </summary>
	int m_LockRefCount;

	public ApparelTorso torso;
	
	float m_SmokeTime;
	
	bool m_EffectWaitFlag;
	
	bool m_SuccessFlag;

	public exSpriteAnimation nyaskoArmAnim;
	float m_NyaskoArmTime;
	public Vector3[] chestPoints;
	
	GameObject[,] m_ChestBox = new GameObject[(int)ApparelTorso.ChestObj.SIZE,(int)ApparelTorso.StrageObj.SIZE];
	
	List<ParticleEmitter>[] m_SeasonParticleList = new List<ParticleEmitter>[(int)SEASON.NUM]; 
	
	/// <summary>
	/// Returns to READY on the COVER page: clears claims and characters, hides chest boxes,
	/// deactivates every page and stops its particles, then shows only COVER at full alpha.
	/// </summary>
	private void Clear()
	{
		StopBGM();

		m_State = STATE.READY;
		
		m_Season = SEASON.COVER;
		// NUM marks that there is no previous page yet.
		m_OldSeason = SEASON.NUM;
		
		m_Used = 0;
		m_PrevUsed = 0;
		m_WaitTime = 0f;
		m_WaitTimeMax = 0f;
		
		m_NowSeasonList = null;
		m_OldSeasonList = null;
		
		m_LockRefCount = 0;

		m_EffectWaitFlag = false;
		
		m_SuccessFlag = false;
		
		m_NyaskoArmTime = 0f;
		m_SmokeList.Clear();
		m_CharaList.Clear();

		SetActiveChestBox( false );
		
		for( int i = 0 ; i < (int)SEASON.NUM ; ++i )
		{
			SetPageActive( false, (SEASON)i );
		}
		
		for (int i = 0 ; i < m_SeasonParticleList.Length ; ++i)
		{
			if (m_SeasonParticleList[i] != null)
			{
				foreach (var partialce in m_SeasonParticleList[i])
				{
					partialce.emit = false;
				}
			}
		}
		
		if (torso != null)
		{
			torso.Clear();
		}
		
		SetPageActive( true, SEASON.COVER );
		m_NowSeasonList = m_SeasonSpriteList[(int)m_Season];
		SetSeasonAlpha( m_NowSeasonList, 1.0f );
	}
	
	public void NyaskoArmAnim()
	{
		if (nyaskoArmAnim != null)
		{
			nyaskoArmAnim.Play("APPARELNYANKOBOOK_Nyasko_Arm");
		}
	}
	
	public bool IsEffectWaitFlag()
	{
		return m_EffectWaitFlag;
	}	
	
	/// <summary>
	/// Uses Abs so repeated calls keep a fixed sign: turned gives negative rotation-axis z,
	/// negative rndForce x and positive force x, and unturned gives the opposite signs.
	/// </summary>
	private void SeasonParticleActive(SEASON season, bool act)
	{
		if (m_SeasonParticleList[(int)season] != null)
		{
			foreach (var partialce in m_SeasonParticleList[(int)season])
			{
				//rotation axis
				ParticleAnimator particleAnim = partialce.GetComponent<ParticleAnimator>();
				if (particleAnim != null)
				{
					Vector3 RotWk = particleAnim.worldRotationAxis;
					if (IsTurned())
					{
						RotWk.z = -Mathf.Abs(RotWk.z);
					}
					else
					{
						RotWk.z = Mathf.Abs(RotWk.z);
					}
					particleAnim.worldRotationAxis = RotWk;
					
					RotWk = particleAnim.rndForce;
					if (IsTurned())
					{
						RotWk.x = -Mathf.Abs(RotWk.x);
					}
					else
					{
						RotWk.x = Mathf.Abs(RotWk.x);
					}
					particleAnim.rndForce = RotWk;
					
					RotWk = particleAnim.force;
					if (IsTurned())
					{
						RotWk.x = Mathf.Abs(RotWk.x);
					}
					else
					{
						RotWk.x = -Mathf.Abs(RotWk.x);
					}
					particleAnim.force = RotWk;
				}
				
				partialce.emit = act;
			}
		}
	}

	/// <summary>
	/// Index -1 returns the first entry of the type; otherwise the index must match, so (WAIT, 1)
	/// skips a WAIT entry with index 0. Returns null when none match.
	/// </summary>
	public RouteParam GetRouteParam(ActionType type, int index = -1)
	{
		for (int i = 0; i < routeParam.Length; i++)
		{
			if (routeParam[i].type == type)
			{
				if (routeParam[i].index == index && index != -1)
				{
					return routeParam[i];
				}
				else if (index == -1)
				{
					return routeParam[i];
				}
			}
		}
		return null;
	}

	public override Vector3[] GetEntryPoints()
	{
		return RevisionTurn(entryPoints);
	}

	protected override void Awake()
	{
		base.Awake();
		
		for( int i = 0 ; i < (int)ApparelTorso.ChestObj.SIZE ; ++i )
		{
			for( int j  = 0 ; j < (int)ApparelTorso.StrageObj.SIZE ; ++j )
			{
				// Child paths use 1-based numbers: i 0, j 1 finds ".../Chest/1/Drawer2".
				m_ChestBox[i, j] = transform.FindChild( "SpriteRoot/Base/Page3/Chest/" + (i+1) + "/Drawer" + (j+1) ).gameObject;
			}
		}
		
		// スプライト構築
		for( int i = 0 ; i < seasonObjs.Length ; ++i ) 
		{
			m_SeasonSpriteList[i] = new List<exSprite>();
			
			var spriteList = new List<exSprite>();		
			GetSprite( spriteList, seasonObjs[i].transform );
			
			if( spriteList != null )
			{
				for( int j = 0 ; j < spriteList.Count ; ++j )
				{
					m_SeasonSpriteList[i].Add( spriteList[j] );
				}
			}
			
			if (i == 0)
			{
				seasonObjs[i].SetActive(true);
			}
			else
			{
				seasonObjs[i].SetActive(false);
			}
		}
		
		Clear();
	}
	
	/// <summary>
	/// Depth-first over all descendants; the root transform's own sprite is not included.
	/// </summary>
	private void  GetSprite( List<exSprite> sprites, Transform trans )
	{
		Transform childTrans = null;
		exSprite sprite = null;
		
		for (int i = 0; i < trans.childCount; ++i)
		{
			sprite = null;
			childTrans = trans.GetChild(i);
			if (childTrans != null)
			{
				sprite = childTrans.GetComponent<exSprite>();
			}
			if (sprite != null)
			{
				sprites.Add(sprite);
			}
			GetSprite(sprites, childTrans);
		}
	}
	
	//背景切り替え
	public void SetPageActive( bool act, SEASON season )
	{
		// Seasons beyond seasonObjs are ignored.
		if (seasonObjs.Length <= (int)season)
		{
			return;
		}
		
		// Activating a page always clears the torso first. MEASUREMENT then measures and CREATE
		// calls HalfWay. COMPLETION stores torso.Result() for CheckSuccessFlag.
		if (act)
		{
			torso.Clear();
			if (season == SEASON.MEASUREMENT)
			{
				torso.Measure();
			}
			if (season == SEASON.CREATE)
			{
				torso.HalfWay();
			}
			if (season == SEASON.COMPLETION)
			{
				m_SuccessFlag = false;
				if (torso.Result())
				{
					m_SuccessFlag = true;
				}
			}
		}
		
		seasonObjs[(int)season].SetActive( act );
		
		SeasonParticleActive(season, act);	
	}
	
	/// <summary>
	/// Only alpha changes, clamped to 0..1; RGB is kept.
	/// </summary>
	private void SetSeasonAlpha(List<exSprite> sprites, float alpha)
	{
		if (sprites == null)
		{
			return;
		}
		
		Color col = Color.white;
		
		if( alpha > 1.0f )
		{
			alpha = 1.0f;
		}
		
		if( alpha < 0.0f )
		{
			alpha = 0.0f;
		}
		
		for( int i = 0 ; i < sprites.Count ; ++i )
		{
			col = sprites[i].color;
			col.a = alpha;
			sprites[i].color = col;
		}
	}
	
	/// <summary>
	/// The current page is set opaque before becoming the old page, and the new page is activated
	/// at alpha 0. Callers set the final alphas and deactivate the old page.
	/// </summary>
	public void ChangePage(SEASON season)
	{
		SetSeasonAlpha( m_NowSeasonList, 1.0f );
		
		m_OldSeason = m_Season;
		m_OldSeasonList = m_SeasonSpriteList[(int)m_Season];
		
		m_NowSeasonList = m_SeasonSpriteList[(int)season];
		SetPageActive( true, season );
		SetSeasonAlpha( m_NowSeasonList, 0.0f );
		
		m_Season = season;
	}

	protected override void OnChangePosition()
	{
		Clear();
	}
	
	protected override void OnChangeTurn()
	{
		Clear();
	}
	
	public void Finish( int useFlag, Character chara, int index )
	{
		m_Used &= ~useFlag;
		
		if (m_CharaList.Contains(chara))
		{
			m_CharaList.Remove(chara);
		}
	}
	
	public bool IsState(STATE check)
	{
		if (m_State == check)
		{
			return true;
		}
		return false;
	}
	
	/// <summary>
	/// Claims are only accepted in WAIT1.
	/// </summary>
	protected override  Param IsUsable( Character chara ) 
	{
		if( !IsState(STATE.WAIT1 ))
		{
			return null;	
		}
		
		Vector3 charaPos = chara.transform.localPosition - transform.localPosition;
		
		for( int  i = 0; i < entryPoints.Length; i++ )
		{
			int	_ApparelDrarivanBookIndex = i;

			Vector3	_Point = RevisionTurn(entryPoints[_ApparelDrarivanBookIndex]);
			
			int useBit = 1 << _ApparelDrarivanBookIndex;

			if( ( useBit & m_Used ) != 0 )
			{
				continue;
			}
			
			Vector3 _Diff = _Point - charaPos;
			Vector2 _Diff2D = new Vector2( _Diff.x, _Diff.y );
			// The check uses x and y distance only, squared, so the limit is about 3.3 units. A far
			// point is skipped and later points are still tried.
			if( _Diff2D.sqrMagnitude > 11f )
			{
				continue;
			}
			
			m_Used |= useBit;
			
			RoutineParam param = new RoutineParam();
			param.season = SEASON.COVER;
			
			param.index = _ApparelDrarivanBookIndex;
			
			param.useFlag = useBit;
			
			param.entryPoint = TransformPoint( entryPoints[_ApparelDrarivanBookIndex]);
			param.actionType = ActionType.WAIT;
			
			param.param = GetRouteParam( param.actionType, _ApparelDrarivanBookIndex );
			
			if (m_CharaList.Contains(chara) == false)
			{
				m_CharaList.Add(chara);
			}
			
			// Each claim holds the book until its lock is released.
			AddLockRefCount();
			
			return  CreateParam( CharacterState.Decoparts_ApparelDrarivanBook, param);
		}
		
		return  null;
	}
	
	public void AddLockRefCount()
	{
		m_LockRefCount++;
	}
	
	public void DecLockRefCount()
	{
		if (m_LockRefCount > 0)
		{
			m_LockRefCount--;
		}
	}
	
	public override void TapAction()
	{
		base.TapAction();
	}

	protected override void Update()
	{
		base.Update();
		
		// While not fixed, the book resets every frame and the state machine does not run.
		if (objManager.IsFixed() == false)
		{
			Clear();
			return;
		}

		switch( m_State )
		{
		case STATE.READY:	ExecStateReady();		break;
		
		case STATE.WAIT1:	ExecStateWait1();		break;
		case STATE.WAIT2:	ExecStateWait2();		break;
		case STATE.WAIT3:	ExecStateWait3();		break;
			
		case STATE.IN:		ExecStateIn();			break;
		case STATE.OUT:		ExecStateOut();			break;
		
		case STATE.CHANGE0:	ExecStateChange0();		break;
		case STATE.CHANGE1:	ExecStateChange1();		break;
		case STATE.CHANGE2:	ExecStateChange2();		break;
		
		case STATE.END:		ExecStateEnd();			break;
		}
	}
	
	private void ExecStateReady()
	{
		m_State = STATE.WAIT1;
	}
	
	/// <summary>
	/// Waits only while something is claimed. With 2 entry points fullUseNum is 3, so both claimed,
	/// or 4 s since the last claim change, advances once no locks remain.
	/// </summary>
	private void ExecStateWait1()
	{
		if (m_Used != 0)
		{
			if (m_PrevUsed != m_Used)
			{
				m_WaitTime = 0f;
			}
			
			m_PrevUsed = m_Used;
			
			m_WaitTime += Time.deltaTime;
			
			int fullUseNum = 0;
			for (int i = 0; i < entryPoints.Length; ++i)
			{
				// Masking with 0x1F keeps the shift within 0..31.
				fullUseNum |= 1 << (i & 0x1F);
			}
			
			if(( m_WaitTime >= 4f) || m_Used == fullUseNum)
			{
				if ( m_LockRefCount <= 0 )
				{
					
					if (smokeParticle != null)
					{
						smokeParticle.Emit();
					}
					
					// After Clear the page is COVER, so this moves to PLANING.
					SEASON changeSeason = (SEASON)((int)m_Season + 1);
					
					ChangePage(changeSeason);
					SetSeasonAlpha( m_OldSeasonList, 0.0f );
					
					SetSeasonAlpha( m_NowSeasonList, 1.0f );
					
					PlayBGM(true);
					
					m_WaitTime = 0f;
					
					m_State = STATE.WAIT2;
				}
			}
		}
	}
	
	/// <summary>
	/// After 1 s the cover is hidden and characters are told PLANING, each adding a lock.
	/// </summary>
	private void ExecStateWait2()
	{
		m_WaitTime += Time.deltaTime;
		if( m_WaitTime >= 1f)
		{
			SetPageActive(false, m_OldSeason);
			
			ChangePrivateState( ActionType.PLANING, m_Season );
			
			m_WaitTime = 0f;
			
			m_State = STATE.WAIT3;
		}
	}
	
	/// <summary>
	/// On the PLANING page the arm animation replays at random 0.5–2 s intervals until all locks
	/// are released.
	/// </summary>
	private void ExecStateWait3()
	{
		Debug.LogError("m_Season " + m_Season);
		if (m_Season == SEASON.PLANING)
		{
			m_NyaskoArmTime -= Time.deltaTime;
			if (m_NyaskoArmTime <= 0)
			{
				m_NyaskoArmTime = Random.Range( 0.5f, 2f );
				NyaskoArmAnim();
			}
		}
		
		if ( m_LockRefCount <= 0 )
		{
			m_NyaskoArmTime = 0f;
			m_State = STATE.IN;
		}
	}

	/// <summary>
	/// Like WAIT1, this needs 4 s with no change in claims. On COMPLETION characters are also told
	/// EXIT. If every claim is released the book resets.
	/// </summary>
	private void ExecStateIn()
	{
		if (m_Used != 0)
		{
			if (m_PrevUsed != m_Used)
			{
				m_WaitTime = 0f;
			}
			
			m_PrevUsed = m_Used;
			
			m_WaitTime += Time.deltaTime;
			
			if( m_WaitTime >= 4f)
			{
				if ( m_LockRefCount <= 0 )
				{
					if (m_Season == SEASON.COMPLETION)
					{
						ChangePrivateState(ActionType.EXIT, SEASON.NUM);
					}
					m_WaitTime = 0f;
					
					m_State = STATE.OUT;
				}
			}
		}
		else
		{
			// Nobody is using the book any more, so reset to READY.
			Clear();
		}
	}
	
	private void ExecStateOut()
	{
		if ( m_LockRefCount <= 0 )
		{
			// OUT moves straight to CHANGE1 once unlocked.
			m_State = STATE.CHANGE1;
		}
	}

	private void ExecStateChange0()
	{
		m_State = STATE.CHANGE1;
	}
	
	/// <summary>
	/// Smoke plays and IsEffectWaitFlag reports true during the 0.5 s page change.
	/// </summary>
	private void ExecStateChange1()
	{
		if (smokeParticle != null)
		{
			smokeParticle.Emit();
		}
		
		m_EffectWaitFlag = true;
		m_WaitTimeMax = 0.5f;
		m_State = STATE.CHANGE2;
	}
	
	private void ExecStateChange2()
	{
		m_WaitTime += Time.deltaTime;
		if( m_WaitTime >= m_WaitTimeMax)
		{
			m_WaitTime = m_WaitTimeMax;
		}
		
		
		{
			if( m_WaitTime >=  m_WaitTimeMax)
			{
				m_WaitTime = 0f;
				
				bool nextFlag = true;
				// CREATE (3) + 1 gives COMPLETION (4); COMPLETION + 1 equals NUM and wraps to
				// COVER.
				SEASON nextSeason = (SEASON)((int)m_Season + 1);
				if((int)nextSeason >= (int)SEASON.NUM)
				{
					nextFlag = false;
					nextSeason = SEASON.COVER;
				}
				
				ChangePage(nextSeason);
				
				if (nextFlag && nextSeason != SEASON.COVER)
				{
					ChangePrivateState( ActionType.NUM, nextSeason );
				}
				
				SetSeasonAlpha( m_OldSeasonList, 0.0f );
				SetSeasonAlpha( m_NowSeasonList, 1.0f );
				
				SetPageActive( false, m_OldSeason );
				
				// Wrapping to COVER ends the run with END; any other page returns to IN.
				if (m_Season != SEASON.COVER)
				{
					m_EffectWaitFlag = false;
					m_State = STATE.IN;
				}
				else
				{
					ChangePrivateState(ActionType.END, SEASON.NUM);
					m_State = STATE.END;
				}
			}
		}
	}
	
	/// <summary>
	/// Stays in END until every claim is released through Finish.
	/// </summary>
	private void ExecStateEnd()
	{
		if (m_Used == 0)
		{
			Clear();
		}
	}
	
	/// <summary>
	/// Characters in another state are skipped and add no lock.
	/// </summary>
	private void ChangePrivateState(ActionType type, SEASON season = SEASON.NUM)
	{
		CharacterState_Decoparts_ApparelDrarivanBook state = null;
		for (int i = 0; i < m_CharaList.Count; ++i)
		{
			state = m_CharaList[i].CurrentState as CharacterState_Decoparts_ApparelDrarivanBook;
			if (state != null)
			{
				AddLockRefCount();
				state.ChangePrivateState(type, season);
			}
		}
	}
	
	public bool CheckSuccessFlag()
	{
		return m_SuccessFlag;
	}
	
	public void EmitButtonParticle()
	{
		StartCoroutine(EmitButtonParticle(0.5f));		
	}
	
	/// <summary>
	/// Waits the given seconds, then emits once from each set button particle.
	/// </summary>
	private IEnumerator EmitButtonParticle(float time)
	{
		yield return new WaitForSeconds(time);
		
		for (int i = 0; i < buttonParticle.Length; ++i)
		{
			if (buttonParticle[i] != null)
			{
				buttonParticle[i].Emit();
			}
		}
		
		yield return null;
	}
	
	public void SetActiveChestBox( bool act )
	{
		for( int i = 0 ; i < (int)ApparelTorso.ChestObj.SIZE ; ++i )
		{
			for( int j  = 0 ; j < (int)ApparelTorso.StrageObj.SIZE ; ++j )
			{
				if( m_ChestBox[i, j] != null )
				{
					m_ChestBox[i, j].SetActive( act );
				}
			}
		}
	}
	
	/// <summary>
	/// x indexes ApparelTorso.ChestObj and y ApparelTorso.StrageObj.
	/// </summary>
	public void SetActiveChestBox( int x, int y, bool act )
	{
		if( m_ChestBox[x, y] != null )
		{
			m_ChestBox[x, y].SetActive( act );
		}
	}
}
