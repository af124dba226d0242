/*
 * Runs a decoration part that several characters enter, giving each one a numbered slot with its
 * own path points and timings. Free slot numbers sit in a stack filled in Awake. Assign pops a
 * slot, marks it in the used bitmask and builds a RoutineParam. ExitDeco pushes the slot back and
 * Finish clears its bit. Entry points and the usability check come from a QueueSystem component on
 * the same object. Door, light and animation state follow counters, so every OpenDoor and every
 * lock request needs a matching CloseDoor or unlock.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class DrarivanBus : DecopartsManager {
    /// <summary>
    /// Per-character plan that Assign fills from the slot it hands out; the points are already
    /// passed through RevisionTurn.
    /// </summary>
    public class RoutineParam {
        public Vector3 entryPoint;
        public Vector3 middlePoint;
        public Vector3 jumpPoint;
        public Vector3 actionPoint;
        /// <summary>
        /// Set to 1 &lt;&lt; slot; Finish expects this same value back so it can clear the slot's
        /// bit in used.
        /// </summary>
        public int useFlag;
        public bool standing;
        
        public float stayAnimTime;
        public float actionTime;
        public float actionStartTiming;

        public int minStayCount;
        public int maxStayCount;

        /// <summary>
        /// The slot number; ExitDeco needs it to return the slot to the free stack.
        /// </summary>
        public int entryNo;
    }
    
    [SerializeField]
    private bool simultaneousUse = false;  //!< 複数匹同時使用を可能にするフラグ  

    [SerializeField]
    public Vector3[] entryPoints;
    [SerializeField]
    public Vector3[] middlePoints;
    [SerializeField]
    public Vector3[] jumpPoints;
    [SerializeField]
    public Vector3[] actionPoints;

    [SerializeField]
    private GameObject m_CloseDoorObject;
    [SerializeField]
    private GameObject m_OpenDoorObject;
    [SerializeField]
    private GameObject m_LightObject;
    [SerializeField]
    private TapSound m_actionSound;

    [SerializeField]
    private float m_StartActionTiming = 0.5f;
    [SerializeField]
    private float m_StayAnimTime = 0.8f;
    [SerializeField]
    private float m_ExitRoomInterval = 1.0f;
    [SerializeField]
    private float m_ActionTime = 0.1f;

    [SerializeField]
    private int m_MinStayCount = 3;
    [SerializeField]
    private int m_MaxStayCount = 3;

    [SerializeField]
    private int m_MaxEnteringCount = 3;

    [SerializeField]
    private CharacterState changeState = CharacterState.Decoparts_DrarivanBus;

    /// <summary>
    /// Read by AcceptableFromQueue together with _Full; Finish sets it back to true once every slot
    /// is free again.
    /// </summary>
    private bool acceptable = true;
    
    /// <summary>
    /// Counts OpenDoor calls not yet matched by CloseDoor, so the door stays open while any
    /// character is still using it.
    /// </summary>
    private int m_OpenDoorRequestCount = 0;
    private int m_LockRequestCount = 0;

    private float m_LastExitTime;

    /// <summary>
    /// Slot numbers that are currently free. The top is handed out first, and a returned slot is
    /// reused before older free ones.
    /// </summary>
    private Stack<int> m_entryStack = new Stack<int>();
    private QueueSystem queue;
    /// <summary>
    /// Bitmask of slots handed out by Assign; bit n stands for slot n.
    /// </summary>
    private int used;

    /// <summary>
    /// Entry points and usability both come from the QueueSystem found in Awake, so they must not
    /// be called before Awake runs.
    /// </summary>
    public override Vector3[] GetEntryPoints() {
        return queue.GetEntryPoints();
    }

    public override bool IsBusyByEntryPoint(int entryPointIndex) {
        return queue.IsBusyByEntryPoint(entryPointIndex);
    }

    public override bool UsedQueueSystem() {
        return true;
    }

    protected override DecopartsManager.Param IsUsable(Character chara)
    {
        return queue.IsUsable(chara);
    }

    public override bool AcceptableFromQueue() {
        bool really = (acceptable && !_Full());
        return really;
    }

  public override bool IsBusy()
  {
    // True as soon as one slot is taken. For example, with 3 slots and one assigned, the stack
    // holds 2 and 2 < 3 gives true.
    return (m_entryStack.Count < m_MaxEnteringCount);
  }

  public override bool IsAllBusy()
  {
    // True only when no free slot is left, meaning every slot is assigned.
    return (m_entryStack.Count <= 0);
  }

    public override bool IsPlayingAnimation()
    {
        return IsAllBusy();
    }

    /// <summary>
    /// Clears the slot's bit. Play and acceptable are reset only when the stack is already full
    /// again, so ExitDeco must have returned every slot before the last Finish for that reset to
    /// happen.
    /// </summary>
    public void Finish(int useFlag)
    {
        used &= ~useFlag;
        if (m_entryStack.Count >= m_MaxEnteringCount) {
            Play = false;
            acceptable = true;
          }
    }

    public bool _Full() {
        return used > m_MaxEnteringCount;    
    }

    public bool Play {
        get; private set;
    }

    public void PlayRandomSE()
    {
        if (m_actionSound != null) m_actionSound.PlayForceRandomSE();
    }

    protected override void Awake()
    {
        base.Awake();
        queue = GetComponent<QueueSystem>();

        used = 0;
        acceptable = true;
        // Pushing from the highest slot down leaves slot 0 on top. With 3 slots the pushes are 2,
        // 1, 0, so Assign hands out 0, then 1, then 2.
        for (int i = m_MaxEnteringCount - 1; i >= 0; i--) {
            m_entryStack.Push(i);
        }
    }

    public RoutineParam Assign(Character chara) {
        // Returns null when every slot is taken, and the caller must handle that.
        if (m_entryStack.Count <= 0) {
            return null;
        }

        RoutineParam param = new RoutineParam();

        int available = m_entryStack.Pop();
        // For example, slot 2 gives flag 4, which is ORed into used and stored in param.useFlag.
        int useFlag = 1 << available;
        used |= useFlag;

        // Only slot 0 is marked standing; every other slot is not.
        if (available == 0) {
            param.standing = true;
        } else {
            param.standing = false;
        }

        // All four point arrays are read by slot number, so each needs at least m_MaxEnteringCount
        // entries.
        param.entryPoint = RevisionTurn(entryPoints[available]);
        param.middlePoint = RevisionTurn(middlePoints[available]);
        param.jumpPoint = RevisionTurn(jumpPoints[available]);
        param.actionPoint = RevisionTurn(actionPoints[available]);

        param.stayAnimTime = m_StayAnimTime;
        param.actionTime = m_ActionTime;
        param.actionStartTiming = m_StartActionTiming;

        param.minStayCount = m_MinStayCount;
        param.maxStayCount = m_MaxStayCount;

        param.useFlag = useFlag;
        param.entryNo = available;

            
        // Play turns true when the last free slot is handed out, and Finish turns it off again.
        if (m_entryStack.Count <= 0) {
            Play = true;
          }

        return param;
    }

    /// <summary>
    /// Nested lock counter. Tap and random animations are blocked while it is above zero, so every
    /// lock call needs a matching unlock call.
    /// </summary>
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
        
        // The door only closes when the last opener closes it. Two OpenDoor calls followed by one
        // CloseDoor leave the count at 1 and the door open.
        if (m_OpenDoorRequestCount == 0)
        {
            m_CloseDoorObject.SetActive(true);
            m_OpenDoorObject.SetActive(false);
        }

        ToggleLightUp();
    }

    private void ToggleLightUp() {
        if (m_LightObject != null) {
            // The light is on while any slot is taken, following IsBusy.
            m_LightObject.SetActive(IsBusy());
        }
    }

    /// <summary>
    /// Returns a slot for reuse; it goes on top, so the next Assign gets it first.
    /// </summary>
    public void ExitDeco(int no) {
        m_entryStack.Push(no);
    }

    /// <summary>
    /// Forces the door shut and drops any pending open requests, whatever the count was.
    /// </summary>
    public void ResetDoor()
    {
        m_OpenDoorRequestCount = 0;
        
        m_CloseDoorObject.SetActive(true);
        m_OpenDoorObject.SetActive(false);

        ToggleLightUp();
    }

    /// <summary>
    /// Refills the free stack to its start state, with slot 0 on top. It leaves used and Play as
    /// they were.
    /// </summary>
    public void ResetParam() {
        m_entryStack.Clear();

        for (int i = m_MaxEnteringCount - 1; i >= 0; i--) {
            m_entryStack.Push(i);
        }
    }

    /// <summary>
    /// ドアから出る直前に呼ばれるメソッド
    /// </summary>
    public bool CanExitRoom()
    {
        // Lets at most one exit through per interval. With a 1.0 interval and the last exit at
        // 10.0, a call at 10.5 gets false and a call at 11.2 gets true and stores 11.2. The
        // comparison is strict, so exactly 1.0 later still gives false.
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

    public void PlayTapAnimation() {
        if (!IsAnimating() && !IsLockingAnimation()) {
            // If both tap clips exist, both Play calls run and DecopartsTap2 is the one started
            // last.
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

    public void PlayAnimation() {

        if (!IsAnimating() && !IsLockingAnimation()) {
            // Random.Range with ints excludes its upper bound, so with 4 clips the index is 0 to 2
            // and the name is DecoHouse0 to DecoHouse2. With a single clip, Range(0, 0) yields 0.
            var clipCount = UnityEngine.Random.Range(0, GetComponent<Animation>().GetClipCount() -1);
            GetComponent<Animation>().Play("DecoHouse" + clipCount);
        }
    }

    public bool IsAnimating() {
        return GetComponent<Animation>().isPlaying;
    }

    private bool IsLockingAnimation() {
        return (m_LockRequestCount > 0);
    }
}
