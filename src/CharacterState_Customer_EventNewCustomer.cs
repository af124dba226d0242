using System.Collections;
using UnityEngine;

/// <summary>
/// A new customer that has landed in front of the player greets (glad), then waits for the welcome
/// to end (Customer_EventNewCustomerGladWait).
/// </summary>
public class CharacterState_Customer_EventNewCustomer : CharacterStateBase
{
	public CharacterState_Customer_EventNewCustomer(Character chara, CharacterAnimeManager anime, object param, bool resume)
		: base(chara, anime, CharacterState.Customer_EventNewCustomer, CharacterStateType.Free)
	{
	}

	public override IEnumerator Routine(object param, bool resumed)
	{
		character.SetFront();
		PlayAnimeAsync(CharaAnime.Glad, 2);
		yield return null;

		ChangeState(CharacterState.Customer_EventNewCustomerGladWait);
	}
}
