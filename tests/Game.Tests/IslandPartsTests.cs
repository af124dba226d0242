using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Text.Json.Nodes;
using System.Threading;
using Drarivan.Models;
using Drarivan.Networking;
using GameServer;
using Host;
using UnityEngine;
using Xunit;

/// <summary>
/// The island's own parts that a tap reaches (the ship, the explorer cave, the expansion signboard, the fishing
/// place's signboard and book, the moles), on the island as the host program builds it, by taps on the screen.
/// </summary>
public class IslandPartsTests : IDisposable
{
	private const BindingFlags FIELDS = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;

	private readonly string m_Folder;
	private readonly Server m_Server;

	public IslandPartsTests()
	{
		m_Folder = Path.Combine(Path.GetTempPath(), "IslandPartsTests-" + Guid.NewGuid().ToString("N"));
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

	private static void StepUntil(Func<bool> done)
	{
		Stopwatch watch = Stopwatch.StartNew();
		while (!done())
		{
			Assert.True(watch.ElapsedMilliseconds < 20000, "no answer");
			EngineHost.Step();
			Thread.Sleep(2);
		}
	}

	/// <summary>
	/// A new device's account, its save at the level (the bridge's area open, the fishing place mended, the
	/// tutorials done but those kept; the island named or not), and the island started on it by the island switch.
	/// </summary>
	private static void StartIsland(int level, bool named, params string[] keepTutorials)
	{
		EngineHost.Reset();
		SaveDataManager.SetFriendSaveData(false);
		PlayerController.m_UserId = 0;
		GameObject ui = new GameObject("UIRoot");
		ui.AddComponent<DialogManager>();
		ui.AddComponent<BackGroundAnimation>();
		ui.AddComponent<UIController>();
		GameObject network = new GameObject("Network");
		network.SetActive(false);
		network.AddComponent<Credentials>().m_hostType = Credentials.HostType.LOCAL;
		network.AddComponent<HTTPRequest2>();
		network.AddComponent<WebRequest>();
		network.AddComponent<ApiRequester>();
		network.AddComponent<Drarivan.Networking.HTTP>();
		network.SetActive(true);
		EngineHost.Step();
		WebRequest.sInstance.CreateUserData();
		StepUntil(() => WebRequest.sInstance.m_CreateFlag);

		SaveDataModel_2 save = new SaveDataModel_2();
		save.m_commonData.user.level = level;
		save.m_commonData.user.items = new int[0];
		save.m_commonData.fishing.brokenInfo.hasExtended = true;
		save.m_firstIslandData.map.extend_area.Add(20);
		foreach (Type type in typeof(TutorialBase).Assembly.GetTypes())
		{
			if (type.IsSubclassOf(typeof(TutorialBase)) && type.Name.StartsWith("Tutorial_") && Array.IndexOf(keepTutorials, type.Name) < 0)
			{
				save.m_firstIslandData.tutorialEnd.Add(type.Name.Replace("Tutorial_", string.Empty));
			}
		}
		SaveDataManager.WriteStringData(Drarivan.JSONSerializer.Serialize(save.m_commonData), new List<UserBackupIslandModel>
		{
			new UserBackupIslandModel { islandId = 1, data = Drarivan.JSONSerializer.Serialize(save.m_firstIslandData) },
		});
		PrefsAccessor.SetFirstActive(true);
		FriendIslandController.HasRegisterFinished = named;
		EngineHost.LoadScene(IslandSwitchScene.SWITCH);
		StepUntil(IslandSwitchScene.IslandLoaded);
		LoginBonusTests.CloseStartDialogs();
		EngineHost.Step(60);
	}

	/// <summary>A finger on the object: the view centred on it, a tap on its point of the screen.</summary>
	private static void TapOn(Transform target)
	{
		GameCamera.InstantMove(target.position);
		EngineHost.Step();
		Vector3 screen = GameController.sInstance.m_MainCamera.WorldToScreenPoint(target.position);
		EngineHost.Tap(new Vector2(screen.x, screen.y));
		EngineHost.Step(2);
	}

	private static bool DialogShows(string name)
	{
		return Singleton<DialogManager>.I.IsDialogShowingForefrontAndStack(name);
	}

	[Fact]
	public void Ship_OnceTheIslandIsNamed_SailsOnATap_AndItsMapShowsTheIslands()
	{
		StartIsland(10, true);
		TapOn(ShipController.I.transform.Find("ShipObject"));
		StepUntil(() => DialogShows("DialogMoveFriendIsland"));
		StepUntil(() => !MoveFriendIslandDialog.IsOpeningDialog);
		// The player's own island stands on the map's first page of favourites.
		Assert.NotNull(UnityEngine.Object.FindObjectOfType<FriendIslandIcon>());
	}

	[Fact]
	public void NamingTutorial_TheShipEntersThePort_AndTheTutorialGoesOn()
	{
		StartIsland(8, false, "Tutorial_InputIslandName", "Tutorial_InIslandMap");
		Tutorial_InputIslandName tutorial = null;
		StepUntil(() => (tutorial = TutorialController.GetTutorial<Tutorial_InputIslandName>()) != null);
		StepUntil(() => tutorial.Progress > (int)Tutorial_InputIslandName.StateList.ENTER_PORT);
		Assert.True(TouchController.m_TouchableFlag);
	}

	[Fact]
	public void ExplorerCave_AndExpansionSignboard_OpenTheirDialogsOnATap()
	{
		StartIsland(20, false);
		GameObject cave = (GameObject)typeof(ExplorerController).GetField("m_BrokenCave", FIELDS).GetValue(ExplorerController.sInstance);
		TapOn(cave.transform);
		StepUntil(() => DialogShows("DialogExtendBuilding"));
		UIController.CloseDialogNonAnimation("DialogExtendBuilding", null);
		EngineHost.Step(10);

		ExtendFieldManager[] kanbans = (ExtendFieldManager[])typeof(FirstMapManager).GetField("m_KanbanList", FIELDS).GetValue(MapController.sInstance.GetFirstMapManager());
		TapOn(kanbans[0].transform);
		StepUntil(() => DialogShows("DialogYesNo"));
	}

	[Fact]
	public void FishingPlace_DuringItsEvents_SignboardOpensTheNews_AndTheBookTheEventsFishBook()
	{
		JsonObject parameter = m_Server.Master("parameter").AsObject();
		parameter["FISHING_EVENT_TIME_REMAINING"] = 3600;
		parameter["IS_FISHING_CAMPAIGN"] = true;
		parameter["EVENT_FISH_DICTIONARY_REMAINING"] = 3600;
		parameter["EVENT_FISH_DICTIONARY"] = JsonNode.Parse("{\"EventName\":\"SUMMER\",\"record\":[]}");
		m_Server.SetMaster("parameter", parameter);
		StartIsland(20, false);
		TapOn(SignboardController.sInstance.m_Collider.transform);
		StepUntil(() => DialogShows("DialogEventNews"));
		UIController.CloseDialogNonAnimation("DialogEventNews", null);
		StepUntil(() => !DialogShows("DialogEventNews"));

		TapOn(FishDictionaryObject.sInstance.transform);
		StepUntil(() => DialogShows("DialogEventFishDictionary"));
	}

	[Fact]
	public void FishingPlace_WithoutARod_HintsWhereOneIs_AndWithAWornRod_ShowsItBroken()
	{
		StartIsland(20, false);
		Transform place = FishingController.sInstance.m_FishingPoint.transform;
		TapOn(place);
		StepUntil(() => DialogShows("DialogRodHint"));
		UIController.CloseDialogNonAnimation("DialogRodHint", null);
		StepUntil(() => !DialogShows("DialogRodHint"));

		FishingController.sInstance.m_RodList["FISHROD1"] = new FishingModel.RodInfo { isBuy = true, count = 0 };
		FishingController.EquipRod(ItemList.FISHROD1);
		TapOn(place);
		StepUntil(() => DialogShows("DialogFishingBroken"));
	}

	[Fact]
	public void Moles_ComeOutAgainAndAgain_AndATapGivesAnExperienceStar()
	{
		StartIsland(20, false);
		AnimalController animals = AnimalController.sInstance;
		typeof(AnimalController).GetField("m_MolePoolCount", FIELDS).SetValue(animals, 3);
		animals.AppearMole();
		animals.AppearMole();
		EngineHost.Step(10);
		MoleAnimationManager[] moles = animals.m_MoleBox.GetComponentsInChildren<MoleAnimationManager>();
		Assert.Equal(2, moles.Length);
		int experience = PlayerController.GetDummyExperience();
		TapOn(moles[0].transform);
		StepUntil(() => PlayerController.GetDummyExperience() > experience);
	}
}
