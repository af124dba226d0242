using System;
using System.IO;
using System.Linq;
using GameServer;
using UnityEngine;
using Xunit;

/// <summary>
/// A player's way on by level as it is played, in one session: the level reached by experience, the level-up log the
/// server hears, and what the level-up dialog then lists.
/// </summary>
public class ProgressionLineTests : IDisposable
{
	private readonly string m_Folder;
	private readonly Server m_Server;

	public ProgressionLineTests()
	{
		m_Folder = Path.Combine(Path.GetTempPath(), "ProgressionLineTests-" + Guid.NewGuid().ToString("N"));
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

	[Fact]
	public void LevelUpTo25_TheDialogListsTheFlowerBed()
	{
		// A level-24 player whose server has heard level 24 (the first start's backup): the next start's note keeps
		// the flower bed's function back.
		IslandSwitchScene.ForgetServerClock();
		IslandSwitchScene.NewDevice();
		SaveDataModel_2 save = IslandSwitchScene.PastTutorials();
		save.m_commonData.user.level = 24;
		IslandSwitchScene.StartIsland(save);
		IslandSwitchScene.StepUntil(() => m_Server.store.Find(PlayerController.GetUserId()).level == 24);
		GameController.SaveAll();
		PlayerPrefs.DeleteKey("Function_FLOWER");
		IslandSwitchScene.ForgetServerClock();
		EngineHost.LoadScene(IslandSwitchScene.SWITCH);
		IslandSwitchScene.StepUntil(IslandSwitchScene.IslandLoaded);
		LoginBonusTests.CloseStartDialogs();
		IslandSwitchScene.StepUntil(() => PlayerPrefs.HasKey("Function_FLOWER"));
		Assert.False(FunctionController.I.IsFunctionUnlocked(FunctionType.FLOWER));

		// Level 25 by a harvest's experience; its star reaches the gauge a second later and the level-up dialog opens.
		int gain = PlayerController.GetNextLevelExperience() - PlayerController.GetExperience();
		PlayerController.AddExperience(gain);
		Assert.Equal(25, PlayerController.GetLevel());
		EngineHost.Step(30);
		PlayerController.AddDummyExperience(gain);
		IslandSwitchScene.StepUntil(() => UIController.IsDialogOpened("DialogLevelUp"));
		EngineHost.Step(10);

		// The level's new item, the flower bed, is on it by its name.
		LvUpDialog dialog = UnityEngine.Object.FindObjectOfType<LvUpDialog>();
		string[] names = dialog.m_UnlockItemList.Where(t => t.gameObject.activeInHierarchy)
			.Select(t => t.Find("Name").GetComponent<TextMesh>().text).ToArray();
		Assert.Contains(GameString.GetString(ItemList.FLOWERBED.ToString()), names);
	}
}
