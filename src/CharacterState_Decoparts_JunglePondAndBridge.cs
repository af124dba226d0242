/*
 * Runs a character through one pond-and-bridge action chosen by the routine parameter's action
 * type: crossing the bridge, hopping across the pond past two alligators, or walking to a spot to
 * look for a while. DecopartsRoutine stores the routine parameter, its route parameter and the
 * JunglePondAndBridge component in fields, runs the character to the entry point, then hands off
 * to the matching routine. Route points go through TransformPoint before use, and whether the
 * decoration is turned swaps the facings chosen along the way. OnFinished releases the decoration
 * with the flag, character and index from the stored parameter.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class CharacterState_Decoparts_JunglePondAndBridge : CharacterState_DecopartsBase
{ 
	

	JunglePondAndBridge m_Decoparts;
	JunglePondAndBridge.RoutineParam routineParam;
	JunglePondAndBridge.RouteParam routeParam;

	public CharacterState_Decoparts_JunglePondAndBridge( Character chara, CharacterAnimeManager anime, object param, bool resume )
		:base( chara, anime, CharacterState.Decoparts_JunglePondAndBridge )
	{

	}
	
	//routineが終わったとき、遷移したとき
	public override void OnFinished()
	{
		RestoreShadow();

		// routineParam is only set once DecopartsRoutine has started, so this skips the release if
		// the routine never ran; the shadow and base cleanup still happen.
		if ( decoparts != null && routineParam != null )
		{
			((JunglePondAndBridge)decoparts).Finish( routineParam.useFlag , character , routineParam.index);
		}
		
		base.OnFinished();
	}
	
	//移動予約中
	protected override IEnumerator OnDecopartsMoving()
	{
		RestoreShadow();
		if ( decoparts != null )
		{
			// Resets the decoration to unit scale and no rotation before the base moving routine
			// runs.
			decoparts.transform.localScale = Vector3.one;
			decoparts.transform.localRotation = Quaternion.Euler(Vector3.zero);
		}
		RunAsyncAndBlockedResume( base.OnDecopartsMoving() );
		
		yield return null;
	}
	
	//表示時routine
	protected override IEnumerator DecopartsRoutine( object param_, bool resumed )
	{
		
		routineParam = (JunglePondAndBridge.RoutineParam)param_;
		m_Decoparts =  decoparts.GetComponent<JunglePondAndBridge>();
		routeParam = routineParam.routeParam;

		GotoRunningLinerNoNormalize( routineParam.entryPoint,false, speed: 1.0f );
		yield return null;
		
		// BRIDGE1 and BRIDGE2 share one routine, as do LOOK1 to LOOK3. An action type not listed
		// here leaves the character at the entry point, and the routine ends.
		switch ( routineParam.actionType )
		{
		case JunglePondAndBridge.ActionType.BRIDGE1:		RunAsyncAndBlockedResume( BridgeRoutine( routineParam , resumed) );		yield return null; break;
		case JunglePondAndBridge.ActionType.BRIDGE2:		RunAsyncAndBlockedResume( BridgeRoutine( routineParam , resumed) );		yield return null; break;
		case JunglePondAndBridge.ActionType.JUMP1:  		RunAsyncAndBlockedResume( Jump1Routine( routineParam , resumed) );		yield return null; break;
		case JunglePondAndBridge.ActionType.JUMP2:  		RunAsyncAndBlockedResume( Jump2Routine( routineParam , resumed) );		yield return null; break;

		case JunglePondAndBridge.ActionType.LOOK1:			RunAsyncAndBlockedResume( LookRoutine(  routineParam , resumed )  );	yield return null; break;
		case JunglePondAndBridge.ActionType.LOOK2:			RunAsyncAndBlockedResume( LookRoutine( routineParam , resumed ) );		yield return null; break;
		case JunglePondAndBridge.ActionType.LOOK3:			RunAsyncAndBlockedResume( LookRoutine( routineParam , resumed ) );		yield return null; break;
			
			
			
		}
	}


	IEnumerator BridgeRoutine( JunglePondAndBridge.RoutineParam param , bool resumed )
	{
		// Uses path[0] to path[4] in order, so the route must hold at least five points: walk,
		// jump up with height 1.2, walk across, cheer twice, walk, jump down.
		GotoWalkLinerNoNormalize( TransformPoint(routeParam.path[0] )  );
		yield return null;

		PlayJumpMotionAsync( TransformPoint(routeParam.path[1])  , DEFAULT_JUMP_SPEED, 1.2f );
		yield return null;
		
		// Index 0 and index 1 set different facings on the bridge, each swapped when the
		// decoration is turned; any other index keeps the facing left by the jump.
		if( param.index == 0)
		{
			if( decoparts.IsTurned() )
			{
				character.Direction =  Character.DIRECTION.BackRight;
			}else
			{
				character.Direction =  Character.DIRECTION.Back;
			}
			yield return null;
		}
		if( param.index == 1)
		{
			if( decoparts.IsTurned() )
			{
				character.Direction =  Character.DIRECTION.Left;
			}else
			{
				character.Direction =  Character.DIRECTION.Right;
			}
			yield return null;

		}
		
		
		GotoWalkLinerNoNormalize( TransformPoint(routeParam.path[2])  );
		yield return null;
		
		if( decoparts.IsTurned() )
		{
			character.Direction =  Character.DIRECTION.Right;
		}else
		{
			character.Direction =  Character.DIRECTION.Left;
		}
		
		yield return null;

		PlayAnimeAsync( CharaAnime.Glad );
		yield return null;
		PlayAnimeAsync( CharaAnime.Glad );
		yield return null;
		
		GotoWalkLinerNoNormalize( TransformPoint(routeParam.path[3])  );
		yield return null;
		                            
		PlayJumpMotionAsync( TransformPoint(routeParam.path[4])  , DEFAULT_JUMP_SPEED, 1.2f );
		yield return null;
		

	}
	
	IEnumerator Jump1Routine( JunglePondAndBridge.RoutineParam param , bool resumed )
	{

		if( decoparts.IsTurned() )
		{
			character.Direction =  Character.DIRECTION.Left;
		}else
		{
			character.Direction =  Character.DIRECTION.Right;
		}

		yield return null;

		// Plays Wait each frame while the first alligator's JunglePond animation plays forward at
		// speed 1 or more; once that animation stops or its speed drops below 1, the jump goes
		// ahead.
		while( m_Decoparts.allligator1Anim.isPlaying && m_Decoparts.allligator1Anim["JunglePond"].speed >= 1.0f)
		{
			PlayAnimeAsync( CharaAnime.Wait );
			yield return null;
		}

		// Sets the character's z to that of the first landing point before the jump, so it already
		// has the target's z while in the air; x and y are unchanged.
		var pos = GetPosition();
		pos.z = decoparts.transform.localPosition.z + routeParam.path[0].z;
		SetPosition(pos);
		
		// The alligator 1 flag stays set from this jump until the second alligator is clear, and
		// is cleared before the next jump.
		m_Decoparts.SetAlligator1Flag(true);
		PlayJumpMotionAsync( TransformPoint(routeParam.path[0])  , DEFAULT_JUMP_SPEED, DEFAULT_JUMP_HEIGHT );
		yield return null;

		while( m_Decoparts.allligator2Anim.isPlaying && m_Decoparts.allligator2Anim["JunglePond"].speed >= 1.0f)
		{
			PlayAnimeAsync( CharaAnime.Wait );
			yield return null;
		}

		m_Decoparts.SetAlligator1Flag(false);
		

		if( decoparts.IsTurned() )
		{
			character.Direction =  Character.DIRECTION.Left;
		}else
		{
			character.Direction =  Character.DIRECTION.Right;
		}

		yield return null;
		
		m_Decoparts.SetAlligator2Flag(true);
		PlayJumpMotionAsync( TransformPoint(routeParam.path[1])  , DEFAULT_JUMP_SPEED, DEFAULT_JUMP_HEIGHT );
		yield return null;
		m_Decoparts.SetAlligator2Flag(false);
		
		if( decoparts.IsTurned() )
		{
			character.Direction =  Character.DIRECTION.Left;
		}else
		{
			character.Direction =  Character.DIRECTION.Right;
		}
		yield return null;
		
		PlayJumpMotionAsync( TransformPoint(routeParam.path[2])  , DEFAULT_JUMP_SPEED, DEFAULT_JUMP_HEIGHT );
		yield return null;
		

		if( decoparts.IsTurned() )
		{
			character.Direction =  Character.DIRECTION.Right;
		}else
		{
			character.Direction =  Character.DIRECTION.Left;
		}

		yield return null;
		
		
		// rnd runs from 0 to 99: 0 to 20 gives Sing (21 values), 21 to 40 gives Dance (20 values),
		// and 41 to 99 gives Glad (59 values).
		int rnd = Random.Range( 0, 100 );
		
		if( rnd <= 20 )
		{
			PlayAnimeAsync( CharaAnime.Sing );
			yield return null;
			
		}else if(rnd <= 40 )
		{
			PlayAnimeAsync( CharaAnime.Dance );
			yield return null;
			
		}else
		{
			PlayAnimeAsync( CharaAnime.Glad );
			yield return null;
		}
		
	}

	IEnumerator Jump2Routine( JunglePondAndBridge.RoutineParam param , bool resumed )
	{
		// Same pattern as Jump1Routine with the alligators in reverse order and the character
		// facing back across the pond; it ends on the same random cheer.
		if( decoparts.IsTurned() )
		{
			character.Direction =  Character.DIRECTION.BackRight;
		}else
		{
			character.Direction =  Character.DIRECTION.Back;
		}

		yield return null;

		while( m_Decoparts.allligator2Anim.isPlaying  && m_Decoparts.allligator2Anim["JunglePond"].speed >= 1.0f)
		{
			PlayAnimeAsync( CharaAnime.Wait );
			yield return null;
		}
		
		m_Decoparts.SetAlligator2Flag(true);
		PlayJumpMotionAsync( TransformPoint(routeParam.path[0])  , DEFAULT_JUMP_SPEED, DEFAULT_JUMP_HEIGHT );
		yield return null;

		while( m_Decoparts.allligator1Anim.isPlaying && m_Decoparts.allligator1Anim["JunglePond"].speed >= 1.0f)
		{
			PlayAnimeAsync( CharaAnime.Wait );
			yield return null;
		}

		m_Decoparts.SetAlligator2Flag(false);
		
		if( decoparts.IsTurned() )
		{
			character.Direction =  Character.DIRECTION.BackRight;
		}else
		{
			character.Direction =  Character.DIRECTION.Back;
		}
		yield return null;
		
		
		m_Decoparts.SetAlligator1Flag(true);
		PlayJumpMotionAsync( TransformPoint(routeParam.path[1])  , DEFAULT_JUMP_SPEED, DEFAULT_JUMP_HEIGHT );
		yield return null;
		m_Decoparts.SetAlligator1Flag(false);
		
		if( decoparts.IsTurned() )
		{
			character.Direction =  Character.DIRECTION.BackRight;
		}else
		{
			character.Direction =  Character.DIRECTION.Back;
		}
		yield return null;
		
		
		PlayJumpMotionAsync( TransformPoint(routeParam.path[2])  , DEFAULT_JUMP_SPEED, DEFAULT_JUMP_HEIGHT );
		yield return null;
		
		if( decoparts.IsTurned() )
		{
			character.Direction =  Character.DIRECTION.Right;
		}else
		{
			character.Direction =  Character.DIRECTION.Left;
		}
		yield return null;
		
		
		int rnd = Random.Range( 0, 100 );
		
		if( rnd <= 20 )
		{
			PlayAnimeAsync( CharaAnime.Sing );
			yield return null;
			
		}else if(rnd <= 40 )
		{
			PlayAnimeAsync( CharaAnime.Dance );
			yield return null;
			
		}else
		{
			PlayAnimeAsync( CharaAnime.Glad );
			yield return null;
		}
		
	}
	
	IEnumerator LookRoutine( JunglePondAndBridge.RoutineParam param , bool resumed )
	{
		
		GotoWalkLinerNoNormalize( TransformPoint(routeParam.path[0] )  );
		yield return null;
		// The turned mapping here is the reverse of the bridge's first landing: Back when turned,
		// BackRight otherwise.
		if( decoparts.IsTurned() )
		{
			character.Direction =  Character.DIRECTION.Back;
		}else
		{
			character.Direction =  Character.DIRECTION.BackRight;
		}
		
		yield return null;
		
		PlayLoop(CharaAnime.Wait);
		yield return null;
		
		// Looks for 5 to 10 seconds; this countdown does not check for abort.
		float time = Random.Range( 5.0f, 10.0f );
		
		while( time > 0.0f )
		{
			time -= Time.deltaTime;
			yield return null;
		}

		// Returns to entryPoint without TransformPoint, the same raw point DecopartsRoutine first
		// ran to.
		GotoWalkLinerNoNormalize( routineParam.entryPoint  );
		yield return null;

		
	}
	
}
