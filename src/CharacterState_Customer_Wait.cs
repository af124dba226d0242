/*
 * Wait state where a tap opens the shop. Each frame it fetches the Customer component and calls
 * GameController.GetBlankIsland2StackInfo with true, and it never leaves the loop on its own.
 */
using System.Collections;
using UnityEngine;

public class CharacterState_Customer_Wait : CharacterStateBase
{
	public CharacterState_Customer_Wait(Character chara, CharacterAnimeManager anime, System.Object param, bool resume = false) : base(chara, anime, CharacterState.Customer_Wait, CharacterStateType.Free)
	{
		DefaultTapReaction = TapReactionContext.CreateImmediate(()=>{
			chara.TapOpenShop();
		});
	}
	public override IEnumerator Routine(System.Object param, bool resumed)
	{
		// 列を解放してウロウロさせる
		while (true) {
			Customer customer = character.GetComponent<Customer>();
			GameController.GetBlankIsland2StackInfo(customer, true);
			yield return null;
		}
	}
}
