/*
 * Moves a character along the route list of this Halloween house prop; each point selects walking,
 * running, jumping, waiting, sitting, sleeping or a gimmick action. DecopartsRoutine runs the
 * forward routes through _GoRoutes, pauses on top, and runs the exit routes in reverse mode when
 * goReversePath was set. The character then either switches to the GotoDecoparts state or, when an
 * end point set exit, walks to the entry point. A sit or sleep step turns the route back, because
 * it marks its own route as a reverse point.
 */
using UnityEngine;
using System.Collections;



public class CharacterState_Decoparts_Halloween15House3 : CharacterState_DecopartsBase
{
	private Halloween15House3.RoutineParam m_Param				= null;
	private Halloween15House3 m_Decoparts						= null;
	private Halloween15House3.ActionType beforeActionType;
	
	/// <summary>
	/// Set when a route marked end is reached; it chooses between walking out to entryPoint and the
	/// GotoDecoparts state change.
	/// </summary>
	public bool exit											= false;
	public bool goReversePath									= false;		//! 降りるポイント
	
	public CharacterState_Decoparts_Halloween15House3(Character chara, CharacterAnimeManager anime, object param, bool resume) : base(chara, anime, CharacterState.Decoparts_Halloween15House3) {}		
	
	/// <summary>
	/// Returns the use flag to the prop once DecopartsRoutine has stored the parameter.
	/// </summary>
	public override void OnFinished()
	{
		base.OnFinished();
		
		if (decoparts != null && m_Param != null) 
			(decoparts as Halloween15House3).Finish(m_Param.useFlag);
	}

	/// <summary>
	/// When the prop is moved, this clears playing, restores the shadow and stops all of the prop's
	/// gimmicks.
	/// </summary>
	protected override IEnumerator OnDecopartsMoving()
	{
		RunAsyncAndBlockedResume(base.OnDecopartsMoving());
		playing = false;
		RestoreShadow();
		
		if (m_Decoparts != null && m_Param != null)
			m_Decoparts.StopAllGimik();
		yield return null;
	}
	
	protected override IEnumerator DecopartsRoutine(object param_, bool resumed)
	{
		// パラメータ解析
		m_Decoparts	= decoparts as Halloween15House3;
		m_Param		= param_ as Halloween15House3.RoutineParam;
		
		playing		= true;
		
		//! ルートに沿って移動
		RunAsyncAndBlockedResume(_GoRoutes(m_Param.routes));
		yield return null;
		
		//! 待ち状態
		animeManager.PlayLoop(CharaAnime.Wait, false);
		yield return new WaitForSeconds(m_Decoparts.waitTimeOnTop);
		
		yield return null;
		
		// If an abort was requested, nothing after the wait on top runs.
		if (!RequestingAbort())
		{
			// 降りるポイントがある場合は降りるポイントから降りる
			if (goReversePath)
			{
				goReversePath = false;
				RunAsyncAndBlockedResume(_GoRoutes(m_Param.exit, true));
				yield return null;
			}
			
			// そのままExitポイントがある場合は降りていく
			if (!exit)
			{
				character.ChangeState(CharacterState.GotoDecoparts, new CharacterState_GotoDecoparts.TargetParam(objManager), false);
				yield return null;
				Exit();
				yield return null;
			}
			
			switch (Random.Range(0, 3))
			{
				case 0:
				{
					PlayAnimeAsync(CharaAnime.Glad);
					yield return null;
				} break;
				case 1:
				{
					PlayAnimeAsync(CharaAnime.FarmCare);
					yield return null;
				} break;
				case 2:
				{
					PlayAnimeAsync(CharaAnime.Surprise);
					yield return null;
				} break;
			}
			
			//! 入場ポイントがある場合は入場ポイントからいなくなる。
			if (exit)
			{
				// 相手にこちらを向かせる
				SetLookDirection(m_Param.entryPoint);
				
				GotoWalkLinerNoNormalize(m_Param.entryPoint);
				yield return null;
			}
		}
	}
	
	/// <summary>
	/// Steps through routes in order, and each target is the route point plus the prop's
	/// baseOffset. The reverse flag goes to gimmick events and switches the prop's lighting off on
	/// ACTION steps.
	/// </summary>
	private IEnumerator _GoRoutes(Halloween15House3.Route[] routes, bool reverse = false)
	{
		for (int i = 0; i < routes.Length; i++)
		{
			// 現在位置 - 移動目標点
			var route					= routes[i];
			var fromPosition			= GetPosition();
			var toPosition				= route.p + m_Decoparts.baseOffset;
			
			// 移動タイプの設定
			var animeType				= CharaAnime.Walk;
			
			// 向きベクトルの設定
			character.Direction			= _GetDirection(fromPosition, toPosition);
			
			// 移動方法の設定
			var moveType				= route.actionType;
			// On the forward pass, ACTION steps ignore the direction of travel and follow the
			// prop's turn state: back-right when turned, otherwise back-left with FRONT.
			if (moveType == Halloween15House3.ActionType.ACTION && !reverse)
			{
				// 行動の時は回転している状態に合わせる
				character.Direction = (m_Decoparts.IsTurned()) ? Character.DIRECTION.BACK_RIGHT : (Character.DIRECTION.BACK_LEFT | Character.DIRECTION.FRONT);
			}
			

			switch (moveType)
			{
				// 歩く
				case Halloween15House3.ActionType.WALK:
				{
					// 歩くモーション
					animeManager.PlayLoop(animeType, false);
					
					GotoWalkLinerNoNormalize(toPosition);
					yield return null;
				} break;
				
				//! はしる
				case Halloween15House3.ActionType.RUN:
				{
					// 走るモーション
					animeType				= CharaAnime.Run;
					animeManager.PlayLoop(animeType, false);
					
					// 走る
					GotoRunningLiner(toPosition, false);
					yield return null;
				} break;
				
				//! ジャンプ
				case Halloween15House3.ActionType.JUMP:
				{
					// 調整
					var jOffset			= (beforeActionType == Halloween15House3.ActionType.WALK) ? Vector3.zero : m_Decoparts.RevisionTurn(m_Decoparts.jumpOffset);
					// The jump offset, passed through the prop's RevisionTurn, is added only when
					// the previous step was not a walk.
					PlayJumpMotionAsync(toPosition + jOffset, m_Decoparts.jumpSpeed);
					yield return null;
				} break;

				//! 行動
				case Halloween15House3.ActionType.ACTION:
				{
					// Wait
					animeManager.PlayLoop(CharaAnime.Wait, false);
					
					// Counts route.waitTime in frame time, fires the gimmick event, then holds for
					// twice waitTimeOnTop.
					float wait_time			= 0;
					while (wait_time < route.waitTime) 
					{
						wait_time			+= Time.deltaTime;
						yield return null;
					}
					
					// 演出のライトを消す
					if (reverse) m_Decoparts.Lighting = !reverse;
					
					// ギミックのイベントを呼び出す
					m_Decoparts.GimikEventCall(route.gimikType, route.waitTime, reverse);
					
					yield return new WaitForSeconds(m_Decoparts.waitTimeOnTop * 2f);
				} break;
				
				case Halloween15House3.ActionType.WAIT:
				{
					// Wait
					animeManager.PlayLoop(CharaAnime.Wait, false);
					WaitForSecondWithRequestingAbort(Random.Range(m_Decoparts.minPlayTime, m_Decoparts.maxPlayTime));
					yield return null;
					yield return null;
				} break;
				
				//! 寝る
				case Halloween15House3.ActionType.SLEEP:
				// Sleep and sit share the slide to the target; they differ only in their start and
				// loop clips, and SIT also plays Situp after the wait.
				case Halloween15House3.ActionType.SIT:
				{
					// 向きの設定
					var direction		= Character.DIRECTION.BACK_LEFT;
					// Back-right toward larger x, and FRONT unless the target is more than 0.3
					// above the start; for example, from y 1.0 to y 0.5, 1.0 < 0.8 is false, so
					// FRONT is added.
					if (fromPosition.x < toPosition.x) direction 				= Character.DIRECTION.BACK_RIGHT;
					if (!(fromPosition.y < toPosition.y + 0.3f)) direction 	|= Character.DIRECTION.FRONT;
					character.Direction	= direction;
					
					// Motion
					animeManager.Play((moveType == Halloween15House3.ActionType.SLEEP) ? CharaAnime.SleepBegin : CharaAnime.SitDown, null, false);
					
					// 指定位置まで移動させる
					float t				= 0;
					// With actionTime 0 the slide loop is skipped and the SetPosition after the
					// loop clip places the character.
					float time			= route.actionTime;
					while (t < time) 
					{
						t				+= Time.deltaTime;
						SetPosition(Vector3.Lerp(fromPosition, toPosition, t / time));
						yield return null;
					}
					
					// Wait
					animeManager.PlayLoop((moveType == Halloween15House3.ActionType.SLEEP) ? CharaAnime.Sleeping : CharaAnime.Sitting, false);
					yield return null;
					SetPosition(toPosition);
					WaitForSecondWithRequestingAbort(Random.Range(m_Decoparts.minPlayTime, m_Decoparts.maxPlayTime));
					yield return null;
					yield return null;

					// 立つときは立つモーションを入れる
					if (moveType == Halloween15House3.ActionType.SIT)
					{
						animeManager.Play(CharaAnime.Situp, null, false);
						yield return null;
					}
						
					// ここで折り返すようにする
					route.reversePoint = true;
				} break;
			}
			
			// 逆戻り開始地点か
			if (route.reversePoint)
			{
				// Every sit or sleep step arrives here with reversePoint set, so it ends the
				// forward pass with goReversePath set.
				goReversePath		= true;
				yield break;
			}
			
			// エンド地点か？
			if (route.end)
			{
				exit				= true;
				break;
			}
			
			// Kept across steps and across calls; only reached when the step neither reversed nor
			// ended.
			beforeActionType		= moveType;
		}
	}
	
	//! 向きの取得
	private Character.DIRECTION _GetDirection(Vector3 from, Vector3 to)
	{
		// For example, from (0,1) to (2,0.8): x grows, which gives BACK_LEFT, and 1 < 1.1 adds
		// FRONT.
		var direction = Character.DIRECTION.BACK_RIGHT;
		if (from.x < to.x) direction 				= Character.DIRECTION.BACK_LEFT;
		if (from.y < to.y + 0.3f)direction 	|= Character.DIRECTION.FRONT;
		return direction;
	}

}
