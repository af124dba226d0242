/*
 * Lets up to m_MaxEnteringCount characters go into a carriage, and uses counters to track its
 * door, lights and idle animations. IsUsable admits a character at the entry point and raises
 * m_EnteringCount, which drives every busy query; Finish lowers it again. OpenDoor and CloseDoor
 * are paired through a request count, so the door closes only after the last opener. Lights stay
 * on only while someone is inside. A static list of live instances lets GetRandomDecoHouse pick
 * any fixed carriage that still has room.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Random = UnityEngine.Random;

// かぼちゃの馬車
// 逆向きにも通常に歩くだけ
public class PumpkinWagon : DecopartsManager {

    [SerializeField]
    private Vector3 m_EntryPoint;
    [SerializeField]
    private Vector3 m_ThresholdPoint;
    [SerializeField]
    private Vector3 m_LandingPoint;
    [SerializeField]
    private Vector3 m_StayPoint;

    [SerializeField]
    private float m_ThresholdPointReachTime = 0.8f;
    [SerializeField]
    private float m_StayPointReachTime = 0.8f;
    [SerializeField]
    private float m_StayAnimTime = 0.8f;
    [SerializeField]
    private int m_MaxEnteringCount = 2;
    [SerializeField]
    private int m_MinStayCount = 3;
    [SerializeField]
    private int m_MaxStayCount = 5;

    [SerializeField]
    private GameObject m_CloseDoorObject;
    [SerializeField]
    private GameObject m_OpenDoorObject;

    [SerializeField]
    private List<GameObject> m_LightOnObjects;
    [SerializeField]
    private List<GameObject> m_LightOffObjects;

    [SerializeField]
    private float m_JumpOffset;

    [SerializeField]
    private float m_ExitRoomInterval = 1.0f;

    /// <summary>
    /// キャラを変化させるなどがないとこの値以外にすることがない
    /// </summary>
    [SerializeField]
    private CharacterState changeState = CharacterState.Decoparts_PumpkinWagon;

    /// <summary>
    /// ドアを開けたキャラクターのカウント
    /// </summary>
    private int m_OpenDoorRequestCount;
    /// <summary>
    /// 入ってるキャラクターの数
    /// </summary>
    private int m_EnteringCount;
    /// <summary>
    /// 入り口でのアニメーションを再生中のキャラクターの数
    /// </summary>
    private int m_LockRequestCount;
    /// <summary>
    /// 最後に外に出たとき
    /// </summary>
    private float m_LastExitTime;

    /// <summary>
    /// Shared by every instance. Each instance adds itself in Awake and removes itself in
    /// OnDestroy.
    /// </summary>
    private static List<PumpkinWagon> decoHouses = new List<PumpkinWagon>();

    public override UnityEngine.Vector3[] GetEntryPoints()
    {
        return RevisionTurn(new[] { m_EntryPoint });
    }
    public override bool IsBusy()
    {
        return m_EnteringCount > 0;
    }
    public override bool IsAllBusy()
    {
        // With the default of 2, further characters are refused once two are inside.
        return m_EnteringCount >= m_MaxEnteringCount;
    }
    public override bool IsBusyByEntryPoint(int i)
    {
        return IsAllBusy();
    }

    /// <summary>
    /// Reports animating whenever the carriage is full, not from the Animation component.
    /// </summary>
    public override bool IsPlayingAnimation()
    {
        return IsAllBusy();
    }

    public void Finish()
    {
        // SetLight(false) turns the lights off only when this brings the count to zero.
        m_EnteringCount--;
        SetLight(false);
    }

    protected override void Awake()
    {
        base.Awake();
        m_EnteringCount = 0;
        decoHouses.Add(this);
    }

    private void OnDestroy()
    {
        decoHouses.Remove(this);
    }

    public static PumpkinWagon GetRandomDecoHouse() {

        if(decoHouses.Count == 0) {
            return null;
        }
        // Unity's overloaded == makes destroyed instances compare equal to null, so stale entries
        // are skipped. Every remaining candidate must be fixed in place and not full.
        var temp = decoHouses.Where(house => {
            if (house == null)
            {
                return false;
            }
            if (house.objManager == null)
            {
                return false;
            }
            if (!house.objManager.IsFixed())
            {
                return false;
            }
            return !house.IsAllBusy();
        }).ToArray();

        if(temp.Length <= 0) {
            return null;
        }

        // The int overload of Random.Range excludes its upper bound, so each candidate index from
        // 0 to temp.Length - 1 is equally likely.
        return temp[UnityEngine.Random.Range(0, temp.Length)];
    }

    protected override Param IsUsable(Character chara)
    {
        if (IsAllBusy())
        {
            return null;
        }
        var characterLocalPosition = chara.transform.localPosition - transform.localPosition;
        var entryPoint = RevisionTurn(m_EntryPoint);
        // Every path through the body returns on the first pass. At most one character is admitted
        // per call, and a failed distance check ends the search at once.
        for (var i = 0; i < m_MaxEnteringCount; ++i)
        {
            var sqrMagnitude = (entryPoint - characterLocalPosition).sqrMagnitude;
            if (sqrMagnitude > ENTRY_DISTANCE_LIMIT_SQR)
            {
                return null;
            }

            // Counted at admission, before the character walks in, so IsAllBusy can refuse others
            // straight away.
            ++m_EnteringCount;

            var parameter = new RoutineParam();
            parameter.entryPoint = entryPoint;
            parameter.thresholdPoint = RevisionTurn(m_ThresholdPoint);
            parameter.landingPoint = RevisionTurn(m_LandingPoint);
            parameter.stayPoint = RevisionTurn(m_StayPoint);
            parameter.thresholdPointReachTime = m_ThresholdPointReachTime;
            parameter.stayPointReachTime = m_StayPointReachTime;
            parameter.stayAnimTime = m_StayAnimTime;
            parameter.minStayCount = m_MinStayCount;
            parameter.maxStayCount = m_MaxStayCount;
            parameter.jumpOffset = m_JumpOffset;
            return CreateParam(changeState, parameter);
        }

        return null;
    }

    /// <summary>
    /// Each lock must be matched by an unlock. While the count is above zero, PlayTapAnimation and
    /// PlayAnimation do nothing.
    /// </summary>
    public void RequestLockAnimation(bool isLock)
    {
        if (isLock)
        {
            ++m_LockRequestCount;
        }
        else
        {
            --m_LockRequestCount;
        }
    }

    public void OpenDoor()
    {
        // Lights are forced off while the door is open, whatever the occupancy.
        SetLightForce(false);
        m_CloseDoorObject.SetActive(false);
        m_OpenDoorObject.SetActive(true);
        ++m_OpenDoorRequestCount;
    }

    public void CloseDoor()
    {
        // Calls nest. After two OpenDoor calls, the door shows closed again only on the second
        // CloseDoor, and the lights come back only if someone is inside.
        --m_OpenDoorRequestCount;
        if (m_OpenDoorRequestCount == 0)
        {
            m_CloseDoorObject.SetActive(true);
            m_OpenDoorObject.SetActive(false);
            if (m_EnteringCount > 0)
            {
                SetLightForce(true);
            }
        }
    }

    public void ResetDoor()
    {
        // Drops any outstanding open requests, closes the door and forces the lights off
        // regardless of occupancy.
        m_OpenDoorRequestCount = 0;
        m_CloseDoorObject.SetActive(true);
        m_OpenDoorObject.SetActive(false);
        SetLightForce(false);
    }

    public bool CanExitRoom()
    {
        // A cool-down shared by all leavers. With an interval of 1.0 and a last exit at 10.0, a
        // call at 10.5 returns false, while a call at 11.2 returns true and stamps 11.2. The stamp
        // starts at zero, so calls fail until Time.time passes the interval.
        var time = Time.time;
        if (time - m_LastExitTime > m_ExitRoomInterval)
        {
            m_LastExitTime = time;
            return true;
        }
        return false;
    }

    public void SetLight(bool isEnable)
    {
        if (isEnable)
        {
            m_LightOnObjects.ForEach(o => o.SetActive(true));
            m_LightOffObjects.ForEach(o => o.SetActive(false));
        }
        else if (!isEnable && m_EnteringCount == 0)
        {
            m_LightOnObjects.ForEach(o => o.SetActive(false));
            m_LightOffObjects.ForEach(o => o.SetActive(true));
        }
    }

    /// <summary>
    /// Ignores occupancy; the door methods use it to override the count-based rule.
    /// </summary>
    private void SetLightForce(bool isEnable)
    {
        m_LightOnObjects.ForEach(o => o.SetActive(isEnable));
        m_LightOffObjects.ForEach(o => o.SetActive(!isEnable));
    }

    public void PlayTapAnimation()
    {
        if (!IsAnimating() && !IsLockingAnimation())
        {
            if (GetComponent<Animation>().GetClip("DecopartsTap") != null)
            {
                GetComponent<Animation>().Play("DecopartsTap");
            }
            if (GetComponent<Animation>().GetClip("DecopartsTap2") != null)
            {
                GetComponent<Animation>().Play("DecopartsTap2");
            }
        }
    }

    public void PlayAnimation()
    {
        if (!IsAnimating() && !IsLockingAnimation())
        {
            // The int Random.Range excludes its upper bound. With four clips the index runs from 0
            // to 2, so the clip named DecoHouse3 is never picked.
            var index = UnityEngine.Random.Range(0, GetComponent<Animation>().GetClipCount() - 1);
            GetComponent<Animation>().Play("DecoHouse" + index);
        }
    }

    public bool IsAnimating()
    {
        return GetComponent<Animation>().isPlaying;
    }

    private bool IsLockingAnimation()
    {
        return m_LockRequestCount > 0;
    }

    public class RoutineParam
    {
        public Vector3 entryPoint;
        public Vector3 thresholdPoint;
        public Vector3 landingPoint;
        public Vector3 stayPoint;
        public float thresholdPointReachTime;
        public float stayPointReachTime;
        public float stayAnimTime;
        public float jumpOffset;
        public int minStayCount;
        public int maxStayCount;
    }
}
