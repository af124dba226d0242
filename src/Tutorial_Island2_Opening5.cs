/*
 * Guides the player to buy and build a donut shop and then start cooking in it. Update caches the
 * shop's ProcessingFacilityManager once it exists, and the steps after the purchase use that
 * cached value.
 */
using System;
using UnityEngine;
using static Tutorial;

public class Tutorial_Island2_Opening5 : TutorialBase2<Tutorial_Island2_Opening5>
{
    public enum StateList
    {
        UNLOCK_FACILITY_SHELF, //工場にて船着き情報を解禁

        WAIT_PURCHASE_DONUTSHOP1, //ショップのビルボタンを指し示す
        WAIT_PURCHASE_DONUTSHOP2, //ドーナッツショップを指し示す
        WAIT_PURCHASE_DONUTSHOP3, //決定ボタンを指し示す

        WAIT_END_BUILD, //工場が出現するまで待機
        SPEECH59, //ルビーの会話
        WAIT_OPEN_POPUP, //ポップアップが開くまで待機
        WAIT_CREATE1, //3回クック待機
        WAIT_CREATE2, //クック11個待機
    }
    public static Tutorial_Island2_Opening5 sInstance = null;
    private ProcessingFacilityManager m_DonutShop = null;

    /// <summary>
    /// This returns true whenever Progress is zero or more and false for a negative value.
    /// </summary>
    public bool IsUnlockedBuildShelf()
    {
        // 工場の船着き情報のチュートリアル済み
        return (0 <= Progress);
    }

    public void UNLOCK_FACILITY_SHELF()
    {
        SaveProgress();
        // 工場のチュートリアル解禁
        NextTutorial();
    }

    public void WAIT_PURCHASE_DONUTSHOP1()
    {
        SetArrowOnShopButtonAndWait(ShopType.BUILDING);
    }
    public void WAIT_PURCHASE_DONUTSHOP2()
    {
        SetArrowOnShopItemAndWait(FACILITY_ID.DONUTSHOP.ToString(), true, false, false, false);
    }
    public void WAIT_PURCHASE_DONUTSHOP3()
    {
        WaitPurchaseObjectIfEndForceDisposition(FACILITY_ID.DONUTSHOP.ToString());
    }
    public void WAIT_END_BUILD() {
        SaveProgress();
    }
    public void SPEECH59()
    {
        SaveProgress();
        Speech(SpeechCatType.RED_EPRON_CAT, 59, 0f);
    }
    /// <summary>
    /// With no shop found, the popup step is skipped. If old-fashioned donuts are already cooking,
    /// the whole tutorial quits rather than asking the player to cook them again.
    /// </summary>
    public void WAIT_OPEN_POPUP()
    {
        SaveProgress();

        if (m_DonutShop == null)
        {
            NextTutorial();
            return;
        }
        if (m_DonutShop.IsCreatingItem(ItemList.DONUTOLDFASHIONED) == true)
        {
            QuitTutorial();
            return;
        }

        ActiveArrowAndWaitPopupOpen(PopupType.FACILITY, m_DonutShop.transform, new Vector3(0f, 3.5f, 4f), FACILITY_ID.DONUTSHOP.ToString());
    }
    public void WAIT_CREATE1()
    {
        PrevTutorialOffset = 1;
        ActiveArrowOnPopupItemAndWait(PopupType.FACILITY, "Button_0");
    }
    public void WAIT_CREATE2()
    {
        ActiveArrowAndWaitTapButton(Tutorial.ButtonType.FACILITY_COOK);
    }
    protected override void Update()
    {
        base.Update();
        if (sInstance == null)
        {
            sInstance = this;
        }

        // The shop is searched for every frame until it is found, because it only appears once the
        // purchase has been built.
        if (m_DonutShop == null)
        {
            Transform transform = TutorialUtility.GetDonutShop();
            if (transform != null)
            {
                m_DonutShop = transform.GetComponent<ProcessingFacilityManager>();
            }
        }

        StateList state = (StateList)Progress;
        switch(state)
        {
            case StateList.WAIT_END_BUILD:
                // WAIT_END_BUILD has no exit of its own and advances only when the cached shop
                // reports IsOpening.
                if (m_DonutShop != null && m_DonutShop.IsOpening)
                {
                    NextTutorial();
                }
                break;
            default:
                break;
        }
    }
}
