/*
 * Runs a house decoration that characters walk into. IsUsable checks range and capacity, reserves
 * a place by raising m_EnteringCount and gives the character a RoutineParam of turned points and
 * timings; Finish releases the place. OpenDoor and CloseDoor count requests to keep the door open,
 * the lit or dark window follows IsBusy, and each CloseDoor starts a coroutine that plays random
 * child animations. The house's own Animation plays tap and idle clips unless an animation lock
 * count is held. Heart effects are spawned beside the house, removed once their animation ends,
 * and all cleared when the part moves or turns.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class RollCakeHouse : DecopartsManager
{
    /// <summary>
    /// Snapshot of the house's path and timing given to the character's routine; the points are
    /// already adjusted for the part's turn by RevisionTurn.
    /// </summary>
    public class RoutineParam
    {
        public Vector3				entryPoint;
		public Vector3				thresholdPoint;
		public Vector3				stayPoint;
        public float				thresholdPointReachTime;
        public float				stayPointReachTime;
        public float				stayAnimTime;
        public int					minStayCount;
        public int					maxStayCount;
    }

    [SerializeField]
    protected Vector3 m_EntryPoint;
    [SerializeField]
    protected Vector3 m_ThresholdPoint;
    [SerializeField]
    protected float m_ThresholdPointReachTime = 0.8f;
    [SerializeField]
    protected Vector3 m_StayPoint;
    [SerializeField]
    protected float m_StayPointReachTime = 0.8f;
    [SerializeField]
    protected float m_StayAnimTime = 0.8f;
    [SerializeField]
    protected int m_MaxEnteringCount = 2;
    /// <summary>
    /// Number of characters holding a place, counted from IsUsable until Finish; IsAllBusy compares
    /// it with m_MaxEnteringCount and IsBusy checks that it is above zero.
    /// </summary>
    protected int m_EnteringCount = 0;
    [SerializeField]
    protected int m_MinStayCount = 3;
    [SerializeField]
    protected int m_MaxStayCount = 5;
	[SerializeField]
	protected CharacterState changeState = CharacterState.Decoparts_RollCakeHouse;

	[SerializeField] protected GameObject m_CloseDoorObject;
    [SerializeField] protected GameObject m_OpenDoorObject;
    /// <summary>
    /// Counts OpenDoor calls not yet matched by CloseDoor; the door only shows closed again when
    /// this falls back to zero.
    /// </summary>
    private int m_OpenDoorRequestCount;
	/// <summary>
	/// While this is above zero, the tap and idle clips of the house's own Animation are blocked.
	/// </summary>
	private int m_LockRequestCount;

    [SerializeField] protected GameObject m_LightUpWindow;
    [SerializeField] protected GameObject m_LightDownWindow;
    [SerializeField] protected Animation[] m_AnimationList;

	[SerializeField] private Animation m_HeartAnimation;
	[SerializeField] private GameObject m_HeartEffectPrefab;

	private List<GameObject> m_HeartEffectList = new List<GameObject>();

	/// <summary>
	/// Time.time of the last exit that CanExitRoom allowed.
	/// </summary>
	private float m_LastExitTime;

    [SerializeField]
    private float m_AnimeMinTime = 4f;
    [SerializeField]
    private float m_AnimeMaxTime = 20f;

    [SerializeField]
    protected float m_ExitRoomInterval = 1f;

    public override Vector3[] GetEntryPoints()
	{
		return RevisionTurn(new Vector3[] {m_EntryPoint});
	}

	public override bool	IsBusy()
	{
		return (m_EnteringCount > 0);
	}
	public override bool	IsAllBusy()
	{
		return m_EnteringCount >= m_MaxEnteringCount;
	}

	/// <summary>
	/// The house has a single entry point, so the index is ignored and the answer is whether every
	/// place is reserved.
	/// </summary>
	public override bool	IsBusyByEntryPoint(int i)
	{
		return IsAllBusy();
	}

    public override bool IsPlayingAnimation()
    {
        return IsAllBusy();
    }

	/// <summary>
	/// Releases one place reserved by IsUsable and refreshes the windows, which go dark once the
	/// count reaches zero.
	/// </summary>
	public void Finish()
	{
		m_EnteringCount--;
		ToggleLightUp();
	}

	protected override void Awake()
	{
		base.Awake();
		m_EnteringCount = 0;
	}

	public void PlayAnim()
	{
		if(m_HeartAnimation != null)
		{
			m_HeartAnimation.gameObject.SetActive(true);
			m_HeartAnimation.Play();
		}
	}

	private void OnDestroy()
	{
	}

	protected override Param IsUsable(Character chara)
	{
        // When the house is full, no parameter is returned, so the character is not sent in.
        if (IsAllBusy())
        {
            return null;
        }
		// The character's local offset from the house is compared with the turned entry point; a
		// squared distance above ENTRY_DISTANCE_LIMIT_SQR rejects the character.
		Vector3 deltaPos = chara.transform.localPosition - this.transform.localPosition;
		Vector3 entryPoint = RevisionTurn(m_EntryPoint);

		if(0 < m_MaxEnteringCount)
		{
			if((entryPoint - deltaPos).sqrMagnitude > ENTRY_DISTANCE_LIMIT_SQR)
			{
                return null;
			}
			// 入る事を予約する。実際に入ってくるまり間に割り込みや干渉途中での
			// 入室制限が掛かって入るなっちゃった、は防止する処理
            m_EnteringCount++;
			

			RollCakeHouse.RoutineParam param = new RollCakeHouse.RoutineParam()
			{
				entryPoint = entryPoint,
				thresholdPoint = RevisionTurn(m_ThresholdPoint),
				stayPoint = RevisionTurn(m_StayPoint),
				thresholdPointReachTime = m_ThresholdPointReachTime,
				stayPointReachTime = m_StayPointReachTime,
				stayAnimTime = m_StayAnimTime,
				minStayCount = m_MinStayCount,
				maxStayCount = m_MaxStayCount,
			};

			// Every successful call has raised m_EnteringCount, and only Finish lowers it again.
			return CreateParam(this.changeState, param);
		}
        return null;
	}

	/// <summary>
	/// Nested lock: each true call is undone by one false call, and animations stay blocked while
	/// more trues than falses have arrived.
	/// </summary>
	public void RequestLockAnimation(bool isLock)
	{
		if(isLock)
		{
			m_LockRequestCount++;
		}
		else
		{
			m_LockRequestCount--;
		}
	}

	/// <summary>
	/// Each call shows the open door and adds one request, so two characters passing at once keep
	/// it open until both have called CloseDoor.
	/// </summary>
	public void OpenDoor()
	{
		m_CloseDoorObject.SetActive(false);
		m_OpenDoorObject.SetActive(true);
		m_OpenDoorRequestCount++;
	}

	/// <summary>
	/// Drops one open request and closes the door only when none remain; when enter is true the
	/// heart animation plays. Every call, entering or not, refreshes the windows and starts another
	/// RandomAnimationPlay coroutine.
	/// </summary>
	public void CloseDoor(bool enter)
	{
		m_OpenDoorRequestCount--;
		if(m_OpenDoorRequestCount == 0)
		{
			m_CloseDoorObject.SetActive(true);
			m_OpenDoorObject.SetActive(false);
		}

		if(enter)
		{
			PlayAnim();
		}

		ToggleLightUp();

        StartCoroutine(RandomAnimationPlay());
	}

	/// <summary>
	/// Forces the door shut and the windows dark whatever requests are pending, and stops the child
	/// animations; the request count restarts from zero.
	/// </summary>
	public void ResetDoor()
	{
		m_OpenDoorRequestCount = 0;
		m_CloseDoorObject.SetActive(true);
		m_OpenDoorObject.SetActive(false);

		if(m_LightDownWindow != null && m_LightUpWindow != null)
		{
			m_LightUpWindow.SetActive(false);
			m_LightDownWindow.SetActive(true);
		}
        StopAnimate();
	}
    /// <summary>
    /// Allows at most one exit per m_ExitRoomInterval seconds. With an interval of 1 and a last
    /// exit at 10.0, a call at 10.5 returns false, and a call at 11.2 returns true and moves the
    /// mark to 11.2.
    /// </summary>
    public bool CanExitRoom()
    {
        if (Time.time - m_LastExitTime > m_ExitRoomInterval)
        {
            m_LastExitTime = Time.time;
            return true;
        }
        return false;
    }
	/// <summary>
	/// Plays only when the house's own Animation is idle and unlocked; when both tap clips exist,
	/// DecopartsTap2 is the one started last.
	/// </summary>
	public void PlayTapAnimation()
	{
        if (!IsAnimating() && !IsLockingAnimation())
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
            int randomValue = Random.Range(0, GetComponent<Animation>().GetClipCount() - 1);

			GetComponent<Animation>().Play("DecoHouse" + randomValue);
		}
	}

	/// <summary>
	/// The window is lit while any place is reserved and dark otherwise; nothing changes unless
	/// both window objects are assigned.
	/// </summary>
	public virtual void ToggleLightUp()
	{
		if(m_LightDownWindow != null && m_LightUpWindow != null)
		{
			this.m_LightUpWindow.SetActive(IsBusy());
			m_LightDownWindow.SetActive(!IsBusy());
		}
	}

    /// <summary>
    /// Plays randomly chosen child animations for a random span between m_AnimeMinTime and
    /// m_AnimeMaxTime seconds. If the chosen animation is already playing the loop waits one frame;
    /// otherwise it waits out that clip's length.
    /// </summary>
    public virtual IEnumerator RandomAnimationPlay()
    {
        if (m_AnimationList.Length == 0)
        {
            yield return null;
            yield break;
        }

        float time = Random.Range(m_AnimeMinTime, m_AnimeMaxTime);
        float t = 0.0f;

        while (t < time)
        {
            // t grows only by the frame delta on each pass, not by the clip waits, so the
            // coroutine usually runs longer than the drawn time.
            t += Time.deltaTime;
            var count = Random.Range(0, m_AnimationList.Length);
            if (m_AnimationList[count].isPlaying == false)
            {
                m_AnimationList[count].Play();
                yield return new WaitForSeconds(m_AnimationList[count].clip.length);
            }
            else
            {
                yield return null;
            }
        }
        yield return null;
    }

    void StopAnimate()
    {
        if (m_AnimationList == null) return;
        if (m_AnimationList.Length == 0) return;
        for(int i = 0;i < m_AnimationList.Length; i++)
        {
            m_AnimationList[i].Stop();
        }
    }

    public bool IsAnimating()
	{
		return GetComponent<Animation>().isPlaying;
	}

	private bool IsLockingAnimation()
	{
		return m_LockRequestCount > 0;
	}

	public bool CreateHeartEffect(Vector3 pos)
	{
		if(m_HeartEffectPrefab == null) return false;
		// The effect is parented to the house's parent, so pos is in the same local space as the
		// house's own position.
		GameObject tmpobj = Instantiate(m_HeartEffectPrefab);
		if(tmpobj == null) return false;
		tmpobj.transform.parent = this.transform.parent;
		tmpobj.transform.localPosition = pos;
		m_HeartEffectList.Add(tmpobj);
		return true;
	}

	private void	Clear()
	{
		for(int i = 0; i < m_HeartEffectList.Count; ++i)
		{
			if(m_HeartEffectList[i] != null)
			{
				Destroy(m_HeartEffectList[i]);
			}
		}
		m_HeartEffectList.Clear();
	}

	/// <summary>
	/// Moving or turning the part destroys every heart effect and empties the list.
	/// </summary>
	protected override void OnChangePosition()
	{
		Clear();
	}
		
	protected override void OnChangeTurn()
	{
		Clear();
	}

	/// <summary>
	/// Destroys effects whose Animation has stopped. The index steps back after RemoveAt so the
	/// element that slid into slot i is checked too. Null entries and effects without an Animation
	/// stay in the list until Clear.
	/// </summary>
	private void	UpdateEffect()
	{
		for(int i = 0; i < m_HeartEffectList.Count; ++i)
		{
			if(m_HeartEffectList[i] != null)
			{
				Animation anim = m_HeartEffectList[i].GetComponent<Animation>();
				if(anim != null && !anim.isPlaying)
				{
					Destroy(m_HeartEffectList[i]);
					m_HeartEffectList.RemoveAt(i);
					--i;
				}
			}
		}
	}

	protected override void Update()
	{
		base.Update();
		UpdateEffect();
	}
}
