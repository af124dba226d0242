using System;
using System.IO;
using System.Linq;
using System.Text.Json.Nodes;
using GameServer;
using UnityEngine;
using Xunit;

/// <summary>
/// The processing facilities' popup and their enhancement, the rod box, the bait factory, the broken fishery boat and a
/// fishing campaign's record, on the island as the host program builds it (level 20, every tutorial over, three cats).
/// </summary>
public class FacilityPopupTests : IDisposable
{
	/// <summary>
	/// Unique per test instance. The server keeps its state in a GameServerState subfolder, and
	/// Dispose deletes the whole tree recursively.
	/// </summary>
	private readonly string m_Folder;
	private readonly Server m_Server;

	public FacilityPopupTests()
	{
		// The "N" format gives 32 hex digits with no hyphens, so two instances never share a
		// folder.
		m_Folder = Path.Combine(Path.GetTempPath(), "FacilityPopupTests-" + Guid.NewGuid().ToString("N"));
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

	/// <summary>A new account's save: level 20, the fishing place mended, three cats, a bakery when asked.</summary>
	private static SaveDataModel_2 NewSave(bool bakery)
	{
		IslandSwitchScene.NewDevice();
		SaveDataModel_2 save = IslandSwitchScene.PastTutorials();
		save.m_commonData.user.level = 20;
		// The item array starts empty, and each test sets only the counts it relies on through
		// PlayerController.SetItemCount.
		save.m_commonData.user.items = new int[0];
		save.m_commonData.fishing.brokenInfo.hasExtended = true;
		save.m_firstIslandData.drarivan.total = 3;
		if (bakery)
		{
			// A bakery object at tile (16, 8). Bakery() finds it among the processing facilities
			// by its FACILITY_ID.
			save.m_firstIslandData.objects.Add(new SaveDataModel_2.ObjectData { x = 16, y = 8, item = (int)ItemList.BAKERY });
		}
		return save;
	}

	private static void Start(SaveDataModel_2 save)
	{
		IslandSwitchScene.StartIsland(save);
		// Sixty frames pass after loading, so the island objects exist before the first tap.
		EngineHost.Step(60);
	}

	private static void Tap(Transform button)
	{
		IslandSwitchScene.TapUI(button);
		// Every tap is followed by two frames, so a popup's state and texts are updated before the
		// next assertion.
		EngineHost.Step(2);
	}

	private static ProcessingFacilityManager Bakery()
	{
		// First throws when no facility has the bakery id, so a test that calls this on a save
		// built without a bakery fails here.
		return GameController.GetAllProcessingFacility().First(f => f.m_ProcessingFacilityId == (int)FACILITY_ID.BAKERY);
	}

	[Fact]
	public void Bakery_QueuesTwoBreads_ASecondTapUnselects_AndAShortMaterialIsNamedWithItsCount()
	{
		Start(NewSave(true));
		PlayerController.SetItemCount(ItemList.WHEAT, 6);
		PlayerController.SetItemCount(ItemList.EGG, 1);
		IslandSwitchScene.TapOn(Bakery().transform);
		ProcessingFacilityUI popup = ProcessingFacilityUI.sInstance;
		// The cook button's label on the FACILITY info panel. It reads "Make" while nothing is
		// queued and "Reserve" once items are waiting.
		TextMeshHelper cookText = popup.m_Infos[(int)ProcessingFacilityUI.CREATE_BUTTON_ID.FACILITY].m_CookButtonText;
		Transform cook = popup.transform.Find("CookButton");

		Tap(popup.m_MenuItemButton[0].transform);
		Assert.Equal("Make", cookText.text);
		Tap(cook);
		// Two cook taps with the first recipe selected put two breads in the wait list, and the
		// six wheat and one egg set above have to cover both.
		Tap(cook);
		Assert.Equal(2, Bakery().GetWaitItemList().Count);
		Assert.Equal("Reserve", cookText.text);

		// The bread tapped again is unselected; honey toast wants the bread the player hasn't got.
		Tap(popup.m_MenuItemButton[0].transform);
		Assert.Empty(ShutterNormalManager.sInstance.transform.GetComponentsInChildren<ShutterShelf>());
		Tap(popup.m_MenuItemButton[1].transform);
		Tap(cook);
		// Honey toast needs one bread and the player has none, so the caution names the material
		// together with the missing count.
		Assert.Equal("1 more Bread are needed.", UIController.GetDialog<CautionDialog>("DialogCaution").m_MessageText.text);
	}

	[Fact]
	public void BakeryEnhanced_CoinUpTakesItsCoinsAndBlueprints()
	{
		Start(NewSave(true));
		PlayerController.AddMoney(5000);
		PlayerController.SetItemCount(ItemList.FACILITYBLUEPRINT1, 5);
		IslandSwitchScene.TapOn(Bakery().transform);
		// Thirty frames let the popup finish opening before its enhance button is tapped, and the
		// wait after the detail dialog serves the same purpose.
		EngineHost.Step(30);
		Tap(ProcessingFacilityUI.sInstance.transform.Find("Menu/EnhanceButton"));
		FacilityEnhanceDetailDialog detail = UIController.GetDialog<FacilityEnhanceDetailDialog>("DialogFacilityEnhanceDetail");
		EngineHost.Step(30);
		Assert.True(Singleton<DialogManager>.I.IsForefront(detail));

		Tap(detail.transform.Find("Dialog/Dialog/SelectContents/SubContents/COINUP"));
		Assert.True(FacilityEnhanceUtil.IsUnlockedAbility(FACILITY_ID.BAKERY, FacilityEnhanceUtil.ABILITY.COINUP));
		// This is an absolute check: the starting money plus 5000 minus the unlock price must come
		// to 4000, and all five blueprints must be spent.
		Assert.Equal(4000, PlayerController.GetMoney());
		Assert.Equal(0, PlayerController.GetItemCount(ItemList.FACILITYBLUEPRINT1));
	}

	[Fact]
	public void RodBox_RepairsTheUsedUpRod_AndEquipsAnother()
	{
		SaveDataModel_2 save = NewSave(false);
		save.m_commonData.fishing.useRod = "FISHROD1";
		// FISHROD1 is equipped but has count 0, which makes it the used-up rod. FISHROD2 is bought
		// and has 20 uses left, so it can be equipped once selected.
		save.m_commonData.fishing.rod["FISHROD1"] = new FishingModel.RodInfo { isBuy = true, count = 0, hasTapped = true };
		save.m_commonData.fishing.rod["FISHROD2"] = new FishingModel.RodInfo { isBuy = true, count = 20, hasTapped = true };
		Start(save);
		IslandSwitchScene.TapOn(FishingController.sInstance.m_FishingPoint.transform.Find("RodBox"));
		FishingRodDialog dialog = FishingRodDialog.sInstance;
		EngineHost.Step(30);

		Tap(dialog.m_Menu.m_FrontPage.Find("Button_0"));
		Tap(dialog.m_Info.m_RepairButton.transform);
		// The repair finishes over several frames, so the test steps until FishingController no
		// longer reports FISHROD1 as broken, and only then selects the second rod.
		IslandSwitchScene.StepUntil(() => !FishingController.IsRodBroken("FISHROD1"));
		Tap(dialog.m_Menu.m_FrontPage.Find("Button_1"));
		Tap(dialog.m_Info.m_EquipButton.transform);
		Assert.Equal(ItemList.FISHROD2, FishingController.GetEquipRod());
	}

	[Fact]
	public void BaitFactory_MakesBaitFromCorn()
	{
		Start(NewSave(false));
		PlayerController.SetItemCount(ItemList.CORN, 1);
		ProcessingFacilityManager factory = FishingController.GetBaitFactory().GetComponent<ProcessingFacilityManager>();
		IslandSwitchScene.TapOn(factory.transform);
		ProcessingFacilityUI popup = ProcessingFacilityUI.sInstance;
		Tap(popup.m_MenuItemButton[0].transform);
		Tap(popup.transform.Find("CookButton"));
		// Starting the cook takes the one corn at once, which is why the count is 0 before any
		// time has passed.
		Assert.True(factory.IsCreatingItem(ItemList.FISHBAIT1));
		Assert.Equal(0, PlayerController.GetItemCount(ItemList.CORN));

		// Its time over (made that long ago), a tap takes the bait.
		Tap(popup.transform.Find("CloseButton"));
		// TimeSpan.TicksPerSecond is 10,000,000, so this moves the start 1,300,000,000 ticks, or
		// 130 seconds, earlier. The 30 frames that follow let the factory notice it is done.
		factory.m_CookingStartTime -= 130 * TimeSpan.TicksPerSecond;
		EngineHost.Step(30);
		IslandSwitchScene.TapOn(factory.transform);
		Assert.Equal(1, PlayerController.GetItemCount(ItemList.FISHBAIT1));
	}

	[Fact]
	public void UsedUpFisheryBoat_ItsBrokenDialogShowsTheRepairTime()
	{
		SaveDataModel_2 save = NewSave(false);
		save.m_commonData.functionNote.data["FISHERY"] = true;
		save.m_commonData.fishery.brokenInfo.hasExtended = true;
		// A bought boat with count 0 is the used-up boat. The fishingInfo with boat and route both
		// set to "NONE" means no voyage is underway, so tapping the boat opens the broken dialog
		// instead.
		save.m_commonData.fishery.boat["FISHERYBOAT1"] = new FisheryModel.BoatInfo { isBuy = true, count = 0 };
		save.m_commonData.fishery.fishingInfo = new FisheryModel.FishingInfo { boat = "NONE", route = "NONE", startTime = "0" };
		Start(save);
		IslandSwitchScene.TapOn(FisheryController.GetUsingBoatObject().transform);
		DialogFisheryBoatBroken dialog = UIController.GetDialog<DialogFisheryBoatBroken>("DialogFisheryBoatBroken");
		Assert.True(Singleton<DialogManager>.I.IsForefront(dialog));
		// The repair time appears as "10 min" on the dialog's counter font.
		Assert.Equal("10 min", dialog.transform.Find("Info/Time/CounterFont").GetComponent<TextMeshHelper>().text);
	}

	[Fact]
	public void FishingCampaign_TheSignboardSendsTheRecord_AndAReachedGoalsPresentIsCounted()
	{
		// The campaign is on, version 3, with 86400 seconds (one day) left and a single aim value
		// of 30.
		m_Server.SetMaster("parameter", JsonNode.Parse("{\"IS_FISHING_CAMPAIGN\":true,\"FISHING_EVENT_VERSION\":3,\"FISHING_EVENT_TIME_REMAINING\":86400,\"FISHING_EVENT_AIM_VALUE_ARRAY\":[30]}"));
		// The goals key fishing_3 matches both the version above and the record's event number 3.
		// Reaching count 30 gives three of item 115.
		m_Server.SetMaster("eventpresents", JsonNode.Parse("{\"goals\":{\"fishing_3\":[{\"count\":30,\"item\":115,\"itemCount\":3}]}}"));
		SaveDataModel_2 save = NewSave(false);
		save.m_commonData.fishing.fishevent = new FishingModel.Event { number = 3, length = 40f, count = 2 };
		Start(save);
		IslandSwitchScene.TapOn(SignboardController.sInstance.m_Collider.transform);
		// Tapping the signboard sends the record, and the test steps until the controller has
		// counted exactly one present from a reached goal.
		IslandSwitchScene.StepUntil(() => FishingController.GetGetPresentNum() == 1);
	}
}
