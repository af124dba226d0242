/*
 * Runs a clock tower decoration that admits characters, animates a door and window tips, and
 * drives clock hands from server time. IsUsable admits a character standing near the turned entry
 * point and counts it in m_EnteringCount, up to m_MaxEnteringCount; the character's later Finish
 * call releases that slot. Door requests are counted, so the door shows closed again only after
 * the last CloseDoor. Every fifth frame the hands are set from server time; when the minute rolls
 * from 59 to 0, a chime plays once per hour on a 12-hour dial and a window tip jumps out along a
 * Bezier curve. A static list of live towers lets callers pick a random placed tower that is not
 * full.
 */
using UnityEngine;
using Random = UnityEngine.Random;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System;

public class Halloween15ClockTower : DecopartsManager
{
    /// <summary>
    /// Describes one character's visit, filled by IsUsable from the serialized fields. Its points
    /// are passed through RevisionTurn so they match the tower's facing, and it is wrapped by
    /// CreateParam with changeState.
    /// </summary>
    public class RoutineParam
    {
        public Vector3 entryPoint;
        public Vector3 thresholdPoint;
        public Vector3 stayPoint;
        public float thresholdPointReachTime;
        public float stayPointReachTime;
        public float stayAnimTime;
        public int minStayCount;
        public int maxStayCount;
    }

    /// <summary>
    /// One clock face: the two hand sprites that _UpdateClock rotates to show server time.
    /// </summary>
    [Serializable]
    private class Clock 
    { 
        public exSprite minuteHand;
        public exSprite hourHand;
    }

    /// <summary>
    /// A sprite that flies from startPoint to movePoint and then to endPoint. _WindowTipsReset
    /// mirrors movePoint and endPoint on x into flipMovePosition and turnEndPoint for use when the
    /// tower is turned. jump marks a tip already in flight, so CloseDoor does not launch it again.
    /// </summary>
    [Serializable]
    public class WindowTip
    {
        public GameObject       go;
        public exSprite         sprite;
        public Vector3          bezierOffset;
        public Vector3          startPoint;
        public Vector3          endPoint;
        public Vector3          movePoint;
        public Vector3          flipMovePosition;
        public Vector3          turnEndPoint;
        public float            moveTime;
        public bool             jump;
        public Vector2          baseScale;
        public Vector2          maxScale;
    }
    
    [UnityEngine.SerializeField]
    public Vector3 m_EntryPoint;
    [UnityEngine.SerializeField]
    public Vector3 m_ThresholdPoint;
    [UnityEngine.SerializeField]
    public Vector3 m_StayPoint;
    [UnityEngine.SerializeField]
    public float m_ThresholdPointReachTime = 0.8f;
    [UnityEngine.SerializeField]
    public float m_StayPointReachTime = 0.8f;
    [UnityEngine.SerializeField]
    public float m_StayAnimTime = 0.8f;
    [UnityEngine.SerializeField]
    public float m_ExitRoomInterval = 1.0f;
    [UnityEngine.SerializeField]
    public int m_MaxEnteringCount = 4;
    [UnityEngine.SerializeField]
    public int m_MinStayCount = 3;
    [UnityEngine.SerializeField]
    public int m_MaxStayCount = 5;
    
    /// <summary>
    /// Holds the number of characters admitted by IsUsable and not yet released by Finish. IsBusy
    /// means above zero and IsAllBusy means at or above m_MaxEnteringCount. Awake and DecoPartsMove
    /// set it to zero.
    /// </summary>
    [UnityEngine.SerializeField]
    private int m_EnteringCount;

    [UnityEngine.SerializeField]
    private GameObject m_CloseDoorObject;
    [UnityEngine.SerializeField]
    private GameObject m_OpenDoorObject;
    [UnityEngine.SerializeField]
    private GameObject m_LightObject;
    [UnityEngine.SerializeField]
    private GameObject m_WindowClose;
    [UnityEngine.SerializeField]
    private GameObject[] m_WindowOpen;

    /// <summary>
    /// OpenDoor raises this count and CloseDoor lowers it, so overlapping visits keep the door open
    /// until the last one closes. ResetDoor sets it to zero.
    /// </summary>
    private int m_OpenDoorRequestCount = 0;
    /// <summary>
    /// Nested lock requests; while this is above zero, PlayTapAnimation and PlayAnimation do
    /// nothing.
    /// </summary>
    private int m_LockRequestCount = 0;
    /// <summary>
    /// Time.time of the last exit that CanExitRoom allowed.
    /// </summary>
    private float m_LastExitTime = 0;

    [UnityEngine.SerializeField]
    private Clock[] clocks;
    [UnityEngine.SerializeField]
    private float timeSignalInterval;

    [UnityEngine.SerializeField]
    private WindowTip[] windowTips;
    [UnityEngine.SerializeField]
    private float windowTipAliveTime;
    [UnityEngine.SerializeField]
    private SoundManager.SE timeSignalSE;

    [UnityEngine.SerializeField]
    private bool debugPumplinAnime;

    private Quaternion eyeRotateLeft;
    private Quaternion eyeRotateRight;
    [UnityEngine.SerializeField]
    public CharacterState changeState = CharacterState.Decoparts_DecoHouse;

    [UnityEngine.SerializeField]
    private bool m_EditTipPath = false;

    /// <summary>
    /// Holds the minute seen by the previous clock update. The starting value of -1 means the first
    /// update can never chime, even at minute 0.
    /// </summary>
    private int beforeMinute = -1;

    //  家
    private static List<Halloween15ClockTower> decoHouses = new List<Halloween15ClockTower>();

    /// <summary>
    /// The tower has a single entry point, turned to match the tower's facing.
    /// </summary>
    public override Vector3[] GetEntryPoints()
    {
        return this.RevisionTurn(new Vector3[] { m_EntryPoint });
    }
    public override bool IsBusy()
    {
        return m_EnteringCount > 0;
    }
    public override bool IsAllBusy()
    {
        return m_EnteringCount >= m_MaxEnteringCount;
    }
    /// <summary>
    /// The index is ignored because all characters share the one entry, so each entry reports busy
    /// only when the tower is full.
    /// </summary>
    public override bool IsBusyByEntryPoint(int i)
    {
        return IsAllBusy();
    }
    public override bool IsPlayingAnimation()
    {
        return IsAllBusy();
    }
    /// <summary>
    /// Releases a slot taken in IsUsable; each admitted character must call it exactly once, or the
    /// count drifts.
    /// </summary>
    public void Finish()
    {
        m_EnteringCount--;
    }

    // decoparts move
    public void DecoPartsMove()
    {
        // Called when the part is moved: clears every slot and resets the door and windows.
        // Because IsBusy is now false, the light turns off, and the tips are hidden again.
        m_EnteringCount = 0;
        this.ResetDoor();
        this.ToggleLightUp();

        this._WindowTipsReset();
    }

    /// <summary>
    /// Registers the tower for GetRandomDecoHouse; OnDestroy removes it, so the list holds only
    /// towers that are alive.
    /// </summary>
    protected override void Awake()
    {
        base.Awake();

        m_EnteringCount = 0;

        decoHouses.Add(this);
        this._WindowTipsReset();
    }

    private void OnDestroy()
    {
        decoHouses.Remove(this);
    }

    /// <summary>
    /// Picks uniformly among towers that are alive, have an objManager reporting IsFixed, and still
    /// have a free slot. Returns null when none qualify.
    /// </summary>
    public static Halloween15ClockTower GetRandomDecoHouse()
    {
        if (decoHouses.Count == 0)
        {
            return null;
        }
        Halloween15ClockTower[] temp = decoHouses
            .Where(house => house != null && house.objManager != null &&
                    house.objManager.IsFixed() &&
                    !house.IsAllBusy())
            .ToArray();
        if (temp.Length <= 0)
        {
            return null;
        }
        return temp[UnityEngine.Random.Range(0, temp.Length)];
    }

    protected override Param IsUsable(Character chara)
    {
        if (this.IsAllBusy())
        {
            return null;
        }

        // Gives the character's offset from the tower in local coordinates, which is compared with
        // the turned entry point.
        Vector3 charaPosVec = chara.transform.localPosition - this.transform.localPosition;
        Vector3 entryPoint = this.RevisionTurn(this.m_EntryPoint);

        for (int i = 0; i < this.m_MaxEnteringCount; i++)
        {
            // A character farther than ENTRY_DISTANCE_LIMIT_SQR, which is a squared distance, is
            // refused without taking a slot.
            if ((entryPoint - charaPosVec).sqrMagnitude > ENTRY_DISTANCE_LIMIT_SQR)
            {
                return null;
            }

            // The slot is taken before the parameter is built, so every non-null result must be
            // balanced by a later Finish.
            m_EnteringCount++;

            RoutineParam param = new RoutineParam();

            param.entryPoint = entryPoint;
            param.thresholdPoint = this.RevisionTurn(m_ThresholdPoint);
            param.stayPoint = this.RevisionTurn(m_StayPoint);
            param.stayAnimTime = m_StayAnimTime;
            param.minStayCount = m_MinStayCount;
            param.maxStayCount = m_MaxStayCount;

            param.thresholdPointReachTime = m_ThresholdPointReachTime;
            param.stayPointReachTime = m_StayPointReachTime;

            return this.CreateParam(changeState, param);
        }

        return null;
    }

    /// <summary>
    /// Each true call must be matched by a false call, or animations stay locked.
    /// </summary>
    public void RequestLockAnimation(bool isLock)
    {
        if (isLock)
        {
            m_LockRequestCount++;
        }
        else
        {
            m_LockRequestCount--;
        }
    }

    public void OpenDoor()
    {
        m_CloseDoorObject.SetActive(false);
        m_OpenDoorObject.SetActive(true);
        m_OpenDoorRequestCount++;
    }
    /// <summary>
    /// Pairs with OpenDoor. When reverse is false, it also shows the open windows and launches
    /// window tip 1 unless that tip is already jumping. The light is then updated for the remaining
    /// occupancy.
    /// </summary>
    public void CloseDoor(bool reverse = true)
    {
        m_OpenDoorRequestCount--;
        // For example, two OpenDoor calls followed by one CloseDoor leave the count at 1, so the
        // door stays open.
        if (m_OpenDoorRequestCount == 0)
        {

            m_CloseDoorObject.SetActive(true);
            m_OpenDoorObject.SetActive(false);
        }

        if (!reverse)
        {
            this._VisibleWindow(false);

            if (!this.windowTips[1].jump)
            {
                StartCoroutine(this._Fade(this.windowTips[1]));
            }
        }
        this.ToggleLightUp();
    }
    /// <summary>
    /// Forces the door closed whatever the outstanding requests, then restores the closed window
    /// and the hidden tips.
    /// </summary>
    public void ResetDoor()
    {
        m_OpenDoorRequestCount = 0;
        m_CloseDoorObject.SetActive(true);
        m_OpenDoorObject.SetActive(false);

        this._VisibleWindow(true);
        this._WindowTipsReset();
    }

    public virtual void ToggleLightUp()
    {
        if (m_LightObject != null)
        {
            // The light is on while at least one character is inside.
            m_LightObject.SetActive(IsBusy());
        }
    }
    /// <summary>
    /// Rate-limits exits: a true result records the time. With an interval of 1.0, calls 0.5 s
    /// apart return true and then false.
    /// </summary>
    public bool CanExitRoom()
    {
        if (Time.time - m_LastExitTime > m_ExitRoomInterval)
        {
            m_LastExitTime = Time.time;
            return true;
        }

        return false;
    }
    public void PlayTapAnimation()
    {
        if (this.IsAnimating() || this.IsLockingAnimation())
        {
            return;
        }
        // Animation.Play stops other clips on the same layer by default, so when both tap clips
        // exist, DecoPartsTap2 is the one left playing.
        if (this.GetComponent<Animation>().GetClip("DecopartsTap") != null)
        {
            this.GetComponent<Animation>().Play("DecopartsTap");
        }
        if (this.GetComponent<Animation>().GetClip("DecopartsTap2") != null)
        {
            this.GetComponent<Animation>().Play("DecopartsTap2");
        }
    }
    public virtual void PlayAnimation()
    {
        if (this.IsAnimating() || this.IsLockingAnimation())
        {
            return;
        }
        // The int overload of Random.Range excludes its maximum. With three clips, for example,
        // this yields 0 or 1 and plays DecoHouse0 or DecoHouse1.
        int clipIndex = UnityEngine.Random.Range(0, this.GetComponent<Animation>().GetClipCount() - 1);
        this.GetComponent<Animation>().Play("DecoHouse" + clipIndex);
    }
    public bool IsAnimating()
    {
        return this.GetComponent<Animation>().isPlaying;
    }

    private bool IsLockingAnimation()
    {
        return m_LockRequestCount > 0;
    }

    /// <summary>
    /// Passing true shows the closed window and hides every open one; false does the reverse.
    /// Nothing changes if either field is unassigned.
    /// </summary>
    private void _VisibleWindow(bool visible = true)
    {
        if (this.m_WindowClose != null &&
            this.m_WindowOpen != null)
        {
            this.m_WindowClose.SetActive(visible);
            for (int i = 0; i < this.m_WindowOpen.Length; ++i)
            {
                this.m_WindowOpen[i].SetActive(!visible);
            }
        }
    }

    /// <summary>
    /// Returns every tip to an invisible, inactive state at startPoint with baseScale and jump
    /// cleared. It also recomputes the mirrored points from the current movePoint and endPoint.
    /// </summary>
    private void _WindowTipsReset()
    {
        for (int i = 0; i < this.windowTips.Length; ++i)
        {
            this.windowTips[i].sprite.color = new Color(1.0f, 1.0f, 1.0f, 0.0f);
            Vector3 turnEndPos = this.windowTips[i].endPoint;
            turnEndPos.x = turnEndPos.x * -1.0f;
            this.windowTips[i].turnEndPoint = turnEndPos;
            Vector3 fromPos = this.windowTips[i].movePoint;
            fromPos.x = fromPos.x * -1.0f;
            this.windowTips[i].flipMovePosition = fromPos;

            this.windowTips[i].go.transform.localPosition = this.windowTips[i].startPoint;
            this.windowTips[i].go.SetActive(false);
            this.windowTips[i].jump = false;
            this.windowTips[i].sprite.scale = this.windowTips[i].baseScale;
        }
    }

    /// <summary>
    /// First stage of a tip's flight: over moveTime/2 seconds it follows a quadratic Bezier curve
    /// from startPoint to movePoint, mirrored when turned. Scale grows and alpha changes during the
    /// flight, then _MoveWindowTip runs the second stage.
    /// </summary>
    private IEnumerator _Fade(WindowTip tips)
    {
        tips.jump = true;

        Vector2 _scale = tips.baseScale;
        // A turned tower mirrors the sprite by negating x scale.
        if (this.IsTurned())
        {
            _scale.x = _scale.x * -1.0f;
        }
        tips.sprite.scale = _scale;

        float time = tips.moveTime / 2;
        float t = 0.0f;

        Vector3 jCurves = tips.bezierOffset;

        Vector3 toPosition = (this.IsTurned()) ? tips.flipMovePosition : tips.movePoint;

        // The control point is the sum of start, target and bezierOffset, times moveTime/2. For
        // example, start (0,0,0), target (1,1,0), offset (0,1,0) and moveTime 1 give (1,2,0) times
        // 0.5, which is (0.5,1,0).
        Bezier2 bezier = new Bezier2(
           tips.startPoint,
           (tips.startPoint + toPosition + jCurves) * tips.moveTime / 2,
           toPosition);

        while (t < time)
        {
            if (!tips.go.activeSelf)
            {
                tips.go.SetActive(true);
            }

            float d = Mathf.Clamp01(t / time);

            tips.sprite.color = new Color(1.0f, 1.0f, 1.0f, 0.0f + Mathf.Clamp01(t / this.windowTipAliveTime * 1.4f));
            if (!this.IsTurned())
            {
                // The lower bound is the current scale plus Clamp01(t/windowTipAliveTime)/5000, so
                // each frame adds that step, capped at maxScale. At t equal to windowTipAliveTime,
                // each frame adds 0.0002.
                tips.sprite.scale = new Vector2(Mathf.Clamp(tips.sprite.scale.x, tips.sprite.scale.x + Mathf.Clamp01(t / this.windowTipAliveTime) / 5000.0f, tips.maxScale.x),
                                                  Mathf.Clamp(tips.sprite.scale.y, tips.sprite.scale.y + Mathf.Clamp01(t / this.windowTipAliveTime) / 5000.0f, tips.maxScale.y));
            }else
            {
                tips.sprite.scale = new Vector2(Mathf.Clamp(-tips.sprite.scale.x, -tips.sprite.scale.x + -Mathf.Clamp01(t / this.windowTipAliveTime) / 5000.0f, -tips.maxScale.x),
                                                  Mathf.Clamp(tips.sprite.scale.y, tips.sprite.scale.y + Mathf.Clamp01(t / this.windowTipAliveTime) / 5000.0f, tips.maxScale.y));
            }
            tips.go.transform.localPosition = (Vector3)bezier.GetPointAtTime(d);
            // Alpha is 1.5 at t=0, 1.0 at half of windowTipAliveTime, and stays at 0.5 once t
            // reaches it.
            tips.sprite.color = new Color(1.0f, 1.0f, 1.0f, 1.0f + (0.5f - Mathf.Clamp01(t / this.windowTipAliveTime)));
            t += Time.deltaTime;
            yield return null;
        }

        // The last frame's d can be below 1, so the tip is snapped exactly onto the target.
        tips.go.transform.localPosition = toPosition;

        yield return null;
        yield return StartCoroutine(this._MoveWindowTip(tips));
    }

    /// <summary>
    /// Second stage: the tip moves from the jump point to endPoint, mirrored when turned, over the
    /// full moveTime. Alpha falls from 1 to 0 over windowTipAliveTime, then the closed window
    /// returns and all tips are reset.
    /// </summary>
    private IEnumerator _MoveWindowTip(WindowTip tips)
    {
        tips.go.SetActive(true);
        yield return null;
        Vector3 jCurves = tips.bezierOffset;

        Vector3 toPosition = (this.IsTurned()) ? tips.turnEndPoint : tips.endPoint;
        Vector3 fromPosition = (this.IsTurned()) ? tips.flipMovePosition : tips.movePoint;

        Bezier2 bezier = new Bezier2(
            fromPosition,
            (tips.startPoint + toPosition + jCurves) * tips.moveTime / 2,
            toPosition);

        float time = tips.moveTime;
        float t = 0.0f;

        while (t < time)
        {
            float d = Mathf.Clamp01(t / time);

            tips.go.transform.localPosition = (Vector3)bezier.GetPointAtTime(d);
            tips.sprite.color = new Color(1.0f, 1.0f, 1.0f,  1.0f - Mathf.Clamp01(t / this.windowTipAliveTime));
            t += Time.deltaTime;
            yield return null;
        }

        tips.go.transform.localPosition = toPosition;
        this._VisibleWindow(true);

        yield return null;
        yield return StartCoroutine(this._MoveWindowTipEnd());
    }

    /// <summary>
    /// Resets every tip, not only the one that just finished.
    /// </summary>
    private IEnumerator _MoveWindowTipEnd()
    {
        this._WindowTipsReset();
        yield return null;
    }

    void Start()
    {
        // Each face's base orientation is tilted 30° about X and turned -45° (left) or +45°
        // (right) about Y.
        eyeRotateLeft = Quaternion.Euler(30, 0, 0) * Quaternion.Euler(0, -45, 0);
        eyeRotateRight = Quaternion.Euler(30, 0, 0) * Quaternion.Euler(0, 45, 0);
    }

    private Quaternion _CalculateHandRotate(float angle, bool left)
    {
        // The face orientation is applied after the spin about the hand's local Z axis, so the
        // hand turns within the tilted face.
        return (left ? eyeRotateLeft : eyeRotateRight) * Quaternion.AngleAxis(angle, new Vector3(0, 0, 1));
    }

    private void _UpdateClock(float hAngle, float mAngle, Clock clock)
    {
        // A face whose parent lies at negative local x uses the left orientation.
        var isLeft = (clock.hourHand.transform.parent.localPosition.x < 0);

        clock.hourHand.transform.localPosition = Vector3.zero;
        clock.minuteHand.transform.localPosition = Vector3.zero;

        clock.hourHand.transform.localRotation = _CalculateHandRotate(-hAngle, isLeft);
        clock.minuteHand.transform.localRotation = _CalculateHandRotate(-mAngle, isLeft);
    }

    /// <summary>
    /// Shows the open windows, launches window tip 0, and plays count chimes spaced
    /// timeSignalInterval apart. A count of 0 comes from h%12 at 0:00 or 12:00 and is played as 12.
    /// At 15:00, for example, it chimes 3 times.
    /// </summary>
    IEnumerator _PlaySE(int count)
    {
        _VisibleWindow(false);
        StartCoroutine(this._Fade(this.windowTips[0]));

        if (count == 0)
        {
            count = 12;
        }

        for (int i = 0; i < count; ++i)
        {
            SoundManager.GetInstance().Play(this.timeSignalSE, 0.8f, Time.frameCount);
            yield return new WaitForSeconds(timeSignalInterval);
        }
    }

    private void _UpdateClock()
    {
        var time = ServerStatusController.GetCurrentServerTime();
        var h = time.Hour;
        var m = time.Minute;
        var s = time.Second;

        // Integer division gives 0.5° per minute and drops an odd minute. For example, 3:30 gives
        // 210/2 = 105° and 3:31 also gives 105°.
        var horzAngle = ((h * 60 + m) / 2);
        // 6度/分 1度/10秒
        var vertAngle = m * 6 + s / 10.0f;

        // The chime fires only on the 59-to-0 rollover, so both minutes must be observed by
        // consecutive updates.
        if (this.beforeMinute == 59 && m == 0)
        {
            StartCoroutine(this._PlaySE(h%12));
        }
        this.beforeMinute = m;

        // All faces show the same time.
        foreach (var clock in this.clocks)
        {
            this._UpdateClock(horzAngle, vertAngle, clock);
        }
    }

    protected override void Update()
    {
        base.Update();
        // The clock is refreshed on one frame in five.
        if (Time.frameCount % 5 == 0)
        {
            _UpdateClock();
        }
    }
}
