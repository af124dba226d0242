/*
 * Drives a character that runs in through a list of positions, walks a three-point path and then
 * repeats two work animations until it is told to quit, after which it retraces its route and
 * destroys itself. Routine stores the Param and the start position. The interrupt registered in
 * the constructor checks isEnd only after setPosition becomes true, then hands control to _GoBack,
 * which walks walkPointList[1], then [0], then runPosList in reverse and finally m_startPos.
 * PathPoint lets one path array mix map positions and grid coords, and _Move handles each kind.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 延長の猫ちゃん2の動きのクラス
/// </summary>
public class CharacterState_ExtendCat2 : CharacterStateBase
{
    /// <summary>
    /// Settings read from the routine argument; walkPointList needs at least three entries because
    /// Routine reads indices 0 to 2, and an empty runPosList simply skips the run-in and run-out
    /// legs.
    /// </summary>
    public class Param
    {
        /// <summary>
        /// Polled by _IsQuit; when null the interrupt never fires.
        /// </summary>
        public System.Func<bool> isEnd;

        public List<Vector3> runPosList;
        public List<Vector2Int> walkPointList;
        public int extendCharacterId;
    }

    private Param param;
    Vector3 m_startPos;

    /// <summary>
    /// Becomes true only once the character reaches its work spot, so an isEnd that turns true
    /// earlier cannot start the return trip mid-route.
    /// </summary>
    private bool setPosition = false;
    public CharacterState_ExtendCat2(Character chara, CharacterAnimeManager anime, object param, bool resume)
        : base(chara, anime, CharacterState.ExtendCat2, CharacterStateType.Free)
    {
        RegisterInterrupt(_IsQuit, _GoBack);
    }

    public override IEnumerator Routine(object param_, bool resumed)
    {
        param = (Param)param_;
        SetPosition(NormalizePosition(GetPosition()));
        m_startPos = GetPosition();

        // The first two points are map positions one unit below their coords; the third stays a
        // coord, so _Move sends it through GotoRunning with a 0.1 z offset.
        var path = new[] {
            (PathPoint)(MapController.sInstance.GetPositionByCoord(param.walkPointList[0]) + new Vector3(0, -1, 0)),
            (PathPoint)(MapController.sInstance.GetPositionByCoord(param.walkPointList[1]) + new Vector3(0, -1, 0)),
            (PathPoint)param.walkPointList[2],
        };


        if (!resumed)
        {
            foreach (var pos in param.runPosList)
            {
                GotoRunningLiner(pos, false, true);
                yield return null;
            }

            Move(path);
            yield return null;
        }

        else
        {
            // On resume the walk is skipped and the character is placed at the last path point,
            // nudged 0.1 in z to match where _Move would leave it.
            var lastPos = path[path.Length - 1];
            if (lastPos.hasPosition)
                SetPosition(NormalizePosition(lastPos.position.Value) + new Vector3(0, 0, 0.1f));
            else if (lastPos.hasCoord)
                SetPosition(GetPositionByCoord(lastPos.coord.Value) + new Vector3(0, 0, 0.1f));
            character.FlipLR();
            WaitAsync(Random.value, true);
            yield return null;
        }

        setPosition = true;
        // Kuwa plays a random 5 to 14 times, then FarmCare, forever; only the interrupt ends this
        // loop.
        while (true)
        {
            PlayAnimeAsync(CharaAnime.Kuwa, Random.Range(5, 15), false);
            yield return null;
            PlayAnimeAsync(CharaAnime.FarmCare, false);
            yield return null;
        }
    }


    void Move(PathPoint[] path)
    {
        RunAsyncAndBlockedResume(_Move(path));
    }

    IEnumerator _Move(PathPoint[] path)
    {
        foreach (var point in path)
        {
            if (point.hasPosition)
            {
                GotoRunningLiner(NormalizePosition(point.position.Value), false, false);
                yield return null;
            }
            else if (point.hasCoord)
            {
                GotoRunning(point.coord.Value, false, new Vector3(0, 0, 0.1f));
                yield return null;
            }
        }
    }

    /// <summary>
    /// Holds either a position or a coord, set by whichever constructor is used; the implicit
    /// conversions let path arrays be written from either type.
    /// </summary>
    public struct PathPoint
    {
        public readonly Vector3? position;
        public readonly Vector2Int? coord;

        public PathPoint(Vector3 p)
        {
            position = p;
            coord = null;
        }

        public PathPoint(Vector2Int p)
        {
            position = null;
            coord = p;
        }

        public bool hasPosition { get { return position != null; } }
        public bool hasCoord { get { return coord != null; } }

        public static implicit operator PathPoint(Vector3 p)
        {
            return new PathPoint(p);
        }

        public static implicit operator PathPoint(Vector2Int p)
        {
            return new PathPoint(p);
        }
    }

    bool _IsQuit()
    {
        if (param == null || param.isEnd == null)
            return false;
        return setPosition && param.isEnd();
    }

    IEnumerator _GoBack()
    {
        PlayAnimeAsync(CharaAnime.GladMute, 3, false);
        yield return null;

        var path = new[] {
            (PathPoint)(MapController.sInstance.GetPositionByCoord(param.walkPointList[1]) + new Vector3(0, -1, 0)),
            (PathPoint)(MapController.sInstance.GetPositionByCoord(param.walkPointList[0]) + new Vector3(0, -1, 0)),
        };
        Move(path);
        yield return null;

        // Visits runPosList backwards, e.g. entries A, B, C are run to as C, B, A, before
        // returning to m_startPos and destroying the character.
        for (int i = param.runPosList.Count - 1; i >= 0; i--)
        {
            GotoRunningLiner(param.runPosList[i], false, true);
            yield return null;
        }
        GotoRunningLiner(m_startPos, false, true);
        yield return null;
        character.Destroy();
    }
}
