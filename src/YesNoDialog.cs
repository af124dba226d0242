/*
 * Confirm dialog with yes and no callbacks that runs one only after the close animation finishes.
 * ButtonOK marks the choice as yes before closing. CloseButton and ButtonByeBye both close without
 * it, so they lead to the no callback. StartOpen clears the choice on every opening.
 */
using System;
using UnityEngine;

public class YesNoDialog : DialogBase
{
	public TextMeshHelper Text;

	[SerializeField]
	private TextMeshHelper m_yesText;

	[SerializeField]
	private TextMeshHelper m_noText;

	private Action actionYes;

	private Action actionNo;

	private bool isPressedYes;

	public void SetButtonText(string yesText, string noText)
	{
		// A null or empty string keeps the button's current label, so either text can be changed
		// alone.
		if (this.m_yesText != null && !string.IsNullOrEmpty(yesText))
		{
			this.m_yesText.SetText(yesText);
		}
		if (this.m_noText != null && !string.IsNullOrEmpty(noText))
		{
			this.m_noText.SetText(noText);
		}
	}

	public void SetMessage(string message)
	{
		this.Text.text = message;
	}

	public void SetAction(Action actYes, Action actNo)
	{
		this.actionYes = actYes;
		this.actionNo = actNo;
	}

	protected override void StartOpen()
	{
		this.isPressedYes = false;
	}

	protected override void Open()
	{
	}

	protected override void FinishOpen()
	{
	}

	protected override void Opened()
	{
		base.CheckTouch();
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
		// The callback runs after the dialog is deactivated, so it may open another dialog; every
		// close not made through ButtonOK counts as no.
		if (!this.isPressedYes && this.actionNo != null)
		{
			this.actionNo();
		}
		else if (this.isPressedYes && this.actionYes != null)
		{
			this.actionYes();
		}
	}

	public void ButtonPressed(ButtonManager iButton)
	{
	}

	public override void ButtonReleased(ButtonManager iButton)
	{
		string name = iButton.name;
		switch (name)
		{
		case "CloseButton":
			UIController.CloseDialog(base.name, null);
			break;
		case "ButtonOK":
			this.isPressedYes = true;
			UIController.CloseDialog(base.name, null);
			break;
		case "ButtonByeBye":
			UIController.CloseDialog(base.name, null);
			break;
		}
	}

	public override bool IsMoneyEnable()
	{
		return false;
	}
}
