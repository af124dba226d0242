using UnityEngine;

/// <summary>
/// The page of the traveler mail box that shows one letter (TravelerMailBoxDialog.OpenMailView): its
/// title and text. BackButton goes back to the list.
/// </summary>
public class TravelerDialogMailView : TravelerDialogBase
{
	[SerializeField]
	private TextMeshHelper m_Title;
	[SerializeField]
	private TextMeshHelper m_Body;

	public void SetData(TravelerMailModel mail)
	{
		Prepare();
		m_Title.SetText(mail.title);
		m_Body.SetText(mail.body);
	}

	public override void ButtonReleased(ButtonManager button)
	{
		if (button.name == "BackButton")
		{
			Close(() => GetParentDialog<TravelerMailBoxDialog>().ChangeState(TravelerMailBoxDialog.State.MENU));
		}
	}
}
