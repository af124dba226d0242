/*
 * Coordinates one shared round for all ball-toss stations. The first EntryToGame opens an
 * acceptance window of m_AcceptCountDownLimit seconds. The manager then waits until every entered
 * station is in WAIT_READY, counts down, and plays until one station's success pool reaches
 * m_GameSetCount balls. Judge1st then picks the leader, and after the result delay the entry list
 * is cleared. Stations poll m_State each frame to follow along.
 */
using UnityEngine;
using System.Collections.Generic;

public class BallTossGameManager : Singleton<BallTossGameManager>
{
	public BallTossGameManagerState m_State;
	[ SerializeField ]
	private float m_AcceptCountDownLimit  = 10f;
	[ SerializeField ]
	private float m_StartCountDownLimit   = 10f;
	[ SerializeField ]
	private float m_ResultingCountDownLimit = 3f;
	[ SerializeField ]
	private int   m_GameSetCount = 20;
	[ SerializeField ]
	private float m_AcceptCountDown = 0f;
	[ SerializeField ]
	private float m_StartCountDown = 0f;
	[ SerializeField ]
	private float m_ResultingCountDown = 0f;
	[ SerializeField ]
	private List<BallTossGame>   m_Entered;
	private BallTossGame         m_Most;

	protected override void Initialize()
	{
		this.m_State              = BallTossGameManagerState.ACCEPTING_NEVER;
		this.m_AcceptCountDown    = 0;
		this.m_StartCountDown     = 0;
		this.m_ResultingCountDown = 0;
	}

	public void EntryToGame( BallTossGame ballTossGame )
	{
		lock ( this )
		{
			// Only the first entry of a round starts the acceptance timer; later entries join
			// without extending it, and a station already listed is not added twice.
			if ( this.m_State == BallTossGameManagerState.ACCEPTING_NEVER )
			{
				this.m_AcceptCountDown = this.m_AcceptCountDownLimit;
				this.m_State           = BallTossGameManagerState.ACCEPTING;
			}
			if ( this.m_Entered.Contains( ballTossGame ) == false )
			{
				this.m_Entered.Add( ballTossGame );
			}
		}
	}

	public int GetCountDown()
	{
		return Mathf.FloorToInt( this.m_StartCountDown );
	}

	public bool AbstentionGame( BallTossGame ballTossGame )
	{
		lock ( this )
		{
			if ( this.m_Entered.Contains( ballTossGame ) == true )
			{
				this.m_Entered.Remove( ballTossGame );
				return true;
			}
			return false;
		}
	}

	public bool IsMost( BallTossGame ballTossGame )
	{
		if ( this.m_Most == null )
		{
			return false;
		}
		return this.m_Most == ballTossGame;
	}

	private void Update()
	{
		// If every station withdraws during the wait, play or result phase, the round returns to
		// ACCEPTING_NEVER; COUNTDOWN is not in this list, so an empty countdown still runs on.
		if ( this.m_Entered.Count == 0 )
		{
			if ( ( this.m_State == BallTossGameManagerState.WAIT_ALL_READY ) ||
				( this.m_State == BallTossGameManagerState.GAMING ) ||
				( this.m_State == BallTossGameManagerState.RESULTING ) )
			{
				this.m_State = BallTossGameManagerState.ACCEPTING_NEVER;
			}
		}

		if ( this.m_State == BallTossGameManagerState.ACCEPTING_NEVER )
		{
		}

		// The checks run in sequence, so a state changed above is processed again below in the
		// same frame.
		if ( this.m_State == BallTossGameManagerState.ACCEPTING )
		{
			this.m_AcceptCountDown -= Time.deltaTime;
			if ( this.m_AcceptCountDown <= 0f )
			{
				this.m_State = BallTossGameManagerState.WAIT_ALL_READY;
			}
		}

		if ( this.m_State == BallTossGameManagerState.WAIT_ALL_READY )
		{
			bool isAllReady = true;
			foreach ( BallTossGame proxy in this.m_Entered )
			{
				if ( proxy.m_State != BallTossGameState.WAIT_READY )
				{
					isAllReady = false;
					break;
				}
			}
			if ( isAllReady == true )
			{
				this.m_StartCountDown = this.m_StartCountDownLimit;
				this.m_State          = BallTossGameManagerState.COUNTDOWN;
			}
		}
		
		if ( this.m_State == BallTossGameManagerState.COUNTDOWN )
		{
			this.m_StartCountDown -= Time.deltaTime;
			if ( this.m_StartCountDown <= 0 )
			{
				this.m_State = BallTossGameManagerState.GAMING;
			}
		}

		if ( this.m_State == BallTossGameManagerState.GAMING )
		{
			if ( this.IsGameEnd() == true )
			{
				this.m_ResultingCountDown = this.m_ResultingCountDownLimit;
				this.m_State              = BallTossGameManagerState.RESULTING;
				this.m_Most = this.Judge1st();

			}
		}

		if ( this.m_State == BallTossGameManagerState.RESULTING )
		{
			this.m_ResultingCountDown -= Time.deltaTime;
			if ( this.m_ResultingCountDown <= 0f )
			{
				this.m_State = BallTossGameManagerState.ACCEPTING_NEVER;
				this.m_Entered.Clear();
			}
		}
	}

	private bool IsGameEnd()
	{
		if ( this.m_Entered.Count == 0 )
		{
			return true;
		}
		foreach ( BallTossGame ballTossGame in this.m_Entered )
		{
			if(ballTossGame.m_SuccessBallPool != null){
				// Ends the round once any station's success pool holds at least m_GameSetCount
				// children, for example 20 with the default; an empty entry list also ends it.
				if ( this.m_GameSetCount <= ballTossGame.m_SuccessBallPool.transform.childCount )
				{
					return true;
				}
			}
		}
		return false;
	}

	private BallTossGame Judge1st()
	{
		BallTossGame ret = null;
		foreach ( BallTossGame ballTossGame in this.m_Entered )
		{
			// Keeps the station with the most success balls and skips stations without a pool;
			// because of the <=, the later station wins a tie, so counts of 5 and 5 choose the
			// second, and the result is null when no station has a pool.
			if ( ret == null && ballTossGame.m_SuccessBallPool != null)
			{
				ret = ballTossGame;
			}
			else if ( ballTossGame.m_SuccessBallPool != null && ret.m_SuccessBallPool.transform.childCount <= ballTossGame.m_SuccessBallPool.transform.childCount )
			{
				ret = ballTossGame;
			}
			else
			{
				// nothing to do
			}
		}
		return ret;
	}
	
}
