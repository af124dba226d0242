using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using Drarivan.Networking;
using GameServer;
using UnityEngine;
using Xunit;

/// <summary>
/// The settings and the gates before spending, against the game-server stand-in on this machine (Credentials'
/// LOCAL entry): the settings dialog's spending stopper and password lock, kept by the server, and the lock's
/// password check; the times-table gate before the premium-currency store (whose billing never pays here), and
/// the birthday the age gate keeps. The player taps the dialogs' buttons and types on the touch keyboard.
/// </summary>
public class SettingsTests : IDisposable
{
	private readonly string m_Folder;
	private readonly Server m_Server;
	private readonly int m_UserId;

	public SettingsTests()
	{
		m_Folder = Path.Combine(Path.GetTempPath(), "SettingsTests-" + Guid.NewGuid().ToString("N"));
		m_Server = new Server(Server.DEFAULT_PORT, Path.Combine(m_Folder, "GameServerState"));
		m_Server.Start();
		EngineHost.Reset();
		PlayerController.m_UserId = 0;

		GameObject cameraObject = new GameObject("UICamera");
		Camera camera = cameraObject.AddComponent<Camera>();
		camera.orthographicSize = 320f;
		cameraObject.transform.position = new Vector3(0f, 0f, -1000f);
		GameObject ui = new GameObject("UIRoot");
		ui.AddComponent<DialogManager>();
		ui.AddComponent<BackGroundAnimation>();
		ui.AddComponent<UIController>().m_UICamera = camera;
		new GameObject("FunctionController").AddComponent<FunctionController>();
		GameObject network = new GameObject("Network");
		network.SetActive(false);
		network.AddComponent<Credentials>().m_hostType = Credentials.HostType.LOCAL;
		network.AddComponent<HTTPRequest2>();
		network.AddComponent<WebRequest>();
		network.AddComponent<ApiRequester>();
		network.AddComponent<Drarivan.Networking.HTTP>();
		network.SetActive(true);
		EngineHost.Step();
		WebRequest.sInstance.CreateUserData();
		StepUntil(() => WebRequest.sInstance.m_CreateFlag);
		m_UserId = PlayerController.GetUserId();
	}

	public void Dispose()
	{
		EngineHost.Reset();
		m_Server.Stop();
		Directory.Delete(m_Folder, true);
	}

	/// <summary>
	/// Runs frames, slowly enough for a request on this machine to come back within the client's timeouts.
	/// </summary>
	private static void StepUntil(Func<bool> done)
	{
		Stopwatch watch = Stopwatch.StartNew();
		while (!done())
		{
			Assert.True(watch.ElapsedMilliseconds < 10000, "no answer");
			EngineHost.Step();
			Thread.Sleep(5);
		}
	}

	private static void StepUntilNoRequest()
	{
		EngineHost.Step(2);
		StepUntil(() => !UIController.sInstance.m_NetworkConnectPanel.activeSelf);
		EngineHost.Step(2);
	}

	private static T Open<T>(string name) where T : DialogBase
	{
		T dialog = UIController.GetDialog<T>(name);
		UIController.OpenDialog(name);
		StepUntil(() => dialog.GetState() == PanelState.OPENED);
		return dialog;
	}

	/// <summary>A tap on the screen where the dialog's button of that name shows.</summary>
	private static void Press(DialogBase dialog, string button)
	{
		foreach (ButtonManager part in dialog.GetComponentsInChildren<ButtonManager>())
		{
			if (part.name == button)
			{
				Vector3 screen = UIController.sInstance.m_UICamera.WorldToScreenPoint(part.transform.position);
				EngineHost.Tap(new Vector2(screen.x, screen.y));
				EngineHost.Step(2);
				return;
			}
		}
		Assert.Fail("no button " + button);
	}

	/// <summary>Types text on the touch keyboard that the button opens.</summary>
	private static void Type(DialogBase dialog, string button, Keyboard keyboard, string text)
	{
		Press(dialog, button);
		Assert.True(EngineHost.Type(text));
		EngineHost.Step(2);
		Assert.Equal(text, keyboard.GetText());
	}

	private static string OkMessage()
	{
		OkDialog ok = UIController.GetDialog<OkDialog>("DialogOk");
		return ok.gameObject.activeSelf ? ok.Text.text : null;
	}

	/// <summary>Closes the message by its button.</summary>
	private static void CloseOk()
	{
		OkDialog ok = UIController.GetDialog<OkDialog>("DialogOk");
		StepUntil(() => ok.GetState() == PanelState.OPENED);
		Press(ok, "CloseButton");
		StepUntil(() => !ok.gameObject.activeSelf);
	}

	/// <summary>The settings dialog, its switches marked with what they switch as its prefab has them.</summary>
	private static ConfigDialog OpenConfig()
	{
		ConfigDialog config = UIController.GetDialog<ConfigDialog>("DialogConfig");
		config.m_StopperButton.m_ButtonType = OnOffButton.ButtonType.STOPPER;
		config.m_SecurityButton.m_ButtonType = OnOffButton.ButtonType.SECURITY;
		Open<ConfigDialog>("DialogConfig");
		StepUntilNoRequest();
		return config;
	}

	[Fact]
	public void Settings_StopperAndPasswordLock_AreKeptByTheServer_AndTheLockOpensOnlyForThePassword()
	{
		ConfigDialog config = OpenConfig();
		Assert.False(config.m_StopperButton.m_IsOn);

		// The spending stopper: on, here and on the server.
		Press(config, "StopperButton");
		StepUntilNoRequest();
		Assert.True(config.m_StopperOnMessage.activeSelf);
		Assert.True(PrefsAccessor.GetUseStopper());
		Assert.True(m_Server.store.Get(m_UserId).setting.useStopper);
		Press(config, "BackButton");

		// The password lock: a new password, typed twice.
		Press(config, "SecurityButton");
		Assert.True(config.m_SetPasswordGroup.activeSelf);
		Type(config, "NewPassword", config.m_NewPassword, "4321");
		Type(config, "ConfirmPassword", config.m_ConfirmPassword, "4321");
		Press(config, "SetPasswordButton");
		StepUntilNoRequest();
		Assert.True(config.m_SecurityOnMessage.activeSelf);
		Assert.True(PrefsAccessor.GetUseSecurity());
		Assert.True(m_Server.store.Get(m_UserId).setting.useFamilySafety);
		Press(config, "CloseButton");
		Assert.True(PrefsAccessor.GetUseSecurity());

		// What the lock guards goes on only once the server has checked the password.
		bool unlocked = false;
		PasswordDialog password = UIController.GetDialog<PasswordDialog>("DialogPassword");
		password.SetAction(() => unlocked = true);
		Open<PasswordDialog>("DialogPassword");
		Type(password, "InputPassword", password.m_Password, "1234");
		Press(password, "OKButton");
		StepUntil(() => OkMessage() != null);
		Assert.Equal(GameString.GetString("SAFETY_ERROR_PASSWORD_COMPARE"), OkMessage());
		Assert.False(unlocked);
		CloseOk();
		Type(password, "InputPassword", password.m_Password, "4321");
		Press(password, "OKButton");
		StepUntil(() => unlocked);
	}

	[Fact]
	public void Settings_PasswordLockRefused_SwitchGoesBackAsTheServerHasIt()
	{
		ConfigDialog config = OpenConfig();

		// The two entries differ: the server refuses, and leaving the page puts the switch back.
		Press(config, "SecurityButton");
		Type(config, "NewPassword", config.m_NewPassword, "4321");
		Type(config, "ConfirmPassword", config.m_ConfirmPassword, "4322");
		Press(config, "SetPasswordButton");
		StepUntil(() => OkMessage() != null);
		Assert.Equal(GameString.GetString("OPTION_SAFETY_PASSERROR", false, true), OkMessage());
		Assert.False(config.m_SecurityOnMessage.activeSelf);
		CloseOk();
		Press(config, "BackButton");
		Assert.False(config.m_SecurityButton.m_IsOn);
		Assert.False(PrefsAccessor.GetUseSecurity());
		Assert.False(m_Server.store.Get(m_UserId).setting.useFamilySafety);
	}

	[Fact]
	public void PremiumStore_OpensOnlyPastTheTimesTableGate_AndAPackIsNotPaidFor()
	{
		ChargeProtectionDialog gate = UIController.GetDialog<ChargeProtectionDialog>("DialogChargeProtection");
		gate.m_NextPanel = UIController.GetDialog<AddRubyDialog>("DialogAddRuby");
		// The answer field shows what is typed.
		new GameObject("Text").AddComponent<TextMesh>().transform.parent = gate.m_InputAnswer.transform;
		Open<ChargeProtectionDialog>("DialogChargeProtection");
		AddRubyDialog store = UIController.GetDialog<AddRubyDialog>("DialogAddRuby");

		// A wrong answer: told so, and another question.
		Type(gate, "InputAnswer", gate.m_InputAnswer, "0");
		Press(gate, "OKButton");
		Assert.True(gate.m_IncorrectText.gameObject.activeSelf);
		Assert.False(store.gameObject.activeSelf);

		// The right one ("a x b="): the gate closes and the store opens with the server's packs.
		string[] factors = gate.m_QuestionText.text.TrimEnd('=').Split(new string[] { " x " }, StringSplitOptions.None);
		Type(gate, "InputAnswer", gate.m_InputAnswer, (int.Parse(factors[0]) * int.Parse(factors[1])).ToString());
		Press(gate, "OKButton");
		StepUntil(() => store.GetState() == PanelState.OPENED);
		Assert.False(gate.gameObject.activeSelf);
		Assert.NotEmpty(store.ItemList.goldItems);
		// A buy button for each pack, named by the pack.
		Assert.Equal(store.ItemList.goldItems.Select(pack => "Button_ruby_" + pack.productId),
			store.GetComponentsInChildren<ButtonManager>().Select(button => button.name).Where(name => name.StartsWith("Button_ruby")));

		// Buying a pack: no store takes the payment, so the player is told and gets no currency.
		store.ButtonReleased(store.transform.Find("Button_ruby_" + store.ItemList.goldItems[1].productId).GetComponent<ButtonManager>());
		StepUntil(() => OkMessage() != null);
		Assert.Equal(GameString.GetString("PURCHASE_FAILURE", false, true), OkMessage());
		StepUntilNoRequest();
		Assert.Equal(0, m_Server.store.Get(m_UserId).gold);
	}

	[Fact]
	public void AgeGate_KeepsOnlyAPossibleBirthday()
	{
		BirthDialog birth = Open<BirthDialog>("DialogBirth");
		TextMeshHelper failure = birth.m_FailureText;

		// Not a year the dialog takes: told at once, nothing sent.
		Type(birth, "InputYear", birth.m_BirthYear, "1800");
		Type(birth, "InputMonth", birth.m_BirthMonth, "5");
		Press(birth, "OKButton");
		Assert.True(failure.gameObject.activeSelf);
		Assert.Null(m_Server.store.Get(m_UserId).birthday);

		// A month still to come: the server refuses it and the dialog stays.
		DateTime next = DateTime.UtcNow.AddMonths(2);
		Type(birth, "InputYear", birth.m_BirthYear, next.Year.ToString());
		Type(birth, "InputMonth", birth.m_BirthMonth, next.Month.ToString());
		Press(birth, "OKButton");
		StepUntil(() => OkMessage() != null);
		Assert.Equal(GameString.GetString("TUTORIAL_AGE_ERROR", false, true), OkMessage());
		Assert.Null(m_Server.store.Get(m_UserId).birthday);
		Assert.True(birth.gameObject.activeSelf);
		CloseOk();

		// A real birthday is kept, and the dialog closes.
		Type(birth, "InputYear", birth.m_BirthYear, "2000");
		Type(birth, "InputMonth", birth.m_BirthMonth, "5");
		Press(birth, "OKButton");
		StepUntil(() => !birth.gameObject.activeSelf);
		Assert.Equal("2000-5-01", m_Server.store.Get(m_UserId).birthday);
	}
}
