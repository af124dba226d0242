/*
 * Drives an account dialog whose main panels are switched so that one is visible at a time. On
 * open it shows the encourage panel directly or asks the server for the account status, then shows
 * a registered panel or the first panel. Button presses arrive by name in ButtonReleased, which
 * hands every name to JalrizoButtonReleased before its own switch, and either opens a keyboard,
 * switches panels or runs a validation method. Validation copies keyboard text into the string
 * fields and reports the first failed rule in an OK dialog. Only when all rules pass does it send
 * the create, bind or password change request; create and bind then run SuccessdAction.
 */
using UnityEngine;

public class AdvancedDialog : DialogBase
{
    /// <summary>
    /// The keyboard that is open right now. Each input case sets it just before Open, and the
    /// keyboard callback sets it back to null whatever the result.
    /// </summary>
    private Keyboard m_CurrentKeyboard;
    public Keyboard m_MailInputButton;
    public Keyboard m_PassWordInputButton;
    public Keyboard m_RePassWordInputButton;
    public Keyboard m_QuestionAnswerInputButton;
    public GameObject m_First;
    public GameObject m_Encourage;
    public GameObject m_DrarivanEntry;
    public GameObject m_GoogleEntry;
    public GameObject m_DrarivanRegistered;
    public GameObject m_ChangePassword;
    /// <summary>
    /// These strings are filled from the keyboards by AdvancedCheck or from the server by
    /// SetAdvansdState. Later steps, such as the registered panel titles and the password change,
    /// read these fields and not the keyboards.
    /// </summary>
    public string m_Email;
    public string m_Password;
    public string m_ConfirmPassword;
    public string m_SecretQuestionType;
    public string m_SecretQuestionAnswer;
    public string m_UserType;
    /// <summary>
    /// The field is static, so it outlives any one dialog instance. When it is set, StartOpen shows
    /// the encourage panel without a server request. EncourageUISet clears it, so it applies to a
    /// single open.
    /// </summary>
    public static bool m_EncourageFlag;
    public TextMeshHelper m_QuestionText;
    public GameObject m_Questions;
    public exSpriteBorder m_QuestionButton;
    /// <summary>
    /// Holds the chosen secret question as a zero-based index, 0..3 from the Question1..Question4
    /// buttons. DrarivanEntryUISet sets it to -1 when no question is chosen yet.
    /// </summary>
    private int m_QuestionsNum;
    /// <summary>
    /// These are the border heights of the question button: index 0 (250) while the pull-down list
    /// is open, and index 1 (35) when it is closed.
    /// </summary>
    private float[] m_BorderVal = { 250, 35 };
    public Keyboard m_NewPassWordInputButton;
    public Keyboard m_OldPassWordInputButton;
    public Keyboard m_ChangePasswordRePassWordInputButton;
    public TextMeshHelper m_RegisteredMailAddressTitleTextText;
    public Keyboard m_UserNameInputButton;
    public Keyboard m_PhoneInputButton;
    public Keyboard m_BindAccountInputButton;
    public Keyboard m_BindPasswordInputButton;
    public GameObject m_JalriZoEntry;
    public GameObject m_JalriZoRegistered;
    public GameObject m_JalriZoBindMode;
    public GameObject m_JalriZoRegistMode;
    public GameObject CheckIcon;
    public exSpriteBorder AgreeButton;
    public BoxCollider AgreeButtonBoxCollider;
    public exSpriteBorder BindButton;
    public BoxCollider BindButtonBoxCollider;
    /// <summary>
    /// State of the agreement check box, toggled by the CheckBox button; it starts false.
    /// AgreeButtonSet enables the agree and bind colliders only while it is true.
    /// </summary>
    private bool m_CheckFlag;
    public string m_UserName;
    public string m_PhoneNumber;
    public string m_BindUserName;
    public string m_BindPassword;
    public TextMeshHelper m_RegisteredUserNameTitleTextText;

    /// <summary>
    /// Hides every main panel and the JalriZo panels first, so the panel chosen later is the only
    /// one shown. Until the asynchronous status reply arrives, no main panel is visible.
    /// </summary>
    protected override void StartOpen()
    {
        TextSet();
        m_First.SetActive(false);
        m_Encourage.SetActive(false);
        m_DrarivanEntry.SetActive(false);
        m_GoogleEntry.SetActive(false);
        m_DrarivanRegistered.SetActive(false);
        m_ChangePassword.SetActive(false);
        JalrizoHidePanel();
        if (m_EncourageFlag)
        {
            EncourageUISet();
        }
        else
        {
            // ScondStart runs when the status reply comes back, not during StartOpen.
            WebRequest.sInstance.GetAdvancedStatus((advancedModel) =>
            {
                ScondStart(advancedModel);
            }, true);
        }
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

    protected override void FinishClose()
    {
        // The object is deactivated once closing finishes; it is not destroyed, so its fields keep
        // their values.
        this.gameObject.SetActive(false);
    }

    public override void ButtonReleased(ButtonManager iButton)
    {
        Debug.Log("ButtonReleased: name=" + iButton.name);
        // Every button name is offered to the JalriZo handler first. A name that appears in both
        // switches would run both cases.
        JalrizoButtonReleased(iButton);

        // Dispatch matches GameObject names, so a button renamed in the scene no longer reaches
        // its case. Names with no case here do nothing.
        switch (iButton.name)
        {
            case "CloseButton":
                UIController.CloseDialog(this.name);
                break;
            case "DrarivanEntryButton":
                DrarivanEntryUISet();
                break;
            case "GoogleEntryButton":
                GoogleEntryUISet();
                break;
            case "MailInputButton":
                // Each input case only opens the keyboard. The entered text is read later through
                // GetText by the validation methods, not in this callback.
                m_CurrentKeyboard = m_MailInputButton.GetComponent<Keyboard>();
                {
                    m_CurrentKeyboard.Open((result, text) =>
                    {
                        if (result == Keyboard.RESULT.SUCCESS)
                        {
                        }
                        m_CurrentKeyboard = null;
                    });
                }
                break;
            case "PassWordInputButton":
                m_CurrentKeyboard = m_PassWordInputButton.GetComponent<Keyboard>();
                {
                    m_CurrentKeyboard.Open((result, text) =>
                    {
                        if (result == Keyboard.RESULT.SUCCESS)
                        {
                        }
                        m_CurrentKeyboard = null;
                    });
                }
                break;
            case "RePassWordInputButton":
                m_CurrentKeyboard = m_RePassWordInputButton.GetComponent<Keyboard>();
                {
                    m_CurrentKeyboard.Open((result, text) =>
                    {
                        if (result == Keyboard.RESULT.SUCCESS)
                        {
                        }
                        m_CurrentKeyboard = null;
                    });
                }
                break;
            case "QuestionButton":
                PulldownOn();
                break;
            case "QuestionAnswerInputButton":
                m_CurrentKeyboard = m_QuestionAnswerInputButton.GetComponent<Keyboard>();
                {
                    m_CurrentKeyboard.Open((result, text) =>
                    {
                        if (result == Keyboard.RESULT.SUCCESS)
                        {
                        }
                        m_CurrentKeyboard = null;
                    });
                }
                break;
            // The four question buttons store a zero-based index and overwrite the pull-down title
            // with the chosen question, then close the list.
            case "Question1":
                m_QuestionsNum = 0;
                m_QuestionText.SetTextByKeyString("ADVANCED_SECRET_Q1");
                PulldownOff();
                break;
            case "Question2":
                m_QuestionsNum = 1;
                m_QuestionText.SetTextByKeyString("ADVANCED_SECRET_Q2");
                PulldownOff();
                break;
            case "Question3":
                m_QuestionsNum = 2;
                m_QuestionText.SetTextByKeyString("ADVANCED_SECRET_Q3");
                PulldownOff();
                break;
            case "Question4":
                m_QuestionsNum = 3;
                m_QuestionText.SetTextByKeyString("ADVANCED_SECRET_Q4");
                PulldownOff();
                break;
            // EntryButton and ChangeSecretQuestionButton both run AdvancedCheck, so both lead to
            // the same validation and account creation.
            case "EntryButton":
                AdvancedCheck();
                break;
            case "ChangePasswordButton":
                ChangePassWordUISet();
                break;
            case "ChangeSecretQuestionButton":
                AdvancedCheck();
                break;
            case "OldPassWordInputButton":
                m_CurrentKeyboard = m_OldPassWordInputButton.GetComponent<Keyboard>();
                {
                    m_CurrentKeyboard.Open((result, text) =>
                    {
                        if (result == Keyboard.RESULT.SUCCESS)
                        {
                        }
                        m_CurrentKeyboard = null;
                    });
                }
                break;
            case "NewPassWordInputButton":
                m_CurrentKeyboard = m_NewPassWordInputButton.GetComponent<Keyboard>();
                {
                    m_CurrentKeyboard.Open((result, text) =>
                    {
                        if (result == Keyboard.RESULT.SUCCESS)
                        {
                        }
                        m_CurrentKeyboard = null;
                    });
                }
                break;
            case "ChangePasswordRePassWordInputButton":
                m_CurrentKeyboard = m_ChangePasswordRePassWordInputButton.GetComponent<Keyboard>();
                {
                    m_CurrentKeyboard.Open((result, text) =>
                    {
                        if (result == Keyboard.RESULT.SUCCESS)
                        {
                        }
                        m_CurrentKeyboard = null;
                    });
                }
                break;
            // Validates the old, new and repeated passwords, then sends the change request.
            case "RegistrerPassWordButton":
                CheckChangePassWord();
                break;
            case "EncourageEntryButton":
                FirstUISet();
                break;
        }
    }

    /// <summary>
    /// A non-null guestUser means the server returned an existing account. Its data fills the
    /// fields, a registered panel is chosen and the advanced preference is stored. Without a
    /// guestUser the first panel is shown.
    /// </summary>
    public void ScondStart(AdvancedModel result)
    {
        if (result.guestUser != null)
        {
            SetAdvansdState(result);
            PrefsAccessor.SetAdvanced(true);
        }
        else
        {
            FirstUISet();
        }
    }

    /// <summary>
    /// Each main panel setter activates one of the six main panels, deactivates the other five and
    /// then hides both JalriZo panels.
    /// </summary>
    public void FirstUISet()
    {
        m_First.SetActive(true);
        m_Encourage.SetActive(false);
        m_DrarivanEntry.SetActive(false);
        m_GoogleEntry.SetActive(false);
        m_DrarivanRegistered.SetActive(false);
        m_ChangePassword.SetActive(false);
        JalrizoHidePanel();
    }

    /// <summary>
    /// Clearing the static flag here sends the next open down the server status path.
    /// </summary>
    public void EncourageUISet()
    {
        m_First.SetActive(false);
        m_Encourage.SetActive(true);
        m_DrarivanEntry.SetActive(false);
        m_GoogleEntry.SetActive(false);
        m_DrarivanRegistered.SetActive(false);
        m_ChangePassword.SetActive(false);
        m_EncourageFlag = false;
        JalrizoHidePanel();
    }

    /// <summary>
    /// Empties every entry field and sets the question index to -1, so the entry panel opens blank
    /// with no question chosen.
    /// </summary>
    public void DrarivanEntryUISet()
    {
        m_First.SetActive(false);
        m_Encourage.SetActive(false);
        m_DrarivanEntry.SetActive(true);
        m_GoogleEntry.SetActive(false);
        m_DrarivanRegistered.SetActive(false);
        m_ChangePassword.SetActive(false);
        m_MailInputButton.Clear();
        m_PassWordInputButton.Clear();
        m_RePassWordInputButton.Clear();
        m_QuestionText.SetText(string.Empty);
        m_QuestionAnswerInputButton.Clear();
        m_QuestionsNum = -1;
        JalrizoHidePanel();
    }

    public void DrarivanRegisteredUISet()
    {
        // Shows the stored m_Email as the title, so m_Email must be filled first; SetAdvansdState
        // does this before calling here.
        m_RegisteredMailAddressTitleTextText.SetText(m_Email);
        m_First.SetActive(false);
        m_Encourage.SetActive(false);
        m_DrarivanEntry.SetActive(false);
        m_GoogleEntry.SetActive(false);
        m_DrarivanRegistered.SetActive(true);
        m_ChangePassword.SetActive(false);
        JalrizoHidePanel();
    }

    /// <summary>
    /// Clears the three password keyboards, so earlier input never carries over into a new change
    /// attempt.
    /// </summary>
    public void ChangePassWordUISet()
    {
        m_First.SetActive(false);
        m_Encourage.SetActive(false);
        m_DrarivanEntry.SetActive(false);
        m_GoogleEntry.SetActive(false);
        m_DrarivanRegistered.SetActive(false);
        m_ChangePassword.SetActive(true);
        m_NewPassWordInputButton.Clear();
        m_OldPassWordInputButton.Clear();
        m_ChangePasswordRePassWordInputButton.Clear();
        JalrizoHidePanel();
    }

    /// <summary>
    /// Activates the same m_ChangePassword panel as ChangePassWordUISet but leaves its fields as
    /// they were.
    /// </summary>
    public void ChangeSecretQuestionUISet()
    {
        m_First.SetActive(false);
        m_Encourage.SetActive(false);
        m_DrarivanEntry.SetActive(false);
        m_GoogleEntry.SetActive(false);
        m_DrarivanRegistered.SetActive(false);
        m_ChangePassword.SetActive(true);
        JalrizoHidePanel();
    }

    public void GoogleEntryUISet()
    {
        m_First.SetActive(false);
        m_Encourage.SetActive(false);
        m_DrarivanEntry.SetActive(false);
        m_GoogleEntry.SetActive(true);
        m_DrarivanRegistered.SetActive(false);
        m_ChangePassword.SetActive(false);
        JalrizoHidePanel();
    }

    public void TextSet()
    {
    }

    /// <summary>
    /// Opens the question list, sets its title text and stretches the button border to 250. The
    /// border gets its render camera from the current scene: the UI camera in the game scene,
    /// otherwise the camera on the object named TitleCamera.
    /// </summary>
    public void PulldownOn()
    {
        Debug.Log("pulldown");
        m_Questions.SetActive(true);
        m_QuestionText.SetTextByKeyString("ADVANCED_SECRET_TITLE_2", true);
        Camera camera = null;
        if (GameController.IsInGameScene())
        {
            camera = UIController.sInstance.m_UICamera;
        }
        else
        {
            // Outside the game scene an active object named TitleCamera with a Camera component
            // must exist, because it is looked up by name on every call.
            camera = GameObject.Find("TitleCamera").GetComponent<Camera>();
        }
        m_QuestionButton.renderCamera = camera;
        m_QuestionButton.height = m_BorderVal[0];
    }

    /// <summary>
    /// Collapses the border back to 35. The title text is left as it is, and the Question cases
    /// overwrite it.
    /// </summary>
    public void PulldownOff()
    {
        m_Questions.SetActive(false);
        m_QuestionButton.height = m_BorderVal[1];
    }

    /// <summary>
    /// Checks run in a fixed order and only the first failure is reported. User name comes first,
    /// then the e-mail (it must be non-empty and pass the at-mark check), then a non-empty
    /// password, a password length of 6..20, and finally password equals confirmation. Only when
    /// all pass is the JalriZo account created.
    /// </summary>
    public void AdvancedCheck()
    {
        // Reads the user name and phone fields before JalrizoCheckName uses them.
        JalrizoAdvancedCheck1();
        m_Email = m_MailInputButton.GetText();
        m_Password = m_PassWordInputButton.GetText();
        m_ConfirmPassword = m_RePassWordInputButton.GetText();
        // The index is sent as text, e.g. 2 from Question3 becomes "2", and -1 when no question
        // was picked.
        m_SecretQuestionType = m_QuestionsNum.ToString();
        m_SecretQuestionAnswer = m_QuestionAnswerInputButton.GetText();
        Debug.Log("email:" + m_Email);
        Debug.Log("secretQuestionType:" + m_SecretQuestionType);

        // A check method that returns true has already shown its own error dialog, so the caller
        // only has to return.
        if (JalrizoCheckName())
        {
            return;
        }
        if (string.IsNullOrEmpty(m_Email))
        {
            StartCoroutine(UIController.OpenOkDialog
            (
                string.Empty,
                GameString.GetString("ADVANCED_ERROR_MAIL")
            ));
        }
        else if (!GameController.isAtMarkCheck(m_Email))
        {
            // A non-empty address that fails GameController.isAtMarkCheck gets the same mail error
            // as an empty one.
            StartCoroutine(UIController.OpenOkDialog
            (
                string.Empty,
                GameString.GetString("ADVANCED_ERROR_MAIL")
            ));
        }
        else if (string.IsNullOrEmpty(m_Password))
        {
            StartCoroutine(UIController.OpenOkDialog
            (
                string.Empty,
                GameString.GetString("ADVANCED_ERROR_PASSWORD_0001")
            ));
        }
        else if (JalrizoCheckPassword())
        {
            // Reached when the password length is outside 6..20, e.g. 5 or 21 characters.
            // JalrizoCheckPassword has already shown the error.
            return;
        }
        else if (m_Password != m_ConfirmPassword)
        {
            // At this point the password is 6..20 long. It must also match its confirmation
            // exactly, which is a case-sensitive string comparison.
            StartCoroutine(UIController.OpenOkDialog
            (
                string.Empty,
                GameString.GetString("ADVANCED_ERROR_PASSWORD_COMPARE")
            ));
        }
        else
        {
            // Sends the user name, e-mail, both passwords, the phone number and the address from
            // Util.GetIP. SuccessdAction runs from the callback, not directly after this call.
            GameController.CreateJalriZoAccount("AAAIAA", m_UserName, m_Email, m_Password, m_ConfirmPassword, m_PhoneNumber, Util.GetIP(), () =>
            {
                SuccessdAction();
            });
        }
    }

    /// <summary>
    /// Shared success path for account creation and binding. It stores the advanced flag in prefs,
    /// starts the confirmation dialog coroutine, and then closes this dialog.
    /// </summary>
    public void SuccessdAction()
    {
        PrefsAccessor.SetAdvanced(true);
        StartCoroutine(UIController.OpenOkDialog
        (
            string.Empty,
            GameString.GetString("ADVANCED_OK")
        ));
        UIController.CloseDialog(this.name);
    }

    /// <summary>
    /// Copies the server account into the fields, then picks a panel from the user type. Type 3
    /// shows the Drarivan registered panel and 16 the JalriZo one. For 4 or any other value no panel
    /// is activated, and StartOpen has already hidden them all.
    /// </summary>
    public void SetAdvansdState(AdvancedModel result)
    {
        m_Email = result.account.email;
        m_Password = result.account.password;
        m_SecretQuestionType = result.account.secretQuestionType.ToString();
        m_SecretQuestionAnswer = result.account.secretQuestionAnswer;
        // userType is compared as its string form, so the branches below match "3", "4" or "16"
        // exactly.
        m_UserType = result.guestUser.userType.ToString();
        m_UserName = result.account.userName;
        Debug.Log("setstate");
        Debug.Log("email:" + m_Email);
        Debug.Log("secretQuestionType:" + m_SecretQuestionType);
        Debug.Log("userType:" + m_UserType);

        if (m_UserType == "3")
        {
            DrarivanRegisteredUISet();
        }
        else if (m_UserType == "4")
        {
        }
        else if (m_UserType == "16")
        {
            JalriZoRegisteredUISet();
        }
    }

    public void CheckChangePassWord()
    {
        // Checks run in order: old password present, old length at least 6, new password present,
        // new length at least 6, new equals repeat, and then the stored user name. Only the first
        // failure is shown. No upper length limit applies here.
        string eOldPassWord = m_OldPassWordInputButton.GetText();
        string eNewPassWord = m_NewPassWordInputButton.GetText();
        string CheckPassWord = m_ChangePasswordRePassWordInputButton.GetText();
        if (string.IsNullOrEmpty(eOldPassWord))
        {
            StartCoroutine(UIController.OpenOkDialog
            (
                string.Empty,
                GameString.GetString("ADVANCED_ERROR_PASSWORD_0001")
            ));
        }
        else if (eOldPassWord.Length < 6)
        {
            StartCoroutine(UIController.OpenOkDialog
            (
                string.Empty,
                GameString.GetString("ADVANCED_ERROR_PASSWORD")
            ));
        }
        else if (string.IsNullOrEmpty(eNewPassWord))
        {
            StartCoroutine(UIController.OpenOkDialog
            (
                string.Empty,
                GameString.GetString("ADVANCED_ERROR_PASSWORD_0001")
            ));
        }
        else if (eNewPassWord.Length < 6)
        {
            StartCoroutine(UIController.OpenOkDialog
            (
                string.Empty,
                GameString.GetString("ADVANCED_ERROR_PASSWORD")
            ));
        }
        else if (eNewPassWord != CheckPassWord)
        {
            StartCoroutine(UIController.OpenOkDialog
            (
                string.Empty,
                GameString.GetString("ADVANCED_ERROR_PASSWORD_COMPARE")
            ));
        }
        else if (JalrizoCheckName4ChangePw())
        {
            // No user name is stored; JalrizoCheckName4ChangePw has already shown the error.
            return;
        }
        else
        {
            // m_UserName is the one last set by SetAdvansdState or JalrizoAdvancedCheck1. No
            // success handling is attached to this call here.
            WebRequest.sInstance.ChangeJalriZoPassWord(m_UserName, eOldPassWord, eNewPassWord, CheckPassWord);
        }
    }

    public override bool IsMoneyEnable()
    {
        return false;
    }

    /// <summary>
    /// Hides only the JalriZo entry and registered panels; the bind/regist sub-mode objects keep
    /// whatever state they had.
    /// </summary>
    public void JalrizoHidePanel()
    {
        m_JalriZoEntry.SetActive(false);
        m_JalriZoRegistered.SetActive(false);
    }

    /// <summary>
    /// Gets every button name before ButtonReleased runs its own switch. Names with no case here
    /// pass through with no effect.
    /// </summary>
    public void JalrizoButtonReleased(ButtonManager iButton)
    {
        Debug.Log("JalrizoButtonReleased: name=" + iButton.name);

        switch (iButton.name)
        {
            case "JalriZoEntryButton":

                JalriZoEntryUISet();
                break;
            case "UserInputButton":
                m_CurrentKeyboard = m_UserNameInputButton.GetComponent<Keyboard>();
                {
                    m_CurrentKeyboard.Open((result, text) =>
                    {
                        if (result == Keyboard.RESULT.SUCCESS)
                        {
                        }
                        m_CurrentKeyboard = null;
                    });
                }
                break;
            case "PhoneInputButton":
                m_CurrentKeyboard = m_PhoneInputButton.GetComponent<Keyboard>();
                {
                    m_CurrentKeyboard.Open((result, text) =>
                    {
                        if (result == Keyboard.RESULT.SUCCESS)
                        {
                        }
                        m_CurrentKeyboard = null;
                    });
                }
                break;
            // Ticking the box shows the tick icon and enables the agree and bind colliders
            // together; unticking reverses all three.
            case "CheckBox":
                m_CheckFlag = !m_CheckFlag;
                CheckIcon.SetActive(m_CheckFlag);
                AgreeButtonSet();
                break;
            case "BindAccountInputButton":
                m_CurrentKeyboard = m_BindAccountInputButton.GetComponent<Keyboard>();
                {
                    m_CurrentKeyboard.Open((result, text) =>
                    {
                        if (result == Keyboard.RESULT.SUCCESS)
                        {
                        }
                        m_CurrentKeyboard = null;
                    });
                }
                break;
            case "BindPasswordInputButton":
                m_CurrentKeyboard = m_BindPasswordInputButton.GetComponent<Keyboard>();
                {
                    m_CurrentKeyboard.Open((result, text) =>
                    {
                        if (result == Keyboard.RESULT.SUCCESS)
                        {
                        }
                        m_CurrentKeyboard = null;
                    });
                }
                break;
            case "BindButton":
                BindCheck();
                break;
            case "BindModeButton":
                JalriZoBindModeUISet();
                break;
            case "RegistModeButton":
                JalriZoRegsitModeUISet();
                break;
        }
    }

    /// <summary>
    /// Sets both JalriZo panels directly instead of calling JalrizoHidePanel, because it has to
    /// show one of them. The title shows m_UserName, so that field must be filled first.
    /// </summary>
    public void JalriZoRegisteredUISet()
    {
        m_RegisteredUserNameTitleTextText.SetText(m_UserName);
        m_First.SetActive(false);
        m_Encourage.SetActive(false);
        m_DrarivanEntry.SetActive(false);
        m_GoogleEntry.SetActive(false);
        m_DrarivanRegistered.SetActive(false);
        m_ChangePassword.SetActive(false);
        m_JalriZoEntry.SetActive(false);
        m_JalriZoRegistered.SetActive(true);
    }

    public void JalriZoEntryUISet()
    {
        m_First.SetActive(false);
        m_Encourage.SetActive(false);
        m_DrarivanEntry.SetActive(false);
        m_GoogleEntry.SetActive(false);
        m_DrarivanRegistered.SetActive(false);
        m_ChangePassword.SetActive(false);
        m_JalriZoEntry.SetActive(true);
        m_JalriZoRegistered.SetActive(false);
        // Entering the JalriZo panel always starts in registration mode, not bind mode.
        JalriZoRegsitModeUISet();
    }

    /// <summary>
    /// Bind and regist modes are exclusive sub-panels inside the JalriZo entry panel; each setter
    /// turns one on and the other off.
    /// </summary>
    public void JalriZoBindModeUISet()
    {
        m_JalriZoBindMode.SetActive(true);
        m_JalriZoRegistMode.SetActive(false);
    }

    public void JalriZoRegsitModeUISet()
    {
        m_JalriZoBindMode.SetActive(false);
        m_JalriZoRegistMode.SetActive(true);
    }

    /// <summary>
    /// Only the colliders change, so the agree and bind sprites keep their look but stop taking
    /// touches while the box is unticked.
    /// </summary>
    public void AgreeButtonSet()
    {
        if (m_CheckFlag)
        {
            AgreeButtonBoxCollider.enabled = true;
            BindButtonBoxCollider.enabled = true;
        }
        else
        {
            AgreeButtonBoxCollider.enabled = false;
            BindButtonBoxCollider.enabled = false;
        }
    }

    /// <summary>
    /// Requires a non-empty account and a password length of 6..20: 6 passes, while 5 and 21 fail.
    /// An empty password has length 0, so it gets the length message and no separate empty message.
    /// </summary>
    public void BindCheck()
    {
        m_BindUserName = m_BindAccountInputButton.GetText();
        m_BindPassword = m_BindPasswordInputButton.GetText();

        Debug.Log("bindAccount:" + m_BindUserName);
        if (string.IsNullOrEmpty(m_BindUserName))
        {
            StartCoroutine(UIController.OpenOkDialog
            (
                string.Empty,
                GameString.GetString("ADVANCED_ERROR_ACCOUNT")
            ));
        }
        else if (m_BindPassword.Length < 6 || m_BindPassword.Length > 20)
        {
            StartCoroutine(UIController.OpenOkDialog
            (
                string.Empty,
                GameString.GetString("ADVANCED_ERROR_PASSWORD")
            ));
        }
        else
        {
            // The bind request sends the account, the password and the address from Util.GetIP;
            // SuccessdAction runs from the callback.
            GameController.BindJalriZoAccount("AAAIAA", m_BindUserName, m_BindPassword, Util.GetIP(), () =>
            {
                SuccessdAction();
            });
        }
    }

    public void JalrizoAdvancedCheck1()
    {
        // Only copies text into the fields; no validation happens here.
        m_UserName = m_UserNameInputButton.GetText();
        m_PhoneNumber = m_PhoneInputButton.GetText();
    }

    /// <summary>
    /// Returns true after showing the account error when the stored name is empty or its length is
    /// outside 6..20, e.g. 5 or 21 characters. Returns false when the name may be used.
    /// </summary>
    public bool JalrizoCheckName()
    {
        if (string.IsNullOrEmpty(m_UserName))
        {
            StartCoroutine(UIController.OpenOkDialog
            (
                string.Empty,
                GameString.GetString("ADVANCED_ERROR_ACCOUNT")
            ));
            return true;
        }
        else if (m_UserName.Length < 6 || m_UserName.Length > 20)
        {
            StartCoroutine(UIController.OpenOkDialog
            (
                string.Empty,
                GameString.GetString("ADVANCED_ERROR_ACCOUNT")
            ));
            return true;
        }
        else
        {
            return false;
        }
    }

    public bool JalrizoCheckPassword()
    {
        // Needs m_Password to be non-null; AdvancedCheck calls this only after its IsNullOrEmpty
        // check has passed.
        if (m_Password.Length < 6 || m_Password.Length > 20)
        {
            StartCoroutine(UIController.OpenOkDialog
            (
                string.Empty,
                GameString.GetString("ADVANCED_ERROR_PASSWORD")
            ));
            return true;
        }
        else
        {
            return false;
        }
    }

    public bool JalrizoCheckName4ChangePw()
    {
        // Checks only that a name is present, not its length, and shows a user-name message
        // instead of the account one.
        if (string.IsNullOrEmpty(m_UserName))
        {
            StartCoroutine(UIController.OpenOkDialog
            (
                string.Empty,
                GameString.GetString("ADVANCED_ERROR_USERNAME")
            ));
            return true;
        }
        return false;
    }
}
