using System;
using System.Collections.Generic;
using System.IO;
using GameServer;
using UnityEngine;
using Xunit;

/// <summary>
/// The second island's extension areas, on the island as the host program builds it (its scene builders,
/// loaded under the island switch) against the game-server stand-in on this machine: their cells closed until
/// extended, the lit area's offer (refused for too few coins), its time kept over a restart and its end, the ruby skip,
/// and the celeb's tutorial's step that points at the first area.
/// </summary>
public class ExtendAreaTests : IDisposable
{
	private static readonly string[] SECOND_ISLAND_TUTORIALS = { "Island2_Opening1", "Island2_Opening2", "Island2_Opening3",
		"Island2_Opening4", "Island2_Opening5", "Island2_Opening6", "Island2_Opening7", "Island2Start5", "UnlockIsland2OrderList",
		"Island2_CruiseShip", "Island2_MakeoverShop", "Island2_DressMaker", "Island2_NewCat", "Island2_Tram" };

	private readonly string m_Folder;
	private readonly Server m_Server;
	private readonly List<string> m_Exceptions = new List<string>();

	public ExtendAreaTests()
	{
		m_Folder = Path.Combine(Path.GetTempPath(), "ExtendAreaTests-" + Guid.NewGuid().ToString("N"));
		m_Server = new Server(Server.DEFAULT_PORT, Path.Combine(m_Folder, "GameServerState"));
		m_Server.Start();
		IslandSwitchScene.Register();
		Application.logMessageReceived += OnLog;
	}

	public void Dispose()
	{
		Application.logMessageReceived -= OnLog;
		CustomerManager.customerData.Clear();
		EngineHost.Reset();
		m_Server.Stop();
		Directory.Delete(m_Folder, true);
	}

	private void OnLog(string message, string stackTrace, LogType type)
	{
		if (type == LogType.Exception)
		{
			m_Exceptions.Add(message + "\n" + stackTrace);
		}
	}

	/// <summary>A level-100 player with these coins, on the first island.</summary>
	private static void StartFirstIsland(int money)
	{
		IslandSwitchScene.ForgetServerClock();
		IslandSwitchScene.NewDevice();
		SaveDataModel_2 save = IslandSwitchScene.PastTutorials();
		save.m_commonData.user.level = 100;
		save.m_commonData.user.money = money;
		IslandSwitchScene.StartIsland(save);
	}

	/// <summary>The second island made and the player there, its tutorials done but the one kept.</summary>
	private static void GoToSecondIsland(string kept)
	{
		SaveDataModel_2 save = SaveDataManager.GetSaveData();
		save.m_commonData.systemData.isCreateSecondMap = true;
		save.m_secondIslandData = new SaveDataModel_2.SecondIslandData();
		save.m_secondIslandData.tutorialEnd.AddRange(Array.FindAll(SECOND_ISLAND_TUTORIALS, name => name != kept));
		Restart();
	}

	/// <summary>The game saved and started again on the second island (as a new process).</summary>
	private static void Restart()
	{
		GameController.SaveAll();
		SaveDataManager.LoadFinishFlag = false;
		GameController.LoadMapNo = (int)MAP_TYPE.SECOND_MAP;
		IslandSwitchScene.ForgetServerClock();
		EngineHost.LoadScene(IslandSwitchScene.SWITCH);
		IslandSwitchScene.StepUntil(() => IslandSwitchScene.IslandLoaded() && PlayerController.sInstance.GetMapType() == MAP_TYPE.SECOND_MAP);
		LoginBonusTests.CloseStartDialogs();
	}

	private static ExtendAreaObject Area(int id)
	{
		return ExtendAreaManager.GetInstance().GetBushObj(id);
	}

	/// <summary>A finger on an area's first block.</summary>
	private static void TapArea(int id)
	{
		IslandSwitchScene.TapOn(Area(id).transform.GetChild(0));
		EngineHost.Step(10);
	}

	private static bool IsOpen(int x, int y)
	{
		return MapController.I.GetMapGrid(new Vector2Int(x, y)).m_IsExtended;
	}

	private static void SayYes()
	{
		UIController.GetDialog<YesNoDialog>("DialogYesNo").ButtonReleased(new GameObject("ButtonOK").AddComponent<ButtonManager>());
		EngineHost.Step(10);
	}

	[Fact]
	public void ExtendArea_LitAreaTapped_OfferedForItsCoins_BegunKeptOverARestart_AtItsEndItsCellsOpenAndStayOpen()
	{
		StartFirstIsland(500);
		GoToSecondIsland(null);
		// The first area (rows 26-27) borders the open rows; the second (28-29) only the first.
		IslandSwitchScene.StepUntil(() => Area(0).CanExtend() == ExtendAreaObject.Type.Enable);
		Assert.Equal(ExtendAreaObject.Type.Disable, Area(1).CanExtend());
		Assert.True(IsOpen(0, 25));
		Assert.False(IsOpen(0, 26));
		Assert.False(IsOpen(31, 29));

		// An area with no open neighbour is not offered.
		TapArea(1);
		Assert.False(UIController.IsDialogOpened("DialogYesNo"));

		// The lit one is offered for its coins; with 500, yes shows the shortage and nothing begins.
		TapArea(0);
		Assert.True(UIController.IsDialogOpened("DialogYesNo"));
		SayYes();
		Assert.True(UIController.IsDialogOpened("DialogCaution"));
		Assert.Equal(ExtendAreaObject.Type.Enable, Area(0).CanExtend());
		UIController.CloseDialog("DialogCaution");
		EngineHost.Step(10);

		PlayerController.AddMoney(1500, true, "test");
		TapArea(0);
		SayYes();
		Assert.Equal(1000, PlayerController.GetMoney());
		Assert.Equal(ExtendAreaObject.Type.Extending, Area(0).CanExtend());
		// Under way, a tap shows its time left (the grow meter) and offers the ruby skip.
		TapArea(0);
		Assert.True(UIController.sInstance.m_GrowMeter.activeSelf);
		Assert.True(UIController.IsDialogOpened("DialogUseRuby"));

		// Kept over a restart; its minute passed while the game was off, it ends at the start.
		Restart();
		Assert.Equal(ExtendAreaObject.Type.Extending, Area(0).CanExtend());
		List<string> times = SaveDataManager.GetSaveData().m_secondIslandData.map.extend_time;
		times[0] = (long.Parse(times[0]) - 61 * TimeSpan.TicksPerSecond).ToString();
		Restart();
		IslandSwitchScene.StepUntil(() => Area(0) == null);
		Assert.True(IsOpen(0, 26));
		Assert.True(IsOpen(31, 27));
		IslandSwitchScene.StepUntil(() => Area(1).CanExtend() == ExtendAreaObject.Type.Enable);

		Restart();
		Assert.Null(Area(0));
		Assert.True(IsOpen(0, 26));
		Assert.False(IsOpen(0, 28));
		Assert.Equal(1, ExtendAreaManager.GetInstance().ExtendedCount());
		Assert.Empty(m_Exceptions);
	}

	[Fact]
	public void ExtendArea_RubySkipTaken_EndsTheExtensionAtOnce()
	{
		StartFirstIsland(5000);
		GoToSecondIsland(null);
		IslandSwitchScene.StepUntil(() => Area(0).CanExtend() == ExtendAreaObject.Type.Enable);
		TapArea(0);
		SayYes();
		TapArea(0);
		// The server took the rubies: the dialog's receiver, the area, skips its time.
		UIController.GetDialog<UseRubyDialog>("DialogUseRuby").UseRubyResult(false);
		IslandSwitchScene.StepUntil(() => Area(0) == null);
		Assert.True(IsOpen(15, 26));
		Assert.Empty(m_Exceptions);
	}

	[Fact]
	public void CelebsTutorial_AtItsBushStep_PointsAtTheFirstArea_AndEndsOnItsTap()
	{
		StartFirstIsland(5000);
		PlayerPrefs.SetInt("TutorialSubState_" + MAP_TYPE.SECOND_MAP + "_Island2Start5", (int)Tutorial_Island2Start5.StateList.WAIT_TAP_EXTENDAREA);
		GoToSecondIsland("Island2Start5");
		Tutorial_Island2Start5 tutorial = null;
		IslandSwitchScene.StepUntil(() => (tutorial = UnityEngine.Object.FindObjectOfType<Tutorial_Island2Start5>()) != null
			&& tutorial.Progress == (int)Tutorial_Island2Start5.StateList.WAIT_TAP_EXTENDAREA && Area(0).GetComponentInChildren<TutorialArrowObject>() != null);
		TapArea(0);
		IslandSwitchScene.StepUntil(() => TutorialController.IsTutorialEnd("Island2Start5"));
		Assert.Empty(m_Exceptions);
	}
}
