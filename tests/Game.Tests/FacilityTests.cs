using System;
using System.Reflection;
using UnityEngine;
using Xunit;

/// <summary>
/// Part P16 (facilities, flower beds): the island's production as the game joins it, on the
/// island's controllers (GameController with its tables, PlayerController, the save) and the game's
/// clock (ServerStatusController's server time, which runs with the frames).
/// </summary>
public class FacilityTests : IDisposable
{
	private const int SERVER_TIME = 1700000000;

	public FacilityTests()
	{
		EngineHost.Reset();
		GameObject ui = new GameObject("UIRoot");
		ui.AddComponent<DialogManager>();
		ui.AddComponent<BackGroundAnimation>();
		ui.AddComponent<UIController>();
		// The island's tables and clock come from GameController (its Awake); its start, the login
		// and the island's building, is not part of these jobs.
		new GameObject("GameController").AddComponent<GameController>().gameObject.SetActive(false);
		new GameObject("AchievementController").AddComponent<AchievementController>();
		GameObject playerObject = new GameObject("PlayerController");
		playerObject.SetActive(false);
		PlayerController player = playerObject.AddComponent<PlayerController>();
		player.m_ItemList = GameController.sInstance.m_ItemList;
		player.m_LvController = GameController.sInstance.m_LevelController;
		playerObject.SetActive(true);
		PlayerController.SetLevel(10);
		PlayerController.SetFacilityCount(new int[0]);
		SaveDataManager.Load(0, true);
		ServerStatusController.SetServerTime(SERVER_TIME);
		EngineHost.Step();
	}

	public void Dispose()
	{
		EngineHost.FrameTime = 1f / 30f;
		EngineHost.Reset();
	}

	/// <summary>Lets the island's clock run for the seconds, a frame at a time.</summary>
	private static void Wait(float seconds, int frames)
	{
		EngineHost.FrameTime = seconds / frames;
		EngineHost.Step(frames);
		EngineHost.FrameTime = 1f / 30f;
	}

	[Fact]
	public void Bakery_MakesQueuedBreadInTurnAfterItsTime_AndThePlayerTakesIt()
	{
		// The bakery's prefab holds its facility id before it wakes.
		GameObject bakeryObject = new GameObject("BAKERY");
		bakeryObject.SetActive(false);
		ProcessingFacilityManager bakery = bakeryObject.AddComponent<ProcessingFacilityManager>();
		bakery.m_ProcessingFacilityId = (int)FACILITY_ID.BAKERY;
		bakeryObject.SetActive(true);
		EngineHost.Step();
		Assert.Equal(new[] { ItemList.BREAD, ItemList.HONEYTOAST }, bakery.m_ItemMenuList.ToArray());
		Assert.True(FacilityBuildController.sInstance.IsExist(ItemList.BAKERY));

		// Bread takes three wheat: without them nothing is queued or taken.
		PlayerController.SetItemCount(ItemList.WHEAT, 5);
		Assert.True(bakery.SetItem((int)ItemList.BREAD));
		Assert.False(bakery.SetItem((int)ItemList.BREAD));
		Assert.Equal(2, PlayerController.GetItemCount(ItemList.WHEAT));
		Assert.Single(bakery.GetWaitItemList());

		PlayerController.SetItemCount(ItemList.WHEAT, 3);
		Assert.True(bakery.SetItem((int)ItemList.BREAD));
		Assert.Equal(0, PlayerController.GetItemCount(ItemList.WHEAT));
		Assert.True(bakery.IsCreating);

		// A bread takes 300 seconds; the second one starts when the first is done.
		Wait(290f, 29);
		Assert.False(bakery.HasCompletedItem);
		Assert.Equal(2, bakery.GetWaitItemList().Count);
		Wait(20f, 2);
		Assert.True(bakery.HasCompletedItem);
		Assert.Single(bakery.GetWaitItemList());
		Assert.False(bakery.CanStorage);

		bakery.OnTap();
		Assert.Equal(1, PlayerController.GetItemCount(ItemList.BREAD));
		Assert.False(bakery.HasCompletedItem);

		Wait(300f, 30);
		Assert.False(bakery.IsCreating);
		bakery.OnTap();
		Assert.Equal(2, PlayerController.GetItemCount(ItemList.BREAD));
		Assert.True(bakery.CanStorage);
	}

	[Fact]
	public void BakeryCoinUp_PaysMoreForOrdersOfItsGoodsOnly()
	{
		GameObject shopObject = new GameObject("ShopLine");
		shopObject.SetActive(false);
		ShopLineManager shopLine = shopObject.AddComponent<ShopLineManager>();
		// Order 7 asks for bread (made in the bakery) and corn, for 150 coins; order 0 for wheat.
		Assert.Equal(0, shopLine.GetEnhanceBonusMoney(7));

		FacilityEnhanceDataModel bakery = new FacilityEnhanceDataModel(FACILITY_ID.BAKERY);
		Assert.True(bakery.HasAbility(FacilityEnhanceUtil.ABILITY.COINUP));
		bakery.LevelUpAbility(FacilityEnhanceUtil.ABILITY.COINUP);

		Assert.True(FacilityEnhanceUtil.IsUnlockedAbility(FACILITY_ID.BAKERY, FacilityEnhanceUtil.ABILITY.COINUP));
		Assert.Equal(1, FacilityEnhanceUtil.GetUnlockedStarCount(FACILITY_ID.BAKERY));
		Assert.Equal(23, shopLine.GetEnhanceBonusMoney(7));
		Assert.Equal(0, shopLine.GetEnhanceBonusMoney(0));
	}

	/// <summary>The new-flower dialog with the name text and flower picture its prefab holds.</summary>
	private static NewFlowerDialog AddNewFlowerDialog()
	{
		GameObject dialogObject = new GameObject("DialogNewFlower");
		dialogObject.SetActive(false);
		dialogObject.transform.parent = UIController.sInstance.transform;
		NewFlowerDialog dialog = dialogObject.AddComponent<NewFlowerDialog>();
		GameObject nameObject = new GameObject("NameText");
		nameObject.transform.parent = dialogObject.transform;
		nameObject.AddComponent<TextMesh>();
		dialog.m_NameText = nameObject.AddComponent<TextMeshHelper>();
		GameObject flowerObject = new GameObject("FlowerSprite");
		flowerObject.transform.parent = dialogObject.transform;
		dialog.m_FlowerSprite = flowerObject.AddComponent<exSprite>();
		UIController.MakePlaceholder(dialog);
		return dialog;
	}

	[Fact]
	public void FlowerBed_GrowsASeedToAFlower_WhichGoesToTheFlowerBook()
	{
		// A new start of the app: the flower book (a plain singleton) holds no flower another test picked.
		typeof(FlowerBedController).GetField("m_Instance", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, null);
		NewFlowerDialog dialog = AddNewFlowerDialog();
		ItemList seed = ItemList.FLORISTSEEDSPRINGNORMAL;
		GameController.sInstance.m_ItemList.Param[(int)seed].WaitTime = 600f;
		FlowerBedManager bed = new GameObject("FLOWERBED").AddComponent<FlowerBedManager>();
		EngineHost.Step();

		Assert.False(bed.SetGrowStart(seed));
		PlayerController.SetItemCount(seed, 1);
		Assert.True(bed.SetGrowStart(seed));
		Assert.Equal(0, PlayerController.GetItemCount(seed));
		Assert.Contains(bed, FlowerBedManager.GetGrowingField(seed));

		Wait(590f, 59);
		Assert.Equal(FlowerBedManager.GrowState.Empty, bed.m_GrowState);
		Wait(20f, 2);
		Assert.Equal(FlowerBedManager.GrowState.Bloom, bed.m_GrowState);
		Assert.DoesNotContain(bed, FlowerBedManager.GetGrowingField(seed));
		ItemList flower = bed.m_Flower;
		Assert.True(FlowerBedSettings.FLOWER_POP_RATE[ItemList.NORMALFLOWERSEEDA].ContainsKey(flower));

		Assert.Equal(flower, bed.Harvest());
		Assert.Equal(FlowerBedManager.GrowState.NONE, bed.m_GrowState);
		Assert.Equal(1, PlayerController.GetItemCount(flower));
		Assert.True(FlowerBedController.I.HasGettedFlowerOnDictionary(flower));
		Assert.False(FlowerBedController.I.IsFirstGet(flower));
		EngineHost.Step(10);
		Assert.True(dialog.gameObject.activeSelf);
	}
}
