using System;
using System.IO;
using GameServer;
using UnityEngine;
using Xunit;

/// <summary>
/// The fish book at the fishing place, on the island as the host program builds it: a tap on the book
/// opens its list of the fish table's fish, the player's catches lit, each a button named by its fish.
/// </summary>
public class FishBookTests : IDisposable
{
	private readonly string m_Folder;
	private readonly Server m_Server;

	public FishBookTests()
	{
		EngineHost.Reset();
		m_Folder = Path.Combine(Path.GetTempPath(), "FishBookTests-" + Guid.NewGuid().ToString("N"));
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

	/// <summary>A tap on the book at the fishing place, and the book's list once it is open.</summary>
	private static Transform OpenBook()
	{
		IslandSwitchScene.EndSpeech();
		IslandSwitchScene.TapOn(FishingController.sInstance.m_FishingPoint.transform.Find("Book"));
		EngineHost.Step(30);
		Assert.True(UIController.IsDialogOpened("DialogFishDictionary"));
		return UIController.GetDialog<FishDictionaryDialog>("DialogFishDictionary").m_ScrollObj.transform;
	}

	[Fact]
	public void BookAtTheFishingPlace_ListsTheFishTable_TheCaughtFishLit_EachAButtonNamedByItsFish()
	{
		IslandSwitchScene.NewDevice();
		SaveDataModel_2 save = IslandSwitchScene.PastTutorials();
		save.m_commonData.fishing.brokenInfo.hasExtended = true;
		save.m_commonData.fishing.record["FISHFISHMAIWASHI"] = new FishingModel.FishRecord { count = 1, size = 14f };
		IslandSwitchScene.StartIsland(save);
		EngineHost.Step(30);

		Transform list = OpenBook();
		Assert.Equal(FishingController.sInstance.fishParams.Param.Length, list.childCount);
		Transform sardine = list.Find("FISHFISHMAIWASHI");
		Assert.NotNull(sardine.GetComponent<ButtonManager>());
		Assert.Equal(Color.white, sardine.Find("Fish").GetComponent<exSprite>().color);
		Assert.Equal(Color.black, list.Find("FISHFISHSABA/Fish").GetComponent<exSprite>().color);

		// A fish caught since is lit when the book opens again, which lists each fish once.
		IslandSwitchScene.TapUI(UIController._GetDialog("DialogFishDictionary").transform.Find("CloseButton"));
		IslandSwitchScene.StepUntil(() => !UIController.IsDialogOpened("DialogFishDictionary"));
		FishingController.sInstance.SetFishRecord(FishingController.GetFishParam(ItemList.FISHFISHSABA), 30f, 0);
		list = OpenBook();
		Assert.Equal(FishingController.sInstance.fishParams.Param.Length, list.childCount);
		Assert.Equal(Color.white, list.Find("FISHFISHSABA/Fish").GetComponent<exSprite>().color);
	}
}
