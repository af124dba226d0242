/*
 * Guides the player to buy a BANANATREE from the CROP shop and confirm it with the decide button.
 * SKIP0 continues to MSG0 only when no banana tree exists, and quits otherwise. When a tree starts
 * growing, OnTreeGrowStart sets quit, which IsAbort reports.
 */
using UnityEngine;

public class Tutorial_Banana : TutorialBase2<Tutorial_Banana>
{
    private enum StateList
    {
        SKIP0,
        MSG0,
        SHOP0,
        SHOP1,
        SHOP2,
    }

    private bool quit = false;

    private TreeManager bananaTree = null;

    /// <summary>
    /// すでに水を上げ始めているか、1つでも収穫しているかを判定。
    /// </summary>
    private static bool _IsWatered(TreeManager tree)
    {
        // && binds tighter than ||, so this is true when the state is neither NONE nor WAIT, or
        // when there has been at least one harvest whatever the state.
        return tree.m_State != TreeManager.TreeState.NONE && tree.m_State != TreeManager.TreeState.WAIT || tree.m_HarvestCount > 0;
    }

    public void SKIP0()
    {
        // バナナの木が無い
        var banana_tree = TutorialUtility.GetMostGrowthBananaTree();
        if (banana_tree == null)
        {
            MoveTutorial((int)StateList.MSG0);
        }
        else
        {
            QuitTutorial();
        }
    }

    public void MSG0()
    {
        Speech(Tutorial.SpeechCatType.AKINDO, "TREE1", 0, true);
    }

    public void SHOP0()
    {
        SaveProgress();
        SetArrowOnShopButtonAndWait(ShopType.CROP);
    }

    public void SHOP1()
    {
        SetArrowOnShopItemAndWait("BANANATREE", true, false, false, false);
    }

    public void SHOP2()
    {
        WaitDecideButton("BANANATREE");
    }

    public override bool IsAbort()
    {
        return quit;
    }

    private bool _IfQuit()
    {
        if (quit)
        {
            QuitTutorial();
        }
        return quit;
    }

    /// <summary>
    /// The tree argument is not checked, so growth starting on any tree sets the flag.
    /// </summary>
    public override void OnTreeGrowStart(TreeManager tree)
    {
        // 生育が始まったら中断
        quit = true;
    }
}
