/*
 * The constructor clears the Customer's landing flag and places the character at the ship door,
 * taking the depth from whether the param index is zero. The routine opens the door and closes it
 * over one second. It then jumps the character to NewCustomerPos with the same depth rule. Finally
 * it either goes to order cancel, or sets the landing flag and changes to
 * Customer_EventNewCustomer.
 */
using System.Collections;
using UnityEngine;

public class CharacterState_Customer_EventNewCustomerJump : CharacterStateBase
{
	private Customer customer;
	/// <summary>
	/// Stays 0 when param is null, which selects the EVENT depth.
	/// </summary>
	private int index;
	public CharacterState_Customer_EventNewCustomerJump(Character chara, CharacterAnimeManager anime, System.Object param, bool resume = false) : base(chara, anime, CharacterState.Customer_EventNewCustomerJump, CharacterStateType.Free)
	{	
		customer = chara.GetComponent<Customer>();
		if(customer!=null) {
			customer.LandingFlag = false;
		}

		if(param!=null){
			index = (int)param;
		}

		Vector3 pos = CruiseShipManager.sInstance.GetDoorPosition();
		if(index==0){ //イベント客か？
			pos.z = CruiseShipManager.EVENT;
		}else{
			pos.z = CruiseShipManager.PORT_OUT;
		}
		SetPosition(pos);
	}
	public override IEnumerator Routine(System.Object param, bool resumed)
	{
		// 船の扉開け
		CruiseShipManager.sInstance.OpenDoor();


		character.Direction = Character.DIRECTION.Left;
		PlayAnimeAsync(CharaAnime.Wait);
		yield return null;

		// 扉を閉じる
		CruiseShip ship = CruiseShipManager.sInstance.CurrentCruiseShip();
		if (ship!=null) {
			ship.AsyncDoorClose(1.0f);
		}

		// プレイヤーの正面に出現する
		Vector3 position = customer.NewCustomerPos;
		if(index==0){ // イベント客か？
			// Keeps the customer's depth offset from the port exit but moves it onto the chosen
			// layer; e.g. NewCustomerPos.z being 3 above GetPortOutGo().z ends at EVENT + 3.
			position.z = CruiseShipManager.EVENT + (customer.NewCustomerPos.z-CruiseShipManager.sInstance.GetPortOutGo().z);
		}else{
			position.z = CruiseShipManager.PORT_OUT + (customer.NewCustomerPos.z-CruiseShipManager.sInstance.GetPortOutGo().z);
		}
		PlayJumpMotionAsync(position);
		yield return null;

		// ジャンプ終了後は前を向く
		character.Direction = Character.DIRECTION.Left;
		PlayAnimeAsync(CharaAnime.Wait);
		yield return null;

		if (customer!=null) {
			if(customer.OrderCancelFlag){
				// キャンセルならキャンセルが良い
				customer.ChangeState(CharacterState.Customer_OrderCancel);
				yield break;
			}
			customer.LandingFlag = true;
		}
		ChangeState(CharacterState.Customer_EventNewCustomer, null);

		yield return null;
		
		while (true) {
			yield return null;
		}
	}
}
