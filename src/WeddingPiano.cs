/*
 * Lets a limited number of characters play a piano, counting them in m_EnteringCount against
 * m_MaxEnteringCount rather than in a bitmask. IsUsable admits a nearby character through the
 * single entry point and returns play, exit and timing values. Finish releases one place and stops
 * the piano sound. PianoPlaySE and PianoStopSE choose, by SType, between the wedding sound effect
 * and the inherited bgm, and lower or restore the background music volume around it.
 */
using UnityEngine;
using CharacterSystem;

public class WeddingPiano : DecopartsManager
{
    [SerializeField]
    private Vector3 m_EntryPoint;
    
    [SerializeField]
    private Vector3 m_PlayPoint;
    
    [SerializeField]
    private Vector3 m_ExitPoint;

    [SerializeField]
    private float m_SitTime;
    
    [SerializeField]
    private float m_SitStartTiming;
  
    [SerializeField]
    private ObjectManager m_ObjectManager;

	public enum SoundType{
		WEDDING = 0,
		XMAS2015,
	}
	
	[SerializeField]
	public SoundType SType;  
    
    private int m_EnteringCount;

    [SerializeField]
    private int m_MaxEnteringCount = 1;

    [SerializeField]
    private float m_MinPlayTime = 30;

    [SerializeField]
    private float m_MaxPlayTime = 60;
    
	[SerializeField]
	private CharacterState changeState = CharacterState.Decoparts_WeddingPiano;


    public override Vector3[] GetEntryPoints()
    {
        return RevisionTurn( new Vector3[] { m_EntryPoint } );
    }
    
    public override bool IsBusy()
    {
        bool result = m_EnteringCount > 0;
		return result;
    }
    
    public override bool IsAllBusy()
    {
        return m_EnteringCount >= m_MaxEnteringCount;
    }
    
    /// <summary>
    /// The index is ignored. With one entry point, the piano is busy for it only when every place
    /// is taken.
    /// </summary>
    public override bool IsBusyByEntryPoint( int i )
    {
        return this.IsAllBusy();
    }

    public override bool IsPlayingAnimation()
    {
        return this.IsAllBusy();
    }
    
    public void Finish()
    {
		// Clamped so that an extra Finish call leaves the count at 0 rather than negative.
		m_EnteringCount = ( m_EnteringCount < 1 ) ? 0 : m_EnteringCount - 1;
		PianoStopSE();
    }
	
	public void PianoStopSE()
	{
		// The background music volume is restored first. An SType other than the two listed stops
		// no sound.
		EL_Singleton<SoundManager>.GetInstance().FadeToDefaultVolumeBGM(0, false, null);

		if( SType == SoundType.WEDDING)
		{
			EL_Singleton<SoundManager>.GetInstance().StopSE( SoundManager.SE.WEDDINGPIANO );

		}
		else if (SType == SoundType.XMAS2015)
		{
			EL_Singleton<SoundManager>.GetInstance().StopSE( this.bgm );
		}
	}
	
	public void PianoPlaySE()
	{
		if( SType == SoundType.WEDDING)
		{
			EL_Singleton<SoundManager>.GetInstance().Play( SoundManager.SE.WEDDINGPIANO, -1 );
		
		}
		else if (SType == SoundType.XMAS2015)
		{
			EL_Singleton<SoundManager>.GetInstance().Play( bgm, -1 );
		}
		
		// Background music is faded down after the piano sound starts, and PianoStopSE fades it
		// back.
		EL_Singleton<SoundManager>.GetInstance().FadeToLowVolumeBGM(1.0f, null);
	}

    protected override void Awake()
    {
        base.Awake();
        m_EnteringCount = 0;
        
       this.SoundDelayLoad( SEClips.SE189 );
    }

    protected override Param IsUsable( Character chara )
    {
        // With the default maximum of 1, the first admitted character raises the count to 1, and
        // every later call returns null here until Finish.
        if ( this.IsAllBusy() ) {
            return null;
        }

        Vector3 deltaPos = chara.transform.localPosition - this.transform.localPosition;
        Vector3 entryPos = RevisionTurn( m_EntryPoint );

        // 約が入れる
        if ( m_EnteringCount < m_MaxEnteringCount ) {

            // 近距離でなければ処理の対象外とする
            if ( (entryPos - deltaPos).sqrMagnitude > ENTRY_DISTANCE_LIMIT_SQR ) {
                return null;
            }
            
            // 予約済みフラグを有効に
            m_EnteringCount++;
            
            // The count is raised before the parameters are built. The piano's own ObjectManager
            // is passed on to the character state.
            var param = new WeddingPiano.RoutineParam();
            param.entryPoint = entryPos;
            param.playPoint = RevisionTurn( m_PlayPoint );
            param.exitPoint = RevisionTurn( m_ExitPoint );
            param.minPlayTime = m_MinPlayTime;
            param.maxPlayTime = m_MaxPlayTime;
            param.sitTime = m_SitTime;
            param.sitStartTimings = m_SitStartTiming;
            param.objectManager = m_ObjectManager;
            
            return CreateParam( changeState, param );
        }
        return null;
    }
    
    public bool IsAnimating()
    {
        // Reads the Animation component on this same GameObject.
        return gameObject.GetComponent<Animation>().isPlaying;
    }

    /// <summary>
    /// 乱数で分岐してステートに渡す為の情報
    /// </summary>
    public class RoutineParam
    {
        public Vector3 entryPoint;
        public Vector3 playPoint;
        public Vector3 exitPoint;
        public ObjectManager objectManager;
        public float minPlayTime;
        public float maxPlayTime;
        public float sitTime;
        public float sitStartTimings;
        
    }
};
