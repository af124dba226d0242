/*
 * Runs a rain-shelter house decoration that gives each character an entry point and a routine to
 * carry out, then plays the house's effects while it is in use. IsUsable claims the first free
 * entry point within range by setting its bit in m_UseMask and raising m_EnteringCount. Finish
 * clears that bit and lowers the count, and lights, smoke, rain-drop sprites and the TeruDrarivan
 * clip switch off only as those values drop back. While any bit is set, Update spawns rain lines
 * and drops on a timer. Door opening is reference-counted through OpenDoor and CloseDoor, and a
 * static list of live houses lets GetRandomDecoHouse pick one that is fixed and not full.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Random = UnityEngine.Random;

public class RainShelterHouse : DecopartsManager
{
    /// <summary>
    /// The routine a character is given: IsUsable assigns ENTERING to entry point 0 and SIT to
    /// entry point 1, and any other index keeps the default RIDE with no parameter block.
    /// </summary>
    public enum ActionType
    {
        RIDE,
        SIT,
        ENTERING,
    }

    /// <summary>
    /// Positions in the house's local space plus a viewing time range in seconds; IsUsable clones
    /// it and converts thresholdPoint and sitPoint with TransformPoint, while the window points
    /// stay as authored.
    /// </summary>
    [Serializable]
    public class Sitting : System.ICloneable
    {
        public Vector3 thresholdPoint;
        public Vector3 sitPoint;
        public Vector3 windowFromPoint;
        public Vector3 windowThresholdPoint;
        public Vector3 windowToPoint;

        public int minViewSec = 10;
        public int maxViewSec = 30;

        /// <summary>
        /// A shallow copy is enough because every field is a value type, so changing the copy's
        /// points leaves the serialized template untouched.
        /// </summary>
        public object Clone()
        {
            return MemberwiseClone();
        }
    }

    /// <summary>
    /// Local-space waypoints plus stay and sit timings; IsUsable clones it so each routine gets its
    /// own copy, then converts all three points with TransformPoint.
    /// </summary>
    [Serializable]
    public class Entering : System.ICloneable
    {
        public Vector3 thresholdPoint;
        public Vector3 stayPoint;
        public Vector3 sitPoint;
        public int minStaySec = 3;
        public int maxStaySec = 5;
        public float sitTime = 0.1f;

        public object Clone()
        {
            return MemberwiseClone();
        }
    }

    /// <summary>
    /// useMask holds the single bit of the claimed entry point, which is the value Finish expects
    /// in order to release it.
    /// </summary>
    public class RoutineParam
    {
        public int index;

        public int useMask;

        public Vector3 entryPoint;
        public ActionType actionType;

        public Sitting sittingParams;
        public Entering enteringParams;

        public float minRainDropInterval;
        public float maxRainDropInterval;
    }

    [SerializeField]
    private List<Vector3> m_EntryPoints;
    [SerializeField]
    private GameObject m_RainLine;
    [SerializeField]
    private List<Transform> m_RainLinePoints;
    [SerializeField]
    private GameObject m_RainDrop;
    [SerializeField]
    private List<Transform> m_RainDropPoints;
    [SerializeField]
    private Animation m_TeruDrarivanAnimation;
    [SerializeField]
    private Sitting m_SittingParam;
    [SerializeField]
    private Entering m_EnteringParam;
    [SerializeField]
    private List<GameObject> m_CloseDoorObjects;
    [SerializeField]
    private List<GameObject> m_OpenDoorObjects;
    [SerializeField]
    private List<GameObject> m_LightOnObjects;
    [SerializeField]
    private List<GameObject> m_LightOffObjects;
    [SerializeField]
    private List<ParticleEmitter> m_SmokeParticles;
    [SerializeField]
    private List<GameObject> m_CloseWindowObjects;
    [SerializeField]
    private List<GameObject> m_OpenWindowObjects;
    [SerializeField]
    private List<exSpriteAnimation> m_RainDropAnimation;

    [SerializeField]
    private float m_ExitRoomInterval = 1.0f;
    [SerializeField]
    private float m_MinRainDropInterval = 0.5f;
    [SerializeField]
    private float m_MaxRainDropInterval = 1.5f;
    [SerializeField]
    private float m_RainDropInterval = 1.5f;

    /// <summary>
    /// Number of OpenDoor calls not yet matched by CloseDoor; ResetDoor sets it back to zero.
    /// </summary>
    private int m_OpenDoorRequestCount;
    /// <summary>
    /// Routines handed out by IsUsable minus those ended by Finish; SetLight(false) and
    /// SetSmog(false) only take effect when this is zero.
    /// </summary>
    private int m_EnteringCount;
    /// <summary>
    /// Outstanding lock requests; the tap and house animations are skipped while this is above
    /// zero.
    /// </summary>
    private int m_LockRequestCount;

    /// <summary>
    /// Time of the last exit granted by CanExitRoom.
    /// </summary>
    private float m_LastExitTime;

    private float m_NextRainDropTime;

    /// <summary>
    /// One bit per entry point index, set while that entry point is claimed; for example, claiming
    /// index 1 sets the value 2.
    /// </summary>
    private int m_UseMask;

    [SerializeField]
    private static int MAX_SITTING_COUNT = 1;
    [SerializeField]
    private static int MAX_ENTERING_COUNT = 1;
    [SerializeField]
    private static int MAX_RIDING_COUNT = 0;
    /// <summary>
    /// Sums the three limits above, which gives 2 with the values shown.
    /// </summary>
    private static int MAX_ACTION_COUNT = MAX_SITTING_COUNT + MAX_ENTERING_COUNT + MAX_RIDING_COUNT;

    /// <summary>
    /// Every house that has run Awake and has not yet been destroyed, shared across instances for
    /// GetRandomDecoHouse.
    /// </summary>
    private static List<RainShelterHouse> decoHouses = new List<RainShelterHouse>();

    public override Vector3[] GetEntryPoints()
    {
        return RevisionTurn(m_EntryPoints.ToArray());
    }

    public override bool IsBusy()
    {
        return m_UseMask != 0;
    }

    public override bool IsAllBusy()
    {
        // With two entry points the mask is (1 << 2) - 1 = 3, so the house counts as full only
        // when bits 0 and 1 are both set.
        int allActionMask = (1 << m_EntryPoints.Count) - 1;
        return (m_UseMask & allActionMask) == allActionMask;
    }

    public override bool IsBusyByEntryPoint(int entryPointIndex)
    {
        return (m_UseMask & (1 << entryPointIndex)) != 0;
    }

    public override bool IsPlayingAnimation()
    {
        return IsAllBusy();
    }

    /// <summary>
    /// Releases the bits in useMask and ends one routine. Lights and smoke go off only if no other
    /// routine is still counted, and the rain-drop and TeruDrarivan effects stop only once no entry
    /// point remains claimed.
    /// </summary>
    public void Finish(int useMask)
    {
        m_UseMask &= ~useMask;
        m_EnteringCount--;

        SetLight(false);
        SetSmog(false);

        if (m_UseMask == 0)
        {
            StopRainDropAnimation();
            StopTeruAnimation();
        }
        return;
    }

    protected override void Awake()
    {
        base.Awake();
        m_UseMask = 0;
        m_EnteringCount = 0;

        // Registers the house so GetRandomDecoHouse can find it; OnDestroy removes it again.
        decoHouses.Add(this);

        return;
    }

    protected override void Update()
    {
        base.Update();

        // While any entry point is in use, a new CreateRainDrop coroutine starts at most once per
        // m_RainDropInterval, and each one waits m_RainDropInterval before spawning.
        if (m_UseMask <= 0 || Time.time < m_NextRainDropTime)
        {
            return;
        }

        m_NextRainDropTime = Time.time + m_RainDropInterval;
        StartCoroutine(CreateRainDrop());

        return;
    }

    private void OnDestroy()
    {
        decoHouses.Remove(this);
    }

    public static RainShelterHouse GetRandomDecoHouse()
    {
        // Returns null when no house is registered.
        if (decoHouses.Count == 0)
        {
            return null;
        }

        RainShelterHouse[] useableHouses = decoHouses
            .Where(house =>
            {
                // The null test uses Unity's overloaded equality, so a destroyed house is skipped
                // as well.
                if (house == null || house.objManager == null)
                {
                    return false;
                }

                return house.objManager.IsFixed() && !house.IsAllBusy();
            })
            .ToArray();

        if (useableHouses.Length <= 0)
        {
            return null;
        }

        // Integer Random.Range excludes the upper bound, so every usable house is equally likely
        // to be picked.
        return useableHouses[UnityEngine.Random.Range(0, useableHouses.Length)];
    }

    protected override Param IsUsable(Character chara)
    {
        if (!IsAllBusy())
        {
            // The character's position is taken relative to this house in their shared parent's
            // local space.
            Vector3 charaPos = chara.transform.localPosition - transform.localPosition;

            // 入り口が空いているかチェック
            for (int i = 0; i < m_EntryPoints.Count; ++i)
            {
                if (IsBusyByEntryPoint(i))
                {
                    continue;
                }

                // RevisionTurn adjusts the authored point for the house's turn before the test,
                // and the distance is compared squared so no square root is needed.
                Vector3 entryPos = RevisionTurn(m_EntryPoints[i]);

                if ((entryPos - charaPos).sqrMagnitude > ENTRY_DISTANCE_LIMIT_SQR)
                {
                    continue;
                }

                // Unlike entryPos above, entryPoint is converted with TransformPoint, so the
                // routine receives it in the space TransformPoint produces.
                RoutineParam rp = new RoutineParam()
                {
                    useMask = 1 << i,
                    entryPoint = TransformPoint(m_EntryPoints[i]),
                    minRainDropInterval = m_MinRainDropInterval,
                    maxRainDropInterval = m_MaxRainDropInterval,
                };

                switch (i)
                {
                    case 0:
                        rp.actionType = ActionType.ENTERING;
                        rp.enteringParams = m_EnteringParam.Clone() as Entering;
                        rp.enteringParams.thresholdPoint = TransformPoint(rp.enteringParams.thresholdPoint);
                        rp.enteringParams.stayPoint = TransformPoint(rp.enteringParams.stayPoint);
                        rp.enteringParams.sitPoint = TransformPoint(rp.enteringParams.sitPoint);
                        break;

                    case 1:
                        rp.actionType = ActionType.SIT;
                        rp.sittingParams = m_SittingParam.Clone() as Sitting;
                        rp.sittingParams.thresholdPoint = TransformPoint(rp.sittingParams.thresholdPoint);
                        rp.sittingParams.sitPoint = TransformPoint(rp.sittingParams.sitPoint);
                        break;
                }

                // Claiming before returning means a second character checked in the same frame
                // moves on to the next free index.
                m_UseMask |= rp.useMask;
                m_EnteringCount++;

                // 条件が整った
                return CreateParam(CharacterState.Decoparts_RainShelterHouse, rp);
            }
        }

        return null;
    }

    public override bool IsAnimationEnable()
    {
        return !IsBusy();
    }

    /// <summary>
    /// Requests are counted, so each lock needs a matching unlock; animations play again only once
    /// the count is back to zero or below.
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

    /// <summary>
    /// Each call shows the open-door objects and adds one request; the closed objects come back
    /// only after every request has been matched by CloseDoor.
    /// </summary>
    public void OpenDoor()
    {
        m_CloseDoorObjects.ForEach(o => { o.SetActive(false); });
        m_OpenDoorObjects.ForEach(o => { o.SetActive(true); });

        ++m_OpenDoorRequestCount;
    }

    public void CloseDoor()
    {
        --m_OpenDoorRequestCount;
        // For example, after two opens the first CloseDoor leaves the count at 1 and the door
        // open, and the second brings it to 0 and shows the closed door.
        if (m_OpenDoorRequestCount == 0)
        {
            m_CloseDoorObjects.ForEach(o => { o.SetActive(true); });
            m_OpenDoorObjects.ForEach(o => { o.SetActive(false); });
        }
    }

    /// <summary>
    /// Zeroes the door count and forces lights and smoke off through the Force variants, which
    /// ignore m_EnteringCount.
    /// </summary>
    public void ResetDoor()
    {
        m_OpenDoorRequestCount = 0;

        m_CloseDoorObjects.ForEach(o => { o.SetActive(true); });
        m_OpenDoorObjects.ForEach(o => { o.SetActive(false); });

        SetLightForce(false);
        SetSmogForce(false);
    }

    public void OpenWindow()
    {
        m_CloseWindowObjects.ForEach(o => { o.SetActive(false); });
        m_OpenWindowObjects.ForEach(o => { o.SetActive(true); });
    }

    public void CloseWindow()
    {
        m_CloseWindowObjects.ForEach(o => { o.SetActive(true); });
        m_OpenWindowObjects.ForEach(o => { o.SetActive(false); });
    }

    /// <summary>
    /// Turning the light on always applies; turning it off is skipped while any routine is still
    /// counted in m_EnteringCount.
    /// </summary>
    public void SetLight(bool isEnable)
    {
        if (isEnable)
        {
            m_LightOnObjects.ForEach(o => { o.SetActive(true); });

            m_LightOffObjects.ForEach(o => { o.SetActive(false); });
        }
        else if (!isEnable && m_EnteringCount == 0)
        {
            m_LightOnObjects.ForEach(o => { o.SetActive(false); });

            m_LightOffObjects.ForEach(o => { o.SetActive(true); });
        }
    }

    private void SetLightForce(bool isEnable)
    {
        m_LightOnObjects.ForEach(o => { o.SetActive(isEnable); });

        m_LightOffObjects.ForEach(o => { o.SetActive(!isEnable); });
    }

    /// <summary>
    /// Uses the same rule as SetLight: emission starts unconditionally but stops only when
    /// m_EnteringCount is zero.
    /// </summary>
    public void SetSmog(bool isEnable)
    {
        m_SmokeParticles.ForEach(smoke =>
        {
            if (isEnable)
            {
                smoke.emit = true;
            }
            else if (!isEnable && m_EnteringCount == 0)
            {
                smoke.emit = false;
            }
        });
    }

    private void SetSmogForce(bool isEnable)
    {
        m_SmokeParticles.ForEach(smoke =>
        {
            smoke.emit = isEnable;
        });
    }

    /// <summary>
    /// Rate-limits exits by returning true and recording the time only when more than
    /// m_ExitRoomInterval seconds have passed since the last granted exit. With an interval of 1.0
    /// and an exit at 5.0, a call at 5.5 returns false and a call at 6.1 returns true.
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

    /// <summary>
    /// Does nothing while any clip on this object is playing or a lock is held; otherwise it plays
    /// whichever of the two tap clips exist.
    /// </summary>
    public void PlayTapAnimation()
    {
        if (IsAnimating() || IsLockingAnimation())
        {
            return;
        }

        if (this.GetComponent<Animation>().GetClip("DecopartsTap") != null)
        {
            this.GetComponent<Animation>().Play("DecopartsTap");
        }

        if (this.GetComponent<Animation>().GetClip("DecopartsTap2") != null)
        {
            this.GetComponent<Animation>().Play("DecopartsTap2");
        }
    }

    public void PlayAnimation()
    {
        if (IsAnimating() || IsLockingAnimation())
        {
            return;
        }

        // Integer Random.Range excludes its upper bound, so with 4 clips id is 0, 1 or 2, and the
        // clip played is DecoHouse0 to DecoHouse2.
        int id = UnityEngine.Random.Range(0, this.GetComponent<Animation>().GetClipCount() - 1);
        this.GetComponent<Animation>().Play("DecoHouse" + id);
    }


    /// <summary>
    /// Activates every rain-drop sprite and restarts its default animation; Finish calls the
    /// matching stop method once no entry point is claimed.
    /// </summary>
    public void PlayRainDropAnimation()
    {
        if (m_RainDropAnimation != null)
        {
            foreach (exSpriteAnimation ea in m_RainDropAnimation)
            {
                ea.gameObject.SetActive(true);
                ea.Play(ea.defaultAnimation.name);
            }
        }
    }

    public void StopRainDropAnimation()
    {
        if (m_RainDropAnimation != null)
        {
            foreach (exSpriteAnimation ea in m_RainDropAnimation)
            {
                ea.Stop();
                ea.gameObject.SetActive(false);
            }
        }
    }

    /// <summary>
    /// Starts the clip only when it is not already playing, so repeated calls do not restart it.
    /// </summary>
    public void PlayTeruAnimation()
    {
        if (!m_TeruDrarivanAnimation.isPlaying)
        {
            m_TeruDrarivanAnimation.Play("TeruDrarivan");
        }
    }

    public void StopTeruAnimation()
    {
        if (m_TeruDrarivanAnimation.isPlaying)
        {
            m_TeruDrarivanAnimation.Stop();
        }
    }


    /// <summary>
    /// Waits one interval, then spawns a rain line and a drop as children of the house at a random
    /// point. The same random index is used for m_RainLinePoints and m_RainDropPoints, so the line
    /// list needs at least as many entries as the drop list. The coroutine then idles until the
    /// rain line object is destroyed.
    /// </summary>
    public IEnumerator CreateRainDrop()
    {
        yield return new WaitForSeconds(m_RainDropInterval);

        int randomId = UnityEngine.Random.Range(0, m_RainDropPoints.Count);

        //雨線を作成
        GameObject rainline = Instantiate(m_RainLine);
        // Parenting before assigning localPosition makes the copied offset relative to the house.
        rainline.transform.parent = this.transform;
        //雨線の位置を変更
        rainline.transform.localPosition = m_RainLinePoints[randomId].transform.localPosition;

        //しずくを作成
        GameObject raindrop = Instantiate(m_RainDrop);
        raindrop.transform.parent = this.transform;
        //しずくの位置を変更
        raindrop.transform.localPosition = m_RainDropPoints[randomId].transform.localPosition;



        //雨線が消えるまで待機
        while (rainline != null)
        {
            // Unity's overloaded null check becomes true once the line object has been destroyed,
            // which ends the loop.
            yield return null;
        }
    }

    /// <summary>
    /// Reports whether any clip of the Animation component on this object is playing.
    /// </summary>
    public bool IsAnimating()
    {
        return this.GetComponent<Animation>().isPlaying;
    }

    private bool IsLockingAnimation()
    {
        return m_LockRequestCount > 0;
    }
}
