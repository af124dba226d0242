/*
 * Shows a network error as a message and a code line, filled in one of three ways before opening:
 * from an Error object, from a string list whose item 0 is the code and item 1 the message, or
 * from a plain message with no code. Opened starts the icon loop unless it is already playing.
 * FinishClose hides the dialog and then runs the callback from SetCallback. The callback is not
 * cleared after it runs, so it fires again on later closes until replaced.
 */
using System;
using System.Collections.Generic;
using UnityEngine;


public class NetworkErrorDialog : DialogBase
{
    /********************************************
     * static
     ********************************************/
    /******************************
     * const
     ******************************/
    private const string IconAnimationName = "waitflont";


    /******************************
     * var
     ******************************/


    /********************************************
     * public
     ********************************************/
    /******************************
     * var
     ******************************/


    /********************************************
     * private
     ********************************************/
    /******************************
     * const
     ******************************/


    /******************************
     * var
     ******************************/
    // インスペクター設定.
    // ダイアログ中央に表示されるメインの説明文.
    public TextMeshHelper m_MainText;

    // エラーコードのテキスト.
    public TextMeshHelper m_ErrorCordText;

    // 表示アイコンアニメーション.
    public exSpriteAnimation m_IconAnimation;


    // エラーダイアログを閉じた際のコールバック.
    private Action m_Callback;


    /******************************
     * public
     ******************************/


    /// <summary>
    /// ボタンクリック時
    /// </summary>
    public override void ButtonReleased(ButtonManager iButton)
    {
        switch(iButton.name)
        {
            // 閉じるボタン.
            case "CloseButton":
                UIController.CloseDialog(gameObject.name);
                break;
        }
    }


    /// <summary>
    /// オープン演出.
    /// </summary>
    protected override void Open() { }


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

        // アニメーション再生中でない
        if (!m_IconAnimation.IsPlaying(IconAnimationName))
        {
            // アイコンアニメーション再生.
            m_IconAnimation.Play(IconAnimationName);
        }
    }


    /// <summary>
    /// クローズ開始
    /// </summary>
    protected override void StartClose() { }


    /// <summary>
    /// クローズ.
    /// </summary>
    protected override void Close() { }


    /// <summary>
    /// クローズ終了.
    /// </summary>
    protected override void FinishClose()
    {
        // 非表示.
        gameObject.SetActive(false);

        // コールバック中のときはを実行.
        if (m_Callback != null)
        {
            // Runs after the dialog is already inactive.
            m_Callback();
        }
    }


    /// <summary>
    /// エラー表示設定.
    /// </summary>
    public void SetError(Drarivan.Error error)
    {
        // The message goes through AutoLineFeed; the code line is the localized NETWORK_ERRORCODE
        // prefix followed by error.code.
        m_MainText.SetText(AutoLineFeed(error.message));
        m_ErrorCordText.SetText(GameString.GetString("NETWORK_ERRORCODE", false, true) + error.code);
    }


    /// <summary>
    /// エラー情報テキスト登録
    /// </summary>
    public void SetErrorText(List<string> errorLog = null)
    {
        // ログからセット.
        if (errorLog != null && errorLog[1] != null)
        {
            // A non-null list must hold at least two items, or errorLog[1] throws
            // ArgumentOutOfRangeException. Null entries fall back separately: a null message uses
            // the NETWORK_ERROR_FATAL text, and a null code uses 1001.
            m_MainText.SetText(AutoLineFeed(errorLog[1]));
        }
        // ログが無い.
        else
        {
            m_MainText.SetTextByKeyString("NETWORK_ERROR_FATAL", true, string.Empty);
        }

        // エラーコード.
        // ログからセット.
        if (errorLog != null && errorLog[0] != null)
        {
            m_ErrorCordText.SetText(GameString.GetString("NETWORK_ERRORCODE", false, true) + errorLog[0]);
            
        }
        // ログが無い.
        else
        {
            m_ErrorCordText.SetText(GameString.GetString("NETWORK_ERRORCODE", false, true)+"1001");
        }
    }


    /// <summary>
    /// エラー情報テキスト登録
    /// </summary>
    public void SetErrorText(string errorText)
    {
        // A null message shows empty text, and the code line is always cleared.
        if (errorText != null)
        {
            m_MainText.SetText(errorText);
        }
        else
        {
            m_MainText.SetText(string.Empty);
        }

        // エラーコード.
        m_ErrorCordText.SetText(string.Empty);
    }


    /// <summary>
    /// エラーダイアログを閉じた際のコールバックのセット
    /// </summary>
    public void SetCallback(Action callback)
    {
        // Replaces any earlier callback; passing null disables it.
        m_Callback = callback;
    }


    // ---------------
    // プライベート関数
    // ---------------
    /// <summary>
    /// 自動改行
    /// </summary>
    private string AutoLineFeed(string text)
    {
        // The verbatim literal is the four characters backslash, r, backslash, n, not a CR LF
        // pair. Only that escaped text becomes a real newline, so A\r\nB written out literally
        // turns into A, newline, B. A null text throws in Split.
        string[] textTransLine = text.Split(new string[] {@"\r\n"}, System.StringSplitOptions.None);
        string    combineText  = string.Empty;

        combineText = string.Join("\n", textTransLine);

        return combineText;
    }

    public override bool IsMoneyEnable()
    {
        return false;
    }
}
