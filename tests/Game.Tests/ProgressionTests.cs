using System;
using System.IO;
using System.Linq;
using System.Text.Json.Nodes;
using GameServer;
using UnityEngine;
using Xunit;

/// <summary>
/// A player's way on by level, on the island as the host program builds it against the game-server stand-in on this
/// machine: the functions the server's note releases at the levels it has heard, the enhancer's list of the player's
/// facilities, the shop's shelf at level 25, a shop category's shelves shown by its button, the level-up dialog at a
/// level reached in play.
/// </summary>
public class ProgressionTests : IDisposable
{
	private readonly string m_Folder;
	private readonly Server m_Server;

	public ProgressionTests()
	{
		m_Folder = Path.Combine(Path.GetTempPath(), "ProgressionTests-" + Guid.NewGuid().ToString("N"));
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

	/// <summary>A new account's save at the level, every tutorial over.</summary>
	private static SaveDataModel_2 NewSave(int level)
	{
		IslandSwitchScene.ForgetServerClock();
		IslandSwitchScene.NewDevice();
		SaveDataModel_2 save = IslandSwitchScene.PastTutorials();
		save.m_commonData.user.level = level;
		return save;
	}

	/// <summary>The island starts again on its save, as a new process: the server's function note has answered.</summary>
	private static void Restart()
	{
		GameController.SaveAll();
		PlayerPrefs.DeleteKey("Function_MISSION");
		IslandSwitchScene.ForgetServerClock();
		EngineHost.LoadScene(IslandSwitchScene.SWITCH);
		IslandSwitchScene.StepUntil(IslandSwitchScene.IslandLoaded);
		LoginBonusTests.CloseStartDialogs();
		IslandSwitchScene.StepUntil(() => PlayerPrefs.HasKey("Function_MISSION"));
	}

	/// <summary>A new account at the level starts, its server hears the level (the first start's backup), and it restarts.</summary>
	private void StartHeardAndRestart(int level)
	{
		IslandSwitchScene.StartIsland(NewSave(level));
		IslandSwitchScene.StepUntil(() => m_Server.store.Find(PlayerController.GetUserId()).level == level);
		Restart();
	}

	[Fact]
	public void FunctionNote_ReleasesTheEnhancerAtTheLevelUpTo15TheServerHeard_TheFlowerBedNotBefore25()
	{
		// The server hears level 14 from the first start's backup; its note answers the next start.
		StartHeardAndRestart(14);
		Assert.True(FunctionController.I.IsFunctionUnlocked(FunctionType.MISSION));
		Assert.False(FunctionController.I.IsFunctionUnlocked(FunctionType.FACILITY_ENHANCE));

		// Level 15 by experience: the level-up log tells the server, whose note releases the enhancer (asked
		// again on the log's answer, and at each start).
		PlayerController.AddExperience(PlayerController.GetNextLevelExperience() - PlayerController.GetExperience());
		Assert.Equal(15, PlayerController.GetLevel());
		IslandSwitchScene.StepUntil(() => m_Server.store.Find(PlayerController.GetUserId()).level == 15);
		Restart();
		Assert.True(FunctionController.I.IsFunctionUnlocked(FunctionType.FACILITY_ENHANCE));
		Assert.False(FunctionController.I.IsFunctionUnlocked(FunctionType.FLOWER));
		Assert.False(FunctionController.I.IsFunctionUnlocked(FunctionType.SECOND_ISLAND));
	}

	[Fact]
	public void EnhancerList_HoldsTheBakerysButton_WhoseTapOpensItsDetails()
	{
		SaveDataModel_2 save = NewSave(15);
		save.m_firstIslandData.objects.Add(new SaveDataModel_2.ObjectData { x = 16, y = 8, item = (int)ItemList.BAKERY });
		save.m_firstIslandData.objects.Add(new SaveDataModel_2.ObjectData { x = 12, y = 8, item = (int)ItemList.FACILITYENHANCER });
		IslandSwitchScene.StartIsland(save);
		EngineHost.Step(60);
		IslandSwitchScene.TapOn(GameController.sInstance.FacilityEnhancerBox.transform.GetChild(0));
		FacilityEnhanceDialog list = UIController.GetDialog<FacilityEnhanceDialog>("DialogFacilityEnhance");
		EngineHost.Step(30);
		Assert.True(Singleton<DialogManager>.I.IsForefront(list));

		// One button, the bakery's (FACILITY_ID 1), where the enhancer's tutorial points.
		Transform shelf = list.transform.Find("Background/Scroller/FacilityEnhanceShelf(Clone)");
		Assert.NotNull(shelf);
		Assert.Equal(new string[] { "1" }, shelf.Cast<Transform>().Select(t => t.name).ToArray());
		IslandSwitchScene.TapUI(shelf.Find("1"));
		EngineHost.Step(30);
		FacilityEnhanceDetailDialog detail = UIController.GetDialog<FacilityEnhanceDetailDialog>("DialogFacilityEnhanceDetail");
		Assert.True(Singleton<DialogManager>.I.IsForefront(detail));
		Assert.Equal(FACILITY_ID.BAKERY, detail.GetFacilityId());
	}

	[Fact]
	public void Shop_AtLevel25_ShelvesTheFlowerBedForSale()
	{
		SaveDataModel_2 save = NewSave(25);
		save.m_commonData.functionNote.data[FunctionType.FLOWER.ToString()] = true;
		IslandSwitchScene.StartIsland(save);
		IslandSwitchScene.StepUntil(() => ShopLayoutSettings.I.ShopLayoutData.ShopLayoutList != null);
		Vector3 icon = UIController.sInstance.m_UICamera.WorldToScreenPoint(UIController.sInstance.m_ShopIcon.transform.position);
		EngineHost.Tap(new Vector2(icon.x, icon.y));
		EngineHost.Step(8);

		// On its shelf for its 300 coins, not sold out: the level rows give one flower bed at level 25.
		ShopItem bed = Array.Find(ShopDialog.sInstance.GetComponentsInChildren<ShopItem>(), i => i.ItemId == (int)ItemList.FLOWERBED);
		Assert.NotNull(bed);
		Transform price = bed.transform.Find("unlockedObject/InformationText");
		Assert.True(price.gameObject.activeInHierarchy);
		Assert.Equal("300", price.GetComponent<TextMesh>().text);
	}

	[Fact]
	public void Shop_ACategoryListingAnItemNewerThanTheTable_ShowsItsShelvesByItsButton()
	{
		// The server's tool category is shown by its button, and lists an item this client's table does not hold yet.
		JsonObject parameter = m_Server.Master("parameter").AsObject();
		JsonObject tools = parameter["shop"].AsArray().First(c => (string)c["categoryType"] == "TOOL").AsObject();
		tools["partial"] = true;
		tools["items"].AsArray().Add(JsonNode.Parse("{\"id\":99999}"));
		m_Server.SetMaster("parameter", parameter);
		IslandSwitchScene.StartIsland(NewSave(10));
		IslandSwitchScene.StepUntil(() => ShopLayoutSettings.I.ShopLayoutData.ShopLayoutList != null);
		Vector3 icon = UIController.sInstance.m_UICamera.WorldToScreenPoint(UIController.sInstance.m_ShopIcon.transform.position);
		EngineHost.Tap(new Vector2(icon.x, icon.y));
		EngineHost.Step(8);

		// Its button shows the category alone, the axe on its shelf.
		ShopShelf shelf = Array.Find(ShopDialog.sInstance.GetComponentsInChildren<ShopShelf>(), s => s.m_shopShelfData.m_category == "TOOL");
		Assert.NotNull(shelf);
		shelf.CategoryButtonReleased();
		EngineHost.Step(2);
		ShopShelf[] shelves = ShopDialog.sInstance.GetComponentsInChildren<ShopShelf>();
		Assert.All(shelves, s => Assert.Equal("TOOL", s.m_shopShelfData.m_category));
		Assert.Contains(ShopDialog.sInstance.GetComponentsInChildren<ShopItem>(), i => i.ItemId == (int)ItemList.AX);
	}

	[Fact]
	public void LevelUpTo25_TheDialogListsTheFlowerBed()
	{
		// A level-24 player whose server has heard level 24 (the first start's backup): the next start's note keeps
		// the flower bed's function back.
		StartHeardAndRestart(24);
		Assert.False(FunctionController.I.IsFunctionUnlocked(FunctionType.FLOWER));

		// Level 25 by a harvest's experience; its star reaches the gauge a second later and the level-up dialog opens.
		int gain = PlayerController.GetNextLevelExperience() - PlayerController.GetExperience();
		PlayerController.AddExperience(gain);
		Assert.Equal(25, PlayerController.GetLevel());
		EngineHost.Step(30);
		PlayerController.AddDummyExperience(gain);
		IslandSwitchScene.StepUntil(() => UIController.IsDialogOpened("DialogLevelUp"));
		EngineHost.Step(10);

		// The level's new item, the flower bed, is on it by its name.
		LvUpDialog dialog = UnityEngine.Object.FindObjectOfType<LvUpDialog>();
		string[] names = dialog.m_UnlockItemList.Where(t => t.gameObject.activeInHierarchy)
			.Select(t => t.Find("Name").GetComponent<TextMesh>().text).ToArray();
		Assert.Contains(GameString.GetString(ItemList.FLOWERBED.ToString()), names);
	}
}
