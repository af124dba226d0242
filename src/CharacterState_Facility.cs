/*
 * Sends a character to a processing facility, waits until the facility is ready, and repeats
 * run-in, work and walk-out phases while the facility reports IsCreating. Routine reads the
 * facility components from the GameObject argument and reaches an entry coord either directly or
 * through the optional ExtendGoPath. Each cycle then runs _GotoRunFinishPoint, _PlayWorkAnimation
 * and _BackToEntry through RunAsyncAndBlockedResume, opening and closing the door between them
 * when IsOpeningDoor is set. Facility-relative positions add facilityOffset to the facility's
 * local position. The resumed flag makes the first cycle place the character directly instead of
 * animating, and is cleared after that cycle.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// 施設状態
/// </summary>
public class CharacterState_Facility : CharacterStateBase
{
    private ProcessingFacilityManager m_Facility;

    private Transform facilityTransform;
    private ObjectManager objManager;

    /// <summary>
    /// Added to every facility-relative position; it stays zero except for the two named
    /// facilities, which take it from their grandparent transform.
    /// </summary>
    private Vector3 facilityOffset = Vector3.zero;

    public CharacterState_Facility(Character chara, CharacterAnimeManager anime, object param, bool resume) :
        base(chara, anime, CharacterState.Facility, CharacterStateType.Work)
    { }

    bool _HasExtendPath()
    {
        return m_Facility.ExtendGoPath != null && m_Facility.ExtendGoPath.Length > 0;
    }

    /// <summary>
    /// Builds a path from the ExtendGoPath offsets around the facility and requires that array to
    /// be non-empty. Offset 0 only sets nearCoord, the map coord near the start of the path.
    /// Forward with three offsets gives [base+s1, base+s2, target], where target comes from
    /// GoCatTarget; reverse gives [base+s2, base+s1, base+s0], ending back near nearCoord.
    /// </summary>
    Vector3[] _GenerateExtendPath(bool reverse, out Vector2Int nearCoord)
    {
        var source = m_Facility.ExtendGoPath;
        Vector3[] ret;

        var basePos = m_Facility.transform.position;
        nearCoord = MapController.sInstance.GetNearCoord(basePos + source[0], 0.5f, 0.5f);
        if (!reverse)
        {
            ret = new Vector3[m_Facility.ExtendGoPath.Length];
            for (int i = 0; i < source.Length - 1; i++)
            {
                ret[i] = basePos + source[i + 1];
            }
            // The final forward point is GoCatTarget plus the facility position, minus the
            // position of the object named Game.
            ret[source.Length - 1] = m_Facility.GoCatTarget + m_Facility.transform.position - GameObject.Find("Game").transform.position;

        }
        else
        {
            ret = new Vector3[m_Facility.ExtendGoPath.Length];
            for (int i = 0; i < source.Length; i++)
            {
                ret[source.Length - i - 1] = basePos + source[i];
            }
        }
        return ret;
    }

    Vector3 _GetFacilityPosition()
    {
        return facilityTransform.localPosition + facilityOffset;
    }

    /// <summary>
    /// The work point's local position is scaled by the facility's local scale, so a negative scale
    /// mirrors the work spot as well.
    /// </summary>
    Vector3 _GetWorkPosition()
    {
        Vector3 npcPosition = facilityTransform.localPosition;
        return npcPosition + Vector3.Scale(facilityTransform.localScale, m_Facility.m_WorkPoint.localPosition) + facilityOffset;
    }

    bool _IsTurned()
    {
        return objManager.HasTurned;
    }

    public override IEnumerator Routine(object param, bool resumed)
    {
        GameObject facilityObject = (GameObject)param;

        m_Facility = facilityObject.GetComponent<ProcessingFacilityManager>();
        facilityTransform = m_Facility.transform;
        objManager = facilityObject.GetComponent<ObjectManager>();

        // These two facilities take facilityOffset from the grandparent transform; on resume the
        // character is placed at the work spot at once.
        if (facilityObject.name == "FISHBAITFACTORY" || facilityObject.name == "SCOOPFACTORY")
        {
            facilityOffset = facilityObject.transform.parent.parent.localPosition;
            if (resumed)
            {
                SetPosition(_GetWorkPosition());
            }
        }

        // 施設配置が終わるまで待機
        if (objManager != null)
        {
            // Yields once per frame until the facility reports ready; a null objManager skips the
            // wait.
            while (!objManager.IsReady())
            {
                yield return null;
            }
        }

        // 施設配置が終わるまで待機
        if (objManager != null)
        {
            while (!objManager.IsReady())
            {
                yield return null;
            }
        }

        // 施設配置が終わるまで待機
        if (objManager != null)
        {
            while (!objManager.IsReady())
            {
                yield return null;
            }
        }
        // Kept registered only for the approach to the entry.
        RegisterMoveTarget(objManager);

        Vector3[] extendPath = null;
        Vector2Int entryCoord;
        // Without an extend path the entry is the facility's own coord. With one, the entry is the
        // coord near the path's first offset, and extendPath holds the forward route inward.
        if (!_HasExtendPath())
        {
            entryCoord = objManager.m_Coord;
        }
        else
        {
            extendPath = _GenerateExtendPath(false, out entryCoord);
        }
        if (!resumed)
        {

            if (!_HasExtendPath())
            {
                GotoRunning(objManager, m_Facility.GoCatTarget, false);
                yield return null;
            }
            else
            {
                GotoRunning(entryCoord, false, null);
                yield return null;
            }
        }
        else
        {
            // On resume the character is placed at the entry coord instead of running there.
            SetPosition(MapController.sInstance.GetPositionByCoord(entryCoord));
        }
        UnregisterMoveTarget();

        // Stays true only if the loop body never runs, so the DefaultWalk after the loop is
        // reached only when no work happened; the early break already calls DefaultWalk itself.
        bool nonBaking = true;

        while (m_Facility.IsCreating)
        {
            nonBaking = false;

            // Skipped on a resumed first cycle, because _GotoRunFinishPoint then places the
            // character at the finish point directly.
            if (!resumed && _HasExtendPath())
            {
                GotoRunningLiner(extendPath, false, true);
                yield return null;
            }

            // Creation can end while the extend path is walked; the character then returns to
            // default walking and the loop ends.
            if (!m_Facility.IsCreating)
            {
                character.DefaultWalk();
                yield return null;
                break;
            }

            // When the facility uses a door, it is opened before each move into or out of the
            // facility and closed after it.
            if (m_Facility.IsOpeningDoor)
            {
                m_Facility.OpenDoor();
            }

            RunAsyncAndBlockedResume(_GotoRunFinishPoint(resumed));
            yield return null;

            if (m_Facility.IsOpeningDoor)
            {
                m_Facility.CloseDoor();
            }
            RunAsyncAndBlockedResume(_PlayWorkAnimation(resumed));
            yield return null;

            if (m_Facility.IsOpeningDoor)
            {
                m_Facility.OpenDoor();
            }
            RunAsyncAndBlockedResume(_BackToEntry());
            yield return null;

            if (m_Facility.IsOpeningDoor)
            {
                m_Facility.CloseDoor();
            }

            // Only the first cycle after a resume places the character directly; later cycles
            // animate every step.
            resumed = false;
        }

        if (nonBaking)
            character.DefaultWalk();

    }

    /// <summary>
    /// Moves from the run start point to the finish point, both local to the facility. Jump
    /// facilities add m_NewWorkPoint to the finish and jump there. Other facilities run through
    /// m_RunMiddlePoint when it has entries, or otherwise run straight. On resume the character is
    /// simply set at the finish point.
    /// </summary>
    private IEnumerator _GotoRunFinishPoint(bool isResumed)
    {


        List<Vector3> middle = null;
        Vector3 begin;
        Vector3 end;
        if (m_Facility.m_jump)
        {
            begin = m_Facility.m_RunStartPoint.localPosition;
            end = m_Facility.m_RunFinishPoint.localPosition + m_Facility.m_NewWorkPoint;
        }
        else
        {
            begin = m_Facility.m_RunStartPoint.localPosition;
            end = m_Facility.m_RunFinishPoint.localPosition;
            if (m_Facility.m_RunMiddlePoint != null && m_Facility.m_RunMiddlePoint.Length > 0)
            {
                middle = new List<Vector3>();
                foreach (var transf in m_Facility.m_RunMiddlePoint)
                {
                    // Middle points already include the facility position, unlike begin and end,
                    // which are added to it later.
                    middle.Add(_GetFacilityPosition() + transf.localPosition);
                }
            }
        }

        Vector3 basePosition = _GetFacilityPosition();

        SetPosition(basePosition + begin);

        if (isResumed)
        {
            SetPosition(basePosition + end);
            yield return null;
        }
        else if (m_Facility.m_jump)
        {
            character.Direction = _GetJumpDirection();
            // The facility position is passed as a method rather than a value, so it can be read
            // again while the jump plays.
            PlayJumpMotionToDynamicObjectAsync(_GetFacilityPosition, end, DEFAULT_JUMP_SPEED, 1f);
            yield return null;
        }
        else if (middle != null)
        {
            GotoRunningLinerNoNormalize(middle.ToArray(), false, 1, false);
            yield return null;
            GotoRunningLinerNoNormalize(basePosition + end, false, 1, false);
            yield return null;
        }
        else
        {
            // Duration is the 2D distance divided by RunningSpeed, ignoring z; e.g. begin (0,0),
            // end (3,4) and speed 5 give 1 second.
            float time = ((Vector2)(end - begin)).magnitude / character.RunningSpeed;
            SetLookDirection(basePosition + end);
            animeManager.UpdateImage();
            PlayAnimeAndMoveAsync(CharaAnime.Run, _GetFacilityPosition, end, time);
            yield return null;
        }
    }

    private void _SetWorkingDirection()
    {
        character.Direction = Character.IfLRTurn(m_Facility.m_workingDirection, _IsTurned());
    }

    /// <summary>
    /// On fresh cycles the character sits down and plays the pre-work animation first; resumed
    /// cycles skip both. It then starts the facility and plays the work animations, pinning the
    /// character to the work position each frame and turning it whenever the facility's turn state
    /// changes. Afterwards the pre-work and sit steps repeat in reverse order, ending standing at
    /// the run finish point.
    /// </summary>
    private IEnumerator _PlayWorkAnimation(bool isResumed)
    {
        if (!isResumed)
        {

            if (m_Facility.m_IsSitEnable)
            {
                SetLookDirection(_GetFacilityPosition() + m_Facility.m_SitSettings.m_SitDownDirection.localPosition);
                PlayAnimeAndMoveAsync(CharaAnime.Sitdown2, _GetWorkPosition(), m_Facility.m_SitSettings.m_SitDownTime);
                yield return null;

                SetLookDirection(_GetFacilityPosition() + m_Facility.m_SitSettings.m_SitDirection.localPosition);
                animeManager.PlayLoop(CharaAnime.Sit2, false);
                yield return new WaitForSeconds(m_Facility.m_SitSettings.m_SitWaitTime);
            }

            if (m_Facility.m_PreWorkAnime != CharaAnime.Invalid)
            {
                PlayAnimeAndMoveAsync(m_Facility.m_PreWorkAnime, _GetWorkPosition, Vector3.zero, -1);
                yield return null;
            }
        }

        m_Facility.StartWorking();

        bool turned = _IsTurned();
        _SetWorkingDirection();

        var animes = m_Facility.m_workAnimes;
        var count = animes.Length;
        // With animes [A, B, C], A and B each play once in turn and C loops until creation ends;
        // an empty array plays nothing.
        for (int i = 0; i < count; i++)
        {
            if (i < count - 1)
            {
                PlayAnimeAndMoveAsync(animes[i], _GetWorkPosition, Vector3.zero, -1);
                yield return null;
            }
            else
            {
                animeManager.PlayLoop(animes[i], false);
            }
        }
        while (m_Facility.IsCreating)
        {
            // 向き更新
            if (turned != _IsTurned())
            {
                _SetWorkingDirection();
                turned = _IsTurned();

                // For these two facilities, the first work animation is restarted after a turn.
                if (m_Facility.name == ItemList.SUSHISHOP.ToString() || m_Facility.name == ItemList.DRESSMAKER.ToString())
                {
                    _PlayFirstAnime();
                }
            }
            SetPosition(_GetWorkPosition());
            yield return null;
        }
        m_Facility.FinishWorkingCat();

        if (m_Facility.m_PreWorkAnime != CharaAnime.Invalid)
        {
            PlayAnimeAndMoveAsync(m_Facility.m_PreWorkAnime, _GetWorkPosition, Vector3.zero, -1);
            yield return null;
        }

        if (m_Facility.m_IsSitEnable)
        {
            SetLookDirection(_GetFacilityPosition() + m_Facility.m_SitSettings.m_SitDirection.localPosition);
            animeManager.PlayLoop(CharaAnime.Sit2, false);
            yield return new WaitForSeconds(m_Facility.m_SitSettings.m_SitWaitTime);

            SetLookDirection(_GetFacilityPosition() + m_Facility.m_SitSettings.m_SitDownDirection.localPosition);
            PlayAnimeAndMoveAsync(CharaAnime.Situp2, _GetFacilityPosition() + m_Facility.m_RunFinishPoint.localPosition, m_Facility.m_SitSettings.m_SitDownTime);
            yield return null;
        }
    }

    /// <summary>
    /// An empty work animation array gives the enum's default value instead of throwing; only a
    /// value other than Invalid is played.
    /// </summary>
    private void _PlayFirstAnime()
    {
        var firstAnime = m_Facility.m_workAnimes.ElementAtOrDefault(0);
        if (firstAnime != CharaAnime.Invalid)
        {
            animeManager.PlayLoop(firstAnime, true);
        }
    }

    Character.DIRECTION _GetJumpDirection()
    {
        return Character.IfLRTurn(m_Facility.m_jumpDirection, _IsTurned());
    }

    /// <summary>
    /// Mirrors _GotoRunFinishPoint, with no resume shortcut: it goes from the finish point (plus
    /// m_NewWorkPoint when jumping) back to the run start, taking middle points in reverse order.
    /// It then leaves along the reversed extend path, or is set at the normalized map position of
    /// GoCatTarget. Plain walking uses WalkSpeed instead of RunningSpeed.
    /// </summary>
    private IEnumerator _BackToEntry()
    {


        List<Vector3> middle = null;
        Vector3 toMapPosition = Vector3.zero;
        Vector3[] extendPath = null;

        Vector3 basePosition = _GetFacilityPosition();
        Vector3 begin;
        Vector3 end;
        if (m_Facility.m_jump)
        {
            begin = m_Facility.m_RunFinishPoint.localPosition + m_Facility.m_NewWorkPoint;
            end = m_Facility.m_RunStartPoint.localPosition;
        }
        else
        {
            begin = m_Facility.m_RunFinishPoint.localPosition;
            end = m_Facility.m_RunStartPoint.localPosition;
            if (m_Facility.m_RunMiddlePoint != null && m_Facility.m_RunMiddlePoint.Length > 0)
            {
                middle = new List<Vector3>();
                foreach (var transf in m_Facility.m_RunMiddlePoint.Reverse())
                {
                    middle.Add(basePosition + transf.localPosition);
                }
            }
        }

        if (_HasExtendPath())
        {
            Vector2Int coord;
            extendPath = _GenerateExtendPath(true, out coord);
        }
        else
        {
            toMapPosition = NormalizePosition(basePosition + m_Facility.GoCatTarget);
        }

        // Only the plain walk branch uses this duration.
        float time = ((Vector2)(end - begin)).magnitude / character.WalkSpeed;

        SetPosition(basePosition + begin);

        SetLookDirection(basePosition + end);
        animeManager.UpdateImage();
        if (m_Facility.m_jump)
        {
            // The jump direction is turned so the jump out faces the opposite way to the jump in.
            character.Direction = Character.Turn(_GetJumpDirection());
            PlayJumpMotionToDynamicObjectAsync(_GetFacilityPosition, end, DEFAULT_JUMP_SPEED, 1f);
            yield return null;
        }
        else if (middle != null && middle.Count > 0)
        {
            GotoRunningLinerNoNormalize(middle.ToArray(), false, 1, false);
            yield return null;
            GotoRunningLinerNoNormalize(basePosition + end, false, 1, false);
            yield return null;

            // On the middle-point route the door is also closed here, before the character leaves
            // the facility.
            if (m_Facility.IsOpeningDoor)
            {
                m_Facility.CloseDoor();
            }
        }
        else
        {
            PlayLoopAnimeAndMoveAsync(CharaAnime.Walk, basePosition + end, time);
            yield return null;
        }
        if (_HasExtendPath())
        {
            GotoWalkLiner(extendPath);
            yield return null;
            // After the extend path the position is normalized onto the map.
            SetNormalizePosition();
        }
        else
        {
            SetPosition(toMapPosition);
        }
    }
}
