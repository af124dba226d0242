/*
 * Chops down an obstacle tree passed in as a GameObject. The tree is reserved for destruction
 * before any movement. The character runs to it and moves 1.2 units to whichever side of the tree
 * it already stands on. It plays one Chop with SetChopAction fired at callback points 3, 9 and 15,
 * makes the tree fall, reacts, and walks back to where it stood after the first run.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using CallbackInfo = CharacterAnimeManager.CALLBACK_INFO;

public class CharacterState_TreeDestroy : CharacterStateBase
{
    public CharacterState_TreeDestroy(Character chara, CharacterAnimeManager anime, object param, bool resume) :
        base(chara, anime, CharacterState.TreeDestroy, CharacterStateType.Work)
    {
    }

    public override IEnumerator Routine(object param, bool resumed)
    {
        GameObject treeObject = (GameObject)param;

        ObstacleTreeManager tree = treeObject.GetComponent<ObstacleTreeManager>();
        ObjectManager objManager = treeObject.GetComponent<ObjectManager>();

        tree.DestroyReserve();

        GotoRunning(objManager, new Vector2Int[] { new Vector2Int(0, 0), new Vector2Int(1, 1) });
        yield return null;

        // Taken after the run to the tree, so this is the return point for the final walk.
        Vector3 resumePosition = GetPosition();

        Vector3 treePosition = treeObject.transform.localPosition;

        // Example: tree at x=2 and character at x=0 gives -1.2, so the character stands left of
        // the tree.
        Vector3 pos = new Vector3(treePosition.x < GetPosition().x ? 1.2f : -1.2f, 1, 1);
        pos = NormalizePosition(pos);

        GotoRunningLiner(objManager.transform.localPosition + pos);
        yield return null;

        Action chopAction = () =>
        {
            tree.SetChopAction();
        };

        CallbackInfo[] callbacks = new CallbackInfo[]
        {
            new CallbackInfo(3, chopAction),
            new CallbackInfo(9, chopAction),
            new CallbackInfo(15, chopAction)
        };
        PlayAnimeAsync(CharaAnime.Chop, callbacks);
        yield return null;

        // True when the character is right of the tree.
        tree.SetFallsDownAction(GetPosition().x > tree.transform.localPosition.x);
        RunAsyncAndBlockedResume(GladOrFarmCare());

        yield return null;

        GotoWalkLiner(resumePosition);
        yield return null;
    }
}
