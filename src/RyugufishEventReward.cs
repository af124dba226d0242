/*
 * Runs a decoration part with a single entry point that takes one character at a time, and
 * animates fish, anemones and bubbles according to the reward state read from RyugufishEventUtil.
 * Update compares that state with the one seen on the previous frame. Entering LEVEL5 resets and
 * then starts every effect, and entering LEVEL4 resets them. The reset methods act only when the
 * state is not LEVEL5. IsUsable sets m_IsUsing when it accepts a character, and Finish or
 * Initialize clears it; while it is set, entry points are hidden and every busy query is true.
 */
using UnityEngine;
using System.Collections.Generic;

public class RyugufishEventReward : DecopartsManager
{
    /// <summary>
    /// Kept in local coordinates; GetEntryPoint converts it with TransformPoint, while
    /// GetEntryPoints and IsUsable adjust it with RevisionTurn.
    /// </summary>
    [SerializeField] public Vector3 m_EntryPoint;

    bool m_IsUsing;
    /// <summary>
    /// Last state seen by Update, used to detect the frame on which the state changes.
    /// </summary>
    RyugufishEventUtil.STATE m_PrevState;

    [SerializeField] public List<LargeFish> m_LargeFishList;
    [SerializeField] public List<GameObject> m_SmallFishList;
    [SerializeField] public List<exSpriteAnimation> m_AnemonList;
    [SerializeField] public List<ParticleSystem> m_BubbleList;

    /// <summary>
    /// Weights for GetNextAction: each entry contributes actionPercent slots holding its
    /// actionType.
    /// </summary>
    [SerializeField] List<RoutineParam> m_ParamList;
    [SerializeField] public List<ActionParam> m_ActionParamList;
    /// <summary>
    /// Built once on the first GetNextAction call with keys 0 to N-1; later changes to m_ParamList
    /// are not picked up.
    /// </summary>
    Dictionary<int, ACTION_TYPE> m_CachedActionPer;

	/// <summary>
	/// SIT, SING and DANCE double as indices into m_ActionParamList in GetActionParam, so that list
	/// must follow this order; NONE and WAIT are negative and would be out of range there.
	/// </summary>
	public enum ACTION_TYPE
	{
		NONE	= -2,
		WAIT	= -1,

		SIT		= 0,
		SING	= 1,
		DANCE	= 2,
		MAX		= 3,
	}

    [System.Serializable]
    public class LargeFish
    {
        public Animation animation;
        public exSpriteAnimation spriteAnimation;
    }
    [System.Serializable]
    public class SmallFish
    {
    }

    [System.Serializable]
    public class RoutineParam
    {
        public int actionPercent;
        public ACTION_TYPE actionType;
    }


    [System.Serializable]
    public class ActionParam : System.ICloneable
    {
        public ACTION_TYPE actionType;
        public List<Vector3> actionPointList;
        public float minActionTime;
        public float maxActionTime;

        static Vector3 PosClone(Vector3 pos)
        {
            return new Vector3(pos.x, pos.y, pos.z);
        }

        /// <summary>
        /// MemberwiseClone shares the list reference, so a new list is built to let the caller
        /// change the points without altering the serialized ones.
        /// </summary>
        public object Clone()
        {
            var obj = (ActionParam)base.MemberwiseClone();
            obj.actionPointList = new List<Vector3>();
            foreach(var pos in actionPointList)
            {
                obj.actionPointList.Add(PosClone(pos));
            }

            return obj;
        }
    }

    /// <summary>
    /// Queried anew on every access, so checks within one frame can see different values if the
    /// state changes.
    /// </summary>
    RyugufishEventUtil.STATE m_NowState { get { return RyugufishEventUtil.GetRewardState(); } }
    RyugufishEventUtil.STATE LEVEL4 { get { return RyugufishEventUtil.STATE.LEVEL4; } }
    RyugufishEventUtil.STATE LEVEL5 { get { return RyugufishEventUtil.STATE.LEVEL5; } }

    //------------------------------------------------------------------------------
    // 外部用関数
    //------------------------------------------------------------------------------
    public override Vector3[] GetEntryPoints()
    {
        // Returns null while in use or outside LEVEL5; otherwise the single entry point, adjusted
        // for the turn.
        if(m_IsUsing)
        {
            return null;
        }

        if(m_NowState != LEVEL5)
        {
            return null;
        }

        return RevisionTurn(new Vector3[] { m_EntryPoint });
    }

    public Vector3 GetEntryPoint()
    {
        return TransformPoint(m_EntryPoint);
    }

    public ObjectManager GetObjectManager()
    {
        return objManager;
    }

    /// <summary>
    /// There is only one entry point, so every busy variant below reduces to m_IsUsing and ignores
    /// its arguments.
    /// </summary>
    public override bool IsBusy()
    {
        return m_IsUsing;
    }

    public override bool IsAllBusy()
    {
        return IsBusy();
    }

    public override bool IsBusyByEntryPoint(int entryPointIndex)
    {
        return IsBusy();
    }

    public override bool IsPlayingAnimation()
    {
        return IsAllBusy();
    }

    /// <summary>
    /// Releases the part so IsUsable and GetEntryPoints accept a character again.
    /// </summary>
    public void Finish()
    {
        m_IsUsing = false;
    }

    //------------------------------------------------------------------------------
    // overrideイベント
    //------------------------------------------------------------------------------
    protected override void Awake()
    {
        base.Awake();
        Initialize();
    }

    protected override void Update()
    {
        base.Update();

        // While the object manager is not fixed, this re-initializes every frame, which also drops
        // any current use.
        if(this.objManager != null && this.objManager.IsFixed() == false)
        {
            Initialize();
        }

        // Fires only on the frame the state becomes LEVEL5; ObjectReset does nothing then, so only
        // the play calls take effect.
        if(m_PrevState != LEVEL5 && m_NowState == LEVEL5)
        {
            ObjectReset();
            SmallFishPlay();
            LargeFishPlay();
            BubblePlay();
            AnemonPlay();
        }

        // On entering LEVEL4 the reset methods hide and stop every effect, since the state is no
        // longer LEVEL5.
        if(m_PrevState != LEVEL4 && m_NowState == LEVEL4)
        {
            ObjectReset();
        }

        m_PrevState = m_NowState;
    }

    protected override void OnChangePosition()
    {
        Initialize();
    }

    protected override void OnChangeTurn()
    {
        Initialize();
    }

    /// <summary>
    /// Replays the large fish so the animation clip matches the new turn.
    /// </summary>
    public override void OnObjectTurn()
    {
        if(m_NowState == LEVEL5)
        {
            LargeFishPlay();
        }
    }

    //------------------------------------------------------------------------------
    // 内部用関数
    //------------------------------------------------------------------------------
    void Initialize()
    {
        m_IsUsing = false;

        ObjectReset();
    }

    protected override DecopartsManager.Param IsUsable(Character chara)
    {
        if(IsAllBusy())
        {
            return null;
        }

        if(m_NowState != LEVEL5)
        {
            return null;
        }

        // Compares squared lengths: entry point (1,0,0) with a character offset of (1,0.5,0) gives
        // 0.25, which passes if within ENTRY_DISTANCE_LIMIT_SQR.
        if(((RevisionTurn(m_EntryPoint) - (chara.transform.localPosition - this.transform.localPosition)).sqrMagnitude) > ENTRY_DISTANCE_LIMIT_SQR)
        {
            return null;
        }

        // Marked in use before returning, so a second character is refused until Finish or
        // Initialize runs.
        m_IsUsing = true;

        var result = new DecopartsManager.Param(this, this, CharacterState.EventBreedRyugufish_Free);
        return CreateParam(CharacterState.EventBreedRyugufish_Free, result);
    }

    public override bool IsAnimationEnable()
    {
        return !IsBusy();
    }

    //-------------------------------------------------------------------------
    // ユーザータッチ用
    //-------------------------------------------------------------------------
    public void PlayTapAnimation()
    {
        if(m_IsUsing)
        {
            return;
        }

        if(m_NowState != LEVEL5)
        {
            return;
        }

        GetComponent<Animation>().Play("DecopartsTap");
    }


    /// <summary>
    /// Weighted draw that avoids repeating the previous action. With SIT weighted 2 and SING 1,
    /// keys 0 and 1 hold SIT and key 2 holds SING; after SIT, draws repeat until key 2 returns
    /// SING. If no entry differs, including an empty table, prevActionType comes back unchanged.
    /// </summary>
    public ACTION_TYPE GetNextAction(ACTION_TYPE prevActionType)
    {
        if(m_CachedActionPer == null)
        {
            m_CachedActionPer = new Dictionary<int, ACTION_TYPE>();
            int totalIndex = 0;
            m_ParamList.ForEach(o =>
            {
                for(int i = 0; i < o.actionPercent; i++)
                {
                    m_CachedActionPer.Add(totalIndex, o.actionType);
                    totalIndex++;
                }
            });
        }

        var result = 0;
        bool hasOther = false;
        foreach (var type in m_CachedActionPer.Values)
        {
            if (type != prevActionType) { hasOther = true; break; }
        }
        // Redraws until the action differs from the previous one; if no entry holds another type,
        // prevActionType is returned.
        if (!hasOther)
        {
            return prevActionType;
        }
        do
        {
            result = UnityEngine.Random.Range(0, m_CachedActionPer.Count);
        }
        while (m_CachedActionPer[result] == prevActionType);

        return m_CachedActionPer[result];
    }

    public void ObjectReset()
    {
        SmallFishReset();
        LargeFishReset();
        BubbleReset();
        AnemonReset();
    }

    public ActionParam GetActionParam(ACTION_TYPE type)
    {
        // Returns a copy, so callers may change the points without touching the serialized list.
        return (ActionParam)m_ActionParamList[(int)type].Clone();
    }

    public void SmallFishReset()
    {
        // All four reset methods do nothing while in LEVEL5, leaving running effects untouched.
        if(m_NowState == LEVEL5)
        {
        }
        else
        {
            for (int i = 0; i < m_SmallFishList.Count; i++)
            {
                 m_SmallFishList[i].SetActive(false);
            }
        }
    }
    public void SmallFishPlay()
    {
        for (int i = 0; i < m_SmallFishList.Count; i++)
        {
             m_SmallFishList[i].SetActive(true);
        }
    }

    public void LargeFishReset()
    {
        if (m_NowState == LEVEL5)
        {
        }
        else
        {
            for (int i = 0; i < m_LargeFishList.Count; i++)
            {
                m_LargeFishList[i].animation.Stop();
                m_LargeFishList[i].spriteAnimation.Stop();
                m_LargeFishList[i].spriteAnimation.gameObject.SetActive(false);
            }
        }
    }
    public void LargeFishPlay()
    {
        var originalPostfix = "_Main";
        // The sprite animation always plays name plus "_Main", while the Animation clip gains
        // "___turn" once turned; an object named FishA that has turned plays "FishA_Main" and
        // "FishA_Main___turn".
        var turnPostfix = objManager.HasTurned == false ? "_Main" : "_Main___turn";
        for (int i = 0; i < m_LargeFishList.Count; i++)
        {
            m_LargeFishList[i].spriteAnimation.gameObject.SetActive(true);
            m_LargeFishList[i].spriteAnimation.Play(m_LargeFishList[i].spriteAnimation.gameObject.name + originalPostfix);
            m_LargeFishList[i].animation.Play(m_LargeFishList[i].spriteAnimation.gameObject.name + turnPostfix);
        }
    }

    public void AnemonReset()
    {
        if (m_NowState == LEVEL5)
        {
        }
        else
        {
            for (int i = 0; i < m_AnemonList.Count; i++)
            {
                // Resetting plays a "_Reset" clip instead of stopping, so anemones return to a
                // defined pose.
                m_AnemonList[i].Play(m_AnemonList[i].name + "_Reset");
            }
        }
    }
    public void AnemonPlay()
    {
        for (int i = 0; i < m_AnemonList.Count; i++)
        {
            m_AnemonList[i].Play(m_AnemonList[i].name + "_Main");
        }
    }

    public void BubbleReset()
    {
        if(m_NowState == LEVEL5)
        {
        }
        else
        {
            for (int i = 0; i < m_BubbleList.Count;i++ )
            {
                m_BubbleList[i].Stop();
            }
        }
    }
    public void BubblePlay()
    {
        for (int i = 0; i < m_BubbleList.Count; i++)
        {
            m_BubbleList[i].Play();
        }
    }
}
