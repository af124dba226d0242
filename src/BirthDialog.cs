/*
 * Collects a birth year and month from two keyboard inputs, checks them, and sends them to the
 * server. Each open clears both inputs, sets the localized labels, hides the error text and
 * arranges the fields by language. The OK button parses and range-checks the values. A failure
 * shows the error and clears the inputs, while a valid pair goes to WebRequest, whose success
 * callback closes the dialog and whose error callback opens the network error dialog.
 */
using UnityEngine;

public class BirthDialog : DialogBase
{
    public Keyboard m_BirthYear;

    public Keyboard m_BirthMonth;

    public TextMeshHelper m_OKText;

    public TextMeshHelper m_BirthTitle;

    public TextMeshHelper m_BirthSubTitle;

    public TextMeshHelper m_FailureText;

    public TextMeshHelper m_YearText;

    public TextMeshHelper m_MonthText;

    public GameObject m_YearObject;

    public GameObject m_MonthObject;
    /// <summary>
    /// Index 0 is used for KO and index 1 for EN. In KO the year sits left at x -140 and the month
    /// right at 100, while in EN the month moves left to -180 and the year right to 100. Other
    /// languages keep the positions from the scene.
    /// </summary>
    private Vector3[] m_YearObjectPosition = new Vector3[]
	{
		new Vector3(-140.0f,-50.0f,-1.0f),
		new Vector3(100.0f,-50.0f,-1.0f)
	};
    private Vector3[] m_MonthObjectPosition = new Vector3[]
	{
		new Vector3(100.0f,-50.0f,-1.0f),
		new Vector3(-180.0f,-50.0f,-1.0f)
	};

    /// <summary>
    /// Clearing both keyboards here means every open starts with empty inputs. StartUISet then
    /// hides any error left from the last attempt.
    /// </summary>
    protected override void StartOpen()
    {
        m_BirthYear.Clear();
        m_BirthMonth.Clear();
        TextSet();
        StartUISet();
    }

    public override void ButtonReleased(ButtonManager iButton)
    {
        Debug.Log("RELEASED BUTTON : " + iButton.name);

        // Matches on the GameObject name of the released button, so renaming a button in the scene
        // stops its case from matching. Unmatched names do nothing.
        switch (iButton.name)
        {
            case "CloseButton":
                UIController.CloseDialog(this.name);
                break;
            case "InputYear":
               m_BirthYear.Open(delegate (Keyboard.RESULT result, string text)
               {
                   if (result == Keyboard.RESULT.SUCCESS)
                   {
                   }
               });
                break;
            case "InputMonth":
                m_BirthMonth.Open(delegate (Keyboard.RESULT result, string text)
                {
                    if (result == Keyboard.RESULT.SUCCESS)
                    {
                    }
                });
                break;
            case "OKButton":
                SetBirthday();
                break;
        }
    }

    private bool isValidYear(int year)
    {

        // Both bounds are inclusive: 1900 and 2030 pass, 1899 fails.
        if (year < 1900 || year > 2030)
        {
            return false;
        }

        return true;
    }

    private bool isValidMonth(int month)
    {
        if (month < 1 || month > 12)
        {
            return false;
        }
        return true;
    }

    void SetBirthday()
    {
        int iYear = 0;
        int iMonth = 0;
        // Both texts must parse as integers: "1990" and "07" pass, while an empty field or "19a0"
        // fails before any range check. The month is not parsed when the year already failed.
        if(false == int.TryParse(m_BirthYear.GetText(), out iYear) || false == int.TryParse(m_BirthMonth.GetText(), out iMonth))
        {
            InputFailure();
            return;
        }

        if (false == isValidYear(iYear) || false == isValidMonth(iMonth))
        {
            InputFailure();
            return;
        }

        // The first delegate runs on a server response and the second on a request error. The
        // dialog stays open until the first one closes it.
        WebRequest.sInstance.UpdateUserAge(iYear, iMonth, delegate (UserAgeUpdateBirthdayModel model)
        {
            UIController.CloseDialog(this.name);
            UIController.OpenOkDialogStartCoroutine(null, GameString.GetString("PURCHASE_AGE_AUTH_OK_BODY"), null, GetComponent<DialogBase>());
            Native.TrackPageView("/InputBirthSccess");
        }, delegate ()
        {
            UIController.OpenNetworkErrorDialog();
        });
       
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
        // Deactivating the object hides the dialog once closing finishes.
        this.gameObject.SetActive(false);
    }

    void TextSet()
    {
        m_BirthTitle.SetTextByKeyString("PROTECTION_TITLE");
        m_BirthSubTitle.SetTextByKeyString("PURCHASE_AGE_AUTH_BODY");
        m_FailureText.SetTextByKeyString("TUTORIAL_AGE_ERROR");
        m_YearText.SetTextByKeyString("TUTORIAL_AGE_YEAR");
        m_MonthText.SetTextByKeyString("TUTORIAL_AGE_MONTH");
        m_OKText.SetTextByKeyString("OPTION_BTN_OK");
    }

    void StartUISet()
    {
        m_FailureText.gameObject.SetActive(false);
        if (Property.LanguageIndex == Property.LANGUAGES.KO)
        {
            m_YearObject.transform.localPosition = m_YearObjectPosition[0];
            m_MonthObject.transform.localPosition = m_MonthObjectPosition[0];
        }
        else if (Property.LanguageIndex == Property.LANGUAGES.EN)
        {
            m_YearObject.transform.localPosition = m_YearObjectPosition[1];
            m_MonthObject.transform.localPosition = m_MonthObjectPosition[1];
        }
    }


    /// <summary>
    /// Both inputs are cleared even if only one value was wrong, so the user enters both again. The
    /// error text stays shown until the next open.
    /// </summary>
    void InputFailure()
    {
        m_FailureText.gameObject.SetActive(true);
        m_BirthYear.Clear();
        m_BirthMonth.Clear();
        Native.TrackPageView("/InputBirthFailure");
    }

    public override bool IsMoneyEnable()
    {
        return false;
    }
}
