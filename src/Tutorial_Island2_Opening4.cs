/*
 * Runs a short tutorial chain: it waits until at least two orders are completed, plays three
 * AKINDO speeches, grants cat coins, and ends with a closing speech. Only the first step is polled
 * in Update.
 */
using System;
using UnityEngine;
using static Tutorial;

public class Tutorial_Island2_Opening4 : TutorialBase2<Tutorial_Island2_Opening4>
{
    public enum StateList
    {
        WAIT_CLEAR_ANY_ORDER, //注文を任意に1回以上達成する
        AKINDOSPEECH48, //アキンドーの会話
        AKINDOSPEECH49, //アキンドーの会話
        AKINDOSPEECH50, //アキンドーの会話
        ADDCATCOIN, //CCを付与
        SPEECH58, //決意表明
    }
    public static Tutorial_Island2_Opening4 sInstance = null;

    public void WAIT_CLEAR_ANY_ORDER()
    {
        SaveProgress();
    }
    public void AKINDOSPEECH48()
    {
        SaveProgress();
        Speech(SpeechCatType.AKINDO, 48, 0f, true);
    }
    public void AKINDOSPEECH49()
    {
        SaveProgress();
        Speech(SpeechCatType.AKINDO, 49, 0f, true);
    }
    public void AKINDOSPEECH50()
    {
        SaveProgress();
        Speech(SpeechCatType.AKINDO, 50, 0f, true);
    }
    public void ADDCATCOIN()
    {
        SaveProgress();
        // The amount is read from the CatCoin field of one item list entry. It is added to both
        // the real and the displayed balance, and the step advances with no input.
        int addCoin = GameController.sInstance.m_ItemList.Param[2381].CatCoin;
        PlayerController.AddCatCoin(addCoin, "tutorial");
        PlayerController.AddDisplayCatCoin(addCoin, true);
        NextTutorial();
    }
    public void SPEECH58()
    {
        SaveProgress();
        Speech(SpeechCatType.RED_EPRON_CAT, 58, 0f);
    }

    protected override void Update()
    {
        base.Update();

        if (sInstance == null)
        {
            sInstance = this;
        }

        StateList state = (StateList)Progress;
        switch(state)
        {
            case StateList.WAIT_CLEAR_ANY_ORDER: //注文を任意に1回以上達成する
                // This compares against a threshold of two orders. For example, TotalOrder 1 keeps
                // waiting and 2 advances.
                if (2 <= CustomerManager.sInstance.LotContoller.TotalOrder)
                {
                    NextTutorial();
                }
                break;
        }
    }
}
