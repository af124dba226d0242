/*
 * Holds a welcome customer in place: Routine yields every frame forever, so the state ends only
 * when something else changes it.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using ex2D;

public class CharacterState_WelCome_Wait : CharacterStateBase
{
	public CharacterState_WelCome_Wait(Character chara, CharacterAnimeManager anime, object param, bool resume)
		: base(chara, anime, CharacterState.WelCome_Wait, CharacterStateType.Free)
	{
		
	}
	
	override public IEnumerator Routine(object param, bool resumed)
	{
		while(true)
		{
			yield return null;
		}
	}
}
