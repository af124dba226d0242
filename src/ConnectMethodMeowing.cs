/*
 * Introduces the meow-based connection: the start button plays a sound, opens DialogSearchMeowing
 * and closes this dialog. Touches are checked every frame, and the cat position is shifted on open
 * and restored on close.
 */
using ex2D;

public class ConnectMethodMeowing : DialogBase
{
	protected override void Update()
	{
		base.Update();
		CheckTouch();
	}

	protected override void StartOpen()
	{
		MoveFriendIslandDialog.SetCatPosition(gameObject.transform.position.z, -5.0f);
	}

	protected override void FinishClose()
	{
		MoveFriendIslandDialog.ResetCatPosition();

		gameObject.SetActive(false);
	}

	public override void ButtonReleased(ButtonManager iButton)
	{
		switch (iButton.name)
		{
		case "Button_Start":
			EL_Singleton<SoundManager>.GetInstance().Play(SoundManager.SE.MeowConnectStart);
			UIController.OpenDialog("DialogSearchMeowing");
			UIController.CloseDialog(this.name);
			break;

		case "Close":
		// Both button names close the dialog, so either object name works.
		case "CloseButton":
			UIController.CloseDialog(this.name);
			break;
		}
	}

	public override bool IsMoneyEnable()
	{
		return false;
	}
}
