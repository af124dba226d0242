/*
 * Two-button confirm dialog that records the choice on release and acts on it only after the close
 * animation ends. ButtonOK sets isPressedYes and closes, while ButtonByeBye just closes.
 * FinishClose then runs the yes or back callback. StartOpen clears the flag, so each opening
 * starts out as back.
 */
using System;
using UnityEngine;

public class YesBackDialog : DialogBase
{
	[SerializeField]
	private TextMeshHelper m_MainText;

	[SerializeField]
	private TextMeshHelper m_BackText;

	[SerializeField]
	private TextMeshHelper m_YesText;

	private Action actionYes;

	private Action actionBack;

	private bool isPressedYes;

	public void SetMessage(string message, string backText, string yesText)
	{
		this.m_MainText.SetText(message);
		this.m_BackText.SetText(backText);
		this.m_YesText.SetText(yesText);
	}

	public void SetAction(Action actYes, Action actBack)
	{
		this.actionYes = actYes;
		this.actionBack = actBack;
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
		// Any close without ButtonOK, including one started by other code, counts as back; a null
		// callback is simply skipped.
		if (!this.isPressedYes && this.actionBack != null)
		{
			this.actionBack();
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
