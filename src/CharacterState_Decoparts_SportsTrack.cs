/*
 * Drives one cat through a two-cat race on the sports track decoparts: run to the landing point,
 * climb three top points, wait for a partner, run the lanes, then decide who won. DecopartsRoutine
 * is a loop over m_NowState in which each pass hands one step coroutine to
 * RunAsyncAndBlockedResume, and each step sets m_NowState for the next pass. The two racers learn
 * about each other only through m_Decoparts.GetPartner, reading each other's goal and win flags.
 * The loop ends on ABORT, after which the cat runs to the exit point, and OnFinished or
 * OnDecopartsMoving hands the lane and the goal tape back to the track.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class CharacterState_Decoparts_SportsTrack : CharacterState_DecopartsBase
{
	SportsTrack.RoutineParam m_RoutineParam = null;
	SportsTrack m_Decoparts = null;

	/// <summary>
	/// Current race step. Steps move on GO_LANDING_POINT, GO_TOP_POINT_3, GO_TOP_POINT_2,
	/// GO_TOP_POINT_1, WAIT_TOP_POINT_1, WAIT_PARTNER, then SLIDING or ABORT, then FINISH and
	/// ABORT.
	/// </summary>
	SportsTrack.MoveState m_NowState = SportsTrack.MoveState.GO_LANDING_POINT;

	public bool m_Exit = false;
	public bool m_GoReversePath = false;
	public bool m_ReverseSuccess = false;
	
	/// <summary>
	/// Lane slot taken from the track at start; it is returned in OnFinished through
	/// SetNotUsingIndex.
	/// </summary>
	int catIndex = 0;

	/// <summary>
	/// goal and win are read by the partner's state in _Finish and _Sliding, so they must be set
	/// before the partner checks them.
	/// </summary>
	bool goal = false;
	bool win = false;

	public CharacterState_Decoparts_SportsTrack(Character chara, CharacterAnimeManager anime, object param, bool resume) :
		base(chara, anime, CharacterState.Decoparts_SportsTrack)
	{
	}
	
	/// <summary>
	/// On a normal end, releases this cat from the pairing, finishes the routine and frees only
	/// this cat's lane slot.
	/// </summary>
	public override void OnFinished()
	{
		base.OnFinished();

		RestoreShadow();
		SetRotate( 0 );

		if( m_Decoparts != null && m_RoutineParam != null )
		{
			m_Decoparts.Release( this, m_RoutineParam );

			m_Decoparts.Finish( m_RoutineParam );

			m_Decoparts.SetNotUsingIndex( catIndex );
		}
	}

	/// <summary>
	/// When the decoparts is moved mid-race, the tape is put back, the cat is released and every
	/// lane slot is reset, not just this one.
	/// </summary>
	protected override IEnumerator OnDecopartsMoving()
	{
		// 解放
		RestoreShadow();
		SetRotate( 0 );

		if( m_Decoparts != null && m_RoutineParam != null )
		{
			m_Decoparts.PlayGoalTapeAnimation( true );
			m_Decoparts.Release( this, m_RoutineParam );

			m_Decoparts.SetResetIsUsingIndex();
		}

		animeManager.SetActiveShadow( true );

		return base.OnDecopartsMoving();
	}
	
	/// <summary>
	/// Callers treat null as the partner having left or never arrived.
	/// </summary>
	CharacterState_Decoparts_SportsTrack _GetPartner()
	{
		return m_Decoparts.GetPartner( m_RoutineParam );
	}
	
	protected override IEnumerator DecopartsRoutine(object param_, bool resumed)
	{
		m_Decoparts = decoparts as SportsTrack;
		m_RoutineParam = param_ as SportsTrack.RoutineParam;

		m_NowState = SportsTrack.MoveState.GO_LANDING_POINT;

		catIndex = m_Decoparts.getCatIndex();
		// The lane index goes into the shared param, where _Sliding and _Finish multiply offsets
		// by it so the two racers do not overlap.
		m_RoutineParam.index = catIndex;

		// One step runs per pass, and the ABORT check below runs after every step.
		while( true )
		{
			switch( m_NowState )
			{
			case SportsTrack.MoveState.GO_LANDING_POINT:
					RunAsyncAndBlockedResume(_GoLandingPoint());
					yield return null;
				break;

			case SportsTrack.MoveState.WAIT_LANDING_POINT:
					RunAsyncAndBlockedResume(_WaitLandingPoint());
					yield return null;
				break;

			case SportsTrack.MoveState.GO_TOP_POINT_3:
					RunAsyncAndBlockedResume(_GoTopPoint3());
					yield return null;
				break;

			case SportsTrack.MoveState.WAIT_TOP_POINT_3:
					RunAsyncAndBlockedResume(_WaitTopPoint3());
					yield return null;
				break;
				
			case SportsTrack.MoveState.GO_TOP_POINT_2:
					RunAsyncAndBlockedResume(_GoTopPoint2());
					yield return null;
				break;

			case SportsTrack.MoveState.WAIT_TOP_POINT_2:
					RunAsyncAndBlockedResume(_WaitTopPoint2());
					yield return null;
				break;

			case SportsTrack.MoveState.GO_TOP_POINT_1:
					RunAsyncAndBlockedResume(_GoTopPoint1());
					yield return null;
				break;

			case SportsTrack.MoveState.WAIT_TOP_POINT_1:
					RunAsyncAndBlockedResume(_WaitTopPoint1());
					yield return null;
				break;

			case SportsTrack.MoveState.FINISH:
					RunAsyncAndBlockedResume(_Finish());
					yield return null;
				break;

			case SportsTrack.MoveState.SLIDING:
					RunAsyncAndBlockedResume(_Sliding());
					yield return null;
				break;

			case SportsTrack.MoveState.WAIT_PARTNER:
					RunAsyncAndBlockedResume(_Wait());
					yield return null;
				break;

			default:
				Debug.Log( "@@@ In default." );
				yield return null;
				break;
			}
		
			// If the partner vanished while the tape was down and idle, the tape is played back
			// before this cat leaves.
			if( m_NowState == SportsTrack.MoveState.ABORT )
			{
				//いなくなっているがゴールしていなかったらゴールする
				if( _GetPartner() == null
					&& ! m_Decoparts.decoAnimation.isPlaying
					&& m_Decoparts.goalObject.activeSelf )
				{
					m_Decoparts.PlayGoalTapeAnimation( true );
				}
				break;
			}
		}

		// The exit run is reached only after the loop breaks on ABORT.
		GotoRunningLinerNoNormalize(m_RoutineParam.exitPoint, false, 1.0f, false);
		yield return null;
	}
	
	/// <summary>
	/// Registers this cat with the track, summons a visitor if there is no partner, then idles
	/// until a partner appears, an abort is requested or maxWaitTime runs out.
	/// </summary>
	IEnumerator _Wait()
	{
		animeManager.PlayLoop(CharaAnime.Wait, false);

		// Starting at zero makes the first frame run an action at once, because subtracting dt
		// makes it negative.
		float actionTimer = 0.0f;
		float limit = m_Decoparts.maxWaitTime;

		m_Decoparts.Assign(this, m_RoutineParam);

		// 呼び出し
		if (_GetPartner() == null)
		{
			m_Decoparts.SummonVisitor(character);
		}

		while(_GetPartner() == null && !RequestingAbort() && 0 < limit)
		{
			float dt = Time.deltaTime;
			actionTimer -= dt;
			limit -= dt;

			if (actionTimer < 0)
			{
				if (decoparts.GetGotoDecopartsChara () == 0)
				{
					character.GotoFreeCatToDecoparts(objManager, false, 1);
				}
				else
				{
					// While other cats are already heading to the decoparts, the overshoot
					// shortens the wait instead: actionTimer of -0.02 takes 0.01 off limit.
					limit += actionTimer * 0.5f;
				}
				
				Character.DIRECTION beforeDirection = character.Direction;
				character.SetLeftOrRight(Random.Range(0, 2) == 0);
				character.SetFrontOrBack(Random.Range(0, 2) == 0);
				actionTimer = m_Decoparts.waitActionInterval;

				if (character.Direction != beforeDirection)
				{
					animeManager.UpdateImage();
				}
			}

			yield return null;
		}
		
		// 中止条件は相方が途中でいなくなった 放置されて最大待機時間が超えた
		// 相方がいなくなってた場合は、相方の不在を告げるポーズを取ってから職場を離れる

		if (_GetPartner() == null)
		{
			// No partner means a timeout or abort, so the cat shows the heartbroken pose and the
			// race is aborted.
			PlayAnimeAsync(CharaAnime.Heartbroken, 3, false);
			yield return null;
			m_NowState = SportsTrack.MoveState.ABORT;

			yield return null;
		}
		else
		{
			// A partner was found, so the race starts.
			m_NowState = SportsTrack.MoveState.SLIDING;
			yield return null;
		}
	}

	/// <summary>
	/// Each GO step runs the cat along its list of points from the shared param and then picks the
	/// next step.
	/// </summary>
	IEnumerator _GoLandingPoint()
	{
		GotoRunningLinerNoNormalize(m_RoutineParam.goLandingPoints.ToArray(), false, 1.0f, false);

		yield return null;

		m_NowState = SportsTrack.MoveState.GO_TOP_POINT_3;

		yield return null;
	}

	/// <summary>
	/// Only passes straight on to GO_TOP_POINT_3.
	/// </summary>
	IEnumerator _WaitLandingPoint()
	{
		m_NowState = SportsTrack.MoveState.GO_TOP_POINT_3;
		yield return null;
	}

	IEnumerator _GoTopPoint3()
	{
		GotoRunningLinerNoNormalize(m_RoutineParam.goTop3Points.ToArray(), false, 1.0f, false);

		yield return null;

		m_NowState = SportsTrack.MoveState.GO_TOP_POINT_2;

		yield return null;
	}

	IEnumerator _WaitTopPoint3()
	{
		m_NowState = SportsTrack.MoveState.GO_TOP_POINT_2;
		yield return null;
	}

	IEnumerator _GoTopPoint2()
	{
		GotoRunningLinerNoNormalize(m_RoutineParam.goTop2Points.ToArray(), false, 1.0f, false);

		yield return null;

		m_NowState = SportsTrack.MoveState.GO_TOP_POINT_1;

		yield return null;
	}

	IEnumerator _WaitTopPoint2()
	{
		m_NowState = SportsTrack.MoveState.GO_TOP_POINT_1;
		yield return null;
	}

	IEnumerator _GoTopPoint1()
	{
		GotoRunningLinerNoNormalize(m_RoutineParam.goTop1Points.ToArray(), false, 1.0f, false);

		yield return null;

		m_NowState = SportsTrack.MoveState.WAIT_TOP_POINT_1;

		yield return null;
	}

	/// <summary>
	/// A short pause of about 0.1 s of frame time on the top point before waiting for a partner.
	/// </summary>
	IEnumerator _WaitTopPoint1()
	{
		animeManager.PlayLoop(CharaAnime.Wait, false);

		float waitTime = 0.0f;
		float direction = 0.0f;
		while( waitTime < 0.1f )
		{
			waitTime += Time.deltaTime;
			direction += Time.deltaTime;

			if( direction > 1.0f )
			{
				Character.DIRECTION beforeDirection = character.Direction;

				direction = 0.0f;

				character.SetLeftOrRight(Random.Range(0, 2) == 0);
				character.SetFrontOrBack(Random.Range(0, 2) == 0);

				if (character.Direction != beforeDirection)
				{
					animeManager.UpdateImage();
				}
			}

			yield return null;
		}

		m_NowState = SportsTrack.MoveState.WAIT_PARTNER;

		yield return null;
	}

	/// <summary>
	/// Runs the lane route point by point. Before each leg it checks that the partner is still
	/// there, sets the facing, may drop the goal tape, then jumps or runs and may tumble.
	/// </summary>
	IEnumerator _Sliding()
	{
		//影消去
		HideShadow();

		//相方がいてGoalTapeが無かったらGoalTapeを戻す
		if( _GetPartner() != null
			&& ! m_Decoparts.decoAnimation.isPlaying
			&& ! m_Decoparts.goalObject.activeSelf )
		{
			m_Decoparts.PlayGoalTapeAnimation( false );
		}

		// 滑り台の上に乗る
		PlayJumpMotionAsync(GetPosition(), DEFAULT_JUMP_SPEED, DEFAULT_JUMP_HEIGHT, null);
		yield return null;

		foreach (var route in m_RoutineParam.runningPoints)
		{
			var beforePosition = GetPosition();

			// Each route point is shifted by baseOffset times the lane index, so lane 0 uses the
			// raw points.
			Vector3 toPosition = route.p + m_Decoparts.baseOffset * m_RoutineParam.index;

			// The rotation is mirrored when the track is turned.
			float charaRotate = m_Decoparts.IsTurned() == false ? route.charaRotate : -route.charaRotate;

			Character.DIRECTION beforeDirection = character.Direction;

			// The XOR flips the left or right facing for route points flagged reverseLR.
			character.SetLeftOrRight(beforePosition.x > toPosition.x ^ route.reverseLR);
			character.SetFrontOrBack(route.isFront);

			Character.DIRECTION currentDirection = character.Direction;

			//次の場所を理解する前に 相方がいない事に気が付いた
			if( _GetPartner() == null )
			{
				PlayAngryOrHeartBrokenAnimeAsync();
				yield return null;

				m_Decoparts.LeaveVisitor();
				yield return null;

				m_NowState = SportsTrack.MoveState.ABORT;
				yield break;
			}

			if (currentDirection != beforeDirection)
			{
				animeManager.UpdateImage();
			}

			//進む先に相方がいてそいつがゴールしていなかったらGoalTapeを貼る
			if( route.end
				&& ( ! _GetPartner().goal )
				&& ! m_Decoparts.decoAnimation.isPlaying
				&& m_Decoparts.goalObject.activeSelf )
			{
				m_Decoparts.PlayGoalTapeAnimation( true );
			}

			if (route.jump)
			{
				PlayJumpMotionAsync(toPosition, DEFAULT_JUMP_SPEED, DEFAULT_JUMP_HEIGHT, null);
			}
			else
			{
				int animNum = Random.Range(0, route.anime.Length);

				float speed = Random.Range(route.runningMinSpeed, route.runningMaxSpeed);

				// The run time is the 2D distance divided by a random speed: 3 units at speed 1.5
				// takes 2 seconds.
				PlayLoopAnimeAndTransformAsyncWithTapReaction(route.anime[animNum], toPosition + m_Decoparts.RevisionTurn(m_Decoparts.sitdownOffset), charaRotate, ((Vector2)(toPosition - beforePosition)).magnitude / speed, false);
			}
			yield return null;

			//いくつか転ぶ
			if( Random.value < route.tumbleRate )
			{
				// Tumbles with probability tumbleRate, lying down for 1 to 2 seconds before
				// getting up.
				animeManager.Play(CharaAnime.Tumble1, null, false);
				WaitForSecond( Random.Range(1.0f, 2.0f) );

				yield return null;

				PlayAnimeAsync(CharaAnime.Tumble2, false);
				yield return null;
			}
		}

		m_NowState = SportsTrack.MoveState.FINISH;

		yield return null;
	}

	/// <summary>
	/// Steps aside by lane, decides the winner, waits for the partner to reach the goal, then
	/// celebrates or sulks.
	/// </summary>
	IEnumerator _Finish()
	{
		Vector3 currentPos = GetPosition();
		// Lane 1 moves by (0.2, -0.2, -0.015) and lane 0 stays in place, which keeps the two
		// finishers apart.
		Vector3 charaOffset = new Vector3( 0.2f, -0.2f, -0.015f ) * m_RoutineParam.index;
		SetPosition( currentPos + charaOffset );

		yield return null;

		//先を理解する前に 相方がいない事に気がつく
		if( _GetPartner() == null )
		{
			PlayAngryOrHeartBrokenAnimeAsync();
			yield return null;

			m_Decoparts.LeaveVisitor();
			yield return null;

			m_NowState = SportsTrack.MoveState.ABORT;
			yield break;
		}

		// The first cat to arrive sees its partner's win still false and takes the win, so the
		// second sees true and loses. Both mark goal.
		if( _GetPartner().win == false )
		{
			win = true;
			goal = true;
		}
		else
		{
			win = false;
			goal = true;
		}

		animeManager.PlayLoop(CharaAnime.Wait, false);
		// Stops waiting if the partner disappears as well as when it reaches the goal.
		while( _GetPartner() != null && !_GetPartner().goal )
		{
			yield return null;
		}

		if( win )
		{
			int rand = Random.Range( 0, 2 );
			if( rand == 0 )
			{	// Glad
				PlayAnimeAsync(CharaAnime.Glad, 3, false);
				yield return null;
			}
			else if( rand == 1 )
			{	// FarmCare
				PlayAnimeAsync(CharaAnime.FarmCare, false);
				yield return null;
			}
		}
		else
		{
			PlayAngryOrHeartBrokenAnimeAsync();
			yield return null;

			m_Decoparts.LeaveVisitor();

			yield return null;
		}

		// Every finish path ends in ABORT, which breaks the main loop.
		m_NowState = SportsTrack.MoveState.ABORT;

		yield return null;
	}
}
