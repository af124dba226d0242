/*
 * Shows a dialog that closes only through the button named CloseButton, after which FinishClose
 * hides it and runs m_onComplete when set.
 */
using UnityEngine;
using System;
public class EventOrderTimerDialog : DialogBase {
	private Action m_onComplete; 
	public override bool IsMoneyEnable()
	{
		return false;
	}

	protected override void Open()
	{
	}

	protected override void FinishOpen()
	{
	}

	protected override void Opened()
	{
		CheckTouch ();
	}
	
	protected override void StartClose()
	{
	}
	
	protected override void Close()
	{
	}
	
	/// <summary>
	/// The object is deactivated before the callback runs.
	/// </summary>
	protected override void FinishClose()
	{
		gameObject.SetActive (false);
		if (m_onComplete != null) {
			m_onComplete();
		}
	}

	public override void ButtonReleased(ButtonManager iButton)
	{
		switch(iButton.name) {
		case "CloseButton":
			UIController.CloseDialog(name);
			break;
		}
	}

	public void Setup()
	{
	}
}
