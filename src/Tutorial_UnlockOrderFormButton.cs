/*
 * A one-step tutorial that saves progress, activates the order line button through
 * TutorialController and quits at once.
 */
using UnityEngine;

public class Tutorial_UnlockOrderFormButton : TutorialBase2<Tutorial_UnlockOrderFormButton>
{
    public void UNLOCK()
    {
        SaveProgress();
        TutorialController.sInstance.ActiveOrderLineButton();
        this.QuitTutorial();
    }

    private enum StateList
    {
        UNLOCK,
    }
}
