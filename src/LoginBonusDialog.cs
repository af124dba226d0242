using UnityEngine;

/// <summary>
/// The daily login bonus (opened by name "DialogLoginBonus" once the server's list has come,
/// m_LoginBonusModel): today's present is shown; it is in the present box.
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

	protected override void Opened()
	{
		CheckTouch();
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
