/*
 * Teaches the order line. Once the shop is open and GetCatByebye is false, two visitors are added.
 * The tutorial waits until one stands on the shop mat, then an arrow on the order line button and
 * speeches lead into an explanatory dialog. Update advances the three waiting states
 * WAIT_SHOPOPEN, WAIT1 and WAIT_CLOSE_DIALOG; the other steps advance themselves or through the
 * base's waits.
 */
using System;
using UnityEngine;
using static Tutorial;

public class Tutorial_OrderForm : TutorialBase2<Tutorial_OrderForm>
{
    public void WAIT_SHOPOPEN()
    {

    }

    public void ADDCAT0()
    {
        this._AddCat();
    }

    public void WAIT0()
    {
        SaveProgress();
        NextTutorial(2);
    }

    public void ADDCAT1()
    {
        this._AddCat();
    }

    public void WAIT1()
    {
        SaveProgress();
    }

    public void MSG0()
    {
        Speech(SpeechCatType.CAT, 14, 0f, true);
    }

    public void BUTTON()
    {
        // The arrow sits 100 units above the order line button, and the step ends when
        // DialogOrderLine finishes opening.
        var button = line.Controller.m_OrderLineButton.transform;
        ActiveUIArrow(new Vector3(0, 100, 0), button);
        WaitFinishOpenDialog("DialogOrderLine");
    }

    public void MSG1()
    {
        Speech(SpeechCatType.CAT, 15, 0.1f, false);
    }

    public void DIALOG0()
    {
        OpenDialog("PARTINGTUTORIALTITLE1", "PARTINGTUTORIALCOMMENT1", "Tutorial_OrderForm", string.Empty, false);
    }

    public void WAIT_CLOSE_DIALOG()
    {

    }

    /// <summary>
    /// Used by both ADDCAT steps: each call saves, adds one visitor with SetVisitor's default
    /// arguments and advances.
    /// </summary>
    private void _AddCat()
    {
        SaveProgress();
        ShopLineManager.sInstance.SetVisitor();
        NextTutorial();
    }

    protected override void Update()
    {
        base.Update();

        // オーダーダイアログが閉じられた
        if (Progress == (int)StateList.WAIT_CLOSE_DIALOG && Singleton<DialogManager>.I.IsShowingDialog() == false)
        {
            NextTutorial();
        }

        // カウンター拡張済み. WAIT_CLOSE_DIALOG以外で抜けるのはここだけ.
        if (Progress == (int)StateList.WAIT1 && _IsAdjustedShop())
        {
            NextTutorial();
        }

        // ショップが開いた
        if (Progress == (int)StateList.WAIT_SHOPOPEN && IsShopOpend() && TutorialSaveManager.GetCatByebye() == false)
        {
            NextTutorial(2);
        }
    }

    private bool _IsAdjustedShop()
    {
        // A cat counts as standing on the mat when its distance is under 1, compared in 2D so z is
        // ignored. For example, an offset of (0.6, 0.7) gives 0.36 + 0.49 = 0.85, which is less
        // than 1 and passes.
        Vector2 standingPos = OrderShopPositionManager.sInstance.m_Mat.transform.position;
        foreach (var cat in ShopLineManager.sInstance.m_VisitCats)
        {
            Vector2 catPos = cat.GetCharaTrans().position;
            var posDiff = catPos - standingPos;
            if (posDiff.sqrMagnitude < 1.0f)
            {
                return true;
            }
        }
        return false;
    }

    public override bool IsAbort()
    {
        if (Progress == (int)StateList.WAIT_SHOPOPEN && TutorialSaveManager.GetCatByebye())
        {
            return true;
        }
        return false;
    }

    private enum StateList : int
    {
        WAIT_SHOPOPEN,
        ADDCAT0,
        WAIT0,
        ADDCAT1,
        WAIT1,
        MSG0,
        BUTTON,
        MSG1,
        DIALOG0,
        WAIT_CLOSE_DIALOG,
    }
}
