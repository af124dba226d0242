/*
 * Waits for a usable decoration to be purchased, then points the game arrow at it.
 * OnPurchaseObject records the DecopartsManager of any purchased object, and moves from WAIT to
 * SHOW_ARROW only when that decoration can be used. The other steps send a free cat to the
 * TRAMPOLINE decoration named by Tutorial_AddDecoParts, pause, and call Native.goReview.
 */
using System;
using UnityEngine;

public class Tutorial_Decoparts : TutorialBase2<Tutorial_Decoparts>
{
    private enum StateList
    {
        WAIT,
        SHOW_ARROW,
    }

    private DecopartsManager decoparts;

    public override void OnPurchaseObject(ObjectManager obj)
    {
        base.OnPurchaseObject(obj);

        // Every purchase replaces decoparts; the state changes only while Progress is WAIT.
        decoparts = obj.GetComponent<DecopartsManager>();
        if (decoparts == null ||
            decoparts.CanUsing() == false)
        {
            return;
        }

        if (Progress == (int)StateList.WAIT)
        {
            MoveTutorial((int)StateList.SHOW_ARROW);
        }
    }
    
    public void WAIT()
    {
    }

    public void SHOW_ARROW()
    {
        ActiveGameArrow(decoparts.transform, Vector3.zero);
    }

    public void GO_CAT_DECOPARTS()
    {
        _GoCatToDecoparts();
        NextTutorial();
    }

    public void DELAY()
    {
        SaveProgress();
        NextTutorial(3.0f);
    }

    public void DELAY2()
    {
        SaveProgress();
        NextTutorial();
    }

    public void GOTO_REVIEW()
    {
        Debug.Log("!!! Review !!!");
        Native.goReview();
        NextTutorial();
    }

    private void _GoCatToDecoparts()
    {
        // Find looks for a direct child named after the item, for example TRAMPOLINE; if it is
        // missing no cat is sent, but GO_CAT_DECOPARTS still advances.
        Transform target = GameController.sInstance.m_Game.transform.Find(Tutorial_AddDecoParts.targetDecoparts.ToString());
        if (target == null)
        {
            return;
        }
        CatController.GotoFreeCatToDecoparts(target.GetComponent<ObjectManager>(), true);
    }
}
