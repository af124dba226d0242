using System.Collections;
using UnityEngine;

/// <summary>
/// A customer boarding the cruise ship to go home: it jumps up into the ship's door, is glad, and
/// is gone (CustomerManager.Release).
/// </summary>
public class CharacterState_Customer_CruiseShipInJump : CharacterStateBase
{
	public CharacterState_Customer_CruiseShipInJump(Character chara, CharacterAnimeManager anime, object param, bool resume)
		: base(chara, anime, CharacterState.Customer_CruiseShipInJump, CharacterStateType.Free)
	{
	}

	public override IEnumerator Routine(object param, bool resumed)
	{
		CruiseShipManager.sInstance.OpenDoor();
		Vector3 door = CruiseShipManager.sInstance.GetDoorPosition();
		door.z = CruiseShipManager.PORT_IN;
		PlayJumpMotionAsync(door);
		yield return null;

		character.SetFront();
		PlayAnimeAsync(CharaAnime.Glad);
		yield return null;

		CruiseShip ship = CruiseShipManager.sInstance.CurrentCruiseShip();
		if (ship != null)
		{
			ship.AsyncDoorClose(1.0f);
		}

		Customer customer = character as Customer;
		if (customer != null)
		{
			CustomerManager.sInstance.Release(customer);
		}
		while (true)
		{
			yield return null;
		}
	}
}
