// Stand-in for the IM chat SDK (namespace YIMEngine), run in-process with no chat server: Init and Login succeed
// and are reported to the listeners; chat rooms live in this process, where a room's text messages go into its
// history and to the listeners of the room's other members (a sender hears back through OnSendMessageStatus, as
// from the SDK's server: on the next frame, after the send call has returned).
// Voice messages need the SDK's recorder and server and are answered with an error code. The result codes are
// the game's own ErrorCode (Success, or ERR_UNKNOWN for a call refused), which the chat code reads them as.
using System.Collections.Generic;

namespace YIMEngine
{
	public enum ChatType
	{
		Unknow = 0,
		PrivateChat = 1,
		RoomChat = 2,
	}

	public enum ServerZone
	{
		China = 0,
		Singapore,
	}

	public enum MessageBodyType
	{
		Unknow = 0,
		TXT,
		CustomMesssage,
		Voice,
	}

	public interface LoginListen
	{
		void OnLogin(ErrorCode errorcode, string strYouMeID);
		void OnLogout();
	}

	public interface ChatRoomListen
	{
		void OnJoinRoom(ErrorCode errorcode, string strChatRoomID);
		void OnLeaveRoom(ErrorCode errorcode, string strChatRoomID);
	}

	public interface MessageListen
	{
		void OnRecvMessage(MessageInfoBase message);
		void OnSendMessageStatus(ulong iRequestID, ErrorCode errorcode);
		void OnSendAudioMessageStatus(ulong iRequestID, ErrorCode errorcode, string strText, string strAudioPath, int iDuration);
		void OnStopAudioSpeechStatus(ErrorCode errorcode, ulong iRequestID, string strDownloadURL, int iDuration, int iFileSize, string strLocalPath, string strText);
		void OnQueryHistoryMessage(ErrorCode errorcode, string targetID, int remain, List<HistoryMsg> messageList);
		void OnRecvNewMessage(int iCount);
		void OnGetUserInfo(ErrorCode errorcode, IMUserInfo userInfo);
	}

	public interface DownloadListen
	{
		void OnDownload(ulong iRequestID, ErrorCode errorcode, string strSavePath);
	}

	public interface ContactListen
	{
		void OnGetContact(List<string> contactLists);
	}

	public class MessageInfoBase
	{
		public ulong RequestID;
		public MessageBodyType MessageType;
		public string SenderID;
		public string RecvID;
		public int CreateTime;
	}

	public class TextMessage : MessageInfoBase
	{
		public string Content;
	}

	public class VoiceMessage : MessageInfoBase
	{
		public int Duration;
		public string Param;
		public string Text;
	}

	public class CustomMessage : MessageInfoBase
	{
		public byte[] Content;
	}

	// One message of a room's history.
	public class HistoryMsg
	{
		public ulong MessageID;
		public MessageBodyType MessageType;
		public string SenderID;
		public string ReceiveID;
		public string Text;
		public int CreateTime;
	}

	public class IMUserInfo
	{
	}

	public class IMAPI
	{
		private static IMAPI s_instance;
		// The logged-in clients of this process, and its chat rooms: their members and their history.
		private static List<IMAPI> s_clients = new List<IMAPI>();
		private static Dictionary<string, List<IMAPI>> s_roomMembers = new Dictionary<string, List<IMAPI>>();
		private static Dictionary<string, List<HistoryMsg>> s_roomHistory = new Dictionary<string, List<HistoryMsg>>();
		private static ulong s_lastRequestID;
		// The senders' answers, given on the next frame (CallbackPump).
		private static List<System.Action> s_pending = new List<System.Action>();

		private bool m_initialized;
		private string m_userID;
		private ServerZone m_serverZone;
		private LoginListen m_loginListen;
		private MessageListen m_messageListen;
		private ChatRoomListen m_chatRoomListen;
		private DownloadListen m_downloadListen;
		private ContactListen m_contactListen;

		public static IMAPI Instance()
		{
			if (s_instance == null)
			{
				s_instance = new IMAPI();
			}
			return s_instance;
		}

		// Words to hide; no list comes with this stand-in, so the text is given back as it is.
		public static string GetFilterText(string text)
		{
			return text;
		}

		public void SetLoginListen(LoginListen listen) { m_loginListen = listen; }
		public void SetMessageListen(MessageListen listen) { m_messageListen = listen; }
		public void SetChatRoomListen(ChatRoomListen listen) { m_chatRoomListen = listen; }
		public void SetDownloadListen(DownloadListen listen) { m_downloadListen = listen; }
		public void SetContactListen(ContactListen listen) { m_contactListen = listen; }

		public void SetServerZone(ServerZone zone)
		{
			m_serverZone = zone;
		}

		public ErrorCode Init(string appKey, string appSecurity)
		{
			m_initialized = true;
			return ErrorCode.Success;
		}

		public void UnInit()
		{
			if (m_userID != null)
			{
				Logout();
			}
			m_initialized = false;
		}

		public ErrorCode Login(string userID, string password, string token)
		{
			if (!m_initialized)
			{
				return ErrorCode.ERR_UNKNOWN;
			}
			if (string.IsNullOrEmpty(userID))
			{
				return ErrorCode.ERR_UNKNOWN;
			}
			m_userID = userID;
			if (!s_clients.Contains(this))
			{
				s_clients.Add(this);
			}
			if (m_loginListen != null)
			{
				m_loginListen.OnLogin(ErrorCode.Success, userID);
			}
			return ErrorCode.Success;
		}

		public ErrorCode Logout()
		{
			if (m_userID == null)
			{
				return ErrorCode.ERR_UNKNOWN;
			}
			foreach (List<IMAPI> members in s_roomMembers.Values)
			{
				members.Remove(this);
			}
			s_clients.Remove(this);
			m_userID = null;
			if (m_loginListen != null)
			{
				m_loginListen.OnLogout();
			}
			return ErrorCode.Success;
		}

		public ErrorCode JoinChatRoom(string roomID)
		{
			if (m_userID == null)
			{
				return ErrorCode.ERR_UNKNOWN;
			}
			List<IMAPI> members;
			if (!s_roomMembers.TryGetValue(roomID, out members))
			{
				members = new List<IMAPI>();
				s_roomMembers[roomID] = members;
			}
			if (!members.Contains(this))
			{
				members.Add(this);
			}
			if (m_chatRoomListen != null)
			{
				m_chatRoomListen.OnJoinRoom(ErrorCode.Success, roomID);
			}
			return ErrorCode.Success;
		}

		public ErrorCode LeaveChatRoom(string roomID)
		{
			List<IMAPI> members;
			if (m_userID == null)
			{
				return ErrorCode.ERR_UNKNOWN;
			}
			if (!s_roomMembers.TryGetValue(roomID, out members) || !members.Remove(this))
			{
				return ErrorCode.ERR_UNKNOWN;
			}
			if (m_chatRoomListen != null)
			{
				m_chatRoomListen.OnLeaveRoom(ErrorCode.Success, roomID);
			}
			return ErrorCode.Success;
		}

		// Sends to a room (which this user must have joined) or to one user. The message is stored in the room's
		// history and handed to the other members; the sender gets OnSendMessageStatus.
		public ErrorCode SendTextMessage(string recvID, ChatType chatType, string text, ref ulong requestID)
		{
			if (m_userID == null)
			{
				return ErrorCode.ERR_UNKNOWN;
			}
			if (string.IsNullOrEmpty(recvID) || string.IsNullOrEmpty(text))
			{
				return ErrorCode.ERR_UNKNOWN;
			}
			List<IMAPI> members;
			if (chatType == ChatType.RoomChat && (!s_roomMembers.TryGetValue(recvID, out members) || !members.Contains(this)))
			{
				return ErrorCode.ERR_UNKNOWN;
			}
			requestID = ++s_lastRequestID;
			int now = (int)System.DateTimeOffset.UtcNow.ToUnixTimeSeconds();
			if (chatType == ChatType.RoomChat)
			{
				List<HistoryMsg> history;
				if (!s_roomHistory.TryGetValue(recvID, out history))
				{
					history = new List<HistoryMsg>();
					s_roomHistory[recvID] = history;
				}
				history.Add(new HistoryMsg
				{
					MessageID = requestID,
					MessageType = MessageBodyType.TXT,
					SenderID = m_userID,
					ReceiveID = recvID,
					Text = text,
					CreateTime = now,
				});
			}
			List<IMAPI> receivers = new List<IMAPI>();
			if (chatType == ChatType.RoomChat)
			{
				receivers.AddRange(s_roomMembers[recvID]);
			}
			else
			{
				receivers.AddRange(s_clients.FindAll(client => client.m_userID == recvID));
			}
			receivers.Remove(this);
			if (m_messageListen != null)
			{
				MessageListen listen = m_messageListen;
				ulong sent = requestID;
				s_pending.Add(() => listen.OnSendMessageStatus(sent, ErrorCode.Success));
				CallbackPump.Ensure();
			}
			foreach (IMAPI member in receivers)
			{
				if (member.m_messageListen != null)
				{
					TextMessage message = new TextMessage();
					message.RequestID = requestID;
					message.MessageType = MessageBodyType.TXT;
					message.SenderID = m_userID;
					message.RecvID = recvID;
					message.CreateTime = now;
					message.Content = text;
					member.m_messageListen.OnRecvMessage(message);
				}
			}
			return ErrorCode.Success;
		}

		public ErrorCode QueryRoomHistoryMessageFromServer(string roomID)
		{
			if (m_userID == null)
			{
				return ErrorCode.ERR_UNKNOWN;
			}
			List<HistoryMsg> history;
			if (!s_roomHistory.TryGetValue(roomID, out history))
			{
				history = new List<HistoryMsg>();
			}
			if (m_messageListen != null)
			{
				m_messageListen.OnQueryHistoryMessage(ErrorCode.Success, roomID, 0, new List<HistoryMsg>(history));
			}
			return ErrorCode.Success;
		}

		// Recording, sending and fetching voice need the SDK's recorder and server.
		public ErrorCode SendOnlyAudioMessage(string recvID, ChatType chatType, ref ulong requestID)
		{
			return ErrorCode.ERR_UNKNOWN;
		}

		public ErrorCode StopAudioMessage(string param)
		{
			return ErrorCode.ERR_UNKNOWN;
		}

		public ErrorCode DownloadAudioFile(ulong requestID, string savePath)
		{
			return ErrorCode.ERR_UNKNOWN;
		}

		public void OnPause()
		{
		}

		public void OnResume()
		{
		}

		internal static void RunPending()
		{
			List<System.Action> pending = s_pending;
			s_pending = new List<System.Action>();
			foreach (System.Action callback in pending)
			{
				callback();
			}
		}
	}

	/// <summary>Gives the SDK's waiting answers to the game each frame.</summary>
	internal class CallbackPump : UnityEngine.MonoBehaviour
	{
		private static CallbackPump s_pump;

		internal static void Ensure()
		{
			if (s_pump == null)
			{
				UnityEngine.GameObject pump = new UnityEngine.GameObject("YIMCallbackPump");
				DontDestroyOnLoad(pump);
				s_pump = pump.AddComponent<CallbackPump>();
			}
		}

		private void Update()
		{
			IMAPI.RunPending();
		}
	}
}
