using System.Collections;
using UnityEngine;

/// <summary>
/// A customer going home while the cruise ship is being replaced: it stands in the row at the
/// port (its place is Customer.CruiseShipWaitIndex) until the new ship is there, then boards it
/// (Customer_CruiseShipInJump).
/// </summary>
public class CharacterState_Customer_CruiseShipInWait : CharacterStateBase
{
	/// <summary>The room each customer of the row takes, from the port's first line point.</summary>
	private static readonly Vector3 ROW_OFFSET = new Vector3(0.8f, -0.4f, -1f);

	public CharacterState_Customer_CruiseShipInWait(Character chara, CharacterAnimeManager anime, object param, bool resume)
		: base(chara, anime, CharacterState.Customer_CruiseShipInWait, CharacterStateType.Free)
	{
	}

	public override IEnumerator Routine(object param, bool resumed)
	{
		Customer customer = character as Customer;
		int index = (customer != null) ? customer.CruiseShipWaitIndex : 0;

		GotoCustomerWalkLiner(CruiseShipManager.sInstance.GetPortLine1() + ROW_OFFSET * index, Customer.TapDisableFlag);
		yield return null;

		character.SetBack();
		PlayLoop(CharaAnime.Wait);
		while (GameController.sInstance.ExtendCruiseShipFlag || CruiseShipManager.sInstance.CurrentCruiseShip() == null)
		{
			yield return null;
		}

		ChangeState(CharacterState.Customer_CruiseShipInJump);
	}
}
