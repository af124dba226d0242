/*
 * Sends a customer from the event scene toward the cruise ship port at running speed 4. It then
 * moves the customer to Customer_CenterParkGo if the character has a Customer component.
 */
using System.Collections;
using UnityEngine;

public class CharacterState_Customer_EventNewCustomerEnd : CharacterStateBase
{
	public CharacterState_Customer_EventNewCustomerEnd(Character chara, CharacterAnimeManager anime, System.Object param, bool resume = false) : base(chara, anime, CharacterState.Customer_EventNewCustomerEnd, CharacterStateType.Free)
	{
	}
	public override IEnumerator Routine(System.Object param, bool resumed)
	{
		// キャラが乗っているのでとろくさいのはNG
		character.RunningSpeed = 4.0f;
		
		// ポートまで移動
		Vector3 pos = CruiseShipManager.sInstance.GetPortInGo();
		GotoCustomerRunningLiner(pos, Customer.TapDisableFlag, true);

		yield return null;

		// ちゃんと中町行きをさせる
		Customer customer = character.GetComponent<Customer>();
		// Without a Customer component the routine just ends after the run, and the state is left
		// as it is.
		if(customer!=null) {
			customer.ChangeState(CharacterState.Customer_CenterParkGo);
		}

		yield break;
	}
}
