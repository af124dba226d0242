/*
 * Holds three decoration controllers that characters can enter: a mushroom playground, a saury
 * grill and a baby carriage. Each overrides the same busy queries and IsUsable. IsUsable checks
 * that a character stands within the entry distance of a free entry point, marks the slot as taken
 * and returns a routine parameter object through CreateParam; a later Finish call releases the
 * slot. The playground tracks slots with both a bit mask and an entering count, the grill with the
 * count alone, and the carriage with a single sleep flag. The playground and grill register each
 * instance in a static list, so GetRandomDecoHouse can return a random one that is placed and not
 * fully busy.
 */
using UnityEngine;
using System.Collections;
using System.Linq;
using System;
using Random = UnityEngine.Random;

public class AutamnMushroomPlayground
    : DecopartsManager
{
    [Serializable]
    public class RoutineParam : ICloneable
    {
        public ActionRoute[] route;

        public Vector3 entryPoint;
        public Vector3 thresholdPoint;
        public Vector3 thresholdReversePoint;
        public Vector3 stayPoint;
        public Vector3 middlePoint;

        public float thresholdPointReachTime;
        public float stayPointReachTime;

        public float stayAnimTime;
        public int minStayCount;
        public int maxStayCount;
        public int index;
        public int useFlag;

        private static ActionRoute[] RoutesClone( ActionRoute[] routes ) {
            ActionRoute[] ret = new ActionRoute[routes.Length];
            for( int i=0;i<ret.Length;i++ ) {
                ret[i] = (ActionRoute)routes[i].Clone();
            }
            return ret;
        }

        /// <summary>
        /// MemberwiseClone copies only the reference to the route array, so RoutesClone gives the
        /// clone its own array and its own ActionRoute copies. Without it, _NormalizeRoutes would
        /// rewrite the serialized routes on every entry and transform points that were already
        /// transformed.
        /// </summary>
        public object Clone() {
            RoutineParam param = (RoutineParam)MemberwiseClone();
            param.route = RoutesClone( this.route );

            return param;
        }
    }

    [Serializable]
    public class ActionRoute : ICloneable
    {
        public Vector3 point;
        public float minTime;
        public float maxTime;
        public bool front;
        public bool action;


        /// <summary>
        /// ActionRoute holds only value-type fields, so a shallow MemberwiseClone is already an
        /// independent copy.
        /// </summary>
        public object Clone() {
            ActionRoute route = (ActionRoute)MemberwiseClone();

            return route;
        }
    }

    [SerializeField]
    protected Vector3[] m_EntryPoint;
    [SerializeField]
    protected Vector3[] m_ThresholdPoint;
    [SerializeField]
    protected Vector3[] m_ThresholdReversePoint;
    [SerializeField]
    protected Vector3[] m_MiddlePoint;          // 数時的位置（ドア通過直後）
    [SerializeField]
    protected Vector3[] m_StayPoint;
    [SerializeField]
    public float m_StayAnimTime = 0.8f;
    [SerializeField]
    public int m_MinStayCount = 3;
    [SerializeField]
    public int m_MaxStayCount = 5;
    [SerializeField]
    public float m_ExitRoomInterval = 1;    // 出て行く時間の最小間隔
    [SerializeField]
    public float[] m_ThresholdPointReachTime; //目的地ポイントに到着するのにかかる時間(マジックナンバー)
    [SerializeField]
    public float[] m_StayPointReachTime; //目的地ポイントから到着するのにかかる時間(マジックナンバー)
    [SerializeField]
    public CharacterState changeState = CharacterState.Decoparts_AutamnMushroomPlayground;
    [SerializeField]
    private bool simultaneousUse;
    /// <summary>
    /// Caps how many characters can be inside at once and also bounds the slots IsUsable scans.
    /// m_param and the per-slot arrays therefore need at least this many elements.
    /// </summary>
    [SerializeField]
    protected int m_MaxEnteringCount = 1;
    [SerializeField]
    private RoutineParam[] m_param;

    [SerializeField]
    private bool enableBaseRoute;
    [SerializeField]
    private bool enableActionRoute;
    [SerializeField]
    public float jumpHeight = 2f;

    /// <summary>
    /// Raised in IsUsable and lowered in Finish, where it is clamped at zero. IsAllBusy compares it
    /// with m_MaxEnteringCount.
    /// </summary>
    private int m_EnteringCount; // 出入り中のカウント
    private int m_LockRequestCount;       // アニメーションを固定するリクエストカウント
    private int m_OpenDoorRequestCount;   // ドアを開けっ放しにするリクエストカウント
    private float m_LastExitTime;                // 最後に部屋を出た時間
    /// <summary>
    /// Bit i is set while slot i is handed out. It changes together with m_EnteringCount in
    /// IsUsable and Finish.
    /// </summary>
    private int used = 0;

    private static System.Collections.Generic.List<AutamnMushroomPlayground> decoHouses = new System.Collections.Generic.List<AutamnMushroomPlayground>();
    public override Vector3[] GetEntryPoints() {
        return RevisionTurn(m_EntryPoint);
    }

    public override bool IsBusy(){
        return used != 0;
    }

    public override bool IsAllBusy(){
        // This depends on the count, not on the bit mask. With a maximum of 2 and one character
        // inside, it is false even when simultaneousUse is off.
        return m_EnteringCount >= m_MaxEnteringCount;
    }

    public override bool IsBusyByEntryPoint( int entryPointIndex ){
        if( simultaneousUse ){
            return ( 1 << entryPointIndex & used ) != 0;
        }
        // Without simultaneousUse, one character inside makes every entry point report busy.
        return used != 0;
    }

    public override bool IsPlayingAnimation(){
        return !simultaneousUse ? IsBusy() : IsAllBusy();
    }

    /// <summary>
    /// pIndex is the useFlag mask, so 2 frees slot 1. The count is clamped, so an extra Finish
    /// cannot drive it below zero.
    /// </summary>
    public void Finish( int pIndex ) {
        used &= ~pIndex;
        m_EnteringCount--;
        if( m_EnteringCount < 0 ) {
            m_EnteringCount = 0;
        }
    }

    protected override void Awake() {
        base.Awake();
        decoHouses.Add(this);
    }

    void OnDestroy() {
        decoHouses.Remove(this);
    }

    /// <summary>
    /// 家を取得
    /// </summary>
    public static AutamnMushroomPlayground GetRandomDecoHouse() {
        if (decoHouses.Count == 0) {
            return null;
        }

        var exists = decoHouses
            .Where(
                (AutamnMushroomPlayground house) => {
                    if( house == null ) return false;
                    if( house.objManager == null ) return false;
                    if( !house.objManager.IsFixed() ) return false;
                    return !house.IsAllBusy();
                }
            )
            .ToArray();

        if ( exists.Length <= 0) {
            return null;
        }

        return exists[Random.Range(0, exists.Length)];
    }

    protected override DecopartsManager.Param IsUsable( Character chara ){
        if( IsAllBusy() ) {
            return null;
        }

        Vector3 charPos = chara.transform.localPosition - transform.localPosition;

        for( int i=0;i<m_MaxEnteringCount;i++ ) {
            Vector3 entryPoint = RevisionTurn(m_EntryPoint[i]);
            int mask = ( 1 << i );
            // The occupancy bit is checked here. It is set below when the slot is handed out and
            // cleared by Finish.
            if( ( mask & used ) != 0 ) {
                continue;
            }

            if( ( entryPoint - charPos ).sqrMagnitude > ENTRY_DISTANCE_LIMIT_SQR ) {
                continue;
            }

            // The clone is made first, so the writes below and the route normalization act on a
            // copy and leave m_param[i] unchanged.
            RoutineParam param = (RoutineParam)( m_param[ i ] ).Clone();

            param.entryPoint = RevisionTurn( m_EntryPoint[ i ] );
            param.thresholdPoint = RevisionTurn( m_ThresholdPoint[ i ] );
            param.stayPoint = RevisionTurn( m_StayPoint[ i ] );
            param.middlePoint = RevisionTurn( m_MiddlePoint[ i ] );

            param.stayAnimTime = m_StayAnimTime;
            param.minStayCount = m_MinStayCount;
            param.maxStayCount = m_MaxStayCount;
            // index holds the count before this entry, not the slot number. A character entering
            // slot 1 while slot 0 is occupied gets 1, but a character entering slot 1 alone gets
            // 0.
            param.index = m_EnteringCount;
            param.useFlag = mask;

            param.thresholdReversePoint = RevisionTurn( m_ThresholdReversePoint[ i ] );

            param.thresholdPointReachTime = m_ThresholdPointReachTime[ i ];
            param.stayPointReachTime = m_StayPointReachTime[ i ];

            // Route points are rewritten in place through TransformPoint, which is why the clone
            // above needs its own ActionRoute copies.
            _NormalizeRoutes( param.route );

            // The count and the bit change together here, and Finish undoes both.
            m_EnteringCount++;
            used |= mask;

            return CreateParam( changeState, param );
        }

        return null;
    }

    private void _NormalizeRoutes( ActionRoute[] routes ){
        for( int i=0 ;i<routes.Length;i++ ) {
            routes[i].point = TransformPoint( routes[i].point );
        }
    }

    /// <summary>
    /// アニメーションによる行動を固定するか
    /// </summary>
    public void RequestLockAnimation( bool isLock ) {
        if( isLock ) {
            m_LockRequestCount++;
        }
        else {
            m_LockRequestCount--;
        }
    }
    /// <summary>
    /// 部屋を出る許可があるか
    /// </summary>
    /// <returns>許可があれば true.</returns>
    public bool CanExitRoom()
    {
        // This rate limit is shared by all callers, because a true result also stamps
        // m_LastExitTime. With an interval of 1 and a last exit at 5.0, a call at 5.8 returns
        // false, and a call at 6.2 returns true and moves the stamp to 6.2.
        if( Time.time - m_LastExitTime > m_ExitRoomInterval ) {
            m_LastExitTime = Time.time;
            return true;
        }

        return false;
    }
    /// <summary>
    /// タップされた時再生させるアニメーション
    /// </summary>
    public void PlayTapAnimation() {
        // Nothing plays while a clip is already running or while any lock request is outstanding.
        if( !IsAnimating() && !IsLockingAnimation() ) {
            // Each tap clip is played only if the Animation component has it. When both exist,
            // Play is called for both, DecopartsTap2 second.
            if( GetComponent<Animation>().GetClip( "DecopartsTap" ) != null ) {
                GetComponent<Animation>().Play( "DecopartsTap" );
            }
            if( GetComponent<Animation>().GetClip( "DecopartsTap2" ) != null ) {
                GetComponent<Animation>().Play( "DecopartsTap2" );
            }
        }
    }

    /// <summary>
    /// ランダムでアニメーションを再生
    /// </summary>
    public virtual void PlayAnimation() {
        if( IsAnimating() || IsLockingAnimation() ) {
            return;
        }

        // Integer Random.Range excludes its maximum. With 4 clips, the index is 0, 1 or 2, so the
        // clip played is DecoHouse0 to DecoHouse2, and that name must exist on the Animation
        // component.
        int index = Random.Range(0, GetComponent<Animation>().GetClipCount() - 1);
        GetComponent<Animation>().Play("DecoHouse" + index);
    }

    public virtual void ToggleLightUp(){ }

    /// <summary>
    /// アニメーション中か
    /// </summary>
    public bool IsAnimating() {
        return GetComponent<Animation>().isPlaying;
    }

    /// <summary>
    /// アニメーションが固定されているか
    /// </summary>
    private bool IsLockingAnimation() {
        // This is a count rather than a flag, so nested lock requests keep the lock until each one
        // is matched by an unlock.
        return ( m_LockRequestCount > 0 );
    }

}

/// <summary>
/// Grill decoration whose slots are counted by m_EnteringCount alone, with no per-slot bit mask.
/// The Playing flag is cleared by Finish and by _Reset.
/// </summary>
public class AutamnSaries
    : DecopartsManager
{

    public enum ActionType{
        DEFAULT,
        RANDOM,
        ACTION,
    }

    public enum DECO_TYPE{
        SAURY,
    }

    [SerializeField]
    protected Vector3[] m_EntryPoint;
    [SerializeField]
    protected Vector3[] m_MiddlePoint;        // 数時的位置（ドア通過直後）
    [SerializeField]
    protected Vector3[] m_StayPoint;
    [SerializeField]
    protected Vector3[] m_SitOffset;
    /// <summary>
    /// Serves both as the capacity and as the number of entry points IsUsable scans.
    /// </summary>
    [SerializeField]
    private int m_MaxEnteringCount;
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
    [SerializeField]
    private bool simultaneousUse;
    [SerializeField]
    private CharacterState changeState = CharacterState.Decoparts_AutamnLeavesBed;

    private int m_EnteringCount;

    private int m_LockRequestCount;
    private int m_OpenDoorRequestCount;
    private float m_LastExitTime;

    [SerializeField]
    public DECO_TYPE m_DecoType;
    [SerializeField]
    private ActionType[] m_Types;
    [SerializeField]
    private ParticleEmitter[] m_Particles;
    [SerializeField]
    private float fadeTime = 2f;
    /// <summary>
    /// White with zero alpha. _fade lerps from it, and HideFish assigns it.
    /// </summary>
    public Color transparent = new Color( 1, 1, 1, 0 );
    private Color fullColor = new Color( 1, 1, 1, 1 );

    [SerializeField]
    public GameObject m_Fire;
    [SerializeField]
    public GameObject m_LeftNetOff;
    [SerializeField]
    public GameObject m_LeftNetOn;
    [SerializeField]
    public GameObject m_RightFish;

    public bool Playing{
        get;
        set;
    }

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

    private static System.Collections.Generic.List<AutamnSaries> decoHouses = new System.Collections.Generic.List<AutamnSaries>();
    public override Vector3[] GetEntryPoints() {
        return RevisionTurn(m_EntryPoint);
    }

    public override bool IsBusy(){
        return m_EnteringCount > 0;
    }

    public override bool IsAllBusy() {
        return m_EnteringCount >= m_MaxEnteringCount;
    }

    public override bool IsBusyByEntryPoint(int i) {
        // The index is ignored, so entry points count as busy only when the whole grill is full.
        return IsAllBusy();
    }

    public override bool IsPlayingAnimation() {
        return IsAllBusy();
    }

    /// <summary>
    /// pIndex is not read. The count drops by one and is clamped at zero.
    /// </summary>
    public void Finish( int pIndex ) {
        Playing = false;
        m_EnteringCount--;
        if( m_EnteringCount < 0 ) {
            m_EnteringCount = 0;
        }
    }

    public void ResetSaury(){
        _Reset();
    }

    /// <summary>
    /// Returns the grill to idle. SauryHandleEvent(false) stops the particle, Fade(false) restores
    /// the idle sprites at once, the sound stops, and the count is zeroed however many characters
    /// were inside.
    /// </summary>
    private void _Reset(){
        Playing = false;

        SauryHandleEvent( false );
        Fade( false );
        StopSE();

        m_EnteringCount = 0;
    }

    protected override void Awake() {
        base.Awake();
        decoHouses.Add(this);
        Playing = false;
    }

    void OnDestroy() {
        decoHouses.Remove(this);
    }

    public void HideFish(){
        m_RightFish.GetComponent<exSprite>().color = transparent;
        m_RightFish.GetComponent<exSprite>().enabled = false;
    }

    /// <summary>
    /// True lights the fire and the lit net and hides the plain net. False leaves the sprites as
    /// they are and only updates the particle.
    /// </summary>
    public void SauryHandleEvent( bool visible ){
        if( m_DecoType == DECO_TYPE.SAURY ){
            if( visible ){
                m_Fire.GetComponent<exSprite>().color = Color.white;
                m_Fire.GetComponent<exSprite>().enabled = true;
                m_LeftNetOn.GetComponent<exSprite>().color = Color.white;
                m_LeftNetOn.GetComponent<exSprite>().enabled = true;
                m_LeftNetOff.GetComponent<exSprite>().color = transparent;
                m_LeftNetOff.GetComponent<exSprite>().enabled = false;
            }

            if( m_Particles.Length > 0 ){
                // Particle 0 runs only while visible is true and at least one character is
                // counted, so a false call or an empty grill stops it.
                m_Particles[ 0 ].emit = visible && IsBusy();
            }

            if( visible ){
                EL_Singleton<SoundManager>.GetInstance().Play( bgm, -1 );
            }
        }
    }

    public void Fade( bool usedelay = true ){
        if( m_DecoType == DECO_TYPE.SAURY ){
            // With the delay, only the right fish fades in over fadeTime. Without it, the fire and
            // lit net are hidden and the plain net and fish are shown at full white at once.
            if( usedelay ){
                StartCoroutine( _fade( m_RightFish, false ) );
            }else{
                m_Fire.GetComponent<exSprite>().enabled = false;
                m_LeftNetOn.GetComponent<exSprite>().enabled = false;
                m_LeftNetOff.GetComponent<exSprite>().enabled = true;
                m_RightFish.GetComponent<exSprite>().enabled = true;

                m_Fire.GetComponent<exSprite>().color = Color.white;
                m_LeftNetOn.GetComponent<exSprite>().color = Color.white;
                m_LeftNetOff.GetComponent<exSprite>().color = Color.white;
                m_RightFish.GetComponent<exSprite>().color = Color.white;
            }
        }
    }

    private IEnumerator _fade( GameObject go, bool visible = false ){
        exSprite sp = go.GetComponent<exSprite>(); 
        if( sp == null ) yield break;
        // Alpha rises linearly with elapsed time: with fadeTime 2, 0.5 s in gives alpha 0.25. The
        // sprite is enabled on every frame, so it stays visible while fading.
        for( float _t = 0; _t < fadeTime; _t += Time.deltaTime ) {
            sp.color = Color.Lerp( transparent, Color.white, _t / fadeTime );
            sp.enabled = true;
            yield return null;
        }

        yield return null;
    }

    public void StopSE(){
        EL_Singleton<SoundManager>.GetInstance().StopSE( bgm );
    }

    /// <summary>
    /// 家を取得
    /// </summary>
    public static AutamnSaries GetRandomDecoHouse() {
        if (decoHouses.Count == 0) {
            return null;
        }

        var exists = decoHouses
            .Where(
                (AutamnSaries house) => {
                    if( house == null ) return false;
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
        if( IsAllBusy() ) {
            return null;
        }

        Vector3 charPos = chara.transform.localPosition - transform.localPosition;
        // The loop index only picks which entry point must be near the character. All slot data
        // below is read at m_EnteringCount, so the first character gets slot 0's points and the
        // second gets slot 1's, whichever entry point they came through.
        for( int i = 0; i < m_MaxEnteringCount; i++ ) {
            var entryPoint = RevisionTurn(m_EntryPoint[i]);

            if((entryPoint - charPos).sqrMagnitude > ENTRY_DISTANCE_LIMIT_SQR) {
                continue;
            }

            RoutineParam param = new RoutineParam();
            param.entryPoint = RevisionTurn( m_EntryPoint[ m_EnteringCount ] );
            param.stayPoint = RevisionTurn( m_StayPoint[ m_EnteringCount ] );
            param.middlePoint = RevisionTurn( m_MiddlePoint[ m_EnteringCount ] );
            param.sitOffset = RevisionTurn( m_SitOffset[ m_EnteringCount ] );
            param.type = m_Types[ m_EnteringCount ];

            param.stayAnimTime = m_StayAnimTime;
            param.minTime = m_MinTime;
            param.maxTime = m_MaxTime;
            param.index = m_EnteringCount;

            param.thresholdPointReachTime = m_ThresholdPointReachTime[ m_EnteringCount ];
            param.stayPointReachTime = m_StayPointReachTime[ m_EnteringCount ];

            // Raised before returning. Finish or _Reset lowers it again.
            m_EnteringCount++;

            return CreateParam( changeState, param );
        }

        return null;
    }

}

/// <summary>
/// Single-seat carriage whose whole occupancy state is the sleep flag, set by IsUsable and cleared
/// by Finish.
/// </summary>
public class BabyCarriage
    : DecopartsManager
{

    [SerializeField]
    public Vector3 entryPoint;
    [SerializeField]
    public Vector3 sitPoint;
    [SerializeField]
    public Vector3 sleepPoint;
    [SerializeField]
    public float sitTime = 0.8f;
    [SerializeField]
    public float sitStartTiming = 0.7f;
    [SerializeField]
    public float minSleepTime = 10.0f;
    [SerializeField]
    public float maxSleepTime = 20.0f;
    [SerializeField]
    private GameObject closeBlindObject;
    [SerializeField]
    private GameObject openBlindObject;
    [SerializeField]
    private CharacterState changeState = CharacterState.Decoparts_BabyCarriage;

    private bool sleep;

    public class RoutineParam {
        public Vector3 entryPoint;
        public Vector3 sitPoint;
        public Vector3 sleepPoint;
    }

    public override Vector3[] GetEntryPoints() {
        // GetEntryPoints must return an array, so the single entry point is wrapped in a
        // one-element array.
        return RevisionTurn( new Vector3[]{ entryPoint } );
    }

    public override bool IsBusy(){
        return sleep;
    }

    public override bool IsAllBusy() {
        return sleep;
    }

    public override bool IsBusyByEntryPoint(int i) {
        return IsAllBusy();
    }

    public override bool IsPlayingAnimation() {
        return IsBusy();
    }

    public void Finish() {
        sleep = false;
    }

    protected override void Awake() {
        base.Awake();

        sleep = false;
    }

    protected override DecopartsManager.Param IsUsable( Character chara ){
        // While occupied, the carriage refuses any further character.
        if( sleep ) {
            return null;
        }

        Vector3 charPos = chara.transform.localPosition - transform.localPosition;

        var pos = RevisionTurn(entryPoint);

        if((pos - charPos).sqrMagnitude > ENTRY_DISTANCE_LIMIT_SQR) {
            return null;
        }

        // The flag is set before the param is built, so any later IsUsable call is refused until
        // Finish runs.
        sleep = true;

        RoutineParam param = new RoutineParam();
        param.entryPoint = pos;
        param.sitPoint = RevisionTurn( sitPoint );
        param.sleepPoint = RevisionTurn( sleepPoint );

        return CreateParam( changeState, param );
    }

    /// <summary>
    /// The two blind objects are kept opposite each other: after either call, exactly one of them
    /// is active.
    /// </summary>
    public void OpenBlind(){
        openBlindObject.SetActive( true );
        closeBlindObject.SetActive( false );
    }

    public void CloseBlind(){
        closeBlindObject.SetActive( true );
        openBlindObject.SetActive( false );
    }
}
