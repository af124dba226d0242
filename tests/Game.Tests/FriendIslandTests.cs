using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Threading;
using Drarivan.Models;
using Drarivan.Networking;
using GameServer;
using UnityEngine;
using Xunit;

/// <summary>
/// Part P09: visiting a friend's island, as the game joins it: FriendIslandController.MoveIsland loads the
/// SwitchFriendIsland scene, whose FriendIslandSwitch fetches the friend's save from the game-server
/// stand-in and starts the island scene on it; BackToHome brings the player's own island back. Each user
/// is a device of its own (an engine reset: no session cookie, no prefs).
/// </summary>
public class FriendIslandTests : IDisposable
{
	private readonly string m_Folder;
	private readonly Server m_Server;

	public FriendIslandTests()
	{
		m_Folder = Path.Combine(Path.GetTempPath(), "FriendIslandTests-" + Guid.NewGuid().ToString("N"));
		m_Server = new Server(Server.DEFAULT_PORT, m_Folder);
		m_Server.Start();
		IslandSwitchScene.Register();
	}

	public void Dispose()
	{
		EngineHost.Reset();
		SaveDataManager.SetFriendSaveData(false);
		m_Server.Stop();
		Directory.Delete(m_Folder, true);
	}

	private static void StepUntil(Func<bool> done)
	{
		Stopwatch watch = Stopwatch.StartNew();
		while (!done() && watch.ElapsedMilliseconds < 20000)
		{
			EngineHost.Step();
			Thread.Sleep(5);
		}
		Assert.True(done());
	}

	/// <summary>
	/// A new device makes its account (/user/create) and plays an island that holds item on cell; the save is
	/// backed up to the server (/save/backupdivided).
	/// </summary>
	private static int NewPlayer(ItemList item, Vector2Int cell)
	{
		IslandSwitchScene.NewDevice();
		SaveDataModel_2 save = new SaveDataModel_2();
		save.m_firstIslandData.objects.Add(new SaveDataModel_2.ObjectData { x = cell.x, y = cell.y, item = (int)item });
		IslandSwitchScene.WriteSave(save);
		SaveDataManager.Backup(SaveDataManager.GetAllSaveData());
		StepUntil(() => !UIController.sInstance.m_NetworkConnectPanel.activeSelf);
		return PlayerController.GetUserId();
	}

	/// <summary>The island shows item on cell (decorations are placed over the frames after the start).</summary>
	private static bool OnIsland(ItemList item, Vector2Int cell)
	{
		EngineHost.Step(5);
		return Array.Exists(GameController.sInstance.m_Game.GetComponentsInChildren<ObjectManager>(), o => o.m_Item == item && o.m_Coord == cell);
	}

	[Fact]
	public void VisitAFriendsIsland_ShowsTheirSave_AndBackHomeTheOwnIslandIsIntact()
	{
		Vector2Int friendCell = new Vector2Int(15, 5);
		Vector2Int myCell = new Vector2Int(14, 4);
		int friendId = NewPlayer(ItemList.TULIP, friendCell);
		int myId = NewPlayer(ItemList.WHITEBENCH, myCell);

		// The player's own island, loaded the way the island switch loads it.
		EngineHost.LoadScene(IslandSwitchScene.SWITCH);
		StepUntil(IslandSwitchScene.IslandLoaded);
		Assert.False(FriendIslandController.In());
		Assert.True(OnIsland(ItemList.WHITEBENCH, myCell));

		// To the friend's island: its save (fetched from the server) is the one built.
		FriendListDetailModel detail = new FriendListDetailModel { userId = friendId, name = "friend" };
		FriendIslandController.MoveIsland(friendId.ToString(), detail, false);
		EngineHost.Step();
		StepUntil(IslandSwitchScene.IslandLoaded);
		Assert.True(FriendIslandController.In());
		Assert.True(SaveDataManager.IsFriendSaveData());
		Assert.Equal(friendId, FriendIslandController.GetFriendUserId());
		Assert.True(OnIsland(ItemList.TULIP, friendCell));
		Assert.False(OnIsland(ItemList.WHITEBENCH, myCell));
		Assert.Equal(myId, PlayerController.GetUserId());

		// Nothing of the friend's island is saved as the player's; the player's own waits aside.
		GameController.SaveAll();
		Assert.Contains(FriendIslandController.GetMyIslandData().m_firstIslandData.objects, o => o.item == (int)ItemList.WHITEBENCH);

		// Back home: the player's own island, as it was saved.
		FriendIslandController.BackToHome();
		EngineHost.Step();
		StepUntil(IslandSwitchScene.IslandLoaded);
		Assert.False(FriendIslandController.In());
		Assert.Equal(0, FriendIslandController.GetFriendUserId());
		Assert.True(OnIsland(ItemList.WHITEBENCH, myCell));
		Assert.False(OnIsland(ItemList.TULIP, friendCell));
		Dictionary<Vector2Int, int> saved = SaveDataManager.GetObjectList(MAP_TYPE.FIRST_MAP);
		Assert.Equal((int)ItemList.WHITEBENCH, saved[myCell]);
		Assert.False(saved.ContainsKey(friendCell));
	}

	[Fact]
	public void NamingTheIsland_InItsTutorial_ClosesTheDialog_AndTheNameIsThePlayersIsland()
	{
		// A player at the naming tutorial's level, back at its wait for the name (the ship opens the dialog again).
		IslandSwitchScene.NewDevice();
		SaveDataModel_2 save = IslandSwitchScene.PastTutorials("Tutorial_InputIslandName");
		save.m_commonData.user.level = 8;
		TutorialSaveManager.SetCurrentTutorialSubState("Friend", (int)Tutorial_InputIslandName.StateList.WAIT_OPEN_DIALOG);
		IslandSwitchScene.StartIsland(save);
		Assert.Null(PlayerController.sInstance.m_MyIslandInfo);
		IslandSwitchScene.TapOn(ShipController.I.transform.Find("ShipObject"));
		UpdateIslandNameDialog dialog = UIController.GetDialog<UpdateIslandNameDialog>("DialogIslandName");
		StepUntil(() => dialog.GetState() == PanelState.OPENED);

		// The name typed and registered (/friendisland/create): the dialog closes, the tutorial goes on.
		Register(dialog, "Vdisle");
		Assert.Equal("Vdisle", PlayerController.sInstance.m_MyIslandInfo.friendDetail.name);
		Assert.Equal("Vdisle", m_Server.store.Get(PlayerController.GetUserId()).island.name);
		Assert.True(FriendIslandController.HasRegisterFinished);
	}

	/// <summary>The name typed in the open name dialog and registered (/friendisland/create): the dialog closes.</summary>
	private static void Register(UpdateIslandNameDialog dialog, string name)
	{
		IslandSwitchScene.TapUI(dialog.transform.Find("NameInputButton"));
		EngineHost.Step(2);
		Assert.True(EngineHost.Type(name));
		IslandSwitchScene.TapUI(dialog.transform.Find("RegisterButton"));
		StepUntil(() => !dialog.gameObject.activeSelf);
	}

	[Fact]
	public void NamingTutorial_TheShipTappedDuringItsFirstSpeech_OnlyEndsIt_ThenItsDialogNamesTheIslandOnce_AndItEnds()
	{
		// The naming tutorial from its start: the ship docks, the first speech comes over its dark screen, and the
		// player taps the ship then: the speech ends, no name dialog opens.
		IslandSwitchScene.NewDevice();
		SaveDataModel_2 save = IslandSwitchScene.PastTutorials("Tutorial_InputIslandName");
		save.m_commonData.user.level = 8;
		IslandSwitchScene.StartIsland(save);
		Tutorial_InputIslandName tutorial = TutorialController.GetTutorial<Tutorial_InputIslandName>();
		StepUntil(() => tutorial.Progress == (int)Tutorial_InputIslandName.StateList.EP_SPEECH22 && SpeechManager.m_SpeechingFlag);
		Transform ship = ShipController.I.transform.Find("ShipObject");
		IslandSwitchScene.TapOn(ship);
		StepUntil(() => tutorial.Progress == (int)Tutorial_InputIslandName.StateList.SPEECH1);
		UpdateIslandNameDialog dialog = UIController.GetDialog<UpdateIslandNameDialog>("DialogIslandName");
		Assert.False(dialog.gameObject.activeSelf);

		// Its own dialog asks for the name, once; the name registered, its speeches, and the ship it points at.
		StepUntil(() => SpeechManager.m_SpeechingFlag);
		IslandSwitchScene.TapOn(ship);
		StepUntil(() => dialog.GetState() == PanelState.OPENED);
		Register(dialog, "Vdisle");
		Assert.Equal("Vdisle", m_Server.store.Get(PlayerController.GetUserId()).island.name);
		Assert.True(FriendIslandController.HasRegisterFinished);
		while (tutorial.Progress < (int)Tutorial_InputIslandName.StateList.WAIT_PUSH_BUTTON)
		{
			StepUntil(() => SpeechManager.m_SpeechingFlag || tutorial.Progress == (int)Tutorial_InputIslandName.StateList.WAIT_PUSH_BUTTON);
			IslandSwitchScene.TapOn(ship);
		}
		IslandSwitchScene.TapOn(ship);
		StepUntil(() => UIController._GetDialog("DialogMoveFriendIsland").activeSelf);
		Assert.True(TutorialSaveManager.IsTutorialEnd("InputIslandName"));
		Assert.False(dialog.gameObject.activeSelf);
	}
}

/// <summary>
/// The scenes of the island switch, as the host program lays them out (Host.Scenes): SwitchFriendIsland holds the
/// services and FriendIslandSwitch with its loading meter; game_newIsland, loaded under it, holds the island.
/// </summary>
internal static class IslandSwitchScene
{
	public const string SWITCH = Host.Scenes.SWITCH_ISLAND;
	public const string ISLAND = Host.Scenes.ISLAND;

	public static void Register()
	{
		Host.Scenes.Register();
	}

	/// <summary>The switch scene has gone and the island it loaded has started.</summary>
	public static bool IslandLoaded()
	{
		return UnityEngine.Object.FindObjectOfType<FriendIslandSwitch>() == null && GameController.sInstance != null && SaveDataManager.LoadFinishFlag;
	}

	/// <summary>
	/// Steps frames until done, failing when nothing comes of it in 30 seconds and 3,000 frames (so a loaded
	/// machine's slow frames don't cut short what takes game time).
	/// </summary>
	public static void StepUntil(Func<bool> done)
	{
		Stopwatch watch = Stopwatch.StartNew();
		for (int frames = 0; !done(); frames++)
		{
			Assert.True(watch.ElapsedMilliseconds < 30000 || frames < 3000, "no answer");
			EngineHost.Step();
			Thread.Sleep(1);
		}
	}

	/// <summary>
	/// A new device, as the boot scene holds its screen and network objects, whose account is made on the server
	/// (/user/create).
	/// </summary>
	public static void NewDevice()
	{
		EngineHost.Reset();
		SaveDataManager.SetFriendSaveData(false);
		PlayerController.m_UserId = 0;
		GameObject ui = new GameObject("UIRoot");
		ui.AddComponent<DialogManager>();
		ui.AddComponent<BackGroundAnimation>();
		ui.AddComponent<UIController>();
		GameObject network = new GameObject("Network");
		network.SetActive(false);
		network.AddComponent<Credentials>().m_hostType = Credentials.HostType.LOCAL;
		network.AddComponent<HTTPRequest2>();
		network.AddComponent<WebRequest>();
		network.AddComponent<ApiRequester>();
		network.AddComponent<Drarivan.Networking.HTTP>();
		network.SetActive(true);
		EngineHost.Step();
		WebRequest.sInstance.CreateUserData();
		StepUntil(() => WebRequest.sInstance.m_CreateFlag);
	}

	/// <summary>As a new process: the server's clock is asked again.</summary>
	public static void ForgetServerClock()
	{
		foreach (string name in new string[] { "server_time", "request_count" })
		{
			typeof(ServerStatusController).GetField(name, BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, 0);
		}
	}

	/// <summary>A new save whose island has finished every tutorial but those kept (it lists them by class name).</summary>
	public static SaveDataModel_2 PastTutorials(params string[] keep)
	{
		SaveDataModel_2 save = new SaveDataModel_2();
		foreach (Type type in typeof(TutorialBase).Assembly.GetTypes())
		{
			if (type.IsSubclassOf(typeof(TutorialBase)) && type.Name.StartsWith("Tutorial_") && Array.IndexOf(keep, type.Name) < 0)
			{
				save.m_firstIslandData.tutorialEnd.Add(type.Name.Replace("Tutorial_", string.Empty));
			}
		}
		return save;
	}

	/// <summary>The save (its common part and first island) kept on the device as the player's.</summary>
	public static void WriteSave(SaveDataModel_2 save)
	{
		SaveDataManager.WriteStringData(Drarivan.JSONSerializer.Serialize(save.m_commonData), new List<UserBackupIslandModel>
		{
			new UserBackupIslandModel { islandId = 1, data = Drarivan.JSONSerializer.Serialize(save.m_firstIslandData) },
		});
		PrefsAccessor.SetFirstActive(true);
	}

	/// <summary>
	/// The device's save is the save, and the island starts on it by the island switch; what its start opens over
	/// it (the login bonus, the news) is closed.
	/// </summary>
	public static void StartIsland(SaveDataModel_2 save)
	{
		WriteSave(save);
		EngineHost.LoadScene(SWITCH);
		StepUntil(IslandLoaded);
		LoginBonusTests.CloseStartDialogs();
	}

	/// <summary>A finger on the island's object: the view centred on it, a tap on its point of the screen.</summary>
	public static void TapOn(Transform target)
	{
		GameCamera.InstantMove(target.position);
		EngineHost.Step();
		Vector3 screen = GameController.sInstance.m_MainCamera.WorldToScreenPoint(target.position);
		EngineHost.Tap(new Vector2(screen.x, screen.y));
		EngineHost.Step(2);
	}

	/// <summary>A tutorial's speech takes a tap of its own (its dark screen holds the touch).</summary>
	public static void EndSpeech()
	{
		while (SpeechManager.m_SpeechingFlag)
		{
			EngineHost.Tap(new Vector2(10f, 10f));
			EngineHost.Step(3);
		}
	}

	/// <summary>A finger on the screen's (the UI camera's) object.</summary>
	public static void TapUI(Transform target)
	{
		Vector3 screen = UIController.sInstance.m_UICamera.WorldToScreenPoint(target.position);
		EngineHost.Tap(new Vector2(screen.x, screen.y));
	}
}
