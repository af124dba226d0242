using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Threading;
using Drarivan;
using Drarivan.Networking;
using GameServer;
using UnityEngine;
using Xunit;

/// <summary>
/// Part P14, the events, against the game-server stand-in on this machine (Credentials' LOCAL entry):
/// a breeding event's reward decoration takes its state from the score event the server sends, the
/// feed growing on it and the evolution the server reports; the present box lists what the server
/// holds for the player and takes it into the player's items.
/// </summary>
public class EventTests : IDisposable
{
	private readonly string m_Folder;
	private readonly Server m_Server;

	public EventTests()
	{
		m_Folder = Path.Combine(Path.GetTempPath(), "EventTests-" + Guid.NewGuid().ToString("N"));
		m_Server = new Server(Server.DEFAULT_PORT, Path.Combine(m_Folder, "GameServerState"));
		m_Server.Start();
		EngineHost.Reset();
	}

	public void Dispose()
	{
		EngineHost.Reset();
		m_Server.Stop();
		Directory.Delete(m_Folder, true);
	}

	/// <summary>
	/// Runs frames, slowly enough for a request on this machine to come back within the client's timeouts.
	/// </summary>
	private static void StepUntil(Func<bool> done)
	{
		Stopwatch watch = Stopwatch.StartNew();
		while (!done())
		{
			Assert.True(watch.ElapsedMilliseconds < 10000, "no answer");
			EngineHost.Step();
			Thread.Sleep(5);
		}
	}

	/// <summary>
	/// A device's screen and network objects, as the boot scene holds them, reaching the server through LOCAL.
	/// </summary>
	private static void StartDevice()
	{
		PlayerController.m_UserId = 0;
		GameObject ui = new GameObject("UIRoot");
		ui.AddComponent<DialogManager>();
		ui.AddComponent<BackGroundAnimation>();
		ui.AddComponent<UIController>();
		new GameObject("YoumeIMController").AddComponent<YoumeIMController>();

		GameObject network = new GameObject("Network");
		network.SetActive(false);
		network.AddComponent<Credentials>().m_hostType = Credentials.HostType.LOCAL;
		network.AddComponent<HTTPRequest2>();
		network.AddComponent<WebRequest>();
		network.AddComponent<ApiRequester>();
		network.AddComponent<Drarivan.Networking.HTTP>();
		network.SetActive(true);
		EngineHost.Step();
	}

	private static void SetScoreEvents(string parameterJson)
	{
		// As EventController.SetServerEventParameters keeps each score event of /parameter/get.
		ServerParameterModel parameters = JSONSerializer.Deserialize<ServerParameterModel>(parameterJson);
		foreach (ScoreEventMasterServerModel scoreEvent in parameters.SCORE_EVENT_INFO_LIST)
		{
			ScoreEventPrefsAccessor.SetScoreEventMasterServerModel(scoreEvent);
		}
	}

	[Fact]
	public void BreedingReward_FollowsItsScoreEvent_TheGrowingFeed_AndTheEvolutionTheServerReports()
	{
		StartDevice();

		// No giraffe decoration on the island: nothing to show.
		Assert.Equal(GiraffeEventUtil.STATE.NONE, GiraffeEventUtil.GetRewardState());

		// The decoration (its object is named after its item) carries the event's feeding spot.
		GameObject reward = new GameObject("GIRAFFEEVENTREWARD(Clone)");
		reward.SetActive(false);
		reward.AddComponent<EventBreedManager>().m_EventType = EventBreedManager.EventType.GIRAFFE;
		reward.SetActive(true);
		EventBreedManager spot = EventBreedManager.Get(ItemList.GIRAFFEEVENTREWARD);

		// The giraffe event (score event 4) runs: LEVEL1; with a feed growing: LEVEL2.
		SetScoreEvents("{\"SCORE_EVENT_INFO_LIST\":[{\"scoreEventId\":4,\"eventRemaining\":3600,\"playableRemaining\":3600}]}");
		Assert.Equal(GiraffeEventUtil.STATE.LEVEL1, GiraffeEventUtil.GetRewardState());
		spot.ResumeBreed(ItemList.POTATO, DateTime.Now.Ticks);
		Assert.Equal(GiraffeEventUtil.STATE.LEVEL2, GiraffeEventUtil.GetRewardState());
		// The other events' decorations are not this one.
		Assert.Equal(PenguinEventUtil.STATE.NONE, PenguinEventUtil.GetRewardState());

		// Play time is over (reports still go in); the feed still grows: LEVEL3.
		SetScoreEvents("{\"SCORE_EVENT_INFO_LIST\":[{\"scoreEventId\":4,\"eventRemaining\":3600,\"playableRemaining\":0}]}");
		Assert.Equal(GiraffeEventUtil.STATE.LEVEL3, GiraffeEventUtil.GetRewardState());

		// Fed out, after a score report the server is asked whether the decoration evolved: not yet (LEVEL4).
		spot.ResumeBreed(ItemList.NONE, 0);
		ScoreEventPrefsAccessor.SetTotalPoint(4, 30);
		EventBreedUtil.UpdateEvolvedState();
		StepUntil(() => GiraffeEventUtil.GetRewardState() != GiraffeEventUtil.STATE.NONE);
		Assert.Equal(GiraffeEventUtil.STATE.LEVEL4, GiraffeEventUtil.GetRewardState());

		// Once it has evolved it stays so (LEVEL5), and the server is not asked again.
		EvolutionItemController.SetItemLevel(ItemList.GIRAFFEEVENTREWARD, EvolutionItemController.Level.LEVEL2);
		ScoreEventPrefsAccessor.SetTotalPoint(4, 60);
		EventBreedUtil.UpdateEvolvedState();
		Stopwatch watch = Stopwatch.StartNew();
		while (watch.ElapsedMilliseconds < 500)
		{
			EngineHost.Step();
			Thread.Sleep(5);
		}
		Assert.Equal(GiraffeEventUtil.STATE.LEVEL5, GiraffeEventUtil.GetRewardState());
	}

	[Fact]
	public void PresentBox_ListsWhatTheServerHolds_AndTakesItIntoThePlayersItems()
	{
		StartDevice();
		// The island: its UI holds the chat, and its tables come from GameController's Awake (its start
		// is not part of this job).
		GameObject chat = new GameObject("JalrizoChatDialog");
		chat.SetActive(false);
		chat.transform.parent = UIController.sInstance.transform;
		UIController.MakePlaceholder(chat.AddComponent<JalrizoChatDialog>());
		chat.SetActive(true);
		new GameObject("GameController").AddComponent<GameController>().gameObject.SetActive(false);
		GameObject player = new GameObject("PlayerController");
		player.SetActive(false);
		PlayerController playerController = player.AddComponent<PlayerController>();
		playerController.m_ItemList = GameController.sInstance.m_ItemList;
		playerController.m_AcceptedPresentIds = new List<long>();
		player.AddComponent<AchievementController>();
		player.SetActive(true);
		EngineHost.Step();

		// A new account, for whom the server puts a present in the box.
		WebRequest.sInstance.CreateUserData();
		StepUntil(() => WebRequest.sInstance.m_CreateFlag);
		int userId = PlayerController.GetUserId();
		m_Server.store.Get(userId).AddPresent((int)ItemList.AX, 2, "gift");

		// The box is listed (as the island does when it starts): the present icon shows.
		bool listed = false;
		WebRequest.sInstance.GetPresentList(delegate(PresentListModel result)
		{
			listed = true;
		});
		StepUntil(() => listed);
		Assert.True(UIController.sInstance.m_PresentIcon.activeSelf);

		// "Take all" in the present box: the items are the player's, the box is empty and its icon goes.
		PresentBoxDialog dialog = UIController.GetDialog<PresentBoxDialog>("DialogPresentBox");
		dialog.ButtonReleased(new GameObject("AcceptAllButton").AddComponent<ButtonManager>());
		StepUntil(() => PlayerController.GetItemCount(ItemList.AX) != 0);
		Assert.Equal(2, PlayerController.GetItemCount(ItemList.AX));
		Assert.Empty(m_Server.store.Get(userId).presents);
		Assert.False(UIController.sInstance.m_PresentIcon.activeSelf);

		// The taken ids go with the next list, which lets them go; nothing is given twice.
		Assert.NotEmpty(PlayerController.GetPresentIds());
		listed = false;
		WebRequest.sInstance.GetPresentList(delegate(PresentListModel result)
		{
			listed = true;
		});
		StepUntil(() => listed);
		Assert.Empty(PlayerController.GetPresentIds());
		Assert.Equal(2, PlayerController.GetItemCount(ItemList.AX));
	}
}
