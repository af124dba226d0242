/*
 * Guides the player through repairing a broken rod. After LetsFishing ends, it waits for the
 * broken-rod caution to close, quits fishing, and shows merchant speech 20. It then points arrows
 * in turn at the rod repair box, the button of the rod in use, and the repair button. Update polls
 * static flags that the static On* callbacks set from outside. Each of the three tap flags is
 * cleared by the step before the one that waits on it, so a tap made earlier cannot skip that
 * wait.
 */
using UnityEngine;

public class Tutorial_FishingRepairRod : TutorialBase2<Tutorial_FishingRepairRod>
{
    public enum StateList
    {
        WAIT_TUTORIAL_OF_LETS_FISHING,
        WAIT_BROKEN_DIALOG,
        SPEECH20,
        WAIT_TAP_ROD_REPAIR_POINT,
        WAIT_TAP_ROD,
        WAIT_TAP_REPAIR_BUTTON,
    }

    /// <summary>
    /// HasClosedBrokenDialog is never cleared here, so a caution closed before Progress 1 lets that
    /// wait pass at once.
    /// </summary>
    static bool HasClosedBrokenDialog;
    static bool HasTappedRodRepairPoint;
    static bool HasTappedCurrentRod;
    static bool HasTappedRepairButton;

    /*
     * [釣り]進捗確認
     */
    public void WAIT_TUTORIAL_OF_LETS_FISHING()
    {
    }

    /*
     * 壊れた竿確認
     */
    public void WAIT_BROKEN_DIALOG()
    {
    }

    /*
     * 「竿を直せるところがありそうだにゃ」
     */
    public void SPEECH20()
    {
        SaveProgress();
        Speech(Tutorial.SpeechCatType.AKINDO, 20, 0f, false);
        HasTappedRodRepairPoint = false;
    }

    public void WAIT_TAP_ROD_REPAIR_POINT()
    {
        SaveProgress();

        // 竿直し台探す
        Transform box = GameObject.Find("Game").transform.FindChild("FishingPointLocater/FishingPoint/RodBox");

        // 竿直し台に矢印出す
        Vector3 offset = new Vector3(0, 3, -1);
        // The arrow sits 3 units above the RodBox and at -1 on z.
        line.ActiveGameArrow(offset, box);
        HasTappedCurrentRod = false;
    }

    public void WAIT_TAP_ROD()
    {
        SaveProgress();

        // どの色の竿を持ってるか
        int rodIndex = FishingController.GetUsingRodIndex();

        // 現在の竿に矢印出す
        Transform button = GameObject.Find("UI").transform.FindChild("FishingRodPopUp/Menu/FrontPage/Button_" + rodIndex);
        Vector3 offset = new Vector3(0, -100, -1);
        line.ActiveUIArrow(offset, Quaternion.Euler(new Vector3(0, 0, 180)), button);
        HasTappedRepairButton = false;
    }

    public void WAIT_TAP_REPAIR_BUTTON()
    {
        // なおすボタンに矢印出す
        Transform button = GameObject.Find("UI").transform.FindChild("FishingRodPopUp/Info/RepairButton");
        Vector3 offset = new Vector3(0, 160, -1);
        line.ActiveUIArrow(offset, button);
    }

    /*
     * Base
     */
    protected override void Update()
    {
        base.Update();
        switch (Progress)
        {
            case 0:
                if (TutorialController.IsTutorialEnd("LetsFishing"))
                {
                    NextTutorial(0.0f);
                }
                break;
            case 1:
                if (HasClosedBrokenDialog)
                {
                    FishingPoint.Quit();
                    NextTutorial(1.0f);
                }
                break;
            case 3:
                if (HasTappedRodRepairPoint)
                {
                    NextTutorial(0.0f);
                }
                break;
            case 4:
                if (HasTappedCurrentRod)
                {
                    NextTutorial(0.0f);
                }
                break;
            case 5:
                if (HasTappedRepairButton)
                {
                    NextTutorial(0.0f);
                }
                break;
        }
    }

    public static void OnCloseCaution()
    {
        HasClosedBrokenDialog = true;
    }

    public static void OnTapRodRepairPoint()
    {
        HasTappedRodRepairPoint = true;
    }

    /// <summary>
    /// Only a tap on the rod currently in use counts; taps on other rods leave the flag unset.
    /// </summary>
    public static void OnTapRod(ItemList itemList)
    {
        if (itemList == FishingController.sInstance.m_UsingRod)
        {
            HasTappedCurrentRod = true;
        }
    }

    public static void OnTapRepairButton()
    {
        HasTappedRepairButton = true;
    }

    /// <summary>
    /// Start and resume both call GetDiffTime, so a resumed tutorial gets the same setup call as a
    /// fresh one.
    /// </summary>
    public override void OnTutorialStart()
    {
        FishingRodDialog.sInstance.GetDiffTime();
    }

    public override void OnTutorialResume(int progress)
    {
        FishingRodDialog.sInstance.GetDiffTime();
    }
}
