using System.Collections;
using UnityEngine;

/// <summary>
/// A customer arriving by the cruise ship: it appears at the ship's door, jumps down to the port
/// and runs to the port's entrance, then on to the centre park (Customer_CenterParkGo).
/// </summary>
public class CharacterState_Customer_CruiseShipGo : CharacterStateBase
{
	public CharacterState_Customer_CruiseShipGo(Character chara, CharacterAnimeManager anime, object param, bool resume)
		: base(chara, anime, CharacterState.Customer_CruiseShipGo, CharacterStateType.Free)
	{
	}

	public override IEnumerator Routine(object param, bool resumed)
	{
		Customer customer = character as Customer;
		CruiseShipManager.sInstance.OpenDoor();
		Vector3 door = CruiseShipManager.sInstance.GetDoorPosition();
		door.z = CruiseShipManager.PORT_OUT;
		SetPosition(door);
		if (customer != null)
		{
			customer.CurrentVisible(true, true);
		}
		character.Direction = Character.DIRECTION.Left;

		PlayJumpMotionAsync(CruiseShipManager.sInstance.GetPortOutGo());
		yield return null;

		CruiseShip ship = CruiseShipManager.sInstance.CurrentCruiseShip();
		if (ship != null)
		{
			ship.AsyncDoorClose(1.0f);
		}

		GotoCustomerRunningLiner(CustomerManager.sInstance.GetPortEntrancePosition(), Customer.TapDisableFlag, true);
		yield return null;

		ChangeState(CharacterState.Customer_CenterParkGo);
	}
}
