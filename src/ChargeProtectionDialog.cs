/*
 * Poses a random single-digit multiplication question each time the dialog opens, and lets the
 * flow continue only when the typed answer matches. A correct answer marks success and closes the
 * dialog. The close completion then opens whichever panel m_NextPanel names, and FinishClose fires
 * the registered success callback. A wrong answer shows the incorrect message and swaps in a new
 * question without closing. The success flag and the callback are cleared on every close, so a
 * callback registered before one open fires at most once.
 */
using UnityEngine;

public class ChargeProtectionDialog : DialogBase
{
    public TextMeshHelper       m_TitleText;
    public TextMeshHelper       m_Title2Text;
    public TextMeshHelper       m_CorrectText;
    public TextMeshHelper       m_IncorrectText;
    public TextMeshHelper       m_QuestionText;
    public Keyboard             m_InputAnswer;

    private Keyboard            m_CurrentKeyboard;


    private int q0;
    private int q1;
    private int q2;
    private int q3;
    private int answer;

    public PurchaseItemModel m_PurchaseItemModel;

    public DialogBase m_NextPanel;

    /// <summary>
    /// Set only by Success and read in FinishClose, so closing through CloseButton or after a
    /// failure never runs m_OnSuccess.
    /// </summary>
    private bool m_HasSucceeded;
    private System.Action m_OnSuccess;

    /// <summary>
    /// Holds a single callback; a second registration replaces the first rather than adding to it.
    /// </summary>
    public void RegisterOnSuccess(System.Action callback)
    {
        this.m_OnSuccess = callback;
    }

    /// <summary>
    /// Clears any answer left from the previous open before generating the question, then resets
    /// which texts are visible so an earlier failure's incorrect message is hidden again.
    /// </summary>
    protected override void StartOpen()
    {
        m_InputAnswer.Clear();
        CreateQuestion();
        QuestionTextSet();
        TextSet();
        FirstTextActiveSet();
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
    /// Runs the success callback before the flag and callback are reset, and the reset happens even
    /// when no correct answer was given.
    /// </summary>
    protected override void FinishClose() 
    {
        if (this.m_HasSucceeded && this.m_OnSuccess != null)
        {
            this.m_OnSuccess();
        }

        this.m_OnSuccess = null;
        this.m_HasSucceeded = false;
        gameObject.SetActive(false);
    }

    public override void ButtonReleased(ButtonManager iButton)
    {
        switch (iButton.name)
        {
            case "CloseButton":
                {
                    UIController.CloseDialog(name);
                }
                break;
            case "InputAnswer":
                {
                    // The answer field is updated only when the keyboard reports SUCCESS, so a
                    // cancelled entry keeps the previous text; m_CurrentKeyboard is held only
                    // while the keyboard is open.
                    m_CurrentKeyboard = m_InputAnswer.GetComponent<Keyboard>();
                    m_CurrentKeyboard.Open((result, text) =>
                    {
                        if (result == Keyboard.RESULT.SUCCESS)
                        {
                            m_InputAnswer.SetText(text);
                        }

                        m_CurrentKeyboard = null;
                    });
                }
                break;
            case "OKButton":
                {
                    AnswerCheck();
                }
                break;
            default:
                {
                }
                break;
        }
    }

    /// <summary>
    /// Random.Range with int arguments excludes the upper bound, so q0 and q1 are each 1 to 9 and
    /// answer falls between 1 and 81; for example, 7 and 8 give 56.
    /// </summary>
    private void CreateQuestion()
    {
        this.m_HasSucceeded = false;
        
        q0 = 0;
        q1 = 0;
        q2 = 0;
        q3 = 0;

        answer = 0;

        do
        {
            q0 = Random.Range(1, 10);
            q1 = Random.Range(1, 10);

            answer = q0 * q1;
        } while (answer < 0);
    }

    public void QuestionTextSet()
    {
        string q0str = q0.ToString();
        string q1str = q1.ToString();

        m_QuestionText.SetText(q0str + " x " + q1str + "=");

    }

    private void TextSet()
    {
        m_TitleText.SetTextByKeyString("PROTECTION_TITLE", true);
        m_Title2Text.SetTextByKeyString("PROTECTION_QUESTION", true);
        m_IncorrectText.SetTextByKeyString("PROTECTION_INCORRECT", true);
    }

    private void FirstTextActiveSet()
    {
        m_TitleText.gameObject.SetActive(true);
        m_Title2Text.gameObject.SetActive(true);
        m_QuestionText.gameObject.SetActive(true);
        m_IncorrectText.gameObject.SetActive(false);
        m_CorrectText.gameObject.SetActive(false);
    }

    /// <summary>
    /// Compares strings exactly, so the input must be the plain decimal product: for 3 x 4, "12"
    /// passes while "012" or "12 " fails.
    /// </summary>
    private void AnswerCheck()
    {
        if (m_InputAnswer.GetText() == answer.ToString())
        {
            Success();
        }
        else
        {
            Failure();
        }
    }

    private void Success()
    {
        // Set before the close starts so FinishClose can run the success callback.
        this.m_HasSucceeded = true;

        // The follow-up panel is opened from the close completion, after this dialog is dismissed.
        // Only the four listed names open anything; any other name is dropped. DialogAddRuby is
        // re-activated and refreshed directly rather than opened through UIController.OpenDialog.
        UIController.CloseDialog(name,
            () =>
            {
                if (m_NextPanel != null)
                {
                    switch (m_NextPanel.name)
                    {
                        case "DialogAddRuby":
                            {
                                Native.TrackPageView("/InputParentalGateSccess/Ruby");
                                var dialogue = UIController.GetDialog<AddRubyDialog>("DialogAddRuby");
                                if (dialogue != null)
                                {
                                    dialogue.gameObject.SetActive(true);
                                    dialogue.SwitchEmmitterReset();
                                    dialogue.SetItemList();
                                }
                            }
                            break;
                        case "DialogConfig":
                            {
                                Native.TrackPageView("/InputParentalGateSccess/Config");
                                UIController.OpenDialog("DialogConfig", null);
                            }
                            break;
                        case "DialogConnectMethodSelect":
                            {
                                UIController.OpenDialog("DialogConnectMethodSelect", null);
                            }
                            break;
                        case "DialogSaving":
                            {
                                UIController.OpenDialog("DialogSaving", null);
                            }
                            break;  
                    }
                    // Cleared so a later success opens nothing unless a new next panel is
                    // assigned.
                    m_NextPanel = null;
                }
            });

    }

    /// <summary>
    /// Keeps the dialog open and replaces the question, so a retry faces a fresh product; the
    /// question prompt is hidden while the incorrect message shows.
    /// </summary>
    private void Failure()
    {
        m_IncorrectText.gameObject.SetActive(true);
        m_Title2Text.gameObject.SetActive(false);
        m_InputAnswer.Clear();
        CreateQuestion();
        QuestionTextSet();
        Native.TrackPageView("/InputParentalGateFailure");
    }

    public override bool IsMoneyEnable()
    {
        return false;
    }
}
