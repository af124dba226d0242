using System;
using System.IO;
using Drarivan.Models;
using GameServer;
using UnityEngine;
using Xunit;

/// <summary>
/// The fishery harbour's trips, on the island as the host program builds it: a tap on the boat, its route said yes
/// to, a cat aboard and the boat out; when its time is over the boat is back and a tap takes the catch.
/// </summary>
public class FisheryTests : IDisposable
{
	private readonly string m_Folder;
	private readonly Server m_Server;

	public FisheryTests()
	{
		m_Folder = Path.Combine(Path.GetTempPath(), "FisheryTests-" + Guid.NewGuid().ToString("N"));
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

	/// <summary>A new account whose save has the harbour mended, its function open, boat 1 bought and three cats.</summary>
	private static void StartIsland()
	{
		IslandSwitchScene.NewDevice();
		SaveDataModel_2 save = IslandSwitchScene.PastTutorials();
		save.m_commonData.user.level = 20;
		save.m_commonData.user.items = new int[0];
		save.m_commonData.fishing.brokenInfo.hasExtended = true;
		save.m_commonData.functionNote.data["FISHERY"] = true;
		save.m_commonData.fishery.brokenInfo.hasExtended = true;
		save.m_commonData.fishery.boat["FISHERYBOAT1"] = new FisheryModel.BoatInfo { isBuy = true, count = 5 };
		save.m_commonData.fishery.fishingInfo = new FisheryModel.FishingInfo { boat = "NONE", route = "NONE", startTime = "0" };
		save.m_firstIslandData.drarivan.total = 3;
		IslandSwitchScene.StartIsland(save);
		EngineHost.Step(60);
	}

	private static int CatchCount()
	{
		return PlayerController.GetItemCount(ItemList.FISHFISHMAIWASHI) + PlayerController.GetItemCount(ItemList.FISHFISHSABA);
	}

	[Fact]
	public void BoatTapped_GoesOutOnItsRoute_AndBackATapTakesTheCatch()
	{
		StartIsland();
		Transform boat = FisheryController.GetUsingBoatObject().transform;
		// A cat walking in front of the boat takes a tap meant for it: the tap is given again.
		for (int i = 0; i < 5 && !Singleton<DialogManager>.I.IsDialogShowingForefrontAndStack("DialogYesNo"); i++)
		{
			IslandSwitchScene.TapOn(boat);
		}
		Assert.True(Singleton<DialogManager>.I.IsDialogShowingForefrontAndStack("DialogYesNo"));
		UIController.GetDialog<YesNoDialog>("DialogYesNo").ButtonReleased(new GameObject("ButtonOK").AddComponent<ButtonManager>());
		IslandSwitchScene.StepUntil(() => FisheryManager.sInstance.m_FisheryState == FisheryManager.FisheryState.OUTFISHING);
		Assert.Equal(ItemList.FISHERYMAP1, FisheryController.sInstance.m_UsingRoute);
		Assert.Equal(4, FisheryController.GetUsingBoatCount());
		GameController.SaveAll();
		Assert.True(SaveDataManager.GetSaveData().m_commonData.fishery.fishingInfo.isFishing);

		// Its time over (the trip started that long ago), the boat comes back; a tap takes one fish of the route.
		FisheryManager.sInstance.m_StartFisheryTime -= 400 * TimeSpan.TicksPerSecond;
		IslandSwitchScene.StepUntil(() => FisheryManager.sInstance.m_FisheryState == FisheryManager.FisheryState.FINISH);
		int before = CatchCount();
		IslandSwitchScene.TapOn(boat);
		Assert.Equal(before + 1, CatchCount());
		Assert.False(SaveDataManager.GetSaveData().m_commonData.fishery.fishingInfo.isFishing);
		IslandSwitchScene.StepUntil(() => FisheryManager.sInstance.m_FisheryState == FisheryManager.FisheryState.NONE);
	}
}
