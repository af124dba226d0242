/*
 * Seats characters at a statue, one per entry point, and plays a heart animation while the first
 * two seats both hold a character. IsUsable claims a free seat near the character in the m_UseBit
 * mask and returns world-space path points with timing settings. The character's state then
 * registers itself through Assign. Finish frees both the bit and the registration, while Release
 * only drops the registration if it still belongs to that character. Update watches the
 * registrations each frame to start or stop the heart.
 */
using System;
using UnityEngine;

public class DrarivanCupidStatue : DecopartsManager
{
    [Serializable]
    public class RoutineParam
    {
        /// <summary>
        /// The seat's single bit, given back to Finish to clear it.
        /// </summary>
        public int useMask;
        public int characterIndex;
        public Vector3 entryPoint;
        public Vector3 sitFromPoint;
        public Vector3 sitToPoint;
        public Vector3 exitPoint;
        public float maxWaitTimeSec;
        public float waitActionInterval;
        public int minSittingTime;
        public int maxSittingTime;
        public float toSitTime;
        public float fromSitTime;
    }

    [SerializeField]
    public Vector3[] m_EntryPoints;
    [SerializeField]
    public Vector3[] m_SitFromPoints;
    [SerializeField]
    public Vector3[] m_SitToPoints;
    [SerializeField]
    public Vector3[] m_ExitPoints;	
    [SerializeField]
    public float m_MaxWaitTimeSec;	
    [SerializeField]
    public float m_WaitActionInterval;
	
    [SerializeField]
    public int m_MinSittingTime;
    [SerializeField]
    public int m_MaxSittingTime;
    [SerializeField]
    public float m_ToSitTime;
    [SerializeField]
    public float m_FromSitTime;
	
    /// <summary>
    /// Character registered per seat, and the heart display and GetPartner read it. Its length
    /// comes from m_EntryPoints in Awake.
    /// </summary>
    private CharacterState_Decoparts_DrarivanCupidStatue[] m_AssignedCharacter;
    [SerializeField]
    private Animation m_HeartAnimation;
	
    private int m_UseBit = 0;
    /// <summary>
    /// One bit per entry point. For example, 2 entry points give 3, which is the value IsAllBusy
    /// looks for.
    /// </summary>
    private int m_AllUseBit = 0;	

    public override Vector3[] GetEntryPoints()
    {
        return RevisionTurn(m_EntryPoints);
    }

    public override bool IsBusy() {
        if(m_UseBit == 0) {
            return false;
        }

        return true;
    }

    public override bool IsAllBusy() {
        if (m_UseBit == m_AllUseBit) {
            return true;
        }

        return false;
    }

    /// <summary>
    /// Reports animating only while every seat is taken.
    /// </summary>
    public override bool IsPlayingAnimation() {
        return (m_UseBit == m_AllUseBit);
    }

    public override bool IsBusyByEntryPoint(int entryPointIndex) {
        int check = 1 << entryPointIndex;

        if((check & m_UseBit) == 0) {
            return false;
        }

        return true;
    }

    public override bool IsAnimationEnable() {
        // Idle animation is allowed only while no seat is taken.
        return m_UseBit == 0;
    }

    protected override void Awake()
    {
        base.Awake();
        m_AssignedCharacter = new CharacterState_Decoparts_DrarivanCupidStatue[m_EntryPoints.Length];
        m_AllUseBit = (1 << m_EntryPoints.Length) - 1;
    }

    protected override void Update()
    {
        base.Update();

        // Seats 0 and 1 are treated as the couple; the heart starts once both have a registered
        // character and the clip is not already playing.
        if (m_AssignedCharacter[0] != null && m_AssignedCharacter[1] != null && !m_HeartAnimation.IsPlaying("DrarivanCupidStatueHeart"))
        {
            m_HeartAnimation.gameObject.SetActive(true);
            m_HeartAnimation.Play();
        }

        // If either seat empties while the heart is playing, it is stopped and hidden. A heart
        // that already ended on its own stays active until both seats fill again.
        if (m_AssignedCharacter[0] == null || m_AssignedCharacter[1] == null)
        {
            if (m_HeartAnimation.IsPlaying("DrarivanCupidStatueHeart"))
            {

                m_HeartAnimation.Stop();
                m_HeartAnimation.gameObject.SetActive(false);
            }
        }
    }

    public void Finish(RoutineParam param)
    {
        // Clears the seat bit and the registration unconditionally, unlike Release, which checks
        // who holds the seat.
        m_UseBit &= ~param.useMask;
        m_AssignedCharacter[param.characterIndex] = null;
    }

    protected override DecopartsManager.Param IsUsable(Character chara)
    {
        // Returns early when every seat is taken, which skips the distance checks.
        if(IsAllBusy())
        {
            return null;
        }

        Vector3 charaPos = chara.transform.localPosition - transform.localPosition;

        for (int i = 0; i < m_EntryPoints.Length; ++i)
        {
            var useMask = 1 << i;

            if ((m_UseBit & useMask) != 0) { continue; }

            Vector3 entryPoint = RevisionTurn(m_EntryPoints[i]);

            // The distance is checked against the turn-adjusted local point, while the points
            // handed to the character go through TransformPoint.
            if ((entryPoint - charaPos).sqrMagnitude > ENTRY_DISTANCE_LIMIT_SQR) { continue; }

            RoutineParam param = new RoutineParam();
            param.characterIndex = i;
            param.entryPoint = TransformPoint(m_EntryPoints[i]);
            param.sitFromPoint = TransformPoint(m_SitFromPoints[i]);
            param.sitToPoint = TransformPoint(m_SitToPoints[i]);
            param.exitPoint = TransformPoint(m_ExitPoints[i]);
            param.waitActionInterval = m_WaitActionInterval;
            param.maxWaitTimeSec = m_MaxWaitTimeSec;
            param.minSittingTime = m_MinSittingTime;
            param.maxSittingTime = m_MaxSittingTime;
            param.toSitTime = m_ToSitTime;
            param.fromSitTime = m_FromSitTime;
            param.useMask = useMask;
            // Sets the same bit as useMask, which claims the seat before CreateParam runs.
            m_UseBit |= 1 << (i & 0x1f);
			
            return CreateParam(CharacterState.Decoparts_DrarivanCupidStatue, param);
			
        }
        return null;
    }

    public void Assign(CharacterState_Decoparts_DrarivanCupidStatue chara, RoutineParam param)
    {
        m_AssignedCharacter[param.characterIndex] = chara;
    }

    public void Release(CharacterState_Decoparts_DrarivanCupidStatue chara, RoutineParam param)
    {
        // Clears the seat only if this character still holds it, so an older state cannot erase a
        // newer occupant.
        if(m_AssignedCharacter[param.characterIndex] == chara)
        {
            m_AssignedCharacter[param.characterIndex] = null;
        }
    } 
  
    public CharacterState_Decoparts_DrarivanCupidStatue GetPartner(RoutineParam param)
    {
        // Pairs seat 0 with seat 1 and seat 1 with seat 0. Any other index falls outside that
        // pair.
        return m_AssignedCharacter[1 - param.characterIndex];
    }
}
