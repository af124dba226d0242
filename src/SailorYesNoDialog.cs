/*
 * Yes/no dialog that runs one of two caller-supplied callbacks only after it has fully closed.
 * SetMessage fills the texts and SetAction stores the callbacks. The button press is recorded in
 * isPressedYes. FinishClose turns touch back on, runs the matching callback and destroys the
 * GameObject.
 */
using UnityEngine;

public class SailorYesNoDialog : DialogBase
{

	public TextMeshHelper Text;

	public TextMeshHelper YesText;

	public TextMeshHelper NoText;

	private System.Action actionYes = null;

	private System.Action actionNo = null;

	private bool isPressedYes = false;

	public void SetMessage(string message, string yes, string no) {
		Text.SetText(message);
		YesText.SetText(yes);
		NoText.SetText(no);
	}

	public void SetAction(System.Action actYes, System.Action actNo) {
		actionYes	= actYes;
		actionNo	= actNo;
	}

	protected override void StartOpen()
	{
		// Cleared on every open, so a close that does not come from ButtonOK counts as No.
		isPressedYes = false;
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
		gameObject.SetActive(false);
		TouchController.m_TouchableFlag = true;
		// The choice decides which callback runs. When that callback is null, the object is still
		// destroyed and no callback runs.
		if (!isPressedYes && actionNo != null) {
			actionNo();
			Destroy(gameObject);
		}else if (isPressedYes && actionYes != null) {
			actionYes();
			Destroy(gameObject);
		}else{
			Destroy(gameObject);
		}
	}

	public void ButtonReleased(ButtonManager iButton)
	{
		switch(iButton.name) 
		{
		case "ButtonOK":
			isPressedYes = true;
			UIController.CloseDialog(this);
			break;
		case "ButtonNG":
			UIController.CloseDialog(this);
			break;
		}
	}

	//お金を消費するダイアログかどうか
	public override bool IsMoneyEnable()
	{
		return false;
	}
}
