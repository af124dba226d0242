using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Text.Json.Nodes;
using System.Threading;
using Drarivan.Models;
using Drarivan.Networking;
using GameServer;
using UnityEngine;
using Xunit;

/// <summary>
/// Part P12: the player's traveler cat, as the game joins it on the island (loaded through the island
/// switch, IslandSwitchScene, whose island has the travel base where the first island has it): once the base is
/// repaired the traveler waits by it; its menu (MyTravelerDialog) sends it on a trip (/user-travel-nya/go on
/// the game-server stand-in); when the trip is over it is back with a present, which a tap takes
/// (/user-travel-nya/return) along with the letters it brings, and the mail box (TravelerMailBoxDialog)
/// shows them.
/// </summary>
public class TravelerTests : IDisposable
{
	private const int TRIP_SECONDS = 1;

	private readonly string m_Folder;
	private readonly Server m_Server;

	public TravelerTests()
	{
		m_Folder = Path.Combine(Path.GetTempPath(), "TravelerTests-" + Guid.NewGuid().ToString("N"));
		m_Server = new Server(Server.DEFAULT_PORT, m_Folder);
		m_Server.Start();
		IslandSwitchScene.Register();
	}

	public void Dispose()
	{
		EngineHost.Reset();
		m_Server.Stop();
		Directory.Delete(m_Folder, true);
	}

	private static void StepUntil(Func<bool> done)
	{
		Stopwatch watch = Stopwatch.StartNew();
		while (!done() && watch.ElapsedMilliseconds < 20000)
		{
			EngineHost.Step();
			Thread.Sleep(5);
		}
		Assert.True(done());
	}

	/// <summary>A new device with its account, on its own island (loaded through the island switch).</summary>
	private static void StartOnOwnIsland()
	{
		IslandSwitchScene.NewDevice();
		FriendIslandController.HasRegisterFinished = true;

		EngineHost.LoadScene(IslandSwitchScene.SWITCH);
		StepUntil(IslandSwitchScene.IslandLoaded);
		LoginBonusTests.CloseStartDialogs();
	}

	private static Character MyTraveler()
	{
		return Character.GetCharaList().Find(c => c != null && c.IsMyTraveler());
	}

	/// <summary>Taps the cat on the screen (the island's camera first brought over it).</summary>
	private static void Tap(Character chara)
	{
		IslandSwitchScene.EndSpeech();
		GameCamera.InstantMove(chara.transform.localPosition);
		EngineHost.Step();
		Vector3 screen = GameController.sInstance.m_MainCamera.WorldToScreenPoint(chara.transform.position);
		EngineHost.Tap(new Vector2(screen.x, screen.y));
		EngineHost.Step(3);
	}

	/// <summary>Taps the shown button of that name in the dialog.</summary>
	private static void Press(DialogBase dialog, string name)
	{
		IslandSwitchScene.EndSpeech();
		ButtonManager button = Array.Find(dialog.GetComponentsInChildren<ButtonManager>(), b => b.name == name);
		Assert.True(button != null, "no button " + name);
		Vector3 screen = UIController.sInstance.m_UICamera.WorldToScreenPoint(button.transform.position);
		EngineHost.Tap(new Vector2(screen.x, screen.y));
		EngineHost.Step(2);
	}

	[Fact]
	public void TheTravelerIsDressedInItsMenu_AndStillWearsItAtTheNextStart()
	{
		StartOnOwnIsland();
		ExtendBuildingObject repair = EL_Singleton<TravelerController>.GetInstance().GetBasePoint().GetComponent<ExtendBuildingObject>();
		repair.SkipTime();
		EngineHost.Step(2);

		// A tap on the traveler opens its menu; the clothes page puts the hat on, which is kept when the menu closes.
		Tap(MyTraveler());
		EngineHost.Step(30);
		MyTravelerDialog menu = UIController.GetDialog<MyTravelerDialog>("DialogMyTraveler");
		foreach (string button in new string[] { "CustomButton", "AccessoryButton", "CLHEADTRAVELERBLUE", "DecideButton", "BackButton", "BackButton" })
		{
			Press(menu, button);
		}
		EngineHost.Step(30);
		Assert.False(menu.gameObject.activeSelf);
		Assert.NotNull(MyTraveler().transform.Find("HEADTRAVELERBLUE"));
		Assert.Null(MyTraveler().transform.Find("BODYTRAVELERBLUE"));

		// Quitting saves it; at the next start the traveler waits by the base with the hat on.
		EngineHost.Quit();
		Assert.Contains("\"headID\":72", PlayerPrefs.GetString("TravelerSaveData"));
		EngineHost.LoadScene(IslandSwitchScene.SWITCH);
		StepUntil(IslandSwitchScene.IslandLoaded);
		EngineHost.Step(2);
		Assert.NotNull(MyTraveler().transform.Find("HEADTRAVELERBLUE"));
	}

	[Fact]
	public void SendTheTraveler_ItComesBackWithAPresent_AndItsLetterIsRead()
	{
		StartOnOwnIsland();

		// The travel base, where the first island has it; its repair (an extension building) finishes.
		TravelerController travelers = EL_Singleton<TravelerController>.GetInstance();
		TravelerBasePoint basePoint = travelers.GetBasePoint();
		Assert.Equal(TravelerController.FIRST_MAP_BASE_POS, basePoint.transform.localPosition);
		ExtendBuildingObject repair = basePoint.GetComponent<ExtendBuildingObject>();
		Assert.Null(MyTraveler());
		repair.SkipTime();
		Assert.True(travelers.IsRepair());
		EngineHost.Step(2);
		Character traveler = MyTraveler();
		Assert.Equal(CharacterState.MyTraveler, traveler.State);

		// Its menu sends it away: it leaves through the base.
		UIController.OpenMyTravelerDialog(traveler, null);
		MyTravelerDialog menu = UIController.GetDialog<MyTravelerDialog>("DialogMyTraveler");
		menu.Departure(TRIP_SECONDS);
		Stopwatch trip = Stopwatch.StartNew();
		StepUntil(() => traveler == null);

		// The trip is over: it is back, with a present.
		StepUntil(() => MyTraveler() != null && trip.ElapsedMilliseconds > TRIP_SECONDS * 1000 + 200);
		traveler = MyTraveler();
		EngineHost.Step();
		Assert.Equal(CharacterState.MyTravelerPresent, traveler.State);
		Assert.True(travelers.HasPresent());

		// A tap takes the present and the letters it brought; the present (the axe the tap tells of) waits in the
		// present box.
		List<UserState.Present> box = m_Server.store.Get(PlayerController.GetUserId()).presents;
		int boxed = box.Count;
		Tap(traveler);
		StepUntil(() => !travelers.HasPresent());
		box = m_Server.store.Get(PlayerController.GetUserId()).presents;
		Assert.Equal(boxed + 1, box.Count);
		Assert.Equal((int)ItemList.AX, box[boxed].itemId);
		List<TravelerMailModel> mails = travelers.GetServerData().mailList;
		Assert.NotEmpty(mails);

		// The mail box (a tap on the base) lists it unread; opening it shows it and marks it read.
		basePoint.OnTap();
		TravelerMailBoxDialog mailBox = UIController.GetDialog<TravelerMailBoxDialog>("DialogTravelerMailBox");
		EngineHost.Step();
		Assert.Same(mails, mailBox.GetMailData());
		Assert.False(travelers.IsReadMail(0));
		mailBox.OpenMailView(mails[0].id);
		Assert.True(travelers.IsReadMail(0));
		TextMeshHelper title = mailBox.GetComponentInChildren<TravelerDialogMailView>().GetComponentInChildren<TextMeshHelper>();
		Assert.Equal(mails[0].title, title.text);
	}

	[Fact]
	public void LikingAVisitingTraveler_ThatBringsNoGift_ItsDialogStillCloses()
	{
		// Another player's traveler is out on a trip.
		StartOnOwnIsland();
		TravelerController travelers = EL_Singleton<TravelerController>.GetInstance();
		travelers.GetBasePoint().GetComponent<ExtendBuildingObject>().SkipTime();
		EngineHost.Step(2);
		Character traveler = MyTraveler();
		UIController.OpenMyTravelerDialog(traveler, null);
		UIController.GetDialog<MyTravelerDialog>("DialogMyTraveler").Departure(3600);
		StepUntil(() => traveler == null);

		// A like brings no gift; on this player's island the traveler visits.
		JsonNode master = m_Server.Master("traveler");
		master["niceRewards"] = new JsonArray();
		m_Server.SetMaster("traveler", master);
		StartOnOwnIsland();
		travelers = EL_Singleton<TravelerController>.GetInstance();
		travelers.GetBasePoint().GetComponent<ExtendBuildingObject>().SkipTime();
		travelers.UpdateBasePoint(true);
		Character visitor = null;
		StepUntil(() => (visitor = Character.GetCharaList().Find(c => c != null && c.IsTraveler() && !c.IsMyTraveler())) != null && !visitor.IsWorking());
		EngineHost.Step(120);
		Tap(visitor);
		EngineHost.Tap(new Vector2(10f, 10f));
		StepUntil(() => UIController.IsDialogOpened("DialogOtherTraveler"));

		// Its like (the like icon's button) is answered without a gift; the dialog closes.
		OtherTravelerDialog dialog = UIController.GetDialog<OtherTravelerDialog>("DialogOtherTraveler");
		ButtonManager like = new GameObject("LikeIcon").AddComponent<ButtonManager>();
		like.ButtonNo = 1;
		dialog.ButtonReleased(like);
		StepUntil(() => !((TravelerParam)visitor.SubParam).CanLike());
		EngineHost.Step(5);
		Press(dialog, "CloseButton");
		StepUntil(() => !UIController.IsDialogOpened("DialogOtherTraveler"));
	}
}
