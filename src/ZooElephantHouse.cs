/*
 * Runs a house that characters enter and leave, with an occupant counter, a door, windows that
 * light up and randomly played window animations. IsUsable admits a character standing near the
 * turned entry point while m_EnteringCount is below m_MaxEnteringCount. It then raises the counter
 * and builds a RoutineParam from the serialized points and timings; Finish lowers the counter. A
 * lock counter fed by RequestLockAnimation decides whether the windows are lit and blocks
 * PlayAnimation. That counter is reset to zero on position or turn changes. Update re-syncs the
 * lights while the door is idle and mirrors the door leaves to their offset objects when turned,
 * and CanExitRoom allows at most one exit per m_ExitRoomInterval seconds.
 */
using UnityEngine;
using Random = UnityEngine.Random;
using System;
using System.Collections;
using System.Collections.Generic;

public class ZooElephantHouse : DecopartsManager
{
	////////////////////////////////////////////////////////////////////////////////
	// define


	public class RoutineParam
	{
        /// <summary>
        /// Each IsUsable call creates a fresh instance, filled with turn-adjusted points and copies
        /// of the serialized timings and stay counts.
        /// </summary>
        public Vector3              entryPoint;
		public Vector3              thresholdPoint;
		public Vector3              stayPoint;
		public float                thresholdPointReachTime;
		public float                stayPointReachTime;
		public float                stayAnimTime;
		public int                  minStayCount;
		public int                  maxStayCount;
	};


	////////////////////////////////////////////////////////////////////////////////
	// member

	[SerializeField]
	protected Vector3                           m_EntryPoint        = new Vector3();
	[SerializeField]
	protected Vector3                           m_ThresholdPoint    = new Vector3();
	[SerializeField]
	protected Vector3                           m_StayPoint         = new Vector3();

    [SerializeField]
	protected float                             m_ThresholdPointReachTime = 0.8f;
    [SerializeField]
	protected float                             m_StayPointReachTime      = 0.8f;
    [SerializeField]
	protected float                             m_StayAnimTime            = 0.8f;

    [SerializeField]
    protected int                               m_MaxEnteringCount = 2;
    [SerializeField]
	protected int                               m_MinStayCount = 3;
    [SerializeField]
	protected int                               m_MaxStayCount = 5;
	/// <summary>
	/// Number of characters currently admitted. It is raised in IsUsable, lowered in Finish and set
	/// to 0 in Awake. An admission without a matching Finish keeps the house counted as occupied.
	/// </summary>
	protected int                               m_EnteringCount;
    [SerializeField]
    protected float                             m_ExitRoomInterval = 1.0f;
    /// <summary>
    /// Net count of lock requests: each true adds one and each false removes one, and the animation
    /// counts as locked while the count is above zero. Clear sets it to 0.
    /// </summary>
    private int                                 m_LockRequestCount;
    /// <summary>
    /// Time.time of the last exit that CanExitRoom allowed. It starts at 0.
    /// </summary>
    private float                               m_LastExitTime;

    [SerializeField]
    protected Animation                         m_DoorObject; //Animation アニメーション（開閉）
    [SerializeField]
    protected GameObject[]                      m_LightUpWindow; //GameObject ライトアップする部分
    
    // 窓開閉アニメーション
    [SerializeField]
    protected Animation[]                       m_AnimationList;

    [SerializeField]
    protected CharacterState                    changeState = CharacterState.Decoparts_ZooElephantHouse;

    // ドア移動部分オブジェクト
    [SerializeField]
    protected GameObject                        m_DoorLeftOffset;
    [SerializeField]
    protected GameObject                        m_DoorRightOffset;
    [SerializeField]
    protected GameObject                        m_DoorLeft;
    [SerializeField]
    protected GameObject                        m_DoorRight;

    // 窓開閉待機時間
    [SerializeField]
    private float                               m_AnimeMinTime = 4;
    [SerializeField]
    private float                               m_AnimeMaxTime = 20;

	//	@Override
	public override Vector3[] GetEntryPoints()
	{
		return RevisionTurn( new Vector3[]{ m_EntryPoint } );
	}
	//	@Override
	public override bool IsBusy()
	{
		return (m_EnteringCount > 0);
	}
	//	@Override
	public override bool IsAllBusy()
	{
		return (m_EnteringCount >= m_MaxEnteringCount);
	}
	/// <summary>
	/// The house has a single entry point, so the index is ignored and the answer is simply whether
	/// the house is full.
	/// </summary>
	public override bool IsBusyByEntryPoint( int i )
	{
		return ( IsAllBusy() );
	}
	//@Override
	public override bool IsPlayingAnimation()
	{
		return IsAllBusy();
	}

	//--------------------------------------------------------------

	public void Finish()
	{
		// Calling ToggleLightUp after the decrement re-applies the light state, which depends only
		// on the lock counter.
		m_EnteringCount--;
        ToggleLightUp();
	}

	//--------------------------------------------------------------

	// @Override
	protected override void Awake()
	{
		base.Awake();

		m_EnteringCount = 0;
	}
	private void OnDestroy()
	{
	}

	// @Override
	protected override Param IsUsable( Character chara )
	{
		if ( IsAllBusy() ) {
			return null;
		}

		// Both positions are local offsets from this object, so the distance test compares the
		// character's offset with the turned entry offset.
		Vector3 charaPos = chara.transform.localPosition - transform.localPosition;
		Vector3 entryPos = RevisionTurn( m_EntryPoint );

        // 1部屋内に入っている数で判定
		if ( 0 < m_MaxEnteringCount ) {
			// Compares squared distances, which avoids a square root, so ENTRY_DISTANCE_LIMIT_SQR
			// must hold the limit already squared.
			if ( (entryPos - charaPos).sqrMagnitude > ENTRY_DISTANCE_LIMIT_SQR ) {
				return null;
			}
			m_EnteringCount++;
		}
		else {
			// With m_MaxEnteringCount at 0 or below no one is admitted. IsAllBusy already returns
			// true in that case, because 0 >= the limit.
			return null;
		}

		// 出発！
		RoutineParam param = new RoutineParam();

		param.entryPoint            = entryPos;
		param.thresholdPoint        = RevisionTurn( m_ThresholdPoint );
		param.stayPoint             = RevisionTurn( m_StayPoint );
		param.thresholdPointReachTime = m_ThresholdPointReachTime;
		param.stayPointReachTime      = m_StayPointReachTime;
		param.stayAnimTime            = m_StayAnimTime;
		param.minStayCount            = m_MinStayCount;
		param.maxStayCount            = m_MaxStayCount;

		return CreateParam( changeState, param );
	}

    // ロッククラスから、一定時間か、他のオブジェクトからのリクエストで止める
    public void RequestLockAnimation(bool isLock)
    {
        // Calls are expected in pairs. A lock with no later unlock keeps the count above zero
        // until Clear runs on a position or turn change.
        if (isLock) m_LockRequestCount++;
        else        m_LockRequestCount--;
    }


	public void OpenDoor()
	{
		if (m_DoorObject != null)
		{
			// Play starts the component's default clip. The named door state is then rewound to
			// time 0 with speed 1, so the door runs from its first frame.
			m_DoorObject.Play();
			m_DoorObject["ZooElephantHouseDoor"].normalizedTime = 0;
			m_DoorObject["ZooElephantHouseDoor"].time = 0;
			m_DoorObject["ZooElephantHouseDoor"].speed = 1;
		}
	}

	public void CloseDoor( bool enter )
	{
			// The enter flag isn't read. Each call starts a new window coroutine, so repeated
			// calls run several coroutines side by side.
			StartCoroutine ( RandomAnimationPlay () );
	}

	public void ResetDoor()
	{
		m_DoorObject["ZooElephantHouseDoor"].normalizedTime = 0;
		m_DoorObject["ZooElephantHouseDoor"].time = 0;
		// Speed 0 holds the door on its first frame until OpenDoor sets the speed back to 1.
		m_DoorObject["ZooElephantHouseDoor"].speed = 0;
        if(m_LightUpWindow != null)
        {
            for (int i = 0; i < m_LightUpWindow.Length; i++)
            {
                m_LightUpWindow[i].SetActive(false);
            }
        }
        
        StopAnimate();
	}

    public bool CanExitRoom()
    {
        // With an interval of 1.0, an exit allowed at 5.0 makes a call at 5.6 return false and one
        // at 6.1 return true. The timestamp moves only when the call succeeds.
        if (Time.time - m_LastExitTime > m_ExitRoomInterval)
        {
            m_LastExitTime = Time.time;
            return true;
        }
        else
        {
            return false;
        }
    }

    // オブジェクトタップ時に再生するアニメーション（※エモーションはマネージャが再生）
    public void PlayTapAnimation()
    {
        if (!IsAnimating())
        {
            if (GetComponent<Animation>().GetClip("DecopartsTap") != null)
            {
                GetComponent<Animation>().Play("DecopartsTap");
            }

            if (GetComponent<Animation>().GetClip("DecopartsTap2") != null)
            {
                GetComponent<Animation>().Play("DecopartsTap2");
            }
        }
    }
    
    public virtual void PlayAnimation()
    {
        if (!IsAnimating() && !IsLockingAnimation())
        {
            // Int Random.Range excludes its max, so with 4 clips motion is 0, 1 or 2, playing
            // DecoHouse0 to DecoHouse2. With one clip, Range(0,0) returns 0.
            int motion = UnityEngine.Random.Range(0, GetComponent<Animation>().GetClipCount() - 1);
            GetComponent<Animation>().Play("DecoHouse" + motion.ToString());
        }
    }


    public virtual void ToggleLightUp()
    {
        if(m_LightUpWindow != null)
        {
            for (int i = 0; i < m_LightUpWindow.Length; i++)
            {
                // The windows are lit exactly while a lock request is outstanding.
                m_LightUpWindow[i].SetActive(IsLockingAnimation());
            }
        }
    }

   
    //ランダムにアニメーションを再生する
    public virtual IEnumerator RandomAnimationPlay()
    {
        if (m_AnimationList.Length != 0)
        {
            // Float Random.Range includes both ends, so with the default settings the budget is 4
            // to 20 seconds.
            float time = UnityEngine.Random.Range(m_AnimeMinTime, m_AnimeMaxTime);
            float t = 0;
            while (t < time)
            {
                // Only one frame's deltaTime is added per pass, so the seconds spent in
                // WaitForSeconds below don't count against the budget.
                t += Time.deltaTime;

                // Int Range excludes Length, which keeps the index within 0..Length-1.
                int count = UnityEngine.Random.Range(0, m_AnimationList.Length);
                if (m_AnimationList[count].isPlaying == false)
                {
                    m_AnimationList[count].Play();
                    // Waits out the clip that was just started. When the chosen clip is already
                    // playing, the loop waits for the next frame.
                    yield return new WaitForSeconds(m_AnimationList[count].clip.length);
                }
                else
                {
                    yield return null;
                }
               
            }
        }
        yield return null;
    }
    
    void StopAnimate()
    {
        if ( m_AnimationList.Length != 0 && m_AnimationList != null)
        {
            for (int i = 0; i < m_AnimationList.Length; i++)
            {
                m_AnimationList[i].Stop();
            }
        }
    }
    
    /// <summary>
    /// Checks the Animation component on this object, the one that plays the tap and DecoHouse
    /// clips. The door and window animations are separate components.
    /// </summary>
    public bool IsAnimating()
    {
        return (GetComponent<Animation>().isPlaying);
    }
    
    private bool IsLockingAnimation()
    {
        return (m_LockRequestCount > 0);
    }

    private void Clear()
    {
        m_LockRequestCount = 0;
    }

    //@Override
    protected override void OnChangePosition()
    {
        Clear();
    }

    //@Override
    protected override void OnChangeTurn()
    {
        Clear();
    }

    //@Override
    protected override void Update()
    {
        base.Update();

        // 窓ライトアップ
        if (m_DoorObject != null)
        {
            // While the door animation is stopped, the lights follow the lock counter every frame.
            // While the door is playing they keep their last state.
            if (!m_DoorObject.isPlaying)
            {
                ToggleLightUp();
            }
        }

        if(m_DoorLeftOffset != null && m_DoorLeft != null)
        {
            Vector3 localPos = m_DoorLeftOffset.transform.localPosition;
            // When turned, the offset is mirrored on x: an offset at x = 0.3 puts the door leaf at
            // x = -0.3. y and z are copied unchanged.
            if (IsTurned())
            {
                localPos.x = -localPos.x;
            }

            m_DoorLeft.transform.localPosition = localPos;
        }

        if (m_DoorRightOffset != null && m_DoorRight != null)
        {
            Vector3 localPos = m_DoorRightOffset.transform.localPosition;
            if (IsTurned())
            {
                localPos.x = -localPos.x;
            }

            m_DoorRight.transform.localPosition = localPos;
        }
    }

}
