using System;
using System.Collections.Generic;
using System.IO;
using GameServer;
using UnityEngine;
using Xunit;

/// <summary>
/// The tutorials' shop steps, on the island as the host program builds it: a tapped shop item opens the buy dialog
/// ("DialogSHOPAkindo"), whose buy button buys it (and the tutorial goes on); the level-ups pay for what their
/// tutorials send a new player to buy; a bought building is put down where there is room.
/// </summary>
public class ShopTutorialTests : IDisposable
{
	private readonly string m_Folder;
	private readonly Server m_Server;

	public ShopTutorialTests()
	{
		m_Folder = Path.Combine(Path.GetTempPath(), "ShopTutorialTests-" + Guid.NewGuid().ToString("N"));
		m_Server = new Server(Server.DEFAULT_PORT, m_Folder);
		m_Server.Start();
		IslandSwitchScene.Register();
	}

	public void Dispose()
	{
		EngineHost.Reset();
		m_Server.Stop();
		Directory.Delete(m_Folder, true);
	}

	/// <summary>A new player's island at the level, every tutorial done but those kept.</summary>
	private static void StartIsland(int level, params string[] keep)
	{
		IslandSwitchScene.ForgetServerClock();
		IslandSwitchScene.NewDevice();
		SaveDataModel_2 save = IslandSwitchScene.PastTutorials(keep);
		save.m_commonData.user.level = level;
		IslandSwitchScene.StartIsland(save);
		IslandSwitchScene.StepUntil(() => ShopLayoutSettings.I.ShopLayoutData.ShopLayoutList != null);
	}

	/// <summary>The shop opened by its button, and the buy dialog of the item tapped on its shelf.</summary>
	private static ShopAkindoDialog OfferInShop(ItemList item)
	{
		IslandSwitchScene.TapUI(UIController.sInstance.m_ShopIcon.transform);
		EngineHost.Step(5);
		ShopItem shopItem = Array.Find(ShopDialog.sInstance.GetComponentsInChildren<ShopItem>(), i => i.ItemId == (int)item);
		IslandSwitchScene.TapUI(shopItem.transform.Find("unlockedObject/ShopItemIcon"));
		ShopAkindoDialog dialog = UIController.GetDialog<ShopAkindoDialog>("DialogSHOPAkindo");
		IslandSwitchScene.StepUntil(() => dialog.GetState() == PanelState.OPENED);
		return dialog;
	}

	[Fact]
	public void AddCatTutorial_CatTappedInTheShop_BoughtThroughTheBuyDialog()
	{
		// A player at the cat tutorial's shop step (its speech done) with the cat's price.
		TutorialSaveManager.SetCurrentTutorialSubState("AddCat", 1);
		StartIsland(3, "Tutorial_AddCat");
		PlayerController.SetMoney(GameController.GetCoinPrice(ItemList.DRARIVAN));
		int cats = PlayerController.GetAllCatCount();

		// The cat tapped on its shelf is offered in the buy dialog, the tutorial's arrow on its buy button; nothing
		// is bought yet.
		ShopAkindoDialog dialog = OfferInShop(ItemList.DRARIVAN);
		EngineHost.Step(2);
		Assert.NotNull(dialog.m_BuyButton.transform.Find("UIArrow(Clone)"));
		Assert.Equal(cats, PlayerController.GetAllCatCount());

		// Bought: paid for, one cat more, which the tutorial follows down; the shop has closed.
		IslandSwitchScene.TapUI(dialog.m_BuyButton.transform);
		EngineHost.Step(10);
		Assert.Equal(0, PlayerController.GetMoney());
		Assert.Equal(cats + 1, PlayerController.GetAllCatCount());
		Assert.False(UIController.IsDialogOpened("DialogSHOP"));
		Assert.False(UIController.IsDialogOpened("DialogSHOPAkindo"));
		Assert.True(UnityEngine.Object.FindObjectOfType<Tutorial_AddCat>().Progress > 2);
	}

	[Fact]
	public void LevelUps_PayForWhatTheirTutorialsBuy_TheCatAtThreeAndTheBakeryAtFive()
	{
		StartIsland(3);
		PlayerController.SetMoney(0);
		PlayerController.AddLevelItemSet();
		Assert.True(PlayerController.GetMoney() >= GameController.GetCoinPrice(ItemList.DRARIVAN));
		PlayerController.SetMoney(0);
		PlayerController.SetLevel(5);
		PlayerController.AddLevelItemSet();
		Assert.True(PlayerController.GetMoney() >= GameController.GetCoinPrice(ItemList.BAKERY));
	}

	[Fact]
	public void BakeryBought_ComesUpWhereItFits_AndDecidePutsItThere()
	{
		StartIsland(5);
		PlayerController.SetMoney(2000);
		ShopAkindoDialog dialog = OfferInShop(ItemList.BAKERY);
		IslandSwitchScene.TapUI(dialog.m_BuyButton.transform);
		IslandSwitchScene.StepUntil(() => TouchController.IsMovingMode());
		ObjectManager bakery = ObjectMoveAssistButtons.sInstance.TargetObject;
		Assert.Equal(3, bakery.EdgeLength());
		Assert.True(MapController.sInstance.IsSpaced(bakery.m_Coord, bakery.EdgeLength(), bakery));
		TouchController.sInstance.OnPushDecideButton();
		EngineHost.Step(3);
		Assert.False(TouchController.IsMovingMode());
		Assert.Equal(2000 - GameController.GetCoinPrice(ItemList.BAKERY), PlayerController.GetMoney());
		Assert.Equal((int)ItemList.BAKERY, MapController.sInstance.GetMapGrid(bakery.m_Coord).m_ObjectType);
	}
}
