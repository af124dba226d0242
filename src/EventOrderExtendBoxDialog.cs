/*
 * Confirmation dialog for extending the order box. It records whether OK was pressed and passes
 * that to the Setup callback once closing has finished.
 */
using System;

public class EventOrderExtendBoxDialog : DialogBase
{
	private int m_cnt;

	private bool m_isOK;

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
	/// The object is deactivated before the callback, so the callback sees the dialog already
	/// hidden.
	/// </summary>
	protected override void FinishClose()
	{
		base.gameObject.SetActive(false);
		if (m_onComplete != null)
		{
			m_onComplete(m_isOK);
		}
	}

	public override void ButtonReleased(ButtonManager iButton)
	{
		// Close and Cancel both report false. Any other button name is ignored and leaves the
		// dialog open.
		if (iButton.name == "CloseButton" || iButton.name == "ButtonCancel")
		{
			m_isOK = false;
			UIController.CloseDialog(base.name);
		}
		else if (iButton.name == "ButtonOK")
		{
			m_isOK = true;
			UIController.CloseDialog(base.name);
		}
	}

	/// <summary>
	/// Must be called before the dialog closes, or no result is delivered.
	/// </summary>
	public void Setup(int _cnt, Action<bool> _onComplete)
	{
		m_cnt = _cnt;
		m_onComplete = _onComplete;
	}
}
