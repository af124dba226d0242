using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The page of the player's traveler menu where its colour is chosen from those unlocked
/// (TravelerController.GetColorList, the first one always): the button whose ButtonNo is a colour id
/// tries it (MyTravelerDialog.SetColor, seen on the traveler at once), DecideButton keeps it (SaveColor)
/// and BackButton goes back without it.
/// </summary>
public class TravelerDialogCustomCol : TravelerDialogBase
{
	private Color m_Color = Color.white;

	public override void Initialize()
	{
		base.Initialize();
		m_Color = GetParentDialog<MyTravelerDialog>().GetColor();
	}

	public override void ButtonReleased(ButtonManager button)
	{
		MyTravelerDialog dialog = GetParentDialog<MyTravelerDialog>();
		switch (button.name)
		{
			case "DecideButton":
				dialog.SaveColor(m_Color);
				Close(() => dialog.ChangeState(MyTravelerDialog.State.CUSTOM));
				break;
			case "BackButton":
				dialog.BackPage(button);
				break;
			default:
				TravelerController controller = EL_Singleton<TravelerController>.GetInstance();
				List<int> unlocked = controller.GetUnlockedColor();
				foreach (TravelerController.ColorData data in controller.GetColorList())
				{
					if (data.id == button.ButtonNo && (data.id == 0 || unlocked.Contains(data.id)))
					{
						m_Color = data.color;
						dialog.SetColor(m_Color);
					}
				}
				break;
		}
	}
}
