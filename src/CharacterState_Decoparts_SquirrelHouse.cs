/*
 * Sends a cat into a squirrel house to do one of three actions picked by the param: climb a rope
 * to a perch and sit, sing, or sleep. DecopartsRoutine runs to the entry point and hands control
 * to OnAction. OnAction runs the chosen act and then walks the cat back to the entry point. The
 * long waits in each act can be cut short by an abort request. Both OnFinished and
 * OnDecopartsMoving call Finish with the action type.
 */
using UnityEngine;
using System.Collections;

public class CharacterState_Decoparts_SquirrelHouse : CharacterState_DecopartsBase
{
	SquirrelHouse			m_deco = null;
	SquirrelHouse.RoutineParam	m_param	= null;
	
	public CharacterState_Decoparts_SquirrelHouse(Character chara, CharacterAnimeManager anime, object param, bool resume) :
		base(chara, anime, CharacterState.Decoparts_SquirrelHouse)
	{
	}
	
	public override void OnFinished()
	{
		base.OnFinished();
		
		if( m_deco != null && m_param != null )
		{
			m_deco.Finish( m_param.type );
		}
	}
	
	/// <summary>
	/// A move in the middle of an action stops the vocal sound effect, so a song in progress does
	/// not keep playing.
	/// </summary>
	protected override IEnumerator OnDecopartsMoving()
	{
		playing = false;
		
		EL_Singleton<SoundManager>.GetInstance().StopSE( SoundManager.SE.Vocal );
		
		if( m_deco != null && m_param != null )
		{
			m_deco.Finish( m_param.type );
		}
		
		RunAsyncAndBlockedResume(base.OnDecopartsMoving());
		
		yield return null;
	}
	
	protected override IEnumerator DecopartsRoutine(object param_, bool resumed)
	{
		m_deco = decoparts.GetComponent<SquirrelHouse>();
		m_param = param_ as SquirrelHouse.RoutineParam;
		
		GotoRunningLinerNoNormalize(m_param.entryPoint, false, 1.0f, false);
		yield return null;
		
		// The routine's only work after the entry run is the action and the walk back.
		RunAsyncAndBlockedResume(OnAction(), null);
		yield return null;
	}
	
	/// <summary>
	/// An action type with no case here goes straight to the walk back.
	/// </summary>
	IEnumerator OnAction()
	{
		switch( m_param.type )
		{
		case SquirrelHouse.ActionType.CLIMB:	// 猫タワー
			RunAsyncAndBlockedResume( ActClimb() );
			break;
		case SquirrelHouse.ActionType.SONG:		// 歌う
			RunAsyncAndBlockedResume( ActSong() );
			break;
		case SquirrelHouse.ActionType.SLEEP:	// 寝る
			RunAsyncAndBlockedResume( ActSleep() );
			break;
		}
		
		yield return null;

		GotoWalkLinerNoNormalize(m_param.entryPoint, null);
		yield return null;
	}
	
	IEnumerator ActClimb()
	{
		// Climbing needs three move points: the rope base, the rope top and the perch. With fewer,
		// the cat skips the climb but still walks back.
		if( m_param.movePoints.Length < 3 )
		{
			Debug.LogError( "Less Move Point.." );
			yield break;
		}
		
		GotoRunningLinerNoNormalize(m_param.movePoints[0], false, 1.0f, false);
		yield return null;
		
		// Facing up and to the left, mirrored when the house is turned, so the cat faces the rope
		// while climbing.
		SetLookDirection( GetPosition() + new Vector3( m_deco.IsTurned() == false ? -1.0f : 1.0f, 1.0f, 0.0f ) );
		
		PlayAnimeAndMoveAsync( CharaAnime.RopeClimbing, m_param.movePoints[1], 5.0f );
		yield return null;
		
		SetLookDirection( GetPosition() + new Vector3( m_deco.IsTurned() == false ? -1.0f : 1.0f, -1.0f, 0.0f ) );
		
		PlayAnimeAndMoveAsync( CharaAnime.Sitdown2, m_param.movePoints[2], 0.5f );
		yield return null;
		
		PlayLoop( CharaAnime.Sit2 );
		// Sits for up to 15 seconds, then climbs back down through the same points in reverse
		// order.
		WaitForSecondWithRequestingAbort( 15.0f );
		yield return null;

		PlayAnimeAndMoveAsync( CharaAnime.Situp2, m_param.movePoints[1], 0.5f );
		yield return null;
		
		PlayAnimeAndMoveAsync( CharaAnime.RopeClimbing, m_param.movePoints[0], 5.0f );
		yield return null;
	}
	
	/// <summary>
	/// Walks to the first move point, faces down and outward, then sings for up to 15 seconds
	/// between two half-second pauses.
	/// </summary>
	IEnumerator ActSong()
	{
		GotoWalkLinerNoNormalize(m_param.movePoints[0], null);
		yield return null;
		
		SetLookDirection( GetPosition() + new Vector3( m_deco.IsTurned() == false ? 1.0f : -1.0f, -1.0f, 0.0f ) );
		
		PlayLoop( CharaAnime.Wait );
		WaitForSecondWithRequestingAbort( 0.5f );
		yield return null;
		
		PlayLoop( CharaAnime.Sing );
		WaitForSecondWithRequestingAbort( 15.0f );
		yield return null;
		
		PlayLoop( CharaAnime.Wait );
		WaitForSecondWithRequestingAbort( 0.5f );
		yield return null;
	}
	
	/// <summary>
	/// Walks to the first move point, faces down and outward, then plays the sleep start, sleeps
	/// for up to 15 seconds and wakes.
	/// </summary>
	IEnumerator ActSleep()
	{
		GotoWalkLinerNoNormalize(m_param.movePoints[0], null);
		yield return null;
		
		SetLookDirection( GetPosition() + new Vector3( m_deco.IsTurned() == false ? 1.0f : -1.0f, -1.0f, 0.0f ) );
		
		PlayAnimeAsync(CharaAnime.SleepBegin, false);
		yield return null;
		
		PlayLoop(CharaAnime.Sleeping);
		WaitForSecondWithRequestingAbort( 15.0f );
		yield return null;
		
		PlayAnimeAsync(CharaAnime.SleepEnd, false);
		yield return null;
	}
}
