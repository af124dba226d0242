/*
 * Runs a chat panel over the message store held by YoumeIMController, in two layouts: a simple
 * mode that shows only the newest message and a full mode that shows a scrolling window of
 * messages. Button presses arrive through ButtonPreseed and ButtonReleased and are routed by
 * GameObject name to handlers that send text, record voice, switch modes or claim a daily reward.
 * The dialog keeps only an index window (m_ViewStartIdx..m_ViewEndIdx) into the controller's
 * message list, plus a pool of slot objects grouped by prefab type. After every send, receive or
 * scroll it moves the window and calls RefreshAllSlot, which rebuilds, positions and limits the
 * visible slots. Text widths are measured with a hidden TextMesh to choose slot sizes, and the
 * daily send reward is tracked in PlayerPrefs by day of year. Start must run to its end before any
 * refresh, because it subscribes the callbacks and builds the slot cache.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class JalrizoChatDialog : MonoBehaviour
{
    private const int SHOW_TIME_MSG_COUNT_INTERVAL = 5;
    private const float FULL_WIDTH_CHAR_WIDTH = 32f;

    /// <summary>
    /// PlayerPrefs key that stores the day of year of the last message sent. IsSendedMsgToday
    /// compares it with today.
    /// </summary>
    public const string LAST_SEND_MSG_DATE = "LastSendMsgDate";
    /// <summary>
    /// PlayerPrefs key that stores the day of year the daily send reward was last claimed.
    /// </summary>
    public const string LAST_ACCEPT_MSG_PRESENT_DATE = "LastAcceptMsgPresentDate";
    /// <summary>
    /// Coins granted by PressPresentButton through AddMoney, at most once per stored day of year.
    /// </summary>
    public const int SEND_DAILY_MSG_BONUS_COIN = 10000;

    /// <summary>
    /// Cached instance behind I. It stays null until a GameObject named "JalrizoChatDialog" is
    /// found.
    /// </summary>
    static JalrizoChatDialog m_Instance = null;
    public static JalrizoChatDialog I
    {
        get
        {
            if (m_Instance == null)
            {
                GameObject obj = GameObject.Find("JalrizoChatDialog");
                if (obj == null)
                {
                    return null;
                }
                m_Instance = obj.GetComponent<JalrizoChatDialog>();
            }
            return m_Instance;
        }
    }
    //=============================================================
    [SerializeField]
    public Camera m_UICamera;

    [SerializeField]
    public GameObject m_SimpleModeGroup;
    [SerializeField]
    public GameObject m_FullModeGroup;

    [SerializeField]
    public TextMesh m_PresentPromptLabel;
    [SerializeField]
    public ButtonManager m_PresentBtn;

    //============ DialogModeFull

    [SerializeField]
    public List<GameObject> m_SlotPrefab_MyTexts;
    [SerializeField]
    public GameObject m_SlotPrefab_MyVoice;
    [SerializeField]
    public List<GameObject> m_SlotPrefab_OtherTexts;
    [SerializeField]
    public GameObject m_SlotPrefab_OtherVoice;
    [SerializeField]
    public JalrizoChatMessageSlot m_TimeSlot;
    [SerializeField]
    public JalrizoSlot m_PromptSlot_ScrollUp;
    [SerializeField]
    public JalrizoSlot m_PromptSlot_ScrollDown;

    [SerializeField]
    public GameObject m_ScrollObj;
    [SerializeField]
    public JalrizoScrollView m_JalrizoScrollView;

    /// <summary>
    /// Number of messages kept in the full-mode window. ViewScrollDown, ViewScrollUp and
    /// ViewScrollDownLast size the window from it, and the scroll-over callbacks page by it.
    /// </summary>
    [SerializeField]
    public int m_ViewMsgCount = 10;
    [SerializeField]
    public Keyboard m_ChatMessageKeyboard;

    //============ DialogModeSimple

    [SerializeField]
    public JalrizoChatMessageSlot m_SimpleModeMsgSlot;
    [SerializeField]
    public Keyboard m_SimpleChatMsgKeyboard;

    [SerializeField]
    public TextMesh m_CalcCharWidthLabel;
    [SerializeField]
    public MeshRenderer m_CalcCharWidthRender;
    /// <summary>
    /// Width threshold for the smallest text slot. A one-line message no wider than this gets slot
    /// index 0 in CalcTextSlotIndex.
    /// </summary>
    [SerializeField]
    public float m_TextMsgShortWidth = 240f;
    /// <summary>
    /// Width of one text line. CalcLineCountByWidth divides by it and AutoLineFeedByWidth breaks
    /// lines at it.
    /// </summary>
    [SerializeField]
    public float m_TextMsgLongWidth = 460f;
    /// <summary>
    /// Character limit copied into both chat keyboards in Start. SendText also checks against it
    /// before sending.
    /// </summary>
    [SerializeField]
    public int m_TextMsgMaxLength = 144;

    [SerializeField]
    public GameObject m_MessageBox;
    [SerializeField]
    public TextMesh m_MessageBoxTitleLabel;
    [SerializeField]
    public TextMesh m_MessageBoxContentLabel;
    [SerializeField]
    public BoxCollider m_MessageBoxBlockBoard;
    [SerializeField]
    public ButtonManager m_MessageBoxOkBtn;

    [SerializeField]
    public Keyboard m_SenderID_Keyboard;
    [SerializeField]
    public Keyboard m_RoomID_Keyboard;

    /// <summary>
    /// When true, the width and slot calculations write extra Debug.Log lines. Nothing in this
    /// class turns it on.
    /// </summary>
    private bool m_ShowLog = false;

    //============
    private bool m_IsInit;
    /// <summary>
    /// Keyboard that is open right now. Each keyboard callback sets it back to null when the
    /// keyboard returns its text.
    /// </summary>
    private Keyboard m_CurrentKeyboard;

    /// <summary>
    /// Layout that was last requested. It is kept while the dialog is hidden, so
    /// SwitchShowMode(true) can bring back the same layout.
    /// </summary>
    private bool m_isSimpleMode = true;
    /// <summary>
    /// While false, both groups stay inactive and SwitchDialogMode only records the requested
    /// layout.
    /// </summary>
    private bool m_isShowMode = true;

    /// <summary>
    /// Passed by ref to JalrizoScrollView.DetectTouch, which keeps the previous input position
    /// across frames.
    /// </summary>
    private Vector3 m_PrevInputPosition;
    /// <summary>
    /// Object hit when the touch began. A release counts as a button press only if it ends on this
    /// same object.
    /// </summary>
    private GameObject m_FirstHitObj;

    private Vector2 m_BtnAreaPosition = Vector2.zero;

    // debug
    private GUIStyle m_btnStyle;
    private bool m_EnableDebugGUI = false;

    /// <summary>
    /// Static switch for offline testing. When true, sending text or voice builds messages locally
    /// instead of going through the IM service.
    /// </summary>
    [NonSerialized]
    static public bool m_isUseLocalData = false;
    /// <summary>
    /// Counter for locally built messages. It is pre-incremented, so the first local RequestID is
    /// 1, and 0 stays free to mean "no message".
    /// </summary>
    static private ulong m_localRequestID = 0;

    private int m_ShowTimeMsgCount = 0;
    //============

    private Dictionary<int, float> m_CharWidthMap = new Dictionary<int, float>();

    /// <summary>
    /// Long-press detector for the record toggle buttons. Holding for 0.5 s starts voice recording.
    /// </summary>
    private CommonFunction.Timer m_LongRecBtnTimer = new CommonFunction.Timer(0.5f);
    /// <summary>
    /// Recording cap. It is enabled when recording starts, and when it runs out TickRecVoiceTimer
    /// ends the recording as if the button were released.
    /// </summary>
    private CommonFunction.Timer m_RecVoiceTimer = new CommonFunction.Timer(30f);

    /// <summary>
    /// Slots currently shown in full mode, in message order. RefreshSlotPos stacks them top to
    /// bottom in this order.
    /// </summary>
    private List<JalrizoChatMessageSlot> m_ViewSlots = new List<JalrizoChatMessageSlot>();

    // ==============================
    // MsgSlot manager
    private List<SlotList> m_SlotCache = new List<SlotList>();

    /// <summary>
    /// First message index shown in the window. It is clamped to at least 0.
    /// </summary>
    private int m_ViewStartIdx;
    /// <summary>
    /// Last message index shown in the window. It starts at -1, meaning an empty window, so
    /// AddAllSlotToView adds nothing until the window is moved.
    /// </summary>
    private int m_ViewEndIdx = -1;

    // Debug
    private int m_DebugSlotID = 0;

    // ========================================

    [Serializable]
    private class SlotList
    {
        /// <summary>
        /// Pool of slot instances that share one prefab type. m_IsUse marks the ones now shown, and
        /// free ones are handed out again for other messages.
        /// </summary>
        public List<SlotInfo> m_SlotInfos = new List<SlotInfo>();

        /// <summary>
        /// Linear scan that returns the first slot not in use, or null when every slot in this list
        /// is taken. In that case the caller instantiates a new one.
        /// </summary>
        public JalrizoChatMessageSlot GetNouseSlot()
        {
            foreach (SlotInfo info in m_SlotInfos)
            {
                if (!info.m_IsUse)
                {
                    Debug.Log("GetNouseSlot: m=" + info.m_Slot.RequestID);
                    return info.m_Slot;
                }
            }

            return null;
        }

        /// <summary>
        /// New slots enter the pool already marked in use, because they are created only when they
        /// are about to be shown.
        /// </summary>
        public void AddSlot(JalrizoChatMessageSlot slot)
        {
            SlotInfo info = new SlotInfo();
            info.m_Slot = slot;
            info.m_IsUse = true;
            m_SlotInfos.Add(info);
        }

        /// <summary>
        /// Matches the slot by reference. A slot that is not in this list is ignored without any
        /// error.
        /// </summary>
        public void SetUseState(JalrizoChatMessageSlot slot, bool IsUse)
        {
            foreach (SlotInfo info in m_SlotInfos)
            {
                if (slot == info.m_Slot)
                {
                    info.m_IsUse = IsUse;
                    return;
                }
            }
        }
    }

    /// <summary>
    /// Pairs a pooled slot with its in-use flag.
    /// </summary>
    [Serializable]
    private class SlotInfo
    {
        public bool m_IsUse;
        public JalrizoChatMessageSlot m_Slot;
    }

    // ========================================

    private void Start()
    {
        // Checks the inspector references in dependency order and returns at the first missing
        // one. Everything after that point is then skipped: callback subscriptions, keyboard setup
        // and InitSlotCache. Any later refresh that indexes m_SlotCache depends on this method
        // reaching its end.
        if (m_UICamera == null)
        {
            Debug.LogError("m_UICamera=null");
            return;
        }
        if (m_SimpleModeGroup == null)
        {
            Debug.LogError("m_SimpleModeGroup=null");
            return;
        }
        if (m_FullModeGroup == null)
        {
            Debug.LogError("m_FullModeGroup=null");
            return;
        }
        // Both groups are set explicitly here, so the dialog always opens in simple mode whatever
        // their scene state was.
        m_SimpleModeGroup.SetActive(true);
        m_FullModeGroup.SetActive(false);

        if (m_PresentPromptLabel == null)
        {
            Debug.LogError("m_PresentPromptLabel=null");
            return;
        }
        if (m_PresentBtn == null)
        {
            Debug.LogError("m_PresentBtn=null");
            return;
        }
        m_PresentBtn.gameObject.SetActive(false);

        // Shows the daily reward prompt and button from the PlayerPrefs state before the player
        // sends anything.
        UpdatePresentStatus();

        if (m_SlotPrefab_MyVoice == null
            || m_SlotPrefab_OtherVoice == null)
        {
            Debug.LogError("m_SlotPrefab(*10)=null");
            return;
        }
        if (m_SlotPrefab_MyTexts.Count == 0
            || m_SlotPrefab_OtherTexts.Count == 0)
        {
            Debug.LogError("m_SlotPrefab_MyTexts(*2) empty");
            return;
        }
        foreach (GameObject slotObj in m_SlotPrefab_MyTexts)
        {
            if (slotObj == null)
            {
                Debug.LogError("slotObj=null");
                return;
            }
            JalrizoChatMessageSlot slot = slotObj.GetComponent<JalrizoChatMessageSlot>();
            if (slot == null)
            {
                Debug.LogError("slot is null");
                return;
            }
        }
        foreach (GameObject slotObj in m_SlotPrefab_OtherTexts)
        {
            if (slotObj == null)
            {
                Debug.LogError("slotObj=null");
                return;
            }
            JalrizoChatMessageSlot slot = slotObj.GetComponent<JalrizoChatMessageSlot>();
            if (slot == null)
            {
                Debug.LogError("slot is null");
                return;
            }
        }

        if (m_TimeSlot == null)
        {
            Debug.LogError("m_TimeSlot=null");
            return;
        }
        JalrizoChatMessageSlot timeSlotObj = m_TimeSlot.GetComponent<JalrizoChatMessageSlot>();
        if (timeSlotObj == null)
        {
            Debug.LogError("slot is null");
            return;
        }
        if (m_PromptSlot_ScrollUp == null)
        {
            Debug.LogError("m_PromptSlot_ScrollUp=null");
            return;
        }
        if (m_PromptSlot_ScrollDown == null)
        {
            Debug.LogError("m_PromptSlot_ScrollDown=null");
            return;
        }
        if (m_ScrollObj == null)
        {
            Debug.LogError("m_ScrollObj=null");
            return;
        }
        if (m_JalrizoScrollView == null)
        {
            Debug.LogError("m_JalrizoScrollView=null");
            return;
        }
        // The scroll view reports dragging past its ends through these delegates. The handlers
        // then page the message window.
        m_JalrizoScrollView.m_OnScrollDownOverCB += new OnScrollDownOverCB(OnScrollDownOverCB);
        m_JalrizoScrollView.m_OnScrollUpOverCB += new OnScrollUpOverCB(OnScrollUpOverCB);

        if (m_ChatMessageKeyboard == null)
        {
            Debug.LogError("m_ChatMessageKeyboard=null");
            return;
        }
        m_ChatMessageKeyboard.Clear();
        // Same limit that SendText enforces, applied at input time.
        m_ChatMessageKeyboard.info.text_length_max = m_TextMsgMaxLength;

        // =============
        //DialogModeSimple

        if (m_SimpleModeMsgSlot == null)
        {
            Debug.LogError("m_SimpleModeMsgSlot=null");
            return;
        }
        m_SimpleModeMsgSlot.gameObject.SetActive(false);
        if (m_SimpleChatMsgKeyboard == null)
        {
            Debug.LogError("m_SimpleChatMsgKeyboard=null");
            return;
        }
        m_SimpleChatMsgKeyboard.Clear();
        m_SimpleChatMsgKeyboard.info.text_length_max = m_TextMsgMaxLength;

        if (m_CalcCharWidthLabel == null)
        {
            Debug.LogError("m_CalcCharWidthLabel=null");
            return;
        }
        if (m_CalcCharWidthRender == null)
        {
            Debug.LogError("m_CalcCharWidthRender=null");
            return;
        }

        // MessageBox
        if (m_MessageBox == null)
        {
            Debug.LogError("m_MessageBox=null");
            return;
        }
        m_MessageBox.SetActive(false);
        if (m_MessageBoxTitleLabel == null)
        {
            Debug.LogError("m_MessageBoxTitleLabel=null");
            return;
        }
        if (m_MessageBoxContentLabel == null)
        {
            Debug.LogError("m_MessageBoxContentLabel=null");
            return;
        }
        if (m_MessageBoxBlockBoard == null)
        {
            Debug.LogError("m_MessageBoxBlockBoard=null");
            return;
        }
        if (m_MessageBoxOkBtn == null)
        {
            Debug.LogError("m_MessageBoxOkBtn=null");
            return;
        }

        //============

        m_JalrizoScrollView.m_UICamera = m_UICamera;
        m_ChatMessageKeyboard.m_camera = m_UICamera;
        m_SenderID_Keyboard.m_camera = m_UICamera;
        m_RoomID_Keyboard.m_camera = m_UICamera;

        // Send results, incoming messages and playback end come back through these callbacks. Each
        // one refreshes the view or the voice playback state.
        YoumeIMController.I.m_SendTextMessageCB += new OnSendMessageStatusCB(OnSendMessageStatusCB);
        YoumeIMController.I.m_SendAudioMsgCB += new OnSendAudioMessageStatusCB(OnSendAudioMessageStatusCB);
        YoumeIMController.I.m_RecvMsgCB += new OnRecvMessageCB(OnRecvMessageCB);
        YoumeIMController.I.m_PlayStopCB += new OnPlayStopCB(OnPlayStop);

        // Runs last, so the pool exists only after every earlier check has passed.
        InitSlotCache();
    }

    /// <summary>
    /// Removes the handlers added in Start. Delegate removal matches by target and method, so the
    /// new delegate instances still remove the originals.
    /// </summary>
    public void OnDestroy()
    {
        m_JalrizoScrollView.m_OnScrollDownOverCB -= new OnScrollDownOverCB(OnScrollDownOverCB);
        m_JalrizoScrollView.m_OnScrollUpOverCB -= new OnScrollUpOverCB(OnScrollUpOverCB);

        // Unity's implicit bool on the controller skips unsubscribing when the controller has
        // already been destroyed, which can happen during scene teardown.
        if (YoumeIMController.I)
        {
            YoumeIMController.I.m_SendTextMessageCB -= new OnSendMessageStatusCB(OnSendMessageStatusCB);
            YoumeIMController.I.m_SendAudioMsgCB -= new OnSendAudioMessageStatusCB(OnSendAudioMessageStatusCB);
            YoumeIMController.I.m_RecvMsgCB -= new OnRecvMessageCB(OnRecvMessageCB);
            YoumeIMController.I.m_PlayStopCB -= new OnPlayStopCB(OnPlayStop);
        }
    }

    /// <summary>
    /// Becomes true once ResetScrollView has run for the first time.
    /// </summary>
    public bool IsInit
    {
        get { return m_IsInit; }
    }

    /// <summary>
    /// Runs each frame in this order: route touches, expire an auto-hiding message box, then
    /// advance the long-press and recording timers.
    /// </summary>
    private void Update()
    {
        CheckTouch();

        // ===========
        UpdateMsgBoxAutoHide();

        // ===========
        TickLongRecBtnTimer();

        TickRecVoiceTimer();
    }

    /// <summary>
    /// Uses JalrizoScrollView.DetectTouch to turn mouse or touch input into a hit and a phase. A
    /// touch that begins on an object outside this dialog switches to simple mode. A release is
    /// forwarded as a button press only when it ends on the object where it began and that object
    /// is inside the dialog.
    /// </summary>
    public void CheckTouch()
    {
        // Detect Touch
        RaycastHit hitInfo = new RaycastHit();
        TouchPhase currentTouchPhase = TouchPhase.Canceled;
        Vector3 currentInputPosition = Vector3.zero;

        Ray ray = m_UICamera.ScreenPointToRay(Input.mousePosition);

        // handle obj events
        if (JalrizoScrollView.DetectTouch(m_UICamera, ref hitInfo, ref currentTouchPhase, ref currentInputPosition, ref m_PrevInputPosition))
        {
            if (currentTouchPhase == TouchPhase.Began)
            {
                m_FirstHitObj = hitInfo.transform.gameObject;
                if (m_FirstHitObj != hitInfo.transform.gameObject)
                {
                    Debug.Log("CheckTouch: Ended, hit obj different, cant exec");
                    return;
                }

                // Tapping anything outside the dialog's hierarchy collapses the panel to simple
                // mode.
                if (!CommonFunction.ExistParent<JalrizoChatDialog>(m_FirstHitObj))
                {
                    SwitchDialogMode(true);
                    return;
                }
            }
            else if (currentTouchPhase == TouchPhase.Stationary
                || currentTouchPhase == TouchPhase.Moved)
            {
                // skip
            }
            else if (currentTouchPhase == TouchPhase.Ended)
            {
                // A drag that ends on a different object is dropped, so a scroll gesture does not
                // also press a button.
                if (m_FirstHitObj != hitInfo.transform.gameObject)
                {
                    return;
                }

                if (CommonFunction.ExistParent<JalrizoChatDialog>(m_FirstHitObj))
                {
                    ButtonManager btn = m_FirstHitObj.transform.GetComponent<ButtonManager>();
                    if (btn != null)
                    {
                        btn.OnTouchEndCallBack();
                    }
                }
            }
        }
    }

    /// <summary>
    /// Press-down routing by GameObject name. Only the two record toggles react to press-down,
    /// because they need it to start the long-press timer. Renaming these objects in the scene
    /// breaks the routing.
    /// </summary>
    public void ButtonPreseed(ButtonManager iButton)
    {
        switch (iButton.name)
        {
            case "ToggleRecordVoiceBtn":
                MouseDown_ToggleRecordBtn();
                break;
            case "SimToggleRecordVoiceBtn":
                MouseDown_SimToggleRecordBtn();
                break;

            default:
                Debug.Log("ButtonPreseed: n=" + iButton.name);
                break;
        }
    }

    /// <summary>
    /// Release routing by GameObject name. The keyboard object and the send button share one
    /// handler. Names that match no case are only logged.
    /// </summary>
    public void ButtonReleased(ButtonManager iButton)
    {
        switch (iButton.name)
        {
            case "OptionButton":
                PressOptionButton();
                break;

            case "PresentButton":
                PressPresentButton();
                break;
            case "SimpleModeButton":
                PressSimpleModeBtn();
                break;
            case "FullModeButton":
                PressFullModeBtn();
                break;

            case "MessageKeyboard":
            case "SendTextButton":
                PressMessageKeyboard();
                break;
            case "SimSendTextButton":
                PressSimSendTextBtn();
                break;
            case "RecordVoiceButton":
                PressRecordVoiceBtn();
                break;
            case "SendVoiceButton":
                PressSendVoiceBtn();
                break;
            case "ToggleRecordVoiceBtn":
                MouseUp_ToggleRecordBtn();
                break;
            case "SimToggleRecordVoiceBtn":
                MouseUp_SimToggleRecordBtn();
                break;

            case "MsgBoxOkButton":
                PressMsgBoxOkBtn();
                break;

            default:
                Debug.Log("ButtonReleased: n=" + iButton.name);
                break;
        }
    }

    /// <summary>
    /// Draws an immediate-mode GUI button with the debug style. It returns true in the frame the
    /// button is clicked.
    /// </summary>
    public bool ShowGUIBtn(string text)
    {
        return GUILayout.Button(text, m_btnStyle);
    }

    /// <summary>
    /// Opens the sender ID keyboard only before login. The entered text becomes the sender ID and
    /// is used at once to log in, unless local test data is on.
    /// </summary>
    private void PressSenderID_Keyboard()
    {
        Debug.Log("PressSenderID_Keyboard: ");

        if (YoumeIMController.I.LoginState != LoginState.NotLogined)
        {
            Debug.LogError("PressSenderID_Keyboard: already login");
            return;
        }

        m_CurrentKeyboard = m_SenderID_Keyboard;
        m_CurrentKeyboard.Clear();
        m_CurrentKeyboard.Open((res, text) =>
        {
            m_CurrentKeyboard = null;

            YoumeIMController.I.SenderID = text;

            if (m_isUseLocalData)
            {
                return;
            }

            YoumeIMController.I.LoginSDK(text);

            JalrizoChatDialog.I.ShowMsgBoxAutoHide(
                "系統訊息",
                "連線即時通server中，請稍候"
                );
        });
    }

    /// <summary>
    /// Opens the room ID keyboard only while no room is joined. It stores the entered text as the
    /// public room ID and does not join the room.
    /// </summary>
    private void PressRoomID_Keyboard()
    {
        Debug.Log("PressRoomID_Keyboard: ");

        if (YoumeIMController.I.IsJoinRoom)
        {
            Debug.LogError("PressRoomID_Keyboard: already join");
            return;
        }

        m_CurrentKeyboard = m_RoomID_Keyboard;
        m_CurrentKeyboard.Clear();
        m_CurrentKeyboard.Open((res, text) =>
        {
            m_CurrentKeyboard = null;

            YoumeIMController.I.PublicRoomID = text;
        });
    }

    private void PressSimpleModeBtn()
    {
        Debug.Log("PressSimpleModeBtn: ");
        SwitchDialogMode(true);
    }

    private void PressFullModeBtn()
    {
        Debug.Log("PressFullModeBtn: ");
        SwitchDialogMode(false);
    }

    /// <summary>
    /// Always records the requested layout, but changes the groups only while the dialog is shown.
    /// A request made while hidden therefore takes effect on the next SwitchShowMode(true).
    /// </summary>
    public void SwitchDialogMode(bool isSimple)
    {
        m_isSimpleMode = isSimple;       
        if (!m_isShowMode)
        {
            return;
        }
        if (m_isSimpleMode)
        {
            m_SimpleModeGroup.SetActive(true);
            m_FullModeGroup.SetActive(false);
        }
        else
        {
            m_SimpleModeGroup.SetActive(false);
            m_FullModeGroup.SetActive(true);
        }
    }

    /// <summary>
    /// Showing again reapplies the last recorded layout. Hiding turns off both groups and leaves
    /// m_isSimpleMode unchanged.
    /// </summary>
    public void SwitchShowMode(bool isShow)
    {
        m_isShowMode = isShow;
        if (m_isShowMode)
        {
            SwitchDialogMode(m_isSimpleMode);
        }
        else
        {
            m_SimpleModeGroup.SetActive(false);
            m_FullModeGroup.SetActive(false);
        }
    }

    private void ShowTimeSlotByPage()
    {
        // The time header shows the creation time of the first message in the window, not of the
        // newest one. It stays hidden when there are no messages or the lookup fails.
        m_TimeSlot.gameObject.SetActive(false);

        int msgCount = YoumeIMController.I.GetMessageCount();
        if (msgCount == 0)
        {
            return;
        }
        int index = m_ViewStartIdx;
        ulong iRequestID = YoumeIMController.I.GetMessageID(index);
        if (iRequestID == 0)
        {
            Debug.LogError("iRequestID=0");
            return;
        }
        YIMEngine.MessageInfoBase info = null;
        if (!YoumeIMController.I.GetMessageData(iRequestID, out info))
        {
            Debug.LogError("ShowTimeSlotByPage: not found");
            return;
        }

        string timeStr = CommonFunction.ToTimeString(info.CreateTime);
        m_TimeSlot.SetTimeTextMsgSlot(timeStr);
        m_TimeSlot.gameObject.SetActive(true);
    }

    private void PressOptionButton()
    {
        Debug.Log("PressOptionButton: ");
    }

    /// <summary>
    /// Handles a tap on a sender in a message slot. The sender ID must parse as an int, and the
    /// player's own messages are ignored. A sender who is already a friend gets a confirm dialog to
    /// move to their island. Anyone else gets an add-friend dialog whose yes branch sends a follow
    /// request and finishes in OnAddFriendSuccess.
    /// </summary>
    public void OnPressSlotPlayerBtn(ulong iRequestID, string senderName, int senderLevel)
    {
        YIMEngine.MessageInfoBase info = null;
        if (!YoumeIMController.I.GetMessageData(iRequestID, out info))
        {
            Debug.LogError("OnPressSlotPlayerBtn: not found, id=" + iRequestID);
            return;
        }
        string sSenderID = info.SenderID;
        int iSenderID = 0;
        if (!int.TryParse(sSenderID, out iSenderID))
        {
            Debug.LogError("OnPressSlotPlayerBtn: parse, sSenderID=" + sSenderID);
            return;
        }
        if (YoumeIMController.I.IsMyMessage(sSenderID))
        {
            if (m_ShowLog)
            {
                Debug.Log("skip by my message");
            }
            return;
        }

        // ===============
        if (YoumeIMController.I.ExistFriendByUID(iSenderID))
        {
            Debug.Log("OnPressSlotPlayerBtn: MoveFriend");

            FriendListDetailModel info2 = null;
            if (!YoumeIMController.I.GetFriendDetail(iSenderID, out info2))
            {
                Debug.LogError("OnPressSlotPlayerBtn: GetFriendDetail not found. id=" + iSenderID);
                return;
            }

            string desc = GameString.GetString("Chat_SpeechSailor_MoveFriend_Prompt") + info2.name;
            string yesString = GameString.GetString("Chat_SpeechSailor_MoveFriend_Yes");
            string noString = GameString.GetString("Chat_SpeechSailor_MoveFriend_No");
            Action yesCall = () =>
            {
                FriendIslandController.MoveIsland(sSenderID, info2, false);
            };
            UIController.OpenSailorYesNoDialog(desc, yesString, noString, yesCall, () => { });
        }
        else
        {
            Debug.Log("OnPressSlotPlayerBtn: AddFriend");

            string desc = GameString.GetString("Chat_SpeechSailor_AddFriend_Prompt") + senderName;
            string yesString = GameString.GetString("Chat_SpeechSailor_AddFriend_Yes");
            string noString = GameString.GetString("Chat_SpeechSailor_AddFriend_No");
            Action yesCall = () =>
            {
                // The follow callback only receives the result, so the sender's details are kept
                // in fields for OnAddFriendSuccess. If a second confirm comes before the first
                // result returns, its values replace these.
                m_SenderUIDTmp = iSenderID;
                m_SenderNameTmp = senderName;
                m_SenderLevelTmp = senderLevel;
                WebRequest.sInstance.FriendFollow(iSenderID,
                    (result) =>
                    {
                        OnAddFriendSuccess(result);
                    },
                    null,
                    null);
            };
            UIController.OpenSailorYesNoDialog(desc, yesString, noString, yesCall, () => { });
        }
    }

    /// <summary>
    /// Sender details held between the add-friend confirm and the follow result. They are written
    /// only in the yes branch of OnPressSlotPlayerBtn.
    /// </summary>
    private int m_SenderUIDTmp;
    private string m_SenderNameTmp;
    private int m_SenderLevelTmp;
    /// <summary>
    /// On a successful follow it records the sender as a friend in YoumeIMController, using the
    /// values kept at confirm time. A blocking message box is shown only when the result carries no
    /// message. Any error code returns with no UI change.
    /// </summary>
    private void OnAddFriendSuccess(FriendFollowModel result)
    {
        if (result.GetErrorCode() != ErrorCode.SUCCESS)
        {
            return;
        }
        else
        {
            if (result.message == null)
            {
                string title = GameString.GetString("ChatDialog_MsgBox_Title");
                string desc = GameString.GetString("Chat_SpeechSailor_AddFriend_Success") + m_SenderNameTmp;

                ShowMsgBoxBlocked(
                    title,
                    desc
                    );
            }

            FriendListDetailModel info = new FriendListDetailModel();

            info.userId = m_SenderUIDTmp;
            info.name = m_SenderNameTmp;
            info.lv = m_SenderLevelTmp;
            YoumeIMController.I.AddFriendDetail(info);
        }
    }

    private void AddOldLocalMessage()
    {
        // Fills the store with local sample traffic. It sends alternating own and other-sender
        // text messages of growing length so every text slot size is used, then voice messages,
        // then one text per listed sender ID. Finally it jumps the view to the newest message.
        string text = string.Empty;

        text = "{\"m_Lv\":" + 12 + ",\"m_Nickname\":\"" + "testplay2" + "\"" + ",\"m_Content\":\"" + "1234567890" + "\"";
        AddLocalTextMessage(YoumeIMController.I.SenderID, text);

        text = "{\"m_Lv\":" + 122 + ",\"m_Nickname\":\"" + "testplay222" + "\"" + ",\"m_Content\":\"" + "一二三四五六七八九十" + "\"";
        AddLocalTextMessage("9001", text);
        
        text = "{\"m_Lv\":" + 22 + ",\"m_Nickname\":\"" + "testplay211" + "\"" + ",\"m_Content\":\"" + "12345678901234567890" + "\"";
        AddLocalTextMessage(YoumeIMController.I.SenderID, text);

        text = "{\"m_Lv\":" + 42 + ",\"m_Nickname\":\"" + "testplay2222" + "\"" + ",\"m_Content\":\"" + "一二三四五六七八九十一二三四五六七八九十" + "\"";
        AddLocalTextMessage("9002", text);

        text = "{\"m_Lv\":" + 72 + ",\"m_Nickname\":\"" + "testplay2" + "\"" + ",\"m_Content\":\"" + "123456789012345678901234567890" + "\"";
        AddLocalTextMessage(YoumeIMController.I.SenderID, text);

        text = "{\"m_Lv\":" + 17 + ",\"m_Nickname\":\"" + "testplay2322" + "\"" + ",\"m_Content\":\"" + "一二三四五六七八九十一二三四五六七八九十一二三四五六七八九十" + "\"";
        AddLocalTextMessage("9002", text);

        text = "{\"m_Lv\":" + 92 + ",\"m_Nickname\":\"" + "testplay23423" + "\"" + ",\"m_Content\":\"" + "1234567890123456789012345678901234567890" + "\"";
        AddLocalTextMessage(YoumeIMController.I.SenderID, text);

        text = "{\"m_Lv\":" + 12 + ",\"m_Nickname\":\"" + "testplay267" + "\"" + ",\"m_Content\":\"" + "一二三四五六七八九十一二三四五六七八九十一二三四五六七八九十一二三四五六七八九十" + "\"";
        AddLocalTextMessage("9002", text);

        text = "{\"m_Lv\":" + 192 + ",\"m_Nickname\":\"" + "testplay2" + "\"" + ",\"m_Content\":\"" + "12345678901234567890123456789012345678901234567890" + "\"";
        AddLocalTextMessage(YoumeIMController.I.SenderID, text);

        text = "{\"m_Lv\":" + 1 + ",\"m_Nickname\":\"" + "testplay23" + "\"" + ",\"m_Content\":\"" + "一二三四五六七八九十一二三四五六七八九十一二三四五六七八九十一二三四五六七八九十一二三四五六七八九十" + "\"";
        AddLocalTextMessage("9002", text);

        text = "{\"m_Lv\":" + 14 + ",\"m_Nickname\":\"" + "testplay2456" + "\"" + ",\"m_Content\":\"" + "1234567890123456789012345678901234567890123456789012345678901234567890" + "\"";
        AddLocalTextMessage(YoumeIMController.I.SenderID, text);

        text = "{\"m_Lv\":" + 12 + ",\"m_Nickname\":\"" + "testplay222" + "\"" + ",\"m_Content\":\"" + "一二三四五六七八九十一二三四五六七八九十一二三四五六七八九十一二三四五六七八九十一二三四五六七八九十一二三四五六七八九十一二三四五六七八九十" + "\"";
        AddLocalTextMessage("9002", text);

        text = "{\"m_Lv\":" + 12 + ",\"m_Nickname\":\"" + "testplay211" + "\"" + ",\"m_Content\":\"" + "123456789012345678901234567890123456789012345678901234567890123456789012345678901234567890" + "\"";
        AddLocalTextMessage(YoumeIMController.I.SenderID, text);

        text = "{\"m_Lv\":" + 102 + ",\"m_Nickname\":\"" + "testplay243" + "\"" + ",\"m_Content\":\"" + "一二三四五六七八九十一二三四五六七八九十一二三四五六七八九十一二三四五六七八九十一二三四五六七八九十一二三四五六七八九十一二三四五六七八九十一二三四五六七八九十一二三四五六七八九十" + "\"";
        AddLocalTextMessage("9002", text);

        AddLocalVoiceMessage(YoumeIMController.I.SenderID, "{\"m_Lv\":" + 22 + ",\"m_Nickname\":\"" + "testplay2" + "\"}");

        AddLocalVoiceMessage("9001", "{\"m_Lv\":" + 32 + ",\"m_Nickname\":\"" + "testplay342" + "\"}");

        AddLocalVoiceMessage(YoumeIMController.I.SenderID, "{\"m_Lv\":" + 62 + ",\"m_Nickname\":\"" + "testplay62" + "\"}");

        AddLocalVoiceMessage("9002", "{\"m_Lv\":" + 92 + ",\"m_Nickname\":\"" + "testplay27" + "\"}");

        AddLocalVoiceMessage("532", "{\"m_Lv\":" + 32 + ",\"m_Nickname\":\"" + "(UID=532)testplay244" + "\"}");

        AddLocalVoiceMessage("575", "{\"m_Lv\":" + 12 + ",\"m_Nickname\":\"" + "(UID=575)testplay232" + "\"}");

        // show up more on 3 lines

        text = "{\"m_Lv\":" + 77 + ",\"m_Nickname\":\"" + "testplay2" + "\""
            + ",\"m_Content\":\"" + "(UID=528)123456789三一二四0九環選六六12九斗四製世34567890" + "\"";
        AddLocalTextMessage("528", text);

        text = "{\"m_Lv\":" + 18 + ",\"m_Nickname\":\"" + "testplay2" + "\""
            + ",\"m_Content\":\"" + "(UID=529)123456一五三的7上釀鬥潛四靠玴世牽六8901234567890" + "\"";
        AddLocalTextMessage("529", text);

        text = "{\"m_Lv\":" + 12 + ",\"m_Nickname\":\"" + "testplay2" + "\""
            + ",\"m_Content\":\"" + "(UID=530)123456三潛六整世五谷谷○咸當圍78901234567890" + "\"";
        AddLocalTextMessage("530", text);

        // add FriendChatLog
        List<int> testIDList = new List<int>();
        testIDList.Add(365);
        testIDList.Add(366);
        testIDList.Add(367);
        testIDList.Add(370);
        testIDList.Add(371);
        testIDList.Add(332);
        testIDList.Add(440);
        testIDList.Add(488);
        testIDList.Add(402);
        testIDList.Add(504);
        testIDList.Add(505);
        testIDList.Add(516);
        testIDList.Add(517);
        testIDList.Add(518);
        testIDList.Add(519);
        testIDList.Add(520);
        testIDList.Add(521);
        testIDList.Add(522);
        testIDList.Add(523);
        testIDList.Add(524);
        testIDList.Add(525);
        testIDList.Add(526);
        testIDList.Add(528);
        testIDList.Add(529);
        testIDList.Add(530);
        testIDList.Add(558);
        testIDList.Add(564);
        testIDList.Add(701);
        testIDList.Add(575);
        testIDList.Add(567);
        testIDList.Add(568);
        testIDList.Add(569);
        testIDList.Add(572);
        testIDList.Add(547);
        testIDList.Add(660);
        foreach (int uid in testIDList)
        {
            string uidStr = uid.ToString();
            text = "{\"m_Lv\":" + 12 + ",\"m_Nickname\":\"" + "(UID=" + uidStr + ")testplay2" + "\""
                + ",\"m_Content\":\"" + "(UID=" + uidStr + ")好友測試" + "\"";
            AddLocalTextMessage(uidStr, text);
        }

        // Messages were added straight to the store without refreshing, so one full refresh and
        // scroll to the end happens here, after all of them are added.
        UpdateAllMessageSlot();

        m_JalrizoScrollView.ScrollDownToEnd();
    }

    private void AddLocalTextMessage(string sSenderID, string text)
    {
        // Builds a text message the way the IM service would and adds it to the controller's
        // store. The store then treats it like a received message.
        YIMEngine.TextMessage msg = new YIMEngine.TextMessage();
        msg.MessageType = YIMEngine.MessageBodyType.TXT;
        msg.SenderID = sSenderID;
        msg.RecvID = YoumeIMController.I.GetPublicRoomID();
        // Pre-increment keeps local IDs at 1 and above. This matters because 0 is the "not found"
        // value checked in ShowTimeSlotByPage and AddAllSlotToView.
        msg.RequestID = ++m_localRequestID;

        msg.Content = text;

        // Random.Range with ints excludes the maximum, so the timestamp is 1 to 3599 seconds after
        // now. Local messages therefore do not have increasing times.
        DateTime nowDate = DateTime.Now.AddSeconds(UnityEngine.Random.Range(1, 3600));
        int iNowDateTime = YoumeIMController.ToYoumeTimeStamp(nowDate);
        msg.CreateTime = iNowDateTime;

        YoumeIMController.I.AddMessageData(msg);
    }

    /// <summary>
    /// Voice counterpart of AddLocalTextMessage. There is no audio; the player data goes into
    /// Param, and Duration is fixed at 10.
    /// </summary>
    private void AddLocalVoiceMessage(string sSenderID, string sParam)
    {
        YIMEngine.VoiceMessage msg = new YIMEngine.VoiceMessage();
        msg.MessageType = YIMEngine.MessageBodyType.Voice;
        msg.SenderID = sSenderID;
        msg.RecvID = YoumeIMController.I.GetPublicRoomID();
        msg.RequestID = ++m_localRequestID;

        msg.Param = sParam;
        msg.Duration = 10;

        DateTime nowDate = DateTime.Now.AddSeconds(UnityEngine.Random.Range(1, 3600));
        int iNowDateTime = YoumeIMController.ToYoumeTimeStamp(nowDate);
        msg.CreateTime = iNowDateTime;

        YoumeIMController.I.AddMessageData(msg);
    }

    /// <summary>
    /// Adds one local text message and then does the same refresh as a successful real send: move
    /// the window to the end, rebuild the slots, scroll to the bottom and update the simple-mode
    /// slot.
    /// </summary>
    private void AddLocalTextMessageSlot(string sSenderID, string text)
    {
        AddLocalTextMessage(sSenderID, text);

        ViewScrollDownLast();
        RefreshAllSlot();

        m_JalrizoScrollView.ScrollDownToEnd();

        SetSimpleModeSlot();
    }

    /// <summary>
    /// Voice counterpart of AddLocalTextMessageSlot, with the same refresh sequence.
    /// </summary>
    private void AddLocalVoiceMessageSlot(string sSenderID, string sParam)
    {
        AddLocalVoiceMessage(sSenderID, sParam);

        ViewScrollDownLast();
        RefreshAllSlot();

        m_JalrizoScrollView.ScrollDownToEnd();

        SetSimpleModeSlot();
    }

    /// <summary>
    /// Measures character codes 0 to 255 one at a time by putting each into the hidden label and
    /// reading the renderer's bounds width. This fills m_CharWidthMap ahead of time.
    /// </summary>
    private void TestCharWidth()
    {
        for (int i = 0; i <= 255; ++i)
        {
            m_CalcCharWidthLabel.text = ((char)i).ToString();
            m_CharWidthMap[i] = m_CalcCharWidthRender.bounds.size.x;
            if (m_ShowLog)
            {
                Debug.Log("TestCharWidth i=" + i + ", width=" + m_CharWidthMap[i]);
            }
        }
    }    

    /// <summary>
    /// Inclusive range test on the character's code. For example, CheckCharRange('5', 0x30, 0x39)
    /// is true.
    /// </summary>
    static private bool CheckCharRange(char c, int min, int max)
    {
        if (c >= min && c <= max)
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// True only for the CJK unified ideograph range 0x4E00 to 0x9FA5. Kana, full-width punctuation
    /// and full-width Latin return false.
    /// </summary>
    private bool IsFullWidthChar(char c)
    {
        if (CheckCharRange(c, 0x4e00, 0x9fa5))
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// Returns CalcCharWidth(c). For characters in the ideograph range it also measures the
    /// reference ideograph first, which stores that width in the cache.
    /// </summary>
    public float CalcCharWidthAndFull(char c)
    {
        float v = 0;
        if (IsFullWidthChar(c))
        {
            char cTmp = "一".ToCharArray()[0];
            v = CalcCharWidth(cTmp);
        }
        v = CalcCharWidth(c);
        return v;
    }

    /// <summary>
    /// Width cache per character code. On a miss it measures by setting the hidden label to the
    /// character and reading the renderer's bounds width. The value then stays cached, so changing
    /// the label's font or scale later does not update stored widths.
    /// </summary>
    public float CalcCharWidth(char c)
    {
        float val = 0;
        if (m_CharWidthMap.TryGetValue((int)c, out val))
        {
            return val;
        }

        m_CalcCharWidthLabel.text = c.ToString();
        val = m_CalcCharWidthRender.bounds.size.x;
        m_CharWidthMap[(int)c] = val;
        return val;
    }

    // calc width of a short string
    public float CalcStringWidth(string text)
    {
        // Null or empty input returns 0. CalcLineCountByWidth then gets 0 lines and
        // CalcTextSlotIndex picks index 0.
        if (string.IsNullOrEmpty(text))
        {
            Debug.LogError("is null. text=" + text);
            return 0;
        }
        float lenRet = 0;
        float charWidth = 0;
        // Plain sum of per-character widths, with no kerning. For example, three characters 10, 12
        // and 10 wide give 32.
        foreach (char c in text)
        {
            charWidth = CalcCharWidth(c);
            lenRet += charWidth;
        }
        return lenRet;
    }

    /// <summary>
    /// Returns the longest prefix whose summed width stays within widthLimit. For example, with
    /// every character 10 wide and a limit of 25, the sum goes 10, 20, 30; it stops at 30, so two
    /// characters are returned.
    /// </summary>
    public string GetStringInsideWidth(string text, float widthLimit)
    {
        if (string.IsNullOrEmpty(text))
        {
            Debug.LogError("is null. text=" + text);
            return string.Empty;
        }
        // A zero or negative limit returns an empty string instead of a prefix.
        if (widthLimit <= 0)
        {
            Debug.LogError("widthLimit <= 0. text=" + text);
            return string.Empty;
        }

        float widthSum = 0;
        float charWidth = 0;
        int subLen = 0;
        foreach (char c in text)
        {
            // check range
            charWidth = CalcCharWidth(c);
            widthSum += charWidth;
            // Stops at the first overflowing character, so a later narrower character is never
            // added after a wider one has overflowed.
            if (widthSum > widthLimit)
            {
                break;
            }

            ++subLen;
        }

        string retStr = text.Substring(0, subLen);
        return retStr;
    }

    /// <summary>
    /// Line count is the rounded-up ratio of the total width to m_TextMsgLongWidth. For example,
    /// 500 / 460 = 1.09 gives 2 lines, and a width of 0 gives 0 lines.
    /// </summary>
    private int CalcLineCountByWidth(string text, out float lineWidth)
    {
        lineWidth = 0;
        lineWidth = CalcStringWidth(text);
        int line = Mathf.CeilToInt(lineWidth / m_TextMsgLongWidth);

        if (m_ShowLog)
        {
            Debug.Log("CalcLineCountByWidth: line=" + line + ", text=" + text);
        }
        return line;
    }

    /// <summary>
    /// Turns a message's width into an index into the text prefab lists. A single line no wider
    /// than m_TextMsgShortWidth gives 0. Otherwise the index equals the line count. With the
    /// default widths, a width of 200 gives 0, 300 gives 1 and 700 gives 2.
    /// </summary>
    private int CalcTextSlotIndex(string text)
    {
        float lineWidth = 0;
        int line = CalcLineCountByWidth(text, out lineWidth);
        int i = line;
        if (line == 1 && lineWidth <= m_TextMsgShortWidth)
        {
            i = 0;
        }

        if (m_ShowLog)
        {
            Debug.Log("CalcTextSlotIndex: line=" + i + ", text=" + text);
        }
        return i;
    }

    /// <summary>
    /// Only texts that need slot index 2 or more get line breaks. It adds up character widths and
    /// inserts a NEW_LINE each time the running width passes m_TextMsgLongWidth, then starts
    /// counting again from zero.
    /// </summary>
    public string AutoLineFeedByWidth(string text)
    {
        int line = CalcTextSlotIndex(text);
        if (line <= 1)
        {
            return text;
        }

        // 等距切文字
        string retStr = text;
        float len = 0;
        for (int i = 0; i < text.Length; ++i)
        {
            // Positions come from the original text, while each insert goes into retStr, which
            // grows by one character with every newline added.
            len += CalcCharWidth(text.ToCharArray()[i]);
            if (len > m_TextMsgLongWidth)
            {
                len = 0;
                retStr = retStr.Insert(i, NEW_LINE);
            }
        }

        return retStr;
    }

    // 計算字串要分幾行
    static private int CHAR_COUNT_FIRST_LINE = 12;
    /// <summary>
    /// Fixed character counts used by CalcLineCount and AutoLineFeed. The first line holds 12
    /// characters and each full line holds 24.
    /// </summary>
    static private int CHAR_COUNT_PER_LINE = 24;
    /// <summary>
    /// Line count by character count alone. 10 characters give 1 line; 20 characters still round to
    /// 1 but exceed 12, so they give 2; 30 characters give 2.
    /// </summary>
    public static int CalcLineCount(string text)
    {
        int charCount = text.Length;
        int ret = (int)Mathf.Ceil((float)charCount / (float)CHAR_COUNT_PER_LINE);
        if (ret == 1 && charCount > CHAR_COUNT_FIRST_LINE)
        {
            return 2;
        }
        return ret;
    }

    /// <summary>
    /// Line break inserted by the auto line-feed methods. ReplaceNewLine removes the same string
    /// before a message is sent.
    /// </summary>
    private static string NEW_LINE = "\n";
    /// <summary>
    /// Breaks text every 24 characters. A 50-character text gives 3 lines, so breaks go in at 24
    /// and then at 48, and that second position already counts the first inserted newline.
    /// </summary>
    public static string AutoLineFeed(string text)
    {
        string retStr = text;
        int lineCount = (int)Mathf.Ceil((float)text.Length / (float)CHAR_COUNT_PER_LINE);
        for (int i = 0; i < lineCount - 1; ++i)
        {
            // 等距切文字
            retStr = retStr.Insert((i + 1) * CHAR_COUNT_PER_LINE, NEW_LINE);
        }
        
        return retStr;
    }

    /// <summary>
    /// Removes every NEW_LINE so line breaks added for display, or typed by the player, are not
    /// sent.
    /// </summary>
    public static string ReplaceNewLine(string text)
    {
        string retStr = text.Replace(NEW_LINE, string.Empty);
        return retStr; 
    }

    /// <summary>
    /// Opens the full-mode chat keyboard. It requires a joined room unless local test data is on,
    /// and the typed text goes to SendText.
    /// </summary>
    private void PressMessageKeyboard()
    {
        Debug.Log("PressMessageKeyboard: ");

        if (!m_isUseLocalData && !YoumeIMController.I.IsJoinRoom)
        {
            Debug.LogError("PressMessageKeyboard: not join room");
            return;
        }

        m_CurrentKeyboard = m_ChatMessageKeyboard;
        m_CurrentKeyboard.Clear();
        m_CurrentKeyboard.Open((res, text) =>
        {
            m_CurrentKeyboard = null;

            SendText(text);
        });
    }

    /// <summary>
    /// The simple-mode send button first switches to full mode, so the message appears in the
    /// scroll view after it is sent.
    /// </summary>
    private void PressSimSendTextBtn()
    {
        PressFullModeBtn();
        PressMessageKeyboard();
    }

    /// <summary>
    /// Validates and sends a chat message. Empty text shows a prompt, and text over the limit is
    /// only logged; the length is checked before newlines are removed. In local mode the message is
    /// added as both an own and an other-sender message. Otherwise the text is filtered, wrapped
    /// with the player's level and nickname, serialized and sent. Success arrives later in
    /// OnSendMessageStatusCB.
    /// </summary>
    private void SendText(string text)
    {
        Debug.Log("SendText: ");

        // check text valid
        if (string.IsNullOrEmpty(text))
        {
            Debug.Log("SendText: text is null, skip");

            ShowMsgBoxAutoHideByKey("ChatDialog_MsgBox_Title", "ChatDialog_MsgBox_NoInputTextMsg");
            return;
        }
        if (text.Length > m_TextMsgMaxLength)
        {
            Debug.LogError("SendText: text length out of range");
            return;
        }

        // replease newline fake char
        string msgText = ReplaceNewLine(text);

        if (m_isUseLocalData)
        {
            YoumeIMController.PlayerMsgData data = new YoumeIMController.PlayerMsgData();
            data.m_Lv = YoumeIMController.GetPlayerLevel();
            data.m_Nickname = YoumeIMController.GetPlayerNickname();
            data.m_Content = msgText;
            string sData = string.Empty;
            if (!data.Serialize(out sData))
            {
                return;
            }
            AddLocalTextMessageSlot(YoumeIMController.I.SenderID, sData);

            // OtherSender
            AddLocalTextMessageSlot("9001", sData);

            JalrizoChatDialog.I.ShowMsgBoxAutoHide(
                "系統訊息",
                "已成功送出訊息"
                );

            // In local mode there is no send callback, so the daily send reward is updated here.
            GetPresentBySendMsg();
            return;
        }

        if (!YoumeIMController.I.IsJoinRoom)
        {
            Debug.LogError("SendText: not join room");
            return;
        }

        // filter words
        string filteredText = YoumeIMController.I.GetFilterText(msgText);

        // make data
        YoumeIMController.PlayerMsgData msgData = new YoumeIMController.PlayerMsgData();
        msgData.m_Lv = YoumeIMController.GetPlayerLevel();
        msgData.m_Nickname = YoumeIMController.GetPlayerNickname();
        msgData.m_Content = filteredText;
        string sMsgData = string.Empty;
        if (!msgData.Serialize(out sMsgData))
        {
            return;
        }

        // send text
        if (!YoumeIMController.I.SendTextPublicMessage(sMsgData))
        {
            Debug.LogError("SendText: SendTextPublicMessage, text=" + sMsgData);
            return;
        }   
    }

    /// <summary>
    /// On a successful send it confirms with an auto-hiding box, records the daily send, then jumps
    /// the window to the newest message and rebuilds. A failure is only logged and leaves the view
    /// as it was.
    /// </summary>
    private void OnSendMessageStatusCB(bool isSuccess, ulong iRequestID)
    {
        Debug.Log("OnSendMessageStatusCB: isSuccess=" + isSuccess
            + ", RequestID=" + iRequestID);

        if (!isSuccess)
        {
            Debug.LogError("OnSendMessageStatusCB: fail");
            return;
        }

        ShowMsgBoxAutoHideByKey("ChatDialog_MsgBox_Title", "ChatDialog_MsgBox_SendTextMsgOK");

        GetPresentBySendMsg();

        ViewScrollDownLast();
        RefreshAllSlot();

        m_JalrizoScrollView.ScrollDownToEnd();

        SetSimpleModeSlot();
    }

    /// <summary>
    /// Starts a voice message and arms the 30 s recording cap before anything else. That timer is
    /// enabled even when a later check returns early. In local mode two voice entries are added at
    /// once. Otherwise a joined room is required and no voice send may be in progress. The message
    /// box that appears stays until PressSendVoiceBtn hides it.
    /// </summary>
    private void PressRecordVoiceBtn()
    {
        Debug.Log("PressRecordVoiceBtn: ");

        m_RecVoiceTimer.Enable();

        if (m_isUseLocalData)
        {
            YoumeIMController.PlayerData data = new YoumeIMController.PlayerData();
            data.m_Lv = YoumeIMController.GetPlayerLevel();
            data.m_Nickname = YoumeIMController.GetPlayerNickname();
            string sData = string.Empty;
            if (!data.Serialize(out sData))
            {
                return;
            }
            AddLocalVoiceMessageSlot(YoumeIMController.I.SenderID, sData);

            // OtherSender
            AddLocalVoiceMessageSlot("9001", sData);

            m_JalrizoScrollView.ScrollDownToEnd();

            ShowMsgBoxAutoHide(
                "系統訊息",
                "錄製語音訊息中，\n放開錄音鈕結束錄製並送出"
                );

            GetPresentBySendMsg();
            return;
        }

        if (!YoumeIMController.I.IsJoinRoom)
        {
            Debug.LogError("PressRecordVoiceBtn: not join room");
            return;
        }
        if (YoumeIMController.I.IsSendVoice)
        {
            Debug.LogError("PressRecordVoiceBtn: already send voice");
            return;
        }

        if (!YoumeIMController.I.SendOnlyVoicePublicMsg())
        {
            Debug.LogError("PressRecordVoiceBtn: SendOnlyVoicePublicMsg");
            return;
        }

        // Uses the box without auto-hide, so the recording prompt stays up for the whole
        // recording.
        ShowMsgBoxByKey("ChatDialog_MsgBox_Title", "ChatDialog_MsgBox_RecordStart");
    }

    /// <summary>
    /// Ends recording. It stops the cap timer and hides the recording box before its checks, so
    /// both happen even when nothing is being recorded. The player's level and nickname are
    /// serialized and passed to StopAudioMessage, which finishes the message; the result comes back
    /// in OnSendAudioMessageStatusCB.
    /// </summary>
    private void PressSendVoiceBtn()
    {
        Debug.Log("PressSendVoiceBtn: ");

        m_RecVoiceTimer.Disable();

        HideMsgBox();

        if (m_isUseLocalData)
        {
            return;
        }

        if (!YoumeIMController.I.IsJoinRoom)
        {
            Debug.LogError("PressSendVoiceBtn: not join room");
            return;
        }
        if (!YoumeIMController.I.IsRecordVoice)
        {
            Debug.LogError("PressSendVoiceBtn: not recording");
            return;
        }

        YoumeIMController.PlayerData data = new YoumeIMController.PlayerData();
        data.m_Lv = YoumeIMController.GetPlayerLevel();
        data.m_Nickname = YoumeIMController.GetPlayerNickname();
        string sData = string.Empty;
        if (!data.Serialize(out sData))
        {
            return;
        }

        if (!YoumeIMController.I.StopAudioMessage(sData))
        {
            Debug.LogError("PressSendVoiceBtn: StopAudioMessage");
            return;
        }
    }

    //=========================================

    void TickLongRecBtnTimer()
    {
        // Called every frame. Once the press has been held for 0.5 s, recording starts.
        if (m_LongRecBtnTimer.TimerFinish())
        {
            // if 0.5 second pressed
            PressRecordVoiceBtn();
        }
    }

    /// <summary>
    /// Arms the long-press timer. Recording does not start until TickLongRecBtnTimer sees the timer
    /// finish.
    /// </summary>
    void MouseDown_ToggleRecordBtn()
    {
        m_LongRecBtnTimer.Enable();
    }

    /// <summary>
    /// TimerValue is read before Disable, so the value from the press decides the branch. Above
    /// zero, the release counts as too short and only a hint is shown. Otherwise the recording is
    /// stopped and sent through PressSendVoiceBtn.
    /// </summary>
    void MouseUp_ToggleRecordBtn()
    {
        float timerVal = m_LongRecBtnTimer.TimerValue;
        m_LongRecBtnTimer.Disable();

        if (timerVal > 0)
        {
            // prompt
            ShowMsgBoxAutoHideByKey("ChatDialog_MsgBox_Title", "ChatDialog_MsgBox_PromptRecordVoice");
        }
        else
        {
            PressSendVoiceBtn();
        }
    }

    /// <summary>
    /// The simple-mode record button behaves exactly like the full-mode one.
    /// </summary>
    void MouseDown_SimToggleRecordBtn()
    {
        MouseDown_ToggleRecordBtn();
    }

    void MouseUp_SimToggleRecordBtn()
    {
        MouseUp_ToggleRecordBtn();
    }

    //=========================================

    private void OnSendAudioMessageStatusCB(bool isSuccess, ulong iRequestID, string strText, string strAudioPath, int iDuration)
    {
        // Same sequence as the text send callback: confirm, update the daily send reward, move to
        // the newest message, rebuild and update the simple-mode slot. Failures are only logged.
        Debug.Log("OnSendAudioMessageStatusCB: isSuccess=" + isSuccess
            + ", RequestID=" + iRequestID
            + ", text=" + strText
            + ", path=" + strAudioPath
            + ", Duration=" + iDuration);

        if (!isSuccess)
        {
            Debug.LogError("OnSendAudioMessageStatusCB: fail");
            return;
        }

        ShowMsgBoxAutoHideByKey("ChatDialog_MsgBox_Title", "ChatDialog_MsgBox_SendVoiceMsgOK");

        GetPresentBySendMsg();

        ViewScrollDownLast();
        RefreshAllSlot();

        m_JalrizoScrollView.ScrollDownToEnd();

        SetSimpleModeSlot();
    }

    /// <summary>
    /// Resets the shared playback progress kept on JalrizoChatMessageSlot when voice playback
    /// stops.
    /// </summary>
    void OnPlayStop()
    {
        Debug.Log("OnPlayStop: ");

        JalrizoChatMessageSlot.PassedPlayTime = 0;
    }

    /// <summary>
    /// When the 30 s cap runs out, it takes the same path as releasing the record button.
    /// </summary>
    void TickRecVoiceTimer()
    {
        if (m_RecVoiceTimer.TimerFinish())
        {
            MouseUp_ToggleRecordBtn();
        }
    }

    //---------------------------------------------------

    private JalrizoChatMessageSlot GetSlotFromView(ulong iRequestID)
    {
        // Searches only the slots now in the view, by RequestID. It returns null when the message
        // is outside the window.
        foreach (JalrizoChatMessageSlot slot in m_ViewSlots)
        {
            if (slot.RequestID == iRequestID)
            {
                return slot;
            }
        }
        return null;
    }

    /// <summary>
    /// Newest visible slot, or null when the view is empty.
    /// </summary>
    private JalrizoChatMessageSlot GetLastSlot()
    {
        int count = m_ViewSlots.Count;
        if (count == 0)
        {
            return null;
        }

        JalrizoChatMessageSlot retSlot = m_ViewSlots[count - 1];
        if (retSlot == null)
        {
            Debug.LogError("GetLastSlot: slot is null");
            return null;
        }
        return retSlot;
    }

    //---------------------------------------------------

    private void InitSlotCache()
    {
        // One pool list per prefab type. The list index is the int value of ESlotPrefabType, and
        // AddSlotToCache accepts values 1 to 13.
        for (int i = 0; i < 14; ++i)
        {
            SlotList list = new SlotList();
            m_SlotCache.Add(list);
        }
    }

    /// <summary>
    /// Instantiates a slot under the scroll content, at the origin and with unit scale. Its
    /// RequestID is set to 0 so no cache lookup by message matches it until data is assigned. The
    /// running counter gives each instance a distinct name.
    /// </summary>
    private JalrizoChatMessageSlot CreateSlot(JalrizoChatMessageSlot slotPrefab)
    {
        if (slotPrefab == null)
        {
            Debug.LogError("CreateSlot: slotPrefab is null");
            return null;
        }

        GameObject o = GameObject.Instantiate(slotPrefab.gameObject);
        if (o == null)
        {
            Debug.LogError("CreateSlot: o is null");
            return null;
        }
        JalrizoChatMessageSlot slot = o.GetComponent<JalrizoChatMessageSlot>();
        if (slot == null)
        {
            Debug.LogError("CreateSlot: slot is null");
            return null;
        }
        Transform t = o.transform;
        t.parent = m_ScrollObj.transform;
        t.localPosition = Vector3.zero;
        t.localScale = Vector3.one;
        o.name = "slot" + m_DebugSlotID;

        slot.RequestID = 0;
        ++m_DebugSlotID;

        return slot;
    }

    /// <summary>
    /// Creates a new instance and puts it in the pool list for the prefab's type, marked in use. A
    /// type outside 1 to 13 logs and returns null.
    /// </summary>
    private JalrizoChatMessageSlot AddSlotToCache(JalrizoChatMessageSlot slotPrefab)
    {
        JalrizoChatMessageSlot slot = CreateSlot(slotPrefab);
        int type = (int)slotPrefab.m_PrefabType;
        if (type <= 0 || type >= 14)
        {
            Debug.LogError("out of range. i=" + type);
            return null;
        }
        SlotList list = m_SlotCache[type];
        list.AddSlot(slot);
        return slot;
    }

    /// <summary>
    /// The pool list is chosen by the slot's own m_PrefabType. It must therefore match the list the
    /// slot was added to.
    /// </summary>
    private void SetUseStateInCache(JalrizoChatMessageSlot slot, bool IsUse)
    {
        if (slot == null)
        {
            Debug.LogError("slot is null.");
            return;
        }
        int type = (int)slot.m_PrefabType;
        SlotList list = m_SlotCache[type];
        list.SetUseState(slot, IsUse);
    }

    /// <summary>
    /// Returns a free pooled slot of the requested type, or null when all of that type are in use.
    /// </summary>
    private JalrizoChatMessageSlot GetNouseSlotFromCache(ESlotPrefabType type)
    {
        int i = (int)type;
        SlotList list = m_SlotCache[i];
        JalrizoChatMessageSlot slot = list.GetNouseSlot();
        if (slot != null)
        {
            Debug.Log("GetNouseSlotFromCache: t=" + type + ", m=" + slot.RequestID);
        }
        return slot;
    }

    /// <summary>
    /// Finds any pooled slot, in use or free, whose RequestID matches. Free slots that still hold a
    /// message's ID are picked up again without reassigning their data.
    /// </summary>
    private JalrizoChatMessageSlot GetSlotFromCache(ulong iRequestID)
    {
        foreach (SlotList list in m_SlotCache)
        {
            foreach (SlotInfo info in list.m_SlotInfos)
            {
                if (info.m_Slot.RequestID == iRequestID)
                {
                    return info.m_Slot;
                }
            }
        }
        return null;
    }

    //---------------------------------------------------

    private void ViewScrollDown(int count)
    {
        // Moves the window toward newer messages. The end is clamped to the last message, and the
        // start is derived from the end. With 10 per page and 35 messages, end 19 plus 10 gives
        // end 29 and start 20.
        int msgCount = YoumeIMController.I.GetMessageCount();

        int newEnd = m_ViewEndIdx + count;
        m_ViewEndIdx = Math.Min(newEnd, msgCount - 1);

        int newStart = m_ViewEndIdx - m_ViewMsgCount + 1;
        m_ViewStartIdx = Math.Max(newStart, 0);

        Debug.Log("ViewScrollDown: c=" + count + ", s=" + m_ViewStartIdx + ", e=" + m_ViewEndIdx);
    }

    /// <summary>
    /// Moves the window toward older messages. The start is clamped to 0, and the end is derived
    /// from the start. From start 20 with a count of 10 you get start 10 and end 19. From start 5
    /// you get start 0 and end 9.
    /// </summary>
    private void ViewScrollUp(int count)
    {
        int msgCount = YoumeIMController.I.GetMessageCount();

        int newStart = m_ViewStartIdx - count;
        m_ViewStartIdx = Math.Max(newStart, 0);

        int newEnd = m_ViewStartIdx + m_ViewMsgCount - 1;
        m_ViewEndIdx = Math.Min(newEnd, msgCount - 1);

        Debug.Log("ViewScrollUp: c=" + count + ", s=" + m_ViewStartIdx + ", e=" + m_ViewEndIdx);
    }

    /// <summary>
    /// Puts the window on the newest messages. With 35 messages and 10 per page, end is 34 and
    /// start is 25. With 4 messages, start is 0 and end is 3. With none, end is -1 and
    /// AddAllSlotToView shows nothing.
    /// </summary>
    private void ViewScrollDownLast()
    {
        int msgCount = YoumeIMController.I.GetMessageCount();

        m_ViewEndIdx = msgCount - 1;

        int newStart = m_ViewEndIdx - m_ViewMsgCount + 1;
        m_ViewStartIdx = newStart <= 0 ? 0 : newStart;

        Debug.Log("ViewScrollDownLast: s=" + m_ViewStartIdx + ", e=" + m_ViewEndIdx);
    }

    /// <summary>
    /// The order matters. Slots outside the window are freed before new ones are requested, so
    /// AddAllSlotToView can reuse them. Positions are set only after the view list is final. The
    /// scroll limit is computed last because it reads those positions.
    /// </summary>
    private void RefreshAllSlot()
    {
        ShowTimeSlotByPage();

        DelOutsideSlot();

        AddAllSlotToView();

        RefreshSlotPos();

        UpdateScrollLimit();
    }

    /// <summary>
    /// Full rebuild from an empty view. It marks the dialog initialized, hides the current slots,
    /// then opens on the newest messages in both modes.
    /// </summary>
    public void ResetScrollView()
    {
        Debug.Log("ResetScrollView: ");

        m_IsInit = true;

        ClearAllSlot();

        ViewScrollDownLast();
        RefreshAllSlot();

        m_JalrizoScrollView.ScrollDownToEnd();

        SetSimpleModeSlot();
    }

    /// <summary>
    /// Rebuilds m_ViewSlots for every index in the window. An existing slot whose RequestID matches
    /// the message is reused as it is. Otherwise a slot of the right prefab type is taken from the
    /// pool or created, and filled with SetSlotData. Any lookup failure stops the loop, so the view
    /// may be cut short.
    /// </summary>
    private void AddAllSlotToView()
    {
        m_ViewSlots.Clear();
        for (int i = m_ViewStartIdx; i <= m_ViewEndIdx; ++i)
        {
            int slotIdx = i - m_ViewStartIdx;
            ulong iRequestID = YoumeIMController.I.GetMessageID(i);
            if (iRequestID == 0)
            {
                Debug.LogError("iRequestID=0");
                return;
            }
            JalrizoChatMessageSlot slot = GetSlotFromCache(iRequestID);
            if (slot == null)
            {
                slot = AddSlot(slotIdx, i);
                if (slot == null)
                {
                    Debug.LogError("slot is null.");
                    return;
                }
                slot.SetSlotData(i);
            }
            m_ViewSlots.Add(slot);
            // A reused slot may have been marked free by DelOutsideSlot earlier, so it is marked
            // in use again here.
            SetUseStateInCache(slot, true);
            slot.gameObject.SetActive(true);
        }
    }

    /// <summary>
    /// Chooses the prefab for the message at msgIdx, then reuses a free pooled slot of that type or
    /// creates a new one. slotIdx is not used here.
    /// </summary>
    private JalrizoChatMessageSlot AddSlot(int slotIdx, int msgIdx)
    {      
        JalrizoChatMessageSlot slotPrefab = DecideSlotPrefab(msgIdx);
        if (slotPrefab == null)
        {
            Debug.LogError("AddSlot: slotPrefab is null.");
            return null;
        }
        JalrizoChatMessageSlot slot = GetNouseSlotFromCache(slotPrefab.m_PrefabType);
        if (slot == null)
        {
            slot = AddSlotToCache(slotPrefab);
        }
        if (slot == null)
        {
            Debug.LogError("AddSlot: slot is null.");
            return null;
        }

        return slot;
    }

    /// <summary>
    /// Picks the prefab from the message type and sender. Text from the player uses
    /// m_SlotPrefab_MyTexts with types 1 plus the index; text from others uses
    /// m_SlotPrefab_OtherTexts with types 7 plus the index. The index comes from CalcTextSlotIndex
    /// on the deserialized content. Voice uses the voice prefabs. Custom messages and unknown
    /// types, or content that fails to deserialize, return null.
    /// </summary>
    private JalrizoChatMessageSlot DecideSlotPrefab(int msgIdx)
    {
        YIMEngine.MessageInfoBase info = null;
        if (!YoumeIMController.I.GetMessageDataByIdx(msgIdx, out info))
        {
            Debug.LogError("DecideSlotPrefab: not found");
            return null;
        }

        GameObject slotPrefab = null;
        ESlotPrefabType EType = ESlotPrefabType.ESPT_Undefine;
        switch (info.MessageType)
        {
            case YIMEngine.MessageBodyType.TXT:
                {
                    int slotIdx = 0;

                    YIMEngine.TextMessage msg = (YIMEngine.TextMessage)info;
                    string text = msg.Content;
                    YoumeIMController.PlayerMsgData data = new YoumeIMController.PlayerMsgData();
                    if (!data.Deserialize(text))
                    {
                        return null;
                    }
                    if (YoumeIMController.I.IsMyMessage(info.SenderID))
                    {
                        slotIdx = CalcTextSlotIndex(data.m_Content);
                        // Sizes beyond the list use its largest prefab. With three prefabs and a
                        // 1200-wide text, ceil(1200 / 460) gives 3, which becomes index 2 and type
                        // 3.
                        if (slotIdx < 0 || slotIdx >= m_SlotPrefab_MyTexts.Count)
                        {
                            slotIdx = m_SlotPrefab_MyTexts.Count - 1;
                        }
                        slotPrefab = m_SlotPrefab_MyTexts[slotIdx];
                        EType = (ESlotPrefabType)(1 + slotIdx);
                    }
                    else
                    {
                        slotIdx = CalcTextSlotIndex(data.m_Content);
                        if (slotIdx < 0 || slotIdx >= m_SlotPrefab_OtherTexts.Count)
                        {
                            slotIdx = m_SlotPrefab_OtherTexts.Count - 1;
                        }
                        slotPrefab = m_SlotPrefab_OtherTexts[slotIdx];
                        EType = (ESlotPrefabType)(7 + slotIdx);
                    }
                    Debug.Log("DecideSlotPrefab: text, i=" + slotIdx);
                }
                break;
            case YIMEngine.MessageBodyType.CustomMesssage:
                break;
            case YIMEngine.MessageBodyType.Voice:
                {
                    if (YoumeIMController.I.IsMyMessage(info.SenderID))
                    {
                        slotPrefab = m_SlotPrefab_MyVoice;
                        EType = ESlotPrefabType.ESPT_MyVoice;
                    }
                    else
                    {
                        slotPrefab = m_SlotPrefab_OtherVoice;
                        EType = ESlotPrefabType.ESPT_OtherVoice;
                    }
                }
                break;
            default:
                Debug.LogError("DecideSlotPrefab: voice, t=" + info.MessageType);
                break;
        }

        JalrizoChatMessageSlot slot = null;
        if (slotPrefab != null)
        {
            slot = slotPrefab.GetComponent<JalrizoChatMessageSlot>();
            if (slot == null)
            {
                Debug.LogError("slot is null");
                return null;
            }
            // The chosen type is written onto the prefab's component. AddSlot and AddSlotToCache
            // read it from there to choose the pool list.
            slot.m_PrefabType = EType;
        }
        return slot;
    }

    /// <summary>
    /// Walks the list backwards so removing an entry does not skip the next one. Slots whose
    /// message index fell outside the window are hidden and returned to the pool.
    /// </summary>
    private void DelOutsideSlot()
    {
        int slotCount = m_ViewSlots.Count;
        for (int i = slotCount - 1; i >= 0; --i)
        {
            JalrizoChatMessageSlot slot = m_ViewSlots[i];
            if (slot.m_MsgIdx < m_ViewStartIdx || slot.m_MsgIdx > m_ViewEndIdx)
            {
                slot.gameObject.SetActive(false);
                m_ViewSlots.Remove(slot);
                SetUseStateInCache(slot, false);
            }
        }
    }

    /// <summary>
    /// Y of the first visible slot, or 0 for an empty view.
    /// </summary>
    private float GetSlotMarginTop()
    {
        int slotCount = m_ViewSlots.Count;
        if (slotCount <= 0)
        {
            return 0;
        }

        Transform t = m_ViewSlots[0].transform;
        return t.localPosition.y;
    }

    /// <summary>
    /// Bottom edge of the last visible slot: its y minus its height. An empty view gives 0.
    /// </summary>
    private float GetSlotMarginBtm()
    {
        int slotCount = m_ViewSlots.Count;
        if (slotCount <= 0)
        {
            return 0;
        }

        Transform t = m_ViewSlots[slotCount - 1].transform;
        JalrizoChatMessageSlot slot = t.GetComponent<JalrizoChatMessageSlot>();
        if (slot == null)
        {
            Debug.LogError("GetSlotMarginBtm: slot is null");
            return 0;
        }
        return t.localPosition.y - slot.m_SlotSize.y;
    }

    /// <summary>
    /// The scroll range is the height from the first slot's top to the last slot's bottom. For a
    /// first slot at -40 and a last slot at -140 with height 60, that is |-200 - (-40)| = 160.
    /// </summary>
    private void UpdateScrollLimit()
    {
        float margin1 = GetSlotMarginTop();
        float margin2 = GetSlotMarginBtm();
        float width = Mathf.Abs(margin2 - margin1);
        m_JalrizoScrollView.SetLimit(width);
    }

    /// <summary>
    /// Stacks the layout down from y = 0. The scroll-down prompt goes above the origin at its own
    /// height, the time header sits at 0, and each view slot is placed below the one before it. The
    /// scroll-up prompt goes last. With a 40-high header and slots 100 and 60 high, slots sit at
    /// -40 and -140 and the prompt at -200.
    /// </summary>
    private void RefreshSlotPos()
    {
        float startY = m_PromptSlot_ScrollDown.m_SlotSize.y;

        CommonFunction.SetPositionY(m_PromptSlot_ScrollDown.gameObject, startY);
        startY = 0;
        CommonFunction.SetPositionY(m_TimeSlot.gameObject, startY);
        startY -= m_TimeSlot.m_SlotSize.y;

        foreach (JalrizoChatMessageSlot slot in m_ViewSlots)
        {
            CommonFunction.SetPositionY(slot.gameObject, startY);
            startY -= slot.m_SlotSize.y;
        }

        CommonFunction.SetPositionY(m_PromptSlot_ScrollUp.gameObject, startY);
        startY -= m_PromptSlot_ScrollUp.m_SlotSize.y;
    }

    /// <summary>
    /// Dragging past this end pages toward older messages by one full window, with a short loading
    /// notice.
    /// </summary>
    private void OnScrollDownOverCB()
    {
        Debug.Log("OnScrollDownOverCB: ");

        ShowMsgBoxAutoHideByKey("ChatDialog_MsgBox_Title", "ChatDialog_MsgBox_LoadMsg");

        ViewScrollUp(m_ViewMsgCount);
        RefreshAllSlot();
    }

    /// <summary>
    /// Dragging past the other end pages toward newer messages by one full window.
    /// </summary>
    private void OnScrollUpOverCB()
    {
        Debug.Log("OnScrollUpOverCB: ");

        ShowMsgBoxAutoHideByKey("ChatDialog_MsgBox_Title", "ChatDialog_MsgBox_LoadMsg");
        
        ViewScrollDown(m_ViewMsgCount);
        RefreshAllSlot();
    }

    /// <summary>
    /// Every incoming message jumps the view to the newest one and closes any message box,
    /// including a recording prompt.
    /// </summary>
    private void OnRecvMessageCB()
    {
        Debug.Log("OnRecvMessageCB: ");

        ViewScrollDownLast();
        RefreshAllSlot();

        m_JalrizoScrollView.ScrollDownToEnd();

        SetSimpleModeSlot();

        JalrizoChatDialog.I.HideMsgBox();
    }

    /// <summary>
    /// Clears the message store in the controller only. The slots keep their state until the next
    /// reset or refresh.
    /// </summary>
    private void ClearAllMessage()
    {
        YoumeIMController.I.ClearMessageData();
    }

    /// <summary>
    /// Hides the visible slots and empties the window to start 0 and end -1. It also hides the
    /// simple-mode slot, which SetSimpleModeSlot shows again when there are messages.
    /// </summary>
    private void ClearAllSlot()
    {
        foreach (JalrizoChatMessageSlot slot in m_ViewSlots)
        {
            slot.gameObject.SetActive(false);
        }
        m_ViewSlots.Clear();

        m_ViewStartIdx = 0;
        m_ViewEndIdx = -1;

        m_SimpleModeMsgSlot.gameObject.SetActive(false);
    }

    /// <summary>
    /// Same refresh sequence used after sending: newest window, rebuild, scroll to the end and
    /// update the simple-mode slot.
    /// </summary>
    private void UpdateAllMessageSlot()
    {
        ViewScrollDownLast();
        RefreshAllSlot();

        m_JalrizoScrollView.ScrollDownToEnd();

        SetSimpleModeSlot();
    }

    /// <summary>
    /// The simple-mode slot always shows the last message in the store and is hidden when the store
    /// is empty.
    /// </summary>
    private void SetSimpleModeSlot()
    {
        int count = YoumeIMController.I.GetMessageCount();
        if (count == 0)
        {
            m_SimpleModeMsgSlot.gameObject.SetActive(false);
            return;
        }

        m_SimpleModeMsgSlot.SetSlotData(count - 1);
        m_SimpleModeMsgSlot.gameObject.SetActive(true);
    }

    /// <summary>
    /// Returns the current window bounds as text, for example "view start=25, end=34".
    /// </summary>
    public string GetDebugLog()
    {
        string eze = string.Empty;
        eze += "view start=" + m_ViewStartIdx;
        eze += ", end=" + m_ViewEndIdx;
        return eze;
    }

    // Message Box
    public void ShowMsgBoxByKey(string titleKey, string contentKey)
    {
        // Looks up both strings by key and shows a box without an OK button or blocker, which
        // stays up until HideMsgBox is called.
        Debug.Log("ShowMsgBoxByKey: t=" + titleKey
            + ", c=" + contentKey);

        string title = GameString.GetString(titleKey);
        string content = GameString.GetString(contentKey);
        ShowMsgBox(title, content);
    }

    /// <summary>
    /// Shows a box with no blocker and no OK button. It does not start the auto-hide timer.
    /// </summary>
    public void ShowMsgBox(string title, string content)
    {
        Debug.Log("ShowMsgBox: t=" + title
            + ", c=" + content);

        m_MessageBoxTitleLabel.text = title;
        m_MessageBoxContentLabel.text = content;
        m_MessageBoxBlockBoard.gameObject.SetActive(false);
        m_MessageBoxOkBtn.gameObject.SetActive(false);
        m_MessageBox.SetActive(true);
    }

    /// <summary>
    /// Set by ShowMsgBoxAutoHide and cleared by HideMsgBox, so any hide stops a pending auto-hide.
    /// </summary>
    private bool m_IsAutoHideMsgBox = false;
    private float m_HideMsgBoxTimer = 0;
    private const float HIDE_MSGBOX_DURATION = 1.0f; 
    /// <summary>
    /// Called every frame. While auto-hide is armed, it passes the countdown to
    /// CommonFunction.TimerFinish and hides the box once that reports the time is up.
    /// </summary>
    private void UpdateMsgBoxAutoHide()
    {
        if (m_IsAutoHideMsgBox
            && CommonFunction.TimerFinish(ref m_HideMsgBoxTimer, HIDE_MSGBOX_DURATION))
        {
            HideMsgBox();
        }
    }

    public void ShowMsgBoxAutoHideByKey(string titleKey, string contentKey)
    {
        Debug.Log("ShowMsgBoxAutoHideByKey: t=" + titleKey
            + ", c=" + contentKey);

        string title = GameString.GetString(titleKey);
        string content = GameString.GetString(contentKey);
        ShowMsgBoxAutoHide(title, content);
    }

    /// <summary>
    /// Shows a short notice. It starts the countdown at HIDE_MSGBOX_DURATION and arms auto-hide, so
    /// the box closes by itself after about one second.
    /// </summary>
    public void ShowMsgBoxAutoHide(string title, string content)
    {
        Debug.Log("ShowMsgBoxAutoHide: t=" + title
            + ", c=" + content);

        m_MessageBoxTitleLabel.text = title;
        m_MessageBoxContentLabel.text = content;
        m_MessageBox.SetActive(true);
        m_MessageBoxBlockBoard.gameObject.SetActive(false);
        m_MessageBoxOkBtn.gameObject.SetActive(false);

        m_HideMsgBoxTimer = HIDE_MSGBOX_DURATION;
        m_IsAutoHideMsgBox = true;
    }

    public void ShowMsgBoxBlockedByKey(string titleKey, string contentKey)
    {
        Debug.Log("ShowMsgBoxBlockedByKey: t=" + titleKey
            + ", c=" + contentKey);

        string title = GameString.GetString(titleKey);
        string content = GameString.GetString(contentKey);
        ShowMsgBoxBlocked(title, content);
    }

    /// <summary>
    /// Shows a box with the blocking collider and the OK button, so it stays until the player
    /// presses OK. The OK press reaches HideMsgBox through PressMsgBoxOkBtn.
    /// </summary>
    public void ShowMsgBoxBlocked(string title, string content)
    {
        Debug.Log("ShowMsgBoxBlocked: t=" + title
            + ", c=" + content);

        m_MessageBoxTitleLabel.text = title;
        m_MessageBoxContentLabel.text = content;
        m_MessageBoxBlockBoard.gameObject.SetActive(true);
        m_MessageBoxOkBtn.gameObject.SetActive(true);
        m_MessageBox.SetActive(true);
    }

    /// <summary>
    /// Closes any box and cancels a pending auto-hide.
    /// </summary>
    public void HideMsgBox()
    {
        m_MessageBox.SetActive(false);
        m_IsAutoHideMsgBox = false;
    }

    private void PressMsgBoxOkBtn()
    {
        Debug.Log("PressMsgBoxOkBtn: ");

        HideMsgBox();
    }

    /// <summary>
    /// Pays the daily reward only when a message was sent today and the reward has not been claimed
    /// today. The claim is recorded before the money is added. In any other case the press does
    /// nothing.
    /// </summary>
    private void PressPresentButton()
    {
        Debug.Log("PressPresentButton: ");

        if (IsSendedMsgToday())
        {
            bool isAccepted = IsAcceptedPresentToday();
            if (!isAccepted)
            {
                SetAcceptedPresentToday();
                AddMoney(SEND_DAILY_MSG_BONUS_COIN);
                UpdateDailyMsgPresentUI(true, true); 
            }
            return;
        }
    }

    /// <summary>
    /// Recomputes both daily flags from PlayerPrefs and redraws the prompt and button.
    /// </summary>
    private void UpdatePresentStatus()
    {
        Debug.Log("UpdatePresentStatus: ");

        bool isSended = IsSendedMsgToday();
        bool isAccepted = IsAcceptedPresentToday();
        UpdateDailyMsgPresentUI(isSended, isAccepted);
    }

    /// <summary>
    /// The first send of the day stores today's day of year and shows the claim button. Later sends
    /// that day only redraw the UI with the current claimed state.
    /// </summary>
    private void GetPresentBySendMsg()
    {
        Debug.Log("GetPresentBySendMsg: ");

        if (IsSendedMsgToday())
        {
            bool isAccepted = IsAcceptedPresentToday();
            UpdateDailyMsgPresentUI(true, isAccepted);
            return;
        }

        SetSendedMsgToday();

        UpdateDailyMsgPresentUI(true, false);
    }

    /// <summary>
    /// A missing key reads as 0. DayOfYear is always 1 to 366, so a first run counts as not sent.
    /// </summary>
    private bool IsSendedMsgToday()
    {
        int iLastPressToday = 0;
        if (PlayerPrefs.HasKey(LAST_SEND_MSG_DATE))
        {
            iLastPressToday = PlayerPrefs.GetInt(LAST_SEND_MSG_DATE);
        }
        DateTime todayDate = DateTime.Today;
        int iToday = todayDate.DayOfYear;
        if (iLastPressToday == iToday)
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// Stores only the day of year.
    /// </summary>
    private void SetSendedMsgToday()
    {
        DateTime todayDate = DateTime.Today;
        int iToday = todayDate.DayOfYear;
        PlayerPrefs.SetInt(LAST_SEND_MSG_DATE, iToday);
    }

    /// <summary>
    /// Same comparison as IsSendedMsgToday, using the claim key.
    /// </summary>
    private bool IsAcceptedPresentToday()
    {
        int iLastPressToday = 0;
        if (PlayerPrefs.HasKey(LAST_ACCEPT_MSG_PRESENT_DATE))
        {
            iLastPressToday = PlayerPrefs.GetInt(LAST_ACCEPT_MSG_PRESENT_DATE);
        }
        DateTime todayDate = DateTime.Today;
        int iToday = todayDate.DayOfYear;
        if (iLastPressToday == iToday)
        {
            return true;
        }
        return false;
    }

    private void SetAcceptedPresentToday()
    {
        DateTime todayDate = DateTime.Today;
        int iToday = todayDate.DayOfYear;
        PlayerPrefs.SetInt(LAST_ACCEPT_MSG_PRESENT_DATE, iToday);
    }

    /// <summary>
    /// The prompt shows "(1/1)" once a message was sent today and "(0/1)" before that. The claim
    /// button is hidden first and shown only when a message was sent and the reward is not yet
    /// claimed.
    /// </summary>
    private void UpdateDailyMsgPresentUI(bool isSended, bool isAccepted)
    {
        m_PresentBtn.gameObject.SetActive(false);

        // current btn
        string retStr = string.Empty;
        if (isSended)
        {
            retStr = "1";
            if (!isAccepted)
            {
                m_PresentBtn.gameObject.SetActive(true);
            }
        }
        else
        {
            retStr = "0";
        }

        // prompt
        string prompt = string.Empty;
        prompt = GameString.GetString("ChatDialog_MsgPresent_Prompt");
        prompt = prompt + "(" + retStr + "/1)";
        m_PresentPromptLabel.text = prompt;
    }

    /// <summary>
    /// Credits the reward amount through PlayerController, logs the money action to the server, and
    /// opens a text dialog about the reward.
    /// </summary>
    private void AddMoney(int count)
    {
        Debug.Log("AddMoney: c=" + count);
        PlayerController.AddMoney(count, false, "ChatPresent");
        PlayerController.AddDummyMoney(count, true);
        WebRequest.sInstance.sendGetMoneyActionLog(count, "ChatPresent", "none");

        string desc = GameString.GetString("ChatDialog_MsgBox_ReceiveMsgPresent");
        UIController.OpenCommonTextDialog(desc, null);
    }
}
