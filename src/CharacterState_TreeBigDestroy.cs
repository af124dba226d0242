/*
 * Chops down a large obstacle tree passed in as a GameObject. The tree is reserved for destruction
 * first. The character runs to it and steps to the side it already stands on. It plays Chop, then
 * FarmCare, then Chop again, and each Chop calls SetChopAction at callback points 3, 9 and 15. The
 * tree is then told to fall, the character reacts, and it walks back to the spot it reached after
 * the first run.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using CallbackInfo = CharacterAnimeManager.CALLBACK_INFO;

public class CharacterState_TreeBigDestroy : CharacterStateBase
{
    public CharacterState_TreeBigDestroy(Character chara, CharacterAnimeManager anime, object param, bool resume) :
        base(chara, anime, CharacterState.TreeBigDestroy, CharacterStateType.Work)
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

        // Captured after the first run, so the final walk returns to this spot near the tree
        // rather than to where the state began.
        Vector3 resumePosition = GetPosition();

        Vector3 treePosition = treeObject.transform.localPosition;

        // The side follows the character. With the tree at x=3 and the character at x=5 the offset
        // is +1.2, so the character stands near x=4.2 before normalizing.
        Vector3 pos = new Vector3(treePosition.x < GetPosition().x ? 1.2f : -1.2f, 1, 1);
        pos = NormalizePosition(pos);

        GotoRunningLiner(objManager.transform.localPosition + pos);
        yield return null;

        Action chopAction = () =>
        {
            tree.SetChopAction();
        };

        // One callback array serves both Chop plays, so the tree gets three chop calls per play.
        CallbackInfo[] callbacks = new CallbackInfo[]
        {
            new CallbackInfo(3, chopAction),
            new CallbackInfo(9, chopAction),
            new CallbackInfo(15, chopAction)
        };
        PlayAnimeAsync(CharaAnime.Chop, callbacks);
        yield return null;

        {
            PlayAnimeAsync(CharaAnime.FarmCare);
            yield return null;
        }

        PlayAnimeAsync(CharaAnime.Chop, callbacks);
        yield return null;

        // Passes whether the character stands to the right of the tree when it falls.
        tree.SetFallsDownAction(GetPosition().x > tree.transform.localPosition.x);
        RunAsyncAndBlockedResume(GladOrFarmCare());

        yield return null;

        GotoWalkLiner(resumePosition);
        yield return null;

    }
}
