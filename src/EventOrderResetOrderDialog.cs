/*
 * Confirmation dialog for resetting the order. It passes true to the Setup callback only when OK
 * closed it.
 */
using System;

public class EventOrderResetOrderDialog : DialogBase
{
	private bool m_isReset;

	private Action<bool> m_onComplete;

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
		CheckTouch();
	}

	protected override void StartClose()
	{
	}

	protected override void Close()
	{
	}

	/// <summary>
	/// Hides first, then reports m_isReset, so the caller acts after the dialog is gone.
	/// </summary>
	protected override void FinishClose()
	{
		base.gameObject.SetActive(false);
		if (m_onComplete != null)
		{
			m_onComplete(m_isReset);
		}
	}

	public override void ButtonReleased(ButtonManager iButton)
	{
		// Close and Cancel both mean no reset. Other button names are ignored.
		if (iButton.name == "CloseButton" || iButton.name == "ButtonCancel")
		{
			m_isReset = false;
			UIController.CloseDialog(base.name);
		}
		else if (iButton.name == "ButtonOK")
		{
			m_isReset = true;
			UIController.CloseDialog(base.name);
		}
	}

	public void Setup(Action<bool> _onComplete)
	{
		m_onComplete = _onComplete;
	}
}
