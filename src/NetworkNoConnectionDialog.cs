/*
 * Tells the player there is no network. StartOpen fills the main text and three message texts from
 * fixed keys, and SetDialog shows one of three icon objects. m_IsOpened is true from Open until
 * StartClose. Close runs the callback from SetCallback, which stays set for later closes, and
 * FinishClose resets the two TutorialLine stop flags before hiding the dialog.
 */
using UnityEngine;
using System;


/// <summary>
/// ネットワークなし
/// </summary>
public class NetworkNoConnectionDialog : DialogBase
{
    /******************************
     * var
     ******************************/

    // インスペクター設定.
    // ダイアログ中央に表示されるメインの説明文.
    public TextMeshHelper m_MainText;      
    /// <summary>
    /// After SetDialog with a known type, exactly one of these three objects is active.
    /// </summary>
    public GameObject m_RubyObject;
    public GameObject m_LoginBonusObject;
    public GameObject m_TwitterObject;
    public TextMeshHelper m_RubyText;      
    public TextMeshHelper m_LoginBonusText;      
    public TextMeshHelper m_TwitterText;      

    // エラーダイアログを閉じた際のコールバック.
    public Action m_CallbackAction;

    // ダイアログが開かれているか
    public bool m_IsOpened;

    /// <summary>
    /// ボタンクリック時
    /// </summary>
    public override void ButtonReleased(ButtonManager iButton)
    {
        switch (iButton.name)
        {
            // 閉じるボタン.
            case "CloseButton":
            {
                UIController.CloseDialog(gameObject.name);
                break;
            }
        }
    }


    /// <summary>
    /// オープン演出開始.
    /// </summary>
    protected override void StartOpen()
    {
        // The texts are set on every open, not once.
        m_MainText.SetTextByKeyString("NETWORK_NO_CONNECTION", true, string.Empty);
        m_RubyText.SetTextByKeyString("NETWORK_NO_CONNECTION_ADDRUBY", true, string.Empty);
        m_LoginBonusText.SetTextByKeyString("NETWORK_NO_CONNECTION_LOGINBONUS", true, string.Empty);
        m_TwitterText.SetTextByKeyString("NETWORK_NO_CONNECTION_TWITTER", true, string.Empty);
    }


    /// <summary>
    /// スタックトレース
    /// </summary>
    private string StackTrace()
    {
        // Builds one "Type::Method" line per frame of the current stack, skipping any frame whose
        // method is named LogStack. A frame with no reflected type gives an empty type part, as in
        // "::Method".
        string output = string.Empty;

        System.Diagnostics.StackTrace st = new System.Diagnostics.StackTrace();
        foreach (System.Diagnostics.StackFrame sf in st.GetFrames())
        {
            var mb = sf.GetMethod();

            // LogStackは表示しない
            if (mb.Name.Equals("LogStack")) { continue; }

            // DrarivanLog::WriteLog
            // RectTransform::BackGround
            output += String.Format("{0}::{1}", mb.ReflectedType == null ? String.Empty : mb.ReflectedType.Name, mb.Name) + "\n";
        }

        return output;
    }


    /// <summary>
    /// オープン演出.
    /// </summary>
    protected override void Open()
    {
        // 開いているかのフラグを立てる
        m_IsOpened = true;
    }


    /// <summary>
    /// オープン演出終了.
    /// </summary>
    protected override void FinishOpen() { }


    /// <summary>
    /// オープン演出完了後処理.
    /// </summary>
    protected override void Opened()
    {
        // タッチチェック.
        CheckTouch();
    }


    /// <summary>
    /// クローズ開始.
    /// </summary>
    protected override void StartClose()
    {
        // 開いているかのフラグを下ろす
        m_IsOpened = false;
    }


    /// <summary>
    /// クローズ.
    /// </summary>
    protected override void Close()
    {
        // コールバック中のときはを実行.
        if (m_CallbackAction != null)
        {
            // Runs in Close, before FinishClose hides the dialog. It is not cleared, so it runs on
            // each close.
            m_CallbackAction();
        }
    }


    /// <summary>
    /// クローズ終了.
    /// </summary>
    protected override void FinishClose()
    {
        // Both tutorial stop flags are cleared on every finished close, whatever set them.
        TutorialLine.StopTutorial = false;
        TutorialLine.StopTutorialByNews = false;
        
        // 非表示.
        gameObject.SetActive(false);
    }


    /// <summary>
    /// ダイアログアイコンアニメーション変更
    /// </summary>
    public void SetDialog(string type)
    {
        // Any type other than these three strings leaves all three objects as they were.
        switch (type)
        {
            case "Ruby":
            {
                m_RubyObject.SetActive(true);
                m_LoginBonusObject.SetActive(false);
                m_TwitterObject.SetActive(false);
                break;
            }
            case "LoginBonus":
            {
                m_RubyObject.SetActive(false);
                m_LoginBonusObject.SetActive(true);
                m_TwitterObject.SetActive(false);
                break;
            }
            case "Twitter":
            {
                m_RubyObject.SetActive(false);
                m_LoginBonusObject.SetActive(false);
                m_TwitterObject.SetActive(true);
                break;
            }
        }
    }


    /// <summary>
    /// エラーダイアログを閉じた際のコールバックのセット
    /// </summary>
    public void SetCallback(Action callback)
    {
        // Replaces any earlier callback; null disables it.
        m_CallbackAction = callback;
    }

    public override bool IsMoneyEnable()
    {
        return false;
    }
}
