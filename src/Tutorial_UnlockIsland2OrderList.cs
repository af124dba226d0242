/*
 * On the first map, waits for the SECOND_ISLAND function and then the second order line to unlock,
 * then plays a speech. It points the UI arrow at the order line button, then at the island 2
 * header inside the order line dialog, and ends with a speech and a panel. Update advances the two
 * unlock waits, and the button step once the order line dialog is in front. The tab step advances
 * only when OnTapIsland2ListPanel is called while it is active. The instance stores itself in
 * sInstance on its first Update.
 */
using UnityEngine;

/// <summary>
/// 2つめの方
/// </summary>
public class Tutorial_UnlockIsland2OrderList : TutorialBase2<Tutorial_UnlockIsland2OrderList>
{
    /// <summary>
    /// Stays null until the first WAIT_TAP_ORDER_LINE frame, when Update caches it.
    /// </summary>
    private DialogBase m_DialogOrderLine = null;

    public enum StateList
    {
        WAIT_UNLOCK_FUNCTION,
        WAIT_UNLOCK_ISLAND2_ORDER_LINE,
        SPEECH66,
        WAIT_TAP_ORDER_LINE,
        WAIT_TAP_ORDER_TAB,
        SPEECH72,
        SHOW_PANEL,
    }

    public static Tutorial_UnlockIsland2OrderList sInstance = null;

    // オーダーライン用
    private static readonly Vector3 m_UICameraOffset = new Vector3(0.0f, 100.0f, -1.0f);
    /// <summary>
    /// Used together with a 180 degree turn around z, so this arrow is flipped compared with the
    /// one on the order line button.
    /// </summary>
    private static readonly Vector3 m_UICameraUnderOffset = new Vector3(0.0f, -100.0f, -1.0f);

    /// <summary>
    /// 島アンロックを待つ（完了時スキップ込）
    /// </summary>
    public void WAIT_UNLOCK_FUNCTION()
    {
    }

    /// <summary>
    /// リストのアンロックを待つ（完了時スキップ込）
    /// </summary>
    public void WAIT_UNLOCK_ISLAND2_ORDER_LINE()
    {
    }

    /// <summary>
    /// 猫さんメッセージ「モナイカラナレカンガエテオクノデス」
    /// </summary>
    public void SPEECH66()
    {
        SaveProgress();
        Speech(Tutorial.SpeechCatType.CAT, 66, 0.0f, true);
    }

    /// <summary>
    /// オーダーリストアイコンをタップするのを待つ
    /// </summary>
    public void WAIT_TAP_ORDER_LINE()
    {
        SaveProgress();
        line.ActiveUIArrow(m_UICameraOffset, UIController.sInstance.m_OrderLineButton.transform);
    }

    /// <summary>
    /// オーダーリストのタブをタップするのを待つ
    /// </summary>
    public void WAIT_TAP_ORDER_TAB()
    {
        // The dialog is looked up by its name, DialogOrderLine, each time this step runs.
        var dialogOrderLine = UIController._GetDialog("DialogOrderLine");
        var orderLine = dialogOrderLine.transform.GetComponent<OrderLineDialog>();
        line.ActiveUIArrow(m_UICameraUnderOffset, Quaternion.Euler(new Vector3(0.0f, 0.0f, 180.0f)), orderLine.GetIsland2Header());
    }

    /// <summary>
    /// 猫さんメッセージ「ナルホドネ」
    /// </summary>
    public void SPEECH72()
    {
        SaveProgress();
        Speech(Tutorial.SpeechCatType.CAT, 72, 0.0f, true);
    }

    /// <summary>
    /// パネル表示
    /// </summary>
    public void SHOW_PANEL()
    {
        OpenDialog("NYANKOMOVETUTORIALTITLE1", "NYANKOMOVETUTORIALCOMMENT1", "TutorialAnime_MoveIslandDrarivan", "Tutorial_MoveIslandDrarivan");
    }

    protected void Update()
    {
        base.Update();

        if (null == sInstance)
        {
            sInstance = this;
        }
        
        if (PlayerController.sInstance.IsFirstMap())
        {
            switch ((StateList)Progress)
            {
                case StateList.WAIT_UNLOCK_FUNCTION:
                    if (FunctionController.I.IsFunctionUnlocked(FunctionType.SECOND_ISLAND))
                    {
                        NextTutorial();
                    }
                    break;

                case StateList.WAIT_UNLOCK_ISLAND2_ORDER_LINE:
                    if (CustomerManager.sInstance.m_IsSecondOrderLineUnlocked)
                    {
                        NextTutorial();
                    }
                    break;

                case StateList.WAIT_TAP_ORDER_LINE:
                    // The lookup is tried again every frame while the field is still null.
                    if (null == m_DialogOrderLine)
                    {
                        m_DialogOrderLine = UIController._GetDialog("DialogOrderLine").GetComponent<DialogBase>();
                    }
                    // Advances only once DialogManager reports the order line dialog as the
                    // forefront one.
                    if (m_DialogOrderLine != null && Singleton<DialogManager>.I.IsForefront(m_DialogOrderLine))
                    {
                        NextTutorial();
                    }
                    break;
            }
        }
    }

    public void OnTapIsland2ListPanel()
    {
        // Taps at any other step are ignored.
        if ((int)StateList.WAIT_TAP_ORDER_TAB == Progress)
        {
            NextTutorial();
        }
    }

}
