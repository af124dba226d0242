/*
 * Runs the first order tutorial. A visitor cat is spawned at the tutorial spawn point, and the
 * camera follows it to the shop. The player is then pointed at the shop, the order is explained in
 * a dialog, and the tutorial waits until the order is cleared. visitorCatTransform is shared by
 * the steps and Update; once it is null, the guarded steps quit. Quitting opens the shop if it is
 * not open yet.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using static Tutorial;

public class Tutorial_Order : TutorialBase2<Tutorial_Order>
{
    private Transform visitorCatTransform;
    /// <summary>
    /// Set by OnClearOrder and read by IsAbort to stop every state except the final wait.
    /// </summary>
    private bool cleared;

    /// <summary>
    /// The visitor transform is not saved; on resume from WAIT1 on it is retaken as the first
    /// visiting cat (the save keeps the visitors); with none kept the visitor is sent to the shop
    /// again.
    /// </summary>
    public override void OnTutorialResume(int progress)
    {
        // States before WAIT1 need no restore, because WAIT0 spawns the cat itself.
        if (progress >= (int)StateList.WAIT1)
        {
            List<OrderIsland1CatManager> mountainCats = ShopLineManager.sInstance.m_VisitCats;
            if (mountainCats.Count > 0)
            {
                this.visitorCatTransform = mountainCats[0].GetCharaTrans();
            }
            else
            {
                // If this also returns null, visitorCatTransform stays null, and the next step
                // guarded by _IfQuitFromVisitorCat quits the tutorial.
                OrderIsland1CharaManager orderCatManager = ShopLineManager.sInstance.SetVisitor(ShopLineManager.sInstance.TutorialSpawnPos, 0, true, null, null, false);
                if (orderCatManager != null)
                {
                    this.visitorCatTransform = orderCatManager.GetCharaTrans();
                }
            }
        }
    }

    public void MSG0()
    {
        Speech(SpeechCatType.CAT, 7, 0.0f, true);
    }

    public void WAIT0()
    {
        var spawnPos = ShopLineManager.sInstance.TutorialSpawnPos;
        // Order id 0 is requested. A null manager means no visitor could be placed, so the
        // tutorial quits instead of advancing with no cat to follow.
        OrderIsland1CharaManager orderCatManager = ShopLineManager.sInstance.SetVisitor(spawnPos, 0, true, null, null, false);
        if (orderCatManager == null)
        {
            this.QuitTutorial();
            return;
        }
        visitorCatTransform = orderCatManager.GetCharaTrans();
        NextTutorial();
    }

    public void WAIT1()
    {
        SaveProgress();
        NextTutorial(1.0f);
    }

    public void MOVECAMERA0()
    {
        if (_IfQuitFromVisitorCat())
        {
            return;
        }

        var target = new Vector2(0, 1.5f);
        StartCameraTracking(visitorCatTransform, target, true);
        // Touch stays off while the camera tracks the cat. It is turned back on by Update when the
        // cat reaches the shop, by VISITOR0 when the cat is gone, or by IsAbort.
        TouchController.m_TouchableFlag = false;
        NextTutorial(2);
    }

    /// <summary>
    /// VISITOR0 itself only saves progress; Update ends it when the cat stands at the shop.
    /// </summary>
    public void VISITOR0()
    {
        if (_IfQuitFromVisitorCat())
        {
            TouchController.m_TouchableFlag = true;
            return;
        }

        SaveProgress();
    }

    public void CAT0()
    {
        if (_IfQuitFromVisitorCat())
        {
            return;
        }

        SaveProgress();
        SetArrowOnShop();
    }

    public void SHOP_OPEN_WAIT()
    {
        WaitOrderShopOpened();
    }

    public override void OnOrderShopFinishOpen(OrderIsland1CharaManager cat)
    {
        base.OnOrderShopFinishOpen(cat);
        // The jump is made only when the shop finishes opening before SHOP_OPEN_WAIT (Progress 0
        // to 5), so the player goes straight to MSG1. At SHOP_OPEN_WAIT itself, that step's own
        // wait handles the opening.
        if (this.Progress < (int)StateList.SHOP_OPEN_WAIT)
        {
            this.MoveTutorial((int)StateList.MSG1, 0.5f);
        }
    }

	public void MSG1()
	{
        Speech(SpeechCatType.VISITOR_CAT, 8, 1.4f, false);
	}

	public void DIALOG0()
	{
		OpenDialog( "ORDERTUTORIALTITLE1", "ORDERTUTORIALCOMMENT1", "TutorialAnime_Order", "Tutorial_Order", false );
	}

    public void SHOP0()
    {
        // The offset is 9 - 5 = 4, the distance from CAT0 to SHOP0 in StateList.
        PrevTutorialOffset = (int)StateList.SHOP0 - (int)StateList.CAT0;
        ActiveArrowOnPlayerShopItemAndWait("Item");
    }

    public void CLEAR_ORDER_WAIT()
    {
        // The offset is 10 - 5 = 5, the distance from CAT0 to CLEAR_ORDER_WAIT.
        PrevTutorialOffset = (int)StateList.CLEAR_ORDER_WAIT - (int)StateList.CAT0;
        WaitClearOrder();
    }

    public void WAIT_AND_QUIT()
    {
        SaveProgress();
        NextTutorial(3.0f);
    }

    protected override void Update()
    {
        base.Update();
        // When the tracked cat is at the shop, touch is restored and camera tracking stops before
        // advancing to CAT0.
        if (Progress == (int)StateList.VISITOR0 && visitorCatTransform != null && TutorialUtility.IsAdjustShop(visitorCatTransform))
        {
            TouchController.m_TouchableFlag = true;
            StopCameraTracking();
            NextTutorial();
        }
    }

    /// <summary>
    /// Guard shared by the steps that need the cat: a missing cat quits the tutorial, and the
    /// caller must return right away.
    /// </summary>
    private bool _IfQuitFromVisitorCat()
    {
        // 待ちわびて猫が帰宅するとNULLになる
        if (visitorCatTransform == null)
        {
            QuitTutorial();
            return true;
        }
        return false;
    }

    public override bool IsAbort()
    {
        // After the order is cleared, every state except WAIT_AND_QUIT aborts, so only the closing
        // wait outlives the clear.
        if (this.cleared && this.Progress != (int)StateList.WAIT_AND_QUIT)
        {
            return true;
        }

        // At dummy level 5 or above the tutorial aborts. MOVECAMERA0 and VISITOR0 are the states
        // where touch may be off, so it is restored first.
        if (PlayerController.GetDummyLevel() >= 5)
        {
            if (this.Progress == (int)StateList.VISITOR0 || this.Progress == (int)StateList.MOVECAMERA0)
            {
                TouchController.m_TouchableFlag = true;
            }
            return true;
        }

        return false;
    }

    public override void OnClearOrder(OrderIsland1CharaManager cat)
    {
        base.OnClearOrder(cat);
        cleared = true;
    }

    /// <summary>
    /// The first order ends the shop's present box: the shop opens (visitors can queue at it from
    /// now on) and shows its counter.
    /// </summary>
    public override void OnTutorialQuit()
    {
        base.OnTutorialQuit();
        // The IsOpened check keeps a quit after the shop is already open from opening it and
        // setting its position again.
        if (!ShopLevelController.IsOpened())
        {
            ShopLevelController.Open();
            OrderShopPositionManager.sInstance.SetShop(false);
        }
    }

    /// <summary>
    /// Progress values are positions in this enum: MSG0 is 0, VISITOR0 is 4, CAT0 is 5,
    /// SHOP_OPEN_WAIT is 6 and WAIT_AND_QUIT is 11.
    /// </summary>
    public enum StateList
    {
        MSG0,
        WAIT0,
        WAIT1,
        MOVECAMERA0,
        VISITOR0,
        CAT0,
        SHOP_OPEN_WAIT,
        MSG1,
        DIALOG0,
        SHOP0,
        CLEAR_ORDER_WAIT,   //注文受注まち
        WAIT_AND_QUIT,      //少し待って終了
    };
}
