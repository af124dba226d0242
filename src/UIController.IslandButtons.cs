using System.Collections;
using UnityEngine;

/// <summary>
/// The island screen's other buttons (ButtonReleased hands them here): settings and the ruby icon go
/// through the parental gate (the ruby icon first asks the server for the player's age: no birthday yet
/// opens the birthday entry, a limited age not yet unlocked the hard gate), and the share icon shows a
/// capture of the screen; the name plate of a tapped cat renames it.
/// </summary>
public partial class UIController
{
	public GameObject m_ConfigButton;
	/// <summary>The name plate's button for the cat's name (shown with NamePlateActiveOn's flag 0x01).</summary>
	public GameObject m_NamePlateNameButton;
	private Character m_NamePlateChara;

	private void _IslandButtonReleased(GameObject button)
	{
		if (button == m_ConfigButton)
		{
			OpenChargeProtection("DialogConfig");
		}
		else if (m_RubyIcon != null && button == m_RubyIcon.gameObject)
		{
			WebRequest.sInstance.GetUserAge(_OpenRubyStore, () => OpenNetworkErrorDialog());
		}
		else if (button == m_ShareIcon)
		{
			StartCoroutine(_OpenScreenShot());
		}
		else if (button == m_NamePlateNameButton && m_NamePlateChara != null)
		{
			UpdateDrarivanNameDialog dialog = _PrepareDialog<UpdateDrarivanNameDialog>("DialogUpdateDrarivanName");
			if (dialog != null)
			{
				dialog.SetUp(m_NamePlateChara, m_NamePlateChara.GetComponent<CharacterAccessoryManager>(), name => m_NamePlateText.SetText(name));
				_OpenDialog("DialogUpdateDrarivanName", false);
			}
		}
	}

	/// <summary>The parental gate, then the dialog named nextPanel (ChargeProtectionDialog's cases).</summary>
	public static void OpenChargeProtection(string nextPanel)
	{
		ChargeProtectionDialog dialog = _PrepareDialog<ChargeProtectionDialog>("DialogChargeProtection");
		if (dialog == null)
		{
			return;
		}
		dialog.m_NextPanel = _GetDialog(nextPanel).GetComponent<DialogBase>();
		_OpenDialog("DialogChargeProtection", false);
	}

	private void _OpenRubyStore(UserAgeMyModel age)
	{
		if (string.IsNullOrEmpty(age.birthday))
		{
			OpenDialog("DialogBirth");
		}
		else if (age.chargeLimit > 0 && !age.isUnlocked)
		{
			HardProtectionDialog dialog = _PrepareDialog<HardProtectionDialog>("DialogHardProtection");
			dialog.SetChargeLimit(age.chargeLimit);
			dialog.m_NextPanel = _GetDialog("DialogAddRuby").GetComponent<DialogBase>();
			dialog.RegisterOnSuccess(() => GetDialog<AddRubyDialog>("DialogAddRuby").SetItemList());
			_OpenDialog("DialogHardProtection", false);
		}
		else
		{
			OpenChargeProtection("DialogAddRuby");
		}
	}

	private IEnumerator _OpenScreenShot()
	{
		yield return new WaitForEndOfFrame();
		Texture2D capture = new Texture2D(Screen.width, Screen.height);
		capture.ReadPixels(new Rect(0f, 0f, Screen.width, Screen.height), 0, 0);
		capture.Apply();
		ScreenShotDialog dialog = _PrepareDialog<ScreenShotDialog>("DialogScreenShot");
		if (dialog != null)
		{
			dialog.SetUp(capture);
			_OpenDialog("DialogScreenShot", false);
			IsLockDialog = true;
		}
	}
}
