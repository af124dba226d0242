/*
 * Waits until 15 orders have been cleared in total, then plays speech 54.
 * IsUnlockedMakeoverShopShelf reports true from Progress 1 onward, that is, once the order count
 * has been reached.
 */
using UnityEngine;
using ExTables;

public class Tutorial_Island2_MakeoverShop : TutorialBase2<Tutorial_Island2_MakeoverShop>
{
	public enum StateList
	{
		WAIT_CLEAR_ORDER_COUNT_15,		//オーダー15回クリアで次へ
		AKINDOSPEECH54,					//「15回目の～ミシンを作ろう」
	}

	public static Tutorial_Island2_MakeoverShop sInstance;

	public bool IsUnlockedMakeoverShopShelf()
	{
		if( 1 <= Progress )return true;
		return false;
	}
//----------
	public void WAIT_CLEAR_ORDER_COUNT_15()//NOTES Stateの対になる物
	{
		SaveProgress();
	}
//----------
	public void AKINDOSPEECH54()
	{
		SaveProgress();
		Speech( Tutorial.SpeechCatType.AKINDO, 54 );
	}

	protected override void Update()
	{
		base.Update();
		if ( sInstance == null ) {
			sInstance = this;
		}

		switch ( (StateList)Progress )
		{
		case StateList.WAIT_CLEAR_ORDER_COUNT_15:
			// Uses >=, so a total already at 15 or more advances on the first Update.
			if( 15 <= CustomerManager.sInstance.LotContoller.TotalOrder ) NextTutorial( 0.0f );
			break;

		default:
			break;
		}
	}

}
