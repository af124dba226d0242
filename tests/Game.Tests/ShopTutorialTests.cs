using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using GameServer;
using UnityEngine;
using Xunit;

/// <summary>
/// The tutorials' shop steps, on the island as the host program builds it: a tapped shop item opens the buy dialog
/// ("DialogSHOPAkindo"), whose buy button buys it (and the tutorial goes on); the level-ups pay for what their
/// tutorials send a new player to buy; a bought building is put down where there is room; the present put out from
/// the box counts as put out for the tutorial that waits for it; what a tutorial points at swells a little, so a tap
/// beside it is the tap's own; a field's crops are on the screen; a ten-piece set gives ten tools; the shop's extension
/// raises the shop; a visitor's card sends it home, or ticks it for the order line's sending home.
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
		IslandSwitchScene.EndSpeech();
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
	public void AddCatTutorial_CatBoughtWhileClackersPlay_GoesOnToItsSpeechAndEnd_TheCameraFree()
	{
		TutorialSaveManager.SetCurrentTutorialSubState("AddCat", 1);
		StartIsland(3, "Tutorial_AddCat");
		PlayerController.SetMoney(GameController.GetCoinPrice(ItemList.DRARIVAN));
		ShopAkindoDialog dialog = OfferInShop(ItemList.DRARIVAN);

		// Bought while a celebration's clackers play: the tutorial would follow the cat only once they stop, but the cat
		// has landed by then; its next speech (which waits for a still camera) comes, and the tutorial ends.
		UIController.sInstance.ShowClackerParticle();
		IslandSwitchScene.TapUI(dialog.m_BuyButton.transform);
		Tutorial_AddCat tutorial = UnityEngine.Object.FindObjectOfType<Tutorial_AddCat>();
		IslandSwitchScene.StepUntil(() => tutorial.Progress > 4);
		UIController.sInstance.HideClackerParticle();
		IslandSwitchScene.StepUntil(() => SpeechManager.m_SpeechingFlag);
		IslandSwitchScene.EndSpeech();
		IslandSwitchScene.StepUntil(() => TutorialController.IsTutorialEnd("AddCat"));
		EngineHost.Step(5);
		Assert.False(GameCamera.IsMoved());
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

	[Fact]
	public void PresentTrampoline_PutOutFromTheBoxThroughTheBuyDialog_DecopartsPointsAtIt()
	{
		// The DecoParts line at its shop step, the present trampoline in the box (as its first step gave it).
		TutorialSaveManager.SetCurrentTutorialSubState("DecoParts", 2);
		StartIsland(2, "Tutorial_AddDecoParts", "Tutorial_Decoparts");
		ShopAkindoDialog dialog = OfferInShop(ItemList.TRAMPOLINE);
		int held = PlayerController.GetCountInBox(ItemList.TRAMPOLINE);
		IslandSwitchScene.TapUI(dialog.m_BuyButton.transform);
		IslandSwitchScene.StepUntil(() => TouchController.IsMovingMode() && UnityEngine.Object.FindObjectOfType<Tutorial_Decoparts>() != null);

		// Put out: out of the box, on the island, and the tutorial that waited for it points at it.
		TouchController.sInstance.OnPushDecideButton();
		EngineHost.Step(3);
		Assert.False(TouchController.IsMovingMode());
		Assert.Equal(held - 1, PlayerController.GetCountInBox(ItemList.TRAMPOLINE));
		Assert.Equal(1, UnityEngine.Object.FindObjectOfType<Tutorial_Decoparts>().Progress);
	}

	[Fact]
	public void ShopItemATutorialPointsAt_SwellsALittle_ATapOnTheItemBesideItOffersThatItem()
	{
		// The cat tutorial points at the cat on its shelf; its picture swells in its pulses (the pictures here are
		// blank, one unit wide).
		TutorialSaveManager.SetCurrentTutorialSubState("AddCat", 1);
		StartIsland(3, "Tutorial_AddCat");
		IslandSwitchScene.EndSpeech();
		IslandSwitchScene.TapUI(UIController.sInstance.m_ShopIcon.transform);
		EngineHost.Step(5);
		ShopItem[] items = ShopDialog.sInstance.GetComponentsInChildren<ShopItem>();
		Transform cat = Array.Find(items, i => i.ItemId == (int)ItemList.DRARIVAN).transform;
		IslandSwitchScene.StepUntil(() => cat.localScale.x > 1.1f);
		Assert.True(cat.localScale.x <= 1.25f);

		// At the pulse's height, the field beside it tapped: the buy dialog offers the field.
		IslandSwitchScene.TapUI(Array.Find(items, i => i.ItemId == (int)ItemList.FIELD).transform.Find("unlockedObject/ShopItemIcon"));
		ShopAkindoDialog dialog = UIController.GetDialog<ShopAkindoDialog>("DialogSHOPAkindo");
		IslandSwitchScene.StepUntil(() => dialog.GetState() == PanelState.OPENED);
		Assert.Equal(ItemList.FIELD, typeof(ShopAkindoDialog).GetField("m_SelectItem", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(dialog));
	}

	[Fact]
	public void EmptyFieldTapped_AtLevelFive_ItsFiveCropsAreOnTheScreen_WheatSowsIt()
	{
		// A level-5 island with an empty field.
		IslandSwitchScene.ForgetServerClock();
		IslandSwitchScene.NewDevice();
		SaveDataModel_2 save = IslandSwitchScene.PastTutorials();
		save.m_commonData.user.level = 5;
		save.m_firstIslandData.objects.Add(new SaveDataModel_2.ObjectData { x = 12, y = 3, item = (int)ItemList.FIELD });
		save.m_firstIslandData.drarivan.total = 1;
		IslandSwitchScene.StartIsland(save);
		FieldManager field = null;
		IslandSwitchScene.StepUntil(() => (field = UnityEngine.Object.FindObjectOfType<FieldManager>()) != null);
		EngineHost.Step();

		// Tapped, its popup offers the five crops of level 5, the wheat on the screen; tapped, it sows.
		Camera camera = GameController.sInstance.m_MainCamera;
		GameCamera.InstantMove(new Vector3(field.transform.position.x, field.transform.position.y, camera.transform.position.z));
		EngineHost.Step();
		Vector3 point = camera.WorldToScreenPoint(field.transform.position);
		EngineHost.Tap(new Vector2(point.x, point.y));
		EngineHost.Step(30);
		IslandItemPopup popup = TouchController.sInstance.m_ItemPopup;
		Assert.True(popup.IsOpened());
		Transform wheat = TutorialUtility.FindChild(popup.transform, "WHEAT");
		Vector3 screen = UIController.sInstance.m_UICamera.WorldToScreenPoint(wheat.position);
		Assert.InRange(screen.x, 0f, Screen.width);
		Assert.InRange(screen.y, 0f, Screen.height);
		IslandSwitchScene.TapUI(wheat);
		EngineHost.Step(3);
		Assert.Equal(FieldManager.FieldState.Grow, field.m_State);
	}

	[Fact]
	public void ShopExtension_BoughtThroughTheBuyDialog_RaisesTheShop_AndItsLineTakesMoreVisitors()
	{
		StartIsland(8);
		PlayerController.SetMoney(GameController.GetCoinPrice(ItemList.EXTENDSHOP));
		Assert.Equal(0, ShopLevelController.GetShopLevel());
		int visitors = ShopLineManager.MaxVisitorCount();
		ShopAkindoDialog dialog = OfferInShop(ItemList.EXTENDSHOP);
		IslandSwitchScene.TapUI(dialog.m_BuyButton.transform);
		EngineHost.Step(5);
		Assert.Equal(0, PlayerController.GetMoney());
		Assert.Equal(1, ShopLevelController.GetShopLevel());
		Assert.True(ShopLineManager.MaxVisitorCount() > visitors);
		// Its celebration at the cat house ends with the shop's level-1 look, and touch comes back.
		IslandSwitchScene.StepUntil(() => OrderShopPositionManager.sInstance.m_OptionParts[1].activeSelf && TouchController.m_TouchableFlag);
	}

	/// <summary>The order line opened by its button once the first visitors wait at the shop.</summary>
	private static OrderLineDialog OpenOrderLine(int waiting)
	{
		List<OrderIsland1CatManager> line = ShopLineManager.sInstance.m_VisitCats;
		IslandSwitchScene.StepUntil(() => line.Count >= waiting && line.GetRange(0, waiting).TrueForAll(c => c.m_Character.CharaState == OrderIsland1Character.State.WAITSHOP));
		IslandSwitchScene.TapUI(UIController.sInstance.m_OrderLineButton.transform);
		OrderLineDialog dialog = UIController.GetDialog<OrderLineDialog>("DialogOrderLine");
		IslandSwitchScene.StepUntil(() => dialog.GetState() == PanelState.OPENED);
		return dialog;
	}

	[Fact]
	public void OrderLineCard_ByeByeButton_SendsThatVisitorHome()
	{
		StartIsland(8);
		OrderLineDialog dialog = OpenOrderLine(1);
		OrderIsland1CatManager cat = ShopLineManager.sInstance.m_VisitCats[0];
		IslandSwitchScene.TapUI(dialog.m_Island1List[0].transform.Find("ButtonByeBye"));
		EngineHost.Step(2);
		Assert.DoesNotContain(cat, ShopLineManager.sInstance.m_VisitCats);
		Assert.Equal(OrderIsland1Character.State.BYEBYEMOTION, cat.m_Character.CharaState);
		Assert.True(TutorialSaveManager.GetCatByebye());
	}

	[Fact]
	public void OrderLineCard_Ticked_OnlyItsVisitorGoesByDeleteSelect_AndTheTickGoesWithIt()
	{
		// The line full (each card a visitor's: the dialog's sending home stops at a card without one).
		StartIsland(8);
		OrderLineDialog dialog = OpenOrderLine(ShopLineManager.MaxVisitorCount());
		List<OrderIsland1CatManager> cats = new List<OrderIsland1CatManager>(ShopLineManager.sInstance.m_VisitCats);
		IslandSwitchScene.TapUI(dialog.m_Island1List[1].transform.Find("SelectCheckBox"));
		EngineHost.Step(2);
		Assert.True(dialog.m_Island1List[1].SelectFlag);
		IslandSwitchScene.TapUI(dialog.transform.Find("DeleteSelectButton"));
		EngineHost.Step(2);
		Assert.Equal(cats.FindAll(c => c != cats[1]), ShopLineManager.sInstance.m_VisitCats.FindAll(cats.Contains));

		// Opened again, the card shows the next visitor, unticked.
		IslandSwitchScene.StepUntil(() => !UIController.IsDialogOpened("DialogOrderLine"));
		dialog = OpenOrderLine(2);
		Assert.False(dialog.m_Island1List[1].SelectFlag);
	}

	[Fact]
	public void AxTenPieceSet_BoughtThroughTheBuyDialog_GivesTenAxes()
	{
		StartIsland(6);
		PlayerController.SetMoney(GameController.GetCoinPrice(ItemList.AX10));
		int axes = PlayerController.GetItemCount(ItemList.AX);
		ShopAkindoDialog dialog = OfferInShop(ItemList.AX10);
		IslandSwitchScene.TapUI(dialog.m_BuyButton.transform);
		EngineHost.Step(5);
		Assert.Equal(0, PlayerController.GetMoney());
		Assert.Equal(axes + 10, PlayerController.GetItemCount(ItemList.AX));
		Assert.Equal(0, PlayerController.GetItemCount(ItemList.AX10));
	}
}
