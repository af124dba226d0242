/*
 * Runs an island tutorial around the customer book as a chain of steps: each StateList member has
 * a method of the same name, and Update casts Progress to StateList to poll for the event that
 * ends the current step. The early steps show the book and point the player to the locked
 * PATTERN006 photo, then to PATTERN015 and the detail dialog's comment area. Later steps unlock
 * the second order line and point at the cruise ship. Dialog components are looked up on first
 * need and cached in fields that several steps share.
 */
using ex2D;
using System;
using UnityEngine;
using static Tutorial;

public class Tutorial_Island2_Opening3 : TutorialBase2<Tutorial_Island2_Opening3>
{
    /// <summary>
    /// Update casts Progress to this enum, so member order fixes the number of each step; inserting
    /// or reordering members shifts every step after it.
    /// </summary>
    public enum StateList
    {
        WAIT_5_SEC, //5秒待ち
        SPEECH62, //不在だにゃんで会話
        APPEAR_CUSTOMER_BOOK, //顧客ブック一覧を出現
        WAIT_TAP_CUSTOMER_BOOK, //顧客ブック一覧を開いたら
        WAIT_TAP_CUSTOMER_PATTERN006, //パターン006のLOCK状態の顧客写真をタップしたら
        WAIT_SHOW_RUBY_DIALOG, //ルビーではなく顧客の写真をタップしたことを示す
        WAIT_RESHOW_CUSTOMER_PATTERN006, //顧客ブック一覧のパターン006を再提示
        SPEECH63, //特別な猫の会話
        WAIT_RESHOW_CUSTOMER_BOOK_TOP_1, //顧客ブック一覧を再提示
        WAIT_TAP_CUSTOMER_PATTERN015, //パターン015の顧客を指し示す
        SPEECH69, //ルビーの決意表明
        WAIT_RESHOW_CUSTOMER_BOOK_TOP_2, //顧客ブック一覧の上部をアロー表示
        SPEECH73, //ピンク猫
        WAIT_CLOSE_CUSTOMER_BOOK, //顧客帳を閉じたらチュートリアル継続
        SPEECH64, //ルビーで会話(顧客写真だけをタップしたと示す)
        UNLOCK_ORDER_LINE, //地下鉄下部のご注文ラインのロック解除
        ARROW, //船着場にアロー
    };

    /// <summary>
    /// These are looked up through UIController on first need and then reused by every later step
    /// that polls the same dialog.
    /// </summary>
    private CustomerBookDialog m_DialogCustomerBook = null;
    private CustomerBookDetailDialog m_DialogCustomerBookDetail = null;
    private CustomerBookAchieveAcceptDialog m_DialogCustomerBookAchieveAccept = null;
    /// <summary>
    /// A null value tells Update to search the open book for the photo again and re-place the UI
    /// arrow, so clearing it forces a fresh search.
    /// </summary>
    private CustomerBookDialogPhotoObject m_Pattern006PhotoObject = null;
    private CustomerBookDialogPhotoObject m_Pattern015PhotoObject = null;
    public static Tutorial_Island2_Opening3 sInstance = null;
    /// <summary>
    /// Game-world arrows use the first offset; UI arrows on book photos use the second.
    /// </summary>
    static Vector3 m_GameCameraOffset = new Vector3(0.35f, -1f, -1f);
    static Vector3 m_UICameraOffset = new Vector3(0f, 200f, -10f);
    /// <summary>
    /// This step waits five seconds and then moves on without any player input.
    /// </summary>
    public void WAIT_5_SEC()
    {
        SaveProgress();
        NextTutorial(5f);
    }
    public void SPEECH62()
    {
        SaveProgress();
        Speech(SpeechCatType.RED_EPRON_CAT, 62, 0f);
    }
    /// <summary>
    /// This step needs no player action: it shows the book and advances at once.
    /// </summary>
    public void APPEAR_CUSTOMER_BOOK()
    {
        SaveProgress();
        CustomerBookManager.sInstance.ApperCustomerBook();
        CustomerBookGameObject.sInstance.Check();
        NextTutorial();
    }
    /// <summary>
    /// The appear and Check calls are repeated, so this step works even when APPEAR_CUSTOMER_BOOK
    /// did not run in the same session.
    /// </summary>
    public void WAIT_TAP_CUSTOMER_BOOK()
    {
        SaveProgress();
        CustomerBookManager.sInstance.ApperCustomerBook();
        CustomerBookGameObject.sInstance.Check();

        // While PATTERN006 is still LOCK, the player is sent to the book and Update waits for the
        // list dialog. Any other rank skips straight to the photo-tapping step.
        CustomerCatBookSetting.RANK rank = CustomerBookManager.sInstance.GetReceivedRank(Customer.CUSTOMER_ID.PATTERN006);
        if (rank == CustomerCatBookSetting.RANK.LOCK)
        {
            Transform transform = CustomerBookManager.sInstance.transform;
            // With no target for the arrow, the step logs an error and advances instead of
            // stalling.
            if (transform == null)
            {
                Debug.LogError("Invalid Tutorial");
                NextTutorial();
                return;
            }

            line.ActiveGameArrow(m_GameCameraOffset, transform);
            GameCamera.MoveHighSpeed(transform.position);
        }
        else
        {
            NextTutorial();
        }
    }
    /// <summary>
    /// This check runs when the step starts. If PATTERN006 has already left LOCK, the step is
    /// skipped; otherwise Update advances once the detail dialog for PATTERN006 is frontmost.
    /// </summary>
    public void WAIT_TAP_CUSTOMER_PATTERN006()
    {
        CustomerCatBookSetting.RANK rank = CustomerBookManager.sInstance.GetReceivedRank(Customer.CUSTOMER_ID.PATTERN006);
        if (rank == CustomerCatBookSetting.RANK.LOCK)
        {
            return;
        }

        NextTutorial();
    }
    /// <summary>
    /// This uses the same rank gate as the previous step. While the rank is LOCK, advancing is left
    /// to Update, which waits for the achieve-accept dialog.
    /// </summary>
    public void WAIT_SHOW_RUBY_DIALOG()
    {
        CustomerCatBookSetting.RANK rank = CustomerBookManager.sInstance.GetReceivedRank(Customer.CUSTOMER_ID.PATTERN006);
        if (rank == CustomerCatBookSetting.RANK.LOCK)
        {
            return;
        }

        NextTutorial();
    }
    public void WAIT_RESHOW_CUSTOMER_PATTERN006()
    {
        SaveProgress();
        Transform transform = CustomerBookManager.sInstance.transform;
        if (transform != null)
        {
            line.ActiveGameArrow(m_GameCameraOffset, transform);
        }
        // This field was set during WAIT_TAP_CUSTOMER_PATTERN006. Clearing it makes Update find
        // the photo again and put the UI arrow back on it.
        m_Pattern006PhotoObject = null;
    }
    public void SPEECH63()
    {
        SaveProgress();
        Speech(SpeechCatType.RED_EPRON_CAT, 63, 0f, false);
    }
    public void WAIT_RESHOW_CUSTOMER_BOOK_TOP_1()
    {
        SaveProgress();
        Transform transform = CustomerBookManager.sInstance.transform;
        if (transform != null)
        {
            line.ActiveGameArrow(m_GameCameraOffset, transform);
        }
    }
    /// <summary>
    /// This only points at the book. Update adds the UI arrow on the PATTERN015 photo and advances
    /// on that customer's detail dialog.
    /// </summary>
    public void WAIT_TAP_CUSTOMER_PATTERN015()
    {
        Transform transform = CustomerBookManager.sInstance.transform;
        if (transform != null)
        {
            line.ActiveGameArrow(m_GameCameraOffset, transform);
        }
    }
    public void SPEECH69()
    {
        SaveProgress();
        Speech(SpeechCatType.RED_EPRON_CAT, 69, 0.5f, false);
    }
    public void WAIT_RESHOW_CUSTOMER_BOOK_TOP_2()
    {
        SaveProgress();
        Transform transform = CustomerBookManager.sInstance.transform;
        if (transform != null)
        {
            line.ActiveGameArrow(m_GameCameraOffset, transform);
        }
        // The detail dialog may not have been cached yet if earlier steps were skipped, so it is
        // fetched here.
        if (m_DialogCustomerBookDetail == null)
        {
            m_DialogCustomerBookDetail = UIController._GetDialog("DialogCustomerBookDetail").GetComponent<CustomerBookDetailDialog>();
        }

        if (m_DialogCustomerBookDetail == null)
        {
            Debug.LogError("Invalid Tutorial");
            NextTutorial();
            return;
        }

        // This draws an 825 by 150 highlight over the detail dialog's "Comment" child, in a pink
        // with alpha 220 of 255.
        Transform boxTransform = m_DialogCustomerBookDetail.transform.FindChild("Comment");
        line.ActiveUIBox(new Vector3(0f, 0f, -10f), Quaternion.identity, new Vector2(825f, 150f), new Color32(255, 72, 124, 220), boxTransform);
    }
    public void SPEECH73()
    {
        SaveProgress();
        Speech(SpeechCatType.RED_EPRON_CAT, 73, 0f, false);
    }
    public void WAIT_CLOSE_CUSTOMER_BOOK()
    {
        SaveProgress();
    }
    public void SPEECH64()
    {
        SaveProgress();
        Speech(SpeechCatType.RED_EPRON_CAT, 64, 0f);
    }
    /// <summary>
    /// Each of the three customers is generated on its own. A failure is only logged and does not
    /// stop the rest, so the order line is unlocked and its button re-enabled even if all three
    /// fail.
    /// </summary>
    public void UNLOCK_ORDER_LINE()
    {
        SaveProgress();

        bool isSuccess = false;
        isSuccess = CustomerManager.sInstance.GenerateCustomer(-1, Customer.CUSTOMER_ID.PATTERN001, -1);
        if (isSuccess == false)
        {
            Debug.LogError("UNLOCK_ORDER_LINE_1");
        }

        isSuccess = CustomerManager.sInstance.GenerateCustomer(-1, Customer.CUSTOMER_ID.PATTERN012, -1);
        if (isSuccess == false)
        {
            Debug.LogError("UNLOCK_ORDER_LINE_2");
        }

        isSuccess = CustomerManager.sInstance.GenerateCustomer(-1, Customer.CUSTOMER_ID.PATTERN017, -1);
        if (isSuccess == false)
        {
            Debug.LogError("UNLOCK_ORDER_LINE_3");
        }

        CustomerManager.sInstance.m_IsSecondOrderLineUnlocked = true;

        TutorialController.IsOrderLineButtonLock = false;
        TutorialController.sInstance.m_OrderLineButton.SetActive(true);
        NextTutorial();
    }

    /// <summary>
    /// This puts an arrow on the current cruise ship, if there is one, and moves the camera to the
    /// cruise end position. Update ends the step later.
    /// </summary>
    public void ARROW()
    {
        SaveProgress();
        CruiseShip cruiseShip = CruiseShipManager.sInstance.CurrentCruiseShip();
        if (cruiseShip != null)
        {
            line.ActiveGameArrow(new Vector3(1.68f, 2.91f, -1f), cruiseShip.transform);
        }

        Vector2 position = CruiseShipManager.sInstance.GetCruiseEndPosition();
        GameCamera.MoveHighSpeed(position, -1f, () => {});
    }

    protected override void Update()
    {
        base.Update();

        // The first instance to update becomes the static instance and later instances do not
        // replace it.
        if (sInstance == null)
        {
            sInstance = this;
        }

        // Only states that wait on UI or game conditions appear here; the other steps end through
        // their own methods.
        switch ((StateList)Progress)
        {
            case StateList.WAIT_TAP_CUSTOMER_BOOK: //顧客ブック一覧を開いたら
                if (m_DialogCustomerBook == null) {
                    m_DialogCustomerBook = UIController._GetDialog("DialogCustomerBook").GetComponent<CustomerBookDialog>();
                }
                if (m_DialogCustomerBook != null && Singleton<DialogManager>.I.IsForefront(m_DialogCustomerBook))
                {
                    NextTutorial();
                }
                break;
            case StateList.WAIT_TAP_CUSTOMER_PATTERN006: //パターン006のLOCK状態の顧客写真をタップしたら
                if (m_DialogCustomerBook == null) {
                    m_DialogCustomerBook = UIController._GetDialog("DialogCustomerBook").GetComponent<CustomerBookDialog>();
                }
                // The photo is searched for every frame until it is found, and the arrow is placed
                // only on the frame it is first found.
                if (m_DialogCustomerBook != null && m_Pattern006PhotoObject == null) {
                    m_Pattern006PhotoObject = m_DialogCustomerBook.GetPhotoObject(Customer.CUSTOMER_ID.PATTERN006);
                    if (m_Pattern006PhotoObject != null) {
                        line.ActiveUIArrow(m_UICameraOffset, m_Pattern006PhotoObject.transform);
                    }
                }
                if (m_DialogCustomerBookDetail == null) {
                    m_DialogCustomerBookDetail = UIController._GetDialog("DialogCustomerBookDetail").GetComponent<CustomerBookDetailDialog>();
                }
                if (m_DialogCustomerBookDetail != null && Singleton<DialogManager>.I.IsForefront(m_DialogCustomerBookDetail)) {
                    // A detail dialog for any other customer does not count, so tapping the wrong
                    // photo leaves the step waiting.
                    if (m_DialogCustomerBookDetail.CustomerId == Customer.CUSTOMER_ID.PATTERN006) {
                        NextTutorial();
                    }
                }
                break;
            case StateList.WAIT_SHOW_RUBY_DIALOG: //ルビーではなく顧客の写真をタップしたことを示す
                if (m_DialogCustomerBookAchieveAccept == null) {
                    m_DialogCustomerBookAchieveAccept = UIController._GetDialog("DialogCustomerBookAchieveAccept").GetComponent<CustomerBookAchieveAcceptDialog>();
                }
                // This advances once the achieve-accept dialog comes to the front.
                if (m_DialogCustomerBookAchieveAccept != null && Singleton<DialogManager>.I.IsForefront(m_DialogCustomerBookAchieveAccept))
                {
                    NextTutorial();
                }
                break;
            case StateList.WAIT_RESHOW_CUSTOMER_PATTERN006: //顧客ブック一覧のパターン006を再提示
                if (m_DialogCustomerBook == null) {
                    m_DialogCustomerBook = UIController._GetDialog("DialogCustomerBook").GetComponent<CustomerBookDialog>();
                }
                if (m_DialogCustomerBook != null && m_Pattern006PhotoObject == null) {
                    m_Pattern006PhotoObject = m_DialogCustomerBook.GetPhotoObject(Customer.CUSTOMER_ID.PATTERN006);
                    if (m_Pattern006PhotoObject != null) {
                        line.ActiveUIArrow(m_UICameraOffset, m_Pattern006PhotoObject.transform);
                    }
                }
                if (m_DialogCustomerBookDetail == null) {
                    m_DialogCustomerBookDetail = UIController._GetDialog("DialogCustomerBookDetail").GetComponent<CustomerBookDetailDialog>();
                }
                if (m_DialogCustomerBookDetail != null && Singleton<DialogManager>.I.IsForefront(m_DialogCustomerBookDetail)) {
                    if (m_DialogCustomerBookDetail.CustomerId == Customer.CUSTOMER_ID.PATTERN006)
                    {
                        NextTutorial();
                    }
                }
                break;
            case StateList.WAIT_RESHOW_CUSTOMER_BOOK_TOP_1: //顧客ブック一覧を再提示
                if (m_DialogCustomerBook == null) {
                    m_DialogCustomerBook = UIController._GetDialog("DialogCustomerBook").GetComponent<CustomerBookDialog>();
                }
                if (m_DialogCustomerBook != null && Singleton<DialogManager>.I.IsForefront(m_DialogCustomerBook))
                {
                    NextTutorial();
                }
                break;
            case StateList.WAIT_TAP_CUSTOMER_PATTERN015: //パターン015の顧客を指し示す
                if (m_DialogCustomerBook == null) {
                    m_DialogCustomerBook = UIController._GetDialog("DialogCustomerBook").GetComponent<CustomerBookDialog>();
                }
                // The PATTERN015 photo is cached in its own field, so its arrow is placed once,
                // separately from the PATTERN006 photo.
                if (m_DialogCustomerBook != null && m_Pattern015PhotoObject == null) {
                    m_Pattern015PhotoObject = m_DialogCustomerBook.GetPhotoObject(Customer.CUSTOMER_ID.PATTERN015);
                    if (m_Pattern015PhotoObject != null) {
                        line.ActiveUIArrow(m_UICameraOffset, m_Pattern015PhotoObject.transform);
                    }
                }
                if (m_DialogCustomerBookDetail == null) {
                    m_DialogCustomerBookDetail = UIController._GetDialog("DialogCustomerBookDetail").GetComponent<CustomerBookDetailDialog>();
                }
                if (m_DialogCustomerBookDetail != null && Singleton<DialogManager>.I.IsForefront(m_DialogCustomerBookDetail))
                {
                    if (m_DialogCustomerBookDetail.CustomerId == Customer.CUSTOMER_ID.PATTERN015)
                    {
                        NextTutorial();
                    }
                }
                break;
            case StateList.WAIT_RESHOW_CUSTOMER_BOOK_TOP_2: //顧客ブック一覧の上部をアロー表示
                if (m_DialogCustomerBook == null) {
                    m_DialogCustomerBook = UIController._GetDialog("DialogCustomerBook").GetComponent<CustomerBookDialog>();
                }
                // Either exit ends the step: the list dialog returning to the front, or no dialog
                // showing at all.
                if (m_DialogCustomerBook != null && Singleton<DialogManager>.I.IsForefront(m_DialogCustomerBook))
                {
                    NextTutorial();
                }
                if (m_DialogCustomerBook != null && Singleton<DialogManager>.I.IsShowingDialog() == false)
                {
                    NextTutorial();
                }
                break;
            case StateList.WAIT_CLOSE_CUSTOMER_BOOK: //顧客帳を閉じたらチュートリアル継続
                if (m_DialogCustomerBook == null) {
                    m_DialogCustomerBook = UIController._GetDialog("DialogCustomerBook").GetComponent<CustomerBookDialog>();
                }
                // Any open dialog keeps this step waiting, and it advances only when none is
                // showing.
                if (m_DialogCustomerBook != null && Singleton<DialogManager>.I.IsShowingDialog() == false)
                {
                    NextTutorial();
                }
                break;
            case StateList.ARROW:
                // The step ends when WelComeManager reports not ready, and the arrow is removed
                // before advancing.
                if (Singleton<WelComeManager>.I.IsReady() == false)
                {
                    line.DeactiveGameArrow();
                    NextTutorial();
                }
                break;
        }
    }
}
