/*
 * Plays the departure after a cancelled order. It waits out any Jump1 to Jump3 animation, plays
 * Heartbroken three times, then loops HeartbrokenWalk. A customer holding an Island2Stack slot
 * walks part way toward the center park exit, releases the slot and walks on to the exit. Then the
 * customer changes to Customer_CruiseShipIn with an ORDER_FAILED param.
 */
using System.Collections;
using UnityEngine;

public class CharacterState_Customer_OrderCancel : CharacterStateBase
{
	public CharacterState_Customer_OrderCancel(Character chara, CharacterAnimeManager anime, System.Object param, bool resume = false) : base(chara, anime, CharacterState.Customer_OrderCancel, CharacterStateType.Free)
	{
	}
	public override IEnumerator Routine(System.Object param, bool resumed)
	{
		// ジャンプ中なら終わるまで待つ
		while ( character.animeManager.CurrentAnime == CharaAnime.Jump1 || 
		        character.animeManager.CurrentAnime == CharaAnime.Jump2 || 
		        character.animeManager.CurrentAnime == CharaAnime.Jump3 ) {
			yield return null;
		}

		PlayAnimeAsync(CharaAnime.Heartbroken, 3, true);
		yield return null;
		animeManager.PlayLoop(CharaAnime.HeartbrokenWalk);
		
		// 帰路の移動
		Vector3 pos = Vector3.Lerp (GetPosition(), CustomerManager.sInstance.GetCenterParkExitPosition(), 0.1f);
		Customer customer = character.GetComponent<Customer>();
		// An index of -1 means no slot is held, so the walk legs and the release are skipped.
		if(customer.Island2StackInfoIndex!=-1) {
			character.WalkSpeed = 1.0f;
			GotoCustomerWalkLiner(pos, Customer.TapDisableFlag);
			yield return null;
			if(customer!=null) {
				GameController.ReleaseIsland2StackInfo(customer);
			}
			character.WalkSpeed = 1.0f;
			GotoCustomerWalkLiner(CustomerManager.sInstance.GetCenterParkExitPosition(), Customer.TapDisableFlag);
			yield return null;
		}
		if(customer!=null) {
			CharacterState_Customer_CruiseShipIn.PARAM routineParam = new CharacterState_Customer_CruiseShipIn.PARAM();
			routineParam.Kind = CharacterState_Customer_CruiseShipIn.PARAM.KIND.ORDER_FAILED;
			customer.ChangeState(CharacterState.Customer_CruiseShipIn, routineParam);
		}
	}
	/// <summary>
	/// Makes every move in this state use the heartbroken walk.
	/// </summary>
	public override CharaAnime _GetMoveAnime(float speed)
	{
		return CharaAnime.HeartbrokenWalk;
	}
}
