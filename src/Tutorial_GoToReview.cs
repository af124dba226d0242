/*
 * Waits until the trampoline deco part has been used, then moves to GO_TO_REVIEW, which logs,
 * calls Native.goReview and quits the tutorial.
 */
using UnityEngine;
using ExEventArgs;
using Lanvevo;

public class Tutorial_GoToReview : TutorialBase2<Tutorial_GoToReview>
{
    enum StateList
    {
        WAIT,
        GO_TO_REVIEW,
    }

    /*
     * 待ち
     */
    public void WAIT()
    {
    }

    /*
     * レビューへ飛ぶ
     */
    public void GO_TO_REVIEW()
    {
        Debug.Log("!!! Review !!!");
        Native.goReview();
        QuitTutorial();
    }

    /*
     * ベース
     */
    protected override void Update()
    {
        base.Update();
        // Only the WAIT state reacts to the trampoline flag.
        if (CharacterState_Decoparts_Trampoline.Used
            && Progress == (int)StateList.WAIT)
        {
            MoveTutorial((int)StateList.GO_TO_REVIEW, 2.0f);
        }
    }
}
