using UnityEngine;

/// <summary>
/// The page of the player's traveler menu where the trip's length is chosen: the button whose ButtonNo
/// is i sends the traveler for m_Times[i] seconds (MyTravelerDialog.Departure).
/// </summary>
public class TravelerDialogSetTime : TravelerDialogBase
{
	[SerializeField]
	private int[] m_Times = new int[] { 3600, 10800, 28800 };

	public override void ButtonReleased(ButtonManager button)
	{
		MyTravelerDialog dialog = GetParentDialog<MyTravelerDialog>();
		if (button.name == "BackButton")
		{
			dialog.BackPage(button);
		}
		else if (button.ButtonNo >= 0 && button.ButtonNo < m_Times.Length)
		{
			dialog.Departure(m_Times[button.ButtonNo]);
		}
	}
}
