/*
 * Runs a house decoration where characters follow scripted routes, with each entry point owning a
 * template RoutineParam. The int field used is a bitmask of taken entry points. IsUsable sets a
 * bit, clones the template and converts its route points with TransformPoint; Finish clears the
 * bit. simultaneousUse decides whether one visitor blocks the whole house or each entry
 * independently. GimikEventCall flickers the lights or opens the door. Spiders start on staggered
 * random delays, and tapping toggles the post between open and closed.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class Halloween15House2 : DecopartsManager
{
    [System.Serializable]
    public enum ActionType
    {
        JUMP,
        WALK,
        RUN,
        SLEEP,
        ACTION,
        WAIT
    }

    [System.Serializable]
    public enum GimikType
    {
        NONE,
        LIGHT,
        DOOR
    }

    /// <summary>
    /// One waypoint of a route. MemberwiseClone gives an independent copy because every field is a
    /// value type.
    /// </summary>
    [System.Serializable]
    public class Route : System.ICloneable
    {
        public Vector3 p;
        public ActionType actionType;
        public float runningSpeed = 1.0f;
        public float actionTime = 0.2f;
        public float waitTime = 2.0f;
        public float charaRotate;
        public bool reversePoint;
        public bool end;
        // ギミック用
        public GimikType gimikType;

        public object Clone()
        {    
            return this.MemberwiseClone();
        }
    }

    /// <summary>
    /// Clone copies both route arrays element by element, so IsUsable can rewrite points without
    /// altering the serialized template in m_param.
    /// </summary>
    [System.Serializable]
    public class RoutineParam : System.ICloneable
    {
        public Route[] routes;
        public Route[] exit;
        // 使用済み箇所(どこから出入りしたか)
        public int useFlag;
        // 入る場所
        public Vector3 entryPoint;
        // 使っているかどうか(確認書き込み用)
        public bool used;

        public int index;

        public RoutineParam() { }

        private static Route[] RoutesClone(Route[] routes)
        {
            Route[] temp = new Route[routes.Length];
            for (int i = 0; i < temp.Length; i++)
            {
                temp[i] = (Route)routes[i].Clone();
            }

            return temp;
        }

        public object Clone()
        {
            RoutineParam temp = (RoutineParam)this.MemberwiseClone();
            temp.routes = RoutesClone(this.routes);
            temp.exit = RoutesClone(this.exit);

            return temp;
        }
    }

    public Vector3[] entryPoints;

    public Vector3 baseOffset = new Vector3(0, 0, 0.012f);
    public Vector3 reverseBaseOffset;
    public Vector3 sitdownOffset;
    public Vector3 jumpOffset;

    public float jumpSpeed = 7.2f;
    public float endParsent = 30.0f;
    public float waitTimeOnTop = 0.5f;
    public float sitdownTime;

    public float reverseParsent = 100.0f;
    public float roomPersent = 50.0f;

    public float minPlayTime = 10.0f;
    public float maxPlayTime = 20.0f;

    public RoutineParam[] m_param;

    [SerializeField]
    private Stack<int> m_playIndex = new Stack<int>();
    
    [SerializeField]
    private bool simultaneousUse;

    [SerializeField]
    private TapSound m_soundAction;
    [SerializeField]
    private Animation[] m_SpiderAnim;
    [SerializeField]
    private exSprite[] m_LightList;
    [SerializeField]
    private GameObject openDoor;
    [SerializeField]
    private GameObject closeDoor;
    [SerializeField]
    private GameObject openPost;
    [SerializeField]
    private GameObject closePost;

    [SerializeField]
    CharacterState m_CurrentState = CharacterState.Decoparts_Halloween15House2;

    /// <summary>
    /// Bit i is set while entry point i is taken. For example, with entries 0 and 2 taken, used is
    /// 0b101 = 5.
    /// </summary>
    private int used;
    private bool tapped;

    /// <summary>
    /// While true, _LightRandCounter keeps cycling. StopAllGimik and the Lighting setter can clear
    /// it to end the flicker at its next loop check.
    /// </summary>
    bool lighting = true;
    public bool Lighting
    {
        set
        {
            this.lighting = value;
        }
    }

	public override Vector3[] GetEntryPoints()
    {
		return RevisionTurn( entryPoints );
    }

	public override bool IsBusy()
    {
        return (used != 0);
    }
	public override bool IsAllBusy()
	{
		// Without simultaneousUse, any bit makes the house full. With it, every entry bit must be
		// set; for example, three entries need used == 7.
		return (!simultaneousUse && used != 0) || (simultaneousUse && used == ( ( 1 << entryPoints.Length ) - 1 ));
	}
	public override bool IsPlayingAnimation()
    {
        return ( simultaneousUse ? IsAllBusy() : IsBusy() );
    }

	public override bool IsBusyByEntryPoint( int entryPointIndex )
	{
		// Because << binds tighter than &, this tests (1 << index) & used.
		if ( simultaneousUse ){ return ( 1 << entryPointIndex & used ) != 0; }
		else { return used != 0; }
	}

    void Awake( )
    {
        base.Awake();

        used = 0;
        StartCoroutine(this._RandomSpider());
        this.LightFadeOut();            
    }

    /// <summary>
    /// Starts the spider animations one after another. Each waits a random 1 s up to its clip
    /// length before playing, so the delays add up.
    /// </summary>
    private IEnumerator _RandomSpider()
    {
        for(int i = 0; i < this.m_SpiderAnim.Length; ++i)
        {
            yield return new WaitForSeconds(Random.Range(1.0f, m_SpiderAnim[i].clip.length));
            m_SpiderAnim[i].Play();
            m_SpiderAnim[i].playAutomatically = true; 
        }
        yield return null;
    }

    public void LightFadeOut()
    {
        for(int i = 0; i < m_LightList.Length; ++i)
        {
            m_LightList[i].color = new Color(1.0f, 1.0f, 1.0f, 0.0f);
            if (m_LightList[i].enabled)
            {
                m_LightList[i].enabled = false;
            }
        }
    }

    /// <summary>
    /// Each light is lit only when an independent random index matches its own, so a pass lights
    /// one light on average, though it may light none or several. Lights are visited 0.01 s apart.
    /// </summary>
    public IEnumerator LightFadeIn()
    {
        for(int i = 0; i < m_LightList.Length; ++i)
        {
            int _rand = Random.Range(0, m_LightList.Length);
            if(_rand == i)
            {
                m_LightList[i].enabled = true;
                m_LightList[i].color = new Color(1.0f, 1.0f, 1.0f, 1.0f);
            }else
            {
                m_LightList[i].enabled = false;
                m_LightList[i].color = new Color(1.0f, 1.0f, 1.0f, 0.0f);
            }
            yield return new WaitForSeconds(0.01f);
        }
        yield return null;
    }

    /// <summary>
    /// A LIGHT event starts the flicker, or turns every light off when reverse is true. A DOOR
    /// event holds the door open for twice startTimer. NONE does nothing.
    /// </summary>
    public void GimikEventCall(GimikType type, float startTimer, bool reverse)
    {
        switch(type)
        {
            case GimikType.LIGHT:
                if(!reverse)
                {
                    this.lighting = true;
                    StartCoroutine(this._LightRandCounter());
                }else
                {
                    LightFadeOut();
                }
                break;
            case GimikType.DOOR:
                StartCoroutine(this._DoorEvent(startTimer));
                break;
            default:
                break;
        }
    }
    
    private IEnumerator _LightRandCounter()
    {
        // t adds up the random on and off waits, so flickering lasts about 20 seconds unless
        // lighting is cleared.
        float time = 20;
        float waitTime = 0.5f;
        float t = 0.0f;
        // t adds the waits of each cycle, so the loop ends after about 20 seconds unless
        // lighting is cleared first.
        while (t < time && this.lighting)
        {
            StartCoroutine(this.LightFadeIn());
            float onWait = Random.Range(waitTime/5, waitTime*2);
            t += onWait;
            yield return new WaitForSeconds(onWait);
            LightFadeOut();
            float offWait = Random.Range(waitTime/5, waitTime);
            t += offWait;
            yield return new WaitForSeconds(offWait);
        }
        LightFadeOut();
        yield return null;
    }

    /// <summary>
    /// For example, dt 0.5 keeps the door open for 1 s before closing it again.
    /// </summary>
    private IEnumerator _DoorEvent(float dt)
    {
        closeDoor.SetActive(false);
        openDoor.SetActive(true);
        yield return new WaitForSeconds(dt * 2);
        openDoor.SetActive(false);
        closeDoor.SetActive(true);
        yield return null;
    }

    /// <summary>
    /// Clears lighting so a running flicker stops at its next check, frees every entry, turns the
    /// lights off, and clears the used flag on every template.
    /// </summary>
    public void StopAllGimik()
    {
        this.lighting = false;
        used = 0;
        Coroutine co = StartCoroutine(this._LightRandCounter());
        StopCoroutine(co);

        LightFadeOut();
        for (int i = 0; i < m_param.Length; ++i)
        {
            m_param[i].used = false;
        }
    }

    public override void TapAction()
    {
        // Each tap flips the post between the open and closed objects.
        tapped = !tapped;
        this._PostEvent(tapped);
    }

    private void _PostEvent(bool visible)
    {
        this.openPost.SetActive(visible);
        this.closePost.SetActive(!visible);
    }

    /// <summary>
    /// The argument is a flag mask, as stored in useFlag, not an index. For example, used 5 with
    /// Finish(4) leaves 1.
    /// </summary>
    public void Finish(int pIndex)
    {
        used = used & ~pIndex;
    }

    public void PlayRandomSE()
    {
        if (m_soundAction != null)
        {
            m_soundAction.PlayForceRandomSE();
        }
    }

	/// <summary>
	/// Rewrites the points in place, so it must only run on a clone and never on the m_param
	/// templates.
	/// </summary>
	void _NormalizeRoutes( Route[] routes )
	{
        for (int i = 0; i < routes.Length; i++)
        {
            routes[i].p = this.TransformPoint(routes[i].p);
        }
	}

	/// <summary>
	/// Pairs m_param[i] with entryPoints[i] by index and claims the first free entry within
	/// ENTRY_DISTANCE_LIMIT_SQR of the character. Returns null when the house is blocked or no
	/// entry qualifies.
	/// </summary>
	protected override Param IsUsable(Character chara)
	{
        if (!simultaneousUse && used != 0)
        {
            return null;
        }

		var charaPosVec = chara.transform.localPosition - transform.localPosition;

        for (int i=0; i<m_param.Length; i++)
		{
			var routinePos = RevisionTurn (entryPoints[i]);
			var routinePosFlag	= 1 << i;

			if ( ( routinePosFlag & used ) != 0 ){ continue; }
			if ( ( routinePos - charaPosVec ).sqrMagnitude > ENTRY_DISTANCE_LIMIT_SQR ){ continue; }

			// The bit is set before the parameter is returned; Finish with the same useFlag must
			// clear it later.
			used |= routinePosFlag;

			var pram		= (RoutineParam)m_param[i].Clone();
			this._NormalizeRoutes( pram.routes );
			this._NormalizeRoutes( pram.exit );

            pram.entryPoint = this.TransformPoint(this.entryPoints[i]);
			pram.useFlag = routinePosFlag;
			pram.used = true;
            return this.CreateParam(this.m_CurrentState, pram);

		}

        return null;
	}
}
