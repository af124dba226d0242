/*
 * Runs one player of a two-character rally at a Battledore decoration as a small state machine.
 * DecopartsRoutine repeatedly starts the coroutine for m_CurrentState, and _Wait, _Playing and
 * _Finish each set the next state themselves until one of them sets ABORT. The two players find
 * each other through m_Deco.GetEnemy(m_Param) and coordinate through each other's fields. The hit
 * callback sets the partner's playAnime to release its swing, and the end flag, set when one
 * player's rally loop stops, makes the partner's loop stop too. OnFinished and OnDecopartsMoving
 * both release the character from m_Deco, but only OnFinished also calls Finish.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using nyanya;

/// <summary>
/// バドミントン
/// </summary>
public class CharacterState_Decoparts_Battledore : CharacterState_DecopartsBase
{
	public CharacterState_Decoparts_Battledore(Character chara, CharacterAnimeManager anime, object param, bool resume)
		: base(chara, anime, CharacterState.Decoparts_Battledore) { }
	/// <summary>
	/// 終了処理
	/// </summary>
	public override void OnFinished()
	{
		base.OnFinished();

		RestoreShadow();

		if ( m_Deco != null && m_Param != null ) {
			m_Deco.Release( this, m_Param );
			m_Deco.Finish( m_Param );
		}
	}

	/// <summary>
	/// There is no yield here, so this cleanup runs as soon as the method is called, and the caller
	/// then iterates the base enumerator.
	/// </summary>
	protected override IEnumerator OnDecopartsMoving()
	{
		RestoreShadow();

		if ( m_Deco != null && m_Param != null ) {
			m_Deco.Release( this, m_Param );
		}

		return base.OnDecopartsMoving();
	}

	Battledore m_Deco;
	Battledore.RoutineParam m_Param;
	Battledore.BattledoreState m_CurrentState;

	Character.DIRECTION beforeDirection;

	/// <summary>
	/// Holds this swing's hit-or-miss roll; the hit callback reads it later, so it must be set
	/// before PlayAnimeAsync starts the swing.
	/// </summary>
	bool success;
	/// <summary>
	/// Set when this player's rally loop ends; the partner's _Playing loops read it through
	/// _GetEnemy() so that they stop as well.
	/// </summary>
	bool end;

	/// <summary>
	/// Go signal for a swing. It is set by the partner's _KickPartnerAnime, or by the isFirst
	/// player itself, and the front player clears it just before each swing.
	/// </summary>
	bool playAnime;

	CharacterState_Decoparts_Battledore _GetEnemy()
	{
		return m_Deco.GetEnemy(m_Param);
	}

	protected override IEnumerator DecopartsRoutine(object param_, bool resumed)
	{
		m_Deco				= (Battledore)decoparts;
		m_Param				= (Battledore.RoutineParam)param_;
		m_CurrentState		= Battledore.BattledoreState.WAIT;

		playing				= true;

		while(true)
		{
			switch(m_CurrentState)
			{
			case Battledore.BattledoreState.WAIT:
				RunAsyncAndBlockedResume( _Wait() );
				break;

			case Battledore.BattledoreState.NOT_EXIST_ENEMY:
				RunAsyncAndBlockedResume( _NotExistEnemy() );
				break;

			case Battledore.BattledoreState.PLAYING:
				RunAsyncAndBlockedResume( _Playing() );
				break;

			case Battledore.BattledoreState.FINISH:
				RunAsyncAndBlockedResume( _Finish() );
				break;

			// Any state without a case here becomes ABORT, which ends the loop at the check below.
			default:
				Debug.Log("BattledoreState is null");
				m_CurrentState = Battledore.BattledoreState.ABORT;
				break;
			}

			yield return null;

			// The loop ends only on ABORT; playing, set true before the loop, is cleared on the
			// way out.
			if (m_CurrentState == Battledore.BattledoreState.ABORT)
			{
				playing = false;
				break;
			}
		}

		yield return null;
	}

	/// <summary>
	/// 何もせずペアを待つ
	/// </summary>
	IEnumerator _Wait()
	{
		GotoRunningLiner( m_Deco.GetThrowPosition(m_Param) );

		yield return null;

		animeManager.PlayLoop( CharaAnime.Wait );

		// actionTimer starts at 0, so the first pass already fires an idle action; later ones come
		// every waitActionInterval seconds.
		float actionTimer = 0.0f;
		float limit = m_Deco.waitTimeLimit;

		// Registers with m_Deco before waiting; the loop then polls _GetEnemy() each frame for a
		// partner.
		m_Deco.Assign( this, m_Param );

		// Waiting stops on an abort request, when a partner appears, or when limit (taken from
		// waitTimeLimit) runs out.
		while(!RequestingAbort() && _GetEnemy() == null && limit > 0.0f)
		{
			float dt = Time.deltaTime;

			actionTimer -= dt;
			limit -= dt;

			if (actionTimer < 0.0f)
			{
				// The CatController call is made only when GetGotoDecopartsChara returns 0.
				// Otherwise the overshoot below zero in actionTimer is also taken off limit; for
				// example, an actionTimer of -0.02 costs 0.02 s extra.
				if ( decoparts.GetGotoDecopartsChara() == 0 )
					CatController.GotoFreeCatToDecoparts(objManager, false, 1);
				else
					limit += actionTimer * 1.0f;

				beforeDirection = character.Direction;

				character.SetLeftOrRight(UnityEngine.Random.Range(0, 2) == 0);
				character.SetFrontOrBack(UnityEngine.Random.Range(0, 2) == 0);

				actionTimer = m_Deco.waitActionInterval;

				// Redraw only when the random left/right and front/back picks actually changed the
				// facing.
				if (character.Direction != beforeDirection)
					animeManager.UpdateImage();
			}
			yield return null;
		}

		// With no partner after waiting, play the angry or heartbroken reaction and abort;
		// otherwise start the rally.
		if (_GetEnemy() == null)
		{
			PlayAngryOrHeartBrokenAnimeAsync();
			yield return null;

			m_CurrentState = Battledore.BattledoreState.ABORT;
		}
		else
			m_CurrentState = Battledore.BattledoreState.PLAYING;

		yield return null;
	}

	/// <summary>
	/// エネミーが存在しない
	/// </summary>
	IEnumerator _NotExistEnemy()
	{
		yield return null;
	}

	/// <summary>
	/// パートナーの打ち返しアニメ呼び出し
	/// </summary>
	private void _KickPartnerAnime()
	{
		CharacterState_Decoparts_Battledore enemy = _GetEnemy();
		if (enemy == null)
			return;
		enemy.playAnime = true;
	}

	IEnumerator _Playing()
	{
		float t		= 0.0f;
		float time	= m_Deco.playingTime;
		float startTime	= Time.time;

		// Only the isFirst player starts. The other one idles until the partner's hit callback
		// sets its playAnime, the partner disappears, or an abort is requested.
		if (!m_Param.isFirst)
		{
			animeManager.PlayLoop(CharaAnime.Wait);
			while(!playAnime && _GetEnemy() != null && !RequestingAbort())
				yield return null;
		}
		else
			playAnime = true;


		// t is measured from startTime and scaled by timeScale; for example, timeScale 2 with
		// playingTime 30 ends the rally after 15 real seconds. The check runs once per exchange,
		// so an exchange that has started is played out.
		while(!RequestingAbort() && t < time && _GetEnemy() != null && !_GetEnemy().end)
		{
			t = (Time.time - startTime) * m_Deco.timeScale;
			// The roll is made again for each exchange; a miss sends the ball to GetTargetPosition
			// instead of to the partner.
			success = UnityEngine.Random.value < m_Deco.succeedThrowRate;

			CharacterAnimeManager.CALLBACK_INFO[] callbacks =
			{
				new CharacterAnimeManager.CALLBACK_INFO(0, delegate {
					if (success)
					{
						GameObject ball = m_Deco.GenerateSuccessBall();

						if (ball != null)
						{
							// The ball starts at the character's hand: the character's offset from
							// the decoration, raised by handOffset.y and moved handOffset.x toward
							// the side it faces.
							ball.transform.localPosition  = character.transform.localPosition - decoparts.transform.localPosition;
							ball.transform.localPosition += m_Deco.handOffset.y * Vector3.up;

							if (Character.IsLeft(character.Direction))
								ball.transform.localPosition -= m_Deco.handOffset.x * Vector3.right;
							else
								ball.transform.localPosition += m_Deco.handOffset.x * Vector3.right;
							
							// The Bezier control point is the midpoint lifted by twice
							// maxBallHeight, giving an arc from this hand to the partner's
							// position plus ballOffset.
							Vector3 from	= ball.transform.localPosition,
									to		= _GetEnemy().GetPosition() - decoparts.transform.position + m_Deco.ballOffset,
									middle	= ((from + to) * 0.5f) + m_Deco.maxBallHeight * 2.0f;

							ball.GetComponent<SnowBall>().SetBezier( new Bezier2(from, middle, to) );

							// iTween drives a value from 0 to 1 over ballSpeed seconds and sends
							// OnUpdatePosition and then OnCompleteUpdatePosition to the ball.
							iTween.ValueTo(ball, iTween.Hash(
								"from"		, 0,
								"to"		, 1,
								"time"		, m_Deco.ballSpeed,
								"onupdate"	, "OnUpdatePosition",
								"oncomplete", "OnCompleteUpdatePosition"
							));
						}
					}
					else
					{
						GameObject ball = m_Deco.GenerateFailedBall();

						if (ball != null)
						{
							ball.transform.localPosition = character.transform.localPosition - decoparts.transform.localPosition;
							ball.transform.localPosition += m_Deco.handOffset.y * Vector3.up;

							if (Character.IsLeft(character.Direction))
								ball.transform.localPosition -= m_Deco.handOffset.x * Vector3.right;
							else
								ball.transform.localPosition += m_Deco.handOffset.x * Vector3.right;


							Vector3 from	= ball.transform.localPosition;
							Vector3 to		= m_Deco.GetTargetPosition(m_Param);
							Vector3 middle	= ((from + to) * 0.5f) + m_Deco.maxBallHeight * 2.0f;

							ball.GetComponent<SnowBall>().SetBezier( new Bezier2(from, middle, to) );

							iTween.ValueTo(ball, iTween.Hash(
								"from"		, 0,
								"to"		, 1,
								"time"		, m_Deco.ballSpeed,
								"onupdate"	, "OnUpdatePosition",
								"oncomplete", "OnCompleteUpdatePosition"
							));
						}
					}

					// Hit or miss, the partner is released to swing next.
					_KickPartnerAnime();
				})
			};

			// The front player waits for its go signal before each swing, while the back player
			// swings with the Kone animation without waiting.
			if (m_Param.isFront)
			{
				animeManager.PlayLoop(CharaAnime.Wait);

				while(!playAnime && !RequestingAbort() && _GetEnemy() != null && !_GetEnemy().end)
					yield return null;

				playAnime = false;

				character.SetFront();
				SetLookDirection(decoparts.transform.localPosition);
				PlayAnimeAsync(CharaAnime.Battledore, callbacks);
			}
			else
			{
				character.SetBack();
				SetLookDirection(decoparts.transform.localPosition);
				PlayAnimeAsync(CharaAnime.Kone, callbacks);
			}

			yield return null;

			PlayLoop(CharaAnime.Wait);

			//少し待つ
			float	now	=   0.0f,
					limit = UnityEngine.Random.Range(0.0f, 1.0f);
			// Pause for a random 0 to 1 second before reacting.
			while(now < limit)
			{
				now += Time.deltaTime;
				yield return null;
			}

			// ShortAngry can play only after a miss, with probability failedAngryRate.
			if (success && UnityEngine.Random.value < m_Deco.succeedGladRate)
			{}
			else if (!success && UnityEngine.Random.value < m_Deco.failedAngryRate)
			{
				PlayAnimeAsync(CharaAnime.ShortAngry);
				yield return null;
			}

			//元の位置に戻る
			GotoRunningLiner( m_Deco.GetThrowPosition(m_Param) );
			yield return null;

			PlayLoop(CharaAnime.Wait);
			SetLookDirection(decoparts.transform.localPosition);
			character.SetFront();
			yield return null;
		}

		// end is set before FINISH so that the partner's loop also stops at its next check.
		end = true;
		m_CurrentState = Battledore.BattledoreState.FINISH;

		yield return null;
	}

	IEnumerator _Finish()
	{
		// Celebrate, then run to exitPoint and set ABORT, which ends DecopartsRoutine.
		PlayAnimeAsync( CharaAnime.GladMute, 4 );
		yield return null;

		SetLookDirection( m_Param.exitPoint );
		GotoRunningLinerNoNormalize( m_Param.exitPoint, false, 1.0f );
		yield return null;

		m_CurrentState = Battledore.BattledoreState.ABORT;
		yield return null;
	}
}
