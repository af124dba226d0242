/*
 * Runs a toaster decoration that has seat bits for characters and a frame-driven state machine for
 * its bread and cat animations. IsUsable gives a free, nearby seat to a character only while the
 * machine is READY, and sets that seat's bit in sits until Finish clears it. Outside calls step
 * the machine: ReqVisibleBread fades the bread in, and ReqInsert plays the toast animation, after
 * which Update fades in the second sprite. ReqShot plays the cat animation, after which the sprite
 * fades out and Clear returns to READY. Moving or turning the decoration also calls Clear.
 */
using UnityEngine;

public class Bentotoaster : DecopartsManager
{
    /// <summary>
    /// Param given to the character routine; useMask is the seat bit to pass back to Finish.
    /// </summary>
    public class RoutineParam
    {
        public Vector3 entryPoint;
        public Vector3 sitPoint;
        public float sitTime;
        public float actionMinTime;
        public float actionMaxTime;
        public float sleepingMinTime;
        public float sleepingMaxTime;
        public int useMask;
    }

    [SerializeField]
    private Vector3[] m_EntryPoints;

    [SerializeField]
    private Vector3[] m_SitPoints;

    [SerializeField]
    private float m_ActionMinTime = 30;

    [SerializeField]
    private float m_ActionMaxTime = 60;

    [SerializeField]
    private float m_SitTime = 0.8f;

    public Animation Toaster1Anim;
    public Animation Toaster2Anim;
    public Animation ToasterButtonAnim;

    private CharacterState changeState = CharacterState.Decoparts_Bentotoaster;

    /// <summary>
    /// Bit mask of taken seats; seat i owns bit 1 &lt;&lt; i.
    /// </summary>
    private int sits;

    //###################################################################
    //
    //###################################################################
    enum STATE
    {
        /// <summary>
        /// The states advance READY, VISIBLE_BREAD, INSERT, BURN, WAIT_SHOT, SHOT, CAT and back to
        /// READY; READY and WAIT_SHOT have no Update work and wait for outside requests.
        /// </summary>
        READY,
        VISIBLE_BREAD,
        INSERT,
        BURN,
        WAIT_SHOT,
        SHOT,
        CAT,
        NUM
    }

    private STATE   state;
    /// <summary>
    /// elapsedTime is reused by each timed state; elapsedTimeMax is the burn length from ReqInsert
    /// and also the CAT fade length, and Clear sets it to 2.
    /// </summary>
    private float   elapsedTimeMax = 1;
    private float   elapsedTime;
    private bool    elapsedFlag;
    //###################################################################
    //
    //###################################################################
    public override Vector3[] GetEntryPoints()
    {
        return RevisionTurn( m_EntryPoints );
    }

    public override bool IsBusy()
    {
        return sits != 0;
    }

    public override bool IsAllBusy()
    {
        // The mask covers m_SitPoints, e.g. two seats give 3; IsUsable walks m_EntryPoints, so
        // both arrays are matched by seat index.
        int allMask = ( 1 << m_SitPoints.Length ) - 1;
        return ( sits & allMask ) == allMask;
    }

    public override bool IsBusyByEntryPoint(int entryPointIndex)
    {
        return ( sits & ( 1 << entryPointIndex ) ) != 0;
    }

    //###################################################################
    //
    //###################################################################
    public override bool IsPlayingAnimation()
    {
        // Counts as playing only while every seat is taken.
        return IsAllBusy();
    }

    public void Finish( int useMask )
    {
        sits &= ~useMask;
    }

    protected override void Awake()
    {
        base.Awake();
        sits = 0;
    }

    protected override Param IsUsable( Character chara )
    {
        // 全席が埋まっているなら、ここでは使用不能
        if( IsAllBusy() ) {
            return null;
        }
        // Characters are admitted only while no toast sequence is running.
        if( state != STATE.READY ) {
            return null;
        }

        Vector3 charaToDeco = chara.transform.localPosition - transform.localPosition;

        for( int i = 0; i < m_EntryPoints.Length; i++ ) {
            Vector3 entryPoint = RevisionTurn( m_EntryPoints[i] );
            int useMask = 1 << i;

            if( ( sits & useMask ) != 0 ) continue;
            if( ( entryPoint -  charaToDeco).sqrMagnitude > ENTRY_DISTANCE_LIMIT_SQR ) continue;

            {
                RoutineParam param = new RoutineParam();
                param.entryPoint = entryPoint;
                param.sitTime = m_SitTime;
                param.sitPoint = RevisionTurn( m_SitPoints[i] );
                param.useMask = useMask;
                param.actionMinTime = m_ActionMinTime;
                param.actionMaxTime = m_ActionMaxTime;
                // The seat is marked taken before returning, so later callers skip it until
                // Finish.
                sits |= param.useMask;
                return CreateParam( changeState , param );
            }
        }
        return null;
    }

    protected override void OnChangePosition()
    {
        Clear();
    }

    protected override void OnChangeTurn()
    {
        Clear();
    }

    /// <summary>
    /// Puts each animation on its first frame at speed 0 and hides both sprites, giving the idle
    /// pose; it also zeroes the timers and returns to READY, while seat bits stay as they are.
    /// </summary>
    private void Clear()
    {

        if( Toaster2Anim != null ){
            SetAlpha( Toaster2Anim, 0f );
            Toaster2Anim["BentotoasterCat"].normalizedTime = 0.0f;
            Toaster2Anim["BentotoasterCat"].normalizedSpeed = 0f;
            Toaster2Anim["BentotoasterCat"].speed = 0f;
            Toaster2Anim.Play();
        }
        if( Toaster1Anim != null ){
            SetAlpha( Toaster1Anim, 0f );
            Toaster1Anim["Bentotoaster"].normalizedTime = 0.0f;
            Toaster1Anim["Bentotoaster"].normalizedSpeed = 0f;
            Toaster1Anim["Bentotoaster"].speed = 0f;
            Toaster1Anim.Play();
        }
        if( ToasterButtonAnim != null ){
            ToasterButtonAnim["BentotoasterDown"].normalizedTime = 0.0f;
            ToasterButtonAnim["BentotoasterDown"].normalizedSpeed = 0f;
            ToasterButtonAnim["BentotoasterDown"].speed = 0f;
            ToasterButtonAnim.Play("BentotoasterDown");
        }
        elapsedTime     = 0f;
        elapsedTimeMax  = 2f;
        elapsedFlag     = false;
        state           = STATE.READY;
    }
    


    /// <summary>
    /// Only the alpha changes, over white RGB; values above 1 are capped, lower values pass through
    /// unchanged. Nothing happens if the object has no exSprite.
    /// </summary>
    public void SetAlpha( Animation anim, float alpha )
    {
        if( anim != null ){
            exSprite sp = anim.GetComponent<exSprite>();
            if( sp != null ){
                if( alpha >= 1f ){
                    alpha = 1f;
                }
                sp.color = new Color( 1f, 1f, 1f, alpha );
            }
        }
    }



    //###################
    //
    //###################
    private void PlayButton( string anim )
    {
        if( ToasterButtonAnim != null ){
            // Restarts the named clip from its beginning at normal speed.
            ToasterButtonAnim[anim].normalizedTime = 0f;
            ToasterButtonAnim[anim].normalizedSpeed = 0f;
            ToasterButtonAnim[anim].speed = 1f;
            ToasterButtonAnim.Play( anim );
        }
    }




    //###################################################################
    //
    //###################################################################

    //###################
    // 食パンの表示要求
    //###################
    public void ReqVisibleBread()
    {
        elapsedTime = 0f;
        state = STATE.VISIBLE_BREAD;
    }

    //###################
    // 食パンの挿入要求
    //###################
    public void ReqInsert( float time )
    {
        // This duration drives both the BURN fade-in and the later CAT fade-out.
        elapsedTimeMax = time;

        PlayToasteAnim();
        PlayButton( "BentotoasterDown" );

        state = STATE.INSERT;
    }

    //###################################################################
    //
    //###################################################################

    //###################
    // 食パンの表示
    //###################
    private void    ExecVisibleBread()
    {
        // Ramps the bread sprite's alpha upward and holds it at full once elapsedTime reaches its
        // cap.
        elapsedTime += Time.deltaTime;
         if( elapsedTime > ENTRY_DISTANCE_LIMIT_SQR ){
            elapsedTime = ENTRY_DISTANCE_LIMIT_SQR;
        }
        SetAlpha( Toaster1Anim, elapsedTime / ENTRY_DISTANCE_LIMIT_SQR );
    }
    //###################
    // 食パンの挿入
    //###################
    private void    ExecInsert()
    {
        SetAlpha( Toaster1Anim, 1f );
        // Waits until the toast clip has played once; a normalizedTime of 1 is its end.
        if( Toaster1Anim["Bentotoaster"].normalizedTime >= 1f ){

            elapsedTime  = 0f;
            state = STATE.BURN;
        }
    }
    //###################
    // 焼き
    //###################
    private void    ExecBurn()
    {
        elapsedTime += Time.deltaTime;
        if( elapsedTime > elapsedTimeMax ){
            elapsedTime = elapsedTimeMax;
        }

        // Fades the second sprite in; e.g. with a 4-second burn, 2 seconds in gives alpha 0.5.
        SetAlpha( Toaster2Anim, elapsedTime / elapsedTimeMax );
        
        if( elapsedTime >= elapsedTimeMax ){
            // Hides the bread and parks in WAIT_SHOT, which Update leaves alone until ReqShot.
            SetAlpha( Toaster1Anim, 0f );
            state           = STATE.WAIT_SHOT;
            
        }
    }




    //###################
    // 射出要求
    //###################
    public void ReqShot()
    {
        elapsedTime = 0f;
        EL_Singleton<SoundManager>.GetInstance().Play( SoundManager.SE.TOASTER, -1 );
        PlayToasteCatAnim();
        PlayButton( "BentotoasterUp" );

        state = STATE.SHOT;
    }

    //###################
    // 射出
    //###################
    private void    ExecShot()
    {
        // Holds for 2 seconds after the cat clip ends, then freezes the toast clip at its first
        // frame before the fade-out.
        if( Toaster2Anim["BentotoasterCat"].normalizedTime >= 1f ){
            
            elapsedTime += Time.deltaTime;

            if( elapsedTime >= 2f ){
                elapsedTime        = 0f;
                

                if( Toaster1Anim != null ){
                    Toaster1Anim["Bentotoaster"].normalizedTime = 0.0f;
                    Toaster1Anim["Bentotoaster"].normalizedSpeed = 0f;
                    Toaster1Anim["Bentotoaster"].speed = 0f;
                    Toaster1Anim.Play();
                }
                state = STATE.CAT;
            }
        }
    }
    //###################
    // 射出
    //###################
    private void    ExecCat()
    {
        elapsedTime += Time.deltaTime;

        if( elapsedTime > elapsedTimeMax ){
            elapsedTime = elapsedTimeMax;
        }

        // Mirrors the BURN fade: alpha falls from 1 to 0 over elapsedTimeMax, and then Clear
        // resets everything.
        SetAlpha( Toaster2Anim, 1f - elapsedTime / elapsedTimeMax );
        SetAlpha( Toaster1Anim, 0f );

        if( elapsedTime >= elapsedTimeMax ){
            Clear();
        }
    }


    //###################################################################
    //
    //###################################################################
    protected override void Update()
    {
        // The base update runs first; only states with timed work have a case here.
        base.Update();

        switch( state ){
        case STATE.READY:
            break;
        case STATE.VISIBLE_BREAD:
            ExecVisibleBread();
            break;
        case STATE.INSERT:
            ExecInsert();
            break;
        case STATE.BURN:
            ExecBurn();
            break;
        case STATE.SHOT:
            ExecShot();
            break;
        case STATE.CAT:
            ExecCat();
            break;
        }
    }


    public void PlayToasteAnim()
    {
        if( Toaster1Anim != null ){

            // Play is called before the timing fields are set, so the clip restarts from its first
            // frame at speed 1.
            Toaster1Anim.Play();
            Toaster1Anim["Bentotoaster"].normalizedTime = 0.0f;
            Toaster1Anim["Bentotoaster"].normalizedSpeed = 0f;
            Toaster1Anim["Bentotoaster"].speed = 1f;
        }
    }

    public void PlayToasteCatAnim()
    {
        if( Toaster2Anim != null ){
            
            // Same restart as the toast clip, applied to the cat clip that ExecShot waits on.
            Toaster2Anim.Play();

            Toaster2Anim["BentotoasterCat"].normalizedTime = 0.0f;
            Toaster2Anim["BentotoasterCat"].normalizedSpeed = 0f;
            Toaster2Anim["BentotoasterCat"].speed = 1f;
        }
    }
}
