/*
 * Shows the player how to water the most grown banana tree. The tree is looked up on start and on
 * resume. SKIP0 quits when there is no tree, or when it is already watered or harvested; otherwise
 * the camera moves to it, a dialog explains watering, and arrows point in turn at the tree popup,
 * its WateringCan button and the tree on the field. OnPopUpOpen switches bananaTree to the
 * BANANATREE the player actually tapped, and OnPopUpClose goes back to WATERING0 when the popup
 * closes partway through. quit is set when any tree starts growing; each step checks it through
 * _IfQuit, and IsAbort reports it.
 */
using UnityEngine;

/// <summary>
/// 水やり
/// </summary>
public class Tutorial_BananaWatering : TutorialBase2<Tutorial_BananaWatering>
{
    private enum StateList
    {
        SKIP0,
        ANIME0,
        WATERING0,
        WATERING1,
        WATERING2,
        WAIT,
    }

    private bool quit = false;

    private TreeManager bananaTree = null;

    public override void OnTutorialStart()
    {
        _Initialize();
    }

    /// <summary>
    /// The field starts out null here as well, so the same lookup runs whatever the resumed
    /// progress is.
    /// </summary>
    public override void OnTutorialResume(int progress)
    {
        _Initialize();
    }

    private void _Initialize()
    {
        bananaTree = TutorialUtility.GetMostGrowthBananaTree();
    }

     /// <summary>
    /// すでに水を上げ始めているか、1つでも収穫しているかを判定。
    /// </summary>
    private static bool _IsWatered(TreeManager tree)
    {
        return tree.m_State != TreeManager.TreeState.NONE && tree.m_State != TreeManager.TreeState.WAIT || tree.m_HarvestCount > 0;
    }

    public void SKIP0()
    {
        // バナナの木が無い
        if (bananaTree == null)
        {
            QuitTutorial();
            return;
        }

        // すでに水を上げ始めているか、1つでも収穫しているかを判定。
        if (_IsWatered(bananaTree))
        {
            QuitTutorial();
            return;
        }

        MoveTutorial((int)StateList.ANIME0);
    }

    public void ANIME0()
    {
        if (_IfQuit())
        {
            return;
        }

        MoveCamera(bananaTree.transform.position);
        OpenDialog("WATERINGTUTORIALTITLE1", "WATERINGTUTORIALCOMMENT1", "TutorialAnime_Banana", "Tutorial_Banana");
    }

    public void WATERING0()
    {
        SaveProgress();

        if (_IfQuit())
        {
            return;
        }
        ActiveArrowAndWaitPopupOpen(Tutorial.PopupType.TREE, bananaTree.transform, new Vector3(0, 1.5f, 0));
    }

    public void WATERING1()
    {
        if (_IfQuit())
        {
            return;
        }
        ActiveArrowOnPopupItemAndWait(Tutorial.PopupType.TREE, "WateringCan");
    }

    public void WATERING2()
    {
        if (_IfQuit())
        {
            return;
        }
        ActiveArrowOnField(bananaTree.transform);
    }

    public void WAIT()
    {
    }

    public override void OnPopUpOpen(Tutorial.PopupType type, string name)
    {
        base.OnPopUpOpen(type, name);

        var hitObj = TouchController.sInstance.HitObj;
        // A Unity object converts to bool, so this skips both a null reference and a destroyed
        // object.
        if (hitObj)
        {
            var tree = hitObj.GetComponent<TreeManager>();
            // Only a tree whose object is named BANANATREE replaces the target, so opening another
            // tree's popup keeps the earlier one.
            if (tree != null && tree.name == "BANANATREE")
            {
                bananaTree = tree;
            }
        }
    }

    public override void OnPopUpClose(Tutorial.PopupType type)
    {
        base.OnPopUpClose(type);

        // Closing the popup at WATERING1 or WATERING2 returns to WATERING0 to point at the tree
        // again; at WAIT nothing happens.
        if (Progress == (int)StateList.WATERING1
        ||  Progress == (int)StateList.WATERING2)
        {
            MoveTutorial((int)StateList.WATERING0);
        }
    }

    public override bool IsAbort()
    {
        return quit;
    }

    private bool _IfQuit()
    {
        // Quits as well as returning the flag, so a caller only needs to return when it gets true.
        if (quit)
        {
            QuitTutorial();
        }
        return quit;
    }

    public override void OnTreeGrowStart(TreeManager tree)
    {
        // 生育が始まったら中断
        quit = true;
    }
}
