using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Threading;
using Drarivan.Models;
using Drarivan.Networking;
using GameServer;
using Host;
using UnityEngine;
using Xunit;

/// <summary>
/// The ship at the island's pier, on the island as the host program builds it (its scene builders, loaded
/// under the island switch) against the game-server stand-in on this machine: tapped, it sails out, and on its
/// way the map of the islands to go to opens.
/// </summary>
public class SecondIslandTests : IDisposable
{
	private const BindingFlags FIELDS = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;

	private readonly string m_Folder;
	private readonly Server m_Server;

	public SecondIslandTests()
	{
		m_Folder = Path.Combine(Path.GetTempPath(), "SecondIslandTests-" + Guid.NewGuid().ToString("N"));
		m_Server = new Server(Server.DEFAULT_PORT, Path.Combine(m_Folder, "GameServerState"));
		m_Server.Start();
		Scenes.Register();
	}

	public void Dispose()
	{
		// The second island's orders are kept across island loads (a static list): none is left for other tests.
		CustomerManager.customerData.Clear();
		EngineHost.Reset();
		m_Server.Stop();
		Directory.Delete(m_Folder, true);
	}

	private static void StepUntil(Func<bool> done)
	{
		Stopwatch watch = Stopwatch.StartNew();
		while (!done())
		{
			Assert.True(watch.ElapsedMilliseconds < 20000, "no answer");
			EngineHost.Step();
			Thread.Sleep(5);
		}
	}

	/// <summary>
	/// A new device makes its account, its save is backed up, and the island starts on it the way the island
	/// switch starts it.
	/// </summary>
	private static void StartIsland()
	{
		IslandSwitchScene.NewDevice();

		SaveDataModel_2 save = new SaveDataModel_2();
		SaveDataManager.WriteStringData(Drarivan.JSONSerializer.Serialize(save.m_commonData), new List<UserBackupIslandModel>
		{
			new UserBackupIslandModel { islandId = 1, data = Drarivan.JSONSerializer.Serialize(save.m_firstIslandData) },
		});
		PrefsAccessor.SetFirstActive(true);
		SaveDataManager.Backup(SaveDataManager.GetAllSaveData());
		StepUntil(() => !UIController.sInstance.m_NetworkConnectPanel.activeSelf);

		EngineHost.LoadScene(Scenes.SWITCH_ISLAND);
		StepUntil(() => UnityEngine.Object.FindObjectOfType<FriendIslandSwitch>() == null && GameController.sInstance != null && SaveDataManager.LoadFinishFlag);
		EngineHost.Step(5);
	}

	/// <summary>The second island made, its tutorials done.</summary>
	private static void MakeSecondIsland()
	{
		SaveDataModel_2 save = SaveDataManager.GetSaveData();
		save.m_commonData.systemData.isCreateSecondMap = true;
		save.m_secondIslandData = new SaveDataModel_2.SecondIslandData();
		foreach (string row in Resources.Load<TextAsset>("Tutorial/TutorialLine").text.Split('\n'))
		{
			string[] cols = row.Trim().Split('\t');
			if (cols.Length > 2 && cols[1] == "SECOND_MAP")
			{
				save.m_secondIslandData.tutorialEnd.AddRange(Array.ConvertAll(cols[2].Split(','), name => name.Split('@')[0]));
			}
		}
	}

	private static void TapOn(Camera camera, Transform target)
	{
		Vector3 screen = camera.WorldToScreenPoint(target.position);
		EngineHost.Tap(new Vector2(screen.x, screen.y));
		EngineHost.Step(2);
	}

	private static string ShipState(ShipController ship)
	{
		return typeof(ShipController).GetField("m_CurrentState", FIELDS).GetValue(ship).ToString();
	}

	[Fact]
	public void Ship_TappedAtHome_SailsOut_AndOpensTheMapOfIslandsOnItsWay()
	{
		StartIsland();
		// The island's name has been registered.
		FriendIslandController.HasRegisterFinished = true;
		ShipController ship = ShipController.I;
		// At home the ship is away until the island-name tutorial brings it in to the anchorage.
		Assert.Equal("HIDE", ShipState(ship));
		ship.OnPushShip();
		Assert.Equal("HIDE", ShipState(ship));
		ship.SetEnableShip(true);
		Assert.Equal("ANCHORAGE", ShipState(ship));
		bool pushed = false;
		ShipController.RegisterOnPushShip("test", () => pushed = true);

		// Tapped, it sets sail: the island does not take touches meanwhile, and those waiting for the ship hear it.
		ship.OnPushShip();
		Assert.Equal("START_VOYAGE", ShipState(ship));
		Assert.False(TouchController.m_TouchableFlag);
		Assert.True(pushed);

		// At the island's edge (its animation's event) the map of islands opens and touches come back.
		ship.OnReachRelayPointVoyage();
		EngineHost.Step(3);
		Assert.True(UIController.IsDialogOpened("DialogMoveFriendIsland"));
		Assert.True(TouchController.m_TouchableFlag);

		// At the end of the voyage the camera looks at the seaside of the first island.
		ship.OnFinishStartVoyage();
		Assert.Equal(GameCamera.POSITION_SEASIDE.x, GameCamera.Get().transform.position.x);
		Assert.Equal(GameCamera.POSITION_SEASIDE.y, GameCamera.Get().transform.position.y);
	}

	/// <summary>
	/// Once the second island is released, a tap on the tram offers its repair; paid, it goes on across a restart and
	/// is done when its time is over; then a tap offers the map change: yes makes the second island and takes the
	/// player there, and back, where the tram stays repaired.
	/// </summary>
	[Fact]
	public void Tram_Repaired_TakesThePlayerToTheSecondIsland_AndBack()
	{
		StartIsland();
		FunctionController.I.AddUnlockedFunction(FunctionType.SECOND_ISLAND);
		PlayerController.SetMoney(5000);
		// The first island's opening tutorial holds the touches: the tram hears its tap from the touch path directly.
		MapController.sInstance.m_tramObject.OnTap();
		EngineHost.Step(3);
		UIController.GetDialog<ExtendBuildingDialog>("DialogExtendBuilding").ButtonReleased(new GameObject("ConsumeButton").AddComponent<ButtonManager>());
		Assert.Equal(2000, PlayerController.GetMoney());
		GameController.SaveAll();
		SaveDataManager.LoadFinishFlag = false;
		GameController.LoadMapNo = 0;
		EngineHost.LoadScene(Scenes.SWITCH_ISLAND);
		StepUntil(() => UnityEngine.Object.FindObjectOfType<FriendIslandSwitch>() == null && GameController.sInstance != null && SaveDataManager.LoadFinishFlag);

		ExtendBuildingObject repair = MapController.sInstance.m_tramObject.GetComponent<ExtendBuildingObject>();
		Assert.True(repair.IsExtending());
		repair.SetSaveData(repair.GetExtendStartTime() - 601 * TimeSpan.TicksPerSecond, false);
		EngineHost.Step(2);
		Assert.True(repair.HasExtended());
		MapController.sInstance.m_tramObject.OnTap();
		TakeMapChange(MAP_TYPE.SECOND_MAP);
		Assert.True(SaveDataManager.GetSaveData().m_commonData.systemData.isCreateSecondMap);
		MapController.sInstance.m_tramObject.OnTap();
		TakeMapChange(MAP_TYPE.FIRST_MAP);
		Assert.True(MapController.sInstance.m_tramObject.HasExtended());
	}

	private void TakeMapChange(MAP_TYPE map)
	{
		EngineHost.Step(10);
		Assert.True(UIController.IsDialogOpened("DialogMapChange"));
		UIController._GetDialog("DialogMapChange").transform.Find("ButtonOK").GetComponent<ButtonManager>().OnTouchEndCallBack();
		// The second island's first time shows its opening story: a tap a caption.
		int frame = 0;
		StepUntil(() =>
		{
			if (++frame % 20 == 0)
			{
				EngineHost.Tap(new Vector2(10f, 10f));
			}
			return UnityEngine.Object.FindObjectOfType<FriendIslandSwitch>() == null && GameController.sInstance != null && SaveDataManager.LoadFinishFlag && PlayerController.sInstance.GetMapType() == map;
		});
		EngineHost.Step(5);
	}

	/// <summary>
	/// The way to the second island (its tutorials done, what any order asks in the barn), as the map change
	/// takes it: the cruise ship's first customer queues at the shop; tapped, it opens its order, and taps on the
	/// order dialog's items hand them over: the order is served, its cat coins paid and shown, and the customer
	/// boards the ship and is gone.
	/// </summary>
	[Fact]
	public void SecondIsland_QueuedCustomer_IsServedByTheOrderDialogsItems_AndPays()
	{
		StartIsland();
		MakeSecondIsland();
		foreach (ItemList item in new ItemList[] { ItemList.WHEAT, ItemList.CORN, ItemList.CARROT, ItemList.EGG, ItemList.BREAD, ItemList.HONEYTOAST })
		{
			PlayerController.SetItemCount(item, 2);
		}
		GameController.SaveAll();
		SaveDataManager.LoadFinishFlag = false;
		GameController.LoadMapNo = 1;
		EngineHost.LoadScene(Scenes.SWITCH_ISLAND);
		StepUntil(() => UnityEngine.Object.FindObjectOfType<FriendIslandSwitch>() == null && GameController.sInstance != null && SaveDataManager.LoadFinishFlag);
		Assert.True(PlayerController.sInstance.IsSecondMap());
		Customer customer = null;
		for (int i = 0; i < 3000 && customer == null; i++)
		{
			EngineHost.Step();
			customer = CustomerManager.sInstance.GetCustomer().Find(c => c.State == CharacterState.Customer_WaitLine);
		}
		Assert.NotNull(customer);

		TapOn(GameController.sInstance.m_MainCamera, customer.transform);
		EngineHost.Step(60);
		ShopOrderIsland2Dialog dialog = UIController.sInstance.GetShopOrderIsland2Dialog();
		Assert.True(dialog.gameObject.activeSelf);
		OrderShopModel.CustomerData order = dialog.GetOrderCat();
		Assert.Equal(customer.CustomerId, order.CustomerId);
		int coins = PlayerController.GetCatCoin();
		foreach (OrderUserItem item in dialog.m_OrderItems)
		{
			for (int n = 0; n < 2 && item.gameObject.activeInHierarchy; n++)
			{
				TapOn(UIController.sInstance.m_UICamera, item.transform);
			}
		}

		Assert.Equal(coins + order.NyanCoinCount, PlayerController.GetCatCoin());
		Assert.Null(CustomerManager.sInstance.GetCustomerData(customer.CustomerId));
		EngineHost.Step(300);
		Assert.False(dialog.gameObject.activeSelf);
		Assert.Equal(PlayerController.GetCatCoin(), PlayerController.GetDisplayCatCoin());
		// It has gone home aboard the ship.
		Assert.True(customer == null);
	}
}
