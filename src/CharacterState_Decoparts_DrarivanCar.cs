/*
 * Seats a character on one seat of a DrarivanCar. From the seat's jump point it jumps on,
 * half-sits while turning, sits down, may shake, sits for a random time, stands up and jumps back
 * to the seat's entry point. All waypoints come from the car by seat index. OnFinished and
 * OnDecopartsMoving both hand the index back through Finish and restore the shadow.
 */
using System;
using UnityEngine;
using System.Collections;

public class CharacterState_Decoparts_DrarivanCar : CharacterState_DecopartsBase
{
	private DrarivanCar m_Decoparts;
	private DrarivanCar.RoutineParam m_Param;
	public CharacterState_Decoparts_DrarivanCar(Character chara, CharacterAnimeManager anime, 
	                                                   object param, bool resume)
		: base(chara, anime, CharacterState.Decoparts_DrarivanCar)
	{}
	
	public override void OnFinished()
	{
		if(m_Decoparts != null && m_Param != null){
			m_Decoparts.Finish(m_Param.index);
		}
		
		RestoreShadow();

		base.OnFinished ();
	}
	
	/// <summary>
	/// This is not an iterator, so Finish and RestoreShadow run as soon as the method is called,
	/// before the base enumerator is returned.
	/// </summary>
	override protected IEnumerator OnDecopartsMoving()
	{
		if(m_Decoparts != null && m_Param != null){
			m_Decoparts.Finish(m_Param.index);
		}
		
		RestoreShadow();

		return base.OnDecopartsMoving ();
	}
	
    override protected IEnumerator DecopartsRoutine(object param_, bool resumed)
    {
		m_Param = (DrarivanCar.RoutineParam)param_;
		m_Decoparts = (DrarivanCar)decoparts;


		int index = m_Param.index;

		KeepGotoNoNormalize(m_Decoparts.GetJumpPoint(index));
		yield return null;

		SetLookDirection(m_Decoparts.GetJumpLookPoint());

		// jump
		PlayJumpMotionAsync(m_Decoparts.GetSitStartPoint(index), DEFAULT_JUMP_SPEED, DEFAULT_JUMP_HEIGHT);
		yield return null;

		// halfsit
		animeManager.PlayLoop(CharaAnime.HalfSitting, false);
		yield return null;
		WaitForSecond(m_Decoparts.halfSittingTime);
		yield return null;
		SetLookDirection(m_Decoparts.GetSitLookPoint());
		WaitForSecond(m_Decoparts.halfSittingTime);
		yield return null;

		// sitdown
		PlayAnimeAndMoveAsync(CharaAnime.Sitdown, m_Decoparts.GetSitEndPoint(index), animeManager.GetAnimeLength(CharaAnime.Sitdown));
		yield return null;

		// Values 41 to 99 pass, so 59 times in 100 the character sits and then shakes 2 to 4 times
		// (Random.Range(2, 5) excludes 5).
		if(UnityEngine.Random.Range(0,100)> 40)
		{
			animeManager.PlayLoop(CharaAnime.Sit, false);
			WaitForSecondWithRequestingAbort(1.0f);
			yield return null;

			PlayAnimeAsync(CharaAnime.SitShake, UnityEngine.Random.Range(2, 5), false);
			yield return null;		
		}

		// エフェクト
		if(index == 1){
			m_Decoparts.PlayParticles();
		}

		// sit
		animeManager.PlayLoop(CharaAnime.Sit, false);
		// The float Random.Range includes both bounds, and an abort request can cut the sit short.
		WaitForSecondWithRequestingAbort(UnityEngine.Random.Range(m_Decoparts.minSitTime, m_Decoparts.maxSitTime));
		yield return null;
		
		// situp
		PlayAnimeAndMoveAsync(CharaAnime.Situp, m_Decoparts.GetSitStartPoint(index), animeManager.GetAnimeLength(CharaAnime.Situp));
		yield return null;
		SetLookDirection(m_Decoparts.GetEntryPoint(index));

		// jump
		PlayJumpMotionAsync(m_Decoparts.GetEntryPoint(index), DEFAULT_JUMP_SPEED, DEFAULT_JUMP_HEIGHT);
		yield return null;
    }
}
