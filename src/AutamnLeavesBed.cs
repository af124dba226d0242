/*
 * Runs a leaves-bed or waterfall decoration that characters can occupy through numbered entry
 * points, and drives its particle and glow effects. Occupancy is kept in the bit mask used.
 * IsUsable claims a free entry point near the character by setting its bit, and builds a
 * RoutineParam from that point's per-slot arrays. Finish clears the bit again when it is given the
 * same useFlag. While any bit is set, Update lights the sprites in m_brightList with a pulsing
 * alpha. Each instance joins a static list in Awake and leaves it in OnDestroy, so
 * GetRandomDecoHouse can pick a free, fixed one.
 */
using UnityEngine;
using System.Collections;
using System.Linq;

public class AutamnLeavesBed
    : DecopartsManager
{

    public enum ActionType{
        DEFAULT,
        RANDOM,
        ACTION,
    }

    public enum DECO_TYPE{
        LEAVES_BED,
        WATER_FALL
    }

    [SerializeField]
    protected Vector3[] m_EntryPoint;
    [SerializeField]
    protected Vector3[] m_MiddlePoint;        // 数時的位置（ドア通過直後）
    [SerializeField]
    protected Vector3[] m_StayPoint;
    [SerializeField]
    protected Vector3[] m_SitOffset;
    [SerializeField]
    public float waitTimeOnTop = 0.5f;        // ベッドに上がってから、順次開始するまでの待ち時間
    [SerializeField]
    public float m_StayAnimTime = 0.8f;
    [SerializeField]
    public float m_ExitRoomInterval = 1;
    [SerializeField]
    public float m_MinTime = 10f;
    [SerializeField]
    public float m_MaxTime = 30f;
    [SerializeField]
    public float[] m_ThresholdPointReachTime; //目的地ポイントに到着するのにかかる時間(マジックナンバー)
    [SerializeField]
    public float[] m_StayPointReachTime; //目的地ポイントから到着するのにかかる時間(マジックナンバー)
    /// <summary>
    /// When false, the bed is one unit and any set bit in used makes it busy. When true, each entry
    /// point is a separate seat with its own bit.
    /// </summary>
    [SerializeField]
    private bool simultaneousUse;
    [SerializeField]
    private CharacterState changeState = CharacterState.Decoparts_AutamnLeavesBed;
    [SerializeField]
    private float m_SleepPercent = 50.0f;

    private int m_LockRequestCount;
    private int m_OpenDoorRequestCount;
    private float m_LastExitTime;

    [SerializeField]
    public DECO_TYPE m_DecoType;
    [SerializeField]
    private ActionType[] m_Types;
    [SerializeField]
    private ParticleEmitter[] m_Particles;

    protected Color m_brightColor = Color.white;
    protected float m_brightness = 1f;

    [SerializeField]
    private exSprite[] m_brightList;

    /// <summary>
    /// Bit i is set while entry point i is taken. For example, 0b101 means slots 0 and 2 are
    /// occupied.
    /// </summary>
    private int used = 0;

    private float m_brightCtr = 0f;

    public class RoutineParam {
        public ActionType type;
        public Vector3 entryPoint;
        public Vector3 middlePoint;
        public Vector3 stayPoint;
        public Vector3 sitOffset;

        public float thresholdPointReachTime;
        public float stayPointReachTime;

        public float stayAnimTime;
        public float minTime;
        public float maxTime;
        public int index;
        public int useFlag;
    }

    private static System.Collections.Generic.List<AutamnLeavesBed> decoHouses = new System.Collections.Generic.List<AutamnLeavesBed>();
    public override Vector3[] GetEntryPoints() {
        return RevisionTurn(m_EntryPoint);
    }

    public override bool IsBusy(){
        return used != 0;
    }

    public override bool IsAllBusy(){
        // With simultaneousUse and three entry points, full means used == (1 << 3) - 1 == 7, with
        // every bit set.
        return ( !simultaneousUse && used != 0 ) || ( simultaneousUse && used == ( 1 << m_EntryPoint.Length ) - 1 );
    }

    public override bool IsBusyByEntryPoint(int entryPointIndex ){
        if ( simultaneousUse ){
            return ( 1 << entryPointIndex & used ) != 0;
        }
        return used != 0;
    }

    public override bool IsPlayingAnimation(){
        return !simultaneousUse ? IsBusy() : IsAllBusy();
    }

    /// <summary>
    /// pIndex is the useFlag mask, not the slot index. Passing 4 frees slot 2, while passing 2
    /// would free slot 1.
    /// </summary>
    public void Finish( int pIndex ) {
        used &= ~pIndex;
    }

    public override void TapAction(){
        if( m_DecoType == DECO_TYPE.WATER_FALL ){
            if( m_Particles.Length > 0 ){
                int n = Random.Range( 0, m_Particles.Length );

                ParticleEmitter em = m_Particles[ n ];
                if( !em.emit ){
                    em.emit = true;
                    // Integer Random.Range excludes its maximum, so the burst lasts 1, 2 or 3
                    // seconds before ParticleWait stops the emitter.
                    StartCoroutine( ParticleWait( em, Random.Range( 1, 4 ) ) );
                }
            }
        }
    }

    public void ParticleReset(){
        if( m_DecoType == DECO_TYPE.LEAVES_BED ){
            if( m_Particles.Length > 0 ){
                foreach( ParticleEmitter em in m_Particles ){
                    em.emit = false;
                }
            }
        }
    }

    public void AnimationLeafParticles( int pIndex, float time ){
        ParticleEmitter em = m_Particles[ pIndex ];
        if( !em.emit ){
            em.emit = true;
            StartCoroutine( ParticleWait( em, time ) );
        }
    }

    public void StopAnimationLeafParticles( int pIndex ){
        if( m_Particles[ pIndex ].emit )
            m_Particles[ pIndex ].emit = false;
    }

    private IEnumerator ParticleWait( ParticleEmitter particle, float time ){
        yield return new WaitForSeconds( time );
        particle.emit = false;

        yield break;
    }

    protected override void Awake() {
        base.Awake();
        decoHouses.Add(this);
        used = 0;
    }

    protected override void Update() {
        base.Update();

        if( m_brightList != null ){
            float a = GetBrightness();
            foreach( exSprite sp in m_brightList ){
                if( IsBusy() ){
                    sp.enabled = true;
                    sp.color = new Color( m_brightColor.r, m_brightColor.g, m_brightColor.b, a );
                }else{
                    // Setting the counter to PI makes the pulse restart at its dimmest point the
                    // next time the bed becomes busy: cos PI = -1, which gives alpha 0.75.
                    m_brightCtr = Mathf.PI;
                    sp.enabled = false;
                }
            }
        }
    }

    protected virtual float GetBrightness(){
        // The counter advances 0.02 per call, so a full cosine cycle takes about 314 calls. The
        // formula spans 0.75 to 1.25 and Min caps it at 1, so alpha stays at 1 while the cosine is
        // non-negative and dips to 0.75 at the trough.
        m_brightCtr += 2.0f * 0.01f;
        m_brightness = Mathf.Min( 1f, 0.75f + ( Mathf.Cos( m_brightCtr ) + 1f ) * 0.25f );
        return m_brightness;
    }

    void OnDestroy() {
        decoHouses.Remove(this);
    }

    /// <summary>
    /// 寝るかどうか
    /// </summary>
    public bool CanSleep(){
        // Integer Random.Range gives 0 to 99. With the default 50, only 51 to 99 pass, so the
        // chance is 49 in 100.
        return Random.Range( 0, 100 ) > m_SleepPercent;
    }

    public static AutamnLeavesBed GetRandomDecoHouse() {
        if (decoHouses.Count == 0) {
            return null;
        }

        var exists = decoHouses
            .Where(
                (AutamnLeavesBed house) => {
                    // Unity's overloaded == also treats destroyed objects as null, so stale
                    // entries are skipped. Beds that are not fixed, or are fully busy, are dropped
                    // as well.
                    if (house == null ) return false;
                    if( house.objManager == null ) return false;
                    if( !house.objManager.IsFixed() ) return false;
                    return !house.IsAllBusy();
                }
            )
            .ToArray();

        if (exists.Length <= 0) {
            return null;
        }

        return exists[Random.Range(0, exists.Length)];
    }

    protected override DecopartsManager.Param IsUsable( Character chara ){
        if( !simultaneousUse && used != 0 ){
            return null;
        }

        Vector3 charPos = chara.transform.localPosition - transform.localPosition;
        for (int i = 0; i < m_EntryPoint.Length; i++) {
            var entryPoint = RevisionTurn(m_EntryPoint[i]);
            int mask = 1 << i;

            // Slots are tried in index order, and the first free one within the entry distance is
            // claimed. For example, used 0b010 with slot 0 too far and slot 2 near gives used
            // 0b110, index 2 and useFlag 4.
            if (( mask & used ) != 0 ) {
                continue;
            }

            if ((entryPoint - charPos).sqrMagnitude > ENTRY_DISTANCE_LIMIT_SQR) {
                continue;
            }

            // The bit is set before the param is built, so the slot counts as busy at once. The
            // per-slot arrays must be at least as long as m_EntryPoint.
            used |= mask;

            RoutineParam param = new RoutineParam();
            param.entryPoint = RevisionTurn(m_EntryPoint[i]);
            param.stayPoint = RevisionTurn( m_StayPoint[ i ] );
            param.middlePoint = RevisionTurn(m_MiddlePoint[i]);
            param.sitOffset = RevisionTurn(m_SitOffset[i]);
            param.type = m_Types[ i ];

            param.stayAnimTime = m_StayAnimTime;
            param.minTime = m_MinTime;
            param.maxTime = m_MaxTime;
            param.index = i;
            param.useFlag = mask;

            param.thresholdPointReachTime = m_ThresholdPointReachTime[ i ];
            param.stayPointReachTime = m_StayPointReachTime[ i ];

            return CreateParam( changeState, param );
        }

        return null;
    }

    /// <summary>
    /// アニメーションによる行動を固定するか
    /// </summary>
    public void RequestLockAnimation( bool isLock ) {
        // Calls nest, so two true calls need two false calls to bring the count back to zero.
        if( isLock ) {
            m_LockRequestCount++;
        }
        else {
            m_LockRequestCount--;
        }
    }
}
