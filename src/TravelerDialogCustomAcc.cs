using System;
using System.Collections.Generic;

/// <summary>
/// The page of the player's traveler menu where its clothes are chosen from those the player has (the
/// items named CLHEAD... for the head and CLBODY... for the body): the button whose ButtonNo is i tries on
/// the i-th of them (MyTravelerDialog.SetAccessory, seen on the traveler at once), DecideButton keeps
/// what is worn (SaveAccessory) and BackButton goes back without it.
/// </summary>
public class TravelerDialogCustomAcc : TravelerDialogBase
{
	private const string NONE = "NONE";
	private const string HEAD_PREFIX = "CLHEAD";
	private const string BODY_PREFIX = "CLBODY";

	private List<string> m_Accessories = new List<string>();
	private string m_HeadName;
	private string m_BodyName;

	public override void Initialize()
	{
		base.Initialize();
		MyTravelerDialog dialog = GetParentDialog<MyTravelerDialog>();
		m_HeadName = dialog.GetHeadName();
		m_BodyName = dialog.GetBodyName();
		m_Accessories.Clear();
		foreach (ItemList item in Enum.GetValues(typeof(ItemList)))
		{
			string name = item.ToString();
			if ((name.StartsWith(HEAD_PREFIX) || name.StartsWith(BODY_PREFIX)) && PlayerController.GetItemCount(item) > 0)
			{
				m_Accessories.Add(name);
			}
		}
	}

	public override void ButtonReleased(ButtonManager button)
	{
		MyTravelerDialog dialog = GetParentDialog<MyTravelerDialog>();
		switch (button.name)
		{
			case "DecideButton":
				dialog.SaveAccessory(m_HeadName, m_BodyName);
				Close(() => dialog.ChangeState(MyTravelerDialog.State.CUSTOM));
				break;
			case "BackButton":
				dialog.BackPage(button);
				break;
			default:
				if (button.ButtonNo >= 0 && button.ButtonNo < m_Accessories.Count)
				{
					// Trying on what is worn already takes it off.
					string name = m_Accessories[button.ButtonNo];
					if (name.StartsWith(HEAD_PREFIX))
					{
						m_HeadName = (m_HeadName == name) ? NONE : name;
					}
					else
					{
						m_BodyName = (m_BodyName == name) ? NONE : name;
					}
					dialog.SetAccessory(m_HeadName, m_BodyName);
				}
				break;
		}
	}
}
