/*
 * Handles an accepted order. It plays Glad seven times and releases the customer's Island2Stack
 * slot, then asks IsFacilityOrder for a follow-up. If that returns true, the customer targets the
 * returned facility item and changes to the returned state with the decoration param. Otherwise it
 * runs a tenth of the way to the center park exit, then on to the exit, and changes to
 * Customer_CruiseShipIn.
 */
using System.Collections;
using UnityEngine;

public class CharacterState_Customer_OrderSuccess : CharacterStateBase
{
	public CharacterState_Customer_OrderSuccess(Character chara, CharacterAnimeManager anime, System.Object param, bool resume = false) : base(chara, anime, CharacterState.Customer_OrderSuccess, CharacterStateType.Free)
	{
	}
	public override IEnumerator Routine(System.Object param, bool resumed)
	{
		// These defaults stand if IsFacilityOrder leaves them unchanged; the state is also used
		// through character.ChangeState when there is no Customer component.
		CharacterState state = CharacterState.Customer_CruiseShipIn;
		DecopartsManager.Param decoParam = null;
		ItemList facilityItem = ItemList.NONE;
		Customer customer = character.GetComponent<Customer>();

		// 注文を受けてもらえて歓喜
		PlayAnimeAsync (CharaAnime.Glad, 7);
		yield return null;
		if(customer!=null) {
			GameController.ReleaseIsland2StackInfo(customer);
		}
		if(customer!=null) {
			if(customer.IsFacilityOrder(ref facilityItem, ref decoParam, ref state)){
				customer.TargetFacility = facilityItem;
				customer.ChangeState(state, decoParam);
			}else{

				Vector3 pos = Vector2.Lerp (GetPosition(), CustomerManager.sInstance.GetCenterParkExitPosition(), 0.1f);
				GotoCustomerRunningLiner(pos, Customer.TapEnableFlag, true);
				yield return null;
				GotoCustomerRunningLiner(CustomerManager.sInstance.GetCenterParkExitPosition(), Customer.TapEnableFlag, true);
				yield return null;
				customer.ChangeState(CharacterState.Customer_CruiseShipIn);
			}
		}else{
			character.ChangeState(state);
		}
	}
}
