/*
 * Drives a single-seat hammock decoration whose body bobs and sways through a per-frame state
 * machine. InitState restarts the OnUpdate coroutine, which dispatches on m_state each frame.
 * DEFAULT bobs the body up and down, SWING bobs within a lower range and moves body and shadow
 * side to side until a timer runs out, and PREPARE lowers the body to the floor and then enters
 * END. StartDeco, PrepareDeco and ReleaseDeco switch states from outside, and IsStateEnd reports
 * when END is reached. IsUsable claims the one seat bit in m_useBit, and Finish releases it and
 * resets the hammock once nothing is claimed.
 */
using System.Collections;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;


//============================
// はちゅねちゃんハンモック 
//============================
public class RainbowHammock : DecopartsManager
{
    #region define

    /// <summary>
    /// END has no handler in OnUpdate, so the hammock stays still there until another method
    /// changes the state.
    /// </summary>
    private enum State
    {
        DEFAULT = 0, //通常時(ゆらゆら)
        SWING, //ゆらゆら
        PREPARE, //片付け
        END, //終了
    }

    private enum UpDownState
    {
        UP, //上
        DOWN, //下
    }

    private enum SwingState
    {
        NONE, //なし
        LEFT, //左
        RIGHT, //右
    }

    /// <summary>
    /// CUSTOMER_00 is action index 0 and BIT_CUSTOMER_00 is its bit, 1; BIT_ALL is the same bit,
    /// and MAX follows it implicitly as 2 and serves as GetFreeAction's result when nothing is
    /// free.
    /// </summary>
    public enum ActionType
    {
        CUSTOMER_00,

        BIT_CUSTOMER_00 = 1 << CUSTOMER_00,

        BIT_ALL = BIT_CUSTOMER_00,

        MAX,
    }

    /// <summary>
    /// Both points are stored after RevisionTurn in the house's local frame, not converted with
    /// TransformPoint.
    /// </summary>
    public class RoutineParam
    {
        public Vector3 entryPoint;
        public Vector3 jumpPoint;

        public ActionType type;
    }

    #endregion

    #region params

    #region serialize

    [SerializeField]
    private Transform m_Main;
    [SerializeField]
    private Transform m_Shadows;

    [SerializeField]
    private Vector3 m_EntryPoint;
    [SerializeField]
    private Vector3 m_JumpPoint;

    #endregion

    #region private

    /// <summary>
    /// Chooses which step OnUpdate runs each frame.
    /// </summary>
    private State m_state;

    //ハンモック自体の使用状態
    private int m_useBit;

    //ハンモックの上下状態
    private UpDownState m_updownstate;

    //ハンモックの左右状態
    private SwingState m_swingstate;

    //片付け遷移タイマー
    private float m_timer;

    #endregion

    #endregion

    #region UnityCallBack

    /// <summary>
    /// Clears any seat claim, then resets the pose and starts the state coroutine.
    /// </summary>
    protected override void Awake()
    {
        base.Awake();
        this.m_useBit = 0;
        this.InitState();
    }

    /// <summary>
    /// Runs on every enable, putting the hammock back in DEFAULT at x = 0 and restarting the
    /// coroutine.
    /// </summary>
    private void OnEnable()
    {
        this.InitState();
    }

    #endregion

    #region private method

    //初期化
    private void InitState()
	{
        // Stopping by name before starting leaves only one OnUpdate running even though both Awake
        // and OnEnable call this.
        this.ResetAll();
        StopCoroutine("OnUpdate");
        StartCoroutine("OnUpdate");
	}

    //UpDown切り替え
    private void toggleUpDownState()
    {
        switch (this.m_updownstate)
        {
            case UpDownState.UP:
                this.m_updownstate = UpDownState.DOWN;
                break;
            case UpDownState.DOWN:
                this.m_updownstate = UpDownState.UP;
                break;
            default:
                break;
        }
    }

    //Swing切り替え
    private void toggleSwingState()
    {
        // NONE is left as it is, so swinging cannot resume until StartDeco sets LEFT.
        switch (this.m_swingstate)
        {
            case SwingState.LEFT:
                this.m_swingstate = SwingState.RIGHT;
                break;
            case SwingState.RIGHT:
                this.m_swingstate = SwingState.LEFT;
                break;
            default:
                break;
        }
    }

    #endregion

    #region override method

    public override bool IsBusy()
    {
        return m_useBit != 0;
    }

    public override bool IsAllBusy()
    {
        // Only bit 0, the CUSTOMER_00 seat, is checked, so one claim fills the hammock.
        return (this.m_useBit & (int)1) == (int)1;
    }

    public override bool IsBusyByEntryPoint(int entryPointIndex)
    {
        int createBit = 1 << entryPointIndex;
        return (m_useBit & createBit) == createBit;
    }

    #endregion

    #region public method

    //片付け開始
    public void PrepareDeco()
    {
        // Refills the timer to 26 seconds and enters PREPARE, which lowers the body each frame
        // until END.
        this.ResetTimer();

        this.m_state = State.PREPARE;
    }

    //揺らぎの開始
    public void StartDeco()
    {
        // The timer is not refilled here, so the swing lasts for whatever time remains since the
        // last ResetTimer call.
        this.m_state = State.SWING;
        this.m_swingstate = SwingState.LEFT;
        this.m_updownstate = UpDownState.UP;
    }

    //はちゅねちゃんの解放
    public void ReleaseDeco()
    {
        // Returns the hammock to plain bobbing; NONE makes later toggleSwingState calls do
        // nothing.
        this.m_state = State.DEFAULT;
        this.m_swingstate = SwingState.NONE;
    }

    //片付けの終了
    public bool IsStateEnd()
    {
        return this.m_state == State.END;
    }

    //座標
    public Vector3 GetPos()
    {
        return this.m_Main.localPosition;
    }

    #endregion

    #region coroutine
    //常に動く
    private IEnumerator OnUpdate()
    {
        // Loops for the coroutine's lifetime and runs one state step per frame; END and any other
        // value just wait.
        while (true)
        {
            switch (this.m_state)
            {
                case State.DEFAULT:
                    this.OnDefault();
                    break;
                case State.SWING:
                    this.OnSwing();
                    break;
                case State.PREPARE:
                    this.OnPrepare();
                    break;
                default:
                    break;
            }
            yield return null;
        }
    }
    #endregion

    #region updown

    //本体の上下運動
    private void UpAndDown(bool notDown = false)
    {
        // Steps 0.005 units per frame, not scaled by frame time. The ceiling is 0.3 while swinging
        // (notDown) and 1.0 otherwise, and the floor is 0.
        float OFFSET = this.m_updownstate == UpDownState.DOWN ? -0.005f : 0.005f;
        float limit = notDown ? 0.3f : 1.0f;

        //指定位置の上下にいったら切り替え
        if (this.m_Main.localPosition.y + OFFSET >= limit || this.m_Main.localPosition.y + OFFSET <= 0) this.toggleUpDownState();
        //切り替わってない場合は移動
        else if (notDown == false || ((notDown == true) && this.m_updownstate != UpDownState.DOWN))
        {
            // With notDown set, a DOWN state never moves, so the body rises to just below 0.3 and
            // holds that height while swinging; above 0.3 the state flips every frame without
            // moving.
            this.m_Main.localPosition = new Vector3(this.m_Main.localPosition.x,
                                                  this.m_Main.localPosition.y + OFFSET,
                                                  this.m_Main.localPosition.z);
        }
    }

    #endregion

    #region Swing

    //本体の揺らぎ
    private void Swing()
    {
        // LEFT raises x and RIGHT lowers it by 0.0018 per frame, reversing when the next step
        // would reach 0.1 or 0, so x stays between 0 and 0.1.
        float OFFSET = this.m_swingstate == SwingState.LEFT ? 0.0018f : -0.0018f;

        //指定位置の左右にいったら切り替え
        if (this.m_Main.localPosition.x + OFFSET >= 0.1f
        || this.m_Main.localPosition.x + OFFSET <= 0) this.toggleSwingState();
        else
        {
            //影と本体分の移動
            this.m_Shadows.localPosition = new Vector3(this.m_Shadows.localPosition.x + OFFSET,
                                                  this.m_Shadows.localPosition.y,
                                                  this.m_Shadows.localPosition.z);
            // The shadow receives the same x step so it stays aligned with the body.
            this.m_Main.localPosition = new Vector3(this.m_Main.localPosition.x + OFFSET,
                                                  this.m_Main.localPosition.y,
                                                  this.m_Main.localPosition.z);
        }
    }

    #endregion

    #region Toggle

    //通常状態のはちゅねちゃん
    private void OnDefault()
    {
        this.UpAndDown(false);
    }

    //揺らぎ開始時のはちゅねちゃん
    private void OnSwing()
    {
        // Counts down the timer set by ResetTimer; once it drops below zero, the state moves to
        // PREPARE.
        this.m_timer -= Time.deltaTime;

        if (this.m_timer >= 0)
        {
            this.UpAndDown(true);
            this.Swing();
        }

        else this.m_state = State.PREPARE;
    }

    //片付け中
    private void OnPrepare()
    {
        // Forcing DOWN means UpAndDown starts downward if the state later returns to DEFAULT.
        if (this.m_updownstate == UpDownState.UP) this.m_updownstate = UpDownState.DOWN;

        // Lowers y by 0.01 per frame. For example, from y = 0.05 it steps to about 0.01 in four
        // frames, and then the check 0.01 - 0.01 <= 0 sets END.
        float OFFSET = -0.01f;

        //本体が指定位置より低くなったら終了
        if (this.m_Main.localPosition.y - 0.01f <= 0.0f) this.m_state = State.END;
        //本体の下移動
        else
        {
            this.m_Main.localPosition = new Vector3(this.m_Main.localPosition.x,
                                                  this.m_Main.localPosition.y + OFFSET,
                                                  this.m_Main.localPosition.z);
        }
    }

    #endregion

    #region Reset

    private void ResetAll()
    {
        // Recentres body and shadow on x while keeping their heights, returns to DEFAULT moving
        // up, and refills the timer; m_swingstate is left unchanged.
        this.m_state = State.DEFAULT;
        this.m_updownstate = UpDownState.UP;

        this.m_Main.localPosition = new Vector3(0, this.m_Main.localPosition.y, this.m_Main.localPosition.z);
        this.m_Shadows.localPosition = new Vector3(0, this.m_Shadows.localPosition.y, this.m_Shadows.localPosition.z);

        this.ResetTimer();
    }

    //片付けタイマーリセット
    private void ResetTimer()
    {
        // 26 seconds is the length of the SWING phase before OnSwing switches to PREPARE.
        this.m_timer = 26.0f;
    }

    #endregion

    public override Vector3[] GetEntryPoints()
    {
        // The hammock has a single entry point, adjusted for the turn like the one IsUsable tests.
        return RevisionTurn(new Vector3[] { m_EntryPoint });
    }

    public void Finish( ActionType _type )
    {
        // Clears the bit for the action index, so CUSTOMER_00 clears bit 0.
        m_useBit &= ~( 1 << ( int )_type );

        //全部終わったら、リセット
        if (m_useBit == 0)
        {
            this.ResetAll();
        }
    }

    protected override Param IsUsable(Character chara)
    {
        if (this.IsAllBusy()) return null;

        // The character's position is taken relative to the hammock in their shared parent's local
        // space.
        Vector3 charaPos = chara.transform.localPosition - this.transform.localPosition;

        // ハンモックが使える
        Vector3 entryPos = RevisionTurn(m_EntryPoint);

        if ((entryPos - charaPos).sqrMagnitude > ENTRY_DISTANCE_LIMIT_SQR)
        {
            return null;
        }

        // The seat is chosen only after the distance check passes; MAX means no seat is free.
        ActionType type = GetFreeAction();

        if (type == ActionType.MAX)
        {
            return null;
        }

        // Sets the bit before returning so later calls see the hammock as full.
        m_useBit |= 1 << ( int )type;

        RoutineParam rp = new RoutineParam()
        {
            entryPoint = entryPos,
            jumpPoint = RevisionTurn(m_JumpPoint),
            type = type,
        };

        // 条件が整った
        return CreateParam( CharacterState.Decoparts_RainbowHammock, rp );
    }

    /// <summary>
    /// Returns the jump point as authored, without RevisionTurn, for CUSTOMER_00, and the zero
    /// vector for any other value.
    /// </summary>
    private Vector3 GetRoutePoints( ActionType _type )
    {
        switch( _type )
        {
            case ActionType.CUSTOMER_00:
                return this.m_JumpPoint;
        }

        return Vector3.zero;
    }

    /// <summary>
    /// Returns CUSTOMER_00 when its bit is free and MAX otherwise. The table keys are ordered by
    /// fresh GUIDs to shuffle them, and with one entry the shuffle changes nothing.
    /// </summary>
    public ActionType GetFreeAction()
    {
        if ((!IsFreeAction(ActionType.BIT_CUSTOMER_00)))
        {
            return ActionType.MAX;
        }

        Dictionary<ActionType, ActionType> actionTable = new Dictionary<ActionType, ActionType>
        {
            { ActionType.BIT_CUSTOMER_00, ActionType.CUSTOMER_00 }
        };

        List<ActionType> randList = actionTable.Keys.OrderBy(key => Guid.NewGuid()).ToList();

        foreach (ActionType randKey in randList)
        {
            if (IsFreeAction(randKey))
            {
                return actionTable[randKey];
            }
        }

        return ActionType.MAX;
    }
    private bool IsFreeAction(ActionType _typeBit)
    {
        // An action counts as free unless every bit of _typeBit is set in m_useBit.
        return ((int)_typeBit & m_useBit) != (int)_typeBit;
    }
}
