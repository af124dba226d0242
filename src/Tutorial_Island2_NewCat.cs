/*
 * Waits until 5 orders have been cleared in total, plays cat speech 68, and then guides the player
 * to the building shop and the DRARIVAN item. Update checks only the order-count state, every
 * frame.
 */
using UnityEngine;
using ExTables;

public class Tutorial_Island2_NewCat : TutorialBase2<Tutorial_Island2_NewCat>
{
	public enum StateList
	{
		WAIT_CLEAR_ORDER_COUNT_5,		//オーダー5回クリアで次へ
		SPEECH68,						//「５回目の～　老猫を雇おう」
		WAIT_TAP_SHOP_BUTTON,			//ショップボタンタップ待ち
		WAIT_TAP_SHOP_ITEM,				//アイテムをタップ待ち
	}

	public static Tutorial_Island2_NewCat sInstance;
//----------
	public void WAIT_CLEAR_ORDER_COUNT_5()//NOTES Stateの対になる物
	{
		SaveProgress();
	}
//----------
	public void SPEECH68()
	{
		SaveProgress();
		Speech( Tutorial.SpeechCatType.CAT, 68 );
	}
//----------
	public void WAIT_TAP_SHOP_BUTTON()
	{
		SetArrowOnShopButtonAndWait( ShopType.BUILDING );
	}
//----------
	public void WAIT_TAP_SHOP_ITEM()
	{
		SetArrowOnShopItemAndWait( ItemList.DRARIVAN.ToString(), false, false, true, false );
	}


	protected override void Update()
	{
		base.Update();
		if ( sInstance == null ) {
			sInstance = this;
		}

		switch ( (StateList)Progress )
		{
		case StateList.WAIT_CLEAR_ORDER_COUNT_5:
			// Reads the same TotalOrder counter that the makeover-shop tutorial checks against 15.
			if( 5 <= CustomerManager.sInstance.LotContoller.TotalOrder ) NextTutorial( 0.0f );
			break;

		default:
			break;
		}
	}

}
