/*
 * Lets characters use a bench through numbered entry points, each tracked as one bit of used.
 * IsUsable picks the first free entry in range and reserves its bit. It then chooses between
 * sitting and the dive variants from the per-entry arrays and chance settings, and passes the
 * result to CreateParam. The routine later hands RoutineParam.useFlag to Finish to free that bit.
 * simultaneousUse chooses whether several characters share the entries or one character takes the
 * whole bench.
 */
using System;
using UnityEngine;

public class Bench : DecopartsManager
{
    public class RoutineParam
    {
        public Vector3 entryPoint;
        public Vector3 actionPoint;
        public Vector3 sleepPoint;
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
    }


    public enum ActionType
    {
        Sit,
        Dive,
        DiveWithSleep,
    }

    [SerializeField]
    private bool simultaneousUse = false;

    /// <summary>
    /// The per-entry arrays below are indexed by entry point; a zero vector in sitPoints or
    /// divePoints means that action is not offered at that entry.
    /// </summary>
    [SerializeField]
    public Vector3[] entryPoints;

    [SerializeField]
    public Vector3[] sitPoints;
    [SerializeField]
    public Vector3[] divePoints;
    [SerializeField]
    public Vector3[] diveWithSleepPoints;
    [SerializeField]
    public Vector3[] sleepPoints;

    [SerializeField]
    private float minSitTime = 5;
    [SerializeField]
    private float maxSitTime = 10;

    [SerializeField]
    private float[] sitTimes;

    [SerializeField]
    private float[] sitStartTimings;

    /// <summary>
    /// Chance in 0..1 of choosing a dive when an entry offers both sitting and diving; 0.3 gives
    /// about 30% dives.
    /// </summary>
    [SerializeField]
    private float diveParsent = 0f;

    /// <summary>
    /// Chance of turning a chosen dive into DiveWithSleep; 0 switches the variant off.
    /// </summary>
    [SerializeField]
    private float diveWithSleepParsent = 0f;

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
    private Vector3[] diveWithSleepLandingOffset;

    [SerializeField]
    private bool customerUse;

    [SerializeField]
    private CharacterState changeState = CharacterState.Decoparts_Bench;

    /// <summary>
    /// Bit mask of taken entries; entry i owns bit 1 &lt;&lt; i.
    /// </summary>
    private int used;

    [SerializeField]
    private ParticleSystem dustParticle;

    public void EmmitDustParticle()
    {
        if( dustParticle != null ){
            dustParticle.Play();
        }
    }

    //###################################################################
    //
    //###################################################################
    public override Vector3[] GetEntryPoints()
    {
        return RevisionTurn( entryPoints );
    }

    public override bool IsBusy()
    {
        return used != 0;
    }

    public override bool IsAllBusy()
    {
        // Without sharing, one user fills the bench; with sharing, every entry bit must be set,
        // e.g. three entries need used == 7.
        return (!simultaneousUse && used != 0)
            || (simultaneousUse && used == ((1 << entryPoints.Length) - 1));
    }

    public override bool IsPlayingAnimation()
    {
        return !simultaneousUse ? IsBusy() : IsAllBusy();
    }

    public override bool IsBusyByEntryPoint(int entryPointIndex)
    {
        // Shared benches test only this entry's bit; otherwise any user blocks every entry.
        if ( simultaneousUse ) {
            return ( ( (1 << entryPointIndex) & used ) != 0 );
        }
        else {
            return ( used != 0 );
        }
    }

    protected override void Awake()
    {
        base.Awake();
        used = 0;
    }

    public void Finish(int useFlag)
    {
        // Clears only the given bits; e.g. used 5 (entries 0 and 2) followed by Finish(1) leaves
        // 4.
        used &= ~useFlag;
    }

    protected override Param IsUsable(global::Character chara)
    {
        if ( customerUse && chara != null ) {
            // The field keeps this value, so every later param from this bench uses the
            // waiting-bench state.
            changeState = CharacterState.Decoparts_Customer_WaitBench;
            // Customer-only benches turn away characters that have no Customer component.
            Customer customer = chara.GetComponent<Customer>();
            if ( customer == null ) {
                return null;
            }
        }

        if ( !simultaneousUse && used != 0){
            return null;
        }

        Vector3 charaToDeco = chara.transform.localPosition - transform.localPosition;

        for( int i = 0; i < entryPoints.Length; i++ ){
            Vector3 entryPoint = RevisionTurn( entryPoints[i] );

            int useFlag = (1 << i);
            if( (useFlag & used) != 0 ){
                continue;
            }
            // Customers skip the distance check and may take any free entry.
            if( !customerUse ){
                if( (entryPoint - charaToDeco).sqrMagnitude > ENTRY_DISTANCE_LIMIT_SQR ){
                    continue;
                }
            }

            // The entry is reserved before the param is returned, so later callers skip it until
            // Finish clears the bit.
            used |= useFlag;
            RoutineParam param = new RoutineParam();

            bool useSit = true;
            bool sitFlag = ( i < sitPoints.Length && sitPoints[i] != Vector3.zero );
            bool diveFlag = ( i < divePoints.Length && divePoints[i] != Vector3.zero );
            bool diveWithSleepFlag = !(diveWithSleepParsent == 0);
            // Random.value >= diveParsent picks sitting; if the entry lacks one of the two points,
            // sitFlag alone decides.
            if( sitFlag && diveFlag && !customerUse ){
                useSit = UnityEngine.Random.value >= diveParsent;
            }
            else {
                useSit = sitFlag;
            }
            // Customers always sit, whatever useSit says.
            if( useSit || customerUse  ){
                param.actionStartTiming = sitStartTimings[i];
                param.actionTime = sitTimes[i];
                // Sitting reuses sitTimes for the sit-up time.
                param.situpTime = sitTimes[i];
                param.actionPoint = RevisionTurn( sitPoints[i] );
                
                param.entryPoint = entryPoint;
                param.actionType = ActionType.Sit;

                if( sleepPoints.Length > 0 ){
                    param.sleepPoint = RevisionTurn( sleepPoints[i] );
                }
            }
            else {
                // Random.value is compared with <=, so a diveWithSleepParsent of 1 always chooses
                // the sleeping dive.
                if( diveWithSleepFlag && UnityEngine.Random.value <= diveWithSleepParsent ){
                    param.actionPoint = RevisionTurn( diveWithSleepPoints[i] );
                     param.actionType = ActionType.DiveWithSleep;
                }
                else {
                    param.actionPoint = RevisionTurn( divePoints[i] );
                     param.actionType = ActionType.Dive;
                }

                param.actionStartTiming = diveStartTimings[i];
                param.actionTime = diveTimes[i];
                param.situpTime = diveSitupTimes[i];
                param.action2StartTiming = diveAnimeSwitchTimings[i];
                param.diveJumpHeight = diveJumpHeight[i];
                param.entryPoint = entryPoint;
                // Each kind of dive takes its landing offset from its own offset array.
                param.diveLandingOffset = param.actionType == ActionType.DiveWithSleep ? diveWithSleepLandingOffset[i] : diveLandingOffset[i];
            }
            // The bit travels in the param so the routine can hand it back to Finish.
            param.useFlag = useFlag;
            param.minSitTime = minSitTime;
            param.maxSitTime = maxSitTime;
            return CreateParam( changeState, param );
        }
        return null;
    }

}
