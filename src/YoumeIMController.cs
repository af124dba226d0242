/*
 * Runs the in-game chat as a Unity component that moves through a fixed setup chain once per
 * frame, then handles chat SDK callbacks. Update checks the scene, the friend island and the
 * player level first. It then advances four ProcessState steps in order: SDK init, own island name
 * request, friend list request and SDK login. Each step returns false until it reaches Success, so
 * later steps wait. Login callbacks join the public room and query its history. Received and
 * self-sent messages are stored in a map keyed by request ID, with a parallel list that keeps
 * arrival order. Send calls park their text or voice param in temp fields, and the matching status
 * callback reads them back to build the local copy.
 */
using System;
using System.Collections.Generic;
using System.Text;
using UnityEngine;
using YIMEngine;

/// <summary>
/// Implements the SDK listener interfaces so that InitSDK can register this one instance for every
/// login, room, message, download, contact and playback callback.
/// </summary>
public class YoumeIMController : MonoBehaviour, YIMPlayListener, ChatRoomListen, ContactListen, DownloadListen, LoginListen, MessageListen
{
    #region sub class
    public enum EChannelType
    {
        ECT_Public      = 1,
    }

    /// <summary>
    /// Round-trips player info through JSON. Deserialize parses into a temporary object and copies
    /// fields only on success, so a parse failure leaves the current fields untouched.
    /// </summary>
    public class PlayerData
    {
        public int m_Lv;
        public string m_Nickname;

        /// <summary>
        /// Copies field by field, so any new serialized field must also be added here or
        /// Deserialize will drop it.
        /// </summary>
        private void CopyData(PlayerData other)
        {
            m_Lv = other.m_Lv;
            m_Nickname = other.m_Nickname;
        }

        #region JSON
        /// <summary>
        /// Returns false and leaves jsonText empty when the serializer throws.
        /// </summary>
        public bool Serialize(out string jsonText)
        {
            jsonText = string.Empty;
            try
            {
                jsonText = Drarivan.JSONSerializer.Serialize(this);
            }
            catch (Exception ex)
            {
                Debug.LogError("Serialize: Serialize, e=" + ex.Message);
                return false;
            }
            return true;
        }

        public bool Deserialize(string jsonText)
        {
            Debug.Log("Deserialize: json=" + jsonText);
            PlayerData temp = null;
            try
            {
                temp = Drarivan.JSONSerializer.Deserialize<PlayerData>(jsonText);
            }
            catch (Exception ex)
            {
                Debug.LogError("Deserialize: Deserialize, e=" + ex.Message);
                return false;
            }
            CopyData(temp);
            return true;
        }
        #endregion
    }

    /// <summary>
    /// Same JSON round-trip as PlayerData, with the message content added.
    /// </summary>
    public class PlayerMsgData
    {
        public int m_Lv;
        public string m_Nickname;
        public string m_Content;

        /// <summary>
        /// Must list every field, for the same reason as PlayerData.CopyData.
        /// </summary>
        private void CopyData(PlayerMsgData other)
        {
            m_Lv = other.m_Lv;
            m_Nickname = other.m_Nickname;
            m_Content = other.m_Content;
        }

        #region JSON
        public bool Serialize(out string jsonText)
        {
            jsonText = string.Empty;
            try
            {
                jsonText = Drarivan.JSONSerializer.Serialize(this);
            }
            catch (Exception ex)
            {
                Debug.LogError("Serialize: Serialize, e=" + ex.Message);
                return false;
            }
            return true;
        }

        public bool Deserialize(string jsonText)
        {
            Debug.Log("Deserialize: json=" + jsonText);
            PlayerMsgData temp = null;
            try
            {
                temp = Drarivan.JSONSerializer.Deserialize<PlayerMsgData>(jsonText);
            }
            catch (Exception ex)
            {
                Debug.LogError("Deserialize: Deserialize, e=" + ex.Message);
                return false;
            }
            CopyData(temp);
            return true;
        }
        #endregion
    }

    public class MessageData
    {
        public ulong id;
        public string textContent;
        public string filePath;
        public string reciver;
        public int status;
        public ChatType chatType;
    }
    #endregion

    /// <summary>
    /// Minimum player level for chat. At level 10 HandleDrarivanYoumeSDK calls DisableSDK each
    /// frame; from level 11 the setup chain may run.
    /// </summary>
    public const int ENALBE_CHAT_FUNCTION_PLAYER_LEVEL = 11;

    #region singleton
    private static YoumeIMController m_Instance = null;
    public static YoumeIMController I 
    { 
        get
        {
            if (m_Instance == null)
            {
                GameObject gameObj = GameObject.Find("YoumeIMController");
                if (gameObj == null)
                    return null;
                m_Instance = gameObj.GetComponent<YoumeIMController>();
            }
            return m_Instance;
        }
    }
    #endregion

    #region flag
    // field status
    private bool m_isEnalbe = false;
    /// <summary>
    /// Holds the player's user ID as a string. HandleLogin sets it just before LoginSDK,
    /// IsMyMessage compares against it, and locally built sent messages use it as SenderID.
    /// </summary>
    private string m_SenderID;

    private ProcessState m_InitState;  // 初始化状态

    // unInit status
    private bool m_isUnInit = false;

    // Drarivan log-in status
    private ProcessState m_DrarivanLoginState;

    // request island name status
    private ProcessState m_GetIslandNameState;
    /// <summary>
    /// Static and filled only by GetMyIslandSuccess, so it stays empty until the island name
    /// request succeeds.
    /// </summary>
    private static string m_PlayerNickname = string.Empty;

    // request friend info status
    private ProcessState m_GetFriendInfoState;
    /// <summary>
    /// Keyed by friend userId. UpdateAllFriendInfo replaces the whole map, while AddFriendDetail
    /// adds single entries.
    /// </summary>
    private Dictionary<int, FriendListDetailModel> m_FriendMap = new Dictionary<int, FriendListDetailModel>();

    private ProcessState m_LoginState;
    private bool m_isJoinRoom   = false;

    /// <summary>
    /// Must parse as an int for the send and history helpers that use int.TryParse. JoinPublicRoom
    /// and QueryPublicHistoryMessageFromServer pass it on without that check.
    /// </summary>
    private string m_publicRoomID = "1";

    // voice recorder status
    private bool m_isRecordVoice = false;
    private bool m_isSendVoice = false;

    // voice player status
    private bool m_isPlayVoice = false;
    /// <summary>
    /// 0 means nothing is playing. OnPlayStop and StopPlayVoice reset it to 0.
    /// </summary>
    private ulong m_PlayVoiceRequestID = 0;

    // message info
    private static int s_localLv = 0;
    /// <summary>
    /// Empty means not yet generated; GetLocalNickname fills it on first use.
    /// </summary>
    private static string s_localNickname = string.Empty;
    /// <summary>
    /// Text of the last accepted text send. OnSendMessageStatus reads it into the stored message
    /// and then clears it.
    /// </summary>
    private string m_tempSendText;
    /// <summary>
    /// Param given to StopAudioMessage. OnSendAudioMessageStatus copies it into the recorded
    /// VoiceMessage.
    /// </summary>
    private string m_tempSendVoiceParam;

    /// <summary>
    /// Must stay the same length as m_MessageReqIDs. AddMessageData adds to both, and
    /// ClearMessageData clears both.
    /// </summary>
    private Dictionary<ulong, MessageInfoBase> m_MessageMap = new Dictionary<ulong, MessageInfoBase>();
    /// <summary>
    /// Request IDs in arrival order. Index lookups go through this list and then into m_MessageMap.
    /// </summary>
    private List<ulong> m_MessageReqIDs = new List<ulong>();
    /// <summary>
    /// Local audio file path for each voice message this player sent, keyed by request ID.
    /// </summary>
    private Dictionary<ulong, string> m_MyVoiceWaveMap = new Dictionary<ulong, string>();
    #endregion

    #region Register event
    public OnSendMessageStatusCB m_SendTextMessageCB;
    public OnSendAudioMessageStatusCB m_SendAudioMsgCB;
    public OnRecvMessageCB m_RecvMsgCB;
    public OnPlayStopCB m_PlayStopCB;
    #endregion

    #region const value
    public int m_TextMessageMaxChar = 100;
    #endregion

    #region get Property
    /// <summary>
    /// Setting false makes the next Update log out of the SDK, clear messages and hide the dialog.
    /// </summary>
    public bool IsEnalbe { get { return m_isEnalbe; } set { m_isEnalbe = value; } }
    public string SenderID { get { return m_SenderID; } set { m_SenderID = value; } }

    public ProcessState InitState { get { return m_InitState; } }

    public bool isUnInit { get { return m_isUnInit; } }

    /// <summary>
    /// The setter logs every change. HandleLogin will not log into the SDK until this is Success.
    /// </summary>
    public ProcessState DrarivanLoginState
    {
        get { return m_DrarivanLoginState; }
        set
        {
            m_DrarivanLoginState = value;
            Debug.Log("DrarivanLoginState=" + m_DrarivanLoginState);
        }
    }

    #region Friend Island Name API
    /// <summary>
    /// Clears the map before refilling it, so friends missing from result are dropped. If two
    /// entries share a userId, the later one wins.
    /// </summary>
    private void UpdateAllFriendInfo(FriendFollowListModel result)
    {
        Debug.Log("UpdateAllFriendInfo: ");
        m_FriendMap.Clear();
        foreach (var node in result.friends)
        {
            int uid = node.friendDetail.userId;
            m_FriendMap[uid] = node.friendDetail;
            Debug.Log("UpdateAllFriendInfo: uid=" + uid);
        }
    }

    public bool ExistFriendByUID(int playerUID)
    {
        if (m_FriendMap.ContainsKey(playerUID))
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// Returns the friend's detail name as the island name. Returns false and an empty string for
    /// unknown IDs.
    /// </summary>
    public bool GetFriendIslandName(int playerUID, out string islandName)
    {
        islandName = string.Empty;
        FriendListDetailModel detail;
        if (m_FriendMap.TryGetValue(playerUID, out detail))
        {
            islandName = detail.name;
            return true;
        }
        return false;
    }

    public bool GetFriendDetail(int playerUID, out FriendListDetailModel detail)
    {
        detail = null;
        FriendListDetailModel friendDetail;
        if (m_FriendMap.TryGetValue(playerUID, out friendDetail))
        {
            detail = friendDetail;
            return true;
        }
        return false;
    }

    // is success?
    public bool AddFriendDetail(FriendListDetailModel detail)
    {
        // Rejects a userId already present and keeps the old entry, unlike UpdateAllFriendInfo,
        // which overwrites.
        int uid = detail.userId;
        if (m_FriendMap.ContainsKey(uid))
        {
            Debug.LogError("AddFriendDetail: duplicate, id=" + uid);
            return false;
        }
        m_FriendMap[uid] = detail;
        return true;
    }
    #endregion

    public ProcessState LoginState { get { return m_LoginState; } }
    public bool IsJoinRoom { get { return m_isJoinRoom; } }

    public string PublicRoomID { get { return m_publicRoomID; } set { m_publicRoomID = value; } }

    public bool IsRecordVoice { get { return m_isRecordVoice; } }
    public bool IsSendVoice { get { return m_isSendVoice; } }

    public bool IsPlayVoice { get { return m_isPlayVoice; } }
    public ulong PlayVoiceRequestID { get { return m_PlayVoiceRequestID; } }
    #endregion

    #region debug for check current flag
    public void DebugShowFlag()
    {
        string strText = string.Empty;
        strText = strText + "InitState=" + InitState;
        strText = strText + ", m_GetIslandNameState=" + m_GetIslandNameState;
        strText = strText + ", m_GetFriendInfoState=" + m_GetFriendInfoState;
        strText = strText + ", DrarivanLoginState=" + DrarivanLoginState;
        strText = strText + ", LoginState=" + LoginState;
        strText = strText + ", IsJoinRoom=" + IsJoinRoom;
        Debug.Log("DebugShowFlag: " + strText);
    }

    private void DebugMenuLog()
    {
    }
    #endregion

    #region Message Operation
    // should call before call SDK server-time-api ex:JoinChannel, SendTextMessage, ...
    public void ClearMessageData()
    {
        // Clears all three stores together so the map/list length check in GetMessageCount keeps
        // holding.
        Debug.Log("ClearMessageData: ");
        m_MessageMap.Clear();
        m_MessageReqIDs.Clear();
        m_MyVoiceWaveMap.Clear();
    }

    /// <summary>
    /// A length mismatch between list and map is reported as 0, which makes GetMessageDataByIdx
    /// treat the store as empty.
    /// </summary>
    public int GetMessageCount()
    {
        if (m_MessageReqIDs.Count != m_MessageMap.Count)
        {
            Debug.LogError("GetLastMessageData: count error, list=" + m_MessageReqIDs.Count + ", map=" + m_MessageMap.Count);
            return 0;
        }
        return m_MessageReqIDs.Count;
    }

    /// <summary>
    /// A request ID already in either the map or the list is ignored. Both checks run before either
    /// add, so the two collections always grow together.
    /// </summary>
    public void AddMessageData(MessageInfoBase message)
    {
        ulong reqID = message.RequestID;
        if (m_MessageMap.ContainsKey(message.RequestID))
        {
            Debug.LogError("AddMessageData: m_MessageMap duplicated, id=" + reqID);
            return;
        }
        if (m_MessageReqIDs.Contains(message.RequestID))
        {
            Debug.LogError("AddMessageData: m_MessageReqIDs duplicated, id=" + reqID);
            return;
        }

        m_MessageMap.Add(reqID, message);
        m_MessageReqIDs.Add(reqID);
        Debug.Log("AddMessageData: id=" + reqID);
    }

    /// <summary>
    /// Returns 0 when the index is invalid, which matches the no-voice-playing value of
    /// m_PlayVoiceRequestID.
    /// </summary>
    public ulong GetMessageID(int index)
    {
        MessageInfoBase message = null;
        if (!I.GetMessageDataByIdx(index, out message))
        {
            Debug.LogError("GetMessageID: not found");
            return 0;
        }
        return message.RequestID;
    }

    /// <summary>
    /// Index follows arrival order. For example, with 3 stored messages, indexes 0 to 2 succeed,
    /// and -1 or 3 log out of range and return false.
    /// </summary>
    public bool GetMessageDataByIdx(int index, out MessageInfoBase message)
    {
        message = null;
        int count = GetMessageCount();
        if (count <= 0)
        {
            Debug.LogError("GetMessageDataByIdx: empty");
            return false;
        }
        if ((index < 0) || (index >= count))
        {
            Debug.LogError("out of range. i=" + index);
            return false;
        }

        ulong reqID = m_MessageReqIDs[index];
        if (!GetMessageData(reqID, out message))
            return false;

        return true;
    }

    public bool GetMessageData(ulong iRequestID, out MessageInfoBase message)
    {
        message = null;
        ulong reqID = iRequestID;
        if (!m_MessageMap.TryGetValue(reqID, out message))
        {
            Debug.LogError("GetMessageData: m_MessageMap not fount, id=" + reqID);
            return false;
        }

        return true;
    }

    /// <summary>
    /// Decodes the custom message's byte payload as UTF-8.
    /// </summary>
    public static string GetCustomMsgText(CustomMessage customMsg)
    {
        byte[] content = customMsg.Content;
        string msgText = Encoding.UTF8.GetString(content);
        return msgText;
    }

    /// <summary>
    /// Plain string equality. Before HandleLogin sets m_SenderID it is null, so only a null sSendID
    /// matches.
    /// </summary>
    public bool IsMyMessage(string sSendID)
    {
        if (sSendID == m_SenderID)
            return true;
        return false;
    }

    /// <summary>
    /// Casts the double from CommonFunction.ToTimeStamp to int, dropping any fraction; for example,
    /// 1.9 becomes 1.
    /// </summary>
    public static int ToYoumeTimeStamp(DateTime origin)
    {
        double ms = CommonFunction.ToTimeStamp(origin);
        int stamp = (int)ms;
        return stamp;
    }

    /// <summary>
    /// Uses local time from DateTime.Now. This is the CreateTime of locally recorded sent messages.
    /// </summary>
    public static int NowToYoumeTimeStamp()
    {
        return ToYoumeTimeStamp(DateTime.Now);
    }
    #endregion

    #region My Voice Wave
    /// <summary>
    /// Ignores null or empty paths and keeps the first path for a repeated request ID.
    /// </summary>
    public void AddMyVoiceData(ulong iRequestID, string wavePath)
    {
        Debug.Log("AddMyVoiceData: ");
        if (String.IsNullOrEmpty(wavePath))
        {
            Debug.LogError("AddMyVoiceData: is null, t=" + wavePath);
            return;
        }
        ulong reqID = iRequestID;
        if (m_MyVoiceWaveMap.ContainsKey(reqID))
        {
            Debug.LogError("AddMyVoiceData: m_MyVoiceWaveMap duplicated, id=" + reqID);
            return;
        }

        m_MyVoiceWaveMap.Add(reqID, wavePath);
        Debug.Log("AddMyVoiceData: id=" + reqID);
    }

    /// <summary>
    /// On a miss, TryGetValue sets path to null, replacing the earlier empty string, so callers get
    /// null together with false.
    /// </summary>
    public bool GetMyVoiceData(ulong iRequestID, out string path)
    {
        Debug.Log("GetMyVoiceData: ");
        path = string.Empty;
        ulong reqID = iRequestID;
        if (!m_MyVoiceWaveMap.TryGetValue(reqID, out path))
        {
            Debug.LogError("GetMyVoiceData: m_MyVoiceWaveMap not fount, id=" + reqID);
            return false;
        }
        Debug.Log("GetMyVoiceData: id=" + reqID);
        return true;
    }
    #endregion

    #region internal funciton
    #region PlayerNickname, LocalNickName

    public static string GetPlayerNickname()
    {
        string name = string.Empty;
        name = m_PlayerNickname;
        return name;
    }

    /// <summary>
    /// Reads the level directly from PlayerController.sInstance, which must exist when this is
    /// called.
    /// </summary>
    public static int GetPlayerLevel()
    {
        int lv = 0;
        lv = (int)PlayerController.sInstance.m_Level;
        return lv;
    }

    private void AddLocalMessageData(TextMessage textMsg)
    {
    }

    /// <summary>
    /// Generated once per run. Random.Range with ints excludes the upper bound, so the number is 1
    /// to 99.
    /// </summary>
    private static string GetLocalNickname()
    {
        if (s_localNickname == string.Empty)
            s_localNickname = "玩家" + UnityEngine.Random.Range(1, 100);
        return s_localNickname;
    }

    /// <summary>
    /// Uses 0 as the not-set marker. Random.Range(1, 100) never returns 0, so the value is fixed
    /// after the first call.
    /// </summary>
    private static int GetLocalLv()
    {
        if (s_localLv == 0)
            s_localLv = UnityEngine.Random.Range(1, 100);
        return s_localLv;
    }
    #endregion
    #endregion

    #region unity event
    /// <summary>
    /// Takes the initial enabled flag from the saved preference; the per-frame chain acts on it
    /// from then on.
    /// </summary>
    private void Start()
    {
        m_isEnalbe = PrefsAccessor.GetUseJalrizoChat();
    }

    /// <summary>
    /// Forwards app pause to the SDK. Resume is forwarded from OnApplicationFocus.
    /// </summary>
    public void OnApplicationPause(bool pause)
    {
        if (pause)
        {
            IMAPI.Instance().OnPause();
        }
    }

    public void OnApplicationFocus(bool focus)
    {
        if (focus)
        {
            IMAPI.Instance().OnResume();
        }
    }

    /// <summary>
    /// Calls UnInit directly rather than UnInitSDK, so m_isUnInit is not set on quit.
    /// </summary>
    private void OnApplicationQuit()
    {
        IMAPI.Instance().UnInit();
    }

    private void Update()
    {
        HandleDrarivanYoumeSDK();
        DebugMenuLog();
    }

    /// <summary>
    /// The early return makes repeated calls, such as one every frame below the level threshold, do
    /// nothing after the first.
    /// </summary>
    private void DisableSDK()
    {
        if (!IsEnalbe)
            return;       
        IsEnalbe = false;
        SwitchChatUI();
    }

    /// <summary>
    /// Only changes the dialog's active state when it differs from IsEnalbe, so calling this every
    /// frame is cheap.
    /// </summary>
    public void SwitchChatUI()
    {
        if (IsEnalbe)
        {
            if (!JalrizoChatDialog.I.gameObject.activeSelf)
                JalrizoChatDialog.I.gameObject.SetActive(true);
        }
        else
        {
            if (JalrizoChatDialog.I.gameObject.activeSelf)
                JalrizoChatDialog.I.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Called every frame. The first three checks can stop everything: outside the game scene
    /// nothing happens, on a friend island the dialog mode is switched off, and below level 11 chat
    /// is disabled.
    /// </summary>
    private void HandleDrarivanYoumeSDK()
    {
        #region 關
        if (!GameController.IsInGameScene())
            return;

        if (FriendIslandController.In())
        {
            JalrizoChatDialog.I.SwitchShowMode(false);
            return;
        }

        if (PlayerController.GetLevel() < ENALBE_CHAT_FUNCTION_PLAYER_LEVEL)
        {
            DisableSDK();
            return;
        }
        #endregion

        // When disabled after a successful init, this logs out and clears messages if logged in.
        // It then sets login to Disable every frame, so HandleLogin logs in again after
        // re-enabling.
        if (!IsEnalbe)
        {
            if (InitState == ProcessState.Success)
            {
                if (LoginState == ProcessState.Success)
                {
                    LogoutSDK();
                    ClearMessageData();
                    JalrizoChatDialog.I.ResetScrollView();
                }
                m_LoginState = ProcessState.Disable;
            }
            SwitchChatUI();
            return;
        }
        
        // Each step returns true only when its state is Success, so a request in flight stalls the
        // chain and the same step is checked again next frame.
        if (!HandleInitSDK())
            return;
        if (!HandleIslandName())
            return;
        if (!HandleFriendInfo())
            return;
        if (!HandleLogin())
            return;

        SwitchChatUI();

        // Resets the dialog's scroll view the first time the chain completes while the dialog
        // reports not initialised.
        if (!JalrizoChatDialog.I.IsInit)
            JalrizoChatDialog.I.ResetScrollView();
    }

    /// <summary>
    /// Init starts InitSDK, which finishes synchronously. Fail shows a message box but, unlike the
    /// later steps, does not disable chat, so the state stays Fail.
    /// </summary>
    private bool HandleInitSDK()
    {
        switch (InitState)
        {
            case ProcessState.Init:
                InitSDK();
                break;
            case ProcessState.Fail:
                JalrizoChatDialog.I.ShowMsgBoxBlockedByKey("ChatDialog_MsgBox_Title", "ChatDialog_InitFail_SDKInit");
                break;

            case ProcessState.Request:
            case ProcessState.Disable:
                break;
            case ProcessState.Success:
                return true;
        }
        return false;
    }

    /// <summary>
    /// Init sends the request and switches to Request until a web callback sets Success or Fail.
    /// Fail shows a box and disables chat. The state remains Fail, so re-enabling repeats that.
    /// </summary>
    private bool HandleIslandName()
    {
        switch (m_GetIslandNameState)
        {
            case ProcessState.Init:
                RequestMyIslandName();
                break;
                
            case ProcessState.Request:
            case ProcessState.Disable:
                break;
                
            case ProcessState.Fail:
                JalrizoChatDialog.I.ShowMsgBoxBlockedByKey("ChatDialog_MsgBox_Title", "ChatDialog_InitFail_MyIsland");
                DisableSDK();
                break;
                
            case ProcessState.Success:
                return true;
        }
        return false;
    }

    /// <summary>
    /// Same pattern as HandleIslandName, but for the friend list that fills m_FriendMap.
    /// </summary>
    private bool HandleFriendInfo()
    {
        switch (m_GetFriendInfoState)
        {
            case ProcessState.Init:
                RequestFriendInfo();
                break;

            case ProcessState.Request:
            case ProcessState.Disable:
                break;

            case ProcessState.Fail:
                JalrizoChatDialog.I.ShowMsgBoxBlockedByKey("ChatDialog_MsgBox_Title", "ChatDialog_InitFail_Friend");
                DisableSDK();
                break;

            case ProcessState.Success:
                return true;
        }
        return false;
    }

    /// <summary>
    /// Init and Disable both start a login, so a logout or disable leads to a fresh login later. A
    /// non-positive user ID waits silently, and a game-server login that has not succeeded shows a
    /// box without changing state.
    /// </summary>
    private bool HandleLogin()
    {
        switch (LoginState)
        {
            case ProcessState.Init:
            case ProcessState.Disable:
                {
                    if (DrarivanLoginState != ProcessState.Success)
                    {
                        JalrizoChatDialog.I.ShowMsgBoxBlockedByKey("ChatDialog_MsgBox_Title", "ChatDialog_InitFail_DrarivanLogin");
                        break;
                    }

                    int uid = PlayerController.GetUserId();
                    if (uid <= 0)
                        break;

                    m_SenderID = uid.ToString();
                    I.LoginSDK(m_SenderID);
                }
                break;

            case ProcessState.Request:
                break;

            case ProcessState.Fail:
                JalrizoChatDialog.I.ShowMsgBoxBlockedByKey("ChatDialog_MsgBox_Title", "ChatDialog_InitFail_SDKLogin");
                DisableSDK();
                break;

            case ProcessState.Success:
                return true;
        }
        return false;
    }
    #endregion

    #region SDK API
    /// <summary>
    /// Listeners are registered before Init so that callbacks from the first requests reach this
    /// object. The state is Success or Fail by the time this returns.
    /// </summary>
    public void InitSDK()
    {
        Debug.Log("InitSDK: ");
        m_InitState = ProcessState.Init;

        IMAPI.Instance().SetLoginListen(this);
        IMAPI.Instance().SetMessageListen(this);
        IMAPI.Instance().SetChatRoomListen(this);
        IMAPI.Instance().SetDownloadListen(this);
        IMAPI.Instance().SetContactListen(this);
        YIMAudioPlayer.Instance.SetPlayListen(this);

        IMAPI.Instance().SetServerZone(ServerZone.Singapore);
        
        ErrorCode errorCode = IMAPI.Instance().Init("YOUR_YOUME_APP_KEY",
            "YOUR_YOUME_APP_SECRET");

        if (errorCode == ErrorCode.Success)
            m_InitState = ProcessState.Success;
        else
        {
            m_InitState = ProcessState.Fail;
            Debug.LogError("InitSDK: errorCode=" + errorCode);
        }
    }

    public void UnInitSDK()
    {
        Debug.Log("UnInitSDK: ");
        m_isUnInit = true;
        IMAPI.Instance().UnInit();
    }

    /// <summary>
    /// A non-numeric ID leaves the state at Init, so HandleLogin tries again next frame. Otherwise
    /// the state stays Request until OnLogin, whatever error code Login returns, since that code is
    /// only logged.
    /// </summary>
    public void LoginSDK(string sUserID)
    {
        Debug.Log("LoginSDK: ");
        m_LoginState = ProcessState.Init;

        int id = 0;
        if (!int.TryParse(sUserID, out id))
        {
            Debug.LogError("LoginSDK: sUserID invalid, value=" + sUserID);
            return;
        }

        m_LoginState = ProcessState.Request;
        ErrorCode errorCode = IMAPI.Instance().Login(sUserID, "123456", string.Empty);
        Debug.Log("LoginSDK: errorCode=" + errorCode + ", userid=" + sUserID);
    }

    /// <summary>
    /// Only sends the request; the state change happens in OnLogout.
    /// </summary>
    public void LogoutSDK()
    {
        Debug.Log("LogoutSDK: ");
        ErrorCode errorCode = IMAPI.Instance().Logout();
        Debug.Log("LogoutSDK: errorCode=" + errorCode);
    }

    // reply function, get YouMe logined result
    public void OnLogin(ErrorCode errorCode, string strYouMeID)
    {
        // On success, the public room is joined at once. On failure, the Fail state makes the next
        // HandleLogin show a box and disable chat.
        Debug.Log("OnLogin: errorCode=" + errorCode + ", contact:" + strYouMeID);
        if (errorCode == ErrorCode.Success)
        {
            m_LoginState = ProcessState.Success;
            m_isJoinRoom = false;
            JoinPublicRoom();
        }
        else
            m_LoginState = ProcessState.Fail;
    }

    public void OnLogout()
    {
        Debug.Log("OnLogout");
        // Disable, rather than Fail, lets HandleLogin start a new login on a later frame.
        m_LoginState = ProcessState.Disable;
        m_isJoinRoom = false;
    }

    public void JoinChatRoom(string sRoomID)
    {
        Debug.Log("JoinChatRoom: ");

        // Cleared before the request; only OnJoinRoom sets it back to true.
        m_isJoinRoom = false;
        int id = 0;
        if (!int.TryParse(sRoomID, out id))
        {
            Debug.LogError("JoinChatRoom: sRoomID invalid, value=" + sRoomID);
            return;
        }

        ErrorCode errorCode = IMAPI.Instance().JoinChatRoom(sRoomID);
        Debug.Log("JoinChatRoom: JoinChatRoom: roomID=" + sRoomID + ", errorCode=" + errorCode);
    }

    public void JoinPublicRoom()
    {
        Debug.Log("JoinPublicRoom: ");

        // Unlike JoinChatRoom, the room ID is not checked to be numeric here.
        m_isJoinRoom = false;
        string sRoomID = GetPublicRoomID();
        ErrorCode errorCode = IMAPI.Instance().JoinChatRoom(sRoomID);
        Debug.Log("JoinPublicRoom: roomID=" + sRoomID + ", errorCode=" + errorCode);
    }

    public void LeaveChatRoom(string sRoomID)
    {
        Debug.Log("LeaveChatRoom: ");

        m_isJoinRoom = false;
        int id = 0;
        if (!int.TryParse(sRoomID, out id))
        {
            Debug.LogError("LeaveChatRoom: sRoomID invalid, value=" + sRoomID);
            return;
        }

        ErrorCode errorCode = IMAPI.Instance().LeaveChatRoom(sRoomID);
        Debug.Log("LeaveChatRoom: roomID=" + sRoomID + ", errorCode=" + errorCode);
    }

    public string GetPublicRoomID()
    {
        return m_publicRoomID;
    }

    /// <summary>
    /// Public room history is queried whether or not the join succeeded, and always for the public
    /// room, not strChatRoomID.
    /// </summary>
    public void OnJoinRoom(ErrorCode errorCode, string strChatRoomID)
    {
        Debug.Log("OnJoinRoom: errorCode=" + errorCode + ", strChatRoomID=" + strChatRoomID);
        if (errorCode == ErrorCode.Success)
            m_isJoinRoom = true;

        QueryPublicHistoryMessageFromServer();
    }

    public void OnLeaveRoom(ErrorCode errorCode, string strChatRoomID)
    {
        Debug.Log("OnLeaveRoom: errorCode=" + errorCode + ", strChatRoomID=" + strChatRoomID);
        if (errorCode == ErrorCode.Success)
            m_isJoinRoom = false;
    }

    /// <summary>
    /// Stores the message by body type and then notifies the UI. The callback fires even for
    /// unhandled types, which are logged and not stored.
    /// </summary>
    public void OnRecvMessage(MessageInfoBase message)
    {
        Debug.Log("OnRecvMessage: ");
        switch (message.MessageType)
        {
            case MessageBodyType.TXT:
                OnRecvTextMessage(message);
                break;
            case MessageBodyType.CustomMesssage:
                OnRecvcCustomTextMsg(message);
                break;
            case MessageBodyType.Voice:
                OnRecvVoiceMessage(message);
                break;
            default:
                Debug.LogError("OnRecvMessage: type=" + message.MessageType);
                break;
        }

        // update UI
        if (m_RecvMsgCB != null)
            m_RecvMsgCB.Invoke();
    }

    /// <summary>
    /// Only checks that the room ID is numeric before querying. Results arrive through
    /// OnQueryHistoryMessage, which does nothing here.
    /// </summary>
    public void QueryRoomHistoryMessageFromServer(string roomID)
    {
        Debug.Log("QueryRoomHistoryMessageFromServer: ");
        int id = 0;
        if (!int.TryParse(roomID, out id))
        {
            Debug.LogError("QueryRoomHistoryMessageFromServer: sRecvID invalid, value=" + roomID);
            return;
        }

        ErrorCode errorCode = IMAPI.Instance().QueryRoomHistoryMessageFromServer(roomID);
        Debug.Log("QueryRoomHistoryMessageFromServer: roomID=" + roomID + ", errorCode=" + errorCode);
        if (errorCode != ErrorCode.Success)
        {
            Debug.LogError("QueryRoomHistoryMessageFromServer: roomID=" + roomID + ", errorCode=" + errorCode);
            return;
        }
    }
    
    public void QueryPublicHistoryMessageFromServer()
    {
        Debug.Log("QueryPublicHistoryMessageFromServer: ");
        string roomID = GetPublicRoomID();
        ErrorCode errorCode = IMAPI.Instance().QueryRoomHistoryMessageFromServer(roomID);
        Debug.Log("QueryPublicHistoryMessageFromServer: roomID=" + roomID + ", errorCode=" + errorCode);
        if (errorCode != ErrorCode.Success)
        {
            Debug.LogError("QueryPublicHistoryMessageFromServer: roomID=" + roomID + ", errorCode=" + errorCode);
            return;
        }
    }
    #endregion

    #region SDK TextMessage API
    /// <summary>
    /// Rejects non-numeric receivers and empty content. The SDK fills iRequestID through ref. Only
    /// an accepted send stores the text for OnSendMessageStatus to record.
    /// </summary>
    private bool SendTextMessage(string sRecvID, string content, ChatType chatType)
    {
        Debug.Log("SendTextMessage: ");
        int id = 0;
        if (!int.TryParse(sRecvID, out id))
        {
            Debug.LogError("SendTextMessage: sRecvID invalid, value=" + id);
            return false;
        }
        if (String.IsNullOrEmpty(content))
        {
            Debug.LogError("SendTextMessage: content is null");
            return false;
        }

        ulong iRequestID = 0;
        ErrorCode errorCode = IMAPI.Instance().SendTextMessage(sRecvID, chatType, content, ref iRequestID);
        Debug.Log("SendTextMessage: errorCode=" + errorCode + ", id=" + iRequestID + ", textContent=" + content + ", reciver=" + sRecvID);

        if (errorCode == ErrorCode.Success)
        {
            m_tempSendText = content;
            return true;
        }
        return false;
    }
    
    /// <summary>
    /// Targets a single user by ID.
    /// </summary>
    public bool SendTextPrivateMessage(string sRecvID, string content)
    {
        Debug.Log("SendTextPrivateMessage: ");
        return SendTextMessage(sRecvID, content, ChatType.PrivateChat);
    }

    /// <summary>
    /// Targets a room by ID.
    /// </summary>
    public bool SendTextChannelMessage(string sRecvID, string content)
    {
        Debug.Log("SendTextChannelMessage: ");
        return SendTextMessage(sRecvID, content, ChatType.RoomChat);
    }

    /// <summary>
    /// Sends to the public room, so the room ID must be numeric.
    /// </summary>
    public bool SendTextPublicMessage(string content)
    {
        Debug.Log("SendTextPublicMessage: ");
        return SendTextMessage(GetPublicRoomID(), content, ChatType.RoomChat);
    }

    /// <summary>
    /// Records this player's own sent text locally, since it is stored here rather than received.
    /// RecvID is always the public room ID, CreateTime is local time, and on failure the callback
    /// gets false and nothing is stored.
    /// </summary>
    public void OnSendMessageStatus(ulong iRequestID, ErrorCode errorCode)
    {
        Debug.Log("OnSendMessageStatus: iRequestID=" + iRequestID + ", errorCode=" + errorCode);

        bool success = false;
        if (errorCode != ErrorCode.Success)
        {
            if (m_SendTextMessageCB != null)
                m_SendTextMessageCB.Invoke(success, iRequestID);
            return;
        }
        success = true;

        TextMessage msg = new TextMessage();
        msg.MessageType = MessageBodyType.TXT;
        msg.SenderID = m_SenderID;
        msg.RecvID = GetPublicRoomID();
        msg.RequestID = iRequestID;
        msg.Content = m_tempSendText;
        msg.CreateTime = NowToYoumeTimeStamp();
        AddMessageData(msg);
        m_tempSendText = string.Empty;

        if (m_SendTextMessageCB != null)
            m_SendTextMessageCB.Invoke(success, iRequestID);
    }

    /// <summary>
    /// The cast relies on OnRecvMessage dispatching only TXT messages here.
    /// </summary>
    private void OnRecvTextMessage(MessageInfoBase message)
    {
        Debug.Log("OnRecvTextMessage: ");

        TextMessage textMessage = (TextMessage)message;
        Debug.Log("OnRecvTextMessage: text=" + textMessage.Content + ", send=" + textMessage.SenderID +
            ", recv=" + textMessage.RecvID + ", time=" + textMessage.CreateTime);

        AddMessageData(textMessage);
    }

    /// <summary>
    /// Logs the UTF-8 decoded text and stores the original custom message unchanged.
    /// </summary>
    private void OnRecvcCustomTextMsg(MessageInfoBase message)
    {
        Debug.Log("OnRecvcCustomTextMsg: ");

        CustomMessage cusotmMsg = (CustomMessage)message;
        byte[] dataBuff = cusotmMsg.Content;
        string strText = Encoding.UTF8.GetString(dataBuff);
        Debug.Log("OnRecvcCustomTextMsg: custom, encodeText=" + dataBuff + ", decodeText=" + strText +
            ", send=" + cusotmMsg.SenderID + ", recv=" + cusotmMsg.RecvID);

        AddMessageData(cusotmMsg);
    }

    /// <summary>
    /// Passes the text to the SDK's static filter and returns its result.
    /// </summary>
    public string GetFilterText(string value)
    {
        Debug.Log("GetFilterText: v=" + value);
        string temp = IMAPI.GetFilterText(value);
        Debug.Log("GetFilterText: r=" + temp);
        return temp;
    }
    #endregion

    #region SDK Add Voice Message API
    /// <summary>
    /// Clears both voice flags first, then sets both only if the SDK accepts the start of
    /// recording. Recording continues until StopAudioMessage.
    /// </summary>
    private bool SendOnlyVoiceMsg(string sRecvID, ChatType chatType)
    {
        Debug.Log("SendOnlyVoiceMsg: ");

        m_isRecordVoice = false;
        m_isSendVoice = false;
        int id = 0;
        if (!int.TryParse(sRecvID, out id))
        {
            Debug.LogError("SendOnlyVoiceMsg: sRecvID invalid, value=" + id);
            return false;
        }

        ulong iRequestID = 0;
        ErrorCode errorCode = IMAPI.Instance().SendOnlyAudioMessage(sRecvID, chatType, ref iRequestID);
        Debug.Log("SendOnlyVoiceMsg: errorCode=" + errorCode + ", id=" + iRequestID + ", reciver=" + sRecvID);

        if (errorCode == ErrorCode.Success)
        {
            m_isRecordVoice = true;
            m_isSendVoice = true;
            return true;
        }
        return false;
    }

    /// <summary>
    /// Starts recording a voice message to one user.
    /// </summary>
    public bool SendOnlyVoicePrivateMsg(string sRecvID)
    {
        Debug.Log("SendOnlyVoicePrivateMsg: ");
        return SendOnlyVoiceMsg(sRecvID, ChatType.PrivateChat);
    }

    public bool SendOnlyVoiceChannelMsg(string sRecvID)
    {
        Debug.Log("SendOnlyVoiceChannelMsg: ");
        return SendOnlyVoiceMsg(sRecvID, ChatType.RoomChat);
    }

    /// <summary>
    /// Starts recording to the public room.
    /// </summary>
    public bool SendOnlyVoicePublicMsg()
    {
        Debug.Log("SendOnlyVoicePublicMsg: ");
        return SendOnlyVoiceMsg(GetPublicRoomID(), ChatType.RoomChat);
    }

    // param bind to request, when stop record
    public bool StopAudioMessage(string param)
    {
        // The param is saved before stopping so the status callback can attach it. Recording is
        // marked over even if stop fails, but IsSendVoice stays true until
        // OnSendAudioMessageStatus.
        Debug.Log("StopAudioMessage: ");

        m_tempSendVoiceParam = param;
        ErrorCode errorCode = IMAPI.Instance().StopAudioMessage(param);
        Debug.Log("StopAudioMessage: StopAudioMessage: errorCode=" + errorCode);
        m_isRecordVoice = false;

        if (errorCode == ErrorCode.Success)
            return true;
        return false;
    }

    public void OnSendAudioMessageStatus(ulong iRequestID, ErrorCode errorCode, string strText, string strAudioPath, int iDuration)
    {
        Debug.Log("OnSendAudioMessageStatus: showStatus=" + iRequestID +
            ", errorCode=" + errorCode +
            ", text=" + strText + ", path=" + strAudioPath);
        // Cleared whatever the outcome. On failure the method returns before storing anything or
        // calling m_SendAudioMsgCB.
        m_isSendVoice = false;

        bool success = false;
        if (errorCode != ErrorCode.Success)
            return;
        success = true;

        // add msg
        WebRequest.sInstance.SendYoumeVoiceMessageLog(iDuration);

        // Builds the local copy of the sent voice message with RecvID set to the public room. The
        // local audio path is kept so PlayVoiceFile can play it without a download.
        VoiceMessage msg = new VoiceMessage();
        msg.MessageType = MessageBodyType.Voice;
        msg.SenderID = m_SenderID;
        msg.RecvID = GetPublicRoomID();
        msg.RequestID = iRequestID;
        msg.Param = m_tempSendVoiceParam;
        msg.Duration = iDuration;
        msg.CreateTime = NowToYoumeTimeStamp();
        AddMessageData(msg);
        AddMyVoiceData(iRequestID, strAudioPath);

        if (m_SendAudioMsgCB != null)
            m_SendAudioMsgCB.Invoke(success, iRequestID, strText, strAudioPath, iDuration);
    }

    private void OnRecvVoiceMessage(MessageInfoBase message)
    {
        Debug.Log("OnRecvVoiceMessage: ");

        // The cast relies on OnRecvMessage dispatching only Voice messages here.
        VoiceMessage voiceMessage = (VoiceMessage)message;
        Debug.Log("OnRecvVoiceMessage: voice=" + voiceMessage.Text +
            ", send=" + voiceMessage.SenderID + ", recv=" + voiceMessage.RecvID +
            ", time=" + voiceMessage.CreateTime);

        AddMessageData(voiceMessage);
    }

    /// <summary>
    /// Completion of a download started by PlayVoiceMessage; a successful download is played
    /// straight away. Failures are ignored, so IsPlayVoice can stay set.
    /// </summary>
    public void OnDownload(ulong iRequestID, ErrorCode errorCode, string strSavePath)
    {
        Debug.Log("OnDownload: ");
        if (errorCode == ErrorCode.Success)
        {
            YIMAudioPlayer.Instance.PlayAudioFile(strSavePath);
            Debug.Log("OnDownload: PlayAudioFile, strSavePath=" + strSavePath);
        }
    }
    #endregion

    #region SDK play Audio Message API
    /// <summary>
    /// Every download reuses the same file in the temporary cache, and the playing flags are set
    /// when the download is accepted, before any audio plays.
    /// </summary>
    public void PlayVoiceMessage(ulong iRequestID)
    {
        string strWavePath = Application.temporaryCachePath + "/PlayVoiceMessage.wav";

        ErrorCode errorCode = IMAPI.Instance().DownloadAudioFile(iRequestID, strWavePath);
        Debug.Log("PlayVoiceMessage: DownloadAudioFile, errorCode=" + errorCode +
            ", RequestID=" + iRequestID + ", wavPathFile=" + strWavePath);

        if (errorCode == ErrorCode.Success)
        {
            m_isPlayVoice = true;
            m_PlayVoiceRequestID = iRequestID;
        }
    }

    /// <summary>
    /// Plays a file already on disk, such as a path from GetMyVoiceData, with no download step.
    /// </summary>
    public void PlayVoiceFile(ulong iRequestID, string wavePath)
    {
        Debug.Log("PlayVoiceMessage: RequestID=" + iRequestID + ", f=" + wavePath);
        YIMAudioPlayer.Instance.PlayAudioFile(wavePath);
        m_isPlayVoice = true;
        m_PlayVoiceRequestID = iRequestID;
    }

    /// <summary>
    /// Playback-finished callback. It clears the playing state and tells the UI.
    /// </summary>
    public void OnPlayStop()
    {
        Debug.Log("OnPlayStop: ");

        m_isPlayVoice = false;
        m_PlayVoiceRequestID = 0;

        if (m_PlayStopCB != null)
            m_PlayStopCB.Invoke();
    }

    /// <summary>
    /// Stops playback and clears the state directly; OnPlayStop may also run afterward.
    /// </summary>
    public void StopPlayVoice()
    {
        Debug.Log("StopPlayVoice: ");
        YIMAudioPlayer.Instance.StopPlay();
        m_isPlayVoice = false;
        m_PlayVoiceRequestID = 0;
    }

    /// <summary>
    /// Sets the playing flags directly without touching the audio player.
    /// </summary>
    public void DebugPlayVoice(bool value, ulong iRequestID)
    {
        m_isPlayVoice = value;
        m_PlayVoiceRequestID = iRequestID;
    }
    #endregion

    #region unused API - state
    /// <summary>
    /// Required by the listener interfaces; the callbacks in this region do little or nothing.
    /// </summary>
    public void OnQueryHistoryMessage(ErrorCode errorCode, string targetID, int remain, List<HistoryMsg> messageList)
    { }

    public void OnStopAudioSpeechStatus(ErrorCode errorCode, ulong iRequestID, string strDownloadURL,
        int iDuraton, int iFileSize, string strLocalPath, string strText)
    { }

    public void OnRecvNewMessage(int iCount)
    {
        Debug.Log("OnRecvNewMessage(新訊息通知): iCount=" + iCount);
    }

    public void OnGetContact(List<string> contactLists)
    {
        string userIDs = string.Empty;
        // Joins IDs with a trailing underscore each, so ["a","b"] becomes "a_b_".
        for (int i = 0; i < contactLists.Count; ++i)
            userIDs += contactLists[i] + "_";

        Debug.Log("OnGetContact: contactLists.count=" + contactLists.Count +
            ", userIDs=" + userIDs);
    }

    public void OnGetUserInfo(ErrorCode code, IMUserInfo userInfo) { }
    #endregion

    #region Drarivan API
    private void RequestMyIslandName()
    {
        Debug.Log("RequestMyIslandName: ");

        // Set to Request before the call so that HandleIslandName does not send it again while the
        // reply is pending.
        m_GetIslandNameState = ProcessState.Request;
        WebRequest.sInstance.GetMyIsland((FriendMyIslandModel result) =>
        {
            GetMyIslandSuccess(result);
        }, () =>
        {
            GetMyIslandFailed();
        }, true);
    }

    /// <summary>
    /// An empty island name counts as failure, and GetPlayerNickname then stays empty.
    /// </summary>
    private void GetMyIslandSuccess(FriendMyIslandModel result)
    {
        Debug.Log("GetMyIslandSuccess: ");
        string name = result.myIsland.friendDetail.name;
        if (string.IsNullOrEmpty(name))
        {
            m_GetIslandNameState = ProcessState.Fail;
            return;
        }
        m_PlayerNickname = name;
        m_GetIslandNameState = ProcessState.Success;
    }

    private void GetMyIslandFailed()
    {
        Debug.Log("GetMyIslandFailed: ");
        m_GetIslandNameState = ProcessState.Fail;
    }

    private void RequestFriendInfo()
    {
        Debug.Log("RequestFriendInfo: ");

        // Marked Request first so that HandleFriendInfo waits. shopLv and extendedField stay -1
        // when FriendIslandController.In() is true at call time.
        m_GetFriendInfoState = ProcessState.Request;
        int shopLv = -1;
        int extendedField = -1;
        if (!FriendIslandController.In())
        {
            shopLv = ShopLevelController.GetShopLevel();
            extendedField = MapController.sInstance.GetLvOfExtendedField();
        }

        WebRequest.sInstance.GetFriendFollowList((FriendFollowListModel result) =>
        {
            RequestFriendInfoSuccess(result);
        }, () =>
        {
            RequestFriendInfoFailed();
        }, shopLv, extendedField);
    }

    private void RequestFriendInfoSuccess(FriendFollowListModel result)
    {
        Debug.Log("RequestFriendInfoSuccess: ");
        // Replaces the friend map before marking Success, so the chain only continues with the map
        // already filled.
        UpdateAllFriendInfo(result);
        m_GetFriendInfoState = ProcessState.Success;
    }

    private void RequestFriendInfoFailed()
    {
        Debug.Log("RequestFriendInfoFailed: ");
        m_GetFriendInfoState = ProcessState.Fail;
    }
    #endregion
}
