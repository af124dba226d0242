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
	private readonly List<string> m_OpenedUrls = new List<string>();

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
	/// client's user id, server clock and invite-page check (statics), so the server has to say again who this device is.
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
		typeof(HTTPRequest2).GetField("m_IsOpenedInviteWeb", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, false);
		Application.logMessageReceived += (condition, stackTrace, type) =>
		{
			if (type == LogType.Exception)
			{
				m_Exceptions.Add(condition + "\n" + stackTrace);
			}
			if (condition.StartsWith("[Native] OpenURL "))
			{
				m_OpenedUrls.Add(condition.Substring("[Native] OpenURL ".Length));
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

	/// <summary>A tap where a camera of the host shows the object (as the host's dump gives it).</summary>
	private static void TapOn(GameObject target)
	{
		Assert.NotNull(target);
		foreach (Camera camera in Scenes.Cameras)
		{
			Vector3 p = camera == null ? Vector3.zero : camera.WorldToScreenPoint(target.transform.position);
			if (camera != null && p.x >= 0f && p.x <= Screen.width && p.y >= 0f && p.y <= Screen.height && p.z > 0f)
			{
				EngineHost.Tap(new Vector2(p.x, p.y));
				EngineHost.Step(3);
				return;
			}
		}
		Assert.Fail("not on the screen: " + target.name);
	}

	[Fact]
	public void FirstRunOrderTutorial_GoesPastItsDialog_AndTheOrderIsDeliveredByTapsOnItsItem()
	{
		Launch();
		StepUntil(() => GameObject.Find("AgreementDialog") != null);
		TapButton("CheckBox");
		TapButton("AgreeButton");
		StepUntil(IslandStarted, new Vector2(10f, 10f));
		LoginBonusTests.CloseStartDialogs();

		// The tutorial's cat comes to the shop; a tap on it opens its order, the cat speaks, and a tap shows the
		// tutorial's dialog with its moving picture; a tap closes it and the arrow points at the order's item.
		StepUntil(() => GameObject.Find("OrderCharacter_0") != null && GameObject.Find("OrderCharacter_0").GetComponent<Collider>().enabled, new Vector2(10f, 10f));
		EngineHost.Step(150);
		TapOn(GameObject.Find("OrderCharacter_0"));
		ShopOrderDialog dialog = UIController.sInstance.GetShopOrderDialog();
		StepUntil(() => dialog.GetState() == PanelState.OPENED);
		EngineHost.Step(90);
		EngineHost.Tap(new Vector2(10f, 10f));
		StepUntil(() => GameObject.Find("TutorialAnime_Order(Clone)") != null);
		EngineHost.Step(60);
		EngineHost.Tap(new Vector2(10f, 10f));
		StepUntil(() => GameObject.Find("UIArrow(Clone)") != null);
		AssertNoException();

		// With the ordered items at hand (a new player has none), a tap on the item hands one over each time;
		// the last one clears the order for its coins and experience.
		OrderList.InnerClass order = Array.Find(GameController.sInstance.m_OrderList.Param, o => o.OrderId == dialog.m_LastSetOrderId);
		ItemList item = order.Order_0;
		int need = order.OrderCount_0;
		PlayerController.SetItemCount(item, need);
		long money = PlayerController.GetMoney();
		int experience = PlayerController.GetExperience();
		// The memo shows the order's title, coins and experience.
		ShopOrderDialog.MemoUI memo = (ShopOrderDialog.MemoUI)typeof(ShopOrderDialog).GetField("m_MemoUI", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(dialog);
		Assert.Equal(GameString.GetString("NORMAL_MEMO_TITLE", false, true), dialog.m_MemoTitle.GetComponent<TextMesh>().text);
		Assert.Equal(order.ExperiencePoint.ToString(), memo.m_ExpCount.GetComponent<TextMesh>().text);
		Assert.False(string.IsNullOrEmpty(memo.m_MoneyCount.GetComponent<TextMesh>().text));
		for (int i = 0; i < need; i++)
		{
			TapOn(dialog.m_ShopItemSprite[0].gameObject);
		}
		AssertNoException();
		Assert.Equal(0, PlayerController.GetItemCount(item));
		// The item's count shows what is held: the served order took its items once.
		Assert.Equal("0", dialog.m_ShopItemCount[0].m_CountText.GetComponent<TextMesh>().text);
		Assert.True(PlayerController.GetMoney() > money);
		Assert.True(PlayerController.GetExperience() > experience || PlayerController.GetLevel() > 0);
		EngineHost.Step(400);
		AssertNoException();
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
		// A new player starts at level 1, with the shop still in its box.
		Assert.Equal(1, PlayerController.GetLevel());
		Assert.Equal(-1, ShopLevelController.GetShopLevel());
		// The first launch opens the invite page on the phone, once.
		Assert.Equal(new[] { "http://localhost:" + Server.DEFAULT_PORT + "/web/sns/c" }, m_OpenedUrls);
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
