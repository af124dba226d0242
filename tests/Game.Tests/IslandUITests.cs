using System;
using System.IO;
using GameServer;
using Host;
using UnityEngine;
using Xunit;

/// <summary>
/// The island screen's own buttons, on the island as the host program builds it (its scene builders, loaded under
/// the island switch) against the game-server stand-in on this machine: a tap on one goes through the island's
/// touch path to its button, and the UI does what the button is for.
/// </summary>
public class IslandUITests : IDisposable
{
	private readonly string m_Folder;
	private readonly Server m_Server;

	public IslandUITests()
	{
		m_Folder = Path.Combine(Path.GetTempPath(), "IslandUITests-" + Guid.NewGuid().ToString("N"));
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

	/// <summary>A new device makes its account and starts on its first island, the way the island switch starts it.</summary>
	internal static void StartIsland()
	{
		IslandSwitchScene.ForgetServerClock();
		IslandSwitchScene.NewDevice();
		EngineHost.LoadScene(Scenes.SWITCH_ISLAND);
		IslandSwitchScene.StepUntil(IslandSwitchScene.IslandLoaded);
		EngineHost.Step(5);
	}

	private static int IslandCats()
	{
		return Array.FindAll(GameController.sInstance.m_Game.GetComponentsInChildren<Character>(), c => c.SubParam == null).Length;
	}

	[Fact]
	public void ShopIconOpensTheShop_WhereANewCatIsBoughtAndComesByBalloon()
	{
		StartIsland();
		LoginBonusTests.CloseStartDialogs();
		PlayerController.SetLevel(1);
		// The shop's shelves are laid out as the server's parameters say.
		IslandSwitchScene.StepUntil(() => ShopLayoutSettings.I.ShopLayoutData.ShopLayoutList != null);
		IslandSwitchScene.EndSpeech();
		Vector3 icon = UIController.sInstance.m_UICamera.WorldToScreenPoint(UIController.sInstance.m_ShopIcon.transform.position);
		EngineHost.Tap(new Vector2(icon.x, icon.y));
		EngineHost.Step(3);
		Assert.True(UIController.IsDialogOpened("DialogSHOP"));

		// The cat on the shop's first shelf, tapped once the shop has opened.
		EngineHost.Step(5);
		PlayerController.SetMoney(500);
		int cats = PlayerController.GetAllCatCount();
		int onIsland = IslandCats();
		ShopItem cat = Array.Find(ShopDialog.sInstance.GetComponentsInChildren<ShopItem>(), i => i.ItemId == (int)ItemList.DRARIVAN);
		IslandSwitchScene.EndSpeech();
		Vector3 at = UIController.sInstance.m_UICamera.WorldToScreenPoint(cat.transform.Find("unlockedObject/ShopItemIcon").position);
		EngineHost.Tap(new Vector2(at.x, at.y));
		EngineHost.Step(8);
		IslandSwitchScene.EndSpeech();
		at = UIController.sInstance.m_UICamera.WorldToScreenPoint(UIController.GetDialog<ShopAkindoDialog>("DialogSHOPAkindo").m_BuyButton.transform.position);
		EngineHost.Tap(new Vector2(at.x, at.y));
		EngineHost.Step(3);
		Assert.Equal(500 - GameController.GetCoinPrice(ItemList.DRARIVAN), PlayerController.GetMoney());
		Assert.Equal(cats + 1, PlayerController.GetAllCatCount());

		// It comes down hanging from its balloon, lets go and joins the island's cats; the shop has closed.
		EngineHost.Step(150);
		Assert.Equal(onIsland + 1, IslandCats());
		Assert.False(UIController.IsDialogOpened("DialogSHOP"));
	}
}
