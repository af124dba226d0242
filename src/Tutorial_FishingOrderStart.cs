/*
 * Runs the fishing-order tutorial. It waits for the LetsFishing tutorial to end, then for
 * UpdateGetFishes to pick an order from the fish the player has caught. It then quits fishing,
 * shows cat speech 25, spawns a tutorial-only visitor carrying that order, follows it with the
 * camera until it reaches the shop, and opens the order dialog. Update polls the outside
 * conditions at Progress 0, 1 and 4, and the remaining states run their step methods. The static
 * m_GetFishes and m_OrderId connect the static UpdateGetFishes, which is called from outside, to
 * the running tutorial.
 */
using System.Collections.Generic;
using UnityEngine;

public class Tutorial_FishingOrderStart : TutorialBase2<Tutorial_FishingOrderStart>
{
    /// <summary>
    /// Progress holds an index into this list: 0 waits for LetsFishing, 1 waits for an order id,
    /// and 4 (RESUME_ESCAPER) waits for the visitor to reach the shop.
    /// </summary>
    public enum StateList
    {
        WAIT_TUTORIAL_OF_LETS_FISHING,
        WAIT_AVAILABLE_RESPOND,
        SPEECH25,
        SUMMON_CAT,
        RESUME_ESCAPER,
        OPEN_SHOP_DIALOG,
    }

    /// <summary>
    /// Each fish kind has its own bit, so any set of fish fits in one int, and a set contains
    /// another when (have &amp; need) == need.
    /// </summary>
    static int FISHFISHHAKOFUGU = 1;
    static int FISHFISHSABA = 2;
    static int FISHFISHKATAKUCHIIWASHI = 4;
    static int FISHFISHIIDAKO = 8;
    static int FISHFISHYARIIKA = 16;
    static int FISHFISHSURUMEIKA = 32;
    static int FISHFISHSANMA = 64;
    static int FISHFISHMAIWASHI = 128;
    static int FISHFISHSHISHAMO = 256;

    /// <summary>
    /// Maps an order id to the three fish it needs. For 3223 the mask is 1 | 2 | 4 = 7, so that
    /// order can be picked once bits 0, 1 and 2 are all in m_GetFishes.
    /// </summary>
    static Dictionary<int, int> m_AvailableFishingOrder = new Dictionary<int, int>() {
        {3223, FISHFISHHAKOFUGU | FISHFISHSABA | FISHFISHKATAKUCHIIWASHI},
        {3224, FISHFISHHAKOFUGU | FISHFISHIIDAKO | FISHFISHSHISHAMO},
        {3225, FISHFISHHAKOFUGU | FISHFISHYARIIKA | FISHFISHSURUMEIKA},
        {3226, FISHFISHHAKOFUGU | FISHFISHMAIWASHI | FISHFISHSANMA},
        {3227, FISHFISHSABA | FISHFISHIIDAKO | FISHFISHKATAKUCHIIWASHI},
        {3228, FISHFISHSABA | FISHFISHYARIIKA | FISHFISHSHISHAMO},
        {3229, FISHFISHSABA | FISHFISHMAIWASHI | FISHFISHSURUMEIKA},
        {3230, FISHFISHIIDAKO | FISHFISHYARIIKA | FISHFISHSANMA},
        {3231, FISHFISHIIDAKO | FISHFISHMAIWASHI | FISHFISHKATAKUCHIIWASHI},
        {3232, FISHFISHYARIIKA | FISHFISHMAIWASHI | FISHFISHSHISHAMO},
    };

    /// <summary>
    /// Fallback orders that need a single fish. They are consulted only when no three-fish order
    /// matches and both the fishing level and exp thresholds are met.
    /// </summary>
    static Dictionary<int, int> m_AvailableFishingOrderAttend = new Dictionary<int, int>() {
        {3223, FISHFISHKATAKUCHIIWASHI},
        {3224, FISHFISHSHISHAMO},
        {3225, FISHFISHSURUMEIKA},
        {3226, FISHFISHSANMA},
    };

    /// <summary>
    /// Bits are only ever set here, never cleared, so a fish kind stays counted after it leaves the
    /// inventory.
    /// </summary>
    static int m_GetFishes = 0;
    /// <summary>
    /// 0 means no order has been chosen yet. A nonzero value releases Update case 1 and becomes the
    /// order given to the summoned visitor.
    /// </summary>
    static int m_OrderId = 0;

    OrderIsland1CharaManager m_VisitorCatManager;

    /*
     * [釣り]進捗確認
     */
    public void WAIT_TUTORIAL_OF_LETS_FISHING()
    {
    }

    /*
     * [釣り]進捗確認
     */
    public void WAIT_AVAILABLE_RESPOND()
    {
    }

    public void SPEECH25()
    {
        Speech(Tutorial.SpeechCatType.CAT, 25, 0f, true);
    }

    public void SUMMON_CAT()
    {
        // チュートリアル専用のお客を召喚
        TouchController.m_TouchableFlag = false;
        m_VisitorCatManager = ShopLineManager.sInstance.SetVisitor(
            ShopLineManager.sInstance.TutorialSpawnPos, m_OrderId, true, null, null);
        // Without a visitor the later states have nothing to track or serve, so touch is restored
        // and the tutorial ends here.
        if (m_VisitorCatManager == null)
        {
            // キャラが召喚されなかった
            TouchController.m_TouchableFlag = true;
            QuitTutorial();
            return;
        }
        // The tracking started here is stopped in Update case 4 once the visitor is at the shop.
        GameCamera.StartTrackingToDefaultSizeHighSpeed(m_VisitorCatManager.GetCharaTrans(), Vector2.zero);
        // null設定前に呼ぶと、レジ中で上書きされるため
        NextTutorial(0.0f);
    }

    // 中断復帰時にキャラガ消えてしまうので、セーブする
    public void RESUME_ESCAPER()
    {
        SaveProgress();
    }

    public void OPEN_SHOP_DIALOG()
    {
        // 接客
        if (m_VisitorCatManager != null)
        {
            // The dialog opens only if the visitor still exists, but the tutorial ends either way.
            UIController.OpenShopOrderDialog(m_VisitorCatManager);
        }
        QuitTutorial();
    }

    /*
     * Base
     */
    protected override void Update()
    {
        base.Update();
        switch (Progress)
        {
            case 0:
                if (TutorialController.IsTutorialEnd("LetsFishing"))
                {
                    NextTutorial(0.0f);
                }
                break;
            case 1:
                if (m_OrderId != 0)
                {
                    FishingPoint.Quit();
                    NextTutorial(1.0f);
                }
                break;
            case 4:
                // If the visitor has gone, touch is restored and the tutorial ends rather than
                // waiting on a missing character.
                if  (m_VisitorCatManager == null)
                {
                    TouchController.m_TouchableFlag = true;
                    QuitTutorial();
                    return;
                }
                // On arrival the camera is released and touch is re-enabled before
                // OPEN_SHOP_DIALOG runs.
                if (TutorialUtility.IsAdjustShop(m_VisitorCatManager))
                {
                    GameCamera.StopTracking();
                    TouchController.m_TouchableFlag = true;
                    NextTutorial(0.0f);
                }
                break;
        }
    }

    /// <summary>
    /// Records each fish kind whose count is above zero, then looks for an order. Example: holding
    /// SABA, KATAKUCHIIWASHI and IIDAKO gives 2 | 4 | 8 = 14. Order 3223 needs 7, and 14 &amp; 7 =
    /// 6, so it does not match. Order 3227 needs 2 | 8 | 4 = 14, so m_OrderId becomes 3227.
    /// </summary>
    public static void UpdateGetFishes()
    {
        if (PlayerController.GetItemCount(ItemList.FISHFISHHAKOFUGU) > 0
                && (m_GetFishes & FISHFISHHAKOFUGU) == 0)
        {
            m_GetFishes |= FISHFISHHAKOFUGU;
        }
        if (PlayerController.GetItemCount(ItemList.FISHFISHSABA) > 0
                && (m_GetFishes & FISHFISHSABA) == 0)
        {
            m_GetFishes |= FISHFISHSABA;
        }
        if (PlayerController.GetItemCount(ItemList.FISHFISHKATAKUCHIIWASHI) > 0
                && (m_GetFishes & FISHFISHKATAKUCHIIWASHI) == 0)
        {
            m_GetFishes |= FISHFISHKATAKUCHIIWASHI;
        }
        if (PlayerController.GetItemCount(ItemList.FISHFISHIIDAKO) > 0
                && (m_GetFishes & FISHFISHIIDAKO) == 0)
        {
            m_GetFishes |= FISHFISHIIDAKO;
        }
        if (PlayerController.GetItemCount(ItemList.FISHFISHYARIIKA) > 0
                && (m_GetFishes & FISHFISHYARIIKA) == 0)
        {
            m_GetFishes |= FISHFISHYARIIKA;
        }
        if (PlayerController.GetItemCount(ItemList.FISHFISHSURUMEIKA) > 0
                && (m_GetFishes & FISHFISHSURUMEIKA) == 0)
        {
            m_GetFishes |= FISHFISHSURUMEIKA;
        }
        if (PlayerController.GetItemCount(ItemList.FISHFISHSANMA) > 0
                && (m_GetFishes & FISHFISHSANMA) == 0)
        {
            m_GetFishes |= FISHFISHSANMA;
        }
        if (PlayerController.GetItemCount(ItemList.FISHFISHMAIWASHI) > 0
                && (m_GetFishes & FISHFISHMAIWASHI) == 0)
        {
            m_GetFishes |= FISHFISHMAIWASHI;
        }
        if (PlayerController.GetItemCount(ItemList.FISHFISHSHISHAMO) > 0
                && (m_GetFishes & FISHFISHSHISHAMO) == 0)
        {
            m_GetFishes |= FISHFISHSHISHAMO;
        }

        // m_OrderId is not reset first, so a later call can replace an earlier choice with the
        // first key enumerated that now matches.
        foreach (int orderId in m_AvailableFishingOrder.Keys)
        {
            int flags = m_AvailableFishingOrder[orderId];
            if ((m_GetFishes & flags) == flags)
            {
                m_OrderId = orderId;
                break;
            }
        }

        // なければ、釣り級によって依頼

        if (
            m_OrderId == 0
            && FishingController.sInstance.m_TutorialParam.OrderLimitLevel <= FishingController.sInstance.m_FishingLevel
            && FishingController.sInstance.m_TutorialParam.OrderLimitExp <= FishingController.sInstance.m_FishingExp
            )
        {
            // This is reached only while m_OrderId is still 0. For example, holding only SHISHAMO
            // gives 256, which matches 3224.
            foreach (int orderId in m_AvailableFishingOrderAttend.Keys)
            {
                int flags = m_AvailableFishingOrderAttend[orderId];
                if ((m_GetFishes & flags) == flags)
                {
                    m_OrderId = orderId;
                    break;
                }
            }
        }
    }

    /// <summary>
    /// Reports abort once the fishing level is 4 or higher.
    /// </summary>
    public override bool IsAbort()
    {
        return 4 <= FishingController.GetLevel();
    }
}
