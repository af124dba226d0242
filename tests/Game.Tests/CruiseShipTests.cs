using System;
using System.Collections.Generic;
using System.IO;
using GameServer;
using UnityEngine;
using Xunit;

/// <summary>
/// The second island's shop in cat coins, on the island as the host program builds it against the
/// game-server stand-in: the cruise ship's extension is bought at the price its buy dialog shows, the shown cat coins
/// drop by it, the ship's level rises (more customers) until it is sold out, and a player short of cat coins is told;
/// the makeover shop's colour bought on the building shelf repaints the island's cat shop, kept after a restart.
/// </summary>
public class CruiseShipTests : IDisposable
{
	private readonly string m_Folder;
	private readonly Server m_Server;
	private readonly List<string> m_Exceptions = new List<string>();

	public CruiseShipTests()
	{
		m_Folder = Path.Combine(Path.GetTempPath(), "CruiseShipTests-" + Guid.NewGuid().ToString("N"));
		m_Server = new Server(Server.DEFAULT_PORT, Path.Combine(m_Folder, "GameServerState"));
		m_Server.Start();
		IslandSwitchScene.Register();
		Application.logMessageReceived += OnLog;
	}

	public void Dispose()
	{
		Application.logMessageReceived -= OnLog;
		// The second island's orders are kept across island loads (a static list): none is left for other tests.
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

	/// <summary>
	/// A level-100 player's first entry of the second island (made then, as the map change makes it), its
	/// tutorials done, with these cat coins.
	/// </summary>
	private static void StartSecondIsland(int catCoins)
	{
		IslandSwitchScene.ForgetServerClock();
		IslandSwitchScene.NewDevice();
		SaveDataModel_2 save = IslandSwitchScene.PastTutorials();
		save.m_commonData.user.level = 100;
		IslandSwitchScene.StartIsland(save);
		save = SaveDataManager.GetSaveData();
		save.m_secondIslandData = new SaveDataModel_2.SecondIslandData();
		save.m_secondIslandData.tutorialEnd.AddRange(IslandSwitchScene.PastTutorials().m_firstIslandData.tutorialEnd);
		Load(MAP_TYPE.SECOND_MAP);
		PlayerController.SetCatCoin(catCoins);
		PlayerController.SetDisplayCatCoin(catCoins, false);
	}

	/// <summary>
	/// The game saved and started again on that island (as a new process: the server's clock asked again), a finger
	/// on the screen's corner now and then (a first entry's opening story goes on).
	/// </summary>
	private static void Load(MAP_TYPE map)
	{
		GameController.SaveAll();
		SaveDataManager.LoadFinishFlag = false;
		GameController.LoadMapNo = (int)map;
		IslandSwitchScene.ForgetServerClock();
		EngineHost.LoadScene(IslandSwitchScene.SWITCH);
		int frame = 0;
		IslandSwitchScene.StepUntil(() =>
		{
			if (++frame % 20 == 0)
			{
				EngineHost.Tap(new Vector2(10f, 10f));
			}
			return IslandSwitchScene.IslandLoaded() && PlayerController.sInstance.GetMapType() == map;
		});
		LoginBonusTests.CloseStartDialogs();
	}

	/// <summary>The shop opened by its button, the item's picture on the building shelf tapped: its buy dialog.</summary>
	private static ShopAkindoDialog OfferInShop(ItemList item, string picture)
	{
		IslandSwitchScene.TapUI(UIController.sInstance.m_ShopIcon.transform);
		EngineHost.Step(5);
		IslandSwitchScene.TapUI(TutorialUtility.GetItemOnShop(item.ToString()).Find(picture));
		ShopAkindoDialog dialog = UIController.GetDialog<ShopAkindoDialog>("DialogSHOPAkindo");
		IslandSwitchScene.StepUntil(() => dialog.GetState() == PanelState.OPENED);
		return dialog;
	}

	/// <summary>The ship's extension bought through its buy dialog at the price shown; the dialog's price.</summary>
	private static int BuyShipExtension()
	{
		ShopAkindoDialog dialog = OfferInShop(ItemList.CRUISESHIP_EXTEND, "ExtendCruiseShipIcon(Clone)");
		int price = int.Parse(dialog.m_PriceText.text);
		IslandSwitchScene.TapUI(dialog.m_BuyButton.transform);
		IslandSwitchScene.StepUntil(() => !GameController.sInstance.ExtendCruiseShipFlag && !UIController.IsDialogOpened("DialogSHOP"));
		return price;
	}

	[Fact]
	public void ShipExtension_BoughtAtItsShownPrice_RaisesTheShip_ForMoreCustomers_UntilSoldOut()
	{
		StartSecondIsland(3000);
		int customers = CustomerManager.GetCustomerMaxCount();
		int price = BuyShipExtension();
		Assert.Equal(GameController.GetCatCoinPrice(ItemList.CRUISESHIP_02), price);
		Assert.Equal(3000 - price, PlayerController.GetCatCoin());
		Assert.Equal(Util.Number2StringComma(3000 - price), UIController.sInstance.m_CatCoinText.text);
		Assert.Equal(CruiseShipInfo.KIND.LEVEL_02, SaveDataManager.GetSaveData().m_secondIslandData.cruiseShipInfo.cruiseShipLevel);
		Assert.True(CustomerManager.GetCustomerMaxCount() > customers);

		// The next ship at its own price; then the extension is sold out on the shelf.
		int left = PlayerController.GetCatCoin();
		price = BuyShipExtension();
		Assert.Equal(GameController.GetCatCoinPrice(ItemList.CRUISESHIP_03), price);
		Assert.Equal(left - price, PlayerController.GetCatCoin());
		Assert.Equal(CruiseShipInfo.KIND.LEVEL_03, SaveDataManager.GetSaveData().m_secondIslandData.cruiseShipInfo.cruiseShipLevel);
		IslandSwitchScene.TapUI(UIController.sInstance.m_ShopIcon.transform);
		EngineHost.Step(5);
		Transform icon = TutorialUtility.GetItemOnShop(ItemList.CRUISESHIP_EXTEND.ToString()).Find("ExtendCruiseShipIcon(Clone)");
		Assert.False(icon.GetComponent<BoxCollider>().enabled);
		Assert.Empty(m_Exceptions);
	}

	[Fact]
	public void ShipExtension_ShortOfCatCoins_SaysHowManyAreMissing_AndTheShipStays()
	{
		StartSecondIsland(150);
		ShopAkindoDialog dialog = OfferInShop(ItemList.CRUISESHIP_EXTEND, "ExtendCruiseShipIcon(Clone)");
		IslandSwitchScene.TapUI(dialog.m_BuyButton.transform);
		CautionDialog caution = UIController.GetDialog<CautionDialog>("DialogCaution");
		IslandSwitchScene.StepUntil(() => caution.GetState() == PanelState.OPENED);
		Assert.Equal("50 more Cat coins are needed.", caution.m_MessageText.text);
		Assert.Equal(150, PlayerController.GetCatCoin());
		Assert.Equal(CruiseShipInfo.KIND.LEVEL_01, SaveDataManager.GetSaveData().m_secondIslandData.cruiseShipInfo.cruiseShipLevel);
	}

	[Fact]
	public void CatShopColour_BoughtOnTheBuildingShelf_RepaintsTheCatShop_KeptAfterARestart()
	{
		StartSecondIsland(1000);
		Assert.Equal(ItemList.CATSHOP2_RED, GameController.sInstance.m_CatShopBox.GetComponentInChildren<ObjectManager>().m_Item);
		ShopAkindoDialog dialog = OfferInShop(ItemList.CATSHOP2_BLUE, "unlockedObject/ShopItemIcon");
		IslandSwitchScene.TapUI(dialog.m_BuyButton.transform);
		IslandSwitchScene.StepUntil(() => SaveDataManager.GetSaveData().m_secondIslandData.catShopInfo.catShopColor == CatShopInfo.KIND.BLUE);
		Assert.Equal(1000 - GameController.GetCatCoinPrice(ItemList.CATSHOP2_BLUE), PlayerController.GetCatCoin());

		Load(MAP_TYPE.SECOND_MAP);
		ObjectManager[] shops = GameController.sInstance.m_CatShopBox.GetComponentsInChildren<ObjectManager>();
		Assert.Equal(ItemList.CATSHOP2_BLUE, Assert.Single(shops).m_Item);
		Assert.Equal(CatShopInfo.KIND.BLUE, SaveDataManager.GetSaveData().m_secondIslandData.catShopInfo.catShopColor);
		Assert.Empty(m_Exceptions);
	}
}
