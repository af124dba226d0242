/// <summary>
/// The first page of the player's traveler menu (MyTravelerDialog): the traveler's likes, and the way to
/// the trip's time (TimeButton), to its clothes and colour (CustomButton), or back (BackButton).
/// </summary>
public class TravelerDialogMenu : TravelerDialogBase
{
	[UnityEngine.SerializeField]
	private TextMeshHelper m_LikeCountText;

	public void SetLikeCount(int count)
	{
		Prepare();
		m_LikeCountText.SetText(count.ToString());
	}

	public override void ButtonReleased(ButtonManager button)
	{
		MyTravelerDialog dialog = GetParentDialog<MyTravelerDialog>();
		switch (button.name)
		{
			case "TimeButton":
				Close(() => dialog.ChangeState(MyTravelerDialog.State.SELECT_TIME));
				break;
			case "CustomButton":
				Close(() => dialog.ChangeState(MyTravelerDialog.State.CUSTOM));
				break;
			case "BackButton":
				dialog.BackPage(button);
				break;
		}
	}
}
