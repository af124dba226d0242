using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using GameServer;
using UnityEngine;
using Xunit;

/// <summary>
/// The flower book's records in the save's common part, on the island as the host program builds it against the
/// game-server stand-in on this machine: a flower picked from a bed is counted, and the count goes on after a restart.
/// </summary>
public class FlowerSaveTests : IDisposable
{
	private readonly string m_Folder;
	private readonly Server m_Server;

	public FlowerSaveTests()
	{
		m_Folder = Path.Combine(Path.GetTempPath(), "FlowerSaveTests-" + Guid.NewGuid().ToString("N"));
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

	/// <summary>The seed sown from the bed's popup, its time passed, the flower picked by a tap (the flower given, if any,
	/// stands for the one the bed's lot brought).</summary>
	private static ItemList SowAndPick(FlowerBedManager bed, ItemList flower = ItemList.NONE)
	{
		IslandSwitchScene.EndSpeech();
		IslandSwitchScene.TapOn(bed.transform);
		IslandSwitchScene.TapUI(UIController.sInstance.GetComponentsInChildren<Transform>().First(t => t.name == "NORMALFLOWERSEEDA"));
		EngineHost.Step(3);
		long now = new DateTimeOffset(ServerStatusController.GetCurrentServerTime()).ToUnixTimeSeconds();
		ServerStatusController.SetServerTime((int)now + 601);
		EngineHost.Step(2);
		Assert.Equal(FlowerBedManager.GrowState.Bloom, bed.m_GrowState);
		if (flower == ItemList.NONE)
		{
			flower = bed.m_Flower;
		}
		bed.m_Flower = flower;
		IslandSwitchScene.TapOn(bed.transform);
		Assert.Equal(FlowerBedManager.GrowState.NONE, bed.m_GrowState);
		return flower;
	}

	[Fact]
	public void AFlowerPicked_IsCountedInTheSave_AndItsCountGoesOnAfterARestart()
	{
		IslandSwitchScene.ForgetServerClock();
		IslandSwitchScene.NewDevice();
		SaveDataModel_2 save = IslandSwitchScene.PastTutorials();
		save.m_commonData.user.level = 25;
		save.m_commonData.user.items = new int[(int)ItemList.NORMALFLOWERSEEDA + 1];
		save.m_commonData.user.items[(int)ItemList.NORMALFLOWERSEEDA] = 2;
		save.m_firstIslandData.objects.Add(new SaveDataModel_2.ObjectData { x = 12, y = 3, item = (int)ItemList.FLOWERBED });
		save.m_firstIslandData.drarivan.total = 3;
		// A book's entry whose goals were reached (one seen), as the save keeps it.
		save.m_commonData.flowerDictionary["FLORISTCAMELLIAPINK"] = new FlowerDictionaryModel.Info { count = 5, opened = true, isAchieveClearedList = new List<int> { 2, 1 } };
		IslandSwitchScene.StartIsland(save);
		Assert.Equal(new[] { 2, 1 }, FlowerBedController.I.GetFlowerAchieveStateList(ItemList.FLORISTCAMELLIAPINK));

		ItemList flower = SowAndPick(GameController.sInstance.m_FlowerBedBox.GetComponentInChildren<FlowerBedManager>());
		EngineHost.Step(10);
		Assert.True(UIController.GetDialog<NewFlowerDialog>("DialogNewFlower").gameObject.activeSelf);
		UIController.CloseDialogNonAnimation("DialogNewFlower");
		GameController.SaveAll();
		Assert.Equal(1, Drarivan.JSONSerializer.Deserialize<SaveDataModel_2.CommonSaveData>(PlayerPrefs.GetString("savedata_common")).flowerDictionary[flower.ToString()].count);

		// Restarted as a new process (the flower book's singleton empty): the count goes on from the save, and the
		// first pick's dialog does not come again.
		typeof(FlowerBedController).GetField("m_Instance", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, null);
		EngineHost.LoadScene(IslandSwitchScene.SWITCH);
		IslandSwitchScene.StepUntil(IslandSwitchScene.IslandLoaded);
		LoginBonusTests.CloseStartDialogs();
		Assert.False(FlowerBedController.I.IsFirstGet(flower));
		SowAndPick(GameController.sInstance.m_FlowerBedBox.GetComponentInChildren<FlowerBedManager>(), flower);
		EngineHost.Step(10);
		Assert.False(UIController.GetDialog<NewFlowerDialog>("DialogNewFlower").gameObject.activeSelf);
		Assert.Equal(2, FlowerBedController.I.Achieve[flower.ToString()].count);
	}
}
