using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using GameServer;
using Host;
using UnityEngine;
using Xunit;

/// <summary>
/// The start, as the host program runs it (its scene builders, the game-server stand-in on this machine, the
/// preferences in a folder): the boot scene asks the server who this device is; on a first run the terms create
/// the account, the opening story is told and the island scene starts under the fall, logs in and builds the
/// island; a second run (as a new process: the preferences and the server's state stay) finds the account and goes
/// straight to the island.
/// </summary>
public class StartTests : IDisposable
{
	private const int MAX_FRAMES = 3000;

	private readonly string m_Folder;
	private readonly Server m_Server;
	private readonly List<string> m_Exceptions = new List<string>();

	public StartTests()
	{
		m_Folder = Path.Combine(Path.GetTempPath(), "StartTests-" + Guid.NewGuid().ToString("N"));
		m_Server = new Server(Server.DEFAULT_PORT, Path.Combine(m_Folder, "GameServerState"));
		m_Server.Start();
		EngineHost.PrefsFolder = Path.Combine(m_Folder, "Prefs");
		Directory.CreateDirectory(EngineHost.PrefsFolder);
		Scenes.Register();
	}

	public void Dispose()
	{
		EngineHost.Reset();
		EngineHost.PrefsFolder = null;
		m_Server.Stop();
		Directory.Delete(m_Folder, true);
	}

	/// <summary>
	/// As a new process: the preferences are saved (as on quit) and the engine starts again, and so do the
	/// client's user id and server clock (statics), so the server has to say again who this device is.
	/// </summary>
	private void Launch()
	{
		PlayerPrefs.Save();
		EngineHost.Reset();
		PlayerController.m_UserId = 0;
		foreach (string name in new string[] { "server_time", "request_count" })
		{
			typeof(ServerStatusController).GetField(name, BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, 0);
		}
		Application.logMessageReceived += (condition, stackTrace, type) =>
		{
			if (type == LogType.Exception)
			{
				m_Exceptions.Add(condition + "\n" + stackTrace);
			}
		};
		EngineHost.LoadScene(Scenes.BOOT);
	}

	private static void StepUntil(Func<bool> done, Vector2? tapEvery = null)
	{
		for (int frame = 0; !done(); frame++)
		{
			Assert.True(frame < MAX_FRAMES, "the start stalled");
			if (tapEvery.HasValue && frame % 30 == 29)
			{
				EngineHost.Tap(tapEvery.Value);
			}
			EngineHost.Step();
		}
	}

	private static void TapButton(string name)
	{
		Vector3 screen = BootController.sInstance.m_Camera.WorldToScreenPoint(GameObject.Find(name).transform.position);
		EngineHost.Tap(new Vector2(screen.x, screen.y));
		EngineHost.Step(3);
	}

	private void AssertNoException()
	{
		Assert.True(m_Exceptions.Count == 0, m_Exceptions.Count == 0 ? null : m_Exceptions[0]);
	}

	private static bool IslandStarted()
	{
		return BootController.QuitBootScene && GameController.sInstance != null && SaveDataManager.LoadFinishFlag;
	}

	[Fact]
	public void FirstRunCreatesTheAccountAndReachesTheIsland_SecondRunGoesStraightThere()
	{
		Launch();
		StepUntil(() => GameObject.Find("AgreementDialog") != null);
		Assert.Equal(0, PlayerController.GetUserId());
		Assert.True(BootController.m_IsFirstPlay);
		Assert.Null(GameController.sInstance);

		// The agree button takes a tick in the box first.
		TapButton("AgreeButton");
		Assert.False(WebRequest.sInstance.m_CreateFlag);
		TapButton("CheckBox");
		TapButton("AgreeButton");
		StepUntil(() => WebRequest.sInstance.m_CreateFlag);
		int userId = PlayerController.GetUserId();
		Assert.True(userId > 0);

		// The story goes on tap by tap; then the island wakes under the fall and the title goes.
		StepUntil(IslandStarted, new Vector2(10f, 10f));
		LoginBonusTests.CloseStartDialogs();
		Assert.Null(GameObject.Find("AgreementDialog"));
		Assert.Null(GameObject.Find("Opening"));
		Assert.Same(GameController.sInstance, UnityEngine.Object.FindObjectOfType<GameController>());
		Assert.True(PlayerController.sInstance.IsFirstMap());
		Assert.NotEmpty(GameController.sInstance.ObjectList);
		// After the day's login bonus, the opening speech, tapped through.
		StepUntil(() => TutorialSaveManager.IsTutorialEnd("Opening"), new Vector2(10f, 10f));
		EngineHost.Step(60);
		AssertNoException();

		// The second run: the server knows the device by its session, so no terms and no story.
		Launch();
		bool termsShown = false;
		StepUntil(() =>
		{
			termsShown |= GameObject.Find("AgreementDialog") != null;
			return IslandStarted();
		});
		Assert.False(termsShown);
		Assert.False(BootController.m_IsFirstPlay);
		Assert.Equal(userId, PlayerController.GetUserId());
		Assert.NotEmpty(GameController.sInstance.ObjectList);
		EngineHost.Step(60);
		AssertNoException();
	}
}
