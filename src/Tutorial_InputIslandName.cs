/*
 * Docks the ship at home with touch disabled and the camera on the ship, shows two speeches, and
 * opens the island-name dialog. Once a name is saved, it shows two more speeches and waits for the
 * ship to be pushed. The dialog and ship callbacks are registered under TAG and act only at their
 * matching Progress: 5 for the dialog and 8 for the ship. Closing the dialog without a name
 * returns to WAIT_OPEN_DIALOG, and Update moves to WAIT_INPUT_NAME again whenever DialogIslandName
 * is frontmost.
 */
using UnityEngine;
using System;

public class Tutorial_InputIslandName : TutorialBase2<Tutorial_InputIslandName>
{
    /// <summary>
    /// The key used for registering and removing the dialog and ship callbacks.
    /// </summary>
    private static string TAG = "Tutorial_InputIslandName";

    public enum StateList
    {
        ENTER_PORT,
        EP_SPEECH22,
        SPEECH1,
        OPEN_DIALOG,
        WAIT_OPEN_DIALOG,
        WAIT_INPUT_NAME,
        SPEECH2,
        SPEECH8,
        WAIT_PUSH_BUTTON,
        UNREGIST_CALLBACK,
    }

    /*
     * 港に入る
     */
    public void ENTER_PORT()
    {
        // 入港チュートリアル(下の部分を消しちゃダメ)
        ShipController.I.StartEnterPort(() =>
        {
            // もう１つ前のチュートリアルのカメラ追従終了
            StopCameraTracking();
            // タッチ操作解除
            TouchController.m_TouchableFlag = true;
            // 次のチュートリアル実行
            NextTutorial(1.0f);
        });
        // タッチ操作禁止
        TouchController.m_TouchableFlag = false;
        // 船の着く位置にカメラ固定
        StartCameraTracking(ShipController.I.transform, new Vector2(0.0f, 0.0f), true);
    }

    /*
     * 「ここが俺達の島だにゃん」
     */
    public void EP_SPEECH22()
    {
        Speech(Tutorial.SpeechCatType.CAT, 22, 0f, true);
    }

    /*
     * 「まずは島の名前をつけよう」
     */
    public void SPEECH1()
    {
        Speech(Tutorial.SpeechCatType.SAILOR_CAT, 1, 0f, true);
    }

    public void OPEN_DIALOG()
    {
        // 「島名つけて」ダイアログを開く
        OpenDialogOfInputIslandName();
        // Advances straight to WAIT_OPEN_DIALOG, whose Update check sees the dialog once it is
        // frontmost.
        NextTutorial(0.0f);
    }

    public void WAIT_OPEN_DIALOG()
    {
        SaveProgress();
        ShipController.I.SetEnableShip(true);
    }

    /*
     * 島名を入力するまで待つ
     */
    public void WAIT_INPUT_NAME()
    {
    }

    /*
     * ベース
     */
    protected override void Update()
    {
        base.Update();

        if (Progress == 4
            && DialogManager.I.ForefrontPanel != null
            && DialogManager.I.ForefrontPanel.name == "DialogIslandName")
        {
            MoveTutorial(5, 0.1f);
        }

        // 船チュートリアルに進める
        if (Progress == 9)
        {
            NextTutorial(0.0f);
        }
    }

    public void OnCloseDialog()
    {
        if (Progress == 5)
        {
            MoveTutorial((int)StateList.WAIT_OPEN_DIALOG, 0.1f);
        }
    }

    /// <summary>
    /// The name itself is not used here; only being at Progress 5 matters. It marks registration as
    /// finished and jumps to SPEECH2.
    /// </summary>
    public void OnUpdateIslandName(string name)
    {
        if (Progress == 5)
        {
            FriendIslandController.HasRegisterFinished = true;
            MoveTutorial((int)StateList.SPEECH2, 0f);
        }
    }

    public void OpenDialogOfInputIslandName()
    {
        // The callbacks are registered before the dialog opens, so its close or update reaches
        // this tutorial.
        UpdateIslandNameDialog.AddCallback(TAG, OnCloseDialog, OnUpdateIslandName);
        UpdateIslandNameDialog.SetUp(true);
        UIController.OpenDialog("DialogIslandName");
    }

    public void ResumeInputIslandName()
    {
        OpenDialogOfInputIslandName();
    }

    /*
     * セーブ
     */
    public void SPEECH2()
    {
        SaveProgress();
        // Besides saving the tutorial progress, this also requests an auto-save on the next frame.
        AutoSave.SaveWhenNextFrame(true);
        ShipController.I.SetEnableShip(true);
        Speech(Tutorial.SpeechCatType.SAILOR_CAT, 2, 0f, true);
    }

    /*
     * 「島を出るのはもう簡単にゃ」
     */
    public void SPEECH8()
    {
        Speech(Tutorial.SpeechCatType.SAILOR_CAT, 8, 0f, true);
    }

    /*
     * 船を紹介し終えるのを待つ
     */
    public void WAIT_PUSH_BUTTON()
    {
        SaveProgress();

        ShipController.I.SetEnableShip(true);

        // 船を押す
        ShipController.RegisterOnPushShip(TAG, OnPushShipCallback);
        // 船に矢印
        line.ActiveGameArrow(new Vector3(5, 0, -2), Quaternion.Euler(0, 0, 270), ShipController.I.transform);
    }

    public void OnPushShipCallback()
    {
        if (Progress == 8)
        {
            NextTutorial(0.0f);
        }
    }

    public void UNREGIST_CALLBACK()
    {
        // Removes the ship callback registered in WAIT_PUSH_BUTTON; Update then advances past
        // Progress 9 at once.
        ShipController.UnregisterOnPushShip(TAG);
    }
}
