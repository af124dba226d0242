/*
 * Has a character lie down at a dog-house deco part. It runs to the lay start point and moves into
 * the lay point with the lay animation. It lies for a random time between the part's min and max,
 * moves out to the lay end point, and heads back to the entry point. dogHouse is kept as a field
 * so OnFinished and OnDecopartsMoving can call Finish on it once the routine has set it.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class CharacterState_Decoparts_SnoopyDogHouse : CharacterState_DecopartsBase
{
	SnoopyDogHouse dogHouse;
	
	SnoopyDogHouse.RoutineParam param = null;

	public CharacterState_Decoparts_SnoopyDogHouse(Character chara, CharacterAnimeManager anime, object param, bool resume) : base(chara, anime, CharacterState.Decoparts_SnoopyDogHouse)
	{
	}
	
	public override void OnFinished()
	{		
		// The part is released before the base finish runs.
		if (dogHouse != null)
		{
			dogHouse.Finish();
		}
		
		base.OnFinished();		
	}

	protected override IEnumerator OnDecopartsMoving()
	{
		if (dogHouse != null)
		{
			dogHouse.Finish();
		}
		
		return base.OnDecopartsMoving();
	}

	protected override IEnumerator DecopartsRoutine(object param_, bool resumed)
	{
		param = (SnoopyDogHouse.RoutineParam)param_;
		
		dogHouse = (SnoopyDogHouse)decoparts;
			
		GotoRunningLinerNoNormalize(param.layStartPoint);
			
		yield return null;

		Vector3 p = Vector3.zero;
		p = param.layPoint;

		SetLookDirection(p);
		PlayAnimeAndMoveAsync(CharaAnime.Lay, p, dogHouse.sittingTime);
			
		yield return null;

		// Half the time the character turns to face the entry point while lying. Otherwise it
		// keeps the direction it had from moving in.
		if (Random.value < 0.5f)
		{
			SetLookDirection(param.entryPoint);
		}
			
		PlayLoop(CharaAnime.Lay);

		// The lay time is drawn once from the part's own minLayTime and maxLayTime.
		float layTime = Random.Range(dogHouse.minLayTime, dogHouse.maxLayTime);
		WaitForSecondWithRequestingAbort(layTime);

		yield return null;

		PlayAnimeAndMoveAsync(CharaAnime.Lay, param.layEndPoint, dogHouse.sittingTime);
			
		yield return null;
			
		GotoRunningOrWalkNoNormalizeIfAbort(param.entryPoint);
		// Finish is called here as well as in OnFinished and OnDecopartsMoving.
		dogHouse.Finish();
	}
}
