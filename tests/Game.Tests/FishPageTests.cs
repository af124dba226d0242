using System;
using System.IO;
using System.Text.Json.Nodes;
using GameServer;
using UnityEngine;
using Xunit;

/// <summary>
/// A fish's page of the fish book, on the island as the host program builds it (its book at the fishing place and
/// its dialogs' prefabs) against the game-server stand-in on this machine.
/// </summary>
public class FishPageTests : IDisposable
{
	private readonly string m_Folder;
	private readonly Server m_Server;

	public FishPageTests()
	{
		m_Folder = Path.Combine(Path.GetTempPath(), "FishPageTests-" + Guid.NewGuid().ToString("N"));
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

	private static bool DialogShows(string name)
	{
		return Singleton<DialogManager>.I.IsDialogShowingForefrontAndStack(name);
	}

	[Fact]
	public void EventFishBook_ARowOpensItsFishsPage_WhoseGoalsTheServerStamps_AndTheServerKeepsTheBook()
	{
		JsonObject parameter = m_Server.Master("parameter").AsObject();
		parameter["EVENT_FISH_DICTIONARY_REMAINING"] = 3600;
		parameter["EVENT_FISH_DICTIONARY"] = JsonNode.Parse("{\"EventName\":\"SUMMER\",\"record\":[]}");
		m_Server.SetMaster("parameter", parameter);
		IslandSwitchScene.NewDevice();
		SaveDataModel_2 save = IslandSwitchScene.PastTutorials();
		save.m_commonData.fishing.brokenInfo.hasExtended = true;
		save.m_firstIslandData.map.extend_area.Add(20);
		FriendIslandController.HasRegisterFinished = true;
		IslandSwitchScene.StartIsland(save);
		EngineHost.Step(60);

		// A 19 cm sardine caught in the event, at the first cast: its size and no-miss goals are reached.
		EventFishDictionaryController.I.SetFishRecord(FishingController.GetFishParam(ItemList.FISHFISHMAIWASHI), 19f, 0);
		IslandSwitchScene.EndSpeech();
		IslandSwitchScene.TapOn(FishDictionaryObject.sInstance.transform);
		IslandSwitchScene.StepUntil(() => DialogShows("DialogEventFishDictionary"));
		Transform rows = UIController.GetDialog<EventFishDictionaryDialog>("DialogEventFishDictionary").m_ScrollObj.transform;
		IslandSwitchScene.StepUntil(() => rows.childCount == FishingController.sInstance.fishParams.Param.Length);
		IslandSwitchScene.TapUI(rows.Find("FISHFISHMAIWASHI/Photo"));
		IslandSwitchScene.StepUntil(() => DialogShows("DialogFishDictionaryDetail"));
		Transform page = UIController._GetDialog("DialogFishDictionaryDetail").transform;
		Assert.Contains("19", page.Find("RecordBg/RecordSizeTitleText/RecordSizeText").GetComponent<TextMeshHelper>().text);
		Assert.Contains(">1<", page.Find("RecordBg/RecordCountTitleText/RecordCountText").GetComponent<TextMeshHelper>().text);

		// The page asks the server to stamp the two goals; the answer's dialog shows, and the book goes to the server.
		IslandSwitchScene.StepUntil(() => DialogShows("DialogFishingAchieveAccept"));
		UserState user = m_Server.store.Get(PlayerController.GetUserId());
		Assert.Equal(new int[] { 0, 3, 3 }, user.eventFishGoals["SUMMER_" + GameController.GetItemParam(ItemList.FISHFISHMAIWASHI).ObjectId]);
		IslandSwitchScene.StepUntil(() => user.eventFishBooks.ContainsKey("SUMMER"));
		JsonNode sent = JsonNode.Parse(user.eventFishBooks["SUMMER"])[0];
		Assert.Equal(3, (int)sent["a3s"]);
		Assert.False((bool)sent["n"]);

		// The fish book's own page of the same catch asks the server under no event; the stamped goals come back
		// into the fishing record, so the page asks no more.
		UIController.CloseDialogNonAnimation("DialogFishingAchieveAccept");
		UIController.CloseDialogNonAnimation("DialogFishDictionaryDetail");
		EngineHost.Step(5);
		FishingController.sInstance.SetFishRecord(FishingController.GetFishParam(ItemList.FISHFISHMAIWASHI), 19f, 0);
		UIController.OpenDialogFishDictionaryDetail(ItemList.FISHFISHMAIWASHI);
		IslandSwitchScene.StepUntil(() => FishingController.GetFishRecord(ItemList.FISHFISHMAIWASHI).achieve3_state == 3);
		Assert.Equal(new int[] { 0, 3, 3 }, user.eventFishGoals["_" + GameController.GetItemParam(ItemList.FISHFISHMAIWASHI).ObjectId]);
	}
}
