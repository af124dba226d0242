/*
 * Waits for the move-to-friend-island dialog to be frontmost, finished opening and successful,
 * then shows sailor speech 3. It then puts one arrow below the recommend button and one above the
 * connect button. A tap on either button sets the one shared flag, after which DESTORY_OBJECT
 * destroys both arrows and quits. The arrows are kept in static fields so the later step can reach
 * them.
 */
using UnityEngine;

public class Tutorial_InIslandMap : TutorialBase2<Tutorial_InIslandMap>
{
    static bool HasTappedArrow = false;
    static TutorialArrow RecommendArrow;
    static TutorialArrow ConnectArrow;

    public enum StateList
    {
        WAIT_SHOW_DIALOG,
        SPEECH3,
        WAIT_TAP_RECOMMEND,
        DESTORY_OBJECT,
    }

    /*
     * 島友だちの島情報ダイアログが表示されるのを待つ
     */
    public void WAIT_SHOW_DIALOG()
    {
    }

    /*
     * 「おヒマな島と同じくらいの日数で訪問した島に行けるのニャ」
     */
    public void SPEECH3()
    {
        SaveProgress();
        Speech(Tutorial.SpeechCatType.SAILOR_CAT_NO_IMG, 3, 2.0f, false);
    }

    public void WAIT_TAP_RECOMMEND()
    {
        SaveProgress();

        // おすすの矢印
        {
            GameObject button = line.Controller.GetRecommendButton();
            // Each button gets its own arrow instance, so both arrows can show at once.
            RecommendArrow = line.InstantiateUIArrow(button.transform);
            // The recommend arrow sits 130 units below its button, rotated 180 degrees; the
            // connect arrow sits 130 above, unrotated.
            RecommendArrow.Active(
            new Vector3(0.0f, -130.0f, -5.0f),
            Quaternion.Euler(0, 0, 180),
            button.transform);
        }

        // 友だち矢印
        {
            GameObject button = line.Controller.GetConnectButton();
            ConnectArrow = line.InstantiateUIArrow(button.transform);
            ConnectArrow.Active(
                new Vector3(0.0f, 130.0f, -5.0f),
                Quaternion.Euler(0, 0, 0),
                button.transform);
        }
    }

    public void DESTORY_OBJECT()
    {
        // The null checks cover arrows that were never created.
        if (RecommendArrow != null)
        {
            Destroy(RecommendArrow.arrow);
        }
        if (ConnectArrow != null)
        {
            Destroy(ConnectArrow.arrow);
        }
        QuitTutorial();
    }

    /*
     * ベース
     */
    protected override void Update()
    {
        base.Update();
        // All three dialog conditions must hold in the same frame.
        if (Progress == 0
            && IsShowingMMoveFriendIslandDialog()
            && !MoveFriendIslandDialog.IsOpeningDialog
            && MoveFriendIslandDialog.IsRequestSuccessed())
        {
            NextTutorial(0.0f);
        }

        switch (Progress)
        {
            case 2:
                if (HasTappedArrow)
                {
                    NextTutorial(0.0f);
                }
                break;
        }
    }

    bool IsShowingMMoveFriendIslandDialog()
    {
        return DialogManager.I.ForefrontPanel != null && DialogManager.I.ForefrontPanel.name == "DialogMoveFriendIsland";
    }

    public static void OnTapConnectFriend()
    {
        HasTappedArrow = true;
    }

    public static void OnTapRecommend()
    {
        HasTappedArrow = true;
    }
}
