/*
 * Shows a parental gate that asks the player to solve a random arithmetic question. When opening
 * starts, it clears the answer field, builds the question, fills the texts and sets which ones are
 * visible. The InputAnswer button opens a keyboard for the answer, and OKButton compares it with
 * the stored result. A match marks success and closes the dialog, sometimes only after a
 * purchase-limit unlock request succeeds. A wrong answer shows an error and replaces the question.
 * FinishClose reads the success flag and the callback from RegisterOnSuccess, runs the callback
 * only after a success, then resets both.
 */
using UnityEngine;

/// <summary>
/// ペアレンタルゲート機能
/// </summary>
public class HardProtectionDialog : DialogBase
{
    public TextMeshHelper m_TitleText;
    public TextMeshHelper m_Title2Text;
    public TextMeshHelper m_CautionText;
    public TextMeshHelper m_CorrectText;
    public TextMeshHelper m_IncorrectText;
    public TextMeshHelper m_QuestionText;
    public Keyboard m_InputAnswer;
    private Keyboard m_CurrentKeyboard;

    /// <summary>
    /// Operands of the current question, each from 1 to 9. The question reads q0 x q1 + q2 x q3,
    /// then plus or minus q4.
    /// </summary>
    private int q0;
    private int q1;
    private int q2;
    private int q3;
    private int q4;
    /// <summary>
    /// Chooses the sign of the last term, both in the displayed text and in the computed answer.
    /// </summary>
    private bool isAdd;

    private int answer;

    private string cautionMessage; // 警告文言

    /// <summary>
    /// Substituted into the localized second title by TextSet, so SetChargeLimit must be called
    /// before the dialog opens.
    /// </summary>
    private int chargeLimit;

    public PurchaseItemModel m_PurchaseItemModel;
    public DialogBase m_NextPanel;
    /// <summary>
    /// Set by Success and read in FinishClose; CreateQuestion clears it each time a question is
    /// built.
    /// </summary>
    private bool m_HasSucceeded = false;
    private System.Action m_OnSuccess = null;

    /// <summary>
    /// Replaces any earlier callback. FinishClose clears it after every close, so it must be
    /// registered again before each opening.
    /// </summary>
    public void RegisterOnSuccess(System.Action callback)
    {
        this.m_OnSuccess = callback;
    }

    protected override void StartOpen()
    {
        // Clears any answer left over from the previous opening.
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

    protected override void FinishClose()
    {
        // The callback runs only when the dialog closes after a correct answer; closing with
        // CloseButton skips it.
        if (m_HasSucceeded)
        {
            if (this.m_OnSuccess != null)
            {
                this.m_OnSuccess();
            }
        }

        // Both are reset on every close, so one callback serves at most one close.
        this.m_OnSuccess = null;
        m_HasSucceeded = false;

        gameObject.SetActive(false);   // オブジェクトを丸ごと消す
    }

    /// <summary>
    /// ボタンを押したとき
    /// </summary>
    /// <param name="iButton"></param>
    public override void ButtonReleased(ButtonManager iButton)
    {
        switch (iButton.name)
        {
            case "CloseButton":
                UIController.CloseDialog(name);
                break;

            case "InputAnswer":
                m_CurrentKeyboard = m_InputAnswer.GetComponent<Keyboard>();
                // The typed text is copied into the answer field only on SUCCESS, so a cancelled
                // keyboard leaves the previous input in place.
                m_CurrentKeyboard.Open((Keyboard.RESULT result, string text) =>
                {
                    if (result == Keyboard.RESULT.SUCCESS)
                    {
                        m_InputAnswer.SetText(text);
                    }
                    m_CurrentKeyboard = null;
                });
                break;

            case "OKButton":
                AnswerCheck();
                break;
        }
    }

    /// <summary>
    /// 問題を作成
    /// </summary>
    private void CreateQuestion()
    {
        m_HasSucceeded = false;

        this.q0 = 0;
        this.q1 = 0;
        this.q2 = 0;
        this.q3 = 0;
        this.q4 = 0;
        this.answer = 0;

        // Drawn once outside the loop, so the chosen sign stays fixed across retries.
        float rand = Random.value;

        // Only subtraction can go negative, at worst 1 x 1 + 1 x 1 - 9 = -7; new operands are
        // drawn until the result is zero or more. With addition the loop always ends on its first
        // pass.
        do
        {
            // The integer overload of Random.Range excludes the upper bound, so each operand is 1
            // to 9.
            this.q0 = Random.Range(1, 10);
            this.q1 = Random.Range(1, 10);
            this.q2 = Random.Range(1, 10);
            this.q3 = Random.Range(1, 10);
            this.q4 = Random.Range(1, 10);

            this.isAdd = (rand < 0.5f) ? true : false;

            if (this.isAdd)
            {
                // For example, 3 x 4 + 2 x 5 + 7 = 29.
                this.answer = this.q0 * this.q1 + this.q2 * this.q3 + this.q4;
            }
            else
            {
                // For example, 3 x 4 + 2 x 5 - 7 = 15.
                this.answer = this.q0 * this.q1 + this.q2 * this.q3 - this.q4;
            }
        }
        while (this.answer < 0);
    }

    /// <summary>
    /// 警告文言をセット
    /// </summary>
    /// <param name="message"></param>
    public void SetCautionMessage(string message)
    {
        this.cautionMessage = message;
    }

    /// <summary>
    /// チャージ制限額をセット
    /// </summary>
    /// <param name="limit"></param>
    public void SetChargeLimit(int limit)
    {
        this.chargeLimit = limit;
    }

    /// <summary>
    /// 問題をセット
    /// </summary>
    public void QuestionTextSet()
    {
        string q0Text = this.q0.ToString();
        string q1Text = this.q1.ToString();
        string q2Text = this.q2.ToString();
        string q3Text = this.q3.ToString();
        string q4Text = this.q4.ToString();

        // The terms appear in the same order as in CreateQuestion, so normal precedence gives the
        // stored answer.
        string question = q0Text + " x " + q1Text + " + " + q2Text + " x " + q3Text;

        if (this.isAdd)
        {
            question = question + " + " + q4Text;
        }
        else
        {
            question = question + " - " + q4Text;
        }

        m_QuestionText.SetText(question + " =");
    }

    /// <summary>
    /// テキストをセット
    /// </summary>
    private void TextSet()
    {
        m_TitleText.SetTextByKeyString("PROTECTION_TITLE", true);

        // The charge limit is placed into the localized template, so it must be set before
        // StartOpen runs.
        string question = string.Format(GameString.GetString("HARD_PROTECTION_QUESTION"), this.chargeLimit.ToString());
        m_Title2Text.SetText(question);

        m_IncorrectText.SetTextByKeyString("PROTECTION_INCORRECT", true);

        // When no message is set, the caution text keeps whatever it already showed.
        if (!string.IsNullOrEmpty(this.cautionMessage))
        {
            m_CautionText.SetText(this.cautionMessage);
        }
    }

    /// <summary>
    /// 各オブジェクトの初期表示設定
    /// </summary>
    private void FirstTextActiveSet()
    {
        // Restores the layout that Failure changes, where the title is hidden and the error is
        // shown.
        m_TitleText.gameObject.SetActive(true);
        m_Title2Text.gameObject.SetActive(true);
        m_QuestionText.gameObject.SetActive(true);
        m_IncorrectText.gameObject.SetActive(false);
        m_CorrectText.gameObject.SetActive(false);
        m_CautionText.gameObject.SetActive(true);
    }

    /// <summary>
    /// 解答を比較
    /// </summary>
    private void AnswerCheck()
    {
        string inputText = m_InputAnswer.GetText();

        // An exact string comparison with the integer's text, so an input such as "015" or " 15"
        // counts as wrong.
        if (inputText == this.answer.ToString())
        {
            Success();
        }
        else
        {
            Failure();
        }
    }

    /// <summary>
    /// 解答成功時
    /// </summary>
    private void Success()
    {
        // Marked before any close, so FinishClose runs the success callback even when closing
        // waits on a request.
        m_HasSucceeded = true;

        // When no next panel is set, only the flag changes and the dialog stays open.
        if (m_NextPanel != null)
        {
            switch (m_NextPanel.name)
            {
                case "DialogAddRuby":
                    // ルビー購入の場合
                    WebRequest.sInstance.UnlockPurchaseLimit(() =>
                    {
                        // ロック解除通信成功時、ダイアログを閉じる
                        UIController.CloseDialog(name, () =>
                        {
                            m_NextPanel = null;
                        });
                    }, () =>
                    {
                        // ロック解除通信失敗時、何もしない
                    });
                    break;

                default:
                    // Any other next panel closes the gate immediately and drops the panel
                    // reference.
                    UIController.CloseDialog(name);
                    m_NextPanel = null;
                    break;
            }
        }
    }

    /// <summary>
    /// 解答失敗時
    /// </summary>
    private void Failure()
    {
        // The error replaces the second title until the next opening resets visibility.
        m_IncorrectText.gameObject.SetActive(true);
        m_Title2Text.gameObject.SetActive(false);
        // 回答欄のクリア
        m_InputAnswer.Clear();

        // もう一度問題作成
        CreateQuestion();
        QuestionTextSet();
        // Records a page view for each wrong answer.
        Native.TrackPageView("/InputParentalGateFailure");
    }

    /// <summary>
    /// 外部から金額処理を呼ぶか呼ばないかの判定
    /// （Note！パレンタルロックのダイアログはGameTopBar関連の処理が使えないので使用できない※MonoBehaviourのため）
    /// </summary>
    public override bool IsMoneyEnable()
    {
        // Returns false unconditionally.
        return false;
    }
}
