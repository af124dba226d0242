/*
 * Waits until cat coins reach 3000, plays two speeches, and then guides the player to the building
 * shop and the CRUISESHIP_EXTEND item. Update checks only the coin state, every frame. The other
 * states rely on their own methods.
 */
using UnityEngine;
using ExTables;

public class Tutorial_Island2_CruiseShip : TutorialBase2<Tutorial_Island2_CruiseShip>
{
	public enum StateList
	{
		WAIT_CATCOIN_OVER_3000,		//キャットコイン3000越えたらFOCUSへ
		AKINDOSPEECH52,				//「3000個貯まったな！　が、しかし」
		AKINDOSPEECH53,				//「船が修理中だ」「修理を発注しろ」
		WAIT_TAP_SHOP_BUTTON,		//ショップボタンタップ待ち
		WAIT_TAP_SHOP_ITEM,			//アイテムをタップ待ち
	}

	public static Tutorial_Island2_CruiseShip sInstance;

	public bool IsUnlockedCruiseShipShelf()
	{
		// Progress 1 is AKINDOSPEECH52, so the shelf counts as unlocked once the 3000-coin wait
		// has passed.
		if( 1 <= Progress )return true;
		return false;
	}
//----------
	public void WAIT_CATCOIN_OVER_3000()//NOTES Stateの対になる物
	{
		SaveProgress();
	}
//----------
	public void AKINDOSPEECH52()
	{
		SaveProgress();
		Speech( Tutorial.SpeechCatType.AKINDO, 52 );
	}
//----------
	public void AKINDOSPEECH53()
	{
		SaveProgress();
		Speech( Tutorial.SpeechCatType.AKINDO, 53 );
	}
//----------
	public void WAIT_TAP_SHOP_BUTTON()
	{
		SaveProgress();
		SetArrowOnShopButtonAndWait( ShopType.BUILDING );
	}
//----------
	public void WAIT_TAP_SHOP_ITEM()
	{
		SetArrowOnShopItemAndWait( ItemList.CRUISESHIP_EXTEND.ToString(), false, false, true, false );
	}


	protected override void Update()
	{
		base.Update();
		if ( sInstance == null ) {
			sInstance = this;
		}

		switch ( (StateList)Progress )
		{
		case StateList.WAIT_CATCOIN_OVER_3000:
			// Uses >=, so a balance already at 3000 or more advances on the first Update.
			if( 3000 <= PlayerController.GetCatCoin() ) NextTutorial( 0.0f );
			break;

		default:
			break;
		}
	}

}
