using System;
using System.Collections.Generic;
using System.IO;
using GameServer;
using UnityEngine;
using Xunit;

/// <summary>
/// The harbour and the travelers, on the island as the host program builds it: the broken harbour's repair offered by a tap
/// gives the first boat; the travel base's repair offered by a tap (kept over a restart) brings the player's traveler;
/// the traveler's menu sends it on a trip from its time page; a visiting traveler tapped speaks, then opens its dialog.
/// </summary>
public class HarbourTravelTests : IDisposable
{
	private readonly string m_Folder;
	private readonly Server m_Server;

	public HarbourTravelTests()
	{
		m_Folder = Path.Combine(Path.GetTempPath(), "HarbourTravelTests-" + Guid.NewGuid().ToString("N"));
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

	/// <summary>A new account at level 30 with 5,000 coins, its tutorials done; the fishing place repaired when asked.</summary>
	private static void StartIsland(bool fishingPlace)
	{
		IslandSwitchScene.NewDevice();
		SaveDataModel_2 save = IslandSwitchScene.PastTutorials();
		save.m_commonData.user.level = 30;
		save.m_commonData.user.money = 5000;
		save.m_commonData.user.items = new int[0];
		save.m_commonData.fishing.brokenInfo.hasExtended = fishingPlace;
		save.m_commonData.functionNote.data["FISHERY"] = true;
		save.m_firstIslandData.drarivan.total = 3;
		IslandSwitchScene.StartIsland(save);
		EngineHost.Step(30);
	}

	/// <summary>The building's repair dialog is open for its price: yes pays it and the repair starts.</summary>
	private static void SayYesToRepair(ExtendBuildingObject repair)
	{
		EngineHost.Step(3);
		Assert.True(UIController.IsDialogOpened("DialogExtendBuilding"));
		UIController.GetDialog<ExtendBuildingDialog>("DialogExtendBuilding").ButtonReleased(new GameObject("ConsumeButton").AddComponent<ButtonManager>());
		Assert.True(repair.IsExtending());
		Assert.Equal(2000, PlayerController.GetMoney());
	}

	/// <summary>The repair's time is over (it started that long ago).</summary>
	private static void PassRepairTime(ExtendBuildingObject repair)
	{
		repair.SetSaveData(repair.GetExtendStartTime() - (repair.BuildTime + 1) * TimeSpan.TicksPerSecond, false);
		EngineHost.Step(2);
	}

	private static TravelerBasePoint TravelBase()
	{
		return EL_Singleton<TravelerController>.GetInstance().GetBasePoint();
	}

	private static Character MyTraveler()
	{
		return Character.GetCharaList().Find(c => c != null && c.IsMyTraveler());
	}

	/// <summary>Taps the shown button of that name in the dialog (as TravelerTests does).</summary>
	private static void Press(DialogBase dialog, string name)
	{
		ButtonManager button = Array.Find(dialog.GetComponentsInChildren<ButtonManager>(), b => b.name == name);
		Assert.True(button != null, "no button " + name);
		IslandSwitchScene.TapUI(button.transform);
		EngineHost.Step(2);
	}

	[Fact]
	public void BrokenHarbour_RepairedByATap_GivesTheFirstBoat()
	{
		StartIsland(true);
		Transform harbour = FisheryController.sInstance.transform.Find("HarborLocator/BrokenFisheryHarbor");
		Assert.True(harbour.gameObject.activeInHierarchy);
		Assert.Equal(ItemList.NONE, FisheryController.sInstance.GetLatestBoat());

		IslandSwitchScene.TapOn(harbour);
		ExtendBuildingObject repair = harbour.GetComponent<ExtendBuildingObject>();
		SayYesToRepair(repair);
		PassRepairTime(repair);
		Assert.False(harbour.gameObject.activeSelf);
		Assert.Equal(ItemList.FISHERYBOAT1, FisheryController.sInstance.m_UsingBoat);
		IslandSwitchScene.StepUntil(() => FisheryController.GetUsingBoatObject().activeInHierarchy);
		GameController.SaveAll();
		Assert.True(SaveDataManager.GetSaveData().m_commonData.fishery.brokenInfo.hasExtended);
	}

	[Fact]
	public void TravelBase_RepairedByATap_GoesOnOverARestart_AndBringsTheTraveler()
	{
		StartIsland(false);
		IslandSwitchScene.TapOn(TravelBase().transform);
		SayYesToRepair(TravelBase().GetComponent<ExtendBuildingObject>());

		// A restart keeps the repair under way.
		EngineHost.Step(2);
		GameController.SaveAll();
		EngineHost.Quit();
		SaveDataManager.LoadFinishFlag = false;
		EngineHost.LoadScene(IslandSwitchScene.SWITCH);
		IslandSwitchScene.StepUntil(IslandSwitchScene.IslandLoaded);
		EngineHost.Step(2);
		ExtendBuildingObject repair = TravelBase().GetComponent<ExtendBuildingObject>();
		Assert.True(repair.IsExtending());
		Assert.Null(MyTraveler());

		// Done, the player's traveler waits by the base; the fishing place stays broken.
		PassRepairTime(repair);
		Assert.True(EL_Singleton<TravelerController>.GetInstance().IsRepair());
		Assert.NotNull(MyTraveler());
		Assert.False(FishingController.sInstance.HasExtended());
	}

	[Fact]
	public void Traveler_SentOnATrip_FromItsMenusTimePage()
	{
		StartIsland(false);
		TravelBase().GetComponent<ExtendBuildingObject>().SkipTime();
		EngineHost.Step(2);
		IslandSwitchScene.TapOn(MyTraveler().transform);
		EngineHost.Step(30);
		MyTravelerDialog menu = UIController.GetDialog<MyTravelerDialog>("DialogMyTraveler");
		Press(menu, "TimeButton");
		Press(menu, "SetTimeButton1");
		IslandSwitchScene.StepUntil(() => MyTraveler() == null);
		Assert.Contains("\"needTime\":10800", PlayerPrefs.GetString("TravelerSaveData"));
	}

	[Fact]
	public void VisitingTraveler_Tapped_Speaks_ThenOpensItsDialog()
	{
		StartIsland(false);
		TravelBase().GetComponent<ExtendBuildingObject>().SkipTime();
		TravelerController travelers = EL_Singleton<TravelerController>.GetInstance();
		TravelerModel visit = new TravelerModel();
		visit.comeList.Add(new TravelerCharaModel { id = 20001, islandID = 2, islandName = "Isle", talkText = "Hello!", headID = -1, bodyID = -1, leaveTime = 3600f, canLike = true });
		travelers.SetParam(visit);
		travelers.UpdateBasePoint(true);
		Character visitor = null;
		// It comes down by the base and stands just above the player's own traveler (the land behind the bridge closed).
		IslandSwitchScene.StepUntil(() => (visitor = Character.GetCharaList().Find(c => c != null && c.IsTraveler() && !c.IsMyTraveler())) != null && !visitor.IsWorking());
		EngineHost.Step(120);

		IslandSwitchScene.TapOn(visitor.transform);
		SpeechManager speech = visitor.GetComponentInChildren<SpeechManager>();
		Assert.NotNull(speech);
		EngineHost.Tap(new Vector2(10f, 10f));
		IslandSwitchScene.StepUntil(() => UIController.IsDialogOpened("DialogOtherTraveler"));
	}
}
