/*
 * Line-waiting state for a customer who has not reached slot 0. It refreshes an active order line
 * dialog, runs to the Island2StackInfo position from param, faces its direction, and then checks
 * every frame. A set OrderCancelFlag moves the customer to Customer_OrderCancel, and slot index 0
 * hands it to Customer_WaitLine. Otherwise, while no blank slot is found, a random timer of 10 to
 * 20 seconds counts down and triggers a brief look-around.
 */
using System.Collections;
using UnityEngine;

public class CharacterState_Customer_WaitStand : CharacterStateBase
{
	public CharacterState_Customer_WaitStand(Character chara, CharacterAnimeManager anime, System.Object param, bool resume = false) : base(chara, anime, CharacterState.Customer_WaitStand, CharacterStateType.Free)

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

		// 突っ切る時間
		float waitTime = UnityEngine.Random.Range(10.0f, 20.0f);

		GameController.Island2StackInfo info = (GameController.Island2StackInfo)param;

		if(info==null){
			ChangeState(CharacterState.Customer_Walk);
			yield return null;
		}
		// 並んでる位置へ行く
		GotoCustomerRunningLiner(info.Pos, Customer.TapDisableFlag, true);
		yield return null;

		// 並んでる位置を向いて待機。時々うろうろ。注文したらもう追わない
		character.Direction = info.Direction;
		PlayLoop(CharaAnime.Wait);
		yield return null;
		while (true) {
			Customer customer = character.GetComponent<Customer>();
			if(customer!=null){
				if(customer.OrderCancelFlag){
					ChangeState(CharacterState.Customer_OrderCancel);
					yield break;
				}
				// Slot 0 hands the customer to Customer_WaitLine with island2StackInfo[0] as its
				// param.
				if(customer.Island2StackInfoIndex==0) {
					customer.ChangeState(CharacterState.Customer_WaitLine, GameController.island2StackInfo[0]);
				}else{
					// The countdown only runs while GetBlankIsland2StackInfo returns -1; for any
					// other result the timer keeps its value.
					if(GameController.GetBlankIsland2StackInfo(customer, false, true)==-1) {
						waitTime -= Time.deltaTime;
						if(waitTime<=0.0f) {
							waitTime = UnityEngine.Random.Range(10.0f, 20.0f);
							// Range(0,4) gives 0 to 3, one per diagonal pose: left-front,
							// right-front, right-back and left-back. Each pose waits half a second
							// to a second and then turns back to the slot direction.
							int rand = UnityEngine.Random.Range(0,4);
							// とりあえず
							if(rand==0) {
								character.SetLeft();
								character.SetFront();
								yield return null;
								PlayLoop(CharaAnime.Wait);
								WaitForSecond(UnityEngine.Random.Range(0.5f, 1.0f));
								yield return null;
								character.Direction = info.Direction;
								yield return null;
								PlayLoop(CharaAnime.Wait);
								yield return null;
							}
							if(rand==1) {
								character.SetRight();
								character.SetFront();
								yield return null;
								PlayLoop(CharaAnime.Wait);
								WaitForSecond(UnityEngine.Random.Range(0.5f, 1.0f));
								yield return null;
								character.Direction = info.Direction;
								yield return null;
								PlayLoop(CharaAnime.Wait);
								yield return null;
							}
							if(rand==2) {
								character.SetRight();
								character.SetBack();
								yield return null;
								PlayLoop(CharaAnime.Wait);
								WaitForSecond(UnityEngine.Random.Range(0.5f, 1.0f));
								yield return null;
								character.Direction = info.Direction;
								yield return null;
								PlayLoop(CharaAnime.Wait);
								yield return null;
							}
							if(rand==3) {
								character.SetLeft();
								character.SetBack();
								yield return null;
								PlayLoop(CharaAnime.Wait);
								WaitForSecond(UnityEngine.Random.Range(0.5f, 1.0f));
								yield return null;
								character.Direction = info.Direction;
								yield return null;
								PlayLoop(CharaAnime.Wait);
								yield return null;
							}
						}
					}
				}
			}
			yield return null;
		}
	}
}
