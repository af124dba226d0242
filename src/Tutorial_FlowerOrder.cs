/*
 * After the player holds a red rose, it waits until the shop line has room and spawns a
 * tutorial-only visitor with order 6004. It then shows cat speech 28 and follows the visitor with
 * the camera until it is waiting at the shop, clearing, or leaving. m_Cat is set in Update case 1
 * and read by both tracking steps.
 */
using UnityEngine;

public class Tutorial_FlowerOrder : TutorialBase2<Tutorial_FlowerOrder>
{
    public enum StateList
    {
        WAIT_GET_RED_ROSE,
        WAIT_VISITOR_SPACE,
        SPEECH28,
        START_TRACKING,
        STOP_TRACKING,
    }

    private int ORDER_ID = 6004;

    OrderIsland1CharaManager m_Cat;

    /*
     * 「赤い薔薇を持っている」か「赤い薔薇の花言葉を見る」とすすむ
     */
    public void WAIT_GET_RED_ROSE()
    {
    }

    /*
     * お客の空きを待つ
     */
    public void WAIT_VISITOR_SPACE()
    {
        SaveProgress();
    }

    public void SPEECH28()
    {
        SaveProgress();
        Speech(Tutorial.SpeechCatType.CAT, 28, 0, true);
    }

    public void START_TRACKING()
    {
        SaveProgress();
        // With no visitor the camera is left alone, but the tutorial still advances.
        if (m_Cat != null)
        {
            GameCamera.StartTrackingToDefaultSizeHighSpeed(m_Cat.GetCharaTrans(), Vector2.zero);
        }
        NextTutorial(0.0f);
    }

    public void STOP_TRACKING()
    {
        // Without a visitor there is nothing to watch, so this step advances itself. Otherwise
        // Update case 4 advances it.
        if (m_Cat == null)
        {
            // お客が入っていない
            NextTutorial(0.0f);
        }
    }

    /*
     * ベース
     */
    protected override void Update()
    {
        base.Update();
        switch (Progress)
        {
            case 0:
                if (0 < PlayerController.GetItemCount(ItemList.FLORISTROSERED))
                {
                    NextTutorial(0.0f);
                }
                break;
            case 1:
                if (ShopLineManager.sInstance.m_VisitCats.Count < ShopLineManager.MaxVisitorCount() && m_Cat == null)
                {
                    // チュートリアル専用のお客を召喚
                    m_Cat = ShopLineManager.sInstance.SetVisitor(
                        ShopLineManager.sInstance.TutorialSpawnPos, ORDER_ID, true, null, null);
                    // If SetVisitor returns null, m_Cat stays null and the spawn is retried on a
                    // later frame while a slot is free.
                    if (m_Cat != null)
                    {
                        NextTutorial(0.0f);
                    }
                }
                break;
            case 4:
                if (m_Cat.m_Character.m_CharaState == OrderIsland1Character.State.WAITSHOP
                    || m_Cat.m_Character.m_CharaState == OrderIsland1Character.State.CLEARMOTION
                    || m_Cat.m_Character.m_CharaState == OrderIsland1Character.State.BYEBYEMOTION)
                {
                    GameCamera.StopTracking();
                    NextTutorial(0.0f);
                }
                break;
        }
    }
}
