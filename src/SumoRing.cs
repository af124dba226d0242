/*
 * Hands out places at a sumo ring to characters and keeps the two wrestlers in step: two wrestler
 * slots, a GUUJI slot and six GALLARY slots. IsUsable gives each character the first free
 * ACTION_TYPE slot as a bit in m_UsedMask, and Finish releases it. When the west wrestler slot is
 * taken, a fresh pair of scenarios is picked. Registered wrestler states publish their
 * WRESTLER_STATE, and Update promotes both to FIGHT_ACTIONING once two are registered and both
 * wait to fight.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;


public class SumoRing : DecopartsManager 
{
	public enum ACTION_TYPE
	{
		WEST_SUMO, 
		EAST_SUMO, 
		GUUJI, 		
		WEST_GALLARY1, 
		EAST_GALLARY1, 
		WEST_GALLARY2, 
		EAST_GALLARY2, 
		WEST_GALLARY3, 
		EAST_GALLARY3, 
	}
	
	/// <summary>
	/// Ordered so the Is...Over checks compare by value: later members count as further along.
	/// </summary>
	public enum WRESTLER_STATE
	{
		NONE, 					// 無し 初期
		WAITING_UNDER_DOHYOU, 	// 土俵下にて待機 
		MOVEING_ON_DOHYOU, 		// 土俵上に移動中 
		WAITING_ON_DOHYOU, 		// 土俵上で待機中 
		READIED_ON_DOHYOU, 		// 土俵上で待機完了 
		FIGHT_WAITING, 			// 土俵上で二人がやられ役の待機完了
		FIGHT_ACTIONING, 		// 土俵上でパフォーマンス中 
		FIGHT_FINISHED, 		// 土俵上でパフォーマンス終了 
		GOOUT_FROM_DOHOU, 		// 土俵から出発 
	}
	
	
	[System.Serializable]
	public class ScenarioAction
	{
		public Vector3 eastPos;
		public CharaAnime eastAnime;
		public Vector3 westPos;
		public CharaAnime westAnime;
		
		public bool isTimeEnable;
		public float time;
		public bool isWin;
	}
	
	[System.Serializable]
	public class Scenario
	{
		public string name;
		public List<ScenarioAction> action;
	}
	
	
	
	
	
	[SerializeField]
	public List<Scenario> m_ScenarioHeatUp;
	
	[SerializeField]
	public List<Scenario> m_ScenarioFinish;
	
	
	[System.Serializable]
	public class SumoWrestlerParam
	{
		public SumoRing m_Decoparts;
		
		public Vector3 m_WaitPoint;		// 待機ポイント ローカル座標 
		public Vector3 m_ReadyPoint;	// 裏方さんで管理するかも 
		public Vector3 m_BattleStartPoint;
		
		public Vector3 WaitPoint
		{
			get{return m_Decoparts.TransformPoint( m_WaitPoint );}
		}
		
		public Vector3 ReadyPoint
		{
			get{return m_Decoparts.TransformPoint( m_ReadyPoint );}
		}
		
		public Vector3 BattleStartPoint
		{
			get{return m_Decoparts.TransformPoint( m_BattleStartPoint );}
		}
	}

	[System.Serializable]
	public class GuujiParam
	{
		public SumoRing m_Decoparts;
		
		public Vector3 m_WaitPoint;		// 待機ポイント ローカル座標 
		public Vector3 m_ReadyPoint;	// 裏方さんで管理するかも 
		
		public Vector3 WaitPoint
		{
			get{return m_Decoparts.TransformPoint( m_WaitPoint );}
		}
		
		public Vector3 ReadyPoint
		{
			get{return m_Decoparts.TransformPoint( m_ReadyPoint );}
		}
	}
				
	
	[SerializeField]
	public List<Scenario> m_NowScenario = new List<Scenario>();
	
	
	
	[SerializeField]
	public SumoWrestlerParam m_WestSumoWrestler;
	
	[SerializeField]
	public SumoWrestlerParam m_EastSumoWrestler;
	
	[SerializeField]
	public GuujiParam m_Guuji;
	
	/// <summary>
	/// Bit i is set while ACTION_TYPE i is taken.
	/// </summary>
	private int m_UsedMask;

	
	
	
	[SerializeField]
	public List<Vector3> m_EntryPointList = new List<Vector3>();
	
	[SerializeField]
	public List<Vector3> m_GallaryPointList = new List<Vector3>();
	[SerializeField]
	public List<Vector3> m_ExitPointList = new List<Vector3>();

	/// <summary>
	/// Each access returns the stored points passed through TransformPointList.
	/// </summary>
	public List<Vector3> EntryPointList
	{
		get { return TransformPointList( m_EntryPointList ); }
	}
	
	public List<Vector3> GallaryPointList
	{
		get { return TransformPointList( m_GallaryPointList ); }
	}
	
	public List<Vector3> ExitPointList
	{
		get { return TransformPointList( m_ExitPointList ); }
	}
	




	public List<CharacterState_Decoparts_SumoRing> m_Wrestlers = new List<CharacterState_Decoparts_SumoRing>();
	
	public static int MAX_WRESTLER_COUNT = 2;
	/// <summary>
	/// EAST_GALLARY3 minus WEST_SUMO plus one gives 9, the number of slots.
	/// </summary>
	public static int MAX_TARGET_COUNT = (int)(ACTION_TYPE.EAST_GALLARY3 - ACTION_TYPE.WEST_SUMO + 1);
	
	public void RegisterWrestler( CharacterState_Decoparts_SumoRing chara )
	{
		if( !m_Wrestlers.Contains( chara ) )
		{
			m_Wrestlers.Add( chara );
		}
	}
	
	public void UnregisterWrestler( CharacterState_Decoparts_SumoRing chara )
	{
		if( m_Wrestlers.Contains( chara ) )
		{
			m_Wrestlers.Remove( chara );
		}
	}
	
	/// <summary>
	/// True for an empty list; false as soon as one wrestler is behind state.
	/// </summary>
	public bool IsAllWrestlerStateOver( WRESTLER_STATE state )
	{
		for( int i = 0; i < m_Wrestlers.Count; ++i )
		{
			if( m_Wrestlers[i].m_WrestlerState < state )
			{
				return false;
			}
		}
		return true;
	}
	
	/// <summary>
	/// False for an empty list.
	/// </summary>
	public bool IsAnyWrestlerStateOver( WRESTLER_STATE state )
	{
		for( int i = 0; i < m_Wrestlers.Count; ++i )
		{
			if( state <= m_Wrestlers[i].m_WrestlerState )
			{
				return true;
			}
		}
		return false;
	}
	
	public bool IsAllWrestlerStateEqual( WRESTLER_STATE state )
	{
		for( int i = 0; i < m_Wrestlers.Count; ++i )
		{
			if( m_Wrestlers[i].m_WrestlerState != state )
			{
				return false;
			}
		}
		return true;
	}
	
	public List<CharacterState_Decoparts_SumoRing> GetWrestlers()
	{
		return m_Wrestlers;
	}
	
	public int GetScenarioCount()
	{
		return m_NowScenario.Count;
	}
	
	public int GetScenarioActionCount( int scenarioIndex )
	{
		return m_NowScenario[scenarioIndex].action.Count;
	}
	
	/// <summary>
	/// Both indexes must lie within m_NowScenario and that scenario's action list.
	/// </summary>
	public ScenarioAction GetScenarioAction( int scenarioIndex, int scenarioActionIndex )
	{
		return m_NowScenario[scenarioIndex].action[scenarioActionIndex];
	}
	
	public override Vector3[] GetEntryPoints()
	{
		return RevisionTurn( m_EntryPointList ).ToArray();
	}
	
	public override bool IsBusy()
	{
		return m_UsedMask != 0;
	}
	
	public override bool IsAllBusy()
	{
		// Counts only as many bits as there are entry points: three entry points give a limit of
		// 7.
		var limit = ( 1 << m_EntryPointList.Count ) - 1;
		return (m_UsedMask & limit) == limit;
	}
	
	public override bool IsBusyByEntryPoint( int entryPointIndex )
	{
		return (m_UsedMask & ( 1 << entryPointIndex )) != 0;
	}
	
	public override bool IsPlayingAnimation()
	{
		return IsAllBusy();
	}
	
	public override bool IsAnimationEnable()
	{
		return !IsBusy();
	}
	
	protected override void Awake()
	{
		base.Awake();

		m_UsedMask = 0;
	}
	
	protected override void Update()
	{
		base.Update();
		// The fight begins only with exactly two registered wrestlers, both FIGHT_WAITING; both
		// are promoted on the same frame.
		if( m_Wrestlers.Count( ) == 2 )
		{
			if( IsAllWrestlerStateEqual( WRESTLER_STATE.FIGHT_WAITING ) )
			{
				for( int i = 0; i < m_Wrestlers.Count; ++i )
				{
					m_Wrestlers[i].m_WrestlerState = WRESTLER_STATE.FIGHT_ACTIONING;
				}
			}
		}
	}
	
	public void Finish(int useMask)
	{
		m_UsedMask &= ~useMask;
	}
	
	
	protected override DecopartsManager.Param IsUsable( Character chara )
	{
		// 全部使用してたら行動させない
		if( IsAllBusy() )
		{
			return null;
		}
		
		// Slots are scanned in enum order, so wrestler slots fill first, then GUUJI, then the
		// GALLARY slots.
		for( int i = 0; i < System.Enum.GetNames( typeof( ACTION_TYPE ) ).Length; ++i )
		{
			var useMask = ( 1 << i );
			// 行動中ならパス
			if( (m_UsedMask & useMask) != 0 )
			{
				continue;
			}
			
			if( i == (int)ACTION_TYPE.WEST_SUMO || i == (int)ACTION_TYPE.EAST_SUMO )
			{
				// Once any wrestler has reached FIGHT_WAITING, a free wrestler slot makes the
				// method return null instead of moving on to later slots.
				if( IsAnyWrestlerStateOver( WRESTLER_STATE.FIGHT_WAITING ) )
				{
					return null;
				}
			}
			
			if( i == (int)ACTION_TYPE.WEST_SUMO )
			{
				m_NowScenario.Clear();
				
				// An empty list adds nothing; Random.Range with ints excludes the count, so every
				// entry can be picked.
				if( 0 < m_ScenarioHeatUp.Count() )
					m_NowScenario.Add( m_ScenarioHeatUp[Random.Range(0, m_ScenarioHeatUp.Count())] );
				
				if( 0 < m_ScenarioFinish.Count() )
					m_NowScenario.Add( m_ScenarioFinish[Random.Range(0, m_ScenarioFinish.Count())] );
				
			}
			
			var routine = new RoutineParam();
			routine.actionType = (ACTION_TYPE)i;
			routine.index = i;
			routine.usemask = useMask;
			// The bit is claimed before the param is returned, so the next call cannot hand out
			// the same slot.
			m_UsedMask |= routine.usemask;

			return CreateParam(CharacterState.Decoparts_SumoRing, routine);
		}

		return null;
	}
	
	public class RoutineParam
	{
		public ACTION_TYPE actionType;
		public int index;
		public int usemask;
	}
	
}
