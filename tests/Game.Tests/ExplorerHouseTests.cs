using System;
using System.IO;
using System.Reflection;
using GameServer;
using UnityEngine;
using Xunit;

/// <summary>
/// The explorer's cave and house, the butterflies over the flower beds and the island's sky, on the island as the
/// host program builds it (loaded under the island switch) against the game-server stand-in on this machine.
/// </summary>
public class ExplorerHouseTests : IDisposable
{
	private const BindingFlags FIELDS = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;

	private readonly string m_Folder;
	private readonly Server m_Server;

	public ExplorerHouseTests()
	{
		m_Folder = Path.Combine(Path.GetTempPath(), "ExplorerHouseTests-" + Guid.NewGuid().ToString("N"));
		m_Server = new Server(Server.DEFAULT_PORT, Path.Combine(m_Folder, "GameServerState"));
		m_Server.Start();
		IslandSwitchScene.Register();
	}

	public void Dispose()
	{
		EngineHost.FrameTime = 1f / 30f;
		EngineHost.Reset();
		m_Server.Stop();
		Directory.Delete(m_Folder, true);
	}

	/// <summary>A save past the tutorials at level 20, with the bridge to the cave open (extension area 20).</summary>
	private static SaveDataModel_2 Level20Save()
	{
		SaveDataModel_2 save = IslandSwitchScene.PastTutorials();
		save.m_commonData.user.level = 20;
		save.m_firstIslandData.map.extend_area.Add(20);
		return save;
	}

	private static GameObject Part(string field)
	{
		return (GameObject)typeof(ExplorerController).GetField(field, FIELDS).GetValue(ExplorerController.sInstance);
	}

	[Fact]
	public void CaveRepair_UnderWayAndFinished_IsKeptAcrossARestart()
	{
		IslandSwitchScene.NewDevice();
		SaveDataModel_2 save = Level20Save();
		save.m_commonData.user.money = 5000;
		IslandSwitchScene.StartIsland(save);
		IslandSwitchScene.TapOn(Part("m_BrokenCave").transform);
		EngineHost.Step(3);
		UIController.GetDialog<ExtendBuildingDialog>("DialogExtendBuilding").ButtonReleased(new GameObject("ConsumeButton").AddComponent<ButtonManager>());
		Assert.Equal(2000, PlayerController.GetMoney());
		GameController.SaveAll();

		// Restarted under way: the repair goes on (no new offer, the coins stay paid).
		IslandSwitchScene.StartIsland(SaveDataManager.GetSaveData());
		ExtendBuildingObject repair = Part("m_BrokenCave").GetComponent<ExtendBuildingObject>();
		Assert.True(repair.IsExtending());
		Assert.Equal(2000, PlayerController.GetMoney());

		// Its time over, the house stands, and still does after the next restart.
		EngineHost.FrameTime = 305f;
		EngineHost.Step(2);
		EngineHost.FrameTime = 1f / 30f;
		GameController.SaveAll();
		IslandSwitchScene.StartIsland(SaveDataManager.GetSaveData());
		Assert.False(Part("m_BrokenCave").activeSelf);
		Assert.True(Part("m_ExplorerHouse").activeSelf);
	}

	[Fact]
	public void ExplorerHouse_SendsTheExplorerWithATool_AndBackATapTakesWhatItFound()
	{
		IslandSwitchScene.NewDevice();
		SaveDataModel_2 save = Level20Save();
		save.m_commonData.explorer.brokenInfo.hasExtended = true;
		save.m_commonData.user.items = new int[(int)ItemList.EXPLORERTIMBER + 1];
		save.m_commonData.user.items[(int)ItemList.EXPLORERTIMBER] = 1;
		IslandSwitchScene.StartIsland(save);

		// The house's popup offers the timber; tapped, the explorer goes out with it.
		IslandSwitchScene.TapOn(Part("m_ExplorerHouse").transform);
		ExplorerPopup popup = UIController.sInstance.GetComponentInChildren<ExplorerPopup>();
		Assert.True(popup.IsOpened());
		IslandSwitchScene.TapUI(popup.transform.Find("ItemBox/0/EXPLORERTIMBER"));
		EngineHost.Step(3);
		Assert.False(popup.IsOpened());
		Assert.Equal(0, PlayerController.GetItemCount(ItemList.EXPLORERTIMBER));
		ExplorerModel.ExploringInfo trip = SaveDataManager.GetSaveData().m_commonData.explorer.exploringInfo;
		Assert.True(trip.isExploring);
		Assert.Equal(ExplorerParameterSettings.EXPLORING_FIND_COUNT, trip.deliverables.Count);

		// Its time over (the trip started that long ago), a tap takes what it found.
		trip.time = (GameController.GetNowTime() - (ExplorerParameterSettings.EXPLORING_TIME + 1) * TimeSpan.TicksPerSecond).ToString();
		IslandSwitchScene.TapOn(Part("m_ExplorerHouse").transform);
		foreach (string find in trip.deliverables)
		{
			Assert.True(PlayerController.GetItemCount(GameController.GetItemNameByName(find)) > 0);
		}
		Assert.False(SaveDataManager.GetSaveData().m_commonData.explorer.exploringInfo.isExploring);
	}

	[Fact]
	public void Butterfly_ComesToAPlacedFlowerBed()
	{
		IslandSwitchScene.NewDevice();
		SaveDataModel_2 save = Level20Save();
		save.m_firstIslandData.objects.Add(new SaveDataModel_2.ObjectData { x = 16, y = 8, item = (int)ItemList.FLOWERBED });
		IslandSwitchScene.StartIsland(save);
		IslandSwitchScene.StepUntil(() => AnimalController.sInstance.m_ButterflyBox.childCount > 0);
		Vector3 bed = GameController.sInstance.m_FlowerBedBox.transform.GetChild(0).position;
		Assert.Equal(bed + Vector3.up * 2.5f, AnimalController.sInstance.m_ButterflyBox.GetChild(0).position);
	}

	[Fact]
	public void Sky_CloudsDrift_AndTheWeathercockTurns()
	{
		IslandSwitchScene.NewDevice();
		IslandSwitchScene.StartIsland(Level20Save());
		WeatherCock cock = UnityEngine.Object.FindObjectOfType<WeatherCock>();
		Quaternion start = cock.transform.rotation;
		EngineHost.Step(60);
		Assert.NotEqual(start, cock.transform.rotation);
		foreach (Cloud cloud in UnityEngine.Object.FindObjectsOfType<Cloud>())
		{
			Assert.True(cloud.GetComponent<Animation>().isPlaying);
		}
	}
}
