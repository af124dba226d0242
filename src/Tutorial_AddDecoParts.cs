/*
 * Gives the player one TRAMPOLINE box item, then leads them through a speech to the CROP shop
 * button and to that item's entry. ADD_DECOPARTS adds the item to the box list and to the shop's
 * yet count before it advances.
 */
using UnityEngine;

/// <summary>
/// デコパーツ関数とチュートリアル関数の分岐用
/// </summary>
public class Tutorial_AddDecoParts : TutorialBase2<Tutorial_AddDecoParts>
{
    private enum StateList
    {
        ADD_DECOPARTS   = 0,
        MSG0            = 1,
        SHOP0           = 2,
        SHOP1           = 3,
    }

    /// <summary>
    /// Public and static because Tutorial_Decoparts finds the placed decoration by this item's
    /// name.
    /// </summary>
    public static readonly ItemList targetDecoparts = ItemList.TRAMPOLINE;

    public void ADD_DECOPARTS()
    {
        PlayerController.AddBoxItemList(targetDecoparts, 1);
        ShopLevelController.AddYetCountItem(targetDecoparts, 1);
        NextTutorial();
    }
    
    public void MSG0()
    {
        SaveProgress();
        Speech(Tutorial.SpeechCatType.AKINDO, 9, 0, true);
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
