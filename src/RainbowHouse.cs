/*
 * Runs a two-slot play attraction. A coroutine bobs m_Main up and down every frame. IsUsable gives
 * a nearby character one of two free actions, chosen at random, and marks it in a bit mask; Finish
 * clears that mark. Callers drive the motion through PrepareDeco, StartDeco and ReleaseDeco, and
 * poll IsStateEnd to learn when the lowering in PREPARE has reached the bottom.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

public class RainbowHouse : DecopartsManager
{
    [SerializeField]
    private Transform m_Main;

    [SerializeField]
    private GameObject m_Shadow;

    [SerializeField]
    private Vector3 m_EntryPoint;

    [SerializeField] 
    private Vector3 m_JumpPoint;

    [SerializeField] 
    private Vector3 m_ClingPoint;

    [SerializeField] 
    private Vector3 m_ClingBackPoint;
    
    /// <summary>
    /// OnUpdate reads this every frame; END has no case there, so m_Main stays still once it has
    /// been lowered.
    /// </summary>
    private State m_state;

    /// <summary>
    /// Bit mask of occupied actions: CUSTOMER_00 sets bit value 1 and CUSTOMER_01 sets bit value 2,
    /// so 3 means both are taken.
    /// </summary>
    private int m_useBit;

    private UpDownState m_updownstate;

    private enum State
    {
        DEFAULT,
        SWING,
        PREPARE,
        END,
    }

    private enum UpDownState
    {
        UP,
        DOWN,
    }

    /// <summary>
    /// The values work out to CUSTOMER_00 = 0, CUSTOMER_01 = 1, BIT_CUSTOMER_00 = 1,
    /// BIT_CUSTOMER_01 = 2, BIT_ALL = 3 and MAX = 4; GetFreeAction returns MAX when no action is
    /// free.
    /// </summary>
    public enum ActionType
    {
        CUSTOMER_00      = 0,
        CUSTOMER_01      = 1,
        BIT_CUSTOMER_00  = 1 << CUSTOMER_00,
        BIT_CUSTOMER_01  = 1 << CUSTOMER_01,
        BIT_ALL          = BIT_CUSTOMER_00 | BIT_CUSTOMER_01,
        MAX              = BIT_ALL + 1
    }

    protected override void Awake()
    {
        base.Awake();

        m_useBit = 0;
        InitState();
    }

    void OnEnable()
	{
        InitState();
    }

    /// <summary>
    /// Stopping by name before starting keeps Awake followed by OnEnable from leaving two OnUpdate
    /// loops running, because Unity can stop a coroutine started by string using the same string.
    /// </summary>
    private void InitState()
    {
        ResetAll();

        StopCoroutine("OnUpdate");
        StartCoroutine("OnUpdate");
    }

    private void toggleUpDownState()
	{
        switch(m_updownstate)
        {
            case UpDownState.UP:
                m_updownstate = UpDownState.DOWN;
                break;
            case UpDownState.DOWN:
                m_updownstate = UpDownState.UP;
                break;
        }
    }

    public override bool IsBusy()
    {
        return m_useBit != 0;
    }

    public override bool IsAllBusy()
    {
        return ((m_useBit & ((int)ActionType.BIT_CUSTOMER_00 | (int)ActionType.BIT_CUSTOMER_01)) == ((int)ActionType.BIT_CUSTOMER_00 | (int)ActionType.BIT_CUSTOMER_01));
    }

    public override bool IsBusyByEntryPoint(int entryPointIndex)
    {
        // Index 0 checks bit value 1 (CUSTOMER_00) and index 1 checks bit value 2 (CUSTOMER_01).
        var sitMask = 1 << entryPointIndex;
        return ((m_useBit & sitMask) == sitMask);
    }

    /// <summary>
    /// お菓子の準備するよ
    /// </summary>
    public void PrepareDeco()
	{
        m_state = State.PREPARE;
    }

    /// <summary>
    /// お菓子の開始演出するよ
    /// </summary>
    public void StartDeco()
    {
        m_state = State.SWING;
    }

    /// <summary>
    /// すべてのステートへ初期化
    /// </summary>
    public void ReleaseDeco()
    {
        m_state = State.DEFAULT;
    }

    /// <summary>
    /// お菓子の終了演出したか
    /// </summary>
    public bool IsStateEnd()
    {
        return m_state == State.END;
    }

    public Vector3 GetPos()
    {
        return m_Main.localPosition;
    }

    private IEnumerator OnUpdate()
    {
        while (true)
        {
            switch (m_state)
            {
                case State.DEFAULT: OnDefault(); break;
                case State.SWING: OnSwing(); break;
                case State.PREPARE: OnPrepare(); break;
            }
            
            yield return null;
        }
    }

    /// <summary>
    /// Moves y by 0.01 per frame, keeping it strictly between 0 and 1; when the next step would
    /// reach a bound, it only flips direction that frame. Example: at y 0.995 going UP, 1.005 is at
    /// least 1, so the direction becomes DOWN and y stays unchanged.
    /// </summary>
    private void UpAndDown()
    {
        var step = (m_updownstate == UpDownState.UP) ? 0.01f : -0.01f;

        if ((0 >= (m_Main.localPosition.y + step)) || (1 <= (m_Main.localPosition.y + step)))
        {
            toggleUpDownState();
        }
        else
        {
            m_Main.localPosition = new Vector3(m_Main.localPosition.x, m_Main.localPosition.y + step, m_Main.localPosition.z);
        }
    }

    private void OnDefault()
    {
        UpAndDown();
    }

    private void OnSwing()
    {
        UpAndDown();
    }

    private void OnPrepare()
    {
        // The direction is left as DOWN, so once the state returns to DEFAULT, the first UpAndDown
        // near y 0 flips it back to UP.
        if (m_updownstate != UpDownState.DOWN)
        {
            m_updownstate = UpDownState.DOWN;
        }

        var step = -0.01f;

        // Stops while still above zero: at y 0.005 the next step would give -0.005, so the state
        // becomes END without moving.
        if (0 >= (m_Main.localPosition.y - 0.01f))
        {
            m_state = State.END;
        }
        else
        {
            m_Main.localPosition = new Vector3(m_Main.localPosition.x, m_Main.localPosition.y + step, m_Main.localPosition.z);
        }
    }

    private void ResetAll()
    {
        m_state = State.DEFAULT;
        m_updownstate = UpDownState.UP;
    }

    public override Vector3[] GetEntryPoints()
    {
        var sitPoints = new[]{ m_EntryPoint };

        return RevisionTurn(sitPoints);
    }

    public void Finish(ActionType _type)
    {
        m_useBit &= ~(1 << ((int)_type & 0x1f));
        // 帰還組が帰っていたら初期化
        if (m_useBit == 0)
        {
            // Runs only once both slots are free, so the motion restarts from DEFAULT going UP.
            ResetAll();
        }
    }

    /// <summary>
    /// Refuses the character when both slots are busy or it is farther than the base class's
    /// ENTRY_DISTANCE_LIMIT_SQR from the turn-adjusted entry point. The bit is set before the param
    /// is built, so a later caller gets the other slot or null.
    /// </summary>
    protected override Param IsUsable(Character chara)
    {
        if (IsAllBusy())
        {
            return null;
        }

        var pos = chara.transform.localPosition - transform.localPosition;
        var entryPoint = RevisionTurn(m_EntryPoint);
        if ((ENTRY_DISTANCE_LIMIT_SQR < (entryPoint - pos).sqrMagnitude))
        {
            return null;
        }
        var type = GetFreeAction();
        if(type == ActionType.MAX)
        {
            return null;
        }
        var tPosres = GetRoutePoints(type);
        var bPoses = GetBackPoints(type);

        m_useBit |= 1 << ((int)type & 0x1f);

        var routParam = new RoutineParam();
        routParam.entryPoint = entryPoint;
        routParam.targetPoint = RevisionTurn(tPosres);
        routParam.backPoint = RevisionTurn(bPoses);
        routParam.type = type;
        
        return CreateParam(CharacterState.Decoparts_RainbowHouse, routParam);
    }

    private Vector3 GetRoutePoints(ActionType _type)
    {
        switch(_type)
        {
            case ActionType.CUSTOMER_00:return m_JumpPoint;
            case ActionType.CUSTOMER_01: return m_ClingPoint;
        }

        return Vector3.zero;
    }

    private Vector3 GetBackPoints(ActionType _type)
    {
        switch (_type)
        {
            case ActionType.CUSTOMER_00: return m_EntryPoint;
            case ActionType.CUSTOMER_01: return m_ClingBackPoint;
        }

        return Vector3.zero;
    }

    public ActionType GetFreeAction()
    {
        if(!IsFreeAction(ActionType.BIT_ALL))
        {
            return ActionType.MAX;
        }

        // 遊べる場所は裏から決める
        var dict = new Dictionary<ActionType, ActionType>()
        {
            { ActionType.CUSTOMER_01, ActionType.CUSTOMER_00 },
            { ActionType.BIT_CUSTOMER_01, ActionType.CUSTOMER_01 }
        };

        // Each key is the occupancy bit of the action it maps to; CUSTOMER_01 has the same value,
        // 1, as BIT_CUSTOMER_00. Ordering by fresh GUIDs shuffles the two keys, so neither slot is
        // always tried first.
        var keys = dict.Keys.OrderBy(key => System.Guid.NewGuid()).ToList();

        foreach (var typeBit in keys)
        {
            if (IsFreeAction(typeBit))
            {
                return dict[typeBit];
            }
        }

        return ActionType.MAX;
    }

    private bool IsFreeAction(ActionType _typeBit)
    {
        // An action is free unless every bit in _typeBit is set; for BIT_ALL, that means both
        // slots are busy.
        return ((m_useBit & (int)_typeBit) != (int)_typeBit);
    }

    /// <summary>
    /// CUSTOMER_00 goes to m_JumpPoint and returns to m_EntryPoint; CUSTOMER_01 goes to
    /// m_ClingPoint and returns to m_ClingBackPoint. Every point is adjusted by RevisionTurn.
    /// </summary>
    public class RoutineParam
    {
        public Vector3 entryPoint;
        public Vector3 targetPoint;
        public Vector3 backPoint;
        public ActionType type;
    }
}
