/*
 * Three wait states each save progress and advance when the Funassyi order event is enabled. Each
 * wait is followed by a speech: Funassyi 1, then cat 37, then Funassyi 2.
 */
using UnityEngine;

public class Tutorial_Funa : TutorialBase2<Tutorial_Funa>
{
    public enum StateList
    {
        WAIT_ENABLE_EVENT1,
        FUNASSYISPEECH1,
        WAIT_ENABLE_EVENT2,
        SPEECH37,
        WAIT_ENABLE_EVENT3,
        FUNASSYISPEECH2,
    }

    /*
     * イベントが有効になるのを待つ
     */
    public void WAIT_ENABLE_EVENT1()
    {
        SaveProgress();
    }

    public void FUNASSYISPEECH1()
    {
        Speech(Tutorial.SpeechCatType.FUNASSYI, 1, 0f, true);
    }

    /*
     * イベントが有効になるのを待つ
     */
    public void WAIT_ENABLE_EVENT2()
    {
        SaveProgress();
    }

    public void SPEECH37()
    {
        Speech(Tutorial.SpeechCatType.CAT, 37, 0f, true);
    }

    /*
     * イベントが有効になるのを待つ
     */
    public void WAIT_ENABLE_EVENT3()
    {
        SaveProgress();
    }

    public void FUNASSYISPEECH2()
    {
        Speech(Tutorial.SpeechCatType.FUNASSYI, 2, 0f, true);
    }

    /*
     * ベース
     */
    protected override void Update()
    {
        base.Update();
        switch (Progress)
        {
            // All three waits test the same condition, so if the event is still enabled when a
            // later wait starts, that wait passes on the next Update.
            case 0:
            case 2:
            case 4:
                if (EventController.IsFunassyiOrderEventEnable())
                {
                    NextTutorial(0.0f);
                }
                break;
        }
    }
}
