/*
 * Each frame, finds the decoration being dragged in move mode and, when its grid coordinate
 * changes, has every child DecoPartConnect recompute its connections against it. When dragging
 * stops, it recomputes once with no grabbed part.
 */
using UnityEngine;

public class DecoPartConnectManager : MonoBehaviour
{
    /// <summary>
    /// Marks the "nothing grabbed" state; beforeCoord starts at MaxValue instead, so the first
    /// frame with nothing grabbed still runs a full check.
    /// </summary>
    private static readonly Vector2Int invalidCoord = new Vector2Int(int.MinValue, int.MinValue);

    private Vector2Int beforeCoord = new Vector2Int(int.MaxValue, int.MaxValue);

    DecoPartConnect _GetMovingObject()
    {
        if (TouchController.sInstance == null) return null;
        if (TouchController.IsMovingMode() == false) return null;

        GameObject movingObject = TouchController.sInstance.GetMovingObject();
        if (movingObject == null) return null;
        return movingObject.GetComponent<DecoPartConnect>();
    }

    void Update()
    {
        DecoPartConnect grabbing = _GetMovingObject();
        if (grabbing == null)
        {
            // 誰も掴んでいない状態に切り替わる場合は連結をすべて再計算
            if (beforeCoord != invalidCoord)
            {
                AllDecoPartCheck();
            }
            beforeCoord = invalidCoord;
            return;
        }

        Vector2Int nowCoord = grabbing.objManager.m_Coord;
        // Skips the check while the grabbed part stays on the same cell.
        if (nowCoord == beforeCoord) return;
        beforeCoord = nowCoord;

        AllDecoPartCheck();
    }

    public void AllDecoPartCheck()
    {
        DecoPartConnect grabbing = _GetMovingObject();

        foreach (Transform child in transform)
        {
            DecoPartConnect deco = child.GetComponent<DecoPartConnect>();
            if (deco == null) continue;

            deco.CheckConnect(grabbing);
        }
    }
}
