using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Threading;
using Drarivan.Networking;
using GameServer;
using Host;
using UnityEngine;
using Xunit;

/// <summary>
/// Missions, achievements and the player's level on the island as the host program builds it, against the
/// game-server stand-in on this machine: the missions the server releases and hands out, counted on the island
/// and rewarded into the present box; the achievements the game counts while the platform's game service (never
/// signed in here) takes no report; the experience that raises the level, and the star that shows it.
/// </summary>
public class MissionTests : IDisposable
{
	private const BindingFlags FIELDS = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;

	private readonly string m_Folder;
	private readonly Server m_Server;

	public MissionTests()
	{
		m_Folder = Path.Combine(Path.GetTempPath(), "MissionTests-" + Guid.NewGuid().ToString("N"));
		m_Server = new Server(Server.DEFAULT_PORT, Path.Combine(m_Folder, "GameServerState"));
		m_Server.Start();
		Scenes.Register();
	}

	public void Dispose()
	{
		// The next device starts with a new save (the released functions are in this one).
		if (PlayerController.sInstance != null)
		{
			SaveDataManager.Load(0, true);
		}
		EngineHost.Reset();
		m_Server.Stop();
		Directory.Delete(m_Folder, true);
	}

	private static void StepUntil(Func<bool> done)
	{
		Stopwatch watch = Stopwatch.StartNew();
		while (!done())
		{
			Assert.True(watch.ElapsedMilliseconds < 30000, "stalled");
			EngineHost.Step();
			Thread.Sleep(1);
		}
	}

	/// <summary>
	/// A new device makes its account and starts on its first island, the way the island switch starts it. The
	/// island's start asks the server's function note, which releases the missions to a player the server knows
	/// at level 10 (serverLevel).
	/// </summary>
	private void StartIsland(int serverLevel = 1)
	{
		EngineHost.Reset();
		// A new start of the app: the mission controller (a plain singleton) holds nothing yet.
		typeof(MissionController).GetField("m_Instance", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, null);
		IslandSwitchScene.NewDevice();
		m_Server.store.Get(PlayerController.GetUserId()).level = serverLevel;

		EngineHost.LoadScene(Scenes.SWITCH_ISLAND);
		StepUntil(IslandSwitchScene.IslandLoaded);
		LoginBonusTests.CloseStartDialogs();
		if (serverLevel >= 10)
		{
			StepUntil(() => FunctionController.I.IsFunctionUnlocked(FunctionType.MISSION));
		}
	}

	/// <summary>The mission board on its cell, in its box, as the island places it, with the parts its prefab holds.</summary>
	private static MissionBoard PlaceMissionBoard(Vector2Int coord)
	{
		GameObject obj = new GameObject(ItemList.MISSIONBOARD.ToString());
		obj.SetActive(false);
		obj.transform.parent = GameController.sInstance.MissionBoardBox.transform;
		ObjectManager objManager = obj.AddComponent<ObjectManager>();
		objManager.m_Item = ItemList.MISSIONBOARD;
		objManager.m_SideDiamond = 4;
		obj.AddComponent<exSprite>();
		obj.AddComponent<MeshCollider>().sharedMesh = new Mesh { bounds = new Bounds(Vector3.zero, new Vector3(3f, 3f, 1f)) };
		MissionBoard board = obj.AddComponent<MissionBoard>();
		UIController.MakePlaceholder(board);
		((exSprite)typeof(MissionBoard).GetField("m_BadgeIcon", FIELDS).GetValue(board)).gameObject.AddComponent<MeshRenderer>();
		obj.SetActive(true);
		objManager.m_ObjectType = (int)ItemList.MISSIONBOARD;
		objManager.SetOnMap(coord);
		return board;
	}

	/// <summary>Taps the object on the screen (the island's camera first brought over it).</summary>
	private static void Tap(Transform target)
	{
		IslandSwitchScene.EndSpeech();
		Camera camera = GameController.sInstance.m_MainCamera;
		GameCamera.InstantMove(new Vector3(target.position.x, target.position.y, camera.transform.position.z));
		EngineHost.Step();
		Vector3 screen = camera.WorldToScreenPoint(target.position);
		EngineHost.Tap(new Vector2(screen.x, screen.y));
		EngineHost.Step(3);
	}

	/// <summary>Sows wheat in the field, lets the island's clock pass its growing time and reaps it.</summary>
	private static void GrowAndHarvestWheat(FieldManager field)
	{
		Assert.True(field.SetGrowStart(ItemList.WHEAT));
		long now = new DateTimeOffset(ServerStatusController.GetCurrentServerTime()).ToUnixTimeSeconds();
		ServerStatusController.SetServerTime((int)now + (int)GameController.sInstance.m_ItemList.Param[(int)ItemList.WHEAT].WaitTime + 1);
		EngineHost.Step(2);
		Assert.Equal(ItemList.WHEAT, field.Harvest());
	}

	/// <summary>Asks the missions open at the player's level, as the island's start does (GameController.SetMissionStatus).</summary>
	private static void GetMissions()
	{
		bool answered = false;
		WebRequest.sInstance.getMissionList(delegate
		{
			answered = true;
		});
		StepUntil(() => answered);
	}

	private static MissionModel Mission(string key)
	{
		return MissionController.I.GetMissionList().Find(m => m.key == key);
	}

	[Fact]
	public void Missions_TheServerHandsOut_CountTheHarvests_AndAFinishedOnesRewardGoesToThePresentBox()
	{
		StartIsland(10);
		int userId = PlayerController.GetUserId();
		MissionBoard board = PlaceMissionBoard(new Vector2Int(15, 5));

		// With the missions released (the server knows the player at level 10), the island's start (here, its
		// next one) asks the missions open at the player's level: the harvest and order missions and the daily
		// harvest, all new on the board.
		GetMissions();
		Assert.Equal(3, MissionController.I.GetMissionList().Count);
		Assert.Equal("DAILY_1", MissionController.I.GetMissionList()[0].key);
		Assert.True(((GameObject)typeof(MissionBoard).GetField("m_Flag", FIELDS).GetValue(board)).activeSelf);
		ParticleEmitter boardParticle = (ParticleEmitter)typeof(MissionBoard).GetField("m_Particle", FIELDS).GetValue(board);
		Assert.False(boardParticle.emit);

		// Three harvests: both harvest missions count them, the daily one is done (3), and the board shows it.
		FieldManager field = new GameObject("FIELD").AddComponent<FieldManager>();
		for (int i = 0; i < 3; i++)
		{
			GrowAndHarvestWheat(field);
		}
		Assert.Equal(3, Mission("DAILY_1").count);
		Assert.Equal(3, Mission("DEFAULT_1").count);
		Assert.Equal(0, Mission("DEFAULT_2").count);
		StepUntil(() => boardParticle.emit);

		// A tap on the board opens the missions, which sends the counts to the server.
		Tap(board.transform);
		Assert.True(UIController.IsDialogOpened("DialogMission"));
		StepUntil(() => m_Server.store.Get(userId).missionCounts.ContainsKey("DAILY_1"));
		Assert.Equal(3, m_Server.store.Get(userId).missionCounts["DEFAULT_1"]);
		MissionDialog dialog = UIController.GetDialog<MissionDialog>("DialogMission");
		MissionObject[] rows = dialog.GetComponentsInChildren<MissionObject>();
		Assert.Equal(3, rows.Length);

		// A tap on the unfinished order mission's row does nothing; on the finished daily one its reward is taken:
		// the popup says so, the mission leaves the list and the dialog, and its reward is in the present box.
		Array.Find(rows, r => r.mission.key == "DEFAULT_2").GetComponent<ButtonManager>().OnTouchEndCallBack();
		Array.Find(rows, r => r.mission.key == "DAILY_1").GetComponent<ButtonManager>().OnTouchEndCallBack();
		StepUntil(() => UIController.IsDialogOpened("DialogMissionAccept"));
		Assert.Null(Mission("DAILY_1"));
		Assert.Equal(3, Mission("DEFAULT_1").count);
		Assert.Equal(new[] { "DAILY_1" }, m_Server.store.Get(userId).completedMissions.ToArray());
		Assert.Contains(m_Server.store.Get(userId).presents, p => p.itemId == 115 && p.message == "Mission reward: Harvest 3 crops today");
		EngineHost.Step();
		Assert.Equal(2, dialog.GetComponentsInChildren<MissionObject>().Length);
		StepUntil(() => UIController.sInstance.m_PresentIcon.activeSelf);
	}

	[Fact]
	public void MissionCounts_NeedTheBoardOnAnIsland_OnThisOneOrInTheOthersSave()
	{
		StartIsland(10);
		GetMissions();
		int orders = Mission("DEFAULT_2").count;

		// With no board built, an order is not counted.
		MissionController.I.AddCount(MissionType.ORDER, 1, -1);
		Assert.Equal(orders, Mission("DEFAULT_2").count);

		// A board that stands on the second island (its save) counts this island's orders too.
		SaveDataModel_2.SecondIslandData second = new SaveDataModel_2.SecondIslandData();
		second.objects.Add(new SaveDataModel_2.ObjectData { x = 10, y = 10, item = (int)ItemList.MISSIONBOARD });
		SaveDataManager.GetSaveData().m_secondIslandData = second;
		MissionController.I.AddCount(MissionType.ORDER, 1, -1);
		Assert.Equal(orders + 1, Mission("DEFAULT_2").count);
	}

	[Fact]
	public void Achievements_AreCountedByTheGame_WhileTheUnsignedGameServiceTakesNoReport()
	{
		List<string> reports = new List<string>();
		StartIsland();
		Application.logMessageReceived += (message, stackTrace, type) =>
		{
			if (message.StartsWith("[GameService] ReportAchievement"))
			{
				reports.Add(message);
			}
		};
		AchievementSaveData.AchievementRecord farm = AchievementController.GetSaveData().records.ContainsKey("FARM") ? AchievementController.GetSaveData().records["FARM"] : null;
		long farmBefore = farm != null ? farm.c : 0;

		// A harvested crop counts for the farm achievement (and its own name, which is none); the game reports
		// the progress to the platform's service, which is not signed in.
		FieldManager field = new GameObject("FIELD").AddComponent<FieldManager>();
		GrowAndHarvestWheat(field);
		farm = AchievementController.GetSaveData().records["FARM"];
		Assert.Equal(farmBefore + 1, farm.c);
		Assert.False(AchievementController.GetSaveData().records.ContainsKey("WHEAT"));
		Assert.Contains(reports, r => r.StartsWith("[GameService] ReportAchievement achievement.farm "));

		// The coins held overwrite their achievement only upward; coins got add up.
		long getBefore = AchievementController.GetSaveData().records.ContainsKey("TOTAL_GET_COIN") ? AchievementController.GetSaveData().records["TOTAL_GET_COIN"].c : 0;
		PlayerController.SetMoney(0);
		PlayerController.AddMoney(6000);
		PlayerController.AddMoney(-5000);
		PlayerController.AddMoney(100);
		Assert.True(AchievementController.GetSaveData().records["TOTAL_COIN"].c >= 6000);
		Assert.Equal(getBefore + 6100, AchievementController.GetSaveData().records["TOTAL_GET_COIN"].c);

		// Reaching the farm target reports 100%, but with no sign-in the service never answers it, so no reward
		// is claimed from the server: the achievement stays unclaimed.
		PlayerController.AddItemCount(ItemList.CORN, 50);
		Assert.Contains(reports, r => r.StartsWith("[GameService] ReportAchievement achievement.farm 100%"));
		EngineHost.Step(10);
		Assert.False(farm.u);
	}

	[Fact]
	public void Experience_RaisesTheLevel_AndTheStarThatBringsItShowsTheLevelUp()
	{
		StartIsland();
		PlayerController.SetLevel(5);
		PlayerController.SetExperience(0);
		PlayerController.SetDummyExperience(0);
		int gain = GameController.sInstance.m_LevelController.Param[5].Experience + GameController.sInstance.m_LevelController.Param[6].Experience + 2;

		// Experience past the next two levels raises the level twice and keeps the rest.
		PlayerController.AddExperience(gain);
		Assert.Equal(7, PlayerController.GetLevel());
		Assert.Equal(2, PlayerController.GetExperience());

		// The display follows when the experience star reaches the gauge (its prefab under the UI's gauge,
		// whose "Experience" meter shakes): the level shown, and the level-up dialog.
		Assert.Equal(5, PlayerController.GetDummyLevel());
		GameObject meter = new GameObject("Experience");
		meter.transform.parent = UIController.sInstance.m_ExperienceGauge.transform;
		meter.AddComponent<Animation>();
		GameObject star = new GameObject("UIExpStar");
		star.transform.parent = UIController.sInstance.m_ExperienceGauge.transform;
		star.AddComponent<exSprite>();
		star.AddComponent<UIExpStarAnimation>().m_AddExpPoint = gain;
		List<string> exceptions = new List<string>();
		Application.logMessageReceived += (message, stackTrace, type) =>
		{
			if (type == LogType.Exception && stackTrace.Contains("LvUpDialog"))
			{
				exceptions.Add(message);
			}
		};
		StepUntil(() => star == null);
		Assert.Equal(7, PlayerController.GetDummyLevel());
		Assert.Equal(2, PlayerController.GetDummyExperience());
		Assert.Equal("7", UIController.sInstance.m_LevelText.text);
		Assert.True(UIController.IsDialogOpened("DialogLevelUp"));

		// The dialog shows its items (in the system's language) and, once its close
		// button's clip has run, closes by that button.
		LvUpDialog dialog = UnityEngine.Object.FindObjectOfType<LvUpDialog>();
		StepUntil(() => dialog.m_CloseButton.GetComponent<Collider>().enabled);
		dialog.m_CloseButton.GetComponent<ButtonManager>().OnTouchEndCallBack();
		StepUntil(() => !UIController.IsDialogOpened("DialogLevelUp"));
		Assert.Empty(exceptions);
	}
}
