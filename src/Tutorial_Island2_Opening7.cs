/*
 * Plays two AKINDO speeches and then points the player to the building shop button and the cruise
 * ship extension item.
 */
using UnityEngine;
using static Tutorial;

public class Tutorial_Island2_Opening7 : TutorialBase2<Tutorial_Island2_Opening7>
{
    public enum StateList
    {
        AKINDOSPEECH52, //アキンドー船拡張について
        AKINDOSPEECH53, //アキンドー船拡張について
        WAIT_TAP_SHOP_BUTTON, //ビルボタンを指し示す
        WAIT_TAP_SHOP_ITEM, //船拡張ボタンを指し示す
    }
    public static Tutorial_Island2_Opening7 sInstance = null;

    public void AKINDOSPEECH52()
    {
        SaveProgress();
        Speech(SpeechCatType.AKINDO, 52, 0f, true);
    }
    public void AKINDOSPEECH53()
    {
        SaveProgress();
        Speech(SpeechCatType.AKINDO, 53, 0f, true);
    }
    public void WAIT_TAP_SHOP_BUTTON()
    {
        SaveProgress();
        SetArrowOnShopButtonAndWait(ShopType.BUILDING);
    }
    public void WAIT_TAP_SHOP_ITEM()
    {
        // Each flag passed here is the reverse of the one in the donut shop purchase step.
        SetArrowOnShopItemAndWait(ItemList.CRUISESHIP_EXTEND.ToString(), false, true, true, false);
    }
}
