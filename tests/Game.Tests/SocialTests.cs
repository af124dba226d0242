using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Threading;
using Drarivan.Networking;
using GameServer;
using UnityEngine;
using Xunit;
using YIMEngine;

/// <summary>
/// The social parts as the game joins them: the screenshot dialog's shares (Twitter and LINE through the device,
/// Facebook through the social SDK, whose stand-in never has anyone logged in), and the island's chat, which the
/// chat controller starts once the player's island and friends are known and the game has logged in, through the
/// IM SDK's stand-in (a room's messages are delivered in this process).
/// </summary>
public class SocialTests : IDisposable
{
	private readonly string m_Folder;
	private Server m_Server;
	private readonly List<string> m_Exceptions = new List<string>();

	public SocialTests()
	{
		m_Folder = Path.Combine(Path.GetTempPath(), "SocialTests-" + Guid.NewGuid().ToString("N"));
		EngineHost.Reset();
		PlayerController.m_UserId = 0;
		Application.logMessageReceived += OnLog;

		GameObject cameraObject = new GameObject("UICamera");
		Camera camera = cameraObject.AddComponent<Camera>();
		camera.orthographicSize = 320f;
		GameObject ui = new GameObject("UIRoot");
		ui.AddComponent<DialogManager>();
		ui.AddComponent<BackGroundAnimation>();
		ui.AddComponent<UIController>().m_UICamera = camera;
		new GameObject("FunctionController").AddComponent<FunctionController>();
		new GameObject("NativeReceiver").AddComponent<NativeReceiver>();
		EngineHost.Step();
	}

	public void Dispose()
	{
		Application.logMessageReceived -= OnLog;
		IMAPI.Instance().UnInit();
		EngineHost.Reset();
		if (m_Server != null)
		{
			m_Server.Stop();
			Directory.Delete(m_Folder, true);
		}
	}

	private void OnLog(string condition, string stackTrace, LogType type)
	{
		if (type == LogType.Exception)
		{
			m_Exceptions.Add(condition + "\n" + stackTrace);
		}
	}

	private static void StepUntil(Func<bool> done)
	{
		Stopwatch watch = Stopwatch.StartNew();
		while (!done())
		{
			Assert.True(watch.ElapsedMilliseconds < 10000, "no answer");
			EngineHost.Step();
			Thread.Sleep(5);
		}
	}

	/// <summary>A tap on the dialog's button of that name.</summary>
	private static void Press(Action<ButtonManager> buttonReleased, string button)
	{
		buttonReleased(new GameObject(button).AddComponent<ButtonManager>());
		EngineHost.Step(2);
	}

	/// <summary>The dialog the screenshot button opens, showing the capture.</summary>
	private static ScreenShotDialog OpenScreenShot()
	{
		ScreenShotDialog dialog = UIController.GetDialog<ScreenShotDialog>("DialogScreenShot");
		dialog.SetUp(new Texture2D(8, 8));
		UIController.OpenDialog("DialogScreenShot");
		StepUntil(() => dialog.GetState() == PanelState.OPENED);
		return dialog;
	}

	private static string View(ScreenShotDialog dialog)
	{
		foreach (string view in new string[] { "captureView", "successView", "installFailedView", "captureFailedView", "tweetFailedView" })
		{
			if (dialog.transform.Find(view).gameObject.activeSelf)
			{
				return view;
			}
		}
		return null;
	}

	[Fact]
	public void FacebookShare_WithNobodyLoggedIn_AsksForTheLoginOnceAndPostsNothing()
	{
		// The social SDK's manager, kept across scenes, starts the SDK when it wakes.
		new GameObject("FacebookManager").AddComponent<FacebookManager>();
		EngineHost.Step();
		Assert.NotNull(FacebookManager.Instance);

		ScreenShotDialog dialog = OpenScreenShot();
		Press(dialog.ButtonReleased, "ButtonFacebook");
		Press(dialog.ButtonReleased, "ButtonFacebook");

		// Nobody could log in: the picture waits for a login (once, however often it was asked), and the
		// capture stays on screen.
		Assert.False(Facebook.Unity.FB.IsLoggedIn);
		Assert.Single(FacebookManager.Instance.CallOnLoggdIn.GetInvocationList());
		Assert.Equal("captureView", View(dialog));
		Assert.Empty(m_Exceptions);
	}

	[Fact]
	public void ScreenShotShare_WithNoSnsAppOnTheDevice_ShowsWhyAndGoesBackToTheCapture()
	{
		ScreenShotDialog dialog = OpenScreenShot();
		Assert.Equal("captureView", View(dialog));

		// No Twitter app: the install view; back goes to the capture.
		Press(dialog.ButtonReleased, "ButtonTweet");
		Assert.Equal("installFailedView", View(dialog));
		Press(dialog.ButtonReleased, "ButtonBack");
		Assert.Equal("captureView", View(dialog));

		// No picture written for LINE: the share failed; back again, then the dialog closes.
		Press(dialog.ButtonReleased, "ButtonLine");
		Assert.Equal("tweetFailedView", View(dialog));
		Press(dialog.ButtonReleased, "CloseButton");
		Assert.Equal("captureView", View(dialog));
		Press(dialog.ButtonReleased, "CloseButton");
		StepUntil(() => !dialog.gameObject.activeSelf);
		Assert.Empty(m_Exceptions);
	}

	[Fact]
	public void Chat_JoinsTheIslandRoom_ShowsAnotherPlayersMessage_AndPaysTheDailyPresentForOwnMessage()
	{
		// The network, and a new account whose island has a name.
		Server server = new Server(Server.DEFAULT_PORT, Path.Combine(m_Folder, "GameServerState"));
		server.Start();
		m_Server = server;
		GameObject network = new GameObject("Network");
		network.SetActive(false);
		network.AddComponent<Credentials>().m_hostType = Credentials.HostType.LOCAL;
		network.AddComponent<HTTPRequest2>();
		network.AddComponent<WebRequest>();
		network.AddComponent<ApiRequester>();
		network.AddComponent<Drarivan.Networking.HTTP>();
		network.SetActive(true);
		new GameObject("YoumeIMController").AddComponent<YoumeIMController>();
		EngineHost.Step();
		WebRequest.sInstance.CreateUserData();
		StepUntil(() => WebRequest.sInstance.m_CreateFlag);
		m_Server.store.Get(PlayerController.GetUserId()).island = new UserState.Island { name = "Tama" };

		// The island: its UI holds the chat, laid out as its prefab is (host/Scenes.cs); its controllers, the
		// player at the chat's level.
		GameObject prefabs = new GameObject("Prefabs");
		prefabs.SetActive(false);
		GameObject chatObject = new GameObject("JalrizoChatDialog");
		chatObject.SetActive(false);
		chatObject.transform.parent = UIController.sInstance.transform;
		JalrizoChatDialog chat = chatObject.AddComponent<JalrizoChatDialog>();
		chat.m_SlotPrefab_MyTexts = new List<GameObject> { new GameObject("ChatMyText") };
		chat.m_SlotPrefab_OtherTexts = new List<GameObject> { new GameObject("ChatOtherText") };
		foreach (GameObject slot in new GameObject[] { chat.m_SlotPrefab_MyTexts[0], chat.m_SlotPrefab_OtherTexts[0] })
		{
			slot.transform.parent = prefabs.transform;
			UIController.MakePlaceholder(slot.AddComponent<JalrizoChatMessageSlot>());
			slot.GetComponent<JalrizoChatMessageSlot>().m_SlotSize = new Vector2(600f, 60f);
		}
		UIController.MakePlaceholder(chat);
		foreach (MonoBehaviour part in chatObject.GetComponentsInChildren<MonoBehaviour>(true))
		{
			UIController.MakePlaceholder(part);
		}
		chat.m_TimeSlot.m_IsSystemMsgSlot = true;
		chatObject.SetActive(true);
		new GameObject("GameController").AddComponent<GameController>().gameObject.SetActive(false);
		GameObject playerObject = new GameObject("PlayerController");
		playerObject.SetActive(false);
		PlayerController player = playerObject.AddComponent<PlayerController>();
		player.m_ItemList = GameController.sInstance.m_ItemList;
		player.m_LvController = GameController.sInstance.m_LevelController;
		playerObject.AddComponent<ShopLevelController>();
		playerObject.AddComponent<MapController>();
		playerObject.SetActive(true);
		PlayerController.SetLevel(YoumeIMController.ENALBE_CHAT_FUNCTION_PLAYER_LEVEL);

		// The chat waits for the game's login before it logs in to the chat service.
		StepUntil(() => chat.m_MessageBoxContentLabel.text == GameString.GetString("ChatDialog_InitFail_DrarivanLogin"));
		Assert.True(chat.m_MessageBox.activeSelf);
		Assert.False(YoumeIMController.I.IsJoinRoom);
		bool loggedIn = false;
		WebRequest.sInstance.GetUserData(result => loggedIn = true, null);
		StepUntil(() => YoumeIMController.I.IsJoinRoom);
		EngineHost.Step();
		Assert.True(loggedIn);
		Assert.True(chatObject.activeSelf);
		Assert.Equal(PlayerController.GetUserId().ToString(), YoumeIMController.I.SenderID);

		// Another player, in the same room, writes: the message shows in the chat.
		IMAPI other = new IMAPI();
		other.Init(string.Empty, string.Empty);
		other.Login("9001", string.Empty, string.Empty);
		other.JoinChatRoom(YoumeIMController.I.PublicRoomID);
		YoumeIMController.PlayerMsgData hello = new YoumeIMController.PlayerMsgData();
		hello.m_Lv = 20;
		hello.m_Nickname = "Mike";
		hello.m_Content = "Hello";
		string text;
		hello.Serialize(out text);
		ulong requestId = 0;
		Assert.Equal(ErrorCode.Success, other.SendTextMessage(YoumeIMController.I.PublicRoomID, ChatType.RoomChat, text, ref requestId));
		EngineHost.Step();
		Assert.Equal(1, YoumeIMController.I.GetMessageCount());
		JalrizoChatMessageSlot shown = Array.Find(chat.m_ScrollObj.GetComponentsInChildren<JalrizoChatMessageSlot>(), s => s.RequestID == requestId);
		Assert.NotNull(shown);
		Assert.Equal("Mike", shown.m_NicknameLabel.text);
		Assert.Equal("Hello", shown.m_MessageLabel.text);

		// The player's own message (what the chat's send builds) goes to the room; the day's present is then
		// there to take, once.
		Assert.False(chat.m_PresentBtn.gameObject.activeSelf);
		YoumeIMController.PlayerMsgData mine = new YoumeIMController.PlayerMsgData();
		mine.m_Lv = YoumeIMController.GetPlayerLevel();
		mine.m_Nickname = YoumeIMController.GetPlayerNickname();
		mine.m_Content = "Hi Mike";
		mine.Serialize(out text);
		Assert.True(YoumeIMController.I.SendTextPublicMessage(text));
		EngineHost.Step();
		Assert.Equal(2, YoumeIMController.I.GetMessageCount());
		Assert.Equal("Tama", YoumeIMController.GetPlayerNickname());
		Assert.True(chat.m_PresentBtn.gameObject.activeSelf);
		long money = PlayerController.GetMoney();
		Press(chat.ButtonReleased, "PresentButton");
		Assert.Equal(money + JalrizoChatDialog.SEND_DAILY_MSG_BONUS_COIN, PlayerController.GetMoney());
		Assert.False(chat.m_PresentBtn.gameObject.activeSelf);
		Press(chat.ButtonReleased, "PresentButton");
		Assert.Equal(money + JalrizoChatDialog.SEND_DAILY_MSG_BONUS_COIN, PlayerController.GetMoney());
		other.Logout();
		Assert.Empty(m_Exceptions);
	}

	[Fact]
	public void Chat_OnTheIsland_AMessageTypedIsSent_AndShownAsASlot()
	{
		// A player at the chat's level whose island has a name, on the island as the host builds it.
		m_Server = new Server(Server.DEFAULT_PORT, Path.Combine(m_Folder, "GameServerState"));
		m_Server.Start();
		IslandSwitchScene.Register();
		IslandSwitchScene.NewDevice();
		m_Server.store.Get(PlayerController.GetUserId()).island = new UserState.Island { name = "Tama" };
		SaveDataModel_2 save = IslandSwitchScene.PastTutorials();
		save.m_commonData.user.level = YoumeIMController.ENALBE_CHAT_FUNCTION_PLAYER_LEVEL;
		IslandSwitchScene.StartIsland(save);
		IslandSwitchScene.StepUntil(() => YoumeIMController.I.IsJoinRoom);
		JalrizoChatDialog chat = JalrizoChatDialog.I;

		// The simple mode's send button opens the full mode's keyboard; the message typed goes to the room and
		// shows in the list, under the player's island name.
		IslandSwitchScene.TapUI(chat.m_SimpleModeGroup.transform.Find("SimSendTextButton"));
		EngineHost.Step(2);
		Assert.True(chat.m_FullModeGroup.activeSelf);
		Assert.True(EngineHost.Type("Hello island"));
		IslandSwitchScene.StepUntil(() => YoumeIMController.I.GetMessageCount() == 1);
		EngineHost.Step(2);
		JalrizoChatMessageSlot shown = Array.Find(chat.m_ScrollObj.GetComponentsInChildren<JalrizoChatMessageSlot>(), slot => slot.m_MessageLabel.text == "Hello island");
		Assert.NotNull(shown);
		Assert.Equal("Tama", shown.m_NicknameLabel.text);
		Assert.Empty(m_Exceptions);
	}
}
