/*
 * Walks the player through getting a mission board. It waits for the MISSION function to unlock,
 * gives speech 56, points at the BUILDING shop button and then at the MISSIONBOARD item, waits for
 * the purchase, then gives speeches 57 to 59. Update drives the waiting steps by Progress, whose
 * values follow StateList order: 0 is WAIT_RELEASE, and 2 to 4 are SHOP, SHOP0 and WAIT_BUY. Most
 * steps call SaveProgress before acting.
 */
using UnityEngine;
using static Tutorial;

public class Tutorial_LetsMission : TutorialBase2<Tutorial_LetsMission>
{
	public enum StateList
	{
		WAIT_RELEASE,      //開放待ち
		SPEECH56,          //ムツゴロー先生のアドバイス開始
        SHOP,              //初心者ショップ開始
		SHOP0,             //掲示板購入直前
		WAIT_BUY,          //購入自立直前(ショップ買い物待ち)
		SPEECH57,          //使い方
		SPEECH58,          //依頼の受けかた
		SPEECH59,          //報酬受け取り方
	}

	//-----------------------------

	//開放待ち
	public void WAIT_RELEASE()
	{

	}

	//ムツゴロー先生のアドバイス開始
	public void SPEECH56()
	{
		SaveProgress();
		Speech(SpeechCatType.AKINDO, 56, 0f, true);
	}

	public void SHOP()
	{
		SetArrowOnShopButtonAndWait(ShopType.BUILDING);
	}

	public void SHOP0()
	{
        SaveProgress();

        // When a transform named MISSIONBOARD already exists among the mission boards, the item
        // arrow is skipped and the tutorial goes straight on to WAIT_BUY.
        if (IsBuy() == false)
        {
            //ドリーム
            SetArrowOnShopItemAndWait(ItemList.MISSIONBOARD.ToString(), false, false, false, false);
        }
        else
        {
            NextTutorial(0);
        }
	}

	//購入待機
	public void WAIT_BUY()
	{
        SaveProgress();

        // Waits on the MISSIONBOARD purchase; Update can also advance this step once a board has
        // been placed.
        WaitPurchaseObjectIfEndForceDisposition("MISSIONBOARD");
	}

	//使い方
	public void SPEECH57()
	{
		SaveProgress();
		Speech(SpeechCatType.AKINDO, 57, 0f, true);
	}
	
	//依頼の受け方
	public void SPEECH58()
	{
		SaveProgress();
		Speech(SpeechCatType.AKINDO, 58, 0f, true);
	}

	//報酬の受け取り方
	public void SPEECH59()
	{
		SaveProgress();
		Speech(SpeechCatType.AKINDO, 59, 0f, true);
	}

    protected override void Update()
    {
        base.Update();

        // Progress 0 waits for the MISSION unlock. Progress 2, 3 or 4 advance once a board is
        // placed, the shop dialog is closed and no placement mode is active, so a board bought and
        // placed early does not leave the player stuck on shop arrows.
        switch(Progress){
            case 0:
                if(FunctionController.I.IsFunctionUnlocked(FunctionType.MISSION)){
                    NextTutorial(0);
                }
                break;

            case 2:
            case 3:
            case 4:
                {
                    bool dialog_open = UIController.IsDialogOpened("DialogSHOP");
                    bool building_count = 0 < GameController.sInstance.MissionBoardBox.transform.childCount;
                    if( TouchController.sInstance.MovingModeFlag == false   // 置く操作先にいない. 
                     && dialog_open == false                                // ショップが開いていない. 
                     && building_count){                                    // 設置している. 
                            NextTutorial(0) ;
                     }
                }
                break ;
        }
    }

    /// <summary>
    /// The board counts as bought when any mission board transform has exactly the MISSIONBOARD
    /// item name; with no boards the loop never runs and the result is false.
    /// </summary>
    private bool IsBuy()
    {
        var itemName = ItemList.MISSIONBOARD.ToString();
        var missionBoardTrans = GameController.GetMissionBoardTransforms();
        foreach (Transform it in missionBoardTrans)
        {
            if (it.name == itemName)
            {
                return true;
            }
        }
        return false;
    }
}
