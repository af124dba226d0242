/*
 * Runs a wedding ceremony for up to fifteen characters. Bits 0 to 2 of m_UseMask are the groom,
 * bride and priest, and bits 3 to 14 are twelve guests. IsUsable gives each nearby character the
 * lowest free slot as its role, so the first arrivals become hosts. Update then moves m_State
 * forward one phase at a time by polling flags on m_GroomChara, m_BrideChara, m_PriestChara and
 * m_GuestCharas. The phases run from the hosts reaching their start points, through the guests
 * sitting, the couple entering and the music, to the couple reaching their exit points. The state
 * drops back to NONE whenever no slot is in use.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using CharacterSystem;

public class WeddingPlace : DecopartsManager
{

	public enum State
	{
		NONE,
		GO_TO_STARTPOINT,
		WAIT_SITDOWN,
		TO_TURN_POINT_GROOM_BRIDE,
		ENTERING_GROOM_BRIDE,
		READY_BGM,
		PLAYING_BGM,
		OUT_GROOM_BRIDE,
		EXIT,
	}

	const int TYPE_GROOM = 0;
	const int TYPE_BRIDE = 1;
	const int TYPE_PRIEST = 2;

	[System.Serializable]
	public class Groom
	{
		public Vector3 startPoint;
		public Vector3 turnPoint;
		public Vector3 mainPoint;
		public Vector3 endPoint;
	}

	[System.Serializable]
	public class Bride
	{
		public Vector3 startPoint;
		public Vector3 turnPoint;
		public Vector3 mainPoint;
		public Vector3 endPoint;
	}

	[System.Serializable]
	public class Priest
	{
		public Vector3 startPoint;
		public List<Vector3> thresholdPoints;
		public Vector3 mainPoint;
		public Vector3 endPoint;
	}
	
	[System.Serializable]
	public class Guest
	{
		public Vector3 startPointLeft;
		public List<Vector3> turnPointsLeft;
		public List<Vector3> seatFrontLeft;
		public Vector3 startPointRight;
		public List<Vector3> turnPointsRight;
		public List<Vector3> seatFrontRight;
		public float sitTime;
	}


	[SerializeField]
	public WeddingEffect m_WeddingEffect;
	[SerializeField]
    public Animation m_HeartEffect;

	[SerializeField]
    public Vector3 m_LookTargetFrontUpPoint;
	[SerializeField]
    public Vector3 m_LookTargetFrontDownPoint;

	[SerializeField]
    public Vector3 m_LookTargetBackUpPoint;
	[SerializeField]
    public Vector3 m_LookTargetBackDownPoint;
	[SerializeField]
    public Vector3 m_EntryPointLeft;

	[SerializeField]
    public Vector3 m_EntryPointRight;
    
	[SerializeField]
    public List<Vector3> m_SitPoints;

	[SerializeField]
    public Vector3 m_SitOffset;

	[SerializeField]
    public float m_BGMTime = 10;
    
	[SerializeField]
    public float m_WaitSitDownTime = 25;
	
	[SerializeField]
    public float m_BrideWalkStopTime = 1;
    
    private int m_UseMask;

	public State m_State;

	public Groom m_GroomParam;
	public CharacterState_Decoparts_WeddingPlace m_GroomChara;

	public Bride m_BrideParam;
	public CharacterState_Decoparts_WeddingPlace m_BrideChara;

	public Priest m_PriestParam;
	public CharacterState_Decoparts_WeddingPlace m_PriestChara;
	
	public Guest m_GuestParam;
	public List<CharacterState_Decoparts_WeddingPlace> m_GuestCharas;

	public const int SEAT_CAPACITY = 2;
	
	/// <summary>
	/// Together these size the slot bitmask: 3 + 12 = 15 bits.
	/// </summary>
	public const int HOST_MAX_COUNT = 3;
	public const int GUEST_MAX_COUNT = 12;

	public enum RoleType
	{
		GROOM, //0
		BRIDE, //1
		PRIEST, //2
		GUEST, //3
	}

	public class RoutineParam
	{
		public int useMask;
		public RoleType roleType;

		public bool isRight;
		public int guestIndex;
	};


	public bool HasArrivedHosts()
	{
		// Groom and bride must both be set, at their start points and not canceled. The priest is
		// optional and must have arrived only if set.
		return m_GroomChara != null && m_GroomChara.m_HasArrivedStartPoint && m_GroomChara.isCanceled == false
			&& m_BrideChara != null && m_BrideChara.m_HasArrivedStartPoint && m_BrideChara.isCanceled == false
			&& ( m_PriestChara == null || ( m_PriestChara != null && m_PriestChara.m_HasArrivedStartPoint ) );
	}

	public bool HasSitDownGuests()
	{
		// An empty guest list counts as everyone seated, so the ceremony can go on with no guests.
		for ( int i = 0; i < m_GuestCharas.Count; ++i ) {

			if ( m_GuestCharas[ i ].m_HasSitDown == false ) {
				return false;
			}
		}
		return true;
	}

	public bool HasReadyToPlayBGM()
	{
		return (
			m_GroomChara != null && m_GroomChara.m_HasReadyToPlayBGM
		 && m_BrideChara != null && m_BrideChara.m_HasReadyToPlayBGM
		 && ( m_PriestChara == null || ( m_PriestChara != null && m_PriestChara.m_HasReadyToPlayBGM ) ) );
	}

	public bool HasFinishBGM()
	{
		return (
			m_GroomChara != null && m_GroomChara.m_HasFinishBGM
		 && m_BrideChara != null && m_BrideChara.m_HasFinishBGM
		 && ( m_PriestChara == null || ( m_PriestChara != null && m_PriestChara.m_HasFinishBGM ) ) );
	}

	public bool HasFinishWedding()
	{
		// Only the couple is checked here, and an empty role counts as having left.
		return ( m_GroomChara == null || ( m_GroomChara != null && m_GroomChara.m_HasArrivedExitPoint ) )
			&& ( m_BrideChara == null || ( m_BrideChara != null && m_BrideChara.m_HasArrivedExitPoint ) );
	}

	public void RequestPlayBGM()
	{
		PlayBGM( true );
	}

	public void RequestStopBGM()
	{
		StopBGM();
	}

	public void RequestHeartAnimation()
	{
		m_HeartEffect.Play();
	}

	public void RequestEffect(Vector3 position)
	{
		m_WeddingEffect.EffectStart(position);
	}

	public override Vector3[] GetEntryPoints()
	{
		// Fifteen points, one per slot index and alternating left and right, so the list lines up
		// with the slot bits even though IsUsable accepts either side for any slot.
		var points = new Vector3[]{ m_EntryPointLeft, m_EntryPointRight,
								     m_EntryPointLeft, m_EntryPointRight,
								     m_EntryPointLeft, m_EntryPointRight,
								     m_EntryPointLeft, m_EntryPointRight,
								     m_EntryPointLeft, m_EntryPointRight,
								     m_EntryPointLeft, m_EntryPointRight,
								     m_EntryPointLeft, m_EntryPointRight,
								     m_EntryPointLeft};
		return RevisionTurn( points );
	}
    
    public override bool IsBusy()
    {
        return m_UseMask != 0;
    }
    
    public override bool IsAllBusy()
    {
		// (1 << 15) - 1 = 32767, which has every host and guest bit set.
		int busyFlag = ( 1 << ( HOST_MAX_COUNT + GUEST_MAX_COUNT ) ) - 1;
        return ( m_UseMask & busyFlag ) == busyFlag;
    }

    public override bool IsPlayingAnimation()
    {
        return this.IsAllBusy();
    }
    
    public override bool IsBusyByEntryPoint( int index )
    {
        return ( m_UseMask & ( 1 << index ) ) != 0;
    }

    protected override void Awake()
    {
		base.Awake();
		m_UseMask = 0;
		m_GuestCharas = new List<CharacterState_Decoparts_WeddingPlace>();
    }
    

    protected override void Update()
    {
        base.Update();

        // After Finish has released every slot, the ceremony restarts from NONE, whatever phase it
        // was in.
        if ( !IsBusy() ) {
			m_State = State.NONE;
		}

		switch ( m_State )
		{
		case State.NONE:
			// Each case moves forward at most one phase per frame and stays put until its
			// condition holds.
			m_State = ( IsBusy() ) ? State.GO_TO_STARTPOINT : m_State;
			break;
		case State.GO_TO_STARTPOINT:
			m_State = ( HasArrivedHosts() ) ? State.WAIT_SITDOWN : m_State;
			break;
		case State.WAIT_SITDOWN:
			m_State = ( HasSitDownGuests() ) ? State.TO_TURN_POINT_GROOM_BRIDE : m_State;
			break;
		case State.TO_TURN_POINT_GROOM_BRIDE:
			m_State = ( m_GroomChara.m_HasArrivedTurnPoint && m_BrideChara.m_HasArrivedTurnPoint ) ? State.ENTERING_GROOM_BRIDE : m_State;
			break;
		case State.ENTERING_GROOM_BRIDE:
			m_State = ( m_GroomChara.m_HasArrivedMainPoint && m_BrideChara.m_HasArrivedMainPoint) ? State.READY_BGM : m_State;
			break;
		case State.READY_BGM:
			m_State = ( HasReadyToPlayBGM() ) ? State.PLAYING_BGM : m_State;
			break;
		case State.PLAYING_BGM:
			m_State = ( HasFinishBGM() ) ? State.OUT_GROOM_BRIDE : m_State;
			break;
		case State.OUT_GROOM_BRIDE:
            m_State = HasFinishWedding() ? State.EXIT : m_State;
            break;
        case State.EXIT:
            m_State = m_GroomChara != null ? State.EXIT : State.NONE; // プロポーズが終わった状態でプレイヤーが退場したら状態をリセット
			break;
		}
    }

    public void Finish( int useFlag )
    {
        // Only the given bits are cleared. Once the last one goes, the next Update resets m_State
        // to NONE.
        m_UseMask &= ~useFlag;
    }

    protected override Param IsUsable( Character chara )
    {
        Vector3 deltaPos = chara.transform.localPosition - this.transform.localPosition;

        // Slots are tried lowest first, so the groom slot is handed out before the bride, the
        // priest and the guests.
        for ( int i = 0; i < HOST_MAX_COUNT + GUEST_MAX_COUNT; ++i ) {
            int useFlag = 1 << i;
            if ( ( useFlag & m_UseMask ) != 0 ) {
                continue;
            }

            Vector3 entryPointLeft  = RevisionTurn(m_EntryPointLeft);
            Vector3 entryPointRight = RevisionTurn(m_EntryPointRight);
			// A character is turned away only if it is far from both entry points.
			if ( ENTRY_DISTANCE_LIMIT_SQR < (entryPointLeft - deltaPos).sqrMagnitude &&
			     ENTRY_DISTANCE_LIMIT_SQR < (entryPointRight - deltaPos).sqrMagnitude )
			{
                continue;
            }

            // 近距離なら処理の対象である、左右はお任せ
            m_UseMask |= useFlag;
            
            var param = new RoutineParam();
            param.useMask   = useFlag;            
            switch( i ) {
            case 0:
                param.roleType = WeddingPlace.RoleType.GROOM;
                break;
            case 1:
                param.roleType = WeddingPlace.RoleType.BRIDE;
                break;
            case 2:
                param.roleType = WeddingPlace.RoleType.PRIEST;
                break;
            default:
                param.guestIndex = i - 3;
                param.roleType = WeddingPlace.RoleType.GUEST;
                // Slot 5 gives guestIndex 2, which is under 12 / 2 = 6, so isRight is true; slot
                // 10 gives guestIndex 7, so isRight is false.
                param.isRight = param.guestIndex < (GUEST_MAX_COUNT / 2);
                break;
            }
            return CreateParam( CharacterState.Decoparts_WeddingPlace, param );
        }
        return null;
    }
    
};
