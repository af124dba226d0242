/*
 * Teaches the axe and then the pickaxe. It waits until the AX item is obtained and speaks only if
 * a shop dialog is open. It then points at a tree's popup, the AX button inside it and the tree on
 * the field; with no axe or no tree it goes straight to the same three pickaxe steps on a rock.
 * OnGoCat moves on when the matching target is destroyed. OnPopUpClose goes back to the first step
 * of a branch when its popup closes partway through, so the arrows start over.
 */
using UnityEngine;

/// <summary>
/// 斧
/// </summary>
public class Tutorial_Ax : TutorialBase2<Tutorial_Ax>
{
    private enum StateList
    {
        WAIT_GET_AX,
        MSG0,
        AX0,
        AX1,
        AX2,
        WAIT,
        
        PICKAXE0,
        PICKAXE1,
        PICKAXE2,
    }

    private Transform tree;
    private Transform rock;

    public readonly static Vector2Int RockCoord = new Vector2Int(19, 7);
    public readonly static Vector2Int TreeCoord = new Vector2Int(16, 7);

    public void WAIT_GET_AX()
    {
        // 特別アイテムを確実に入手させる
        OrderIsland1CharaManager.SetCertainlyGetSpecialItem();

        WaitGetItem(ItemList.AX);
    }

    public void MSG0()
    {
        SaveProgress();

        // ショップを開いている時は、台詞を言わせる
        if (TutorialUtility.IsOpeningShopDialog())
        {
            Speech(Tutorial.SpeechCatType.CAT, 13, 0, true);
        }
        else
        {
            NextTutorial();
        }
    }

    public void AX0()
    {
        SaveProgress();

        tree = TutorialUtility.GetTree();
        // Without an axe, or without a tree, the axe steps are skipped and the pickaxe branch
        // starts.
        if (PlayerController.GetItemCount(ItemList.AX) <= 0 ||
            tree == null)
        {
            MoveTutorial((int)StateList.PICKAXE0);
            return;
        }

        // 念の為、チュートリアルに都合がいい状態にカメラを移動
        MoveCamera(tree.position + new Vector3(0.0f, 5.0f, 0.0f), NEAR_CAMERA_SIZE);

        ActiveArrowAndWaitPopupOpen(Tutorial.PopupType.AX, tree, new Vector3(0.0f, 5.0f, -1.0f));
    }

    public void AX1()
    {
        ActiveArrowOnPopupItemAndWait(Tutorial.PopupType.AX, "AX");
    }

    public void AX2()
    {
        ActiveArrowOnField(tree, new Vector3(0.0f, 5.0f, -1.0f));
    }

    public void WAIT()
    {
        SaveProgress();
        NextTutorial(1);
    }

    public void PICKAXE0()
    {
        SaveProgress();

        rock = TutorialUtility.GetRock();
        // If there is no pickaxe or no rock, the tutorial ends here.
        if (PlayerController.GetItemCount(ItemList.PICKAX) <= 0 ||
            rock == null)
        {
            QuitTutorial();
            return;
        }

        MoveCamera(rock.position, NEAR_CAMERA_SIZE);
        
        ActiveArrowAndWaitPopupOpen(Tutorial.PopupType.PICKAXE, rock);
    }

    public void PICKAXE1()
    {
        ActiveArrowOnPopupItemAndWait(Tutorial.PopupType.PICKAXE, "PICKAX");
    }

    public void PICKAXE2()
    {
        ActiveArrowOnField(rock);
    }

    public override void OnGoCat(string type)
    {
        base.OnGoCat(type);

        // Example: at AX1 (3), TREEDESTROY moves to WAIT; the same event at PICKAXE1 is ignored.
        // ROCK ends the tutorial only between PICKAXE0 and PICKAXE2.
        if (type == "TREEDESTROY" &&
            (int)StateList.AX0 <= Progress &&
            Progress <= (int)StateList.AX2)
        {
            MoveTutorial((int)StateList.WAIT);
        }
        else if (type == "ROCK" &&
            (int)StateList.PICKAXE0 <= Progress &&
            Progress <= (int)StateList.PICKAXE2)
        {
            QuitTutorial();
        }
    }

    public override void OnPopUpClose(Tutorial.PopupType type)
    {
        base.OnPopUpClose(type);

        if (type == Tutorial.PopupType.AX)
        {
            // The strict lower bound leaves AX0 alone; from AX1 or AX2, closing the popup returns
            // to AX0 so the arrow points at the tree again.
            if ((int)StateList.AX0 < Progress && Progress <= (int)StateList.AX2)
            {
                MoveTutorial((int)StateList.AX0);
            }
        }
        else if (type == Tutorial.PopupType.PICKAXE)
        {
            if ((int)StateList.PICKAXE0 < Progress &&
                Progress <= (int)StateList.PICKAXE2)
            {
                MoveTutorial((int)StateList.PICKAXE0);
            }
        }
    }

    public override bool IsAbort()
    {
        // 1 <= Progress exempts WAIT_GET_AX, where the player may not have either tool yet.
        if (PlayerController.GetItemCount(ItemList.AX) == 0 &&
            PlayerController.GetItemCount(ItemList.PICKAX) == 0 &&
            1 <= Progress)
        {
            return true;
        }

        return false;
    }
}
