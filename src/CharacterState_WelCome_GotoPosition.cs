/*
 * Second welcome leg. It takes the PARAM passed from WelCome_GotoBridge, runs the customer behind
 * the ship's port-in point and then to PARAM.Pos, and turns to PARAM.Direction. It then loops a
 * wait-and-cheer idle until another state replaces it.
 */
using System;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using ex2D;

public class CharacterState_WelCome_GotoPosition : CharacterStateBase
{
	/// <summary>
	/// Typed as the bridge state's PARAM because that is the object passed along; the nested PARAM
	/// here is not what gets cast.
	/// </summary>
	public CharacterState_WelCome_GotoBridge.PARAM routineParam = new CharacterState_WelCome_GotoBridge.PARAM();
	public class PARAM
	{
	    public Vector3 Pos;
        public Character.DIRECTION Direction;
    }

	public CharacterState_WelCome_GotoPosition(Character chara, CharacterAnimeManager anime, object param, bool resume)
		: base(chara, anime, CharacterState.WelCome_GotoPosition, CharacterStateType.Free)
	{
		chara.oldPosition = MapController.sInstance.GetNearCoord(chara.transform.localPosition);
	}
	
	override public IEnumerator Routine(object param, bool resumed)
	{
        Vector3 pos = Vector3.zero;
        routineParam = (CharacterState_WelCome_GotoBridge.PARAM)param;
        if (routineParam != null)
        {
            pos = routineParam.Pos;
        }

		GotoCustomerRunningLiner(CruiseShipManager.sInstance.GetPortInBack(), Customer.TapDisableFlag, true);
		yield return null;
        
        GotoCustomerRunningLiner(pos, Customer.TapDisableFlag, true);
        yield return null;

        character.Direction = routineParam.Direction;
		
		PlayLoop(CharaAnime.Wait);
		yield return null;
		
		while(true)
		{
			PlayLoop(CharaAnime.Wait);			
			// Each cycle: Wait for 1 to 1.5 s, GladMute2 for 0.9 s, then Wait for 1 to 4 s.
			WaitForSecond(UnityEngine.Random.Range(1.0f, 1.5f));
			yield return null;

			animeManager.PlayLoop(CharaAnime.GladMute2);
			WaitForSecond(0.9f);
			yield return null;
			
			PlayLoop(CharaAnime.Wait);			
			WaitForSecond(UnityEngine.Random.Range(1.0f, 4.0f));
			yield return null;
		}
	}
}
