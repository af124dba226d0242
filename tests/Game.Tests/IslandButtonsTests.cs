using System;
using System.IO;
using Drarivan.Models;
using GameServer;
using Host;
using UnityEngine;
using Xunit;

/// <summary>
/// The island screen's settings, ruby and share buttons, tapped on the island as the host builds it: settings go
/// through the grown-ups' gate, the ruby icon asks the server for the player's age first, the share icon shows a
/// capture of the screen.
/// </summary>
public class IslandButtonsTests : IDisposable
{
	private readonly string m_Folder;
	private readonly Server m_Server;

	public IslandButtonsTests()
	{
		m_Folder = Path.Combine(Path.GetTempPath(), "IslandButtonsTests-" + Guid.NewGuid().ToString("N"));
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

	private static void Tap(GameObject button, Func<bool> done)
	{
		IslandSwitchScene.EndSpeech();
		IslandSwitchScene.TapUI(button.transform);
		IslandSwitchScene.StepUntil(done);
	}

	private static void StartIsland()
	{
		IslandUITests.StartIsland();
		LoginBonusTests.CloseStartDialogs();
	}

	[Fact]
	public void ConfigButton_OpensTheGrownUpsGate_WithTheSettingsNext()
	{
		StartIsland();
		Tap(UIController.sInstance.m_ConfigButton, () => UIController.IsDialogOpened("DialogChargeProtection"));
		Assert.Equal("DialogConfig", UIController.GetDialog<ChargeProtectionDialog>("DialogChargeProtection").m_NextPanel.name);
	}

	[Fact]
	public void RubyIcon_AsksTheBirthdayFirst_ThenAMinorsLimitGate_ThenTheStoreBehindTheGate()
	{
		StartIsland();
		GameObject ruby = UIController.sInstance.m_RubyIcon.gameObject;
		Tap(ruby, () => UIController.IsDialogOpened("DialogBirth"));
		UIController.CloseDialogNonAnimation("DialogBirth");
		EngineHost.Step(3);

		UserState user = m_Server.store.Get(PlayerController.GetUserId());
		user.birthday = (DateTime.UtcNow.Year - 12) + "-1-01";
		Tap(ruby, () => UIController.IsDialogOpened("DialogHardProtection"));
		EngineHost.Step(3);
		HardProtectionDialog hard = UIController.GetDialog<HardProtectionDialog>("DialogHardProtection");
		Assert.Equal("DialogAddRuby", hard.m_NextPanel.name);
		Assert.Contains("5000", hard.m_Title2Text.text);
		UIController.CloseDialogNonAnimation("DialogHardProtection");
		EngineHost.Step(3);

		user.chargeLimitUnlocked = true;
		Tap(ruby, () => UIController.IsDialogOpened("DialogChargeProtection"));
		Assert.Equal("DialogAddRuby", UIController.GetDialog<ChargeProtectionDialog>("DialogChargeProtection").m_NextPanel.name);
		Assert.Equal(0, user.gold);
	}

	[Fact]
	public void ShareIcon_ShowsACaptureOfTheScreen_AndHoldsOtherDialogsBack()
	{
		StartIsland();
		Tap(UIController.sInstance.m_ShareIcon, () => UIController.IsDialogOpened("DialogScreenShot"));
		Assert.True(UIController.sInstance.IsLockDialog);
	}

	[Fact]
	public void TappedCat_ShowsItsNamePlate_WhoseNameButtonOpensTheRenaming()
	{
		// A player past the first tutorials, with a cat on the island.
		IslandSwitchScene.NewDevice();
		SaveDataModel_2 save = IslandSwitchScene.PastTutorials();
		save.m_firstIslandData.drarivan.total = 1;
		IslandSwitchScene.StartIsland(save);

		Character cat = null;
		IslandSwitchScene.StepUntil(() => (cat = Character.GetCharaList().Find(c => c != null && c.State == CharacterState.Walk)) != null);
		// A tap in a frame where the cat turns to another state (a jump, a sit) shows no plate: the tap is given again.
		for (int i = 0; i < 5 && !UIController.sInstance.NamePlate.activeSelf; i++)
		{
			IslandSwitchScene.StepUntil(() => cat.State == CharacterState.Walk);
			IslandSwitchScene.TapOn(cat.transform);
			EngineHost.Step();
		}
		Assert.True(UIController.sInstance.NamePlate.activeSelf);
		Tap(UIController.sInstance.m_NamePlateNameButton, () => UIController.IsDialogOpened("DialogUpdateDrarivanName"));
	}
}
