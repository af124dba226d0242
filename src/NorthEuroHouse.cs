/*
 * Runs a house with a single door that holds up to m_MaxEnteringCount characters at once, tracked
 * by a plain counter. IsUsable checks room and distance, raises the counter and hands back
 * turn-adjusted path points. Finish lowers the counter. Every living instance registers in a
 * static list so GetRandomDecoHouse can pick a house that is fixed and has room. Door, window
 * lights and animations follow counters: OpenDoor and CloseDoor must be paired, and lock and
 * unlock requests must be paired too.
 */
using UnityEngine;
using Random = UnityEngine.Random;
using System.Collections.Generic;
using System.Linq;
using System;

public class NorthEuroHouse : DecopartsManager {
    public class RoutineParam {
        public Vector3 entryPoint;
        public Vector3 thresholdPoint;
        public Vector3 stayPoint;

        public float thresholdPointReachTime;
        public float stayPointReachTime;
        public float stayAnimTime;

        public int minStayCount;
        public int maxStayCount;
    }

    [SerializeField]
    protected Vector3 m_EntryPoint;
    [SerializeField]
    protected Vector3 m_ThresholdPoint;
    [SerializeField]
    protected Vector3 m_StayPoint;

    [SerializeField]
    protected float m_ThresholdPointReachTime = 0.8f;
    [SerializeField]
    protected float m_StayPointReachTime = 0.8f;
    
    [SerializeField]
    protected float m_StayAnimTime = 0.8f;

    [SerializeField]
    protected int m_MaxEnteringCount = 2;
    [SerializeField]
    protected int m_MinStayCount = 3;
    [SerializeField]
    protected int m_MaxStayCount = 5;

    [SerializeField]
    protected GameObject m_CloseDoorObject;
    [SerializeField]
    protected GameObject m_OpenDoorObject;

    [SerializeField]
    protected GameObject m_LightUpWindow;
    [SerializeField]
    protected GameObject m_LightDownWindow;

    [SerializeField]
    protected float m_ExitRoomInterval = 1.0f;

    [SerializeField]
    protected CharacterState changeState = CharacterState.Decoparts_DecoHouse;

    /// <summary>
    /// Number of characters inside or heading in; Finish undoes each increment made by IsUsable.
    /// </summary>
    protected int m_EnteringCount = 0;

    private int m_OpenDoorRequestCount = 0;
    private int m_LockRequestCount = 0;
    private float m_LastExitTime;

    /// <summary>
    /// Shared by every NorthEuroHouse instance, including subclasses. It stays correct only if each
    /// Awake is balanced by an OnDestroy.
    /// </summary>
    private static List<NorthEuroHouse> decoHouses = new List<NorthEuroHouse>();

    public override Vector3[] GetEntryPoints()
    {
        return RevisionTurn(new Vector3[]{ m_EntryPoint });
    }

    public override bool IsBusy()
    {
        return (m_EnteringCount > 0);
    }

    public override bool IsAllBusy()
    {
        return (m_EnteringCount >= m_MaxEnteringCount);
    }

    /// <summary>
    /// There is only one entry point, so the index is ignored and busy means full.
    /// </summary>
    public override bool IsBusyByEntryPoint(int i)
    {
        return IsAllBusy();
    }

    public override bool IsPlayingAnimation() {
        return IsAllBusy();
    }

    public void Finish()
    {
        --m_EnteringCount;
    }

    protected override void Awake()
    {
        base.Awake();
        m_EnteringCount = 0;

        // Registers the house for GetRandomDecoHouse.
        decoHouses.Add(this);
    }

    private void OnDestroy()
    {
        decoHouses.Remove(this);
    }

    public static NorthEuroHouse GetRandomDecoHouse()
    {
        if (decoHouses.Count == 0)
        {
            return null;
        }

        var enableHouses = decoHouses.Where(house =>
        {
            // A destroyed Unity object compares equal to null, so houses that are gone, not fixed
            // in place or full are all filtered out.
            if (house == null || house.objManager == null || !house.objManager.IsFixed() || house.IsAllBusy() ) { return false; }            
            return true;
        }).ToArray();

        if (enableHouses.Length == 0)
        {
            return null;
        }

        // The upper bound is exclusive for ints, so every eligible house can be picked with equal
        // chance.
        return enableHouses[UnityEngine.Random.Range(0, enableHouses.Length)];

    }

    protected override DecopartsManager.Param IsUsable(Character chara)
    {
        // A full house returns null before any distance check. With m_MaxEnteringCount at 0, 0 >=
        // 0 already counts as full.
        if (IsAllBusy())
        {
            return null;
        }

        Vector3 charaPos = chara.transform.localPosition - transform.localPosition;

        Vector3 entryPoint = RevisionTurn(m_EntryPoint);
        
        if (0 < m_MaxEnteringCount)
        {
            if ((entryPoint - charaPos).sqrMagnitude > ENTRY_DISTANCE_LIMIT_SQR)
            {
                return null;
            }

            // The place is reserved before the character starts moving, so a later caller sees the
            // new count.
            m_EnteringCount++;

            RoutineParam param = new RoutineParam();
            param.entryPoint = entryPoint;
            // These points stay in local turn-adjusted space, not world space.
            param.thresholdPoint = RevisionTurn(m_ThresholdPoint);
            param.stayPoint = RevisionTurn(m_StayPoint);
            param.thresholdPointReachTime = m_ThresholdPointReachTime;
            param.stayPointReachTime = m_StayPointReachTime;
            param.stayAnimTime = m_StayAnimTime;
            param.minStayCount = m_MinStayCount;
            param.maxStayCount = m_MaxStayCount;

            // Uses the serialized changeState, so a subclass or prefab can choose which state the
            // character enters.
            return CreateParam(changeState, param);
            
        }
        return null;
    }

    public void RequestLockAnimation(bool isLock)
    {
        if(isLock)
        {
            ++m_LockRequestCount;
        } else {
            --m_LockRequestCount;
        }
    }

    public void OpenDoor()
    {        
        m_CloseDoorObject.SetActive(false);
        m_OpenDoorObject.SetActive(true);

        m_OpenDoorRequestCount++;

    }

    public void CloseDoor() {
        --m_OpenDoorRequestCount;
        
        // The door shuts only when every OpenDoor has been matched. Two opens and one close leave
        // it open.
        if (m_OpenDoorRequestCount == 0)
        {
            m_CloseDoorObject.SetActive(true);
            m_OpenDoorObject.SetActive(false);
        }

        ToggleLightUp();
    }

    public void ResetDoor()
    {
        m_OpenDoorRequestCount = 0;
        
        m_CloseDoorObject.SetActive(true);
        m_OpenDoorObject.SetActive(false);

        // Both window objects must be assigned, or the windows are left as they are.
        if (m_LightDownWindow != null && m_LightUpWindow != null)
        {
            m_LightUpWindow.SetActive(false);
            m_LightDownWindow.SetActive(true);
        }

    }

    /// <summary>
    /// ドアから出る直前に呼ばれるメソッド
    /// </summary>
    public bool CanExitRoom()
    {
        // Throttles exits to one per m_ExitRoomInterval. With 1.0 and the last exit at 5.0, a call
        // at 5.4 gets false and a call at 6.1 gets true and stores 6.1.
        if (Time.time - m_LastExitTime > m_ExitRoomInterval)
        {
            m_LastExitTime = Time.time;
            return true;
        }
        else
        {
            return false;
        }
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

    public virtual void PlayAnimation() {

        if (!IsAnimating() && !IsLockingAnimation()) {
            // The int Range excludes its upper bound, so with 3 clips the name is DecoTreeHouse0
            // or DecoTreeHouse1.
            var clipCount = UnityEngine.Random.Range(0, GetComponent<Animation>().GetClipCount() -1);
            GetComponent<Animation>().Play("DecoTreeHouse" + clipCount);
        }
    }

    public virtual void ToggleLightUp() {
        if (m_LightDownWindow != null && m_LightUpWindow != null)
        {
            // The lit window shows while anyone is inside and the unlit one otherwise, and they
            // are always set opposite to each other.
            m_LightUpWindow.SetActive(IsBusy());
            m_LightDownWindow.SetActive(!IsBusy());
        }
    }

    public bool IsAnimating() {
        return GetComponent<Animation>().isPlaying;
    }

    private bool IsLockingAnimation() {
        return (m_LockRequestCount > 0);
    }
}
