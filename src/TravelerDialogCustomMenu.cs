/// <summary>
/// The page of the player's traveler menu that leads to its clothes (AccessoryButton) or its colour
/// (ColorButton).
/// </summary>
public class TravelerDialogCustomMenu : TravelerDialogBase
{
	public override void ButtonReleased(ButtonManager button)
	{
		MyTravelerDialog dialog = GetParentDialog<MyTravelerDialog>();
		switch (button.name)
		{
			case "AccessoryButton":
				Close(() => dialog.ChangeState(MyTravelerDialog.State.SELECT_ACC));
				break;
			case "ColorButton":
				Close(() => dialog.ChangeState(MyTravelerDialog.State.SELECT_COL));
				break;
			case "BackButton":
				dialog.BackPage(button);
				break;
		}
	}
}
