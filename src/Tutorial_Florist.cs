/*
 * Shows merchant speech 33, waits for other code to set HasOpenFloristMenu, then shows cat speech
 * 29, saving progress at every step.
 */
using UnityEngine;

public class Tutorial_Florist : TutorialBase2<Tutorial_Florist>
{
    public enum StateList
    {
        NYASPEECH33,
        WAIT_OPEN_FLORST_MENU,
        SPEECH29,
    }

    /// <summary>
    /// This is not reset here, so a menu opened earlier lets Progress 1 pass on the next Update.
    /// </summary>
    public static bool HasOpenFloristMenu
    {
        get;
        set;
    }

    /*
     * 「花屋さんのメニューを開いてみるのニャ。」
     */
    public void NYASPEECH33()
    {
        SaveProgress();
        Speech(Tutorial.SpeechCatType.AKINDO, 33, 0f, true);
    }

    /*
     * 花屋のメニューが開かれるのを待つ
     */
    public void WAIT_OPEN_FLORST_MENU()
    {
        SaveProgress();
    }

    public void SPEECH29()
    {
        SaveProgress();
        Speech(Tutorial.SpeechCatType.CAT, 29, 0f, false);
    }

    /*
     * Base
     */
    protected override void Update()
    {
        base.Update();
        switch (Progress)
        {
            case 1:
                if (HasOpenFloristMenu)
                {
                    NextTutorial(0.0f);
                }
                break;
        }
    }
}
