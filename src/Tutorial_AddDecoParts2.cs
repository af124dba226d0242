/*
 * Follows the same flow as Tutorial_AddDecoParts with STREETLIGHT as the item. One item is added
 * to the box list and to the shop's yet count, then the player is pointed to the CROP shop button
 * and to that item's entry. Progress is saved in SHOP0, after the shop arrow is set.
 */
using UnityEngine;
/// <summary>
/// デコパーツ関数とチュートリアル関数の分岐用
/// </summary>
public class Tutorial_AddDecoParts2 : TutorialBase2<Tutorial_AddDecoParts2>
{
    private enum StateList
    {
        ADD_DECOPARTS = 0,
        MSG0 = 1,
        SHOP0 = 2,
        SHOP1 = 3,
    }
    public static readonly ItemList targetDecoparts = ItemList.STREETLIGHT;

    public void ADD_DECOPARTS()
    {
        PlayerController.AddBoxItemList(targetDecoparts, 1);
        ShopLevelController.AddYetCountItem(targetDecoparts, 1);
        NextTutorial();
    }

    public void MSG0()
    {
        Speech(Tutorial.SpeechCatType.AKINDO, 16, 0, true);
    }

    public void SHOP0()
    {
        SetArrowOnShopButtonAndWait(ShopType.CROP);
        SaveProgress();
    }

    public void SHOP1()
    {
        SetArrowOnShopItemAndWait(targetDecoparts.ToString(), true, false, false, false);
    }
}
