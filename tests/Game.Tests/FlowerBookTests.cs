using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Threading;
using GameServer;
using UnityEngine;
using Xunit;

/// <summary>
/// The flower book, on the island as the host program builds it against the game-server stand-in on this machine: the
/// placed book under its box, a flower picked from a bed in its list with its count and new mark, the flower's page; and
/// the flower table the book's numbers and goals rest on.
/// </summary>
public class FlowerBookTests : IDisposable
{
	private readonly string m_Folder;
	private readonly Server m_Server;

	public FlowerBookTests()
	{
		m_Folder = Path.Combine(Path.GetTempPath(), "FlowerBookTests-" + Guid.NewGuid().ToString("N"));
		m_Server = new Server(Server.DEFAULT_PORT, Path.Combine(m_Folder, "GameServerState"));
		m_Server.Start();
		IslandSwitchScene.Register();
		// A new start of the app: the flower book (a plain singleton) holds no flower another test picked.
		typeof(FlowerBedController).GetField("m_Instance", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, null);
	}

	public void Dispose()
	{
		EngineHost.Reset();
		m_Server.Stop();
		Directory.Delete(m_Folder, true);
	}

	[Fact]
	public void PlacedBook_ListsThePickedFlowerWithItsCountAndNewMark_WhoseTapOpensItsPage()
	{
		Transform book = StartIsland(NewSave());
		Assert.Equal("FLORISTFLOWERBOOK", book.name);

		// The rose is picked by a tap: its first-flower dialog (DialogNewFlower) is closed, and the book shows its new
		// mark; the next tap (on the book) is the book's.
		IslandSwitchScene.TapOn(GameController.sInstance.m_FlowerBedBox.transform.GetChild(0));
		EngineHost.Step(30);
		IslandSwitchScene.TapUI(UIController.GetDialog<NewFlowerDialog>("DialogNewFlower").transform.Find("CloseButton"));
		EngineHost.Step(30);
		Assert.True(book.Find("NewMark").gameObject.activeSelf);

		IslandSwitchScene.EndSpeech();
		IslandSwitchScene.TapOn(book);
		FlowerDictionaryDialog list = UIController.GetDialog<FlowerDictionaryDialog>("DialogFlowerDictionary");
		EngineHost.Step(30);
		Assert.True(Singleton<DialogManager>.I.IsForefront(list));
		Transform rose = list.m_List.Find("FLORISTROSEPINK");
		Assert.Equal("1", rose.Find("CountText").GetComponent<TextMesh>().text);
		Assert.True(rose.Find("NewMark").gameObject.activeSelf);
		Assert.False(list.m_List.Find("FLORISTROSEBLUE").Find("NewMark").gameObject.activeSelf);

		IslandSwitchScene.TapUI(rose);
		EngineHost.Step(30);
		FlowerDictionaryDetailDialog page = UIController.GetDialog<FlowerDictionaryDetailDialog>("DialogFlowerDictionaryDetail");
		Assert.True(Singleton<DialogManager>.I.IsForefront(page));
		Assert.Equal("Rose (pink)", page.m_NameText.GetComponent<TextMesh>().text);
		Assert.Equal("1", page.m_CountText.GetComponent<TextMesh>().text);
		Assert.False(FlowerBedController.I.IsNewFlowerOnDictionary(ItemList.FLORISTROSEPINK));
	}

	/// <summary>
	/// A flower picked from its bed reaches its first goal (the save's count 2 and the pick's one make the table's 3): its
	/// page sends the goal, and on the server's answer the goal is seen (2) in the save, so neither the flower nor the
	/// book is new; reopened, the page sends nothing. The server stopped, the page tells of the failed request, and the
	/// goal stays unseen.
	/// </summary>
	[Fact]
	public void AGoalReachedByAPick_ItsPageSendsItOnce_TheServerKeepsIt_AndTheSaveHoldsItSeen()
	{
		SaveDataModel_2 save = NewSave();
		save.m_commonData.flowerRecord[((int)ItemList.FLORISTROSEPINK).ToString()] = new FlowerBedModel.FlowerRecordNew { c = 2 };
		save.m_commonData.flowerDictionary["FLORISTROSEPINK"] = new FlowerDictionaryModel.Info { count = 2, opened = true };
		Transform book = StartIsland(save);
		// The third rose picked by a tap: its first goal is reached, not yet seen, and the book is new again.
		IslandSwitchScene.TapOn(GameController.sInstance.m_FlowerBedBox.transform.GetChild(0));
		EngineHost.Step(30);
		Assert.Equal(new[] { 1, 0 }, FlowerBedController.I.GetFlowerAchieveStateList(ItemList.FLORISTROSEPINK));
		Assert.True(book.Find("NewMark").gameObject.activeSelf);

		IslandSwitchScene.EndSpeech();
		IslandSwitchScene.TapOn(book);
		EngineHost.Step(30);
		Transform rose = UIController.GetDialog<FlowerDictionaryDialog>("DialogFlowerDictionary").m_List.Find("FLORISTROSEPINK");
		// The server stopped, the page's request fails: the goal stays unseen, the rose new.
		m_Server.Stop();
		IslandSwitchScene.TapUI(rose);
		IslandSwitchScene.StepUntil(() => AnswerShows("AchieveNetworkError"));
		Assert.Equal(new[] { 1, 0 }, FlowerBedController.I.GetFlowerAchieveStateList(ItemList.FLORISTROSEPINK));
		Assert.True(FlowerBedController.I.IsNewFlowerOnDictionary(ItemList.FLORISTROSEPINK));

		// The server back, the page opened again: the server stamps the goal, the save holds it seen, nothing is new.
		m_Server.Start();
		ReopenPage(rose);
		IslandSwitchScene.StepUntil(() => AnswerShows("AchieveAccept"));
		UserState user = m_Server.store.Get(PlayerController.GetUserId());
		Assert.Equal(new[] { 3, 0 }, user.flowerGoals[GameController.GetItemParam(ItemList.FLORISTROSEPINK).ObjectId.ToString()]);
		GameController.SaveAll();
		SaveDataModel_2.CommonSaveData saved = Drarivan.JSONSerializer.Deserialize<SaveDataModel_2.CommonSaveData>(PlayerPrefs.GetString("savedata_common"));
		Assert.Equal(new[] { 2, 0 }, saved.flowerDictionary["FLORISTROSEPINK"].isAchieveClearedList);
		Assert.False(FlowerBedController.I.IsNewFlowerOnDictionary(ItemList.FLORISTROSEPINK));
		Assert.False(book.Find("NewMark").gameObject.activeSelf);

		// Reopened, the page sends nothing: no answer's dialog comes.
		ReopenPage(rose);
		for (Stopwatch watch = Stopwatch.StartNew(); watch.ElapsedMilliseconds < 1000; Thread.Sleep(10))
		{
			EngineHost.Step();
		}
		Assert.False(UIController.IsDialogOpened("DialogFishingAchieveAccept"));
		Assert.True(Singleton<DialogManager>.I.IsForefront(UIController.GetDialog<FlowerDictionaryDetailDialog>("DialogFlowerDictionaryDetail")));
	}

	/// <summary>A new device's save of a level-25 player past the tutorials.</summary>
	private static SaveDataModel_2 NewSave()
	{
		IslandSwitchScene.ForgetServerClock();
		IslandSwitchScene.NewDevice();
		SaveDataModel_2 save = IslandSwitchScene.PastTutorials();
		save.m_commonData.user.level = 25;
		return save;
	}

	/// <summary>The island of the save, with the placed book and a bed whose pink rose is ready to pick; answers the book.</summary>
	private static Transform StartIsland(SaveDataModel_2 save)
	{
		save.m_firstIslandData.objects.Add(new SaveDataModel_2.ObjectData { x = 12, y = 8, item = (int)ItemList.FLORISTFLOWERBOOK });
		save.m_firstIslandData.objects.Add(new SaveDataModel_2.ObjectData { x = 16, y = 8, item = (int)ItemList.FLOWERBED,
			plantTime = 1, growItem = (int)ItemList.FLORISTSEEDSPRINGBEST, flower = (int)ItemList.FLORISTROSEPINK });
		IslandSwitchScene.StartIsland(save);
		EngineHost.Step(60);
		return GameController.sInstance.FlowerDictionaryBox.transform.GetChild(0);
	}

	/// <summary>The flower's page, with the dialog of its goals' answer, closed, and its row in the list tapped.</summary>
	private static void ReopenPage(Transform row)
	{
		UIController.CloseDialogNonAnimation("DialogFishingAchieveAccept");
		UIController.CloseDialogNonAnimation("DialogFlowerDictionaryDetail");
		EngineHost.Step(5);
		IslandSwitchScene.TapUI(row);
	}

	/// <summary>The dialog of a page's goals' answer (the fish book's) shows the answer given (its image group).</summary>
	private static bool AnswerShows(string answer)
	{
		return UIController.IsDialogOpened("DialogFishingAchieveAccept") && UIController._GetDialog("DialogFishingAchieveAccept").transform.Find(answer).gameObject.activeSelf;
	}

	/// <summary>
	/// Every flower a seed grows has its row: a number of its own, its seed's season (1 spring, 2 summer, 3 autumn) and
	/// two COUNT goals (read as whole numbers by FlowerBedController._CheckAchievement), the first reached before the second.
	/// </summary>
	[Fact]
	public void FlowerTable_HoldsEveryGrownFlower_WithItsSeedsSeasonAndTwoReachableCountGoals()
	{
		FlowerParam table = Resources.Load<FlowerParam>("FlowerParam.param");
		HashSet<int> numbers = new HashSet<int>();
		string[] seasons = { "SPRING", "SUMMER", "AUTUMN" };
		foreach (Dictionary<ItemList, int> flowers in FlowerBedSettings.FLOWER_POP_RATE.Values)
		{
			foreach (ItemList flower in flowers.Keys)
			{
				FlowerParam.Param param = table.GetParamByName(flower);
				Assert.NotNull(param);
				numbers.Add(param.Number);
				Assert.StartsWith("FLORISTSEED" + seasons[param.Season - 1], FlowerBedSettings.FLOWER_MATERIAL[flower].Seed.ToString());
				Assert.Equal(FlowerParam.FlowerAchivementType.COUNT, param.AchieveType1);
				Assert.Equal(FlowerParam.FlowerAchivementType.COUNT, param.AchieveType2);
				Assert.True(int.Parse(param.AchieveValue1) < int.Parse(param.AchieveValue2));
			}
		}
		Assert.Equal(FlowerBedSettings.FLOWER_MATERIAL.Count, numbers.Count);
	}
}
