/*
 * Runs a statue decoration with several entry points, each tracked as one bit in used. A character
 * claims a seat and later frees it through Finish with the same flag. With simultaneousUse off,
 * one occupant locks the whole statue; with it on, each entry point is taken independently.
 * IsUsable gives the first free, nearby entry a RoutineParam with transformed points and per-seat
 * timings, and the heart methods play effects on request.
 */
using UnityEngine;

public class ValentineDrarivanStatue : DecopartsManager
{
    [SerializeField]
    private bool simultaneousUse;
    [SerializeField]
    public Vector3[] entryPoints;
    [SerializeField]
    public Vector3[] middlePoints;
    [SerializeField]
    public Vector3[] actionPoints;
    [SerializeField]
    public Vector3[] runningPoints;
    [SerializeField]
    public bool[] usePointsFlag;
    [SerializeField]
    private ActionType[] ActionTypes;
    [SerializeField]
    private float[] sitTimes;
    [SerializeField]
    private float[] sitStartTimings;
    [SerializeField]
    private GameObject m_Ripple;
    [SerializeField]
    private Vector3[] lookPositions;
    /// <summary>
    /// Bit i set means entry point i is taken. Finish clears bits using the caller's useFlag.
    /// </summary>
    private int used;

    [SerializeField]
    private Animation m_HeartAnimationCenter;
    [SerializeField]
    private Animation m_HeartAnimationLeft;
    [SerializeField]
    private Animation m_HeartAnimationRight;

    [SerializeField]
    private float minSitTime = 5.0f;
    [SerializeField]
    private float maxSitTime = 10.0f;
    [SerializeField]
    private CharacterState changeState = CharacterState.Decoparts_ValentineDrarivanStatue;

    public enum ActionType
    {
        SitAround,
        Running
    }

    public class RoutineParam
    {
        public Vector3 entryPoint;
        public Vector3 middlePoint;
        public Vector3 actionPoint;
        public Vector3[] runningPoints;
        public bool[] usePointsFlag;
        public ActionType actionType;
        public float actionTime;
        public float actionStartTiming;
        public int index;
        public GameObject ripple;
        public int useFlag;
        public float minSitTime;
        public float maxSitTime;
        public Vector3 lookPosition;
    }

    public override Vector3[] GetEntryPoints()
    {
        return RevisionTurn(entryPoints);
    }

    public override bool IsBusy()
    {
        return used != 0;
    }

    public override bool IsAllBusy()
    {
        // With simultaneous use, every entry point's bit must be set: three points give the mask
        // (1 << 3) - 1 = 7.
        return !simultaneousUse ? used != 0 : used == ((1 << entryPoints.Length) - 1);
    }

    public override bool IsPlayingAnimation()
    {
        return !simultaneousUse ? IsBusy() : IsAllBusy();
    }

    public override bool IsBusyByEntryPoint(int entryPointIndex)
    {
        // In simultaneous mode only this entry's bit counts. Otherwise any occupant makes every
        // entry busy.
        return simultaneousUse ? (((1 << entryPointIndex) & used) != 0) : (used != 0);
    }

    protected override void Awake()
    {
        base.Awake();
        used = 0;
    }
    
    public void Finish(int useFlag)
    {
        used &= ~useFlag;
    }

    protected override DecopartsManager.Param IsUsable(Character chara)
    {
        if (!simultaneousUse && used != 0)
        {
            return null;
        }
        Vector3 catPos = chara.transform.localPosition - transform.localPosition;
        // Picks the lowest-index entry that is free and within ENTRY_DISTANCE_LIMIT_SQR of the
        // character's offset from the statue. middlePoints, actionPoints, ActionTypes, sitTimes
        // and sitStartTimings share this index, so each needs at least as many entries as
        // entryPoints.
        for (int i = 0; i < entryPoints.Length; ++i)
        {
            Vector3 tPos = RevisionTurn(entryPoints[i]);
            int useFlag = 1 << i;
            if ((useFlag & used) != 0)
            {
                continue;
            }
            if ((tPos - catPos).sqrMagnitude > ENTRY_DISTANCE_LIMIT_SQR)
            {
                continue;
            }
            // The bit is claimed before the param is returned. The param's useFlag lets Finish
            // release exactly this seat.
            used |= useFlag;
            // runningPoints and usePointsFlag are the same for every seat. usePointsFlag is the
            // statue's own array instance, so a change made through one param is seen by all.
            RoutineParam param = new RoutineParam()
            {
                entryPoint = TransformPoint(entryPoints[i]),
                middlePoint = TransformPoint(middlePoints[i]),
                actionPoint = TransformPoint(actionPoints[i]),
                runningPoints = TransformPoint(runningPoints),
                usePointsFlag = usePointsFlag,
                actionType = ActionTypes[i],
                actionTime = sitTimes[i],
                actionStartTiming = sitStartTimings[i],
                index = i,
                ripple = m_Ripple,
                useFlag = useFlag,
                minSitTime = this.minSitTime,
                maxSitTime = this.maxSitTime
            };
            // lookPositions may be shorter than entryPoints. Seats without an entry look at the
            // transformed origin instead.
            if (i < lookPositions.Length)
            {
                param.lookPosition = TransformPoint(lookPositions[i]);
            }
            else
            {
                param.lookPosition = TransformPoint(Vector3.zero);
            }

            return CreateParam(changeState, param);
        }
        return null;
    }

    /// <summary>
    /// Each heart effect is optional, and a missing Animation is skipped. The object is activated
    /// before Play because an inactive one does not animate.
    /// </summary>
    public void PlayAnimCenter()
    {
        if (m_HeartAnimationCenter != null)
        {
            m_HeartAnimationCenter.gameObject.SetActive(true);
            m_HeartAnimationCenter.Play();
        }
    }
    
    public void PlayAnimLeft()
    {
        if (m_HeartAnimationLeft != null)
        {
            m_HeartAnimationLeft.gameObject.SetActive(true);
            m_HeartAnimationLeft.Play();
        }
    }
    
    public void PlayAnimRight()
    {
        if (m_HeartAnimationRight != null)
        {
            m_HeartAnimationRight.gameObject.SetActive(true);
            m_HeartAnimationRight.Play();
        }
    }
}
