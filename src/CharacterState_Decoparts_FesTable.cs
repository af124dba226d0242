/*
 * Runs a character through a festival table deco. The character runs to the entry point, waits,
 * and goes through an optional second middle point to the middle point. It then either slides to
 * the sleep point and sleeps, or slides to the action point and sits at the table. Either way it
 * loops the anime for a random time or until aborted, then jumps to the exit point, walks back to
 * the entry point and plays a random reaction. The routine parameter is kept so OnFinished can
 * pass its useFlag and index to the table's Finish.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using ExtentionMethods;

public class CharacterState_Decoparts_FesTable : CharacterState_DecopartsBase {

	private object m_Param;

	public CharacterState_Decoparts_FesTable( Character chara, CharacterAnimeManager anime, object param, bool resume ) : base( chara, anime, CharacterState.Decoparts_FesTable )
	{}

	public override void OnFinished()
	{
		base.OnFinished();
		// Finish runs only when the routine received a FesTable.RoutineParam.
		if( decoparts != null && m_Param is FesTable.RoutineParam )
		{
			FesTable.RoutineParam param = (FesTable.RoutineParam)m_Param;
			if( param != null )
			{
				((FesTable)decoparts).Finish( param.useFlag, param.index );
			}
		}
	}

	protected override IEnumerator OnDecopartsMoving()
	{
		if( decoparts != null )
		{
			// Resets scale, rotation and routes before the base moving routine runs.
			decoparts.transform.localScale = Vector3.one;
			decoparts.transform.localRotation = Quaternion.Euler( Vector3.zero );
			((FesTable)decoparts).ResetRoutes();
		}
		RunAsyncAndBlockedResume( base.OnDecopartsMoving() );
		yield return null;
	}

	protected override IEnumerator DecopartsRoutine( object param_, bool resumed )
	{
		// Stored before the type check so OnFinished can inspect whatever was passed.
		m_Param = param_;
		if( m_Param is FesTable.RoutineParam )
		{
			FesTable.RoutineParam param = (FesTable.RoutineParam)m_Param;
			FesTable table = (FesTable)decoparts;
			Vector3 entryPoint = decoparts.transform.localPosition + param.entryPoint;
			Vector3 middlePoint = decoparts.transform.localPosition + param.middlePoint;
			Vector3 actionPoint = decoparts.transform.localPosition + param.actionPoint;
			Vector3 sleepPoint = decoparts.transform.localPosition + param.sleepPoint;
			Vector3 exitPoint = decoparts.transform.localPosition + param.exitPoint;
			// Each point is the table's local position plus the param's offset; the sleep or sit
			// time is drawn once from the table's range.
			float totalTime = UnityEngine.Random.Range( table.minActionTime, table.maxActionTime );

			GotoRunningLiner( entryPoint );
			animeManager.PlayLoop( CharaAnime.Wait );
			yield return new WaitForSeconds( table.waitTimeOnTop* 2f );

			// A zero vector means no second middle point.
			if( param.middlePointTwo != Vector3.zero )
			{
				Vector3 middle2 = decoparts.transform.localPosition + param.middlePointTwo;
				GotoRunningLiner( middle2 );
				yield return null;
			}

			GotoRunningLiner( middlePoint );
			SetLookDirection( middlePoint );

			yield return null;
			
			if( param.type == FesTable.ActionType.SLEEP )
			{
				animeManager.Play( CharaAnime.SleepBegin );
				character.Direction = table.IsTurned() ? Character.DIRECTION.LOOK_FRONT_RIGHT : Character.DIRECTION.LOOK_FRONT_LEFT;
				// Slides over actionTime seconds; Vector3.Lerp clamps t / time to 1, so the last
				// frame lands exactly. An actionTime of 0 skips the slide.
				for( float t = 0f, time = param.actionTime; t < time; )
				{
					t += Time.deltaTime;
					SetPosition( Vector3.Lerp( middlePoint, sleepPoint, t / time ) );
					yield return null;
				}
				
				animeManager.PlayLoop( CharaAnime.Sleeping );
				// Holds for totalTime seconds unless an abort is requested first.
				WaitForSecondWithRequestingAbort( totalTime );
				yield return null;

				animeManager.Play( CharaAnime.SleepEnd );
				for( float t = 0f, time = param.actionTime; t < time; )
				{
					t += Time.deltaTime;
					SetPosition( Vector3.Lerp( GetPosition(), sleepPoint, t / time ) );
					yield return null;
				}
				yield return null;
			}
			else
			{
				if( !table.IsTurned() )
				{
					// Flipping RIGHT picks a back-facing direction; turning the table swaps right
					// for left.
					character.Direction = param.flipping == FesTable.Flipping.RIGHT ? 
						Character.DIRECTION.LOOK_BACK_RIGHT :
						Character.DIRECTION.LOOK_FRONT_RIGHT;
				}
				else
				{
					character.Direction = param.flipping == FesTable.Flipping.RIGHT ? 
						Character.DIRECTION.LOOK_BACK_LEFT :
						Character.DIRECTION.LOOK_FRONT_LEFT;
				}
				animeManager.Play( CharaAnime.Sitdown );
				for( float t = 0f, time = param.actionTime; t < time; )
				{
					t += Time.deltaTime;
					SetPosition( Vector3.Lerp( middlePoint, actionPoint, t / time ) );
					yield return null;
				}
				
				animeManager.PlayLoop( param.flipping == FesTable.Flipping.RIGHT ? CharaAnime.TableRight2 : CharaAnime.TableLeft2 );

				WaitForSecondWithRequestingAbort( totalTime );
				yield return null;

				animeManager.Play( CharaAnime.Situp );
				for( float t = 0f, time = param.actionTime; t < time; )
				{
					t += Time.deltaTime;
					SetPosition( Vector3.Lerp( GetPosition(), actionPoint, t / time ) );
					yield return null;
				}
				yield return null;
			}
			// Clearing playing before leaving the seat.
			playing = false;
			SetLookDirection( exitPoint );
			PlayJumpMotionAsync( exitPoint );
			yield return null;
			SetLookDirection( entryPoint );
			base.GotoWalkLiner( entryPoint );
			yield return null;
			
			RunAsyncAndBlockedResume( _RandomAnimation() );
			yield return null;
		}
		
		yield return null;
	}
	
	IEnumerator _RandomAnimation()
	{
		// Range excludes 4, so case 3 plays nothing: one roll in four shows no reaction.
		switch( UnityEngine.Random.Range( 0, 4 ) )
		{
		case 0:
			PlayAnimeAsync( CharaAnime.Glad );
			yield return null;
			break;
		case 1:
			PlayAnimeAsync( CharaAnime.FarmCare );
			yield return null;
			break;
		case 2:
			PlayAnimeAsync( CharaAnime.Tumble );
			yield return null;
			PlayAnimeAsync( CharaAnime.Surprise );
			yield return null;
			break;
		}
		yield return null;
	}
}
