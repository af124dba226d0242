/*
 * Runs one side of a two-character snowball fight at a deco part as a state machine. WAIT
 * registers with the part and waits for an opponent, PLAYING trades throws until time runs out or
 * either side stops, FINISH celebrates and walks to the exit, and ABORT ends the routine. Each
 * state coroutine sets m_CurrentState for the next pass of DecopartsRoutine's loop. The two sides
 * find each other through m_Deco.GetEnemy, and each reads the opponent instance's private success
 * and end fields, which C# allows within the same class.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class CharacterState_Decoparts_SnowBallFight : CharacterState_DecopartsBase
{

	private SnowBallFight m_Deco;
	private SnowBallFight.RoutineParam m_Param;
	private SnowBallFight.SnowBallFightState m_CurrentState;

	private Character.DIRECTION beforeDirection;

	/// <summary>
	/// Records whether the current throw hits. It is set before each throw animation, then read by
	/// the ball callback and by the opponent to choose its Surprise reaction.
	/// </summary>
	private bool success = false;
	/// <summary>
	/// Set when this side leaves PLAYING. The opponent's loop checks it, so both sides stop
	/// together.
	/// </summary>
	private bool end = false;
	
	public CharacterState_Decoparts_SnowBallFight(Character chara, CharacterAnimeManager anime, object param, bool resume) : base(chara, anime, CharacterState.Decoparts_SnowBallFight)
	{
	}
	
	public override void OnFinished()
	{
		base.OnFinished();		
		
		RestoreShadow();
		
		// Calls Release and then Finish on the part, but only if the routine got as far as storing
		// both the part and the param.
		if (m_Deco != null && m_Param != null) {
			m_Deco.Release(this, m_Param);
			m_Deco.Finish(m_Param);
		}
	}
	
	protected override IEnumerator OnDecopartsMoving()
	{
		RestoreShadow();
		
		// When the part moves, only Release is called, not Finish.
		if (m_Deco != null && m_Param != null) {
			m_Deco.Release(this, m_Param);
		}

		return base.OnDecopartsMoving();
	}

	private CharacterState_Decoparts_SnowBallFight _GetEnemy()
	{
		return m_Deco.GetEnemy(m_Param);
	}

	protected override IEnumerator DecopartsRoutine(object param_, bool resumed)
	{
		m_Deco = (SnowBallFight)decoparts;
		m_Param = (SnowBallFight.RoutineParam)param_;
		m_CurrentState = SnowBallFight.SnowBallFightState.WAIT;
			
		playing = true;

		while (true)
		{
			switch (m_CurrentState)
			{
                case SnowBallFight.SnowBallFightState.WAIT:
                    RunAsyncAndBlockedResume(_Wait());
                    yield return null;
                    break;
                case SnowBallFight.SnowBallFightState.NOT_EXIST_ENEMY:
                    RunAsyncAndBlockedResume(_NotExistEnemy());
                    yield return null;
                    break;
                case SnowBallFight.SnowBallFightState.PLAYING:
                    RunAsyncAndBlockedResume(_Playing());
                    yield return null;
                    break;
                case SnowBallFight.SnowBallFightState.FINISH:
                    RunAsyncAndBlockedResume(_Finish());	
                    yield return null;
                    break;
                // An unexpected state is logged and turned into ABORT.
                default:
                    Debug.Log("SnowBallFightState is null");
                    m_CurrentState = SnowBallFight.SnowBallFightState.ABORT;	
                    yield return null;
                    break;
			}
			
			// ABORT is checked only after a state coroutine has been handed off and one frame
			// yielded.
			if (m_CurrentState == SnowBallFight.SnowBallFightState.ABORT)
			{
				playing = false;
				break;
			}
		}	
		
		yield return null;
	}

	private IEnumerator _Wait()
	{
		animeManager.PlayLoop(CharaAnime.Wait);
		
		float actionTimer = 0.0f;
		float limit = m_Deco.waitTimeLimit;
		
		// Registers this state with the part under m_Param before polling GetEnemy.
		m_Deco.Assign(this, m_Param);
		
		// actionTimer starts at 0, so an action runs on the very first frame. The wait ends on an
		// abort request, when an opponent appears, or when limit drops to 0 from waitTimeLimit.
		while (!RequestingAbort() && _GetEnemy() == null && limit > 0.0f)
		{
			float dt = Time.deltaTime;
			actionTimer -= dt;
			limit -= dt;
			if (actionTimer < 0.0f)
			{
				// When no character is heading to the part, one free cat is sent to it. Otherwise
				// the negative overshoot of actionTimer is added to limit, so an actionTimer of
				// -0.02 takes another 0.02 s off the wait.
				if (decoparts.GetGotoDecopartsChara() == 0)
				{
					CatController.GotoFreeCatToDecoparts(objManager, false, 1);
				}
				else
				{
					limit += actionTimer * 1.0f;
				}

				beforeDirection = character.Direction;
				// A random facing is picked on each action, and the image is redrawn only when the
				// direction actually changed.
				character.SetLeftOrRight(Random.Range(0, 2) == 0);
				character.SetFrontOrBack(Random.Range(0, 2) == 0);
				
				actionTimer = m_Deco.waitActionInterval;		
				
				if (character.Direction != beforeDirection)
				{
					animeManager.UpdateImage();
				}
			}
			
			yield return null;
		}

		// With no opponent, the character shows anger or heartbreak and the fight aborts.
		// Otherwise play begins.
		if (_GetEnemy() == null)
		{
			PlayAngryOrHeartBrokenAnimeAsync();
			yield return null;
			
			m_CurrentState = SnowBallFight.SnowBallFightState.ABORT;
			yield return null;
		}
		else
		{
			m_CurrentState = SnowBallFight.SnowBallFightState.PLAYING;	
			yield return null;
		}
	}
	
	private IEnumerator _NotExistEnemy()
	{
		yield return null;
	}
	
	private IEnumerator _Playing()
	{
		float t = 0f;
		float time = m_Deco.playingTime;
		// Elapsed time is scaled by timeScale, so with timeScale 2 a playingTime of 10 ends after
		// 5 real seconds.
		float startTime = Time.time;
		
		// Besides its own timer, the loop stops when the opponent is gone or has set its end flag.
		while (!RequestingAbort() && t < time && _GetEnemy() != null && !_GetEnemy().end)
		{
			t = (Time.time - startTime) * m_Deco.timeScale;
			
			success = Random.value < m_Deco.succeedThrowRate;

			// The callback registered with 0 spawns the ball during the throw animation. A hit is
			// aimed at the opponent's position, and a miss at the part's target position for
			// m_Param.
			CharacterAnimeManager.CALLBACK_INFO[] callbacks = new CharacterAnimeManager.CALLBACK_INFO[]{
				new CharacterAnimeManager.CALLBACK_INFO(0, delegate(){
					if (success)
					{
						GameObject ball = m_Deco.GenerateSuccessBall();
						if (ball != null)
						{
							// handOffset指定の手の位置にする
							ball.transform.localPosition = character.transform.localPosition - decoparts.transform.localPosition;
							// The ball starts at the hand: handOffset.y up, and handOffset.x
							// toward the side the character faces.
							ball.transform.localPosition += m_Deco.handOffset.y * Vector3.up;
							if (Character.IsLeft(character.Direction))
							{
								ball.transform.localPosition -= m_Deco.handOffset.x * Vector3.right;
							}
							else
							{
								ball.transform.localPosition += m_Deco.handOffset.x * Vector3.right;
							}

							// 開始地点
							Vector3 startPoint = ball.transform.localPosition;
							
							// 終了地点
							Vector3 endPoint = _GetEnemy().GetPosition() - decoparts.transform.position;
							
							// 中間地点
							Vector3 middlePoint = (startPoint + endPoint) * 0.5f + m_Deco.maxBallHeight * 2f;
							
							// 初期設定
							ball.GetComponent<SnowBall>().SetBezier(new Bezier2(startPoint, middlePoint, endPoint));
							// iTween drives a value from 0 to 1 over ballSpeed seconds, sending it
							// to the ball's OnUpdatePosition and calling OnCompleteUpdatePosition
							// at the end.
							iTween.ValueTo(
								ball,
								iTween.Hash(
									"from", 0,
									"to", 1,
									"time", m_Deco.ballSpeed,
									"onupdate", "OnUpdatePosition",
									"oncomplete", "OnCompleteUpdatePosition"));
						}
					}
					else
					{
						GameObject ball = m_Deco.GenerateFailedBall();
						if (ball != null)
						{
							// handOffset指定の手の位置にする
							ball.transform.localPosition = character.transform.localPosition - decoparts.transform.localPosition;
							ball.transform.localPosition += m_Deco.handOffset.y * Vector3.up;
							if (Character.IsLeft(character.Direction))
							{
								ball.transform.localPosition -= m_Deco.handOffset.x * Vector3.right;
							}
							else
							{
								ball.transform.localPosition += m_Deco.handOffset.x * Vector3.right;
							}

							// 開始地点
							Vector3 startPoint = ball.transform.localPosition;
							
							// 終了地点
							Vector3 endPoint = m_Deco.GetTargetPosition(m_Param);
							
							// 中間地点
							Vector3 middlePoint = (startPoint + endPoint) * 0.5f + m_Deco.maxBallHeight * 2f;									

							// 初期設定
							ball.GetComponent<SnowBall>().SetBezier(new Bezier2(startPoint, middlePoint, endPoint));
							iTween.ValueTo(
								ball,
								iTween.Hash(
									"from", 0,
									"to", 1,
									"time", m_Deco.ballSpeed,
									"onupdate", "OnUpdatePosition",
									"oncomplete", "OnCompleteUpdatePosition"));
						}
					}
				})
			};			
			
			// isFront picks both the facing and the throw animation: the front side uses Tamaire
			// and the back side uses Kone.
			if (m_Param.isFront)
			{
				character.SetFront();

				SetLookDirection(decoparts.transform.localPosition);
	
				PlayAnimeAsync(CharaAnime.Tamaire, callbacks);
				yield return null;
			}
			else
			{
				character.SetBack();

				SetLookDirection(decoparts.transform.localPosition);
				
				PlayAnimeAsync(CharaAnime.Kone, callbacks);
				yield return null;
			}
			
			PlayLoop(CharaAnime.Wait);
			
			float now = 0f;
			// Adds a random pause of 0 to 1 s before reacting.
			float limit = Random.Range(0f, 1f);
			
			while (now < limit)
			{
				now += Time.deltaTime;
				
				yield return null;
			}
			
			// Surprise reacts to the opponent's last throw hitting. Glad and ShortAngry then react
			// to this side's own throw, with chances succeedGladRate and failedAngryRate.
			if (_GetEnemy() != null && _GetEnemy().success)
			{
				PlayAnimeAsync(CharaAnime.Surprise);
				yield return null;
			}
			
			if (success)
			{
				if (Random.value < m_Deco.succeedGladRate)
				{
					PlayAnimeAsync(CharaAnime.Glad);
					yield return null;
				}
			}
			else
			{
				if (Random.value < m_Deco.failedAngryRate)
				{
					PlayAnimeAsync(CharaAnime.ShortAngry);
					yield return null;
				}
			}
	
			// Runs back to the throw position for m_Param and faces front before the next round.
			GotoRunningLiner(m_Deco.GetThrowPosition(m_Param), false, true);
			yield return null;
			
			PlayLoop(CharaAnime.Wait);
			SetLookDirection(decoparts.transform.localPosition);
			character.SetFront();

			yield return null;
		}

		// end must be set before leaving so that the opponent's PLAYING loop stops as well.
		end = true;
		m_CurrentState = SnowBallFight.SnowBallFightState.FINISH;					
		yield return null;
	}
	
	private IEnumerator _Finish()
	{
		PlayAnimeAsync(CharaAnime.GladMute, 4);

		yield return null;

		// After the celebration the character walks to the exit point given in the param.
		SetLookDirection(m_Param.exitPoint);
		GotoRunningLinerNoNormalize(m_Param.exitPoint);

		yield return null;
		
		// ABORT makes DecopartsRoutine clear playing and leave its loop.
		m_CurrentState = SnowBallFight.SnowBallFightState.ABORT;		
		yield return null;
	}	
}
