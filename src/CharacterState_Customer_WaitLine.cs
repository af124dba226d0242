/*
 * On entry, refreshes the order line dialog if it is active in the hierarchy and takes the
 * Island2StackInfo passed as param. It then polls every frame and switches to Customer_OrderCancel
 * as soon as the Customer's OrderCancelFlag is set.
 */
using System.Collections;
using UnityEngine;

public class CharacterState_Customer_WaitLine : CharacterStateBase
{
	public CharacterState_Customer_WaitLine(Character chara, CharacterAnimeManager anime, System.Object param, bool resume = false) : base(chara, anime, CharacterState.Customer_WaitLine, CharacterStateType.Free)

	{
		DefaultTapReaction = TapReactionContext.CreateImmediate(()=>{
			chara.TapOpenShop();
		});
	}
	public override IEnumerator Routine(System.Object param, bool resumed)
	{
		// 注文時はダイアログを更新
		OrderLineDialog dialog = UIController.GetDialog<OrderLineDialog> ("DialogOrderLine");
		if (dialog != null) {
			if (dialog.gameObject.activeInHierarchy) {
				dialog.UpdateOrderLine();
			}
		}

		GameController.Island2StackInfo info = (GameController.Island2StackInfo)param;

		// A null param asks for Customer_Walk instead of waiting in line.
		if(info==null){
			ChangeState(CharacterState.Customer_Walk);
			yield return null;
		}
		Customer customer = character.GetComponent<Customer>();
		while (true) {
			if(customer!=null){
				if(customer.OrderCancelFlag){
					ChangeState(CharacterState.Customer_OrderCancel);
					yield break;
				}
			}
			yield return null;
		}
	}
}
