/*
 * Shows a serial code entry dialog. StartOpen fills the labels from key strings and clears the
 * input field. The input button opens an on-screen keyboard, and the OK button sends the entered
 * text to the server under the fixed campaign id 1. The close button closes the dialog by name,
 * and FinishClose deactivates it.
 */
using UnityEngine;


public class SerialInputDialog : DialogBase
{
   /// <summary>
   /// Campaign id sent with every serial code submission.
   /// </summary>
   private const int CAMPAIGN_ADVANCED_REGISTRATION = 1;

    public     TextMeshHelper m_SerialTitle;      //  シリアルコード入力に対するタイトル.
    public     TextMeshHelper m_InputSubTitle;    //  シリアルコード入力に対するサブタイトル.
    public     TextMeshHelper m_FailureText;      //  シリアルコード入力失敗に対するテキスト.
    public     TextMeshHelper m_InputText;        //  シリアルコード入力に対するテキスト.
    public     TextMeshHelper m_InstructionsText; //  シリアルコード入力に対する説明テキスト.
    public     Keyboard       m_InputButton;      //  シリアルコード入力場所.

    /// <summary>
    /// Holds the keyboard while it is open; the callback resets it to null whatever the result.
    /// </summary>
    private Keyboard m_CurrentKeyboard;


    public override void ButtonReleased(ButtonManager iButton)
    {
        switch (iButton.name)
        {
            case "CloseButton":
                UIController.CloseDialog(this.name);
                break;
            case "OkButton":
                InputCheck();
                break;
            case "InputButton":
                // The keyboard is taken from the input button's own object.
                m_CurrentKeyboard = m_InputButton.GetComponent<Keyboard>();
                m_CurrentKeyboard.Open((result, text) => {
                    if (result == Keyboard.RESULT.SUCCESS)
                    {
                    }
                    m_CurrentKeyboard = null;
                });
                break;
        }
    }

    //  開始演出開始.
    protected override void StartOpen()
    {
        SetText();

        // Clearing on each open keeps a previous entry from reappearing.
        m_InputButton.Clear();
    }

    //  開始演出中.
    protected override void Open()
    {

    }

    //  開始演出終了.
    protected override void FinishOpen()
    {
    }

    //  開始.
    protected override void Opened()
    {
        CheckTouch();
    }

    //  終了演出開始.
    protected override void StartClose()
    {

    }

    //  終了演出中.
    protected override void Close()
    {
    }

    //  終了.
    protected override void FinishClose()
    {
        this.gameObject.SetActive(false);
    }

    //  Textの設定.
    private void SetText()
    {
        m_SerialTitle.SetTextByKeyString("INPUT_SERIAL_TITLE");
        m_InputSubTitle.SetTextByKeyString("INPUT_SERIAL_SUBTITLE");
        m_InputText.SetTextByKeyString("INPUT");
        m_InstructionsText.SetTextByKeyString("INPUT_SERIAL_ATTENTION");
    }

    //  入力コードチェック.
    private void InputCheck()
    {
        // Sends the campaign id and the field's current text; InputSccess is the success callback,
        // and the second delegate simply returns.
        WebRequest.sInstance.InputSerialCode(CAMPAIGN_ADVANCED_REGISTRATION, m_InputButton.GetText(), InputSccess, delegate() { return; });
    }

    //  入力コードの検証成功.
    private void InputSccess()
    {
    }

    public override bool IsMoneyEnable()
    {
        return false;
    }
}
