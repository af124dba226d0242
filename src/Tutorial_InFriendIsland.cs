/*
 * On the first entry into a friend's island, it shows sailor cat speeches 4, 9 and 10, then points
 * an arrow at the ship. A ship tap reported through OnTapShip ends the tutorial. SPEECH4 sets the
 * static m_isWait, so when WAIT_VISIT_ISLAND runs again it calls Setup(4), the WAIT_TAP_SHIP
 * index, instead of saving progress.
 */
using UnityEngine;

public class Tutorial_InFriendIsland : TutorialBase2<Tutorial_InFriendIsland>
{
    static bool HasTappedShip = false;

    static bool m_isWait = false;

    public enum StateList
    {
        WAIT_VISIT_ISLAND,
        SPEECH4,
        SPEECH9,
        SPEECH10,
        WAIT_TAP_SHIP,
    }

    /*
     * 初めて友達の島に入るのを待つ
     */
    public void WAIT_VISIT_ISLAND()
    {
        if (m_isWait)
        {
            Setup(4);
            return;
        }

        SaveProgress();
    }

    /*
     * 「友だちの島にきたニャ。 …受付嬢に手続きをしてみるのニャ。」
     */
    public void SPEECH4()
    {
        m_isWait = true;
        Speech(Tutorial.SpeechCatType.SAILOR_CAT, 4, 0f, false);
    }

    /*
     * 「船に戻るのニャ。」
     */
    public void SPEECH9()
    {
        Speech(Tutorial.SpeechCatType.SAILOR_CAT, 9, 0f, false);
    }

    /*
     * 「また後で来てみるのニャ。」
     */
    public void SPEECH10()
    {
        Speech(Tutorial.SpeechCatType.SAILOR_CAT, 10, 0f, false);
    }

    /*
     * 船を押すのを待つ
     */
    public void WAIT_TAP_SHIP()
    {
        // The arrow sits 5 units right of the ship, rotated 270 degrees about z.
        line.ActiveGameArrow(new Vector3(5, 0, -2), Quaternion.Euler(0, 0, 270), ShipController.I.transform);
    }

    /*
     * ベース
     */
    protected override void Update()
    {
        base.Update();
        // This is checked before the switch, so a ship tap ends any running state, not only
        // WAIT_TAP_SHIP.
        if (HasTappedShip && CurrentState == TutorialBase.State.RUNNING)
        {
            QuitTutorial();
            return;
        }

        switch (Progress)
        {
            case 0:
                if (FriendIslandController.In())
                {
                    NextTutorial(0.0f);
                }
                break;
            case 4:
                if (HasTappedShip)
                {
                    QuitTutorial();
                }
                break;
        }
    }

    public static void OnTapShip()
    {
        HasTappedShip = true;
    }
}
