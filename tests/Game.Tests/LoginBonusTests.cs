using System;
using System.Diagnostics;
using System.IO;
using System.Threading;
using GameServer;
using Host;
using UnityEngine;
using Xunit;

/// <summary>
/// The island's start asks for the day's login bonus (GameController.OpenLogInBonus): the bonus and its present
/// show, the present is in the box, and once they are closed the tutorials may go on.
/// </summary>
public class LoginBonusTests : IDisposable
{
	private readonly string m_Folder;
	private readonly Server m_Server;

	public LoginBonusTests()
	{
		m_Folder = Path.Combine(Path.GetTempPath(), "LoginBonusTests-" + Guid.NewGuid().ToString("N"));
		m_Server = new Server(Server.DEFAULT_PORT, Path.Combine(m_Folder, "GameServerState"));
		m_Server.Start();
		Scenes.Register();
	}

	public void Dispose()
	{
		EngineHost.Reset();
		m_Server.Stop();
		Directory.Delete(m_Folder, true);
	}

	/// <summary>
	/// Closes what the island's start opens over it (the login bonus with its present, the news) as the player
	/// would, until the tutorials are free to go on.
	/// </summary>
	public static void CloseStartDialogs()
	{
		Stopwatch watch = Stopwatch.StartNew();
		while (TutorialLine.StopTutorialByNews)
		{
			Assert.True(watch.ElapsedMilliseconds < 30000, "start dialogs stalled");
			DialogBase front = Singleton<DialogManager>.I.ForefrontPanel;
			if (front != null && front.GetState() == PanelState.OPENED)
			{
				UIController.CloseDialog(front.name);
			}
			EngineHost.Step();
			Thread.Sleep(1);
		}
		EngineHost.Step(5);
	}

	[Fact]
	public void IslandStart_GivesTheDaysBonus_IntoThePresentBox_AndShowsIt()
	{
		IslandUITests.StartIsland();
		Stopwatch watch = Stopwatch.StartNew();
		while (!UIController.IsDialogOpened("DialogAddLoginBonus"))
		{
			Assert.True(watch.ElapsedMilliseconds < 30000, "no login bonus");
			EngineHost.Step();
			Thread.Sleep(1);
		}
		Assert.True(UIController.IsDialogOpened("DialogLoginBonus"));
		Assert.True(TutorialLine.StopTutorialByNews);
		Assert.Equal("Login bonus: day 1", Assert.Single(m_Server.store.Get(PlayerController.GetUserId()).presents).message);
		// The present closes by a tap on its collider box (AddLoginBonusDialog.ButtonReleased).
		EngineHost.Step(30);
		UIController._GetDialog("DialogAddLoginBonus").transform.Find("ColliderBox").GetComponent<ButtonManager>().OnTouchEndCallBack();
		EngineHost.Step(30);
		Assert.False(UIController.IsDialogOpened("DialogAddLoginBonus"));
		CloseStartDialogs();
		Assert.False(UIController.IsDialogOpened("DialogLoginBonus"));
	}

}
