/*
 * Shows one chat message as a row in a chat dialog: text, a shortened "simple" text, a custom
 * message or a playable voice clip. SetSlotData looks the message up by its dialog index, stores
 * its SDK request ID, picks a setup routine by message type and then shows the slot.
 * AlignPlayerDataUI, UpdatePlayStatus and the button handlers later find the message again through
 * that stored request ID, so SetSlotData has to run first. While the slot is active, Update
 * refreshes the voice play/stop state every frame, using one static elapsed-time counter that all
 * slots share. ButtonReleased routes presses to the handlers by the button object's name.
 */
using UnityEngine;
using YIMEngine;
using System;

public enum ESlotPrefabType
{
  // Unknown
  Unknown = 0,

  // 聊天室
  ChatRoom = 1,

  // Lobby
  Lobby = 2,

  // FightingRoom
  FightingRoom = 3,

  // The chat dialog's slot kinds: 1 + i my i-th text slot, 7 + i the others' i-th, then the voices.
  ESPT_Undefine = 0,
  ESPT_MyVoice = 13,
  ESPT_OtherVoice = 14,

}

// 群組聊天室內的單一訊息slot結構
// 訊息的容器是JalrizoChatDialog
public class JalrizoChatMessageSlot : MonoBehaviour 
{

 
  // 訊息當事人區域
  public GameObject m_PlayerGroup;

  // 訊息當事人區域的Btn
  public ButtonManager m_PlayerButton;

  // 等級
  public TextMesh m_LvLabel;

  // 暱稱
  public TextMesh m_NicknameLabel;

  // 文字訊息
  public TextMesh m_MessageLabel;



  // (語音訊息)播放
  public ButtonManager m_PlayVoiceButton;

  // (語音訊息)暫停播放
  public ButtonManager m_StopPlayVoiceButton;

  // Slot佔用的版面大小
  public Vector2 m_SlotSize;

  // Slot在簡易模式下的訊息內容寬度
  public float m_SimpleContentWidth ;

  // 是否試聊天室系統訊息Slot
  public bool m_IsSystemMsgSlot ;

  // 是簡易訊息模式
  public bool m_IsSimpleModeSlot;

  // 訊息Slot的型態
  public ESlotPrefabType m_PrefabType;


  ///////////////////////////////////////////////////////
  //                     Property
  ///////////////////////////////////////////////////////

  // 此聊天訊息在SDK內的聊天流水號
  private ulong m_iRequestID  ;

  /// <summary>
  /// Key for every YoumeIMController.GetMessageData lookup in this slot; SetSlotData fills it from
  /// the message it finds.
  /// </summary>
  public ulong RequestID
  {
    get
    {
      return m_iRequestID;
    }

    set
    {
      m_iRequestID = value;
    }
  }

  private bool m_IsUpdatedAlign;

  // 此聊天訊息在JalrizoChatDialog內的流水號index
  public Int32 m_MsgIdx = -1;





  ///////////////////////////////////////////////////////
  //                     function
  ///////////////////////////////////////////////////////  

  // Use this for initialization
  void Start () 
  {
    // check

    if(m_PlayerGroup == null)
    {
      Debug.LogError("m_PlayerGroup=null"  ); 
      return;
     }

    if(m_PlayerButton == null)
    {
      Debug.LogError("m_PlayerButton=null"  ); 
      return;
    }

    // The collider is required because AlignPlayerDataUI resizes it to the nickname width; each
    // failed check only logs and stops the remaining checks.
    BoxCollider collider = m_PlayerButton.GetComponent<BoxCollider>();
    if(collider == null)
    {
      Debug.LogError("m_PlayerButton collider=null"  ); 
      return;
    }

    if(m_MessageLabel == null)
    {
      Debug.LogError("m_MessageLabel=null"  ); 
      return;
    }

    if(m_PlayVoiceButton == null)
    {
      Debug.LogError("m_PlayVoiceButton=null"  ); 
      return;
    }
    


    if(m_MessageLabel == null)
    {
      Debug.LogError("m_MessageLabel=null"  ); 
      return;
    }

    if(m_PlayVoiceButton == null)
    {
      Debug.LogError("m_PlayVoiceButton=null"  ); 
      return;
    }

    if(m_StopPlayVoiceButton == null)
    {
      Debug.LogError("m_StopPlayVoiceButton=null"  ); 
      return;
    }

   
    // AlignPlayerDataUI uses m_SlotSize.x as the right edge when it right-aligns the player's own
    // messages.
    if(m_SlotSize.x <= 0.0f || m_SlotSize.y <= 0.0f)
    {
      Debug.LogError("m_SlotSize <= 0"  ); 
      return;
    }

    // This width is passed to GetStringInsideWidth to cut simple-mode text, so it must be positive
    // only in simple mode.
    if(m_IsSimpleModeSlot == true && m_SimpleContentWidth <= 0.0f)
    {
      Debug.LogError("m_SimpleContentWidth <= 0"  ); 
      return;
    }
  }
  


  // 靜態參數也可以對各個Slot來不同刷新的
  static public float PassedPlayTime
  {
    get
    {
      return m_passedPlayTime;
    }

    set
    {
      m_passedPlayTime = value;
    }
  }

  /// <summary>
  /// Shared by every slot. This works because PressPlayVoiceBtn refuses to start a clip while one
  /// is playing, and it resets the counter to 0 before starting a new one.
  /// </summary>
  static private float m_passedPlayTime = 0.0f;


  // Update is called once per frame
	public void Update () 
  {
    // Inactive slots skip the refresh. Only the slot whose request ID matches the playing clip
    // advances the shared counter, by Time.deltaTime each frame.
    bool isGameObjActive = gameObject.activeInHierarchy;
	  if(isGameObjActive == true)
    {
      UpdatePlayStatus();
    }
	}

  public void ButtonReleased(ButtonManager iButton)
  {
    Debug.Log("JalrizoChatMessageSlot:ButtonReleased:");

    // Routing depends on the GameObject names, so renaming a button object silently drops its
    // presses into the default case.
    string btnName = iButton.name;
    switch(btnName)
    {
    case "PlayerButton":
    {
      PressPlayerBtn();
      break;
    }
    case "PlayVoiceButton":
    {
      PressPlayVoiceBtn();
      break;
    }
    case "StopPlayVoiceButton":
    {
      PressStopVoiceBtn();
      break;
    }
    default:
    {
      break;
    }
    }
  }

  private void InitSlot()
  {
    m_MessageLabel.text = string.Empty;
    m_PlayVoiceButton.gameObject.SetActive(false);
  }

  // 設定訊息
  public void SetSlotData(Int32 msgIdx)
  {
    MessageInfoBase message = null;
    // On a failed lookup the slot keeps its previous content and its active state.
    bool result = YoumeIMController.I.GetMessageDataByIdx(msgIdx, out message);
    if(result == false)
    {
      Debug.LogError("SetSlotData: not found" );
      return;
    }

    // The ID must be stored before the type switch, because SetPlayerData → AlignPlayerDataUI and
    // UpdatePlayStatus read the message back through it.
    m_iRequestID = message.RequestID;
    m_MsgIdx = msgIdx;

    switch(message.MessageType)
    {
    // 文字訊息
    case MessageBodyType.TXT:
      {
        if(m_IsSimpleModeSlot == true)
        {
          SetSimpleTextMsgSlot(message);
        }
        else
        {
          SetTextMsgSlot(message);
        }
        break;
      }

    // 自定義訊息, 表情是自定義訊息
    case MessageBodyType.CustomMesssage:
      {
        SetCustomMsgSlot(message);
        break;
      }

    // 語音訊息
    case MessageBodyType.Voice:
      {
        SetVoiceMsgSlot(message);
        break;
      }

    default:
    {
      // Unknown types return before SetActive(true), so the slot is not re-enabled for them.
      Debug.LogError("SetSlotData: type=" + message.MessageType );
      return;
    }
    }

    // 重新啟用slot,  若不啟用slot, 則Layout會漂移
    gameObject.SetActive(true);
  }

  private void SetTextMsgSlot(MessageInfoBase message)
  {
    TextMessage textMessage = (YIMEngine.TextMessage)message;
    string content = textMessage.Content;

    YoumeIMController.PlayerMsgData playerData = new YoumeIMController.PlayerMsgData();
    // The text body is a serialized player payload (level, nickname, content); if parsing fails,
    // the labels and buttons keep their old values.
    bool result = playerData.Deserialize(content);
    if(result == false )
    {
      return;
    }


    // 設定玩家xxx的自訂資訊
    SetPlayerData(playerData);

    // 內容須自動換行
    string displayMsg = playerData.m_Content;
    // Wraps the content to the dialog's line width by inserting line feeds.
    m_MessageLabel.text = JalrizoChatDialog.I.AutoLineFeedByWidth(displayMsg);

    m_PlayVoiceButton.gameObject.SetActive(false);
    m_StopPlayVoiceButton.gameObject.SetActive(false);
  }

  // 設定簡易版的訊息
  private void SetSimpleTextMsgSlot(MessageInfoBase message)
  {
    YIMEngine.TextMessage textMessage = (YIMEngine.TextMessage)message;
    string content = textMessage.Content;

    YoumeIMController.PlayerMsgData playerData = new YoumeIMController.PlayerMsgData();
    // Simple mode leaves the level and nickname labels untouched; the nickname goes inline into
    // the message label instead.
    bool result = playerData.Deserialize(content);
    if(result == false )
    {
      return;
    }

    // 內容須截字
    string displayMsg = JalrizoChatDialog.I.GetStringInsideWidth(playerData.m_Content, this.m_SimpleContentWidth);

    string displayText = playerData.m_Nickname + ":\n" + displayMsg;
    // A length change means the text was cut. For example, 20 characters cut to 12 give "Nick:\n"
    // plus the 12 characters plus "...".
    if (displayMsg.Length != playerData.m_Content.Length )
    {
      displayText = displayText + "...";
    }

    m_MessageLabel.text = displayText;

    m_PlayVoiceButton.gameObject.SetActive(false);
    m_StopPlayVoiceButton.gameObject.SetActive(false);
  }

  private void SetCustomMsgSlot(MessageInfoBase message)
  {
    CustomMessage customMessage = (YIMEngine.CustomMessage)message;

    // Custom messages (emotes included) get their text from the controller and set no player data,
    // so the level and nickname labels keep their earlier values.
    string content = YoumeIMController.GetCustomMsgText(customMessage);

    // 內容須自動換行
    m_MessageLabel.text = JalrizoChatDialog.I.AutoLineFeedByWidth(content);

    m_PlayVoiceButton.gameObject.SetActive(false);
    m_StopPlayVoiceButton.gameObject.SetActive(false);
  }

  // 設定語音訊息
  private void SetVoiceMsgSlot(MessageInfoBase message)
  {
    VoiceMessage voiceMessage = (YIMEngine.VoiceMessage)message;
    // For voice, the sender info travels in Param and is parsed as PlayerData, which carries no
    // message content.
    string content = voiceMessage.Param;


    YoumeIMController.PlayerData playerData = new YoumeIMController.PlayerData();
    bool result = playerData.Deserialize(content);
    if(result == false )
    {
      return;
    }

    // 設定玩家xxx的自訂資訊
    SetPlayerData(playerData);

    // 直接更新designer自定的文字與按鈕
    UpdatePlayStatus();
  }

  /// <summary>
  /// Timestamp rows only write the label and hide both voice buttons; the request ID is left
  /// unchanged.
  /// </summary>
  public void SetTimeTextMsgSlot(string timeText)
  {
    string displayMsg = timeText;
    m_MessageLabel.text = displayMsg;

    m_PlayVoiceButton.gameObject.SetActive(false);
    m_StopPlayVoiceButton.gameObject.SetActive(false);
  }
  //--------------------------------------------------------------------------
  // button
  //--------------------------------------------------------------------------

  // 按下小區域玩家名稱，去通知JalrizoChatDialog 打開別人的訊息
  private void PressPlayerBtn()
  {
    // The level comes back from the label that SetPlayerData wrote with m_Lv.ToString(); int.Parse
    // throws a FormatException if that text is not an integer.
    int iLevel = int.Parse(m_LvLabel.text);
    JalrizoChatDialog.I.OnPressSlotPlayerBtn(m_iRequestID, m_NicknameLabel.text, iLevel);
  }

  // 設定玩家xxx的自訂資訊
  private void SetPlayerData(YoumeIMController.PlayerData player)
  {
    m_LvLabel.text = player.m_Lv.ToString();
    m_NicknameLabel.text = player.m_Nickname;

    AlignPlayerDataUI();
  }

  private void SetPlayerData(YoumeIMController.PlayerMsgData player)
  {
    m_LvLabel.text = player.m_Lv.ToString();
    m_NicknameLabel.text = player.m_Nickname;

    AlignPlayerDataUI();
  }

  // 使從右排到左的訊息, 調整玩家自訂資料的UI
  private void AlignPlayerDataUI()
  {
    YIMEngine.MessageInfoBase message = null;
    // The message is fetched only to learn the sender, which decides right alignment.
    bool result = YoumeIMController.I.GetMessageData(m_iRequestID, out message);
    if(result == false )
    {
      Debug.LogError("AlignPlayerDataUI: not found, id=" + m_iRequestID);
      return;
    }

    string nickname = m_NicknameLabel.text;

    // 要放在設定暱稱後面, 否則讀不到暱稱文字大小
    float width = JalrizoChatDialog.I.CalcStringWidth(nickname);
    // A negative measured width is clamped to 0, so the collider never gets a negative size.
    if(width < 0.0f )
    {
      width = 0.0f;
    }

    // 使從右排到左
    if(YoumeIMController.I.IsMyMessage(message.SenderID) == true)
    {
      // change x position
      CommonFunction.SetPositionX(m_PlayerGroup, m_SlotSize.x - width);
    }

    // 調整點對象區域
    CommonFunction.SetColliderCenterX(m_PlayerButton.gameObject, width * 0.5f); 
    // A center of width/2 and a size of width make the collider span local x 0..width, exactly
    // over the nickname.
    CommonFunction.SetColliderSizeX(m_PlayerButton.gameObject, width);
  }


  // 查詢播放中的訊息
  private void UpdatePlayStatus()
  {
    // System-message slots have no voice controls, so they never look anything up.
    if(m_IsSystemMsgSlot == true)
    {
      return;
    }

    YIMEngine.MessageInfoBase message = null;
    bool result = YoumeIMController.I.GetMessageData(m_iRequestID, out message);
    if(result == false )
    {
      Debug.LogError("UpdatePlayStatus: not found, id=" + m_iRequestID);
      return;
    }

    // Non-voice messages leave the label alone; Update calls this for every slot type.
    if(message.MessageType != MessageBodyType.Voice)
    {
      return;
    }

    VoiceMessage voiceMessage = (YIMEngine.VoiceMessage)message;

    // 查是否播放中
    bool isPlaying = false;
    // A slot counts as playing only when global playback is on and the playing request ID is this
    // slot's.
    if(YoumeIMController.I.IsPlayVoice == true && 
      m_iRequestID == YoumeIMController.I.PlayVoiceRequestID)
    {
      isPlaying = true;
    }

    // 語音來自簡易訊息裡
    string nicknameText = string.Empty;
    if(m_IsSimpleModeSlot == true)
    {
      nicknameText = m_NicknameLabel.text + ":\n";    
    }

    // 顯示播放訊息
    if(isPlaying == true)
    {
      // 改變/稀釋語音時間顯示
      m_passedPlayTime += Time.deltaTime;

      // Remaining = Duration − elapsed, floored at 0. For a 5.0 s clip with 1.2 s elapsed, the
      // label shows 剩3.8秒.
      float remainTime = voiceMessage.Duration - m_passedPlayTime;
      remainTime = Mathf.Max(0.0f, remainTime);
      string playTimeStr = "剩" + remainTime.ToString("0.0") + "秒";

      string displayMsg = nicknameText + playTimeStr;
      m_MessageLabel.text = displayMsg;
      m_PlayVoiceButton.gameObject.SetActive(false);
      m_StopPlayVoiceButton.gameObject.SetActive(true);
    }
    // 顯示未播放訊息
    else
    {
      // When idle, the label shows the full duration with one decimal, e.g. 5.0秒, and the play
      // button is shown in place of stop.
      string msgText = voiceMessage.Duration.ToString("0.0") + "秒";
      string displayMsg = nicknameText + msgText;
      m_MessageLabel.text = displayMsg;
      m_PlayVoiceButton.gameObject.SetActive(true);
      m_StopPlayVoiceButton.gameObject.SetActive(false);
    }
  }


  private void PressPlayVoiceBtn()
  {
    Debug.Log("PressPlayVoiceBtn: ");

    // 正在播放, 忽略
    if(YoumeIMController.I.IsPlayVoice == true)
    {
      Debug.Log("PressPlayVoiceBtn: playing block");
      return;
    }

    // 重置已播放時間
    m_passedPlayTime = 0.0f;

    // 放假資料, (for debug)
    if(JalrizoChatDialog.m_isUseLocalData  == true)
    {
      // 播放假語音
      YoumeIMController.I.DebugPlayVoice(true, m_iRequestID);

      // 顯示無法播放我的語音
      JalrizoChatDialog.I.ShowMsgBoxBlocked("系統訊息", "沒有暫存我方語音訊息，\n故無法播放" );

      return;
    }

    MessageInfoBase message = null;
    bool result = YoumeIMController.I.GetMessageData(m_iRequestID, out message);
    if(result == false )
    {
      Debug.LogError("PressPlayVoiceBtn: not found, id=" + m_iRequestID);
      return;
    }
    
    // 清中是自己留下的語音訊息
    string voiceFileName;
    // The player's own message with a cached file plays from that file. Other people's messages,
    // and own messages without a cache, are played through the controller.
    if(YoumeIMController.I.IsMyMessage(message.SenderID) == true && 
       YoumeIMController.I.GetMyVoiceData(m_iRequestID, out voiceFileName) == true)
    {
      // 播放檔案語音
      YoumeIMController.I.PlayVoiceFile(m_iRequestID, voiceFileName);
    }
    // 清中是別人留下的語音訊息
    else
    {
      // 開啟後台播放
      YoumeIMController.I.PlayVoiceMessage(m_iRequestID);
    }
  }

  private void PressStopVoiceBtn()
  {

    Debug.Log("PressStopVoiceBtn");

    // Mirrors the debug path in PressPlayVoiceBtn, switching the debug playback off with ID 0.
    if(JalrizoChatDialog.m_isUseLocalData  == true)
    {
      // 播放假語音
      YoumeIMController.I.DebugPlayVoice(false, 0);
      return;
    }

    YoumeIMController.I.StopPlayVoice();
  }



}
