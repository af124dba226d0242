/*
 * Manages a large trampoline where several characters line up and jump together. IsUsable gives
 * each nearby character a free entry slot in the used bitmask and a deep copy of that slot's
 * RoutineParam template, with points turn-corrected and route points transformed. Each character's
 * state registers its param through SetCurrentLastRoute. GetStateCount then tells them when to
 * start, either once every slot is registered or after totalWaitTime. Finish and KillPlay clear
 * the slots, and Finish empties the route list only once every param is END.
 */
using UnityEngine;
using System.Collections.Generic;

//----------------------------------------
public class ToyTrampolinBig : DecopartsManager
{
    //---
    [SerializeField] protected Vector3[] m_EntryPoints;
    /// <summary>
    /// Indexed in parallel with m_EntryPoints, as is m_Param, so each must be at least as long.
    /// </summary>
    [SerializeField] protected Vector3[] m_MiddlePoints;
    [SerializeField] protected Vector3[] m_ActionPoints;
    [SerializeField] protected Vector3[] m_TurnPoints;
    [SerializeField] protected Vector3[] m_JumpPosition;

    //---
    [SerializeField] private bool simultaneousUse = false; // トランポリンの同時利用フラグ.

    /// <summary>
    /// Bit i is set while entry slot i is taken.
    /// </summary>
    private int used = 0;
    /// <summary>
    /// Seconds accumulated by _GetLimitTimer while waiting for every slot to fill.
    /// </summary>
    private float limitTime = 0;

    //--------------
    //--オブジェクトアタッチ.
    [SerializeField] public GameObject[] m_TrampolinObjects;

    //--------------
    [SerializeField] public float param1;
    [SerializeField] public float param2;
    [SerializeField] public float param3;
    [SerializeField] public float param4;
    [SerializeField] public float param5;
    [SerializeField] public float param6;

    [SerializeField] public CharacterState changeState = CharacterState.Decoparts_ToyTrampolinBig;
    /// <summary>
    /// Per-slot templates; IsUsable clones them, so a run never changes the serialized values.
    /// </summary>
    [SerializeField] ToyTrampolinBig.RoutineParam[] m_Param;
    [SerializeField] public float m_StayAnimTime = 0.8f;//待ち受けアニメ秒数

    [SerializeField] System.Collections.Generic.List<ToyTrampolinBig.RoutineParam> routeParam;  //リストで持つ

    [SerializeField] private float m_MinTime = 10;//ジャンプ再生時間min
    [SerializeField] private float m_MaxTime = 30;//ジャンプ再生時間max

    /// <summary>
    /// Once this many seconds of calls pass without every slot registered, GetStateCount returns
    /// true anyway.
    /// </summary>
    [SerializeField] public float totalWaitTime = 7f;//全員揃うまでの待ち時間

    [SerializeField] private float jumpSpeed = 7.2f;//ジャンプスピード

    [SerializeField] private bool enableBaseRoute;//追加
    [SerializeField] private bool enableActionRoute;//ジャンプ中と着地の差分
    [SerializeField] private List<SoundManager.SE> m_ActionSE = new List<SoundManager.SE>();//SE一覧

    /// <summary>
    /// ジャンプスピードを取得する
    /// </summary>
    public float JumpSpeed
    {
        get { return jumpSpeed; }
    }

    /// <summary>
    /// 再生中フラグ
    /// </summary>
    public bool Playing { get; set; }

    /// <summary>
    /// トランポリンジャンプ開始状態数取得
    /// </summary>
    /// <returns></returns>
    public bool GetStateCount()
    {
        // Until one param per entry point has been registered, the answer comes from the wait
        // timer.
        if (routeParam.Count != m_EntryPoints.Length)
        {
            return _GetLimitTimer();
        }

        // When the group is complete, the timer is zeroed for the next round.
        limitTime = 0; //安全価値
        for (int i = 0; i < routeParam.Count; i++)
        {
            // A null slot ends the scan with false, even if later params have action set.
            if (routeParam[i] == null)
            {
                return false;
            }

            if (routeParam[i].action) //アクションに入っている時
            {
                return true;
            }
        }

        return false;
    }

    private bool _GetLimitTimer()
    {
        // The loop body returns at once, so each call adds a single deltaTime. For example, with 7
        // s it returns false until the total reaches 7.
        while (limitTime < totalWaitTime)
        {
            limitTime += Time.deltaTime;
            return false;
        }

        return true;
    }

    public float GetTotalTime()
    {
        // A random jump duration in [m_MinTime, m_MaxTime] for each call.
        return Random.Range(m_MinTime, m_MaxTime);
    }
    //-------
    public override Vector3[] GetEntryPoints()
    {
        return RevisionTurn(m_EntryPoints);
    }
    //--
    public override bool IsBusy()
    {
        return (used != 0) ? true : false;
    }

    public override bool IsAllBusy()
    {
        // Without simultaneous use any taken slot blocks everything. With it, all bits must be
        // set: 3 entry points need used == (1 << 3) - 1 = 7, that is 0b111.
        return (!simultaneousUse && used != 0) || (simultaneousUse && used == (1 << m_EntryPoints.Length) - 1);
    }

    public override bool IsPlayingAnimation()
    {
        return (!simultaneousUse) ? IsBusy() : IsAllBusy();
    }

    public override bool IsBusyByEntryPoint(int entryPointIndex)
    {
        // Checks one slot's bit only when simultaneous use is on; otherwise any use counts.
        return (simultaneousUse) ? ((1 << entryPointIndex) & used) != 0 : used != 0;
    }

    //--
    public void Finish(int pIndex)
    {
        // The list and Playing are cleared only after every registered param reached END, but the
        // slot mask and timer are reset on every call.
        if (this.routeParam.Count > 0 && this._AllStateEnd())//アイドル明け
        {

            this.routeParam.Clear();
            this.Playing = false;
        }

        this.limitTime = 0; //安全価値
        this.used = 0;  //使ってない
    }

    //再生オブジェクトの存在の有り向き事に
    public void KillPlay()
    {
        // Unconditional reset of list, slots, timer and Playing, and the trampoline objects are
        // returned to unit scale.
        this.routeParam.Clear();
        this.used = 0;  //使ってない
        this.limitTime = 0; //安全価値
        this.Playing = false;
        this.ResetScale();  //スケール戻しておく
    }

    //----
    protected override void Awake()
    {
        //---
        base.Awake();

        routeParam = new System.Collections.Generic.List<ToyTrampolinBig.RoutineParam>();
        used = 0;
        limitTime = 0;
    }

    //ジャンプ中はスケール戻しておく
    public void ResetScale()
    {
        // Every entry of m_TrampolinObjects must be assigned.
        for (int i = 0; i < this.m_TrampolinObjects.Length; i++)
        {
            m_TrampolinObjects[i].transform.localScale = Vector3.one; //戻しておく
        }

    }

    //ジャンプスタートステートが全部差してるかチェック
    public bool GetStateJumpStart()
    {
        // True when every registered param is in JUMPSTART; an empty list also gives true (0 ==
        // 0).
        int count = 0;
        for (int i = 0; i < this.routeParam.Count; i++)
        {
            if (this.routeParam[i].cState == ToyTrampolinBig.ActionState.JUMPSTART)
            {
                count++;
            }
        }

        return (routeParam.Count == count);
    }

    //全ステートが終了しているか
    private bool _AllStateEnd()
    {
        // An empty list counts as all ended; Finish avoids that case with its Count check.
        int count = 0;
        for (int i = 0; i < this.routeParam.Count; i++)
        {
            if (this.routeParam[i].cState == ToyTrampolinBig.ActionState.END)
            {
                count++;
            }
        }

        return (routeParam.Count == count);
    }

    ////----------
    //---
    //---
    //---
    protected override DecopartsManager.Param IsUsable(Character chara)
    {
        //---
        // 使用?
        if (this.IsAllBusy() || this.Playing)
        {
            // New characters are refused during a running jump as well as when the slots are full.
            return null;
        }

        //--- 相対位置を割り出す...
        Vector3 relative = chara.transform.localPosition - this.transform.localPosition;

        //---
        // 利用チェック
        for (int i = 0; i < m_EntryPoints.Length; i++)
        {
            //--- 登場座標取出...
            Vector3	pickup = RevisionTurn(m_EntryPoints[i]);
            // The first free slot whose turn-corrected entry point is within the base distance
            // limit is taken.
            int bit = (1 << i);

            //---
            // 使用チェック
            if ((bit & used) != 0)
            {
                //---
                // 使用済み
                continue;
            }

            //--- 登場座標までの距離を取る...
            var sq = (pickup - relative).sqrMagnitude;

            //---
            // 距離チェック
            if (sq > ENTRY_DISTANCE_LIMIT_SQR)
            {
                continue;
            }

            //---
            // 使用中
            used |= bit;

            //--- 成功したら、パラメータの作成...
            RoutineParam p = (RoutineParam)m_Param[i].Clone();
            {
                //--- 各点...
                p.entryPoint = RevisionTurn(m_EntryPoints[i]);
                p.turnPoint = RevisionTurn(m_TurnPoints[i]);
                p.middlePoint = RevisionTurn(m_MiddlePoints[i]);
                p.actionPoint = RevisionTurn(m_ActionPoints[i]);
                p.jumpPoint = RevisionTurn(m_JumpPosition[i]);

                // The slot index and bit travel with the param so the character's state can tell
                // which slot it holds.
                p.index = i;
                p.useFlag = bit;

                // Route points are converted in place. This is done on the clone, because
                // converting the template would apply the transform again on each use.
                _NormalizeRoutes(p.route);
            }
            //---
            return CreateParam(changeState, p);
        }
        //---
        return null;
    }
    /// <summary>
    /// Overwrites each route point with its TransformPoint result.
    /// </summary>
    private void _NormalizeRoutes(ActionRoute[] routes)
    {
        for (int i = 0; i < routes.Length; i++)
        {
            routes[i].point = TransformPoint(routes[i].point);
        }
    }
    /// <summary>
    /// Appends the route; the index is not stored, and GetStateCount compares the list length with
    /// the entry point count.
    /// </summary>
    public void SetCurrentLastRoute(RoutineParam route, int index)
    {
        routeParam.Add(route);
    }

    public void PlayTrampolinAnimation(int pIndex)
    {

    }

    public void PlayActionSound()
    {
        if(0 < m_ActionSE.Count)
        {
            // The integer Range excludes the upper bound, so the index is always within the list.
            EL_Singleton<SoundManager>.GetInstance().Play(m_ActionSE[Random.Range(0, m_ActionSE.Count)]);
        }
    }

    //----------
    [System.Serializable]
    //移動して最後に移動させない
    public class ActionRoute : System.ICloneable
    {
        /// <summary>
        /// Clone is memberwise: Vector3 fields are copied, while groundTarget still refers to the
        /// same GameObject.
        /// </summary>
        public GameObject groundTarget;//接地ポジション.
        public Vector3 point = new Vector3(0.0f, 0.0f, 0.0f);	// トランポリンから vector 分動かした後,
        public Vector3 jumpOffset;//スタックからのズレ

        public ActionType type;
        public float animeTime;
        public bool end;
        public object Clone()
        {
            return MemberwiseClone();
        }
    }

    /**
     * ルーチン
     */
    [System.Serializable]
    public class RoutineParam : System.ICloneable
    {
        //-- 停止地点
        public ActionState cState;	/**< 状態 */

        /// <summary>
        /// Each clone gets its own copies of these route entries, so converting points in one run
        /// leaves the template untouched.
        /// </summary>
        public ActionRoute[] route;	/**< ルート */

        public Vector3 entryPoint;

        public Vector3 actionPoint;

        public Vector3 middlePoint;

        public Vector3 turnPoint;

        public Vector3 jumpPoint;

        //--
        public int index;

        public int useFlag;

        public bool action;

        public bool jumping;

        /**
        * 配列のコピー
        */
        private static ActionRoute[] RoutesClone(ActionRoute[] routes)
        {
            //---
            ActionRoute[] clone = new ActionRoute[routes.Length];

            //--- 各ルートをコピー
            for (int i = 0; i < clone.Length; i++)
            {
                //---
                clone[i] = (ActionRoute)routes[i].Clone();
            }

            //--- コピー配列を返す
            return clone;
        }

        /// <summary>
        /// MemberwiseClone copies the value fields, then route is replaced with per-element clones,
        /// giving each character an independent route array.
        /// </summary>
        public object Clone()
        {
            //--
            RoutineParam clone = (RoutineParam)MemberwiseClone();

            //--
            clone.route = RoutesClone(route);

            //---
            return clone;
        }
    }

    /**
     * 状態
     */
    public enum ActionState
    {
        READY,
        JUMPSTART,
        JUMPSTOP,
        END,
    }

    /**
     * アクション
     */
    public enum ActionType
    {
        NONE,
        GLAD,
        TURN,
    }
}
//----------------------------------------
