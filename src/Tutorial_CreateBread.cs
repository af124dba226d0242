/*
 * Teaches making bread at the bakery. SKIP0 quits when there is no bakery, or when the bakery is
 * already making something, has finished items, or the player holds BREAD or HONEYTOAST. A bakery
 * that is still being built is waited on in WAIT_BUILD. The main steps point at the bakery to open
 * its popup, show an explanation dialog, highlight the first item button and then the cook button,
 * and end with a speech. bakeryTransform is looked up on start and on resume, while manager is set
 * only in SKIP0.
 */
using UnityEngine;

public class Tutorial_CreateBread : TutorialBase2<Tutorial_CreateBread>
{
    public enum StateList
    {
        SKIP0,
        WAIT_BUILD,
        MSG1,
        WAIT_OPEN_POPUP,
        MSG2,
        FACILITY0,
        FACILITY1,
        WAIT2,
        MSG3,
    }

    private Transform bakeryTransform = null;
    private ProcessingFacilityManager manager = null;

    public override void OnTutorialStart()
    {
        _Initialize();
    }

    public override void OnTutorialResume(int progress)
    {
        _Initialize();
    }

    private void _Initialize()
    {
        bakeryTransform = TutorialUtility.GetBakery();
    }

    public void SKIP0()
    {
        // ベーカリーが見つからない
        if (bakeryTransform == null)
        {
            QuitTutorial();
            return;
        }

        // manager is read only here; the later steps work from bakeryTransform.
        manager = bakeryTransform.GetComponent<ProcessingFacilityManager>();

        // ベーカリーが建築中
        if (manager.IsBuilding)
        {
            MoveTutorial((int)StateList.WAIT_BUILD);
        }
        else
        {
            // すでに加工中 or 作り終わっている or パンを持っている。

            //すでに作っている
            var isCreating = manager.IsCreating;
            //できているものがある
            var hasCompletedItem = manager.HasCompletedItem;
            //パンを持っている
            var breadCount = PlayerController.GetItemCount(ItemList.BREAD);
            var honeyToastCount = PlayerController.GetItemCount(ItemList.HONEYTOAST);

            // Any one of these is enough: a player with one HONEYTOAST and no BREAD still skips
            // the tutorial.
            if (isCreating || hasCompletedItem || breadCount > 0 || honeyToastCount > 0)
            {
                QuitTutorial();
            }
            else
            {
                MoveTutorial((int)StateList.WAIT_OPEN_POPUP);
            }
        }
    }

    public void WAIT_BUILD()
    {
        WaitBuildCompletion(Tutorial.BuildingType.FACILITY);
    }

    public void MSG1()
    {
        Speech(Tutorial.SpeechCatType.CAT, 12, 0, true);
    }

    public void WAIT_OPEN_POPUP()
    {
        if (bakeryTransform == null)
        {
            QuitTutorial();
            return;
        }
        _MoveCamera();
        // The arrow is placed 3.5 units above and 4 units forward of the bakery, with BAKERY as
        // the popup name.
        ActiveArrowAndWaitPopupOpen(Tutorial.PopupType.FACILITY, bakeryTransform.transform, new Vector3(0, 3.5f, 4), "BAKERY");
    }

    public void MSG2()
    {
        OpenDialog("PROCESSTUTORIALTITLE1", "PROCESSTUTORIALCOMMENT1", "Tutorial_Bakery", string.Empty, false);
    }

    public void FACILITY0()
    {
        // The offset is the distance from WAIT_OPEN_POPUP to FACILITY0 in the enum, 5 - 3 = 2.
        PrevTutorialOffset = (int)StateList.FACILITY0 - (int)StateList.WAIT_OPEN_POPUP;
        ActiveArrowOnPopupItemAndWait(Tutorial.PopupType.FACILITY, "Button_0");
    }

    public void FACILITY1()
    {
        ActiveArrowAndWaitTapButton(Tutorial.ButtonType.FACILITY_COOK);
    }

    public void WAIT2()
    {
        NextTutorial(2);
    }

    public void MSG3()
    {
        Speech(Tutorial.SpeechCatType.CAT, 11, 0, true);
    }

    private void _MoveCamera()
    {
        // Adds 4 units of height to the bakery's local position and uses the near camera size.
        MoveCamera(bakeryTransform.transform.localPosition + new Vector3(0, 4, 0), TutorialBase.NEAR_CAMERA_SIZE);
    }
}
