using System;
using System.Collections.Generic;
using System.IO;
using GameServer;
using UnityEngine;
using Xunit;

/// <summary>
/// The second island's dressmaker, on the island as the host program builds it against the game-server
/// stand-in on this machine: its tutorial gives cotton once it stands on the island, its popup lists the clothes it
/// makes from cotton, and one made and tapped goes to the player's items.
/// </summary>
public class DressMakerTests : IDisposable
{
	private readonly string m_Folder;
	private readonly Server m_Server;
	private readonly List<string> m_Exceptions = new List<string>();

	public DressMakerTests()
	{
		m_Folder = Path.Combine(Path.GetTempPath(), "DressMakerTests-" + Guid.NewGuid().ToString("N"));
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

	[Fact]
	public void DressMaker_ItsTutorialGivesCotton_ItsPopupListsTheClothes_AndOneMadeGoesToTheItems()
	{
		// A level-100 player taken to the second island (the map change's way), the dressmaker standing there, its
		// tutorial the only one of the island not done.
		IslandSwitchScene.ForgetServerClock();
		IslandSwitchScene.NewDevice();
		SaveDataModel_2 save = IslandSwitchScene.PastTutorials();
		save.m_commonData.user.level = 100;
		IslandSwitchScene.StartIsland(save);
		save = SaveDataManager.GetSaveData();
		save.m_commonData.systemData.isCreateSecondMap = true;
		save.m_secondIslandData = new SaveDataModel_2.SecondIslandData();
		save.m_secondIslandData.tutorialEnd.AddRange(new string[] { "Island2_Opening1", "Island2_Opening2", "Island2_Opening3",
			"Island2_Opening4", "Island2_Opening5", "Island2_Opening6", "Island2_Opening7", "Island2Start5", "UnlockIsland2OrderList",
			"Island2_CruiseShip", "Island2_MakeoverShop", "Island2_NewCat", "Island2_Tram" });
		save.m_secondIslandData.objects.Add(new SaveDataModel_2.ObjectData { x = 16, y = 16, item = (int)ItemList.DRESSMAKER });
		save.m_secondIslandData.drarivan.total = 1;
		GameController.SaveAll();
		SaveDataManager.LoadFinishFlag = false;
		GameController.LoadMapNo = (int)MAP_TYPE.SECOND_MAP;
		IslandSwitchScene.ForgetServerClock();
		EngineHost.LoadScene(IslandSwitchScene.SWITCH);
		IslandSwitchScene.StepUntil(() => IslandSwitchScene.IslandLoaded() && PlayerController.sInstance.IsSecondMap());
		LoginBonusTests.CloseStartDialogs();

		// The function released by the server, the dressmaker found: the merchant's words, then the cotton.
		int frame = 0;
		IslandSwitchScene.StepUntil(() =>
		{
			if (++frame % 20 == 0)
			{
				EngineHost.Tap(new Vector2(10f, 10f));
			}
			return TutorialController.IsTutorialEnd("Island2_DressMaker");
		});
		Assert.Equal(4, PlayerController.GetItemCount(ItemList.COTTON));

		// Its popup: the clothes; the coat made from two cotton.
		ProcessingFacilityManager dressMaker = GameController.GetFacilityTransform(ItemList.DRESSMAKER.ToString()).GetComponent<ProcessingFacilityManager>();
		IslandSwitchScene.TapOn(dressMaker.transform);
		Assert.Equal(new List<ItemList> { ItemList.CLBODYTRAVELERBLUE, ItemList.CLHEADTRAVELERBLUE }, dressMaker.m_ItemMenuList);
		ProcessingFacilityUI popup = ProcessingFacilityUI.sInstance;
		IslandSwitchScene.TapUI(popup.m_MenuItemButton[0].transform);
		EngineHost.Step(2);
		IslandSwitchScene.TapUI(popup.transform.Find("CookButton"));
		EngineHost.Step(2);
		Assert.True(dressMaker.IsCreatingItem(ItemList.CLBODYTRAVELERBLUE));
		Assert.Equal(2, PlayerController.GetItemCount(ItemList.COTTON));

		// Made (its ten minutes gone by) and tapped: the coat is the player's.
		IslandSwitchScene.TapUI(popup.transform.Find("CloseButton"));
		EngineHost.Step(2);
		int coats = PlayerController.GetItemCount(ItemList.CLBODYTRAVELERBLUE);
		dressMaker.m_CookingStartTime -= 600 * TimeSpan.TicksPerSecond;
		IslandSwitchScene.StepUntil(() => dressMaker.HasCompletedItem);
		IslandSwitchScene.TapOn(dressMaker.transform);
		Assert.Equal(coats + 1, PlayerController.GetItemCount(ItemList.CLBODYTRAVELERBLUE));
		Assert.Empty(m_Exceptions);
	}
}
