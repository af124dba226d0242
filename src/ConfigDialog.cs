/*
 * A settings dialog that loads its toggles from saved preferences each time it opens, writes a
 * toggle back to preferences when the user flips it, and switches between a top page and stopper
 * or security sub-pages. ButtonReleased dispatches on the pressed button's GameObject name. A
 * flipped toggle is persisted through SaveButtonState, while stopper and password changes also go
 * through server requests whose callbacks show a result message or roll the toggle back.
 * m_PageType tells the back button whether to return to the top page or close the dialog.
 * m_SecurityError marks an unconfirmed security toggle that Back or Close reverts. A timer ticked
 * every frame limits how often an immediate save can be started.
 */
using System.Collections;
using UnityEngine;

public class ConfigDialog : DialogBase
{
	public OnOffButton m_SEButton;

	public OnOffButton m_BGMButton;

	public OnOffButton m_PushButton;

	public OnOffButton m_StopperButton;

	public OnOffButton m_SecurityButton;

	public OnOffButton m_SNSButton;

	public OnOffButton m_ChatBtn;

	public OnOffButton m_SEButtonUS;

	public OnOffButton m_BGMButtonUS;

	public OnOffButton m_PushButtonUS;

	public GameObject m_BackButton;

	public GameObject m_TopGroup;

	public GameObject m_TopGroupUS;

	public GameObject m_StopperOnMessage;

	public GameObject m_StopperOffMessage;

	public GameObject m_SecurityGroup;

	public GameObject m_DetailText;

	public GameObject m_InputPasswordGroup;

	public GameObject m_SetPasswordGroup;

	public GameObject m_InputErrorText;

	public GameObject m_SetErrorText;

	public GameObject m_SecurityOnMessage;

	public GameObject m_SecurityOffMessage;

	public GameObject m_PresentBoxButton;

	public GameObject m_PresentBoxButtonUS;

	public Keyboard m_NewPassword;

	public Keyboard m_ConfirmPassword;

	public Keyboard m_InputPassword;

	/// <summary>
	/// Set to TOP by ResetUI, to STOPPER after a successful stopper request, and to SECURITY when
	/// the password page opens; BackButtonLogic reads it to decide where Back goes.
	/// </summary>
	private ConfigDialog.PageType m_PageType;

	/// <summary>
	/// Holds the keyboard opened for a password field; each open callback sets it back to null
	/// whatever the result.
	/// </summary>
	private Keyboard m_CurrentKeyboard;

	/// <summary>
	/// True from the moment the security toggle is pressed until a password request succeeds. While
	/// it is true, Back or Close flips the toggle back and writes that value to preferences, so an
	/// unconfirmed change does not stick.
	/// </summary>
	private bool m_SecurityError;

	public GameObject m_SerialButton;

	public GameObject m_AchievementButton;

	public GameObject m_AdvancedButton;

	public GameObject m_AdvancedButtonUS;

	public GameObject m_ParentSprite;

	public GameObject m_TitleSprite;

	public TextMesh m_PlayUIDText;

	public GameObject m_ImmediateSaveBtn;

	/// <summary>
	/// Enabled when an immediate save starts; while IsEnalbe reports true, further saves are
	/// refused with an error dialog.
	/// </summary>
	private CommonFunction.Timer m_immediateSaveTimer = new CommonFunction.Timer(60f);

	/// <summary>
	/// Checks for missing scene references. If m_ImmediateSaveBtn is missing, the chat button check
	/// is skipped, so at most one error is logged.
	/// </summary>
	private void Start()
	{
		base.Start();
		if (m_ImmediateSaveBtn == null)
		{
			Debug.LogError("m_ImmediateSaveBtn is null.");
		}
		else
		{
			if (!(m_ChatBtn == null))
			{
				return;
			}
			Debug.LogError("m_ChatBtn is null.");
		}
	}

	/// <summary>
	/// Ticking here every frame is what lets the immediate-save timer run down while the dialog is
	/// active.
	/// </summary>
	private void Update()
	{
		base.Update();
		TickImmediateSaveTimer();
	}

	/// <summary>
	/// ResetUI runs first so every opening starts on the top page with preference values. The
	/// advanced status arrives asynchronously and may reveal the advanced buttons after the dialog
	/// is already showing.
	/// </summary>
	protected override void StartOpen()
	{
		ResetUI();
		WebRequest.sInstance.GetAdvancedStatus(delegate(AdvancedModel advancedModel)
		{
			AdvancedButtonCheck(advancedModel);
		}, true);
		if (Property.LanguageIndex != 0)
		{
			if (m_ParentSprite != null)
			{
				m_ParentSprite.SetActive(value: false);
			}
			if (m_TitleSprite != null)
			{
				m_TitleSprite.SetActive(value: false);
			}
		}
		SetSNSButton();
	}

	protected override void Open()
	{
	}

	protected override void FinishOpen()
	{
	}

	protected override void Opened()
	{
		CheckTouch();
	}

	protected override void StartClose()
	{
	}

	protected override void Close()
	{
	}

	/// <summary>
	/// Deactivating is enough because the next StartOpen rebuilds the whole UI state through
	/// ResetUI.
	/// </summary>
	protected override void FinishClose()
	{
		base.gameObject.SetActive(value: false);
	}

	public void ButtonPressed(ButtonManager iButton)
	{
	}

	/// <summary>
	/// Matching is on the GameObject name, so renaming a button in the scene silently disconnects
	/// it; names with no case do nothing.
	/// </summary>
	public override void ButtonReleased(ButtonManager iButton)
	{
		switch (iButton.name)
		{
		case "BackButton":
			BackButtonLogic();
			break;
		// Closing from the security page without a confirmed password undoes the toggle, just as
		// Back does.
		case "CloseButton":
			if (m_SecurityError)
			{
				m_SecurityButton.toggle();
				PrefsAccessor.SetUseSecurity(m_SecurityButton.m_IsOn);
			}
			UIController.CloseDialog(base.name);
			break;
		// Both the top-page and US toggle are flipped so they stay in sync, but only the first is
		// passed to SaveButtonState; ResetUI later reloads both from preferences.
		case "SEButton":
			Native.TrackPageView("/Config/SE");
			m_SEButton.toggle();
			m_SEButtonUS.toggle();
			SaveButtonState(m_SEButton);
			break;
		case "BGMButton":
			Native.TrackPageView("/Config/BGM");
			m_BGMButton.toggle();
			m_BGMButtonUS.toggle();
			SaveButtonState(m_BGMButton);
			break;
		case "PushButton":
			Native.TrackPageView("/Config/Notification");
			m_PushButton.toggle();
			m_PushButtonUS.toggle();
			SaveButtonState(m_PushButton);
			break;
		// The new state is written to preferences before the server call; SaveStopperStatus rolls
		// it back if the server returns an error code.
		case "StopperButton":
			m_StopperButton.toggle();
			SaveButtonState(m_StopperButton);
			SaveStopperStatus();
			break;
		case "SNSButton":
			m_SNSButton.toggle();
			SaveButtonState(m_SNSButton);
			UIController.sInstance.UpdateActiveShareIcon();
			if (UIPositionSetter.sInstance != null)
			{
				UIPositionSetter.sInstance.UpdatePosition();
			}
			break;
		case "ChatButton":
			m_ChatBtn.toggle();
			SaveButtonState(m_ChatBtn);
			break;
		// Preferences are not written here; SaveSecurityStatus persists the toggle only after the
		// server accepts the password. Example: security off, tap → m_IsOn becomes true and the
		// set-password page (new and confirm fields) opens. If security was on, the tap turns it
		// off and the current-password page opens instead. InputAreaReset clears all three fields
		// either way.
		case "SecurityButton":
			Native.TrackPageView("/Config/Security");
			m_SecurityButton.toggle();
			m_SecurityError = true;
			if (m_SecurityButton.m_IsOn)
			{
				m_TopGroup.SetActive(value: false);
				m_TopGroupUS.SetActive(value: false);
				m_BackButton.SetActive(value: true);
				m_SecurityGroup.SetActive(value: true);
				m_SecurityOnMessage.SetActive(value: false);
				m_SecurityOffMessage.SetActive(value: false);
				m_DetailText.SetActive(value: true);
				m_InputPasswordGroup.SetActive(value: false);
				m_SetPasswordGroup.SetActive(value: true);
				m_SetErrorText.SetActive(value: false);
				m_PageType = ConfigDialog.PageType.SECURITY;
			}
			else
			{
				m_TopGroup.SetActive(value: false);
				m_TopGroupUS.SetActive(value: false);
				m_BackButton.SetActive(value: true);
				m_SecurityGroup.SetActive(value: true);
				m_SecurityOnMessage.SetActive(value: false);
				m_SecurityOffMessage.SetActive(value: false);
				m_DetailText.SetActive(value: false);
				m_SetPasswordGroup.SetActive(value: false);
				m_InputPasswordGroup.SetActive(value: true);
				m_InputErrorText.SetActive(value: false);
				m_PageType = ConfigDialog.PageType.SECURITY;
			}
			InputAreaReset();
			break;
		case "NewPassword":
			m_CurrentKeyboard = m_NewPassword.GetComponent<Keyboard>();
			m_CurrentKeyboard.Open(delegate(Keyboard.RESULT result, string text)
			{
				m_CurrentKeyboard = null;
			});
			break;
		case "ConfirmPassword":
			m_CurrentKeyboard = m_ConfirmPassword.GetComponent<Keyboard>();
			m_CurrentKeyboard.Open(delegate(Keyboard.RESULT result, string text)
			{
				m_CurrentKeyboard = null;
			});
			break;
		case "InputPassword":
			m_CurrentKeyboard = m_InputPassword.GetComponent<Keyboard>();
			m_CurrentKeyboard.Open(delegate(Keyboard.RESULT result, string text)
			{
				m_CurrentKeyboard = null;
			});
			break;
		// Both buttons share one handler; SaveSecurityStatus chooses the endpoint from the
		// toggle's current state.
		case "OKButton":
			SaveSecurityStatus();
			break;
		case "SetPasswordButton":
			SaveSecurityStatus();
			break;
		case "UseButton":
			Native.TrackPageView("/Config/terms");
			UIController.OpenWebView("/help/terms");
			break;
		case "RubyButton":
			Native.TrackPageView("/Config/termsgold");
			UIController.OpenWebView("/help/termsgold");
			break;
		case "PrivacyButton":
			Native.TrackPageView("/Config/privacy");
			Native.OpenURL(Drarivan.SingletonBehaviour<Drarivan.Networking.Credentials>.Instance.scheme + "://" + Drarivan.SingletonBehaviour<Drarivan.Networking.Credentials>.Instance.webHost + "/help/privacy");
			break;
		case "TokuteiButton":
			Native.TrackPageView("/Config/commercialtransactions");
			UIController.OpenWebView("/help/commercialtransactions");
			break;
		case "ShikinButton":
			Native.TrackPageView("/Config/paymenthelp");
			UIController.OpenWebView("/help/paymenthelp");
			break;
		case "HelpButton":
			Native.TrackPageView("/Config/inquiry");
			UIController.OpenWebView("/help/inquiry");
			break;
		case "LicenseButton":
			Native.TrackPageView("/Config/license");
			UIController.OpenWebView("/help/license");
			break;
		case "ItemizeButton":
			Native.TrackPageView("/Config/havingruby");
			UIController.OpenWebView("/help/havingruby");
			break;
		case "PresentBoxButton":
			Native.TrackPageView("/Config/PresentBoxButton");
			// The present box opens only after its list has been fetched; a failed fetch shows the
			// network error dialog instead.
			WebRequest.sInstance.GetPresentList(delegate(PresentListModel result)
			{
				UIController.OpenDialog("DialogPresentBox");
			}, delegate
			{
				UIController.OpenNetworkErrorDialog();
			});
			break;
		case "SerialButton":
			Native.TrackPageView("/Config/SerialButton");
			UIController.OpenDialog("DialogSerialInput");
			break;
		case "AdvancedButton":
			UIController.OpenDialog("DialogAdvanced");
			break;
		// Waits 1 when auto-login is not enabled and 0 otherwise before asking the game service to
		// show achievements.
		case "AchievementButton":
			if (!Singleton<GameService>.I.IsAutoLoginEnable())
			{
				StartCoroutine(_ShowAchievements(1f));
			}
			else
			{
				StartCoroutine(_ShowAchievements(0f));
			}
			break;
		case "UseButton 1":
			Native.TrackPageView("/Config/commercialtransactions");
			UIController.OpenWebView("/help/commercialtransactions");
			break;
		case "UseButton 2":
			Native.TrackPageView("/Config/terms");
			UIController.OpenWebView("/help/terms");
			break;
		case "UseButton 3":
			Native.TrackPageView("/Config/privacy");
			Native.OpenURL("https://support.example/service");
			break;
		case "UseButton 4":
			Native.TrackPageView("/Config/havingruby");
			UIController.OpenWebView("/help/havingruby");
			break;
		case "ImmediateSaveBtn":
			PressImmediateSaveBtn();
			break;
		}
	}

	private IEnumerator _ShowAchievements(float waitTimeSec)
	{
		yield return new WaitForSeconds(waitTimeSec);
		Singleton<GameService>.I.ShowAchievements();
	}

	/// <summary>
	/// Called after the toggle has already flipped, so m_IsOn is the requested state: off calls the
	/// reset endpoint, on calls the set endpoint. On success the matching message page replaces the
	/// top group and m_PageType becomes STOPPER. On an error code the toggle flips back and the
	/// preference is rewritten, undoing the save done in ButtonReleased. A network failure only
	/// shows the error dialog and leaves the toggle and preference as changed.
	/// </summary>
	private void SaveStopperStatus()
	{
		if (!m_StopperButton.m_IsOn)
		{
			Singleton<HTTPRequest2>.I.RequestAPI<UserSettingResModel>("/usersetting/resetstopper", delegate(UserSettingResModel result)
			{
				if (result.GetErrorCode() == ErrorCode.NONE)
				{
					m_TopGroup.SetActive(value: false);
					m_TopGroupUS.SetActive(value: false);
					m_BackButton.SetActive(value: true);
					m_StopperOffMessage.SetActive(value: true);
					m_PageType = ConfigDialog.PageType.STOPPER;
				}
				else
				{
					m_StopperButton.toggle();
					PrefsAccessor.SetUseStopper(m_StopperButton.m_IsOn);
				}
			}, delegate
			{
				UIController.OpenNetworkErrorDialog();
			}, null, true);
		}
		else
		{
			Singleton<HTTPRequest2>.I.RequestAPI<UserSettingResModel>("/usersetting/setstopper", delegate(UserSettingResModel result)
			{
				if (result.GetErrorCode() == ErrorCode.NONE)
				{
					m_TopGroup.SetActive(value: false);
					m_TopGroupUS.SetActive(value: false);
					m_BackButton.SetActive(value: true);
					m_StopperOnMessage.SetActive(value: true);
					m_PageType = ConfigDialog.PageType.STOPPER;
				}
				else
				{
					m_StopperButton.toggle();
					PrefsAccessor.SetUseStopper(m_StopperButton.m_IsOn);
				}
			}, delegate
			{
				UIController.OpenNetworkErrorDialog();
			}, null, true);
		}
	}

	/// <summary>
	/// Off sends the current password to resetpassword, on sends the new and confirm fields to
	/// setpassword. On an error code m_SecurityError stays true and a message is shown, and the
	/// page stays open for another try. On success the flag clears, the input group hides, the
	/// matching message shows, and only then is the toggle written to preferences.
	/// </summary>
	private void SaveSecurityStatus()
	{
		if (!m_SecurityButton.m_IsOn)
		{
			Singleton<HTTPRequest2>.I.RequestAPI<UserSettingResModel>("/usersetting/resetpassword", HTTP.MakePostParams2("nowpassword", m_InputPassword.GetText()), delegate(UserSettingResModel result)
			{
				if (result.GetErrorCode() != 0)
				{
					m_SecurityError = true;
					StartCoroutine(UIController.OpenOkDialog(string.Empty, GameString.GetString("OPTION_SAFETY_PASSERROR", isSystem: false, isPopup: true)));
				}
				else
				{
					m_SecurityError = false;
					m_InputPasswordGroup.SetActive(value: false);
					m_SecurityOnMessage.SetActive(value: false);
					m_SecurityOffMessage.SetActive(value: true);
					SaveButtonState(m_SecurityButton);
				}
			}, delegate
			{
				UIController.OpenNetworkErrorDialog();
			}, null, true);
			return;
		}
		Singleton<HTTPRequest2>.I.RequestAPI<UserSettingResModel>("/usersetting/setpassword", HTTP.MakePostParams2("newpassword", m_NewPassword.GetText(), "confirmpassword", m_ConfirmPassword.GetText()), delegate(UserSettingResModel result)
		{
			if (result.GetErrorCode() != 0)
			{
				m_SecurityError = true;
				StartCoroutine(UIController.OpenOkDialog(string.Empty, GameString.GetString("OPTION_SAFETY_PASSERROR", isSystem: false, isPopup: true)));
			}
			else
			{
				m_SecurityError = false;
				m_SetPasswordGroup.SetActive(value: false);
				m_SecurityOnMessage.SetActive(value: true);
				m_SecurityOffMessage.SetActive(value: false);
				SaveButtonState(m_SecurityButton);
			}
		}, delegate
		{
			UIController.OpenNetworkErrorDialog();
		}, null, true);
	}

	/// <summary>
	/// Restores the top page. The JP/TW check selects exactly one of the two top groups, and every
	/// toggle is reloaded from preferences. The present box is shown only when a UIController
	/// instance exists, and the achievement button is hidden in both branches.
	/// </summary>
	private void ResetUI()
	{
		m_PageType = ConfigDialog.PageType.TOP;
		m_SecurityError = false;
		m_PlayUIDText.text = PlayerController.GetUserId().ToString();
		m_BackButton.SetActive(value: false);
		m_StopperOnMessage.SetActive(value: false);
		m_StopperOffMessage.SetActive(value: false);
		m_SecurityGroup.SetActive(value: false);
		m_TopGroup.SetActive(Property.IsJP() || Property.IsTW());
		m_TopGroupUS.SetActive(!Property.IsJP() && !Property.IsTW());
		SetOnOffButtonBySaveData(m_SEButton);
		SetOnOffButtonBySaveData(m_BGMButton);
		SetOnOffButtonBySaveData(m_PushButton);
		SetOnOffButtonBySaveData(m_SEButtonUS);
		SetOnOffButtonBySaveData(m_BGMButtonUS);
		SetOnOffButtonBySaveData(m_PushButtonUS);
		SetOnOffButtonBySaveData(m_StopperButton);
		SetOnOffButtonBySaveData(m_SecurityButton);
		SetOnOffButtonBySaveData(m_SNSButton);
		SetOnOffButtonBySaveData(m_ChatBtn);
		if (UIController.sInstance != null)
		{
			m_PresentBoxButton.SetActive(value: true);
			m_PresentBoxButtonUS.SetActive(value: true);
			m_AchievementButton.SetActive(value: false);
		}
		else
		{
			m_PresentBoxButton.SetActive(value: false);
			m_PresentBoxButtonUS.SetActive(value: false);
			m_AchievementButton.SetActive(value: false);
		}
		// The serial button needs SERIAL_INPUT and must not have SERIAL_INPUT_HIDE.
		if (FunctionController.I.HasPrefsAccessorFunction(FunctionType.SERIAL_INPUT) && !FunctionController.I.HasPrefsAccessorFunction(FunctionType.SERIAL_INPUT_HIDE))
		{
			m_SerialButton.SetActive(value: true);
		}
		else
		{
			m_SerialButton.SetActive(value: false);
		}
		if (GameController.IsInGameScene())
		{
			m_ImmediateSaveBtn.SetActive(value: true);
		}
		else
		{
			m_ImmediateSaveBtn.SetActive(value: false);
		}
		// Chat needs the YOUME_CHAT function and a level of at least 11: level 10 hides the
		// button, level 11 shows it.
		if (FunctionController.I.HasPrefsAccessorFunction(FunctionType.YOUME_CHAT) && PlayerController.GetLevel() >= 11)
		{
			m_ChatBtn.gameObject.SetActive(value: true);
		}
		else
		{
			m_ChatBtn.gameObject.SetActive(value: false);
		}
	}

	private void InputAreaReset()
	{
		m_NewPassword.Clear();
		m_ConfirmPassword.Clear();
		m_InputPassword.Clear();
	}

	/// <summary>
	/// A button type with no case returns early and leaves the button untouched.
	/// </summary>
	private void SetOnOffButtonBySaveData(OnOffButton button)
	{
		bool isOn = false;
		switch (button.m_ButtonType)
		{
		case OnOffButton.ButtonType.SE:
			isOn = PrefsAccessor.GetUseSE();
			break;
		case OnOffButton.ButtonType.BGM:
			isOn = PrefsAccessor.GetUseBGM();
			break;
		case OnOffButton.ButtonType.PUSH:
			isOn = PrefsAccessor.GetUsePush();
			break;
		case OnOffButton.ButtonType.SECURITY:
			isOn = PrefsAccessor.GetUseSecurity();
			break;
		case OnOffButton.ButtonType.STOPPER:
			isOn = PrefsAccessor.GetUseStopper();
			break;
		case OnOffButton.ButtonType.SNS:
			isOn = PrefsAccessor.GetUseSNS();
			break;
		case OnOffButton.ButtonType.JALRIZO_CHAT:
			isOn = PrefsAccessor.GetUseJalrizoChat();
			break;
		default:
			return;
		}
		SetOnOffButton(button, isOn);
	}

	private void SetOnOffButton(OnOffButton button, bool isOn)
	{
		if (isOn)
		{
			button.On();
		}
		else
		{
			button.Off();
		}
	}

	/// <summary>
	/// Besides the preference, BGM reapplies the sound configuration, push re-registers remote
	/// notifications, and chat switches the chat controller and its UI. Other listed types only
	/// store the value, and unlisted types are ignored.
	/// </summary>
	private void SaveButtonState(OnOffButton button)
	{
		switch (button.m_ButtonType)
		{
		case OnOffButton.ButtonType.SE:
			PrefsAccessor.SetUseSE(button.m_IsOn);
			break;
		case OnOffButton.ButtonType.BGM:
			PrefsAccessor.SetUseBGM(button.m_IsOn);
			EL_Singleton<SoundManager>.GetInstance().BGM_Config_Controll();
			break;
		case OnOffButton.ButtonType.PUSH:
			PrefsAccessor.SetUsePush(button.m_IsOn);
			PlayerController.SetRemoteNotification();
			break;
		case OnOffButton.ButtonType.SECURITY:
			PrefsAccessor.SetUseSecurity(button.m_IsOn);
			break;
		case OnOffButton.ButtonType.STOPPER:
			PrefsAccessor.SetUseStopper(button.m_IsOn);
			break;
		case OnOffButton.ButtonType.SNS:
			PrefsAccessor.SetUseSNS(button.m_IsOn);
			break;
		case OnOffButton.ButtonType.JALRIZO_CHAT:
			PrefsAccessor.SetUseJalrizoChat(button.m_IsOn);
			YoumeIMController.I.IsEnalbe = button.m_IsOn;
			YoumeIMController.I.SwitchChatUI();
			break;
		}
	}

	/// <summary>
	/// STOPPER and SECURITY return to the top page, with SECURITY first reverting an unconfirmed
	/// toggle. TOP closes the dialog. Any other page does nothing.
	/// </summary>
	private void BackButtonLogic()
	{
		if (m_PageType == ConfigDialog.PageType.STOPPER)
		{
			m_StopperOnMessage.SetActive(value: false);
			m_StopperOffMessage.SetActive(value: false);
			m_BackButton.SetActive(value: false);
			m_TopGroup.SetActive(Property.IsJP() || Property.IsTW());
			m_TopGroupUS.SetActive(!Property.IsJP() && !Property.IsTW());
		}
		else if (m_PageType == ConfigDialog.PageType.SECURITY)
		{
			if (m_SecurityError)
			{
				m_SecurityButton.toggle();
				PrefsAccessor.SetUseSecurity(m_SecurityButton.m_IsOn);
			}
			m_SecurityError = false;
			m_SecurityGroup.SetActive(value: false);
			m_BackButton.SetActive(value: false);
			m_TopGroup.SetActive(Property.IsJP() || Property.IsTW());
			m_TopGroupUS.SetActive(!Property.IsJP() && !Property.IsTW());
		}
		else if (m_PageType == ConfigDialog.PageType.TOP)
		{
			UIController.CloseDialog(base.name);
		}
	}

	public void SerialButtonOn()
	{
		m_SerialButton.SetActive(value: true);
	}

	/// <summary>
	/// Shows the advanced buttons when isNotOpen is false, and records the advanced flag when a
	/// guest user is present. Neither branch hides or clears anything.
	/// </summary>
	public void AdvancedButtonCheck(AdvancedModel advancedModel)
	{
		if (!advancedModel.isNotOpen)
		{
			AdvancedButtonOn();
		}
		if (advancedModel.guestUser != null)
		{
			PrefsAccessor.SetAdvanced(isAdvanced: true);
		}
	}

	public void AdvancedButtonOn()
	{
		m_AdvancedButton.SetActive(value: true);
		m_AdvancedButtonUS.SetActive(value: true);
	}

	/// <summary>
	/// This dialog reports money display as disabled.
	/// </summary>
	public override bool IsMoneyEnable()
	{
		return false;
	}

	/// <summary>
	/// If the preferences grant the SNS function but it is not yet unlocked, it is unlocked first,
	/// so the visibility test below can pass in the same call. The button shows only when a player
	/// exists, the level reaches TWEET_UNLOCK_LEVEL, the function is unlocked and the native check
	/// passes. With no FunctionController the button is left as it was.
	/// </summary>
	private void SetSNSButton()
	{
		if (FunctionController.I != null)
		{
			if (!FunctionController.I.IsFunctionUnlocked(FunctionType.SNS_TWITTER) && FunctionController.I.HasPrefsAccessorFunction(FunctionType.SNS_TWITTER))
			{
				FunctionController.I.AddUnlockedFunction(FunctionType.SNS_TWITTER);
			}
			m_SNSButton.gameObject.SetActive(PlayerController.sInstance != null && PlayerController.GetLevel() >= ScreenShotAction.TWEET_UNLOCK_LEVEL && FunctionController.I.IsFunctionUnlocked(FunctionType.SNS_TWITTER) && Native.CheckTwitterEnable());
		}
	}

	private void TickImmediateSaveTimer()
	{
		m_immediateSaveTimer.TimerFinish();
	}

	/// <summary>
	/// The checks run in order: friend island, then scene, then timer. The timer is enabled before
	/// the save starts, so a second press blocks until the timer is no longer enabled.
	/// </summary>
	private void PressImmediateSaveBtn()
	{
		if (FriendIslandController.In())
		{
			Debug.Log("ImmediateSaveBtn: skip by friend island");
		}
		else if (!GameController.IsInGameScene())
		{
			Debug.Log("ImmediateSaveBtn: skip by scene");
		}
		else if (m_immediateSaveTimer.IsEnalbe)
		{
			Debug.Log("ImmediateSaveBtn: skip by timer");
			string @string = GameString.GetString("ImmediateSave_BlockTimer");
			UIController.OpenErrorDialog(@string);
		}
		else
		{
			m_immediateSaveTimer.Enable();
			SaveDataManager.ImmediateBackupSave();
		}
	}

	/// <summary>
	/// Page state consumed by BackButtonLogic.
	/// </summary>
	public enum PageType
	{
		TOP,
		STOPPER,
		SECURITY,
		NONE
	}
}
