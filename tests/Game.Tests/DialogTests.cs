using System;
using UnityEngine;
using Xunit;

/// <summary>
/// The dialog framework as the game joins it: UIController opens a dialog by name, the dialog runs
/// its open steps, a tap on one of its buttons goes through the dialog's own touch path
/// (DialogBase.CheckTouch, ButtonManager) to the dialog's ButtonReleased, and the dialog closes.
/// With no prefab art, the test puts in the button the prefab would hold.
/// </summary>
public class DialogTests : IDisposable
{
	private readonly Camera m_Camera;

	public DialogTests()
	{
		EngineHost.Reset();
		GameObject cameraObject = new GameObject("UICamera");
		m_Camera = cameraObject.AddComponent<Camera>();
		m_Camera.orthographicSize = 320f;
		cameraObject.transform.position = new Vector3(0f, 0f, -1000f);

		GameObject ui = new GameObject("UIRoot");
		ui.AddComponent<DialogManager>();
		ui.AddComponent<BackGroundAnimation>();
		UIController controller = ui.AddComponent<UIController>();
		controller.m_UICamera = m_Camera;
		EngineHost.Step();
	}

	public void Dispose()
	{
		EngineHost.Reset();
	}

	/// <summary>Adds the button the dialog's prefab would hold, and gives back where it is on the screen.</summary>
	private Vector2 AddButton(DialogBase dialog, string name, Vector3 localPosition)
	{
		GameObject button = new GameObject(name);
		button.transform.parent = dialog.transform;
		button.transform.localPosition = localPosition;
		button.AddComponent<BoxCollider>().size = new Vector3(100f, 60f, 10f);
		button.AddComponent<ButtonManager>();
		Vector3 screen = m_Camera.WorldToScreenPoint(button.transform.position);
		return new Vector2(screen.x, screen.y);
	}

	private static void StepUntilOpened(DialogBase dialog)
	{
		for (int i = 0; i < 10 && dialog.GetState() != PanelState.OPENED; i++)
		{
			EngineHost.Step();
		}
		Assert.Equal(PanelState.OPENED, dialog.GetState());
	}

	[Fact]
	public void YesNoDialog_TapOnOk_ClosesAndRunsYes()
	{
		bool yes = false;
		bool no = false;
		UIController.OpenYesNoDialog2("Visit the island?", "Go", "Stay", () => yes = true, () => no = true);
		YesNoDialog dialog = UIController.GetDialog<YesNoDialog>("DialogYesNo");
		StepUntilOpened(dialog);
		Assert.Equal("Visit the island?", dialog.Text.text);
		Assert.Same(dialog, Singleton<DialogManager>.I.ForefrontPanel);
		Assert.False(TouchController.m_TouchableFlag);

		// A tap beside the button reaches nothing.
		Vector2 ok = AddButton(dialog, "ButtonOK", new Vector3(120f, -80f, -1f));
		EngineHost.Tap(ok + new Vector2(300f, 0f));
		EngineHost.Step(4);
		Assert.Equal(PanelState.OPENED, dialog.GetState());

		EngineHost.Tap(ok);
		EngineHost.Step(8);
		Assert.True(yes);
		Assert.False(no);
		Assert.False(dialog.gameObject.activeSelf);
		Assert.Null(Singleton<DialogManager>.I.ForefrontPanel);
		Assert.True(TouchController.m_TouchableFlag);
	}

	[Fact]
	public void OkDialogOverAnother_ClosesBackToIt_AndOnlyTheFrontTakesTouches()
	{
		bool closed = false;
		UIController.OpenYesNoDialog2("Buy it?", null, null, null, null);
		YesNoDialog below = UIController.GetDialog<YesNoDialog>("DialogYesNo");
		StepUntilOpened(below);
		Vector2 belowOk = AddButton(below, "ButtonOK", new Vector3(0f, 0f, -1f));

		UIController.OpenOkDialogStartCoroutine(null, "Not enough coins.", () => closed = true);
		EngineHost.Step();
		OkDialog front = UIController.GetDialog<OkDialog>("DialogOk");
		StepUntilOpened(front);
		Assert.Equal("Not enough coins.", front.Text.text);
		Vector2 close = AddButton(front, "CloseButton", new Vector3(0f, -200f, -1f));

		// The dialog behind still runs, but the touch is the front one's.
		EngineHost.Tap(belowOk);
		EngineHost.Step(4);
		Assert.Equal(PanelState.OPENED, below.GetState());

		EngineHost.Tap(close);
		EngineHost.Step(8);
		Assert.True(closed);
		Assert.False(front.gameObject.activeSelf);
		Assert.Same(below, Singleton<DialogManager>.I.ForefrontPanel);
		Assert.True(below.gameObject.activeSelf);
		Assert.False(TouchController.m_TouchableFlag);
	}
}
