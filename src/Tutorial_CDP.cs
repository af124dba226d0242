using UnityEngine;

/// <summary>
/// The first look at the merchant's custom decoration dialog: the tutorial waits for the dialog to
/// open (ShopAkindoCDPDialog) and then ends.
/// </summary>
public class Tutorial_CDP : TutorialBase2<Tutorial_CDP>
{
	public enum StateList
	{
		WAIT_SHOW_AKINDO_CDP_DIALOG,
	}

	static bool HasShownAkindoCDPDialog = false;

	public void WAIT_SHOW_AKINDO_CDP_DIALOG()
	{
	}

	protected override void Update()
	{
		base.Update();
		if (Progress == (int)StateList.WAIT_SHOW_AKINDO_CDP_DIALOG && HasShownAkindoCDPDialog)
		{
			NextTutorial(0.0f);
		}
	}

	public static void OnShowAkindoCDPDialog()
	{
		HasShownAkindoCDPDialog = true;
	}
}
