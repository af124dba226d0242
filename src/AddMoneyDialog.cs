/*
 * Coin shop dialog offering six coin packs bought with rubies. StartOpen fills the labels from two
 * parallel arrays, where index i pairs m_RubyCount[i] rubies with m_CoinCount[i] coins. Releasing
 * Button_money01 to 06 tracks a page view, sends a one-record log array built by
 * GenerateLogDataJson, and opens the ruby-use dialog for the matching pack. Update watches whether
 * this dialog is the forefront panel and calls OnResume each time it becomes so.
 */
using UnityEngine;
using System;

public class AddMoneyDialog : DialogBase
{
    /// <summary>
    /// Sent as the integer type field of a log record. START is 0 and the rest count up, so BUTTON
    /// is 7.
    /// </summary>
    public enum LogType
    {
        START = 0, // スタート
        LEVEL,     // レベル上昇
        EXP,       // 経験値上昇
        COIN,      // 所持金上昇
        ORDER,     // 注文発生
        CAUTION,   // 警告状態
        TUTORIAL,  // チュートリアル
        BUTTON,    // ボタン押下
    };

    /// <summary>
    /// Sizes both text arrays and bounds the label loop, so both count arrays need at least this
    /// many entries.
    /// </summary>
    private const int m_MoneyButtonCount = 6;   // お金購入ボタン数

    public TextMeshHelper       m_TitleText;        // タイトル
    /// <summary>
    /// True while this dialog is the forefront panel, so OnResume fires once per arrival rather
    /// than every frame.
    /// </summary>
    private bool m_IsFocusing = false;

    public TextMeshHelper[] m_CoinCountText = new TextMeshHelper[m_MoneyButtonCount];   // コインの数
    public TextMeshHelper[] m_RubyCountText = new TextMeshHelper[m_MoneyButtonCount];   // ルビーの数

    /// <summary>
    /// Pack 1 costs 10 rubies for 10000 coins; pack 6 costs 800 rubies for 1000000 coins.
    /// </summary>
    private int[] m_CoinCount = { 10000, 51000, 105000, 220000, 580000, 1000000 };      // 各コインの数
    private int[] m_RubyCount = { 10, 50, 100, 200, 500, 800 };                         // 各ルビーの数

    protected override void StartOpen()
    {
        CountTextSet();
    }

    protected override void Open()
    {
    }

    protected override void FinishOpen()
    {
    }

    protected override void Opened()
    {
        CheckTouch();                       // タッチ状態に
    }

    protected override void StartClose()
    {
    }

    protected override void Close()
    {
    }

    protected override void FinishClose()
    {
        gameObject.SetActive(false);
    }

    protected override void Update()
    {
        base.Update();
        // Example: when another dialog opens on top, the second check clears the flag. When that
        // dialog closes and DialogAddMoney is forefront again, OnResume runs once more.
        if (!this.m_IsFocusing && Singleton<DialogManager>.I.ForefrontPanel.name == "DialogAddMoney")
        {
            this.m_IsFocusing = true;
            this.OnResume();
        }
        if (Singleton<DialogManager>.I.ForefrontPanel == null || Singleton<DialogManager>.I.ForefrontPanel.name == null || Singleton<DialogManager>.I.ForefrontPanel.name != "DialogAddMoney")
        {
            this.m_IsFocusing = false;
        }
    }

    void OnResume()
    {
    }

    public void ButtonPressed(ButtonManager iButton)
    {
    }

    public override void ButtonReleased(ButtonManager iButton)
    {
       
        string name = iButton.name;
        if (name == null)
        {
            return;
        }
        switch (name)
        {
            case "CloseButton":
                UIController.CloseDialog(base.name, null);
                return;
            case "Button_money01":
                Native.TrackPageView("/CoinShop/item01");
                // Each button logs type BUTTON with zero param and count, the same path it tracks,
                // and no acted time. The brackets make the payload a JSON array of one record.
                WebRequest.sInstance.sendLogData("[" + GenerateLogDataJson((int)LogType.BUTTON, 0, 0, "/CoinShop/item01", null) + "]");

                // Button N uses index N-1 of both arrays; for example, Button_money03 offers 100
                // rubies for 105000 coins.
                UIController.OpenUseRubyDialog(this.m_RubyCount[0], null, CautionDetailType.BUY_COIN, this.m_CoinCount[0]);
                return;
            case "Button_money02":
                Native.TrackPageView("/CoinShop/item02");
                WebRequest.sInstance.sendLogData("[" + GenerateLogDataJson((int)LogType.BUTTON, 0, 0, "/CoinShop/item02", null) + "]");

                UIController.OpenUseRubyDialog(this.m_RubyCount[1], null, CautionDetailType.BUY_COIN, this.m_CoinCount[1]);
                return;
            case "Button_money03":
                Native.TrackPageView("/CoinShop/item03");
                WebRequest.sInstance.sendLogData("[" + GenerateLogDataJson((int)LogType.BUTTON, 0, 0, "/CoinShop/item03", null) + "]");

                UIController.OpenUseRubyDialog(this.m_RubyCount[2], null, CautionDetailType.BUY_COIN, this.m_CoinCount[2]);
                return;
            case "Button_money04":
                Native.TrackPageView("/CoinShop/item04");
                WebRequest.sInstance.sendLogData("[" + GenerateLogDataJson((int)LogType.BUTTON, 0, 0, "/CoinShop/item04", null) + "]");

                UIController.OpenUseRubyDialog(this.m_RubyCount[3], null, CautionDetailType.BUY_COIN, this.m_CoinCount[3]);
                return;
            case "Button_money05":
                Native.TrackPageView("/CoinShop/item05");
                WebRequest.sInstance.sendLogData("[" + GenerateLogDataJson((int)LogType.BUTTON, 0, 0, "/CoinShop/item05", null) + "]");

                UIController.OpenUseRubyDialog(this.m_RubyCount[4], null, CautionDetailType.BUY_COIN, this.m_CoinCount[4]);
                return;
            case "Button_money06":
                Native.TrackPageView("/CoinShop/item06");
                WebRequest.sInstance.sendLogData("[" + GenerateLogDataJson((int)LogType.BUTTON, 0, 0, "/CoinShop/item06", null) + "]");

                UIController.OpenUseRubyDialog(this.m_RubyCount[5], null, CautionDetailType.BUY_COIN, this.m_CoinCount[5]);
                return;
            default:
                return;
        }
    }

	public void CountTextSet()
    {
        // Fills each pack's coin and ruby labels from the same index of the parallel arrays, then
        // sets the title from its key.
        for (int i = 0; i < m_MoneyButtonCount; i++)
        {
            m_CoinCountText[i].SetText(Util.Number2StringComma(m_CoinCount[i]));
            m_RubyCountText[i].SetText(Util.Number2StringComma(m_RubyCount[i]));
        }

        m_TitleText.SetTextByKeyString("COINSHOP");
    }

    public override bool IsMoneyEnable()
    {
        return false;
    }

    public static string GenerateLogDataJson(int type, int param, int count, string detail, string actedAt)
    {
        int tstamp = 0;
        // A null or empty actedAt leaves the timestamp at 0. Otherwise the parsed time is
        // converted to UTC and counted in whole seconds from the Unix epoch, with the cast
        // dropping any fraction, so a time 90.5 seconds after the epoch gives 90.
        if (!String.IsNullOrEmpty(actedAt))
        {
            tstamp = (int)(DateTime.Parse(actedAt).ToUniversalTime() - new DateTime(1970, 1, 1, 0, 0, 0, System.DateTimeKind.Utc)).TotalSeconds;
        }
        // The record is built by string concatenation: detail is placed between quotes as given,
        // and the numeric fields are written bare.
        string json = "{\"userId\":" + PlayerController.GetUserId()
            + ",\"type\":" + type
            + ", \"param\":" + param
            + ", \"count\":" + count
            + ", \"detail\":\"" + detail
            + "\", \"actedAt\":" + tstamp
            + "}";
        return json;
    }
}
