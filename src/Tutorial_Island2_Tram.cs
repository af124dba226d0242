/*
 * Waits for six completed orders, plays a speech, and moves the camera to the tram. Tapping the
 * tram ends this tutorial.
 */
using System;
using UnityEngine;
using static Tutorial;

public class Tutorial_Island2_Tram : TutorialBase2<Tutorial_Island2_Tram>
{
    public enum StateList
    {
        WAIT_CLEAR_ORDER_COUNT_6, //特別注文を6個完了
        SPEECH65, //涙
        FOCUS_TRAM, //トラムにフォーカスを合わせる
    }
    public static Tutorial_Island2_Tram sInstance = null;
    private TramController m_TramController = null;
    static Vector3 m_GameCameraOffset = new Vector3(0f, 3f, -1f);

    public void WAIT_CLEAR_ORDER_COUNT_6()
    {
        SaveProgress();
    }
    
    public void SPEECH65()
    {
        SaveProgress();
        Speech(SpeechCatType.CAT, 65, 0f);
    }

    /// <summary>
    /// The tram controller is cached on first use. The step advances only in the callback, once the
    /// camera reaches the tram.
    /// </summary>
    public void FOCUS_TRAM()
    {
        SaveProgress();
        if (m_TramController == null)
        {
            m_TramController = MapController.sInstance.m_tramObject;
        }
        GameCamera.MoveHighSpeed(m_TramController.transform.localPosition, -1f, () =>
            {
                NextTutorial();
            });
    }

    protected override void Update()
    {
        base.Update();

        if (sInstance == null)
        {
            sInstance = this;
        }

        StateList state = (StateList)Progress;
        switch (state)
        {
            case StateList.WAIT_CLEAR_ORDER_COUNT_6:
                // For example, TotalOrder 5 keeps waiting and 6 advances.
                if (6 <= CustomerManager.sInstance.LotContoller.TotalOrder)
                {
                    NextTutorial();
                }
                break;
            case StateList.SPEECH65:
                break;
            default:
                break;
        }
    }

    /// <summary>
    /// This quits the tutorial whatever the current step is.
    /// </summary>
    public void OnTappedTram()
    {
        QuitTutorial();
    }
}
