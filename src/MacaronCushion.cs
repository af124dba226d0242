/*
 * Lets characters use the cushion from entry points, each tracked as one bit in used. IsUsable
 * claims the first free entry within reach and builds a RoutineParam for a sit, jump or dive. The
 * character returns that bit through Finish. The busy queries read the same mask, so a slot stays
 * busy from IsUsable until Finish gets its useFlag.
 */
using UnityEngine;


public class MacaronCushion : DecopartsManager
{
    [SerializeField]
    private bool simultaneousUse = true;

    [SerializeField]
    public Vector3[] entryPoints;
    [SerializeField]
    public Vector3[] sitPoints;
    [SerializeField]
    public Vector3[] jumpPoints;
    [SerializeField]
    public Vector3[] divePoints;
    [SerializeField]
    private float minSitTime=5.0f;
    [SerializeField]
    private float maxSitTime=10.0f;
    [SerializeField]
    private float[] sitTimes;
    [SerializeField]
    private float[] sitStartTimings;
    [SerializeField]
    private float diveParsent;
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
    private CharacterState changeState = CharacterState.Decoparts_MacaronCushion;

    [SerializeField]
    private ParticleSystem dustParticle;
    /// <summary>
    /// Plays dust only when a particle system is assigned, so cushions without one can still call
    /// this.
    /// </summary>
    public void EmmitDustParticle()
    {
        if (dustParticle != null)
        {
            dustParticle.Play();
        }
    }

    public enum ActionType
    {
        Sit,
        Jump,
        Dive,
    }

    public class RoutineParam
    {
        public Vector3 entryPoint;
        public Vector3 jumpPoint;
        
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
    };

    public override Vector3[] GetEntryPoints()
    {
        return RevisionTurn(entryPoints);
    }

    /// <summary>
    /// Bit i is set while entry point i is occupied; e.g. 5 (binary 101) means entries 0 and 2 are
    /// taken.
    /// </summary>
    int used;
    public override bool IsBusy()
    {
        return used != 0;
    }
    public override bool IsAllBusy()
    {
        // The mask comes from the sitPoints count, not entryPoints: with two sit points it is 3,
        // so both bits 0 and 1 must be set.
        int mask2 = (1<<sitPoints.Length)-1;
        return (used & mask2) == mask2;
    }
    public override bool IsPlayingAnimation()
    {
        return IsAllBusy();
    }

    public override bool IsBusyByEntryPoint(int entryPointIndex)
    {
        // With simultaneousUse off, any occupant blocks every entry; otherwise only that entry's
        // own bit matters.
        if (simultaneousUse)
        {
            return (used & (1 << entryPointIndex)) != 0;
        }
        else
        {
            return used != 0;
        }
    }

    protected override void Awake()
    {
        base.Awake();
        used = 0;
    }

    public void Finish(int useFlag)
    {
        // Takes the bit mask stored in RoutineParam.useFlag, not an index, and clears only that
        // bit.
        used &= ~useFlag;
    }

    protected override Param IsUsable(Character chara)
    {
        // Distance is measured relative to the cushion and compared squared, avoiding a square
        // root.
        Vector3 crPos = chara.transform.localPosition - transform.localPosition;
        for (int i = 0; i < entryPoints.Length; i++)
        {
            Vector3 entryp = RevisionTurn(entryPoints[i]);
            int mask = 1 << i;
            if ((mask&used) != 0) continue;

            Vector3 dif = entryp-crPos;
            if (dif.sqrMagnitude > ENTRY_DISTANCE_LIMIT_SQR) continue;

            // Claiming the slot before building the routine makes a later check in the same frame
            // skip this entry.
            used |= mask;
            
            RoutineParam rt = new RoutineParam();
            bool jump = true;

            bool haveDive = i < sitPoints.Length && sitPoints[i] != Vector3.zero;
            bool haveSit = i < divePoints.Length && divePoints[i] != Vector3.zero;
            // With both points set the choice is random: Random.value lies in 0..1, so diveParsent
            // 0.3 gives about 30% dives. With only a sit point the routine jumps; with only a dive
            // point, or neither, it dives.
            if (haveDive && haveSit)
            {
                jump = Random.value >= diveParsent;
            }
            else
            {
                jump = haveDive;
            }
            // Entry 0 always sits whatever jump says. For indices above 1 no case matches, and rt
            // keeps its defaults: Sit, zero points and zero times.
            switch (i)
            {
                case 0:
                    rt.actionStartTiming = sitStartTimings[i];
                    rt.actionTime = sitTimes[i];
                    rt.situpTime = sitTimes[i];// ソファはactionTimeと同じ
                    rt.actionPoint = RevisionTurn(sitPoints[i]);
                    rt.entryPoint = entryp;
                    rt.actionType = ActionType.Sit;
                    break;
                case 1:
                    if (jump)
                    {
                        rt.jumpPoint = jumpPoints[i];
                        rt.actionStartTiming = sitStartTimings[i];
                        rt.actionTime = sitTimes[i];
                        rt.situpTime = sitTimes[i];// ソファはactionTimeと同じ
                        rt.actionPoint = RevisionTurn(sitPoints[i]);
                        rt.entryPoint = entryp;
                        rt.actionType = ActionType.Jump;
                    }
                    else
                    {
                        // The dive arrays are indexed by i, so each needs an entry at i whenever
                        // this branch can run.
                        rt.actionStartTiming = diveStartTimings[i];
                        rt.actionTime = diveTimes[i];
                        rt.actionPoint = RevisionTurn(divePoints[i]);
                        rt.situpTime = diveSitupTimes[i];
                        rt.action2StartTiming = diveAnimeSwitchTimings[i];
                        rt.diveJumpHeight = diveJumpHeight[i];
                        rt.diveLandingOffset = diveLandingOffset[i];
                        rt.entryPoint = entryp;
                        rt.actionType = ActionType.Dive;
                    }
                    break;
            }
            rt.useFlag = mask;
            rt.minSitTime = minSitTime;
            rt.maxSitTime = maxSitTime;
            return CreateParam(changeState, rt);
        }
        return null;
    }

}
