using UnityEngine;

namespace EventArgument
{
    // 種別
    public enum EEventType
    {
        /// <summary>
        /// Zero is the invalid value, so an unset field reads as EET_None.
        /// </summary>
        EET_None = 0,           // 無効な値
        EET_Snoopy = 1,         // スヌーピー
        EET_Funassyi = 2,       // フナッシー
        EET_PKids = 3,          // Pキッズ
        /// <summary>
        /// Values jump to 100 and 199 rather than following on, so numbers between are unassigned.
        /// </summary>
        EET_CynolorCoin = 100,   // わえがめ-
        EET_CynolorCoin_RESERVE = 199, // わえがめ-絵本イベント
    }


    // お客さん種別
    public enum ECustomerType
    {
        ECT_None = 0,    // ご反応なし
        ECT_Customer1,  // 子供
        ECT_Customer2,  // 大きい人
        /// <summary>
        /// ECT_MAX is 3 and counts ECT_None too.
        /// </summary>
        ECT_MAX
    }

    public enum EEventCurrencyFunctionType
    {
        /// <summary>
        /// Spending reasons sit below 100 and gains start at 100, so the sign of the change follows
        /// from the range.
        /// </summary>
        EECFT_None = 0,
        EECFT_SpendByBuyBuilding = 1,  //建物の購入代
        EECFT_SpendByGM = 2,           //ゲームマスタ操作
        EECFT_GainByOrderPresent = 100,//支給
        EECFT_GainByPresentBox = 101,  //プレゼントボックスの受取
        EECFT_GainByGM = 102,          //ゲームマスタ操作
    }

    // 体種別
    public enum ECustomerPartType
    {
        ECPT_FullBody = 0,  // 全体
        ECPT_NormalEye,     // 目がノーマル
        ECPT_HappyEye,      // 目がハッピー
    }
}
