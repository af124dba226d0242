/*
 * Waits until a completed order contains one of four donut items, then plays a closing speech.
 * Progress is driven by OnCompleteOrder rather than by Update.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using static Tutorial;

public class Tutorial_Island2_Opening6 : TutorialBase2<Tutorial_Island2_Opening6>
{
    public enum StateList
    {
        WAIT_CLEAR_ANY_DONUT_ORDER, //地下鉄の下部ラインのドーナッツの注文を任意に1回以上達成する

        SPEECH67, //ルビーの決意表明
    }
    public static Tutorial_Island2_Opening6 sInstance = null;

    public void WAIT_CLEAR_ANY_DONUT_ORDER()
    {
        SaveProgress();
    }
    public void SPEECH67()
    {
        SaveProgress();
        Speech(SpeechCatType.RED_EPRON_CAT, 67, 0f);
    }

    protected override void Update()
    {
        base.Update();

        if (sInstance == null)
        {
            sInstance = this;
        }

    }

    /// <summary>
    /// Calls made in any other step are ignored. The return after NextTutorial makes an order with
    /// several donuts advance only one step.
    /// </summary>
    public void OnCompleteOrder(List<ItemList> itemList)
    {
        if (Progress == (int)StateList.WAIT_CLEAR_ANY_DONUT_ORDER)
        {
            foreach (ItemList item in itemList)
            {
                if (item == ItemList.DONUTOLDFASHIONED
                    || item == ItemList.DONUTRICEFLOUR
                    || item == ItemList.DONUTCLULLER
                    || item == ItemList.DONUTFRANKPIE)
                {
                    NextTutorial();
                    return;
                }
            }
        }
    }
}
