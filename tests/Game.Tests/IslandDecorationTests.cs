using System;
using System.IO;
using GameServer;
using UnityEngine;
using Xunit;

/// <summary>
/// A decoration on the island as the host program builds it (its prefab's points by Scenes.FillEntryPoints), used by
/// a walking cat of the island's own: CharacterState_Walk tries the decorations (TryUseDecoparts), the one whose entry
/// point the cat steps on hands it its state, and the use ends.
/// </summary>
public class IslandDecorationTests : IDisposable
{
	private readonly string m_Folder;
	private readonly Server m_Server;

	public IslandDecorationTests()
	{
		m_Folder = Path.Combine(Path.GetTempPath(), "IslandDecorationTests-" + Guid.NewGuid().ToString("N"));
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
	public void WalkingCat_NextToTheWhiteBench_SitsOnIt_AndGetsUpAndWalksOn()
	{
		IslandSwitchScene.NewDevice();
		SaveDataModel_2 save = IslandSwitchScene.PastTutorials();
		save.m_firstIslandData.objects.Add(new SaveDataModel_2.ObjectData { x = 15, y = 5, item = (int)ItemList.WHITEBENCH });
		save.m_firstIslandData.drarivan.total = 1;
		IslandSwitchScene.StartIsland(save);
		WhiteBench bench = null;
		IslandSwitchScene.StepUntil(() => (bench = GameController.sInstance.m_Game.GetComponentInChildren<WhiteBench>()) != null);
		Character cat = null;
		IslandSwitchScene.StepUntil(() => (cat = Array.Find(GameController.sInstance.m_Game.GetComponentsInChildren<Character>(), c => CatController.IsFree(c))) != null);

		// The cat walks in the cell in front of the bench's right side, in view (kept there until it tries the
		// decorations: its random steps would take it off).
		GameCamera.InstantMove(bench.transform.position);
		Vector3 cell = CharacterStateBase.NormalizePosition(MapController.sInstance.GetPositionByCoord(new Vector2Int(16, 5)));
		IslandSwitchScene.StepUntil(() =>
		{
			if (cat.State == CharacterState.Walk)
			{
				cat.transform.localPosition = cell;
			}
			return cat.State == CharacterState.Decoparts_WhiteBench;
		});
		Assert.True(bench.IsBusy());

		// It sits or naps, gets up and walks on; it doesn't take the bench again from the entry point it leaves on.
		IslandSwitchScene.StepUntil(() => cat.State == CharacterState.Walk);
		Assert.False(bench.IsBusy());
		EngineHost.Step(60);
		Assert.NotEqual(CharacterState.Decoparts_WhiteBench, cat.State);
	}

	[Fact]
	public void IslandCats_BeforeTheBridgeIsBuilt_StartOnTheFirstLand()
	{
		// The cats start on the open cells (those past the unbuilt bridge are not), near the view and its decorations.
		IslandSwitchScene.NewDevice();
		SaveDataModel_2 save = IslandSwitchScene.PastTutorials();
		save.m_firstIslandData.drarivan.total = 20;
		IslandSwitchScene.StartIsland(save);
		Character[] cats = GameController.sInstance.m_Game.GetComponentsInChildren<Character>();
		Assert.True(cats.Length >= 20);
		foreach (Character cat in cats)
		{
			Assert.True(MapController.sInstance.Position2NearCoord(cat.transform.localPosition).y < MapControllerConstant.FIRST_LAND_ROW_MIN[1]);
		}
	}
}
