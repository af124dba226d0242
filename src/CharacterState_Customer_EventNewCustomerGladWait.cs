/*
 * Waits one frame, sets the Customer's GladWait flag if a Customer component exists, and then
 * yields every frame without end, so the character stays in this state until another caller
 * changes it.
 */
using System.Collections;
using UnityEngine;

public class CharacterState_Customer_EventNewCustomerGladWait : CharacterStateBase
{
	public CharacterState_Customer_EventNewCustomerGladWait(Character chara, CharacterAnimeManager anime, System.Object param, bool resume = false) : base(chara, anime, CharacterState.Customer_EventNewCustomerGladWait, CharacterStateType.Free)

	{}
	public override IEnumerator Routine(System.Object param, bool resumed)
	{
		yield return null;

		Customer customer = character.GetComponent<Customer>();
		if(customer!=null) {
			customer.GladWait = true;
		}

		while (true) {
			yield return null;
		}
	}
}
