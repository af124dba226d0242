/*
 * Asks for the current password and runs a stored action once the server accepts it. The keyboard
 * field is cleared on each opening. OK posts its text to the password check API, and only an "OK"
 * status closes the dialog and runs the action set by SetAction.
 */
using System;
using UnityEngine;

public class PasswordDialog : DialogBase
{
	public Keyboard m_Password;

	private Action action;

	public void SetAction(Action act)
	{
		action = act;
	}

	protected override void StartOpen()
	{
		m_Password.Clear();
	}

	public override void ButtonReleased(ButtonManager iButton)
	{
		Debug.Log("RELEASED BUTTON : " + iButton.name);
		switch (iButton.name)
		{
		case "CloseButton":
			UIController.CloseDialog(name);
			break;
		case "InputPassword":
			// The keyboard result is not used here; the text is read from the keyboard when OK is
			// pressed.
			m_Password.Open(delegate(Keyboard.RESULT result, string text)
			{
				if (result == Keyboard.RESULT.SUCCESS)
				{
				}
			});
			break;
		case "OKButton":
			CheckPassword();
			break;
		}
	}

	private void CheckPassword()
	{
		var mapData_POST = HTTP.MakePostParams2("nowpassword", m_Password.GetText());
		Singleton<HTTPRequest2>.I.RequestAPI<UserSettingCheckPasswordModel>("/usersetting/checkpassword", mapData_POST, delegate(UserSettingCheckPasswordModel result)
		{
			Debug.Log("result:" + result);
			// Any other status shows a mismatch message and keeps the dialog open, and a network
			// failure shows the network error dialog.
			if (result.status.CompareTo("OK") == 0)
			{
				Native.TrackPageView("/InputPasswordSccess");
				CheckSuccess();
			}
			else
			{
				UIController.OpenOkDialogStartCoroutine(null, GameString.GetString("SAFETY_ERROR_PASSWORD_COMPARE"));
				Native.TrackPageView("/InputPasswordFailure");
			}
		}, delegate
		{
			UIController.OpenNetworkErrorDialog();
		});
	}

	/// <summary>
	/// The dialog close is requested before the stored action runs, and a null action is skipped.
	/// </summary>
	private void CheckSuccess()
	{
		UIController.CloseDialog(name);
		if (this.action != null)
		{
			this.action();
		}
	}

	protected override void Open()
	{
	}

	protected override void FinishOpen()
	{
	}

	protected override void Opened()
	{
		CheckTouch();
	}

	protected override void StartClose()
	{
	}

	protected override void Close()
	{
	}

	protected override void FinishClose()
	{
		base.gameObject.SetActive(false);
	}

	public override bool IsMoneyEnable()
	{
		return false;
	}
}
