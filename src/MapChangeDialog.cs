/*
 * Confirmation dialog that reports a yes-or-no choice. ButtonOK or CloseButton records the answer
 * and closes the dialog, and FinishClose hides the object and then passes that answer to the
 * action given to Setup.
 */
using UnityEngine;

public class MapChangeDialog : DialogBase {
	[SerializeField]
	private TextMeshHelper m_titleText;

	private bool m_isOK;

	private System.Action<bool> m_action;

	public void Setup(System.Action<bool> act){
		SetAction (act);
	}

	private void SetMessage(string message){
		m_titleText.text = message;
	}

	private void SetAction(System.Action<bool> act){
		m_action = act;
	}

	public override void ButtonReleased(ButtonManager iButton){
		var name = iButton.name;
		switch(name){
		case "ButtonOK":
			m_isOK = true;
			UIController.CloseDialog(this.name, null);
			break;
		case"CloseButton":
			m_isOK = false;
			UIController.CloseDialog(this.name, null);
			break;
		}
	}

	protected override void Open(){

	}

	protected override void FinishOpen(){

	}

	protected override void Opened(){
		CheckTouch();
	}

	protected override void StartClose(){

	}

	protected override void Close(){

	}

	/// <summary>
	/// m_isOK starts false, so a close not caused by either button reports false.
	/// </summary>
	protected override void FinishClose(){
		gameObject.SetActive(false);
		if (m_action != null) {
			m_action(m_isOK);
		}
	}

	public override bool IsMoneyEnable(){
		return false;
	}
}
