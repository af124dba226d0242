/*
 * First welcome leg: runs the customer to the port entrance with taps disabled, then hands the
 * same parameter to WelCome_GotoPosition.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using ex2D;

public class CharacterState_WelCome_GotoBridge : CharacterStateBase
{
	public PARAM routineParam = new PARAM();
	public class PARAM
	{
	    public Vector3 Pos;
        public Character.DIRECTION Direction;
    }

	public CharacterState_WelCome_GotoBridge(Character chara, CharacterAnimeManager anime, object param, bool resume)
		: base(chara, anime, CharacterState.WelCome_GotoBridge, CharacterStateType.Free)
	{
		// Records the grid cell nearest the current local position.
		chara.oldPosition = MapController.sInstance.GetNearCoord(chara.transform.localPosition);
	}
	
	override public IEnumerator Routine(object param, bool resumed)
	{
		Vector3 pos = Vector3.zero;
		routineParam = (PARAM)param;
		if(routineParam != null)
		{
		    pos = routineParam.Pos;
		}

        GotoCustomerRunning(Customer.PortEntrance, Customer.TapDisableFlag, true);
		yield return null;

		ChangeState(CharacterState.WelCome_GotoPosition, routineParam);
		yield return null;
	}
}
