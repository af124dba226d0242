/*
 * Runs an ice rink decoration that hands out movement routines to nearby characters and tracks
 * which slots are taken. A character heading to the rink gets one of twelve entry points, three
 * per side, if that side is open; its skate routine ends at an exit point on the rink found by
 * following a line of adjacent tiles from this one. A walking character near one of four walk
 * entry points gets a panic routine toward a randomly chosen neighbouring side. IsUsable sets a
 * bit in the shared use mask for the chosen slot and Finish clears it. Update re-registers the
 * rink with TileDecopartsManager when its fixed coordinate changes, and OnDestroy unregisters it.
 */
using System.Collections.Generic;
using UnityEngine;

public class IceRink : DecopartsManager
{
    public bool m_EditorIsShowEntryPoints;
    /// <summary>
    /// Local offsets from the rink, read by GotoEntryPos index, so at least twelve entries in that
    /// order are needed.
    /// </summary>
    public List<Vector3> m_EntryPoints;
    public bool m_EditorIsShowExitPoints;
    /// <summary>
    /// Read on the far rink at the same index as the entry point used here, so it needs the same
    /// twelve-slot order.
    /// </summary>
    public List<Vector3> m_ExitPoints;
    public bool m_EditorIsShowWalkEntryPoints;
    /// <summary>
    /// Needs four points in WalkEntryPos order, because the switch in IsUsable reads the RIGHT slot
    /// directly.
    /// </summary>
    public List<Vector3> m_WalkEntryPoints;
    public float m_MinActionTime;
    public float m_MaxActionTime;
    public int m_MaxWalkIndex;

    /// <summary>
    /// Slot order for m_EntryPoints: three points per side, matching bits 0 to 11 of the use mask.
    /// </summary>
    private enum GotoEntryPos
    {
        RIGHT_TOP1,
        RIGHT_TOP2,
        RIGHT_TOP3,
        RIGHT_DOWN1,
        RIGHT_DOWN2,
        RIGHT_DOWN3,
        LEFT_DOWN1,
        LEFT_DOWN2,
        LEFT_DOWN3,
        LEFT_TOP1,
        LEFT_TOP2,
        LEFT_TOP3,
        MAX,
    }

    /// <summary>
    /// Slot order for m_WalkEntryPoints; their use-mask bits start after GotoEntryPos.MAX, so they
    /// are bits 12 to 15.
    /// </summary>
    private enum WalkEntryPos
    {
        DOWN,
        LEFT,
        TOP,
        RIGHT,
        MAX,
    }

    public enum Action
    {
        SKATE,
        PANIC,
    }

    /// <summary>
    /// Skate routines fill the exit point, tile length and action times; panic routines fill only
    /// the points and maxWalkIndex and leave the rest at defaults.
    /// </summary>
    public class RoutineParam
    {
        public int index;
        public int useMask;
        public Action action;
        public Vector3 fromPoint;
        public Vector3 toPoint;
        public int toPointLength;
        public bool toPointIsEnd;
        public float minActionTime;
        public float maxActionTime;
        public int maxWalkIndex;
    }

    /// <summary>
    /// One bit per slot: bit i for entry point i, bit 12 + j for walk entry point j.
    /// </summary>
    private int m_UseMask;
    /// <summary>
    /// Starts at a value unlike a placed coordinate, so the first Update after the object is fixed
    /// calls UpdateIceRink.
    /// </summary>
    private Vector2Int m_CachedCoord = Vector2Int.minValue;

    /// <summary>
    /// Only points on open sides are returned, packed together, so array positions do not match
    /// GotoEntryPos indices.
    /// </summary>
    public override Vector3[] GetEntryPoints()
    {
        return GetCheckedEntryPointsList().ToArray();
    }

    public override bool IsBusy()
    {
        return m_UseMask != 0;
    }

    /// <summary>
    /// Builds a mask of the low (entry count + walk count) bits; for example 12 + 4 gives (1
    /// &lt;&lt; 16) - 1 = 0xFFFF, so every slot bit must be set.
    /// </summary>
    public override bool IsAllBusy()
    {
        int max = m_EntryPoints.Count + m_WalkEntryPoints.Count;

        int superiMask = (1 << max) - 1;

        return (m_UseMask & superiMask) == superiMask;
    }

    public override bool IsBusyByEntryPoint(int entryPointIndex)
    {
        // The index spans both ranges: 0 to 11 for entry points and 12 and up for walk entry
        // points.
        return (m_UseMask & (1 << entryPointIndex)) != 0;
    }

    public override bool IsPlayingAnimation()
    {
        return IsAllBusy();
    }

    protected override void Awake()
    {
        base.Awake();

        // No slot is in use until IsUsable claims one.
        m_UseMask = 0;
    }

    protected override void Update()
    {
        base.Update();

        // Checks only while the object is fixed, so the manager learns the rink's coordinate once
        // per move instead of every frame.
        if (objManager.IsFixed() && objManager.m_Coord != m_CachedCoord)
        {
            m_CachedCoord = objManager.m_Coord;
            Singleton<TileDecopartsManager>.GetInstance().UpdateIceRink(objManager.m_Coord, this);
        }
    }

    void OnDestroy()
    {
        // A null reference during teardown is logged as a warning instead of propagating out of
        // OnDestroy.
        try
        {
            Singleton<TileDecopartsManager>.GetInstance().UnregisterIceRink(objManager.m_Coord, this);
        }
        catch (System.NullReferenceException e)
        {
            Debug.LogWarning(e.Message);
        }
    }

    /// <summary>
    /// Clears only the bits given, so the caller passes the useMask from its RoutineParam; bits
    /// already clear stay clear.
    /// </summary>
    public void Finish(int useMask)
    {
        m_UseMask &= ~useMask;
    }

    /// <summary>
    /// Returns nothing when the rink's grid cell holds an object (m_ObjectType not -1); otherwise
    /// adds the three points of each side that MapUtil reports open.
    /// </summary>
    private List<Vector3> GetCheckedEntryPointsList()
    {
        List<Vector3> entryPoints = new List<Vector3>();

        if (MapController.sInstance.GetMapGrid(objManager.m_Coord).m_ObjectType == -1)
        {
            if (MapUtil.IsEntryEnableRightTop(objManager.m_Coord))
            {
                entryPoints.Add(m_EntryPoints[(int)GotoEntryPos.RIGHT_TOP1]);
                entryPoints.Add(m_EntryPoints[(int)GotoEntryPos.RIGHT_TOP2]);
                entryPoints.Add(m_EntryPoints[(int)GotoEntryPos.RIGHT_TOP3]);
            }

            if (MapUtil.IsEntryEnableRightDown(objManager.m_Coord))
            {
                entryPoints.Add(m_EntryPoints[(int)GotoEntryPos.RIGHT_DOWN1]);
                entryPoints.Add(m_EntryPoints[(int)GotoEntryPos.RIGHT_DOWN2]);
                entryPoints.Add(m_EntryPoints[(int)GotoEntryPos.RIGHT_DOWN3]);
            }

            if (MapUtil.IsEntryEnableLeftDown(objManager.m_Coord))
            {
                entryPoints.Add(m_EntryPoints[(int)GotoEntryPos.LEFT_DOWN1]);
                entryPoints.Add(m_EntryPoints[(int)GotoEntryPos.LEFT_DOWN2]);
                entryPoints.Add(m_EntryPoints[(int)GotoEntryPos.LEFT_DOWN3]);
            }

            if (MapUtil.IsEntryEnableLeftTop(objManager.m_Coord))
            {
                entryPoints.Add(m_EntryPoints[(int)GotoEntryPos.LEFT_TOP1]);
                entryPoints.Add(m_EntryPoints[(int)GotoEntryPos.LEFT_TOP2]);
                entryPoints.Add(m_EntryPoints[(int)GotoEntryPos.LEFT_TOP3]);
            }
        }

        return entryPoints;
    }

    /// <summary>
    /// Keeps the twelve GotoEntryPos positions and leaves Vector3.zero in the slots of closed
    /// sides, so IsUsable can keep the index i as the mask bit and exit-point index.
    /// </summary>
    private Vector3[] GetCheckedEntryPoints()
    {
        Vector3[] entryPoints = new Vector3[(int)GotoEntryPos.MAX];

        if (MapController.sInstance.GetMapGrid(objManager.m_Coord).m_ObjectType == -1)
        {
            if (MapUtil.IsEntryEnableRightTop(objManager.m_Coord))
            {
                entryPoints[(int)GotoEntryPos.RIGHT_TOP1] = m_EntryPoints[(int)GotoEntryPos.RIGHT_TOP1];
                entryPoints[(int)GotoEntryPos.RIGHT_TOP2] = m_EntryPoints[(int)GotoEntryPos.RIGHT_TOP2];
                entryPoints[(int)GotoEntryPos.RIGHT_TOP3] = m_EntryPoints[(int)GotoEntryPos.RIGHT_TOP3];
            }

            if (MapUtil.IsEntryEnableRightDown(objManager.m_Coord))
            {
                entryPoints[(int)GotoEntryPos.RIGHT_DOWN1] = m_EntryPoints[(int)GotoEntryPos.RIGHT_DOWN1];
                entryPoints[(int)GotoEntryPos.RIGHT_DOWN2] = m_EntryPoints[(int)GotoEntryPos.RIGHT_DOWN2];
                entryPoints[(int)GotoEntryPos.RIGHT_DOWN3] = m_EntryPoints[(int)GotoEntryPos.RIGHT_DOWN3];
            }

            if (MapUtil.IsEntryEnableLeftDown(objManager.m_Coord))
            {
                entryPoints[(int)GotoEntryPos.LEFT_DOWN1] = m_EntryPoints[(int)GotoEntryPos.LEFT_DOWN1];
                entryPoints[(int)GotoEntryPos.LEFT_DOWN2] = m_EntryPoints[(int)GotoEntryPos.LEFT_DOWN2];
                entryPoints[(int)GotoEntryPos.LEFT_DOWN3] = m_EntryPoints[(int)GotoEntryPos.LEFT_DOWN3];
            }

            if (MapUtil.IsEntryEnableLeftTop(objManager.m_Coord))
            {
                entryPoints[(int)GotoEntryPos.LEFT_TOP1] = m_EntryPoints[(int)GotoEntryPos.LEFT_TOP1];
                entryPoints[(int)GotoEntryPos.LEFT_TOP2] = m_EntryPoints[(int)GotoEntryPos.LEFT_TOP2];
                entryPoints[(int)GotoEntryPos.LEFT_TOP3] = m_EntryPoints[(int)GotoEntryPos.LEFT_TOP3];
            }
        }

        return entryPoints;
    }

    /// <summary>
    /// Offers the first free slot in range and claims it at once by setting its mask bit; returns
    /// null when the character is in neither state or no slot qualifies.
    /// </summary>
    protected override Param IsUsable(Character chara)
    {
        // The character's offset from the rink, compared with entry points that are also
        // rink-local offsets.
        Vector3 come = chara.transform.localPosition - transform.localPosition;

        if (chara.State == CharacterState.GotoDecoparts)
        {
            Vector3[] entryPoints = GetCheckedEntryPoints();
            for (int i = 0; i < entryPoints.Length; ++i)
            {
                if (IsBusyByEntryPoint(i)) continue;
                // A zero point marks a slot on a closed side.
                if (entryPoints[i] == Vector3.zero) continue;

                Vector3 fromPoint = entryPoints[i];

                // Squared distance is compared with the squared limit, which avoids a square root.
                if ((fromPoint - come).sqrMagnitude > ENTRY_DISTANCE_LIMIT_SQR) continue;

                // Follows the line of tiles away from the entry side to find the rink where the
                // skate ends.
                Vector2Int toIceRinkCoord = GetToIceRinkCoord(i, objManager.m_Coord);

                var toIceRink = Singleton<TileDecopartsManager>.I.GetIceRink(toIceRinkCoord);

                RoutineParam param = new RoutineParam();

                param.index = i;
                param.useMask = 1 << param.index;

                param.fromPoint = fromPoint + transform.localPosition;
                // The exit point is converted from the far rink's local offset by adding that
                // rink's position.
                param.toPoint = toIceRink.m_ExitPoints[i] + toIceRink.transform.localPosition;
                param.toPointLength = GetToIceRinkLength(i, objManager.m_Coord, toIceRinkCoord);
                param.toPointIsEnd = true;
                param.action = Action.SKATE;
                param.minActionTime = m_MinActionTime;
                param.maxActionTime = m_MaxActionTime;

                m_UseMask |= param.useMask;

                return CreateParam(CharacterState.Decoparts_IceRink, param);
            }
        }

        if (chara.State == CharacterState.Walk)
        {
            Vector3[] entryPoints = m_WalkEntryPoints.ToArray();
            for (int i = 0; i < entryPoints.Length; ++i)
            {
                // Walk entry points are offered only when the rink's own grid cell holds no
                // object.
                if (MapController.sInstance.GetMapGrid(objManager.m_Coord).m_ObjectType != -1) continue;

                if (IsBusyByEntryPoint(i + (int)GotoEntryPos.MAX)) continue;

                Vector3 fromPoint = entryPoints[i];

                if ((fromPoint - come).sqrMagnitude > ENTRY_DISTANCE_LIMIT_SQR) continue;

                Vector3 toPoint = Vector3.zero;

                // Random.Range(0, 2) gives 0 or 1, so each side picks one of its two neighbours in
                // the order DOWN, LEFT, TOP, RIGHT with equal odds; for example DOWN goes to RIGHT
                // on 1 and to LEFT on 0.
                switch (i)
                {
                    case (int)WalkEntryPos.DOWN:
                        toPoint = Random.Range(0, 2) != 0 ? entryPoints[(int)WalkEntryPos.RIGHT] : entryPoints[(int)WalkEntryPos.LEFT];
                        break;
                    case (int)WalkEntryPos.LEFT:
                        toPoint = Random.Range(0, 2) != 0 ? entryPoints[(int)WalkEntryPos.DOWN] : entryPoints[(int)WalkEntryPos.TOP];
                        break;
                    case (int)WalkEntryPos.TOP:
                        toPoint = Random.Range(0, 2) != 0 ? entryPoints[(int)WalkEntryPos.LEFT] : entryPoints[(int)WalkEntryPos.RIGHT];
                        break;
                    case (int)WalkEntryPos.RIGHT:
                        toPoint = Random.Range(0, 2) != 0 ? entryPoints[(int)WalkEntryPos.TOP] : entryPoints[(int)WalkEntryPos.DOWN];
                        break;
                }

                RoutineParam param = new RoutineParam();

                // Offsets the walk slot past the twelve entry bits, so walk slot TOP (2) uses bit
                // 14.
                param.index = i + (int)GotoEntryPos.MAX;
                param.useMask = 1 << param.index;

                param.fromPoint = fromPoint + transform.localPosition;
                param.toPoint = toPoint + transform.localPosition;
                param.action = Action.PANIC;
                param.maxWalkIndex = m_MaxWalkIndex;

                m_UseMask |= param.useMask;

                return CreateParam(CharacterState.Decoparts_IceRink, param);
            }
        }

        return null;
    }

    /// <summary>
    /// Each side searches in the direction across the rink: an entry on the right-top side walks
    /// left-down, and so on; any other index returns coord unchanged.
    /// </summary>
    private Vector2Int GetToIceRinkCoord(int index, Vector2Int coord)
    {
        switch (index)
        {
            case (int)GotoEntryPos.RIGHT_TOP1:
            case (int)GotoEntryPos.RIGHT_TOP2:
            case (int)GotoEntryPos.RIGHT_TOP3:
                {
                    return MapUtil.RecursionLeftDown(objManager.m_Coord);
                }
            case (int)GotoEntryPos.RIGHT_DOWN1:
            case (int)GotoEntryPos.RIGHT_DOWN2:
            case (int)GotoEntryPos.RIGHT_DOWN3:
                {
                    return MapUtil.RecursionLeftTop(objManager.m_Coord);
                }
            case (int)GotoEntryPos.LEFT_DOWN1:
            case (int)GotoEntryPos.LEFT_DOWN2:
            case (int)GotoEntryPos.LEFT_DOWN3:
                {
                    return MapUtil.RecursionRightTop(objManager.m_Coord);
                }
            case (int)GotoEntryPos.LEFT_TOP1:
            case (int)GotoEntryPos.LEFT_TOP2:
            case (int)GotoEntryPos.LEFT_TOP3:
                {
                    return MapUtil.RecursionRightDown(objManager.m_Coord);
                }
        }

        return coord;
    }

    /// <summary>
    /// Counts tiles from this rink to the far one inclusive; the same coordinate gives 1.
    /// </summary>
    private int GetToIceRinkLength(int index, Vector2Int fromCoord, Vector2Int toCoord)
    {
        if (fromCoord == toCoord) return 1;

        // Every search direction moves away from fromCoord, so each case negates as needed to get
        // a positive count. For example RIGHT_TOP from (5,5) to (5,3): distance.y = 2, giving 3
        // tiles; LEFT_DOWN from (5,5) to (5,7): distance.y = -2, giving 3.
        Vector2Int distance = fromCoord - toCoord;
        switch (index)
        {
            case (int)GotoEntryPos.RIGHT_TOP1:
            case (int)GotoEntryPos.RIGHT_TOP2:
            case (int)GotoEntryPos.RIGHT_TOP3:
                {
                    return distance.y + 1;
                }
            case (int)GotoEntryPos.RIGHT_DOWN1:
            case (int)GotoEntryPos.RIGHT_DOWN2:
            case (int)GotoEntryPos.RIGHT_DOWN3:
                {
                    return distance.x + 1;
                }
            case (int)GotoEntryPos.LEFT_DOWN1:
            case (int)GotoEntryPos.LEFT_DOWN2:
            case (int)GotoEntryPos.LEFT_DOWN3:
                {
                    return -distance.y + 1;
                }
            case (int)GotoEntryPos.LEFT_TOP1:
            case (int)GotoEntryPos.LEFT_TOP2:
            case (int)GotoEntryPos.LEFT_TOP3:
                {
                    return -distance.x + 1;
                }
        }

        return 1;
    }

    public static class MapUtil
    {
        /// <summary>
        /// A map edge always counts as open; otherwise the side is closed when the neighbour one
        /// step in +y is an empty tile of one of the two tile types that Recursion follows.
        /// </summary>
        public static bool IsEntryEnableRightTop(Vector2Int coord)
        {
            if (coord.y == MapController.sInstance.GetCurMapSize().maxRow - 1)
            {
                return true;
            }
            else
            {
                Vector2Int east = coord + new Vector2Int(0, 1);

                if (MapController.sInstance.GetMapGrid(east).m_ObjectType == -1 &&
                    (MapController.sInstance.GetMapGrid(east).m_TileType == 910 || MapController.sInstance.GetMapGrid(east).m_TileType == 2205))
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Same rule as IsEntryEnableRightTop, checking the neighbour one step in +x against
        /// maxColumn.
        /// </summary>
        public static bool IsEntryEnableRightDown(Vector2Int coord)
        {
            if (coord.x == MapController.sInstance.GetCurMapSize().maxColumn - 1)
            {
                return true;
            }
            else
            {
                Vector2Int south = coord + new Vector2Int(1, 0);

                if (MapController.sInstance.GetMapGrid(south).m_ObjectType == -1 &&
                    (MapController.sInstance.GetMapGrid(south).m_TileType == 910 || MapController.sInstance.GetMapGrid(south).m_TileType == 2205))
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Same rule, checking the neighbour one step in -x against minColumn.
        /// </summary>
        public static bool IsEntryEnableLeftTop(Vector2Int coord)
        {
            if (coord.x == MapController.sInstance.GetCurMapSize().minColumn)
            {
                return true;
            }
            else
            {
                Vector2Int north = coord - new Vector2Int(1, 0);

                if (MapController.sInstance.GetMapGrid(north).m_ObjectType == -1 &&
                    (MapController.sInstance.GetMapGrid(north).m_TileType == 910 || MapController.sInstance.GetMapGrid(north).m_TileType == 2205))
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Same rule, checking the neighbour one step in -y against minRow.
        /// </summary>
        public static bool IsEntryEnableLeftDown(Vector2Int coord)
        {
            if (coord.y == MapController.sInstance.GetCurMapSize().minRow)
            {
                return true;
            }
            else
            {
                Vector2Int west = coord - new Vector2Int(0, 1);

                if (MapController.sInstance.GetMapGrid(west).m_ObjectType == -1 &&
                    (MapController.sInstance.GetMapGrid(west).m_TileType == 910 || MapController.sInstance.GetMapGrid(west).m_TileType == 2205))
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Steps from coord by offset while inside the map and the cell is empty with one of the
        /// two tile types, and returns the last such cell. If the first step fails it returns coord
        /// itself. For example (5,5) with offset (0,-1), where (5,4) and (5,3) match and (5,2) does
        /// not, gives (5,3).
        /// </summary>
        public static Vector2Int Recursion(Vector2Int coord, Vector2Int offset)
        {
            Vector2Int result = coord;

            for (Vector2Int current = coord + offset; MapController.sInstance.Inside(current); current += offset)
            {
                if (MapController.sInstance.GetMapGrid(current).m_ObjectType == -1 &&
                    (MapController.sInstance.GetMapGrid(current).m_TileType == 910 || MapController.sInstance.GetMapGrid(current).m_TileType == 2205))
                {
                    result = current;
                }
                else
                {
                    break;
                }
            }

            return result;
        }

        /// <summary>
        /// The direction names map to grid axes: -x here, +x for RightDown, -y for LeftDown and +y
        /// for RightTop.
        /// </summary>
        public static Vector2Int RecursionLeftTop(Vector2Int coord)
        {
            return Recursion(coord, new Vector2Int(-1, 0));
        }

        public static Vector2Int RecursionRightDown(Vector2Int coord)
        {
            return Recursion(coord, new Vector2Int(1, 0));
        }

        public static Vector2Int RecursionLeftDown(Vector2Int coord)
        {
            return Recursion(coord, new Vector2Int(0, -1));
        }

        public static Vector2Int RecursionRightTop(Vector2Int coord)
        {
            return Recursion(coord, new Vector2Int(0, 1));
        }
    }
}
