/*
 * Leads the player to buy a BAKERY from the BUILDING shop; if a bakery already exists, START0
 * quits at once. IsAbort reports true when a bakery is found at any step other than WAIT_PURCHASE.
 * A bakery bought outside the guided steps therefore ends the tutorial, while the one being placed
 * during WAIT_PURCHASE does not.
 */
using UnityEngine;

public class Tutorial_Bakery : TutorialBase2<Tutorial_Bakery>
{
    public enum StateList
    {
        START0,
        MSG0,
        SHOP0,
        SHOP1,
        WAIT_PURCHASE,
    }

    public void START0()
    {
        if (TutorialUtility.GetBakery() != null)
        {
            QuitTutorial();
            return;
        }
        NextTutorial();
    }

    public void MSG0()
    {
        Speech(Tutorial.SpeechCatType.AKINDO, 8, 0, true);
    }

    public void SHOP0()
    {
        SetArrowOnShopButtonAndWait(ShopType.BUILDING);
    }

    public void SHOP1()
    {
        SetArrowOnShopItemAndWait("BAKERY", true, false, false, false);
    }

    public void WAIT_PURCHASE()
    {
        WaitPurchaseObjectIfEndForceDisposition("BAKERY");
    }

    public override bool IsAbort()
    {
        return Progress != (int)StateList.WAIT_PURCHASE && TutorialUtility.GetBakery() != null;
    }
}
