using System.Collections;
using UnityEngine;

/// <summary>
/// A customer on its way to the shop: it runs to the centre park's entrance and waits there for a
/// place in the shop's queue (Customer_Wait).
/// </summary>
public class CharacterState_Customer_CenterParkGo : CharacterStateBase
{
	public CharacterState_Customer_CenterParkGo(Character chara, CharacterAnimeManager anime, object param, bool resume)
		: base(chara, anime, CharacterState.Customer_CenterParkGo, CharacterStateType.Free)
	{
		DefaultTapReaction = TapReactionContext.CreateImmediate(() =>
		{
			chara.TapOpenShop();
		});
	}

	public override IEnumerator Routine(object param, bool resumed)
	{
		Customer customer = character as Customer;
		if (customer != null)
		{
			customer.CurrentVisible(true, true);
		}

		GotoCustomerRunningLiner(CustomerManager.sInstance.GetCenterParkEntrancePosition(), Customer.TapEnableFlag, true);
		yield return null;

		ChangeState(CharacterState.Customer_Wait);
	}
}
