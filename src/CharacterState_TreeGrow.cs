/*
 * Waters every growing tree of one item type. TreeManager.GetGrowingTree gives treeSet, and
 * nonWateredTree is a working copy of the trees still to visit. Each pass picks the nearest tree
 * that is still growing and removes it from the copy. It moves to a side spot, running when far
 * and walking when near, and waters the tree if it is still growing. When it is the only tree in
 * the set, the character walks around it and waters it again. An empty copy is refilled from
 * treeSet, and the loop ends once treeSet is empty, the same condition that fires the
 * GladAndQuitRoutine interrupt.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class CharacterState_TreeGrow : CharacterStateBase
{
    /// <summary>
    /// The two standing spots, to the right and to the left of a tree, used for both the move and
    /// the distance test.
    /// </summary>
    private static readonly Vector3[] moveOffset = new Vector3[]
    {
        new Vector3(1.2f, 1.0f, 1.0f),
        new Vector3(-1.2f, 1.0f, 1.0f)
    };

    /// <summary>
    /// Filled from the param on each Routine run and passed to GetGrowingTree.
    /// </summary>
    private ItemList targetItem;
    private TreeManager currentTargetTree;
    /// <summary>
    /// Its Count drives loop exit, the single-tree pacing and _IsCompleted, while removals happen
    /// only on the copy.
    /// </summary>
    private HashSet<TreeManager> treeSet;

    public CharacterState_TreeGrow(Character chara, CharacterAnimeManager anime, object param, bool resume) :
        base(chara, anime, CharacterState.TreeGrow, CharacterStateType.Work)
    {
        RegisterInterrupt(_IsCompleted, GladAndQuitRoutine);
    }

    private static bool _IsGrowingState(TreeManager tree)
    {
        TreeManager.TreeState treeState = tree.m_State;
        // Relies on the enum order: every state from Step1 to Step3 counts as growing.
        return TreeManager.TreeState.Step1 <= treeState && treeState <= TreeManager.TreeState.Step3;
    }

    public override IEnumerator Routine(object param, bool resumed)
    {
        // The param arrives as a boxed int, so it is unboxed first and then cast to the enum.
        targetItem = (ItemList)(int)param;

        currentTargetTree = null;
        treeSet = TreeManager.GetGrowingTree(targetItem);
        List<TreeManager> nonWateredTree = new List<TreeManager>(treeSet);

        // On resume the character is placed directly beside a random growing tree, at one of four
        // corner offsets picked together by one index. With no trees it goes to map coordinate
        // (14, 6).
        if (resumed)
        {
            if (treeSet.Count > 0)
            {
                TreeManager[] Trees = new TreeManager[treeSet.Count];
                treeSet.CopyTo(Trees);

                Vector3 pos = Trees[UnityEngine.Random.Range(0, Trees.Length)].transform.localPosition;
                float[] adj_x = new float[4] { -1.0f, 1.0f, 1.0f, -1.0f };
                float[] adj_y = new float[4] { 1.5f, 1.5f, 0.5f, 0.5f };
                int pp = UnityEngine.Random.Range(0, adj_x.Length);
                SetNormalizePosition(pos + new Vector3(adj_x[pp], adj_y[pp], 0.0f));
            }
            else
            {
                SetPosition(MapController.sInstance.GetPositionByCoord(14, 6));
            }
        }

        while (true)
        {
            currentTargetTree = null;
            float nearTreeDistance = float.MaxValue;
            Vector3 pos = GetPosition();

            int nearTreeIndex = -1;
            for (int i = 0; i < nonWateredTree.Count; i++)
            {
                TreeManager tree = nonWateredTree[i];

                if (!_IsGrowingState(tree))
                {
                    // Trees that stopped growing are dropped, and i-- keeps the following element
                    // from being skipped.
                    nonWateredTree.RemoveAt(i--);
                    continue;
                }

                // Squared distance from the nearer of two spots offset by ±1.2 in x and 1 in y.
                // With pos=(2,0,0) and tree at (0,0,0), the candidates are (0.8,1) giving 1.64 and
                // (3.2,1) giving 11.24, so 1.64 is used.
                float distance = Mathf.Min((pos + new Vector3(-1.2f, 1.0f) - tree.transform.localPosition).sqrMagnitude,
                                           (pos + new Vector3(1.2f, 1.0f) - tree.transform.localPosition).sqrMagnitude);
                // The comparison uses <=, so on a tie the earlier tree in the list stays chosen.
                if (nearTreeDistance <= distance)
                {
                    continue;
                }
                nearTreeIndex = i;
                nearTreeDistance = distance;
                currentTargetTree = tree;
            }

            if (nearTreeIndex >= 0)
            {
                // Removing the winner keeps it from being picked again until the list is refilled.
                nonWateredTree.RemoveAt(nearTreeIndex);
            }

            if (currentTargetTree == null)
            {
                // 木の配置と配置数が変更された場合への対策
                if (treeSet.Count == 0)
                {
                    break;
                }
                nonWateredTree.Clear();
                nonWateredTree.AddRange(treeSet);
                yield return null;
            }
            else
            {
                ObjectManager objManager = currentTargetTree.GetComponent<ObjectManager>();
                RegisterMoveTarget(objManager);
                // 100 is a squared distance, so the character runs only when the nearest spot is
                // more than 10 units away.
                if (nearTreeDistance > 100.0f)
                {
                    GotoRunning(objManager, moveOffset);
                }
                else
                {
                    // WALKで目的地に行くパターン
                    GotoWalk(objManager, moveOffset);
                }
                yield return null; // 移動中は進捗を保留する

                // Checked again after the move because the tree can leave its growing state while
                // the character travels.
                if (_IsGrowingState(currentTargetTree))
                {
                    RunAsyncAndBlockedResume(Watering(currentTargetTree));
                    yield return null; // 水やり中は他の状態に遷移しても死ぬことは無い
                }

                UnregisterMoveTarget();

                // Pacing happens only for a sole remaining tree that still grows.
                if (_IsGrowingState(currentTargetTree) && treeSet.Count == 1)
                {
                    // 1本でラストの植物だったらウロウロする
                    Vector3 offset = GetPosition() - currentTargetTree.transform.localPosition;
                    // Mirroring x sends the character to the opposite side of the tree, by way of
                    // a point 1.6 up in y and z. The second mirror brings it back by way of a
                    // point 0.4 up.
                    offset.x = -offset.x;
                    Vector3 treePosition = currentTargetTree.transform.localPosition;
                    GotoWalkLiner(new Vector3[]
                    {
                    treePosition + new Vector3(0.0f, 1.6f, 1.6f),
                    treePosition + offset
                    });
                    yield return null;

                    RunAsyncAndBlockedResume(Watering(objManager));
                    yield return null; // 水やり中は他の状態に遷移しても死ぬことは無い

                    offset.x = -offset.x;
                    GotoWalkLiner(new Vector3[]
                    {
                    treePosition + new Vector3(0.0f, 0.4f, 0.4f),
                    treePosition + offset
                    });
                    yield return null;
                }
            }
        }
    }

    private bool _IsCompleted()
    {
        // False before Routine sets treeSet, so the interrupt cannot fire early.
        return treeSet != null && treeSet.Count <= 0;
    }
}
