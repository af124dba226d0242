using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Threading;
using Drarivan.Models;
using Drarivan.Networking;
using GameServer;
using Host;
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

	private static void StepUntil(Func<bool> done)
	{
		Stopwatch watch = Stopwatch.StartNew();
		while (!done())
		{
			Assert.True(watch.ElapsedMilliseconds < 30000, "no answer");
			EngineHost.Step();
			Thread.Sleep(1);
		}
	}

	/// <summary>A new account whose save has the harbour mended, its function open, boat 1 bought and three cats.</summary>
	private static void StartIsland()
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
		save.m_commonData.user.level = 20;
		save.m_commonData.user.items = new int[0];
		save.m_commonData.fishing.brokenInfo.hasExtended = true;
		save.m_commonData.functionNote.data["FISHERY"] = true;
		save.m_commonData.fishery.brokenInfo.hasExtended = true;
		save.m_commonData.fishery.boat["FISHERYBOAT1"] = new FisheryModel.BoatInfo { isBuy = true, count = 5 };
		save.m_commonData.fishery.fishingInfo = new FisheryModel.FishingInfo { boat = "NONE", route = "NONE", startTime = "0" };
		save.m_firstIslandData.drarivan.total = 3;
		foreach (Type type in typeof(TutorialBase).Assembly.GetTypes())
		{
			if (type.IsSubclassOf(typeof(TutorialBase)) && type.Name.StartsWith("Tutorial_"))
			{
				save.m_firstIslandData.tutorialEnd.Add(type.Name.Replace("Tutorial_", string.Empty));
			}
		}
		SaveDataManager.WriteStringData(Drarivan.JSONSerializer.Serialize(save.m_commonData), new List<UserBackupIslandModel>
		{
			new UserBackupIslandModel { islandId = 1, data = Drarivan.JSONSerializer.Serialize(save.m_firstIslandData) },
		});
		PrefsAccessor.SetFirstActive(true);
		EngineHost.LoadScene(IslandSwitchScene.SWITCH);
		StepUntil(IslandSwitchScene.IslandLoaded);
		LoginBonusTests.CloseStartDialogs();
		EngineHost.Step(60);
	}

	private static void TapOn(Transform target)
	{
		GameCamera.InstantMove(target.position);
		EngineHost.Step();
		Vector3 screen = GameController.sInstance.m_MainCamera.WorldToScreenPoint(target.position);
		EngineHost.Tap(new Vector2(screen.x, screen.y));
		EngineHost.Step(2);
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
		TapOn(boat);
		Assert.True(Singleton<DialogManager>.I.IsDialogShowingForefrontAndStack("DialogYesNo"));
		UIController.GetDialog<YesNoDialog>("DialogYesNo").ButtonReleased(new GameObject("ButtonOK").AddComponent<ButtonManager>());
		StepUntil(() => FisheryManager.sInstance.m_FisheryState == FisheryManager.FisheryState.OUTFISHING);
		Assert.Equal(ItemList.FISHERYMAP1, FisheryController.sInstance.m_UsingRoute);
		Assert.Equal(4, FisheryController.GetUsingBoatCount());
		GameController.SaveAll();
		Assert.True(SaveDataManager.GetSaveData().m_commonData.fishery.fishingInfo.isFishing);

		// Its time over (the trip started that long ago), the boat comes back; a tap takes one fish of the route.
		FisheryManager.sInstance.m_StartFisheryTime -= 400 * TimeSpan.TicksPerSecond;
		StepUntil(() => FisheryManager.sInstance.m_FisheryState == FisheryManager.FisheryState.FINISH);
		int before = CatchCount();
		TapOn(boat);
		Assert.Equal(before + 1, CatchCount());
		Assert.False(SaveDataManager.GetSaveData().m_commonData.fishery.fishingInfo.isFishing);
		StepUntil(() => FisheryManager.sInstance.m_FisheryState == FisheryManager.FisheryState.NONE);
	}
}
