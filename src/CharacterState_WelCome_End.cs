/*
 * Sends a welcome customer off: a short wait, a run to the ship's port-in point, a run to a random
 * cell, then the Walk state.
 */
using System;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using ex2D;

public class CharacterState_WelCome_End : CharacterStateBase
{
	public CharacterState_WelCome_End(Character chara, CharacterAnimeManager anime, object param, bool resume)
		: base(chara, anime, CharacterState.WelCome_End, CharacterStateType.Free)
	{
		
	}
	
	override public IEnumerator Routine(object param, bool resumed)
	{
		animeManager.Play(CharaAnime.Wait);
		yield return null;
		
		PlayLoop(CharaAnime.Wait);
		
		yield return new WaitForSeconds(1.0f);

		// The integer Range excludes the upper bound, so x is 0 to 9 and y is 9 or 10.
		int randomX = UnityEngine.Random.Range(0, 10);
		int randomY = UnityEngine.Random.Range(9, 11);
		
		GotoCustomerRunningLiner(CruiseShipManager.sInstance.GetPortInGo(), Customer.TapDisableFlag, true);
		yield return null;

		GotoCustomerRunning(new Vector2Int(randomX, randomY), Customer.TapDisableFlag, true);
		yield return null;
		
		ChangeState(CharacterState.Walk);
		
		yield break;
	}
}
