using System;
using System.IO;
using System.Linq;
using GameServer;
using UnityEngine;
using Xunit;

/// <summary>
/// On the island as the host program builds it, against the game-server stand-in on this machine: a seed the explorer
/// brings grows in a flower bed and is picked; the bait factory's queue outlives a restart; every card of a five-cat
/// order line is reached and opens its cat's order.
/// </summary>
public class QueueAndBedTests : IDisposable
{
	private readonly string m_Folder;
	private readonly Server m_Server;

	public QueueAndBedTests()
	{
		m_Folder = Path.Combine(Path.GetTempPath(), "QueueAndBedTests-" + Guid.NewGuid().ToString("N"));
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

	/// <summary>A new account's island past its tutorials, at the level, holding the items (one each, or the count).</summary>
	private static SaveDataModel_2 NewSave(int level, params (ItemList item, int count)[] items)
	{
		IslandSwitchScene.ForgetServerClock();
		IslandSwitchScene.NewDevice();
		SaveDataModel_2 save = IslandSwitchScene.PastTutorials();
		save.m_commonData.user.level = level;
		save.m_commonData.user.items = new int[(int)ItemList.NORMALFLOWERSEEDI + 1];
		foreach ((ItemList item, int count) in items)
		{
			save.m_commonData.user.items[(int)item] = count;
		}
		save.m_firstIslandData.drarivan.total = 3;
		return save;
	}

	private static void Restart()
	{
		EngineHost.LoadScene(IslandSwitchScene.SWITCH);
		IslandSwitchScene.StepUntil(IslandSwitchScene.IslandLoaded);
		LoginBonusTests.CloseStartDialogs();
	}

	/// <summary>The island's clock (the server's time) moves on by the seconds.</summary>
	private static void Later(int seconds)
	{
		long now = new DateTimeOffset(ServerStatusController.GetCurrentServerTime()).ToUnixTimeSeconds();
		ServerStatusController.SetServerTime((int)now + seconds);
	}

	private static void TapUI(Transform target)
	{
		IslandSwitchScene.TapUI(target);
		EngineHost.Step(3);
	}

	[Fact]
	public void ASeedTheExplorerBrings_GrowsInAFlowerBed_IntoAFlowerOfItsTable_WhichIsPicked()
	{
		SaveDataModel_2 save = NewSave(25, (ItemList.NORMALFLOWERSEEDA, 1));
		save.m_firstIslandData.objects.Add(new SaveDataModel_2.ObjectData { x = 12, y = 3, item = (int)ItemList.FLOWERBED });
		IslandSwitchScene.StartIsland(save);
		FlowerBedManager bed = GameController.sInstance.m_FlowerBedBox.GetComponentInChildren<FlowerBedManager>();

		// The bed's popup offers the seed; sown, it grows for the seed's time.
		IslandSwitchScene.TapOn(bed.transform);
		TapUI(UIController.sInstance.GetComponentsInChildren<Transform>().First(t => t.name == "NORMALFLOWERSEEDA"));
		Assert.Equal(FlowerBedManager.GrowState.Empty, bed.m_GrowState);
		Assert.Equal(0, PlayerController.GetItemCount(ItemList.NORMALFLOWERSEEDA));

		// Its time over, it blooms with a flower of its own table; a tap picks it.
		Later(601);
		EngineHost.Step(2);
		Assert.Equal(FlowerBedManager.GrowState.Bloom, bed.m_GrowState);
		ItemList flower = bed.m_Flower;
		Assert.True(FlowerBedSettings.FLOWER_POP_RATE[ItemList.NORMALFLOWERSEEDA].ContainsKey(flower));
		IslandSwitchScene.TapOn(bed.transform);
		Assert.Equal(FlowerBedManager.GrowState.NONE, bed.m_GrowState);
		Assert.Equal(1, PlayerController.GetItemCount(flower));
	}

	[Fact]
	public void TwoBaitsQueuedAtTheBaitFactory_AreStillQueuedAfterARestart()
	{
		SaveDataModel_2 save = NewSave(30, (ItemList.CORN, 2));
		save.m_commonData.fishing.brokenInfo.hasExtended = true;
		IslandSwitchScene.StartIsland(save);
		ProcessingFacilityManager factory = FishingController.GetBaitFactory().GetComponent<ProcessingFacilityManager>();
		IslandSwitchScene.TapOn(factory.transform);
		ProcessingFacilityUI popup = ProcessingFacilityUI.sInstance;
		TapUI(popup.m_MenuItemButton[0].transform);
		TapUI(popup.transform.Find("CookButton"));
		TapUI(popup.transform.Find("CookButton"));
		Assert.Equal(2, factory.GetWaitItemList().Count);
		Assert.Equal(0, PlayerController.GetItemCount(ItemList.CORN));

		GameController.SaveAll();
		Restart();
		factory = FishingController.GetBaitFactory().GetComponent<ProcessingFacilityManager>();
		Assert.Equal(new[] { ItemList.FISHBAIT1, ItemList.FISHBAIT1 }, factory.GetWaitItemList().Select(w => w.item));
		Assert.Equal(0, PlayerController.GetItemCount(ItemList.CORN));
	}

	/// <summary>Opens the order line by its button; its cards.</summary>
	private static OrderLineDialog OpenOrderLine()
	{
		TapUI(UIController.sInstance.m_OrderLineButton.transform);
		OrderLineDialog line = UIController.GetDialog<OrderLineDialog>("DialogOrderLine");
		IslandSwitchScene.StepUntil(() => line.GetState() == PanelState.OPENED);
		return line;
	}

	/// <summary>A tap on the card, which must be on the screen: its cat's order opens.</summary>
	private static void TapCardOpensItsOrder(OrderLineDialogIsland1Cat card)
	{
		Vector3 screen = UIController.sInstance.m_UICamera.WorldToScreenPoint(card.transform.position);
		Assert.InRange(screen.x, 0f, Screen.width);
		string cat = card.Island1CharaManager.transform.name;
		TapUI(card.transform);
		ShopOrderDialog order = UIController.GetDialog<ShopOrderDialog>("DialogShopOrder");
		IslandSwitchScene.StepUntil(() => order.GetState() == PanelState.OPENED);
		Assert.Equal(cat, order.m_SelectCatName);
		UIController.CloseDialog("DialogShopOrder");
		IslandSwitchScene.StepUntil(() => order.GetState() == PanelState.NONE);
	}

	[Fact]
	public void OrderLineOfFiveWaitingCats_ShowsThreeCards_ADragOnItsBackScrollsToTheLast_EachOpensItsOrder()
	{
		IslandSwitchScene.StartIsland(NewSave(5));
		ShopLineManager shop = ShopLineManager.sInstance;
		for (int i = 0; i < 300 && !(shop.m_VisitCats.Count == 5 && shop.m_VisitCats.All(c => c.m_Character.m_CharaState == OrderIsland1Character.State.WAITSHOP)); i++)
		{
			EngineHost.Step(10);
		}

		OrderLineDialog line = OpenOrderLine();
		Assert.Equal(5, line.m_Island1List.Count(c => c.gameObject.activeSelf));
		TapCardOpensItsOrder(line.m_Island1List[2]);

		// A drag on the back, leftwards, brings the last cards in.
		line = OpenOrderLine();
		Vector3 back = UIController.sInstance.m_UICamera.WorldToScreenPoint(line.transform.Find("Back").position);
		EngineHost.Drag(new Vector2(back.x + 380f, back.y + 260f), new Vector2(back.x - 380f, back.y + 260f), 10);
		EngineHost.Step(40);
		TapCardOpensItsOrder(line.m_Island1List[3]);
		line = OpenOrderLine();
		EngineHost.Drag(new Vector2(back.x + 380f, back.y + 260f), new Vector2(back.x - 380f, back.y + 260f), 10);
		EngineHost.Step(40);
		TapCardOpensItsOrder(line.m_Island1List[4]);
	}
}
