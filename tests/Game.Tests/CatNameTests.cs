using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using GameServer;
using Host;
using UnityEngine;
using Xunit;

/// <summary>
/// A cat's name (given on its name plate) is kept by the island's save and given back to the same cat, the cats
/// being made again in the same order at the next load of the island.
/// </summary>
public class CatNameTests : IDisposable
{
	private readonly string m_Folder;
	private readonly Server m_Server;

	public CatNameTests()
	{
		m_Folder = Path.Combine(Path.GetTempPath(), "CatNameTests-" + Guid.NewGuid().ToString("N"));
		m_Server = new Server(Server.DEFAULT_PORT, m_Folder);
		m_Server.Start();
		Scenes.Register();
	}

	public void Dispose()
	{
		EngineHost.Reset();
		m_Server.Stop();
		Directory.Delete(m_Folder, true);
	}

	/// <summary>The island saved and loaded again under the island switch (as a new start loads it).</summary>
	private static Character[] SaveAndLoadIsland()
	{
		GameController.SaveAll();
		EngineHost.LoadScene(Scenes.SWITCH_ISLAND);
		Stopwatch watch = Stopwatch.StartNew();
		while (!IslandSwitchScene.IslandLoaded())
		{
			Assert.True(watch.ElapsedMilliseconds < 30000, "no island");
			EngineHost.Step();
			Thread.Sleep(1);
		}
		EngineHost.Step(5);
		return Array.FindAll(GameController.sInstance.m_Game.GetComponentsInChildren<Character>(), c => c.SubParam == null && c.State != CharacterState.ShopCat);
	}

	[Fact]
	public void ACatsName_IsKeptAcrossASaveAndALoad()
	{
		IslandUITests.StartIsland();
		LoginBonusTests.CloseStartDialogs();
		PlayerController.AddAllCatCount(3 - PlayerController.GetAllCatCount());
		Character[] cats = SaveAndLoadIsland();
		Assert.Equal(3, cats.Length);
		cats[1].m_NName = "Mochi";

		cats = SaveAndLoadIsland();
		Assert.Equal(new string[] { "", "Mochi", "" }, cats.Select(c => c.m_NName));
	}
}
