/*
 * Holding state for an arriving customer. The constructor clears the Customer's landing flag and
 * parks the character at the ship door position with z set to 110. The routine only yields each
 * frame, so the state must be changed from outside.
 */
using System.Collections;
using UnityEngine;

public class CharacterState_Customer_EventNewCustomerWait : CharacterStateBase
{
	private Customer customer;
	public CharacterState_Customer_EventNewCustomerWait(Character chara, CharacterAnimeManager anime, System.Object param, bool resume = false) : base(chara, anime, CharacterState.Customer_EventNewCustomerWait, CharacterStateType.Free)

	{	
		//着陸フラグを立てない
		customer = chara.GetComponent<Customer>();
		if(customer!=null) {
			customer.LandingFlag = false;
		}

		// とりあえず座標だけ初期化しておく
		Vector3 pos = CruiseShipManager.sInstance.GetDoorPosition();
		pos.z = 110.0f;
		SetPosition(pos);
	}
	public override IEnumerator Routine(System.Object param, bool resumed)
	{
		while (true) {
			yield return null;
		}
	}
}
