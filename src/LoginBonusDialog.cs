using UnityEngine;

/// <summary>
/// The daily login bonus (opened by name "DialogLoginBonus" once the server's list has come,
/// m_LoginBonusModel): today's present is shown (DialogAddLoginBonus); it is in the present box.
/// </summary>
public class LoginBonusDialog : DialogBase
{
	/// <summary>The kind of a bonus present (its icon; CATID presents show the cat instead).</summary>
	public enum ItemType
	{
		COIN,
		RUBY,
		ITEM,
		CATID,
	}

	public LoginBonusModel m_LoginBonusModel;
	public TextMeshHelper m_MessageText;

	protected override void StartOpen()
	{
		m_MessageText.SetTextByKeyString("LOGINBONUS_TEXT", true);
	}

	/// <summary>Today's present pops up over the bonus (the bonus comes back when it closes).</summary>
	protected override void FinishOpen()
	{
		AddLoginBonusDialog present = UIController.GetDialog<AddLoginBonusDialog>("DialogAddLoginBonus");
		present.m_LoginBonusModel = m_LoginBonusModel;
		present.m_IconSpriteIndex = (int)ItemType.ITEM;
		UIController.OpenDialog("DialogAddLoginBonus");
	}

	protected override void Opened()
	{
		CheckTouch();
	}

	/// <summary>Then the news (which lets the tutorials go on).</summary>
	protected override void FinishClose()
	{
		base.FinishClose();
		WebRequest.sInstance.OpenNewsDialogCoroutine(m_LoginBonusModel.latestNewsId);
	}

	public override void ButtonReleased(ButtonManager iButton)
	{
		switch (iButton.name)
		{
		case "CloseButton":
			UIController.CloseDialog(name);
			break;
		}
	}
}
