/*
 * Shared flow for the later order tutorials. WAIT0 spawns a visitor with the id from _GetOrderId,
 * and the camera follows it until it stands at the shop. The shop is then pointed at, and the
 * tutorial waits for the order to be cleared. Closing the order dialog before a clear sends
 * progress back to CAT0 for another try. visitorCatTransform links the steps and Update, and a
 * missing cat quits the tutorial.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class Tutorial_OrderBase : TutorialBase2<Tutorial_OrderBase>
{
    private bool cleared;
    private Transform visitorCatTransform;

    /// <summary>
    /// Subclasses return their order id here; without an override, -1 is passed to SetVisitor.
    /// </summary>
    protected virtual int _GetOrderId() { return -1; }

    public override void OnTutorialResume(int progress)
    {
        // Unlike Tutorial_Order, no visitor is spawned when none is kept, so the transform stays
        // null and the next guarded step quits.
        if (progress >= (int)StateList.WAIT1)
        {
            List<OrderIsland1CatManager> mountainCats = ShopLineManager.sInstance.m_VisitCats;
            if (mountainCats.Count > 0)
            {
                this.visitorCatTransform = mountainCats[0].GetCharaTrans();
            }
        }
    }

    public void WAIT0()
    {
        var spawnPos = ShopLineManager.sInstance.TutorialSpawnPos;
        OrderIsland1CharaManager orderCatManager = ShopLineManager.sInstance.SetVisitor(spawnPos, this._GetOrderId(), true, null, null, false);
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
        NextTutorial(0.1f);
    }

    public void MOVECAMERA0()
    {
        if (_IfQuitFromVisitorCat())
        {
            return;
        }

        var target = new Vector2(0, 1.5f);
        StartCameraTracking(visitorCatTransform, target, true);
        TouchController.m_TouchableFlag = false;
        // Touch remains off until Update sees the cat at the shop, or VISITOR0 or IsAbort turn it
        // back on.
        NextTutorial(2);
    }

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

    public void CLEAR_ORDER_WAIT()
    {
        WaitClearOrder();
    }

    public void WAIT_AND_QUIT()
    {
        SaveProgress();
        NextTutorial(3.0f);
    }

    /// <summary>依頼成功した瞬間、Tutorial中オーダーシートの矢印を操作するため必要</summary>
    public override void OnClearOrder(OrderIsland1CharaManager cat)
    {
        // The base gets null instead of the cat. Setting cleared makes IsAbort stop every state
        // except WAIT_AND_QUIT, and it blocks the return to CAT0.
        base.OnClearOrder(null);
        cleared = true;
    }

    public override void OnCloseShopOrderDialog()
    {
        base.OnCloseShopOrderDialog();
        // Closing the dialog without clearing the order moves back to CAT0 (index 4), which saves
        // progress and shows the shop arrow again.
        if (cleared == false)
        {
            int index = (int)StateList.CAT0;
            MoveTutorial(index, 0f);
        }
    }

    protected override void Update()
    {
        base.Update();
        // Once the cat reaches the shop during VISITOR0, tracking stops and touch is restored
        // before advancing to CAT0.
        if (Progress == (int)StateList.VISITOR0 && visitorCatTransform != null && TutorialUtility.IsAdjustShop(visitorCatTransform))
        {
            StopCameraTracking();
            TouchController.m_TouchableFlag = true;
            NextTutorial();
        }
    }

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
        // The same rule as in Tutorial_Order: a clear aborts every state except the closing wait,
        // and dummy level 5 or above aborts after restoring touch.
        if (this.cleared && this.Progress != (int)StateList.WAIT_AND_QUIT)
        {
            return true;
        }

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

    /// <summary>
    /// Positions run from WAIT0 as 0 to WAIT_AND_QUIT as 6. OnTutorialResume,
    /// OnCloseShopOrderDialog and the checks against Progress depend on these indices.
    /// </summary>
    private enum StateList
    {
        WAIT0,
        WAIT1,
        MOVECAMERA0,
        VISITOR0,
        CAT0,
        CLEAR_ORDER_WAIT,   //注文受注まち
        WAIT_AND_QUIT,      //少し待って終了
    }
}
