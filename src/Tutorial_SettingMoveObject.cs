/*
 * Waits until the object move assist opens and, only if Progress is still WAIT, plays a speech and
 * opens a dialog that explains moving objects. Progress is saved in MSG1, after that trigger.
 */
using UnityEngine;

public class Tutorial_SettingMoveObject : TutorialBase2<Tutorial_SettingMoveObject>
{
    private enum StateList
    {
        WAIT,
        MSG1,
        DIALOG,
    }

    public void WAIT()
    {
    }

    public override void OnOpenObjectMoveAssist(GameObject obj)
    {
        if (Progress == (int)StateList.WAIT)
        {
            MoveTutorial((int)StateList.MSG1);
        }
    }

    public void MSG1()
    {
        SaveProgress();
        Speech(Tutorial.SpeechCatType.AKINDO, 10, 0, true);
    }

    public void DIALOG() 
    { 
        OpenDialog("MOVETUTORIALTITLE1", "MOVETUTORIALCOMMENT1", "TutorialAnime_AddDecoParts", "Tutorial_AddDecoParts");
    }
}
