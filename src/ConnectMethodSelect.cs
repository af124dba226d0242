/*
 * Lets the player choose between the meow-based and the LINE connection dialogs. Each choice opens
 * the target dialog and then closes this one, and the close button only closes. Touches are
 * checked every frame, and the cat position is shifted on open and restored once closing finishes.
 */
using ex2D;
using GameDataEdit;
using UnityEngine;
using UnityEngine.SocialPlatforms.GameCenter;

public class ConnectMethodSelect : DialogBase
{
	[SerializeField]
	private GameObject speechLinePrefab;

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
			case "VoiceButton":
				UIController.OpenConnectMethodMeowing();
				UIController.CloseDialog(this.name);
				break;

			case "LineButton":
				UIController.OpenConnectMethodLINE();
				UIController.CloseDialog(this.name);
				break;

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
