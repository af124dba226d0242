/*
 * Once the flower book function is unlocked and the player either owns the flower book or has
 * finished SearchSeed, it shows merchant speech 47 and then puts an arrow on the flower book in
 * the shop. SPEECH47 and SHOP0 each skip ahead when the book is already owned, so an owner passes
 * through without being prompted. The same ownership check appears in three places: it looks for
 * any transform from GetFlowerBookTransforms named like the FLORISTFLOWERBOOK item.
 */
using UnityEngine;

public class Tutorial_FlowerBook : TutorialBase2<Tutorial_FlowerBook>
{
    public enum StateList
    {
        WAIT_END_FLOWER_TUTORIAL,
        SPEECH47,
        SHOP0,
    }

    /*
     * [花関係] 進捗を見る
     */
    public void WAIT_END_FLOWER_TUTORIAL()
    {
    }

    /*
     * セリフ:47
     * おっ！お花好きさんニャン？
     * それニャらこれだにゃ！
     */
    public void SPEECH47()
    {
        // -セーブする
        // --花図鑑の所持状態を見る
        SaveProgress();
        bool hasFlowerBook = false;
        // An enum member's ToString returns its name, so this matches transforms named
        // FLORISTFLOWERBOOK.
        string flowerBookID = ItemList.FLORISTFLOWERBOOK.ToString();
        foreach (Transform flowerBook in GameController.GetFlowerBookTransforms())
        {
            if (flowerBook.name == flowerBookID)
            {
                hasFlowerBook = true;
                break;
            }
        }

        // -持ってなかったら進行
        if (!hasFlowerBook)
        {
            Speech(Tutorial.SpeechCatType.AKINDO, 47, 0f, true);
        }
        // -持っていたらスキップ
        else
        {
            NextTutorial(0.0f);
        }
    }

    /*
     * ショップメニューに矢印
     * 花図鑑をタップするのを待つ
     * 
     * 「これがそれだニャ」
     */
    public void SHOP0()
    {
        // -セーブする
        // --花図鑑の所持状態を見る
        SaveProgress();
        bool hasFlowerBook = false;
        string flowerBookID = ItemList.FLORISTFLOWERBOOK.ToString();
        foreach (Transform flowerBook in GameController.GetFlowerBookTransforms())
        {
            if (flowerBook.name == flowerBookID)
            {
                hasFlowerBook = true;
                break;
            }
        }
        // -持ってなかったら進行
        if (!hasFlowerBook)
        {
            SetArrowOnShopItemAndWait(ItemList.FLORISTFLOWERBOOK.ToString(), false);
        }
        // -持っていたらスキップ
        else
        {
            NextTutorial(0.0f);
        }
    }

    /*
     * ベース
     */
    protected override void Update()
    {
        base.Update();
        switch (Progress)
        {
            case 0:
                // -フラワーブックが解禁
                if (FunctionController.I.IsFunctionUnlocked(FunctionType.FLOWERBOOK))
                {
                    // Progress 0 rechecks ownership on every Update while the function is
                    // unlocked.
                    bool hasFlowerBook = false;
                    string flowerBookID = ItemList.FLORISTFLOWERBOOK.ToString();
                    foreach (Transform flowerBook in GameController.GetFlowerBookTransforms())
                    {
                        if (flowerBook.name == flowerBookID)
                        {
                            hasFlowerBook = true;
                            break;
                        }
                    }

                    // Owning the book or having finished SearchSeed is enough, but the unlock
                    // alone is not.
                    if (hasFlowerBook || TutorialController.IsTutorialEnd("SearchSeed"))
                    {
                        NextTutorial(0.0f);
                    }
                }
                break;
        }
    }
}
