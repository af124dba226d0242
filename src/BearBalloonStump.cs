/*
 * Drives a decoration that has one customer slot and a row of swinging balloons. Awake and
 * OnEnable reset the state and restart the OnUpdate coroutine. Each frame that coroutine swings
 * every balloon and, in the ACTIVE state, counts down a fallback timer. IsUsable reserves the slot
 * bit in m_useBit for a nearby character and hands it a RoutineParam. Finish clears that bit and,
 * once no bit is left, resets the state and the timer. Outside code moves the state with StartDeco
 * and ReleaseDeco, and polls IsStateEnd to learn whether the timer ran out.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class BearBalloonStump : DecopartsManager
{
    /// <summary>
    /// Data handed to the character routine through CreateParam; IsUsable fills the three points
    /// already turned by RevisionTurn.
    /// </summary>
    public class RoutineParam
    {
        public Vector3 entryPoint;
        public Vector3 standPoint;
        public Vector3 sitPoint;
        // action
        public ActionType type;
        public GameObject bearBalloon;
    }

    /// <summary>
    /// CUSTOMER_00 is a slot index (0) and BIT_CUSTOMER_00 is its mask (1 &lt;&lt; 0 = 1); BIT_ALL
    /// equals that one mask, so MAX comes out as 2 and serves as the "no free slot" result.
    /// </summary>
    public enum ActionType
    {
        CUSTOMER_00,

        BIT_CUSTOMER_00 = 1 << CUSTOMER_00,

        BIT_ALL = BIT_CUSTOMER_00,

        MAX
    }

    private enum State
    {
        DEFAULT,
        ACTIVE,
        END,
    }

    [SerializeField]
    private Vector3 m_EntryPoint;

    [SerializeField]
    private Vector3 m_SitPoint;

    [SerializeField]
    private Vector3 m_StandPoint;

    //
    // bear balloon
    //
    public Animation[] ObjectAnimations = new Animation[7];

    /// <summary>
    /// Bounds for each balloon's random swing target, in degrees of z rotation per leg;
    /// m_SwingSpeed divides the per-frame step, so a value of 2 makes each leg take twice as long.
    /// </summary>
    [SerializeField]
    private float m_MaxSwing = 20f;

    [SerializeField]
    private float m_MinSwing = 10f;

    [SerializeField]
    private float m_SwingSpeed = 1f;

    /// <summary>
    /// m_SwingList, m_DeltaTimeList, m_SumDeltaTimeList, m_RFlag and m_TurnCount are parallel
    /// per-balloon arrays indexed like ObjectAnimations: the swing target, this frame's step,
    /// progress in the current leg, the direction, and the turns since the last new target.
    /// </summary>
    private float[] m_SwingList = new float[7];

    private float[] m_DeltaTimeList = new float[7];

    private float[] m_SumDeltaTimeList = new float[7];

    private bool[] m_RFlag = new bool[7];

    private int[] m_TurnCount = new int[7];


    // 何かしらの成長をトリガーに実行する。
    // 外部から終了させるまで待ち続ける。
    private State m_state;

    /// <summary>
    /// Bit mask of reserved slots; bit n is set while slot n is in use, and only bit 0 is ever set
    /// here.
    /// </summary>
    private int m_useBit;

    // アクティブ状態でのパラメータ等
    [SerializeField]
    private float m_activeTime = 18f; // 何らかの理由で解除されない場合の保険

    /// <summary>
    /// Counts down from m_activeTime while ACTIVE; only ResetAll refills it, so ReleaseDeco
    /// followed by StartDeco continues from whatever time remains.
    /// </summary>
    private float m_timer;

    /// <summary>
    /// Reservations are cleared only here; OnEnable resets the state but keeps m_useBit, so a
    /// character holding the slot stays registered across a disable.
    /// </summary>
    protected override void Awake() {
        base.Awake();
        m_useBit = 0;

        InitState();
    }

    private void OnEnable() {
        InitState();
    }

    private void Start() {
        // Each balloon starts with its own random target; Random.Range(0, 100) returns 0..99, so
        // the values 51..99 give a 49% chance of starting in the positive direction.
        for ( int i = 0; i < m_SwingList.Length; i++) {
            m_SwingList[i] = UnityEngine.Random.Range( m_MinSwing, m_MaxSwing );

            m_RFlag[i] = (UnityEngine.Random.Range(0, 100) > 50);
        }
    }

    public override void TapAction() {
        for (int i = 0; i < ObjectAnimations.Length; i++) {
            ObjectAnimations[i].Play( "BalloonWagonAnimationTap" );
        }
    }

    //###################################################################
    // DecopartsManager (Interfaceの実装)
    //###################################################################
    private void InitState() {
        ResetAll();

        // Stopping by name first keeps a single OnUpdate running when InitState is called again,
        // as when Awake is followed by OnEnable.
        StopCoroutine("OnUpdate");
        StartCoroutine("OnUpdate");
    }

    public override bool IsBusy()
    {
        return m_useBit != 0;
    }

    public override bool IsAllBusy()
    {
        // With BIT_ALL being 1, this is true exactly while slot 0 is reserved.
        return (m_useBit & (int)ActionType.BIT_ALL) == (int)ActionType.BIT_ALL;
    }

    public override bool IsBusyByEntryPoint(int entryPointIndex)
    {
        // Entry point 0 maps to bit 1 << 0; other indices test bits that IsUsable never sets here.
        int bit = 1 << entryPointIndex;
        return (m_useBit & bit) == bit;
    }

    //###################################################################
    // Accessor
    //###################################################################
    public void StartDeco()
    {
        m_state = State.ACTIVE;
    }

    public void ReleaseDeco()
    {
        m_state = State.DEFAULT;
    }

    public bool IsStateEnd()
    {
        return m_state == State.END;
    }

    //###################################################################
    // 
    //###################################################################
    private IEnumerator OnUpdate()
    {
        // Runs once per frame until stopped; END has no case, so the state stays END until
        // ReleaseDeco or ResetAll.
        while( true )
        {
            // swing
            OnSwing();

            // state
            switch (m_state)
            {
                case State.DEFAULT:
                    OnDefault();
                    break;
                
                case State.ACTIVE:
                    OnActive();
                    break;
            }

            yield return null;
        }
    }

    private void OnSwing() {
        for ( int i=0; i < m_DeltaTimeList.Length; i++) {
            // Step and progress use the same value, so one leg turns the balloon by roughly
            // m_SwingList[i] degrees; e.g. a target of 15 with m_SwingSpeed 1 turns about 15
            // degrees over about 15 seconds.
            m_DeltaTimeList[i] = UnityEngine.Time.deltaTime / m_SwingSpeed;
            m_SumDeltaTimeList[i] += UnityEngine.Time.deltaTime / m_SwingSpeed;  
        }

        for ( int i=0; i < ObjectAnimations.Length; i++ ) {
            
            // The new angle is built from the current z, so the swing continues from wherever the
            // balloon is; writing it back sets x and y to zero.
            var z = ObjectAnimations[i].transform.localEulerAngles.z;
            var v = !m_RFlag[i] ? -m_DeltaTimeList[i] : m_DeltaTimeList[i];

            ObjectAnimations[i].transform.localEulerAngles =  new Vector3( 0f, 0f, z + v );

            // Crossing the target flips the direction. After two flips the balloon is back near
            // the start of the leg pair, and only then is a new random target drawn, so the out
            // and back legs share one amplitude.
            if ( m_SumDeltaTimeList[i] > m_SwingList[i] ) {
                m_SumDeltaTimeList[i] = 0f;
                m_RFlag[i] = !m_RFlag[i];
                m_TurnCount[i] += 1;

                if ( m_TurnCount[i] == 2 ) {
                    m_TurnCount[i] = 0;
                    m_SwingList[i] =  UnityEngine.Random.Range( m_MinSwing, m_MaxSwing );
                }
            }
        }
    }

   // default
   private void OnDefault() {
        // 特に何もせず、外部からの開始要求を待つ。
   }

   // 外部からACTのトリガーを受けたとき。
   // 外部から終了の通知を受けるまで待ち続ける。
   private void OnActive() {
        m_timer -= Time.deltaTime;

        // 稀に、何かのアクションが終了させられない場合がある。
        // このStepより外に遷移不能になるといけないので、保険。
        if ( m_timer <= 0f ) {
            m_state = State.END;
        }
   }

    //###################################################################
    // 
    //###################################################################
    private void ResetAll()
    {
        m_state = State.DEFAULT;

        ResetTimer();
    }

    private void ResetTimer() {
        m_timer = m_activeTime;
    }
    //###################################################################
    //
    //###################################################################
    public override Vector3[] GetEntryPoints()
    {
        // RevisionTurn takes an array here, so the single entry point is wrapped in one.
        return RevisionTurn(new[] { m_EntryPoint });
    }

    public override bool IsAnimationEnable()
    {
        return !IsAllBusy() ? true : false;
    }
    public void Finish(ActionType _type)
    {
        // Expects a slot index such as CUSTOMER_00, not its mask: CUSTOMER_00 clears bit 1 << 0.
        this.m_useBit &= ~(1 << ((int)_type));
        // Only when every slot is free do the state and the timer return to their defaults.
        if (this.m_useBit == 0)
        {
            ResetAll();
        }
    }
  
    protected override Param IsUsable(global::Character chara)
    {
        if (IsAllBusy()) return null;	//Busy中は使用できない

        // Compares the character's offset from the stump with the turned entry point by squared
        // length, so no square root is taken.
        Vector3 charaToDeco = chara.transform.localPosition - transform.localPosition;
        Vector3 _entryPoint = RevisionTurn(m_EntryPoint);
        if ((_entryPoint - charaToDeco).sqrMagnitude > ENTRY_DISTANCE_LIMIT_SQR ) return null;

        ActionType freeAction = GetFreeAction();
        if (freeAction == ActionType.MAX) return null;

        // The slot is reserved before the param is returned, so a second caller sees it busy;
        // Finish must release it later.
        m_useBit |= (1 << ((int)freeAction));

        RoutineParam param = new RoutineParam();
        param.entryPoint = _entryPoint;
        param.sitPoint = RevisionTurn(m_SitPoint);
        param.standPoint = RevisionTurn( m_StandPoint );
        param.type = freeAction;
        return CreateParam(CharacterState.Decoparts_BearBalloonStump, param);
    }

    public ActionType GetFreeAction()
    {
        if (!IsFreeAction(ActionType.BIT_CUSTOMER_00))
        {
            return ActionType.MAX;
        }

        Dictionary<ActionType, ActionType> map =
        new Dictionary<ActionType, ActionType>()
        {
        { ActionType.BIT_CUSTOMER_00, ActionType.CUSTOMER_00 },
        };

        // Ordering by fresh GUIDs shuffles the keys; with one key the loop simply rechecks that
        // key.
        List<ActionType> randomKeys = map.Keys.OrderBy(key => Guid.NewGuid()).ToList();
        foreach (ActionType key in randomKeys)
        {
            if (IsFreeAction(key))
            {
                return map[key];
            }
        }
        return ActionType.MAX;
    }
    private bool IsFreeAction(ActionType _typeBit)
    {
        // True when at least one bit of the mask is clear; e.g. with m_useBit 1 and mask 1 it
        // returns false.
        return (m_useBit & (int)_typeBit) != (int)_typeBit;
    }
}
