/*
 * Drives a single-seat swing decoration. IsUsable admits one nearby character, marks the swing
 * busy and passes the character state a cloned RoutineParam whose points have been converted with
 * TransformPoint. That state moves the board through SetBoardAngle. To let the swing settle, the
 * caller seeds angle and speed with SetParam and then calls Deceleate. Update then steps a damped
 * pendulum until the board is nearly still, zeroes it, and runs the queued stop callbacks. Finish
 * clears the busy flag, and the sound methods play random voice clips when the swing has a face.
 */
using System.Collections.Generic;
using UnityEngine;

/**
 * @class   Balanco
 * @brief   ブランコクラス
 * @note    ブランコごとに機械管理をするため、DecopartsManager継承とする
 */
public class Balanco : DecopartsManager
{
    #region Variable
    BalancoView           view;    ///< ブランコのView部
    /// <summary>
    /// Set by a successful IsUsable and cleared only by Finish; every busy query below returns it.
    /// </summary>
    private bool          busy;    ///< 利用中

    [SerializeField]
    public RoutineParam     param;              ///< ルーチンパラメータ
    [SerializeField]
    public RoutineParam     rascalRoute;        ///< いたずら用ルーチンパラメータ
    [SerializeField]
    public bool             isFunassyi;         ///< ぶらんこの股間に顔があるか
    [SerializeField]
    public bool             isRascal;           ///< いたずら可能か
    [SerializeField]
    public float            jumpDecelerate;
    [SerializeField]
    public Vector3          situpOffset;
    [SerializeField]
    public float            flySpeed;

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

    [SerializeField] protected List<SoundManager.SE> tapSE;
    [SerializeField] protected List<SoundManager.SE> actionSE;
    [SerializeField] protected List<SoundManager.SE> swingSE;
    [SerializeField] private Renderer objectRenderer;

    /// <summary>
    /// State of the settling pendulum: angle in degrees and angular speed. Only Update advances
    /// them, and only while the decelerate flag is set.
    /// </summary>
    private bool  deceleate;      ///< 減速中
    private float angle;          ///< 角度
    private float angularSpeed;   ///< 角速度
    #endregion Variable

    #region Class-Variable
    [System.Serializable]
    public class RoutineParam : System.ICloneable
    {
        public Vector3 entryPoint;                      ///< Entryポイントの座標
        public List<ThreshouldAction> threshouldActions;  ///< SitStart到達時の条件(追加アクション)
        public Vector3 sitStartPoint;                   ///< SitStartポイントの座標
        public Vector3 sitPoint;                        ///< Sitポイントの座標
        public float sitTime;                           ///< Sit処理待ち時間(Secnod)
        public bool isFunassyi;                         ///< ぶらんこの股間に顔があるか
        public bool isRascal;                           ///< 悪ふざけクリック可能か

        // 静的領域のデータをCloneする
        public object Clone()
        {
            // Builds a fresh instance field by field rather than returning the shallow copy, so
            // that IsUsable can move points without changing the serialized param.
            var clone = (RoutineParam)this.MemberwiseClone();
            var param = new RoutineParam();
            param.entryPoint = clone.entryPoint;

            // Each action is copied into a new ThreshouldAction; sharing the objects would let
            // TransformPoint in IsUsable overwrite the configured points on every use.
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
            param.isFunassyi = isFunassyi;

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

    /**
     * @brief   起動時
     */
    protected override void Awake()
    {
        base.Awake();
        view = this.GetComponent<BalancoView>();
    }

    #endregion Function-MAINLOOP

    #region Function-PUBLIC

    public override Vector3[] GetEntryPoints()
    {
        // Offers one entry point only, so IsBusyByEntryPoint ignores its index.
        var points = new Vector3[]
        {
            RevisionTurn(param.entryPoint),
        };
        return points;
    }

    public override bool IsBusy()
    {
        return busy;
    }

    public override bool IsAllBusy()
    {
        return IsBusy();
    }

    public override bool IsPlayingAnimation()
    {
        return IsBusy();
    }

    public override bool IsBusyByEntryPoint(int entryPointIndex)
    {
        return IsBusy();
    }

    public void Finish()
    {
        // Must be called when the character leaves; otherwise the swing reports busy forever and
        // IsUsable rejects everyone.
        busy = false;
    }

    #endregion Function-PUBLIC

    #region Function-MANAGER

    /**
     * @brief   利用可能状態かの確認
     */
    protected override Param IsUsable(Character chara)
    {
        if (busy)
        {
            return null;
        }

        // 居ないと判断
        var distance = chara.transform.localPosition - this.transform.localPosition;

        // The character's offset from the swing is compared with the turned entry point; it counts
        // as near when the squared distance is within ENTRY_DISTANCE_LIMIT_SQR.
        var reviseEntryPoint = RevisionTurn(param.entryPoint);
        var diff = reviseEntryPoint - distance;
        if (diff.sqrMagnitude > ENTRY_DISTANCE_LIMIT_SQR) // 近くにいない
        {
            return null;
        }

        // パラメータにする
        var clone = (RoutineParam)param.Clone();
        // The points are converted with TransformPoint on the clone only. The threshold action
        // points below are converted the same way.
        clone.entryPoint = TransformPoint(clone.entryPoint);
        clone.sitStartPoint = TransformPoint(clone.sitStartPoint);
        clone.sitPoint = TransformPoint(clone.sitPoint);
        // The face and mischief flags are taken from the component itself, not from the clone.
        clone.isFunassyi = isFunassyi;
        clone.isRascal = isRascal;

        for (int i = 0; i < clone.threshouldActions.Count; ++i)
        {
            clone.threshouldActions[i].point = TransformPoint(clone.threshouldActions[i].point);
        }

        // The swing is claimed only after every check has passed, so a rejected character leaves
        // it free.
        busy = true;
        return CreateParam(CharacterState.Decoparts_Balanco, clone);
    }

    /// <summary>
    /// ぶらんこの角度をセットする。
    /// </summary>
    /// <param name="angle">角度[度数]</param>
    /// <returns>キャラクター座標位置情報[左、右、各(Front/Side)]</returns>
    public BalancoView.CharaPosition SetBoardAngle(float angle)
    {
        return view.SetSitBoardTransform(angle);
    }

    /// <summary>
    /// タップ時の処理
    /// </summary>
    public override void TapAction()
    {
        // With a face, each tap plays one tapSE clip chosen uniformly at random.
        if (this.isFunassyi)
        {
            // ランダムにボイスを取得
            var randomIdx = Random.Range(0, this.tapSE.Count);
            EL_Singleton<SoundManager>.GetInstance().Play(this.tapSE[randomIdx], -1);
        }

        // Only a swing marked for mischief passes the tap on to the base handling.
        if (this.isRascal)
        {
            base.TapAction();
        }
    }

    /// <summary>
    /// Greatダイスを持ってる時のアニメーションでランダムな鳴き声を鳴らす。（しかし現在は持ってない時も鳴く）
    /// </summary>
    public void PlayActionSE()
    {
        // Voices play only when the swing has a face and its renderer is visible to some camera,
        // so swings off screen stay silent.
        if (this.isFunassyi && this.objectRenderer.isVisible)
        {
            // ランダムにボイスを取得
            var randomIdx = Random.Range(0, this.actionSE.Count);
            EL_Singleton<SoundManager>.GetInstance().Play(this.actionSE[randomIdx], -1);
        }
    }

    /// <summary>
    /// ぶらんこを漕ぐ時にランダムな声を放つ。
    /// </summary>
    public void PlaySwingSE()
    {
        if (this.isFunassyi && this.objectRenderer.isVisible)
        {
            // ランダムにボイスを取得
            var randomIdx = Random.Range(0, this.swingSE.Count);
            // The randomly chosen clip is skipped if that same clip is still playing, which keeps
            // repeated swings from stacking one voice; a different clip can still overlap it.
            if (!EL_Singleton<SoundManager>.GetInstance().IsPlayingSE(this.swingSE[randomIdx]))
            {
                EL_Singleton<SoundManager>.GetInstance().Play(this.swingSE[randomIdx], -1);
            }
        }
    }

    public Vector3 GetSitupOffset()
    {
        return RevisionTurn(situpOffset);
    }

    /// <summary>
    /// Seeds the pendulum, typically before Deceleate, so that settling begins from the board's
    /// current motion.
    /// </summary>
    public void SetParam(float angle, float angularSpeed)
    {
        this.angle = angle;
        this.angularSpeed = angularSpeed;
    }

    public bool IsStoped()
    {
        // Exact zero comparison works because Update writes 0 to both values when it finishes
        // settling.
        return (angle == 0) && (angularSpeed == 0);
    }

    public void Deceleate(System.Action onStop = null)
    {
        deceleate = true;
        if (onStop != null)
        {
            // Callbacks are added, not replaced, and are removed once they have run.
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
            // Each frame is split into 8 substeps, and the simulated time is scaled by timeScale.
            // At 60 fps with timeScale 0.5, each substep advances about 0.0167 / 8 * 0.5 ≈ 0.00104
            // s.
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
                    // The restoring force always points toward angle zero, with magnitude
                    // angularForce.
                    if (angle > 0)
                    {
                        recoveryForce = -angularForce;
                    }
                    else
                    {
                        recoveryForce = angularForce;
                    }
                    // When the force opposes the current speed, the board is climbing away from
                    // zero, so braking is made stronger. Example: angle 10, speed 15 gives force
                    // -0.1, the product is negative, and the force becomes -0.1 * 2 = -0.2.
                    if (angularSpeed * recoveryForce < 0)
                    {
                        recoveryForce *= this.deceleForceMultipier;
                    }

                    angularSpeed += recoveryForce * deltaTime;

                    // Caps the speed at ±maxAngularSpeed after every substep.
                    angularSpeed = Mathf.Clamp(angularSpeed, -maxAngularSpeed, maxAngularSpeed);
                }
            }

            // 角度らのセット
            SetBoardAngle(angle);
            
            // Settling ends once |angle| < exitAngular and |speed| < exitAngularSpeed. The board
            // has already been drawn at its last angle, and the stored state is then snapped to
            // exactly zero.
            if (isEnd)
            {
                angle = 0;
                angularSpeed = 0;
                deceleate = false;

                if (this.onStop != null)
                {
                    // The callback list is cleared before it runs, so each callback fires on one
                    // stop only.
                    var callback = this.onStop;
                    this.onStop = null;
                    callback();
                }
            }
        }
    }
    #endregion Function-MANAGER
}
