using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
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
		IslandSwitchScene.ForgetServerClock();
		IslandSwitchScene.NewDevice();
		SaveDataModel_2 save = IslandSwitchScene.PastTutorials();
		save.m_commonData.user.level = 25;
		save.m_firstIslandData.objects.Add(new SaveDataModel_2.ObjectData { x = 12, y = 8, item = (int)ItemList.FLORISTFLOWERBOOK });
		save.m_firstIslandData.objects.Add(new SaveDataModel_2.ObjectData { x = 16, y = 8, item = (int)ItemList.FLOWERBED,
			plantTime = 1, growItem = (int)ItemList.FLORISTSEEDSPRINGBEST, flower = (int)ItemList.FLORISTROSEPINK });
		IslandSwitchScene.StartIsland(save);
		EngineHost.Step(60);
		Transform book = GameController.sInstance.FlowerDictionaryBox.transform.GetChild(0);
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
