/*
 * Walks the player through buying a cat from the DRARIVAN shop entry, follows the new cat with the
 * camera until it appears, and ends with a speech. OnPurchaseNewCat stores the first purchased
 * Character in cat and jumps Progress to TRACKING after 0.1 seconds. From then on Update calls
 * _TrackingCamera every frame; it waits for the cat's GameObject to become active and meanwhile
 * passes taps on to any balloon they hit. The gotoMSG2 flag makes the hand-off to MSG2 happen
 * once. IsAbort reports true when four or more cats are owned before buying, or when cat is
 * missing once tracking has begun.
 */
using UnityEngine;

public class Tutorial_AddCat : TutorialBase2<Tutorial_AddCat>
{
    /// <summary>
    /// Set when the cat is first seen active, so _TrackingCamera schedules MSG2 a single time even
    /// though Update keeps calling it.
    /// </summary>
    private bool gotoMSG2;
    
    private Character cat;

    enum StateList
    {
        MSG1,

        SHOP0,
        SHOP1,
        WAIT,
        
        TRACKING,

        MSG2,

        DELAY,
    }

    public void WAIT0()
    {

    }
    
    public void MSG1()
    {
        SaveProgress();
        Speech(Tutorial.SpeechCatType.AKINDO, 3, 0, true);
    }

    public void SHOP0()
    {
        SetArrowOnShopButtonAndWait(ShopType.DRARIVAN);
    }

    public void SHOP1()
    {
        SetArrowOnShopItemAndWait("DRARIVAN", true, false, false, false);
    }

    public void WAIT()
    {
    }

    public override void OnPurchaseNewCat(Character chara)
    {
        // Only the first purchase is tracked; a cat bought after that leaves cat and Progress
        // unchanged.
        if (cat == null)
        {
            cat = chara;

            MoveTutorial((int)StateList.TRACKING, 0.1f);
        }
    }

    public void TRACKING()
    {
        if (cat == null) { return; }
        SaveProgress();

        // The camera follows the cat's balloon when there is one, otherwise the cat itself.
        Transform balloon = TutorialUtility.GetCatBalloon();
        if (balloon == null)
        {
            balloon = cat.transform;
        }

        StartCameraTracking(balloon, Vector2.zero, false);
    }

    private void _TrackingCamera()
    {
        if (cat == null ||
            (int)StateList.TRACKING != Progress)
        {
            return;
        }

        if (gotoMSG2)
        {
            return;
        }

        // Touch is turned off on every frame in which the cat is still inactive, and turned back
        // on in the frame it becomes active.
        TouchController.m_TouchableFlag = false;
        if (cat.gameObject.activeSelf)
        {
            TouchController.m_TouchableFlag = true;
            gotoMSG2 = true;
            StopCameraTracking();

            MoveTutorial((int)StateList.MSG2, 2.0f);
        }

        // Also runs in the frame that schedules MSG2, so a tap in that frame still reaches a
        // balloon.
        _BreakBallon();
    }

    protected override void Update()
    {
        base.Update();

        _TrackingCamera();
    }

    private void _BreakBallon()
    {
        Vector3 pos;
        TouchPhase phase;
        // Only the first touch, or a left mouse press in the frame it happens, is read; the mouse
        // case counts as Began, so a held button does not trigger again.
        if (Input.touchCount > 0)
        {
            var _tch = Input.GetTouch(0);
            phase = _tch.phase;
            pos = Input.GetTouch(0).position;
        }
        else if (Input.GetMouseButtonDown(0))
        {
            phase = TouchPhase.Began;
            pos = Input.mousePosition;
        }
        else
        {
            return;
        }

        if (phase != TouchPhase.Began)
        {
            return;
        }

        // Rayをフィールドにあたるようにする.
        Ray ray = GameCamera.GetRay(pos);
        // The first hit that carries a BalloonAnimationManager is touched and the loop stops; hits
        // without one are skipped.
        foreach (var hit in Physics.RaycastAll(ray))
        {
            BalloonAnimationManager btobj = hit.transform.gameObject.GetComponent<BalloonAnimationManager>();
            if (btobj == null)
            {
                continue;
            }

            btobj.TouchBalloon();
            break;
        }
    }

    public void MSG2()
    {
        SaveProgress();
        Speech(Tutorial.SpeechCatType.CAT, 9, 0, true);
    }

    public void DELAY()
    {
        SaveProgress();
        NextTutorial(1);
    }

    public override bool IsAbort()
    {
        // Example: at SHOP1 (value 2) with four cats owned this is true; from WAIT onward this
        // check no longer applies.
        if (Progress <= (int)StateList.SHOP1 &&
            PlayerController.GetAllCatCount() >= 4)
        {
            return true;
        }
        if ((int)StateList.TRACKING <= Progress &&
            cat == null)
        {
            return true;
        }

        return false;
    }

    public static void DebugSkip()
    {
        PlayerController.AddAllCatCount(1);
    }
}
