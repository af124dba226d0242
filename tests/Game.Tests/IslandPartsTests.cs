/*
 * Each test starts a local game server with its state in a new temp folder, registers the island
 * switch scene, and starts an island from an edited save through StartIsland. It then taps one
 * island object and steps frames until the expected dialog or state shows. xUnit builds a new
 * instance per test, so the constructor and Dispose wrap every test and no folder or server state
 * is shared between tests.
 */
using System;
using System.IO;
using System.Reflection;
using System.Text.Json.Nodes;
using Drarivan.Models;
using GameServer;
using UnityEngine;
using Xunit;

/// <summary>
/// The island's own parts that a tap reaches (the ship, the explorer cave, the fishing place's signboard and book,
/// the moles), on the island as the host program builds it, by taps on the screen.
/// </summary>
public class IslandPartsTests : IDisposable
{
	/// <summary>
	/// NonPublic is included so reflection reaches private fields such as m_BrokenCave and
	/// m_MolePoolCount; Instance leaves static fields out.
	/// </summary>
	private const BindingFlags FIELDS = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;

	private readonly string m_Folder;
	private readonly Server m_Server;

	public IslandPartsTests()
	{
		// The "N" format writes the Guid as 32 digits without hyphens, which gives a folder name
		// no other run uses.
		m_Folder = Path.Combine(Path.GetTempPath(), "IslandPartsTests-" + Guid.NewGuid().ToString("N"));
		m_Server = new Server(Server.DEFAULT_PORT, Path.Combine(m_Folder, "GameServerState"));
		m_Server.Start();
		IslandSwitchScene.Register();
	}

	public void Dispose()
	{
		// The engine host is reset before the server stops, and the folder is then deleted with
		// everything under it, including the server's state.
		EngineHost.Reset();
		m_Server.Stop();
		Directory.Delete(m_Folder, true);
	}

	/// <summary>
	/// A new device's account, its save at the level (the bridge's area open, the fishing place mended, the
	/// tutorials done but those kept; the island named or not), and the island started on it by the island switch.
	/// </summary>
	private static void StartIsland(int level, bool named, params string[] keepTutorials)
	{
		IslandSwitchScene.NewDevice();
		// The save is edited after PastTutorials builds it and before StartIsland reads it; the
		// empty items array starts the player with no items.
		SaveDataModel_2 save = IslandSwitchScene.PastTutorials(keepTutorials);
		save.m_commonData.user.level = level;
		save.m_commonData.user.items = new int[0];
		save.m_commonData.fishing.brokenInfo.hasExtended = true;
		save.m_firstIslandData.map.extend_area.Add(20);
		// This static is set on every call, so a value left by an earlier test never carries over.
		FriendIslandController.HasRegisterFinished = named;
		IslandSwitchScene.StartIsland(save);
		EngineHost.Step(60);
	}

	private static bool DialogShows(string name)
	{
		return Singleton<DialogManager>.I.IsDialogShowingForefrontAndStack(name);
	}

	[Fact]
	public void Ship_OnceTheIslandIsNamed_SailsOnATap_AndItsMapShowsTheIslands_TheOwnWithItsMenu()
	{
		StartIsland(10, true);
		IslandSwitchScene.TapOn(ShipController.I.transform.Find("ShipObject"));
		IslandSwitchScene.StepUntil(() => DialogShows("DialogMoveFriendIsland"));
		IslandSwitchScene.StepUntil(() => !MoveFriendIslandDialog.IsOpeningDialog);
		// The player's own island stands on the map's first page of favourites; a tap opens its menu, with its icon.
		FriendIslandIcon mine = UnityEngine.Object.FindObjectOfType<FriendIslandIcon>();
		Assert.NotNull(mine);
		IslandSwitchScene.TapUI(mine.transform.Find("button"));
		GameObject menu = UIController._GetDialog("DialogMyIslandMenu");
		// The menu object is fetched before it shows, so the wait checks both that it is at the
		// front and that its icon has been built inside it.
		IslandSwitchScene.StepUntil(() => DialogShows("DialogMyIslandMenu") && menu.GetComponentInChildren<FriendIslandIcon>() != null);
		Assert.NotNull(menu.GetComponentInChildren<ExtendShopIconManager>());
	}

	[Fact]
	public void NamingTutorial_TheShipEntersThePort_AndTheTutorialGoesOn()
	{
		// The two named tutorials are kept unfinished, so the naming tutorial still runs at level
		// 8 on an unnamed island.
		StartIsland(8, false, "Tutorial_InputIslandName", "Tutorial_InIslandMap");
		Tutorial_InputIslandName tutorial = null;
		// The assignment inside the lambda keeps the tutorial once it exists, so the next wait can
		// read its Progress.
		IslandSwitchScene.StepUntil(() => (tutorial = TutorialController.GetTutorial<Tutorial_InputIslandName>()) != null);
		IslandSwitchScene.StepUntil(() => tutorial.Progress > (int)Tutorial_InputIslandName.StateList.ENTER_PORT);
		Assert.True(TouchController.m_TouchableFlag);
	}

	[Fact]
	public void ExplorerCave_OpensItsRepairDialogOnATap()
	{
		StartIsland(20, false);
		// m_BrokenCave is private, so it is read by reflection from the ExplorerController
		// singleton.
		GameObject cave = (GameObject)typeof(ExplorerController).GetField("m_BrokenCave", FIELDS).GetValue(ExplorerController.sInstance);
		IslandSwitchScene.TapOn(cave.transform);
		IslandSwitchScene.StepUntil(() => DialogShows("DialogExtendBuilding"));
	}

	[Fact]
	public void FishingPlace_DuringItsEvents_SignboardOpensTheNews_AndTheBookTheEventsFishBook()
	{
		// The master parameters are changed before StartIsland, so the island starts with both
		// events at a remaining value of 3600 and an event fish book with no records.
		JsonObject parameter = m_Server.Master("parameter").AsObject();
		parameter["FISHING_EVENT_TIME_REMAINING"] = 3600;
		parameter["IS_FISHING_CAMPAIGN"] = true;
		parameter["EVENT_FISH_DICTIONARY_REMAINING"] = 3600;
		parameter["EVENT_FISH_DICTIONARY"] = JsonNode.Parse("{\"EventName\":\"SUMMER\",\"record\":[]}");
		m_Server.SetMaster("parameter", parameter);
		StartIsland(20, false);
		IslandSwitchScene.TapOn(SignboardController.sInstance.m_Collider.transform);
		IslandSwitchScene.StepUntil(() => DialogShows("DialogEventNews"));
		// The news is closed without animation, and the wait runs until it is gone, so the book
		// tap that follows is not made under an open dialog.
		UIController.CloseDialogNonAnimation("DialogEventNews", null);
		IslandSwitchScene.StepUntil(() => !DialogShows("DialogEventNews"));

		IslandSwitchScene.TapOn(FishDictionaryObject.sInstance.transform);
		IslandSwitchScene.StepUntil(() => DialogShows("DialogEventFishDictionary"));
	}

	[Fact]
	public void FishingPlace_WithoutARod_HintsWhereOneIs_AndWithAWornRod_ShowsItBroken()
	{
		StartIsland(20, false);
		Transform place = FishingController.sInstance.m_FishingPoint.transform;
		IslandSwitchScene.TapOn(place);
		IslandSwitchScene.StepUntil(() => DialogShows("DialogRodHint"));
		UIController.CloseDialogNonAnimation("DialogRodHint", null);
		IslandSwitchScene.StepUntil(() => !DialogShows("DialogRodHint"));

		// A bought FISHROD1 with a count of 0 is equipped, so the second tap on the same place
		// meets a worn rod instead of no rod.
		FishingController.sInstance.m_RodList["FISHROD1"] = new FishingModel.RodInfo { isBuy = true, count = 0 };
		FishingController.EquipRod(ItemList.FISHROD1);
		IslandSwitchScene.TapOn(place);
		IslandSwitchScene.StepUntil(() => DialogShows("DialogFishingBroken"));
	}

	[Fact]
	public void Moles_ComeOutAgainAndAgain_AndATapGivesAnExperienceStar()
	{
		StartIsland(20, false);
		AnimalController animals = AnimalController.sInstance;
		// The pool count is set to 3 before two AppearMole calls; ten frames later, exactly two
		// moles must be under m_MoleBox.
		typeof(AnimalController).GetField("m_MolePoolCount", FIELDS).SetValue(animals, 3);
		animals.AppearMole();
		animals.AppearMole();
		EngineHost.Step(10);
		MoleAnimationManager[] moles = animals.m_MoleBox.GetComponentsInChildren<MoleAnimationManager>();
		Assert.Equal(2, moles.Length);
		int experience = PlayerController.GetDummyExperience();
		IslandSwitchScene.EndSpeech();
		IslandSwitchScene.TapOn(moles[0].transform);
		IslandSwitchScene.StepUntil(() => PlayerController.GetDummyExperience() > experience);
	}
}
