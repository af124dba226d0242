/*
 * Runs an event house whose rascal character is shown or hidden every frame, based on
 * RascalEventUtil's house state and FriendIslandController.In(). While the state is LEVEL5, it
 * lets one character at a time start the free event from within one unit of the wait position.
 * GetNextAction picks routine data from paramList by weight; other code sets the door, the smoke
 * and the flags. Moving or turning the house, or hiding the rascal, calls Clear: this drops the
 * routine, closes the door and stops the smoke.
 */
using UnityEngine;
using System.Collections.Generic;

public class RascalEventHouse : DecopartsManager
{
    [SerializeField] private List<RoutineParam> paramList;
    [SerializeField] private GameObject openDoorObj;
    [SerializeField] private GameObject closeDoorObj;
    [SerializeField] private ParticleEmitter smokeParticle;
    [SerializeField] private Character rascalChara;
    [SerializeField] private Vector3 drarivanWaitPosition;
    private RoutineParam m_RoutineParam;
    /// <summary>
    /// IsUsable sets this; Finish and Clear reset it. While it is set, GetEntryPoints and IsUsable
    /// return null.
    /// </summary>
    private bool m_Used;
    private bool m_HouseFlag;
    private bool m_StumpFlag;
    private bool m_GladFlag;

    [System.Serializable]
    public class RoutineParam
    {
        /// <summary>
        /// Weight for GetNextAction; larger values are picked more often.
        /// </summary>
        public int per;
        public ACTION_TYPE actionType;
        public List<Vector3> actionRoute;
        public Vector3 actionPoint;
    }

    public enum ACTION_TYPE
    {
        WAIT,
        WALK,
        SIT,
        HOUSE,
        STUMP_STAND,
        NUM,
    }

    public bool HouseFlag { get { return m_HouseFlag; } set { m_HouseFlag = value; } }
    public bool StumpFlag { get { return m_StumpFlag; } set { m_StumpFlag = value; } }
    public bool GladFlag { get { return m_GladFlag; } set { m_GladFlag = value; } }

    /// <summary>
    /// 終わったよ
    /// </summary>
    public void Finish()
    {
        m_Used = false;
    }

    protected override void Awake()
    {
        base.Awake();
        Clear();
        UpdasteRascal();
    }

	public override Vector3[] GetEntryPoints()
    {
        RascalEventUtil.STATE state = RascalEventUtil.GetRascalHouseState();
        if (state != RascalEventUtil.STATE.LEVEL5)
        {
            return null;
        }

        if (m_Used)
        {
            return null;
        }

        var positions = new[]{ drarivanWaitPosition };

        return RevisionTurn(positions);
    }

    private void UpdasteRascal()
    {
        RascalEventUtil.STATE state = RascalEventUtil.GetRascalHouseState();
        // Hides the rascal at LEVEL4 or whenever In() is true, and shows it otherwise. The
        // activeInHierarchy checks make each switch, and its Clear, happen only once per change.
        if (state == RascalEventUtil.STATE.LEVEL4 ||
            FriendIslandController.In() == true)
        {
            if (rascalChara != null && rascalChara.gameObject.activeInHierarchy)
            {
                rascalChara.gameObject.SetActive(false);
                Clear();
            }
        }
        else
        {
            if (rascalChara != null && !rascalChara.gameObject.activeInHierarchy)
            {
                rascalChara.gameObject.SetActive(true);
            }
        }
    }

    protected override void OnChangePosition()
    {
        Clear();
    }

    protected override void OnChangeTurn()
    {
        Clear();
    }

    private void Clear()
    {
        m_Used = false;
        HouseFlag = false;
        StumpFlag = false;
        GladFlag = false;
        SetRoutineParam(null);
        Door(false);
        SmokeActive(false);
    }

	protected override Param IsUsable(Character chara)
    {
        RascalEventUtil.STATE state = RascalEventUtil.GetRascalHouseState();
        if (state != RascalEventUtil.STATE.LEVEL5)
        {
            return null;
        }

        if (m_Used)
        {
            return null;
        }

        var pos = chara.transform.localPosition - transform.localPosition;
        var entryPoint = RevisionTurn(drarivanWaitPosition);
        // A squared distance over 1.0 means the character is farther than one unit from the wait
        // position.
        if ((1.0f < (entryPoint - pos).sqrMagnitude))
        {
            return null;
        }

        // Marking the house as used keeps other characters out until Finish or Clear runs.
        m_Used = true;
        var param = new Param(this, this, CharacterState.EventBreedRascal_Free);

        return CreateParam(CharacterState.EventBreedRascal_Free, param);
    }

	protected override void Update()
	{
        base.Update();

        UpdasteRascal();
    }

	public Character GetRascalChara()
    {
        return rascalChara;
    }

	public Vector3 GetWaitPosition()
    {
        return TransformPoint(drarivanWaitPosition);
    }

	public List<RoutineParam> GetParam()
    {
        return paramList;
    }

    public void SetRoutineParam(RoutineParam param)
    {
        m_RoutineParam = param;
    }

	public RoutineParam GetRoutineParam()
    {
        return m_RoutineParam;
    }

    public void SmokeActive(bool act)
    {
        if (smokeParticle != null)
        {
            smokeParticle.emit = act;
        }
    }
    public void Door(bool open)
    {
        if (open)
        {
            if (openDoorObj != null)
            {
                openDoorObj.SetActive(true);
            }

            if (closeDoorObj != null)
            {
                closeDoorObj.SetActive(false);
            }
        }
        else
        {
            if (openDoorObj != null)
            {
                openDoorObj.SetActive(false);
            }

            if (closeDoorObj != null)
            {
                closeDoorObj.SetActive(true);
            }
        }
    }

	public RoutineParam GetParam(ACTION_TYPE type)
    {
        // Returns the first entry of the given type, or null when none matches.
        for (int i = 0; i < paramList.Count; i++)
        {
            if (paramList[i].actionType == type)
            {
                return paramList[i];
            }
        }
        return null;
    }

    /// <summary>
    /// Picks a weighted random entry, leaving out entries of prevType unless it is NUM. For weights
    /// 10, 20 and 30 with NUM, the total is 60; a rate of 15 passes the first entry (running total
    /// 10) and returns the second (running total 30). Falls back to the first list entry when no
    /// eligible entry is reached.
    /// </summary>
    public RoutineParam GetNextAction(ACTION_TYPE prevType = ACTION_TYPE.NUM)
    {
        int total = 0;
        for (int i = 0; i < paramList.Count; i++)
        {
            if (prevType == ACTION_TYPE.NUM ||
                prevType != paramList[i].actionType)
            {
                total += paramList[i].per;
            }
        }

        int rate = Random.Range(0, total);

        total = 0;
        for (int i = 0; i < paramList.Count; i++)
        {
            if (prevType == ACTION_TYPE.NUM ||
                prevType != paramList[i].actionType)
            {
                total += paramList[i].per;

                if (total >= rate)
                {
                    return paramList[i];
                }
            }
        }
        return paramList[0];
    }

    public void NormalizePositions(Vector3 pos)
    {
        // nop
        pos = TransformPoint(pos);
    }

    /// <summary>
    /// Converts each point in place with TransformPoint, so the caller's list holds the converted
    /// positions afterwards.
    /// </summary>
    public void NormalizePositions(List<Vector3> poses)
    {
        for (int i = 0; i < poses.Count; i++)
        {
            poses[i] = TransformPoint(poses[i]);
        }
    }

    public void PlayHouseAnim()
    {
    }
}
