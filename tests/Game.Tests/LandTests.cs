using System;
using System.Diagnostics;
using System.IO;
using System.Threading;
using GameServer;
using UnityEngine;
using Xunit;

/// <summary>
/// The first island's lands as the host program builds them (loaded under the island switch) against the game-server
/// stand-in on this machine: the extension spots ExtendFieldManager reads (the bridge and staircase of signboard 4, the
/// sandy beach of signboard 7), opened by a tap on them for their price and in their time, and the goddess statue a new
/// island holds on its third land, which Tutorial_HowToGoddess shows once the staircase is open.
/// </summary>
public class LandTests : IDisposable
{
	private readonly string m_Folder;
	private readonly Server m_Server;

	public LandTests()
	{
		m_Folder = Path.Combine(Path.GetTempPath(), "LandTests-" + Guid.NewGuid().ToString("N"));
		m_Server = new Server(Server.DEFAULT_PORT, Path.Combine(m_Folder, "GameServerState"));
		m_Server.Start();
		IslandSwitchScene.Register();
	}

	public void Dispose()
	{
		EngineHost.Reset();
		m_Server.Stop();
		Directory.Delete(m_Folder, true);
	}

	/// <summary>A player past the tutorials (but those kept) on the island, at the level with the coins.</summary>
	private static void StartIsland(int level, int money, params string[] keep)
	{
		IslandSwitchScene.ForgetServerClock();
		IslandSwitchScene.NewDevice();
		SaveDataModel_2 save = IslandSwitchScene.PastTutorials(keep);
		save.m_commonData.user.level = level;
		save.m_commonData.user.money = money;
		IslandSwitchScene.StartIsland(save);
	}

	/// <summary>The island's clock (the server's time) moves on by the seconds.</summary>
	private static void Later(int seconds)
	{
		long now = new DateTimeOffset(ServerStatusController.GetCurrentServerTime()).ToUnixTimeSeconds();
		ServerStatusController.SetServerTime((int)now + seconds);
	}

	/// <summary>A tap on the extension spot, and yes to its price.</summary>
	private static void TapAndAgree(ExtendFieldManager spot)
	{
		IslandSwitchScene.TapOn(spot.transform);
		EngineHost.Step(3);
		YesNoDialog dialog = UIController.GetDialog<YesNoDialog>("DialogYesNo");
		Assert.True(dialog.gameObject.activeSelf);
		dialog.ButtonReleased(new GameObject("ButtonOK").AddComponent<ButtonManager>());
		EngineHost.Step(8);
	}

	private static void StepUntil(Func<bool> done)
	{
		Stopwatch watch = Stopwatch.StartNew();
		while (!done())
		{
			Assert.True(watch.ElapsedMilliseconds < 30000, "stalled");
			EngineHost.Step();
			Thread.Sleep(1);
		}
	}

	[Fact]
	public void BridgeSpot_Tapped_OpensTheBridgeInItsTime_AndTheCaveBehindItOffersItsRepair()
	{
		StartIsland(20, 600000);
		FirstMapManager map = MapController.sInstance.GetFirstMapManager();
		ExtendFieldManager bridge = map.GetBrokenBridge();
		Assert.False(map.GetBridgeObj().activeSelf);

		// Tapped and agreed, the bridge (field 20) is paid and under way for a day.
		TapAndAgree(bridge);
		Assert.Equal(100000, PlayerController.GetMoney());
		Assert.True(bridge.m_IsExtending);
		Assert.InRange(bridge.GetDiffTime(), 24 * 60 * 60 - 2, 24 * 60 * 60);

		// A day on, the bridge stands in the broken one's place, and the second land's middle is open.
		Later(24 * 60 * 60 + 1);
		EngineHost.Step(2);
		Assert.True(bridge.HasOpenedBridge());
		Assert.False(bridge.gameObject.activeSelf);
		Assert.True(map.GetBridgeObj().activeSelf);
		Assert.True(MapController.sInstance.GetMapGrid(new Vector2Int(14, 20)).m_IsExtended);

		// The explorer's cave, which waits for the bridge, offers its repair.
		IslandSwitchScene.TapOn(UnityEngine.Object.FindObjectOfType<BrokenExplorerCave>().transform);
		EngineHost.Step(3);
		Assert.True(UIController.GetDialog<ExtendBuildingDialog>("DialogExtendBuilding").gameObject.activeSelf);
	}

	[Fact]
	public void BridgeOpen_AtTheNextStart_StandsWithNoBrokenBridgeToTap()
	{
		StartIsland(40, 5000000);
		FirstMapManager map = MapController.sInstance.GetFirstMapManager();
		TapAndAgree(map.GetBrokenBridge());
		Later(24 * 60 * 60 + 1);
		EngineHost.Step(2);
		GameController.SaveAll();

		// Started again, the bridge stands and its broken spot (whose next field would be the staircase's) is gone.
		IslandSwitchScene.StartIsland(SaveDataManager.GetSaveData());
		map = MapController.sInstance.GetFirstMapManager();
		Assert.True(map.GetBridgeObj().activeSelf);
		Assert.False(map.GetBrokenBridge().gameObject.activeSelf);
		Assert.False(map.GetStaircaseObj().activeSelf);
		Assert.True(map.GetBrokenStaircase().gameObject.activeSelf);
	}

	[Fact]
	public void BeachSpot_Tapped_OpensTheSeasideRows()
	{
		StartIsland(24, 1000000);
		ExtendFieldManager beach = MapController.sInstance.GetFirstMapManager().GetBrokenSandyBeach();
		Assert.Equal(0, MapController.sInstance.GetCurMapSize().minRow);

		// The beach (field 35) costs its million and takes no time: a second on, the rows in front of the first land are open.
		TapAndAgree(beach);
		Assert.Equal(0, PlayerController.GetMoney());
		Later(1);
		EngineHost.Step(2);
		Assert.True(beach.HasOpenedBeach());
		Assert.False(beach.gameObject.activeSelf);
		Assert.Equal(-MapControllerConstant.FIRST_SEASIDE_ROWS, MapController.sInstance.GetCurMapSize().minRow);
	}

	[Fact]
	public void NewIslandsStatue_OnTheThirdLand_IsShownByHowToGoddessOnceTheStaircaseIsOpen()
	{
		// A new device's first island.
		IslandSwitchScene.ForgetServerClock();
		IslandSwitchScene.NewDevice();
		EngineHost.LoadScene(IslandSwitchScene.SWITCH);
		StepUntil(IslandSwitchScene.IslandLoaded);
		LoginBonusTests.CloseStartDialogs();
		Transform statue = GameController.sInstance.m_Game.transform.Find("GODDESSSTATUES");
		Assert.NotNull(statue);
		Assert.Equal(MapController.AREA.UPPER, MapController.sInstance.GetArea(statue.GetComponent<ObjectManager>().m_Coord));
		Assert.False(statue.GetComponent<Collider>().enabled);

		// At level 40 the bridge, then the staircase (signboard 4's fields 20 and 21), are opened in their time.
		PlayerController.SetLevel(40);
		PlayerController.SetMoney(3500000);
		FirstMapManager map = MapController.sInstance.GetFirstMapManager();
		map.GetBrokenBridge().RequestStartExtend();
		Later(24 * 60 * 60 + 1);
		EngineHost.Step(2);
		map.GetBrokenStaircase().RequestStartExtend();
		Later(42 * 60 * 60 + 1);
		EngineHost.Step(2);
		Assert.True(map.GetBrokenStaircase().HasOpenedStaircase());
		Assert.True(statue.GetComponent<Collider>().enabled);

		// The tutorial tells of the statue (a tap a speech or dialog) and points its arrow at it.
		Tutorial_HowToGoddess tutorial = TutorialController.GetTutorial<Tutorial_HowToGoddess>();
		Stopwatch watch = Stopwatch.StartNew();
		while (tutorial.Progress < 4)
		{
			Assert.True(watch.ElapsedMilliseconds < 30000, "stalled at " + tutorial.Progress);
			EngineHost.Tap(new Vector2(10f, 10f));
			EngineHost.Step(10);
		}
		EngineHost.Step(30);
		Assert.Equal(statue.position + new Vector3(0f, 6f, -5f), TutorialController.sInstance.transform.Find("HowToGoddess/GameArrow(Clone)").position);

		// Its tap ends the tutorial.
		IslandSwitchScene.TapOn(statue);
		EngineHost.Step(3);
		Assert.True(TutorialController.IsTutorialEnd("HowToGoddess"));
	}
}
