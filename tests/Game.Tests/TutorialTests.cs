using System;
using Drarivan.Networking;
using UnityEngine;
using Xunit;

/// <summary>
/// Part P15: the tutorials as the game joins them. TutorialController (the island scene's object)
/// makes its lines from its table; a line starts the first tutorial the save has not finished once
/// the player's level allows it; the game's events reach the running tutorial through
/// TutorialController, and a finished tutorial is kept in the save.
/// </summary>
public class TutorialTests : IDisposable
{
	public TutorialTests()
	{
		EngineHost.Reset();
	}

	public void Dispose()
	{
		EngineHost.Reset();
	}

	/// <summary>
	/// The island's controllers a level-up reaches (the UI, GameController with its tables, the player,
	/// the events, the network), the player at the level given, and a new save in which every tutorial
	/// but the open ones has ended.
	/// </summary>
	private static void BuildIsland(int level, params string[] open)
	{
		// As a new process: no island start (its login bonus) holds the tutorials back.
		TutorialLine.ResetStaticValues();
		GameObject ui = new GameObject("UIRoot");
		ui.AddComponent<DialogManager>();
		ui.AddComponent<BackGroundAnimation>();
		ui.AddComponent<UIController>();
		// The tables come from GameController's Awake; its start (login, building the island) is not part of this job.
		new GameObject("GameController").AddComponent<GameController>().gameObject.SetActive(false);
		GameObject playerObject = new GameObject("PlayerController");
		playerObject.SetActive(false);
		PlayerController player = playerObject.AddComponent<PlayerController>();
		player.m_ItemList = GameController.sInstance.m_ItemList;
		player.m_LvController = GameController.sInstance.m_LevelController;
		playerObject.AddComponent<AchievementController>();
		playerObject.AddComponent<FunctionController>();
		playerObject.AddComponent<EventController>();
		playerObject.SetActive(true);
		PlayerController.SetLevel(level);

		GameObject network = new GameObject("Network");
		network.SetActive(false);
		network.AddComponent<Credentials>().m_hostType = Credentials.HostType.LOCAL;
		network.AddComponent<HTTPRequest2>();
		network.AddComponent<WebRequest>();
		network.AddComponent<ApiRequester>();
		network.AddComponent<Drarivan.Networking.HTTP>();
		network.SetActive(true);

		SaveDataManager.Load(0, true);
		foreach (Type type in typeof(TutorialBase).Assembly.GetTypes())
		{
			string name = type.Name.Replace("Tutorial_", string.Empty);
			if (type.IsSubclassOf(typeof(TutorialBase)) && type.Name.StartsWith("Tutorial_") && Array.IndexOf(open, name) < 0)
			{
				SaveDataManager.GetSaveData().m_firstIslandData.tutorialEnd.Add(name);
			}
		}
	}

	[Fact]
	public void AxTutorial_StartsAtItsLevel_AndItsFirstStepWaitsForTheAx()
	{
		BuildIsland(5, "Ax");
		new GameObject("Tutorial").AddComponent<TutorialController>();
		EngineHost.Step(2);
		Assert.Null(TutorialController.GetTutorial<Tutorial_Ax>());

		// The ax tutorial's line waits for level 6, which the player's experience reaches.
		PlayerController.AddExperience(PlayerController.GetNextLevelExperience());
		Assert.Equal(6, PlayerController.GetLevel());
		EngineHost.Step(2);
		Tutorial_Ax ax = TutorialController.GetTutorial<Tutorial_Ax>();
		Assert.NotNull(ax);
		Assert.Equal(0, ax.Progress);

		// Another item does not move the first step (WAIT_GET_AX).
		PlayerController.AddItemCount(ItemList.PICKAX, 1);
		EngineHost.Step(2);
		Assert.Equal(0, ax.Progress);

		// The ax does. With no tree or rock on the island to point at, the tutorial then ends, and
		// the save keeps it as finished.
		PlayerController.AddItemCount(ItemList.AX, 1);
		Assert.True(ax.Progress > 0);
		EngineHost.Step(2);
		Assert.Null(TutorialController.GetTutorial<Tutorial_Ax>());
		Assert.True(TutorialController.IsTutorialEnd("Ax"));

		SaveDataManager.Load(0);
		Assert.True(SaveDataManager.IsTutorialEnd("Ax"));
	}

	[Fact]
	public void BananaTutorial_ShopStep_MovesOnWhenTheShopOpens_AndBackWhenItClosesWithoutTheTree()
	{
		BuildIsland(4, "Banana");
		// The save holds the step the tutorial had reached: the arrow on the shop button (SHOP0).
		TutorialSaveManager.SetCurrentTutorialSubState("Banana", 2);
		new GameObject("Tutorial").AddComponent<TutorialController>();
		EngineHost.Step(2);
		Tutorial_Banana banana = TutorialController.GetTutorial<Tutorial_Banana>();
		Assert.Equal(2, banana.Progress);

		// The shop opens: the next step (SHOP1) points at the banana tree on its shelves.
		UIController.OpenDialog("DialogSHOP");
		EngineHost.Step(2);
		Assert.Equal(3, banana.Progress);

		// Closed without the tree bought, the tutorial goes back to the shop button.
		UIController.CloseDialog("DialogSHOP");
		EngineHost.Step(5);
		Assert.Equal(2, banana.Progress);
	}
}
