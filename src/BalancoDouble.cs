/*
 * Runs a two-seat swing. Seat use is tracked as bits in a mask, and a per-seat record holds the
 * character state sitting there and whether it is waiting or pedalling. IsUsable gives the first
 * free seat within reach to a character, unless a sleeping wait is active or either rider is
 * pedalling, and returns a cloned, transformed RoutineParam. Character states then call Assign,
 * SetRunMode and the partner queries, which read the other seat's record. Finish releases a seat.
 * The swing settles with the same Deceleate and Update pendulum as the single swing.
 */
using System.Collections.Generic;
using UnityEngine;

public class BalancoDouble : DecopartsManager
{
    /// <summary>
    /// Per-seat phase: no rider, seated and waiting, or pedalling. While any seat is pedalling,
    /// IsUsable admits no one.
    /// </summary>
    public enum CharaState
    {
        NONE,

        WAIT,

        RUN
    }

    private const int MAX_DRARIVAN_COUNT = 2;

    #region Variable
    /// <summary>
    /// Bit i is set while seat i is taken: 1 for seat 0 and 2 for seat 1. The value 3 means both
    /// seats are full.
    /// </summary>
    private int m_UseMask;
    /// <summary>
    /// True while the first rider has chosen to wait for a partner. IsAllBusy then reports full,
    /// and IsUsable admits no one until every seat is released.
    /// </summary>
    private bool m_IsSleeping;

    [SerializeField]
    private bool                m_IsHeartAnimationEnable = false;
    [SerializeField] private UnityEngine.Animation m_HeartAnimation;
    public BalancoViewDouble    view;

    [SerializeField] private TapSound m_actionSound;

    /// <summary>
    /// Filled by Awake with one record per seat; its indices match characterIndex and the mask
    /// bits.
    /// </summary>
    private List<PartnerState> m_AssignedCharacter = new List<PartnerState>();

    [SerializeField]
    public RoutineParam[]     param;              ///< ルーチンパラメータ
    [SerializeField]
    public float              jumpDecelerate;
    [SerializeField]
    public Vector3            situpOffset;
    [SerializeField]
    public float              flySpeed;

    private bool  deceleate;      ///< 減速中
    private float angle;          ///< 角度
    private float angularSpeed;   ///< 角速度

    [SerializeField]
    public float     timeScale = 0.5f;
    [SerializeField]
    public float     angularForce = 0.1f;        ///< 角度
    [SerializeField]
    public float     maxAngularSpeed = 20.0f;    ///< 角速度限界
    [SerializeField]
    public float     startAngularSpeed = 60.0f;  ///< 開始角速度

    [SerializeField]
    public float     acceleForceMultipier = 3.0f;    ///< 加速倍率 
    [SerializeField]
    public float     deceleForceMultipier = 2.0f;    ///< 減速倍率

    [SerializeField]
    public float     minSwingTime = 1.0f;  ///< 揺れる最小時間
    [SerializeField]
    public float     maxSwingTime = 3.0f;  ///< 揺れる最大時間

    [SerializeField]
    public float     exitAngularSpeed = 5.0f;       ///< meuでの終了判定用角速度
    [SerializeField]
    public float     exitAngular = 3.0f;       ///< meuでの終了判定用角度
    [SerializeField]
    public float     flyKickAngle = -30.0f;    ///< 飛行時接地角度
    [SerializeField]
    public float     flyLimitAngularSpeed = 200.0f;    ///< 飛行判定角速度
    [SerializeField]
    public float     flyCharaRotateReivion = 20.0f;    ///< 飛行時のキャラクターの角速度補正値

    [SerializeField]
    public float     minFlyLength = 2.0f;        ///< 最低飛行距離
    [SerializeField]
    public float     maxFlyLength = 4.0f;        ///< 最大飛行距離

    [SerializeField]
    public float jumpHeightCoeff = 1.2f;        ///< ジャンプ時の高さ補正係数
    [SerializeField]
    public float flyPersent = 70.0f;            ///< 飛行判定角率

    [SerializeField]
    public float tapCoeff = 1.5f;               ///< タップによる角度補正係数
    #endregion Variable

    #region Class-Variable
        [System.Serializable]
        public class RoutineParam : System.ICloneable
        {
            public int          useMask;                      ///< 利用中Mask
            public int          characterIndex;               ///< 利用中キャラクターIndex
            public bool         isSleepingMode;               ///< ブランコ所持待機
            public Vector3      entryPoint;                   ///< Entryポイントの座標
            public List<ThreshouldAction>       threshouldActions;  ///< SitStart到達時の条件(追加アクション)
            public Vector3      sitStartPoint;                ///< SitStartポイントの座標
            public Vector3      sitPoint;                     ///< Sitポイントの座標
            public float        sitTime;                      ///< Sit処理待ち時間(Secnod)
            public float        maxWaitTimeSec;               //!< パートナー待機可能時間
            public float        waitActionInterval;           //!< 待機モーション発火間隔

            // 静的領域のデータをCloneする
            public object Clone()
            {
                // Copies every value into a new instance, with new ThreshouldAction objects, so
                // that the point conversions in IsUsable never touch the serialized seat data.
                var clone = (RoutineParam)this.MemberwiseClone();
                var param = new RoutineParam();
                param.entryPoint = clone.entryPoint;

                param.threshouldActions = new List<ThreshouldAction>();
                for (var i = 0; i < clone.threshouldActions.Count; ++i)
                {
                    var action = new ThreshouldAction();
                    action.point = clone.threshouldActions[i].point;
                    action.anime = clone.threshouldActions[i].anime;
                    param.threshouldActions.Add(action);
                }

                param.sitStartPoint = clone.sitStartPoint;
                param.sitPoint = clone.sitPoint;
                param.sitTime = clone.sitTime;
                param.useMask = clone.useMask;
                param.characterIndex = clone.characterIndex;
                param.isSleepingMode = clone.isSleepingMode;
                param.maxWaitTimeSec = clone.maxWaitTimeSec;
                param.waitActionInterval = clone.waitActionInterval;

                return param;
            }
        }

        [System.Serializable]
        public class ThreshouldAction
        {
            public Vector3 point;           ///< 指定座標まで移動した際に
            public CharaAnime anime;        ///< 再生するアニメ番号
        }
        #endregion

        #region Function-MAINLOOP

        private System.Action onStop;                      ///< 停止時のdelegate

        public void PlayRandomSE()
        {
            if(m_actionSound != null)
            {
                m_actionSound.PlayForceRandomSE();
            }
        }

        /**
         * @brief   起動時
         */
        protected override void Awake()
        {
            base.Awake();

            //使用中マスク集合
            m_UseMask = 0;

            //パートナー待ちかどうか
            m_IsSleeping = false;

            //BaloncoView取得
            view = this.GetComponent<BalancoViewDouble>();

            //Parnter保有エリアを仮初期化
            for (int i = 0; i < MAX_DRARIVAN_COUNT; ++i)
            {
                m_AssignedCharacter.Add(new PartnerState());
            }
        }

        #endregion Function-MAINLOOP

        #region Function-PUBLIC

        /**
         * @brief   Finish関数を呼ぶ
         */
        public void Finish(int useMask, int index)
        {
            // Clears only the bits passed in. Example: mask 3 with useMask 1 leaves 2, so seat 1
            // stays taken.
            m_UseMask &= ~useMask;

            if (m_UseMask == 0)
            {
                // The wait-for-partner mode ends only when both seats are empty.
                m_IsSleeping = false;
            }

            // index must be 0 or 1, the size of the list built in Awake.
            m_AssignedCharacter[index].partner = null;
            m_AssignedCharacter[index].state = CharaState.NONE;
        }

        public override Vector3[] GetEntryPoints()
        {
            // Requires param to hold at least two entries, one per seat. The order matches the
            // entry point index used by IsBusyByEntryPoint.
            var points = new Vector3[]
            {
                param[0].entryPoint,
                param[1].entryPoint,
            };

            return RevisionTurn(points);
        }

        public override bool IsBusy()
        {
            return m_UseMask != 0;
        }

        public override bool IsAllBusy()
        {
            const int PATTERN1 = (1 << 0);
            const int PATTERN2 = (1 << 1);
            const int ALL = PATTERN1 | PATTERN2;

            // Reports full when both seat bits are set, or while a rider waits for a partner, even
            // if the other seat is free.
            return ((m_UseMask & ALL) == ALL) || m_IsSleeping;
        }

        public override bool IsBusyByEntryPoint(int entryPointIndex)
        {
            // Example: entry point 1 tests bit 2, so the answer depends only on seat 1.
            var judgeMask = 1 << entryPointIndex;
            var isBusy = (m_UseMask & judgeMask) != 0;

            return isBusy;
        }

        public override bool IsPlayingAnimation()
        {
            return this.IsAllBusy();
        }
        #endregion Function-PUBLIC

        /// <summary>
        /// ブランコで遊んでいるパートナーの対応(登録)
        /// </summary>
        /// <param name="chara">対象者</param>
        /// <param name="param">遊び方</param>
        public void Assign(CharacterState_Decoparts_BalancoDouble chara, RoutineParam param)
        {
            // Records the caller in its own seat and marks it as waiting; characterIndex comes
            // from the param that IsUsable returned.
            m_AssignedCharacter[param.characterIndex].partner = chara;
            m_AssignedCharacter[param.characterIndex].state = CharaState.WAIT;
        }

        /// <summary>
        /// パートナーの遊んでいるブランコを漕ぐ状態にする(each_view_infoの命題は不要)
        /// </summary>
        /// <param name="param"></param>
        public void SetRunMode(RoutineParam param)
        {
            // The phase is not changed if no one has been assigned to that seat.
            if (m_AssignedCharacter[param.characterIndex].partner != null)
            {
                m_AssignedCharacter[param.characterIndex].state = CharaState.RUN;
            }
        }

        /// <summary>
        /// 遊んでいる状態は？
        /// </summary>
        /// <param name="param">自分の遊び方</param>
        /// <returns>遊んでいるパートナーの状態</returns>
        public CharaState GetPartnerState(RoutineParam param)
        {
            // 1 - index reads the other seat, so it returns the state the partner registered.
            if (m_AssignedCharacter[1 - param.characterIndex].partner == null)
            {
                return CharaState.NONE;
            }

            return m_AssignedCharacter[1 - param.characterIndex].state;
        }

        /// <summary>
        /// 遊んでいるパートナー情報を渡す(each_view_infoの命題は不要)
        /// </summary>
        /// <param name="param">自分の遊び方</param>
        /// <returns>パートナー</returns>
        public CharacterState_Decoparts_BalancoDouble GetPartner(RoutineParam param)
        {
            // Returns null while the other seat has no registered rider.
            return m_AssignedCharacter[1 - param.characterIndex].partner;
        }

        /// <summary>
        /// 一方でも漕ぐ状態かを調べる
        /// </summary>
        /// <returns></returns>
        private bool IsRunning()
        {
            // True if any seat, including the caller's own, is pedalling.
            foreach (var state in m_AssignedCharacter)
            {
                if (state.state == CharaState.RUN)
                {
                    return true;
                }
            }
            return false;
        }

        public void RequestHeartAnimation()
        {
            // The heart animation starts only when enabled and assigned, and it is not restarted
            // while it plays.
            if(m_IsHeartAnimationEnable && m_HeartAnimation != null && !m_HeartAnimation.isPlaying)
            {
                m_HeartAnimation.Play();
            }
        }

        class PartnerState
        {
            public CharacterState_Decoparts_BalancoDouble partner;
            public CharaState state;
        }
        #region Function-MANAGER

        /**
         * @brief   利用可能状態かの確認
         */
        protected override Param IsUsable(Character chara)
        {
            // The character's offset from the swing is tested against each seat's turned entry
            // point in turn. The first seat that passes wins, so seat 0 is preferred when the
            // character is near both.
            var distance = chara.transform.localPosition - this.transform.localPosition;
            for (var i = 0; i < param.Length; ++i)
            {
                // A waiting first rider blocks every seat; the check sits inside the loop, so the
                // loop ends with null.
                if (m_IsSleeping)
                {
                    continue;
                }

                // Skips a taken seat, and refuses every seat while anyone is pedalling, so no one
                // joins a swing in motion.
                if (this.IsBusyByEntryPoint(i) || this.IsRunning())
                {
                    continue;
                }

                var reviseEntryPoint = RevisionTurn(param[i].entryPoint);
                var diff = reviseEntryPoint - distance;
                if (diff.sqrMagnitude > ENTRY_DISTANCE_LIMIT_SQR) // 近くにいない
                {
                    continue;
                }

                bool sleepingMode = false;
                if (i == 0 && !this.IsBusy())
                {
                    // Only a first rider on an empty swing can choose to wait. Range(0, 100)
                    // returns 0 to 99, and values 81 to 99 pass, which is a 19% chance.
                    sleepingMode = UnityEngine.Random.Range(0, 100) > 80;
                }

                // パラメータにする
                var clone = (RoutineParam)param[i].Clone();
                // Converts the clone's points with TransformPoint; the serialized seat data keeps
                // its original values.
                clone.entryPoint = TransformPoint(clone.entryPoint);
                clone.sitStartPoint = TransformPoint(clone.sitStartPoint);
                clone.sitPoint = TransformPoint(clone.sitPoint);

                for (int j = 0; j < clone.threshouldActions.Count; ++j)
                {
                    clone.threshouldActions[j].point = TransformPoint(clone.threshouldActions[j].point);
                }

                // Index and bit are set here and not taken from the inspector, so Finish, Assign
                // and the partner queries get the right seat. Example: i = 1 gives useMask 2.
                clone.characterIndex = i;
                clone.useMask = 1 << i;
                clone.isSleepingMode = sleepingMode;
                m_UseMask |= clone.useMask;
                // Assigned on every success; a seat-1 rider writes false, but one only gets here
                // when no wait was active.
                m_IsSleeping = sleepingMode;

                return CreateParam(CharacterState.Decoparts_BalancoDouble, clone);
            }

            return null;
        }

        /// <summary>
        /// ぶらんこの角度をセットする。
        /// </summary>
        /// <param name="angle">角度[度数]</param>
        /// <returns>キャラクター座標位置情報[左、右、各(Front/Side)]</returns>
        public BalancoViewDouble.CharaPosition SetBoardAngle(float angle)
        {
            return view.SetSitBoardTransform(angle);
        }

        public float GetBoardAngle()
        {
            // Reads the board angle back from the view, not from the pendulum state below.
            return view.GetAngle();
        }

        public Vector3 GetSitupOffset()
        {
            return RevisionTurn(situpOffset);
        }

        public void SetParam(float angle, float angularSpeed)
        {
            this.angle = angle;
            this.angularSpeed = angularSpeed;
        }

        public bool IsStoped()
        {
            // Exact zero works because Update writes 0 to both values when it finishes settling.
            return (angle == 0) && (angularSpeed == 0);
        }

        public void Deceleate(System.Action onStop = null)
        {
            deceleate = true;
            if (onStop != null)
            {
                // Callbacks are added here and cleared once the swing stops.
                this.onStop += onStop;
            }
        }

        /**
         * @brief   ゲーム処理
         */
        protected override void Update()
        {
            base.Update();

            // 減速中
            if (deceleate)
            {
                const int CALC = 8;
                // Eight substeps per frame, each covering Time.deltaTime / 8 * timeScale of
                // simulated time.
                float deltaTime = Time.deltaTime / CALC * timeScale;
                bool isEnd = false;

                // 一定範囲内に入ってたら停止
                if (Mathf.Abs(angle) < exitAngular && Mathf.Abs(angularSpeed) < exitAngularSpeed)
                {
                    isEnd = true;
                }
                else
                {
                    for (var i = 0; i < CALC; ++i)
                    {
                        angle += angularSpeed * deltaTime;

                        var recoveryForce = 0.0f;
                        if (angle > 0)
                        {
                            recoveryForce = -angularForce;
                        }
                        else
                        {
                            recoveryForce = angularForce;
                        }
                        // Force opposing the speed means the board is moving away from zero, so
                        // braking is multiplied by deceleForceMultipier. Example: angle -5, speed
                        // -12 gives force 0.1, which becomes 0.2.
                        if (angularSpeed * recoveryForce < 0)
                        {
                            recoveryForce *= this.deceleForceMultipier;
                        }

                        angularSpeed += recoveryForce * deltaTime;

                        angularSpeed = Mathf.Clamp(angularSpeed, -maxAngularSpeed, maxAngularSpeed);
                    }
                }

                // 角度らのセット
                SetBoardAngle(angle);

                // Reached once |angle| < exitAngular and |speed| < exitAngularSpeed. The state is
                // zeroed after the last angle is drawn, so IsStoped turns true.
                if (isEnd)
                {
                    angle = 0;
                    angularSpeed = 0;
                    deceleate = false;

                    var stopHandler = this.onStop;
                    this.onStop = null;
                    if (stopHandler != null)
                    {
                        stopHandler();
                    }
                }
            }
        }
        #endregion Function-MANAGER
    }
