/*
 * Collects every descendant of a transform depth-first: each child is added, then its whole
 * subtree, before the next sibling; the target itself is never included.
 */
using UnityEngine;
using System.Collections.Generic;

public static class TransformUtil
{

    /// <summary>
    /// 子供を再帰的に検索する
    /// </summary>
    /// <param name="target"></param>
    /// <returns></returns>
    public static List<Transform> FindChildRecursive(Transform target)
    {
        var transList = new List<Transform>();

        if (target.childCount == 0)
        {
            return transList;
        }

        for (int i = 0; i < target.childCount; ++i)
        {
            var child = target.GetChild(i);
            transList.Add(child);

            // Each recursion level builds its own list, which is copied into the caller's.
            foreach (var c in FindChildRecursive(child))
            {
                transList.Add(c);
            }
        }

        return transList;
    }
}
