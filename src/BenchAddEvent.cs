/*
 * Works like a bench with bit-tracked entry points, but offers only sitting and diving, and
 * attaches a list of sound-event entries to each param. IsUsable takes the first free entry within
 * range, reserves its bit in used, chooses sit or dive, and returns the param through CreateParam.
 * Finish clears the bit carried in useFlag. Each ActionEventData pairs an ActionEvent with its
 * list of SoundManager effects.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class BenchAddEvent : DecopartsManager
{
    public class RoutineParam
    {
        public Vector3 entryPoint;
        public Vector3 actionPoint;
        public ActionType actionType;
        public float actionTime;
        public float situpTime;
        public float actionStartTiming;
        public float action2StartTiming;
        public float diveJumpHeight;
        public Vector3 diveLandingOffset;
        public int useFlag;
        public float minSitTime;
        public float maxSitTime;
        public List<ActionEventData> actionEventList;

    }

    /// <summary>
    /// Serializable so that Unity can store and edit the list entries on the component.
    /// </summary>
    [Serializable]
    public class ActionEventData
    {
        public ActionEvent onType;
        public List<SoundManager.SE> seList;
    }

    public enum ActionEvent
    {
        ON_STATE_CHANGE,
        ON_SIT_START,
        ON_SIT,
        ON_STAND,
    }

    public enum ActionType
    {
        Sit,
        Dive,
    }

    [SerializeField]
    private bool simultaneousUse = false;

    [SerializeField]
    public Vector3[] entryPoints;

    [SerializeField]
    public Vector3[] sitPoints;
    [SerializeField]
    public Vector3[] divePoints;

    /// <summary>
    /// Handed to every param by reference, so all routines read this same list instance.
    /// </summary>
    [SerializeField]
    private List<ActionEventData> m_actionEventList;

    [SerializeField]
    private float minSitTime = 5;
    [SerializeField]
    private float maxSitTime = 10;

    [SerializeField]
    private float[] sitTimes;

    [SerializeField]
    private float[] sitStartTimings;

    /// <summary>
    /// Chance in 0..1 of diving at an entry that has both a sit point and a dive point.
    /// </summary>
    [SerializeField]
    private float diveParsent = 0f;

    [SerializeField]
    private float[] diveTimes;

    [SerializeField]
    private float[] diveStartTimings;

    [SerializeField]
    private float[] diveJumpHeight;

    [SerializeField]
    private float[] diveAnimeSwitchTimings;

    [SerializeField]
    private float[] diveSitupTimes;

    [SerializeField]
    private Vector3[] diveLandingOffset;

    [SerializeField]
    private CharacterState changeState = CharacterState.Decoparts_Bench;

    /// <summary>
    /// Entry i owns bit 1 &lt;&lt; i; with simultaneousUse off, any set bit makes the whole bench
    /// busy.
    /// </summary>
    private int used;

    [SerializeField]
    private ParticleSystem dustParticle;

    public void EmmitDustParticle()
    {
        if (dustParticle != null)
        {
            dustParticle.Play();
        }
    }

    //###################################################################
    //
    //###################################################################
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
        // With sharing on, two entries are all busy only when used == 3.
        return (!simultaneousUse && used != 0)
            || (simultaneousUse && used == ((1 << entryPoints.Length) - 1));
    }

    public override bool IsPlayingAnimation()
    {
        return !simultaneousUse ? IsBusy() : IsAllBusy();
    }

    public override bool IsBusyByEntryPoint(int entryPointIndex)
    {
        if (simultaneousUse)
        {
            return (((1 << entryPointIndex) & used) != 0);
        }
        else
        {
            return (used != 0);
        }
    }

    protected override void Awake()
    {
        base.Awake();
        used = 0;
    }

    public void Finish(int useFlag)
    {
        // Removes only the given bits; e.g. used 3 followed by Finish(2) leaves entry 0 taken.
        used &= ~useFlag;
    }

    protected override Param IsUsable(global::Character chara)
    {
        if (!simultaneousUse && used != 0)
        {
            return null;
        }

        // Each turned entry point is compared with this offset by squared length against the
        // squared limit.
        Vector3 charaToDeco = chara.transform.localPosition - transform.localPosition;

        for (int i = 0; i < entryPoints.Length; i++)
        {
            Vector3 entryPoint = RevisionTurn(entryPoints[i]);

            int useFlag = (1 << i);
            if ((useFlag & used) != 0)
            {
                continue;
            }
            if ((entryPoint - charaToDeco).sqrMagnitude > ENTRY_DISTANCE_LIMIT_SQR)
            {
                continue;
            }

            // The bit is set before returning, so the next caller skips this entry until Finish.
            used |= useFlag;
            RoutineParam param = new RoutineParam();

            bool useSit = true;
            bool sitFlag = (i < sitPoints.Length && sitPoints[i] != Vector3.zero);
            bool diveFlag = (i < divePoints.Length && divePoints[i] != Vector3.zero);
            // If the entry has only one of the two points, that point decides; with neither point,
            // useSit is false and the dive arrays are read.
            if (sitFlag && diveFlag)
            {
                useSit = UnityEngine.Random.value >= diveParsent;
            }
            else
            {
                useSit = sitFlag;
            }
            if (useSit)
            {
                param.actionStartTiming = sitStartTimings[i];
                param.actionTime = sitTimes[i];
                // Sitting reuses sitTimes for the sit-up time.
                param.situpTime = sitTimes[i];
                param.actionPoint = RevisionTurn(sitPoints[i]);

                param.entryPoint = entryPoint;
                param.actionType = ActionType.Sit;
            }
            else
            {
                param.actionStartTiming = diveStartTimings[i];
                param.actionTime = diveTimes[i];
                param.actionPoint = RevisionTurn(divePoints[i]);
                param.situpTime = diveSitupTimes[i];
                param.action2StartTiming = diveAnimeSwitchTimings[i];
                param.diveJumpHeight = diveJumpHeight[i];
                param.diveLandingOffset = diveLandingOffset[i];
                param.entryPoint = entryPoint;
                param.actionType = ActionType.Dive;
            }
            param.useFlag = useFlag;
            param.minSitTime = minSitTime;
            param.maxSitTime = maxSitTime;
            // The param shares this component's list rather than a copy.
            param.actionEventList = m_actionEventList;
            return CreateParam(changeState, param);
        }
        return null;
    }

}
