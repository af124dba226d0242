/*
 * On the first map, once the broken staircase has been opened, it shows cat speech 26 and a how-to
 * dialog. It then moves the camera to the GODDESSSTATUES object under Game and puts an arrow over
 * it until OnTapGoddessStatues sets the static flag. If the statue is not found, the camera and
 * arrow steps end the tutorial.
 */
using UnityEngine;

public class Tutorial_HowToGoddess : TutorialBase2<Tutorial_HowToGoddess>
{
    /// <summary>
    /// This is never reset here, so a tap before the ARROW state makes Progress 4 pass on the next
    /// Update.
    /// </summary>
    static bool m_HasTappedGoddessStatues = false;

    enum StateList
    {
        WAIT_REPAIR_SLOPE,
        MSG1,
        HOW_TO_DIALOG,
        MOVECAMERA,
        ARROW,
    }

    /*
     * 坂馬車の修理が完了するのを待つ
     */
    public void WAIT_REPAIR_SLOPE()
    {
    }

    /*
     * 「この島にも女神像があるにゃ。」
     */
    public void MSG1()
    {
        SaveProgress();
        Speech(Tutorial.SpeechCatType.CAT, 26, 0f, true);
    }

    /*
     * 女神像の説明ダイアログの表示
     */
    public void HOW_TO_DIALOG()
    {
        OpenDialog(
            "STARDROPTUTORIALTITLE1",
            "STARDROPTUTORIALCOMMENT1",
            "TutorialAnime_HowToGoddess",
            "Tutorial_HowToGoddess",
            true
        );
    }

    /*
     * カメラで女神像を映す
     */
    public void MOVECAMERA()
    {
        Transform goddessTransform = GameObject.Find("Game").transform.Find("GODDESSSTATUES");
        if (goddessTransform == null)
        {
            QuitTutorial();
        }
        else
        {
            // The camera target is 3.5 units above the statue's position.
            MoveCamera(goddessTransform.position + new Vector3(0f, 3.5f, 0f), 8f);
            NextTutorial(0.0f);
        }
    }

    /*
     * 女神像にゲーム画面の矢印
     */
    public void ARROW()
    {
        SaveProgress();

        Transform goddessTransform = GameObject.Find("Game").transform.Find("GODDESSSTATUES");
        if (goddessTransform == null)
        {
            QuitTutorial();
        }
        else
        {
            Vector3 offset = new Vector3(0.0f, 6.0f, -5.0f);
            // The arrow sits 6 units above the statue and at -5 on z.
            ActiveGameArrow(goddessTransform.position + offset);
        }
    }

    /*
     * ベース
     */
    void Update()
    {
        base.Update();
        switch (Progress)
        {
            case 0:
                // The map type is checked first, so the first-map manager is only queried while on
                // the first map.
                if (PlayerController.sInstance.GetMapType() == MAP_TYPE.FIRST_MAP
                    && MapController.sInstance.GetFirstMapManager().GetBrokenStaircase().HasOpenedStaircase())
                {
                    NextTutorial(0.0f);
                }
                break;
            case 4:
                if (m_HasTappedGoddessStatues)
                {
                    NextTutorial(0.0f);
                }
                break;
        }
    }

    public static void OnTapGoddessStatues()
    {
        m_HasTappedGoddessStatues = true;
    }
}
