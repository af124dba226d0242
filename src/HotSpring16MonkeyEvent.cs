//--------------------------------------------------------------
// 園内の温泉に入るさるのデコパーツ
//--------------------------------------------------------------
using UnityEngine;
using System.Collections.Generic;
using System;
using ServerDataDefine;
using System.Linq;

/// <summary>
/// 温泉イベントさるのデコパーツ
/// </summary>
public class HotSpring16MonkeyEvent : DecopartsManager
{
    #region 内部クラス

    /// <summary>
    /// ルーチンパラメータ
    /// </summary>
    [Serializable]
    public class RoutineParam
    {
        /// <summary>
        /// 行動の確率
        /// </summary>
        public int actionPercent;

        /// <summary>
        /// 行動タイプ
        /// </summary>
        public ACTION_TYPE actionType;
    }

    /// <summary>
    /// 行動タイプ
    /// </summary>
    public enum ACTION_TYPE
    {
        /// <summary>
        /// 設定無し
        /// </summary>
        NONE = -2,
        /// <summary>
        /// 待機
        /// </summary>
        WAIT = -1,
        /// <summary>
        /// 座る
        /// </summary>
        SIT = 0,

        /// <summary>
        /// MAX is 1, one past SIT, so it gives the number of action types that index
        /// m_ActionParamList from zero.
        /// </summary>
        MAX,
    }

    /// <summary>
    /// 行動用変数
    /// </summary>
    [Serializable]
    public class ActionParam : ICloneable
    {
        /// <summary>
        /// 行動タイプ
        /// </summary>
        public ACTION_TYPE actionType;

        /// <summary>
        /// 行動ポイントのリスト
        /// </summary>
        public List<Vector3> actionPointList;

        /// <summary>
        /// アクション最小時間;
        /// </summary>
        public float minActionTime;

        /// <summary>
        /// アクション最大時間
        /// </summary>
        public float maxActionTime;

        #region 関数

        /// <summary>
        /// 入力したポジションのコピーを行い、戻り値として返す
        /// </summary>
        /// <param name="pos">使用するポジション</param>
        /// <returns>クローンした各ポジション</returns>
        static Vector3 PosClone(Vector3 pos)
        {
            // Vector3 is a struct, so this builds an equal, independent value from the three
            // components.
            return new Vector3(pos.x, pos.y, pos.z);
        }

        /// <summary>
        /// 現在のインスタンスの複製である新しいオブジェクトを作成します。
        /// </summary>
        /// <returns>現在の変数のクローン</returns>
        public object Clone()
        {
            // MemberwiseClone copies actionType and both times, but the clone would share the list
            // reference with the original, so the next line gives it a fresh list.
            ActionParam cloneObj = (ActionParam)this.MemberwiseClone();
            cloneObj.actionPointList = new List<Vector3>();

            // Copying point by point means a caller that edits or adds points on the clone leaves
            // the serialized list on this component unchanged.
            foreach (Vector3 pos in this.actionPointList)
            {
                cloneObj.actionPointList.Add(PosClone(pos));
            }

            return cloneObj;
        }

        #endregion
    }

    #endregion

    #region 外部変数
    /// <summary>
    /// 開始位置
    /// </summary>
    [SerializeField]
    public Vector3 m_EntryPoint;
    #endregion

    #region 内部変数

    /// <summary>
    /// モンキーが使われているかのフラグ
    /// </summary>
    private bool m_IsUsing;
    /// <summary>
    /// 一つ前のステータス
    /// </summary>
    private HotSpring16MonkeyEventUtil.STATE m_PrevState;
    /// <summary>
    /// 大きい子猿のちっさいアニメーション
    /// </summary>
    public exSpriteAnimation MonkeyBigHeadAnime;
    /// <summary>
    ///小さい子猿のちっさいアニメーション
    /// </summary>
    public exSpriteAnimation MonkeySmallHeadAnime;
    /// <summary>
    ///大きい子猿の体
    /// </summary>
    public GameObject MonkeyBigHide;
    /// <summary>
    ///小さい子猿の体
    /// </summary>
    public GameObject MonkeySmallHide;
    /// <summary>
    /// 大きい子猿の体
    /// </summary>
    public GameObject[] MonkeyBigBody;
    /// <summary>
    /// 小さい子猿の体
    /// </summary>
    public GameObject[] MonkeySmallBody;
    /// <summary>
    /// 大きい子猿のしぶき
    /// </summary>
    public ParticleEmitter MonkeyBigSplash;
    /// <summary>
    /// 小さい子猿のしぶき
    /// </summary>
    public ParticleEmitter MonkeySmallSplash;
    /// <summary>
    /// 波紋パーティクルのプレハブ
    /// </summary>
    public ParticleEmitter RipplePrefab;
    /// <summary>
    /// なかにゃんのしぶき
    /// </summary>
    public ParticleEmitter DrarivanSplash;
    /// <summary>
    /// モンキーのオブジェクトが表示されているか
    /// </summary>
    private bool m_Visible;
    /// <summary>
    /// 開始からの時間
    /// </summary>
    private float m_TimeStart;
    /// <summary>
    /// 大きい子猿のアニメーション
    /// </summary>
    private float m_MonkeyBigTime;
    /// <summary>
    /// 大きい子猿のアニメーション
    /// </summary>
    private float m_MonkeyBigIndexTime;
    /// <summary>
    /// 大きい子猿のアニメーション
    /// </summary>
    private int m_MonkeyBigIndex;
    /// <summary>
    /// 小さい子猿のアニメーション
    /// </summary>
    private float m_MonkeySmallTime;
    /// <summary>
    /// 小さい子猿のアニメーション
    /// </summary>
    private float m_MonkeySmallIndexTime;
    /// <summary>
    /// 小さい子猿のアニメーション
    /// </summary>
    private int m_MonkeySmallIndex;
    /// <summary>
    /// オンオブジェクトリスト
    /// </summary>
    private List<exSprite> m_OnSprite = new List<exSprite>();
    /// <summary>
    /// オフオブジェクトリスト
    /// </summary>
    private List<exSprite> m_OffSprite = new List<exSprite>();
    /// <summary>
    /// 最大時間
    /// </summary>
    private float m_TimeMax = 0.5f;
    /// <summary>
    /// 波紋パーティクル発生までの時間
    /// </summary>
    private float m_RippleTime;
    /// <summary>
    /// 波紋パーティクルのポジション
    /// </summary>
    private Vector3 m_RipplePos = Vector3.zero;
    /// <summary>
    /// ゴーストカラー時
    /// </summary>
    private Color m_GhostColor = new Color(1.0f, 1.0f, 1.0f, 1.0f);
    /// <summary>
    /// 透明時
    /// </summary>
    private Color m_AlphaColor = new Color(1.0f, 1.0f, 1.0f, 0.0f);
    /// <summary>
    /// ルーチンパラメータ
    /// </summary>
    [SerializeField]
    private List<RoutineParam> m_ParamList;

    #region 状態管理用

    /// <summary>
    /// 行動パラメータ
    /// </summary>
    [SerializeField]
    public List<ActionParam> m_ActionParamList;
    /// <summary>
    /// 現在状態のゲッター
    /// </summary>
    private HotSpring16MonkeyEventUtil.STATE m_NowState
    {
        get
        {
            // The state is read from the shared event utility on every access, so it can change
            // between frames; Update compares it with m_PrevState to detect level changes.
            return HotSpring16MonkeyEventUtil.GetRewardState();
        }
    }
    /// <summary>
    /// レベル４
    /// </summary>
    private HotSpring16MonkeyEventUtil.STATE LEVEL4
    {
        get
        {
            return HotSpring16MonkeyEventUtil.STATE.LEVEL4;
        }
    }
    /// <summary>
    /// レベル５
    /// </summary>
    private HotSpring16MonkeyEventUtil.STATE LEVEL5
    {
        get
        {
            return HotSpring16MonkeyEventUtil.STATE.LEVEL5;
        }
    }
    #endregion

    #endregion

    #region デコパーツインターフェース
    public override Vector3[] GetEntryPoints()
    {
        // While a character is using the spot, no entry point is offered, so only one character
        // can be sent here at a time.
        if (this.m_IsUsing)
        {
            return null;
        }
        //　LEVEL５のみ
        if (this.m_NowState != LEVEL5) {
            return null;
		}
        // The single entry point goes through RevisionTurn so it follows the part's turned state.
        return RevisionTurn(new Vector3[] { m_EntryPoint });
    }
    public Vector3 GetEntryPoint()
    {
        // Unlike GetEntryPoints, this returns the entry point converted by TransformPoint and
        // ignores both use and level.
        return TransformPoint(m_EntryPoint);
    }
    public ObjectManager GetObjectManager()
    {
        return objManager;
    }
    public override bool IsBusy()
    {
        // Every busy query on this class comes down to m_IsUsing, which IsUsable sets and Finish
        // clears.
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
    #endregion

    #region 関数
    /// <summary>
    /// 大きい子猿の着ぐるみを変更する
    /// </summary>
    /// <param name="index">着ぐるみインデックス</param>
    private void UpdateBigBody(int index)
    {
        // All bodies are hidden first, so at most one stays active afterwards.
        for (int i = 0; i < MonkeyBigBody.Length; ++i)
        {
            this.MonkeyBigBody[i].SetActive(false);
        }
        // An out-of-range index leaves every body hidden; for example, index 3 with three bodies
        // shows none.
        if (index >= 0 && index < MonkeyBigBody.Length)
        {
            this.MonkeyBigBody[index].SetActive(true);
        }
    }
    /// <summary>
    /// 小さい子猿の着ぐるみを変更する
    /// </summary>
    /// <param name="index">着ぐるみインデックス</param>
    private void UpdateSmallBody(int index)
    {
        for (int i = 0; i < MonkeySmallBody.Length; ++i)
        {
            this.MonkeySmallBody[i].SetActive(false);
        }
        if (index >= 0 && index < MonkeySmallBody.Length)
        {
            this.MonkeySmallBody[index].SetActive(true);
        }
    }
    /// <summary>
    /// 終了する
    /// </summary>
    public void Finish()
    {
        // Clearing m_Visible does not hide the sprites at once; ExecHide then fades them out from
        // the current m_TimeStart over the following frames.
        this.m_IsUsing = false;
        this.m_Visible = false;
        // With false, ObjectReset only restores the head clips and the first body frame.
        ObjectReset(false);
    }
    protected override void Awake()
    {
        base.Awake();
        // The ON and OFF sprite lists must be filled before Initialize runs, since Initialize sets
        // their colors.
        Transform trans = this.transform.FindChild("Objects/Base/ON");
        if (trans != null)
        {
            GetSprite(m_OnSprite, trans);
        }
        trans = this.transform.FindChild("Objects/Base/OFF");
        if (trans != null)
        {
            GetSprite(m_OffSprite, trans);
        }
        // 初期化
        Initialize();
    }
    protected override void Update()
    {
        base.Update();
       
        //　GameSceneから参照されていないなら、初期化する
        if (objManager != null &&
            !objManager.IsFixed())
        {
            // While the object manager is not fixed, everything is re-initialized every frame, so
            // fades and timers only run once placement is fixed.
            Initialize();
        }
        //　LV5になったとき
        if (this.m_PrevState != LEVEL5 && this.m_NowState == LEVEL5)
        {
            // This runs only on the frame the state first becomes LEVEL5, because m_PrevState
            // still holds the previous frame's state.
            this.ObjectReset(false);
        }
        // LV4になったとき
        if (this.m_PrevState != LEVEL4 && this.m_NowState == LEVEL4)
        {
            this.ObjectReset(false);
        }
        //　GameSceneで参照されているなら
        if (objManager != null &&
            objManager.IsFixed())
        {
            //　見えるなら
            ExecVisible();
            //　見えないなら
            ExecHide();
            // モンキーのアニメーション処理
            this.ExecMonkeyAnime();
            // 波紋エフェクト処理
            this.ExecRipple();
        }
        // Stored last so the next frame's edge checks compare against this frame; ExecVisible and
        // ExecHide each return early for the other m_Visible value, so only one of them acts per
        // frame.
        this.m_PrevState = this.m_NowState;
    }
    /// <summary>
    /// 波紋パーティクル出現フラグを立てる
    /// </summary>
    /// <param name="pos">発生位置</param>
    public void CreateRipple(Vector3 pos)
    {
        // 2秒後に発生するように
        this.m_RippleTime = 2.0f;
        // Calling again before the ripple fires restarts the 2 second wait and replaces the
        // position, so at most one ripple is pending; the position is shifted 0.1 toward negative
        // z.
        this.m_RipplePos = pos + new Vector3(0.0f, 0.0f, -0.1f);
    }
    /// <summary>
    /// 波紋アップデート
    /// </summary>
    private void ExecRipple()
    {
        // The timer fires once when it crosses zero; afterwards it stays at or below zero until
        // CreateRipple sets it again.
        if (this.m_RippleTime > 0.0f)
        {
            this.m_RippleTime -= Time.deltaTime;
            if (this.m_RippleTime <= 0.0f)
            {
                this.RippleEffect(this.m_RipplePos);
            }
        }
    }
    /// <summary>
    /// 波紋発生させる
    /// </summary>
    /// <param name="pos">発生位置</param>
    private void RippleEffect(Vector3 pos)
    {
        // 波紋の発生
        if (RipplePrefab == null)
        {
            return;
        }
        // A new emitter instance is created for each ripple, and no reference to it is kept here.
        ParticleEmitter ripple = UnityEngine.Object.Instantiate(RipplePrefab) as ParticleEmitter;
        if (ripple != null)
        {
            ripple.transform.localPosition = Vector3.zero;
            // The world position is set after the local one, so the world position is what ends up
            // applied.
            ripple.transform.position = pos;
        }
    }
    /// <summary>
    /// 見えさせる
    /// </summary>
    private void ExecVisible()
    {
        // 見えさせるのでない場合終わる
        if (!m_Visible)
        {
            return;
        }
        // 時間算出
        m_TimeStart += Time.deltaTime;
        // 最大値調整
        if (m_TimeStart >= m_TimeMax)
        {
            // m_TimeStart is clamped to m_TimeMax (0.5 s), so the blend ratio stays within 0 to 1.
            m_TimeStart = m_TimeMax;
        }
        // マテリアル変更:遷移
        for (int i = 0; i < m_OffSprite.Count; i++)
        {
            // OFF sprites fade from opaque white to transparent while ON sprites fade in; for
            // example, 0.25 s into the fade the ratio is 0.5 and both groups are at alpha 0.5.
            m_OffSprite[i].color =
                Color.Lerp(
                    Color.white,
                    m_AlphaColor,
                    m_TimeStart / m_TimeMax);
        }
        for (int i = 0; i < m_OnSprite.Count; ++i)
        {
            // 透明から表示へ
            m_OnSprite[i].color = Color.Lerp(
                m_AlphaColor,
                Color.white,
                m_TimeStart / m_TimeMax);
            // レベル4は透明
            if (this.m_NowState == HotSpring16MonkeyEventUtil.STATE.LEVEL4)
            {
                // In LEVEL4 the ON sprites are forced transparent after the blend, so only the OFF
                // fade shows.
                m_OnSprite[i].color = m_AlphaColor;
            }
        }
    }
    /// <summary>
    /// 見えなくさせる
    /// </summary>
    private void ExecHide()
    {
        // 見えなくさせるのでないなら終わる
        if (m_Visible)
        {
            return;
        }
        // 時間算出
        m_TimeStart -= Time.deltaTime;
        // 最小値調整
        if (m_TimeStart <= 0.0f)
        {
            // Clamping at zero makes the ratio 0, which leaves OFF sprites opaque and ON sprites
            // transparent once the hide finishes.
            m_TimeStart = 0.0f;
        }
        // マテリアル変更:遷移
        for (int i = 0; i < m_OffSprite.Count; i++)
        {
            // This reverses ExecVisible: as m_TimeStart falls from 0.5 to 0, OFF sprites return to
            // opaque and ON sprites fade out.
            m_OffSprite[i].color =
                Color.Lerp(
                    Color.white,
                    m_AlphaColor,
                    m_TimeStart / m_TimeMax);
            // Lv4は透明
            if (this.m_NowState == HotSpring16MonkeyEventUtil.STATE.LEVEL4)
            {
                // In LEVEL4 both sprite groups are held transparent, so neither shows at that
                // level.
                this.m_OffSprite[i].color = this.m_AlphaColor;
            }
        }
        for (int i = 0; i < m_OnSprite.Count; ++i)
        {
            //100%から0%の透明へ
            this.m_OnSprite[i].color = Color.Lerp(
                m_AlphaColor,
                Color.white,
                m_TimeStart / m_TimeMax);
            // Lv4は透明
            if (this.m_NowState == HotSpring16MonkeyEventUtil.STATE.LEVEL4)
            {
                this.m_OnSprite[i].color = this.m_AlphaColor;
            }
        }
    }
    /// <summary>
    /// ポジションが変わったときの処理
    /// </summary>
    protected override void OnChangePosition()
    {
        // Moving or turning the part drops any use in progress and restarts fades and timers from
        // the current level.
        Initialize();
    }
    /// <summary>
    /// 反転したときの処理
    /// </summary>
    protected override void OnChangeTurn()
    {
        Initialize();
    }
    /// <summary>
    /// 反転処理(何もしない)
    /// </summary>
    public override void OnObjectTurn()
    {

    }
    /// <summary>
    /// 初期化
    /// </summary>
    private void Initialize()
    {
        m_IsUsing = false;
        m_Visible = false;
        m_TimeStart = 0.0f;
        // Each monkey waits a random 1 to 2 seconds before its first smile-and-splash cycle, and
        // the two waits are drawn separately so the monkeys can start at different times.
        m_MonkeyBigTime = UnityEngine.Random.Range(1.0f, 2.0f);
        m_MonkeySmallTime = UnityEngine.Random.Range(1.0f, 2.0f);
        m_MonkeyBigIndexTime = 0.0f;
        m_MonkeyBigIndex = 0;
        m_MonkeySmallIndexTime = 0.0f;
        m_MonkeySmallIndex = 0;
        m_RippleTime = 0.0f;
        m_RipplePos = Vector3.zero;
        // アニメーションリセット
        AnimeReset();
        // レベル2,3なら
        if (m_NowState == HotSpring16MonkeyEventUtil.STATE.LEVEL2 ||
            m_NowState == HotSpring16MonkeyEventUtil.STATE.LEVEL3)
        {
            // In LEVEL2 and LEVEL3 the scene starts fully shown, with m_TimeStart at the maximum
            // so a later hide fades from full.
            m_TimeStart = m_TimeMax;
            m_Visible = true;
        }
        // 設定
        for (int i = 0; i < m_OnSprite.Count; ++i)
        {
            // ON sprites start transparent, except in LEVEL2 and LEVEL3, where they start as
            // m_GhostColor, which is opaque white.
            m_OnSprite[i].color = m_AlphaColor;
            if (m_NowState == HotSpring16MonkeyEventUtil.STATE.LEVEL2 ||
                m_NowState == HotSpring16MonkeyEventUtil.STATE.LEVEL3)
            {
                m_OnSprite[i].color = m_GhostColor;
            }
        }

        // 設定
        for (int i = 0; i < m_OffSprite.Count; ++i)
        {
            // OFF sprites start opaque only in LEVEL1 and LEVEL5; in any other state they start
            // transparent.
            m_OffSprite[i].color = m_AlphaColor;
            if (m_NowState == HotSpring16MonkeyEventUtil.STATE.LEVEL1 ||
                m_NowState == HotSpring16MonkeyEventUtil.STATE.LEVEL5)
            {
                m_OffSprite[i].color = m_GhostColor;
            }
        }

        // パーティクルクリア
        if (MonkeyBigSplash != null) {
            // Clearing the particles removes splash drops still on screen from before the reset.
            MonkeyBigSplash.ClearParticles();
        }
        if (MonkeySmallSplash != null) {
            MonkeySmallSplash.ClearParticles();
        }
    }
    /// <summary>
    /// なかにゃん出現
    /// </summary>
    public void StartVisible()
    {
        // The fade restarts only when hidden, so a repeated call cannot jump a fade that is
        // already under way back to zero.
        if (!this.m_Visible)
        {
            this.m_TimeStart = 0.0f;
            this.m_Visible = true;
        }
    }
    protected override DecopartsManager.Param IsUsable(Character chara)
    {
        // Returns null while in use or outside LEVEL5, matching GetEntryPoints, so characters are
        // only accepted when an entry point is offered.
        if (this.IsAllBusy())
        {
            return null;
        }
        //　LEVEL５でないなら
        if (this.m_NowState != LEVEL5)
        {
            return null;
        }
        //　距離を算出して、ポジションが一致していないのならnull
        Vector3 distance = chara.transform.localPosition - this.transform.localPosition;
        // The character's offset from the part is compared with the turned entry point using the
        // full 3D squared distance; a character that passes marks the spot in use until Finish
        // runs.
        if ((RevisionTurn(m_EntryPoint) - distance).sqrMagnitude > ENTRY_DISTANCE_LIMIT_SQR)
        {
            return null;
        }
        //　使っている事にする
        this.m_IsUsing = true;
        //　言語共通デコパグループパラメータを作成
        var param =
            new DecopartsManager.Param(
                this,
                this,
                CharacterState.EventBreedHotSpring16Monkey_Free);

        //　言語固有デコパグループパラメータを作成
        return CreateParam(
            CharacterState.EventBreedHotSpring16Monkey_Free,
            param);
    }
    /// <summary>
    /// アニメーションが可能か
    /// </summary>
    /// <returns>可能か</returns>
    public override bool IsAnimationEnable()
    {
        // Animation is allowed only while no character uses the spot.
        return !this.IsBusy();
    }
    /// <summary>
    /// アニメーションを再生する
    /// </summary>
    public void PlayTapAnimation()
    {
        if (!m_IsUsing && this.m_NowState == LEVEL5) {
            // The tap clip plays on the Animation component only when the spot is free and the
            // level is LEVEL5.
            this.GetComponent<Animation>().Play("DecopartsTap");
        }
    }

    #endregion

    #region パブリック関数

    /// <summary>
    /// 使われていないキャラクター用のCachedActionPerを作成
    /// </summary>
    private Dictionary<int, ACTION_TYPE> m_CachedActionPer;

    /// <summary>
    /// 使われていないキャラクター用のCachedActionPerを作成
    /// </summary>
    /// <param name="prevActionType">前回の行動の種類</param>
    /// <returns>次回の種類</returns>
    public ACTION_TYPE GetNextAction(ACTION_TYPE prevActionType)
    {
        // The lookup is built on the first call only, so later changes to m_ParamList are not
        // picked up.
        if (this.m_CachedActionPer == null)
        {
            this.m_CachedActionPer = new Dictionary<int, ACTION_TYPE>();

            var totalIndex = 0;
            m_ParamList.ForEach(o =>
                {
                    for (var i = 0; i < o.actionPercent; i++)
                    {
                        // Each RoutineParam fills actionPercent consecutive keys with its type;
                        // for example, SIT with 70 and WAIT with 30 give keys 0 to 69 for SIT and
                        // 70 to 99 for WAIT.
                        this.m_CachedActionPer.Add(totalIndex, o.actionType);
                        totalIndex++;
                    }
                });
        }

        //　ランダムな値
        int random = 0;
        //　選ばれた数値が同じ場合は、再抽選
        do
        {
            // Random.Range with ints excludes the upper bound, so keys 0 to Count-1 are drawn and
            // each type is picked in proportion to its actionPercent; a draw equal to
            // prevActionType is repeated, so in the example above a previous SIT always yields
            // WAIT.
            random = UnityEngine.Random.Range(0, this.m_CachedActionPer.Count);
        } while (this.m_CachedActionPer[random] == prevActionType);
        return this.m_CachedActionPer[random];
    }
    /// <summary>
    /// オブジェクトをリセットする
    /// </summary>
    /// <param name="reset">すぐに消すか</param>
    public void ObjectReset(bool reset = false)
    {
        // The head clips and body frames go back to their idle state in both modes.
        AnimeReset();
        //　フラグ立てておく
        if (reset)
        {
            // With reset true, hiding starts with m_TimeStart at the maximum, so ExecHide runs the
            // whole 0.5 s fade-out from a fully shown state.
            m_Visible = false;
            m_TimeStart = m_TimeMax;
        }
    }
    /// <summary>
    /// 行動名からパラメータを取得する
    /// </summary>
    /// <param name="type">取得するタイプ</param>
    /// <returns>取得したパラメータ</returns>
    public ActionParam GetActionParam(ACTION_TYPE type)
    {
        // The list is indexed by the enum value, so SIT (0) reads element 0; the clone lets the
        // caller change its points without touching the serialized entry.
        return (ActionParam)(m_ActionParamList[(int)type].Clone());
    }
    /// <summary>
    /// アニメーションをリセットする
    /// </summary>
    public void AnimeReset()
    {
        if (MonkeyBigHeadAnime != null)
        {
            // Plays the plain head clips and shows body frame 0 of each monkey.
            MonkeyBigHeadAnime.Play("HOTSPRING16MONKEYEVENT_big_head");
        }
        if (MonkeySmallHeadAnime != null)
        {
            MonkeySmallHeadAnime.Play("HOTSPRING16MONKEYEVENT_small_head");
        }
        this.UpdateBigBody(0);
        this.UpdateSmallBody(0);
    }
    /// <summary>
    /// モンキーのアニメーション処理
    /// </summary>
    private void ExecMonkeyAnime()
    {
        // 見えないなら終了
        if (!this.m_Visible)
        {
            // Timers do not advance while hidden, so each monkey resumes its countdown where it
            // stopped.
            return;
        }
        // 一定時間経ったら
        m_MonkeyBigTime -= Time.deltaTime;
        // Once the wait ends, the timer is held at zero, the smile clip plays, and the body frame
        // advances every 0.15 s of accumulated time.
        if (m_MonkeyBigTime <= 0.0f)
        {
            m_MonkeyBigTime = 0.0f;
            m_MonkeyBigIndexTime += Time.deltaTime;
            if (this.MonkeyBigHeadAnime != null)
            {
                this.MonkeyBigHeadAnime.Play("HOTSPRING16MONKEYEVENT_big_head_smile");
            }
            if (m_MonkeyBigIndexTime >= 0.15f)
            {
                m_MonkeyBigIndexTime = 0.0f;
                // 何フレームか経ったら次のアニメーションへ
                m_MonkeyBigIndex++;
                // The splash is emitted once per cycle, on the step to frame 1; with three body
                // frames, frame 1 and the splash come at 0.15 s, frame 2 at 0.30 s, and the index
                // wraps to 0 at 0.45 s with a new 1 to 2 second wait.
                if (m_MonkeyBigIndex == 1 && MonkeyBigSplash != null)
                {
                    MonkeyBigSplash.Emit();
                }
                if (m_MonkeyBigIndex >= MonkeyBigBody.Length)
                {
                    m_MonkeyBigIndex = 0;
                    m_MonkeyBigTime = UnityEngine.Random.Range(1.0f, 2.0f);
                }
            }
        }
        else
        {
            // During the wait the plain head clip is played each frame.
            if (this.MonkeyBigHeadAnime != null)
            {
                this.MonkeyBigHeadAnime.Play("HOTSPRING16MONKEYEVENT_big_head");
            }
        }

        // 一定時間経ったら
        m_MonkeySmallTime -= Time.deltaTime;
        // The small monkey runs the same cycle as the big one on its own timers, so the two move
        // independently.
        if (m_MonkeySmallTime <= 0.0f)
        {
            m_MonkeySmallTime = 0.0f;
            m_MonkeySmallIndexTime += Time.deltaTime;
            if (this.MonkeySmallHeadAnime != null)
            {
                this.MonkeySmallHeadAnime.Play("HOTSPRING16MONKEYEVENT_small_head_smile");
            }
            if (m_MonkeySmallIndexTime >= 0.15f)
            {
                m_MonkeySmallIndexTime = 0.0f;
                // 何フレームか経ったら次のアニメーションへ
                m_MonkeySmallIndex++;
                if (m_MonkeySmallIndex == 1 && MonkeySmallSplash != null)
                {
                    MonkeySmallSplash.Emit();
                }
                if (m_MonkeySmallIndex >= MonkeySmallBody.Length)
                {
                    m_MonkeySmallIndex = 0;
                    m_MonkeySmallTime = UnityEngine.Random.Range(1.0f, 2.0f);
                }
            }
        }
        else
        {
            if (this.MonkeySmallHeadAnime != null)
            {
                this.MonkeySmallHeadAnime.Play("HOTSPRING16MONKEYEVENT_small_head");
            }
        }
        // The body frames are applied from the current indices on every visible frame.
        this.UpdateBigBody(m_MonkeyBigIndex);
        this.UpdateSmallBody(m_MonkeySmallIndex);
    }

    /// <summary>
    /// このObjectにあるSpriteコンポーネントの取得
    /// </summary>
    /// <param name="list">登録するリスト</param>
    /// <param name="trans">孫に当たるTransform</param>
    private void GetSprite(List<exSprite> list, Transform trans)
    {
        Transform bufTrans = null;
        exSprite sprite = null;
        // Walks all descendants depth first and adds each exSprite it finds to the list in that
        // order.
        for (int i = 0; i < trans.childCount; i++)
        {
            bufTrans = trans.GetChild(i);
            if (bufTrans != null)
            {
                sprite = bufTrans.GetComponent<exSprite>();
            }
            if (sprite != null)
            {
                list.Add(sprite);
            }
            // Recursing into each child reaches grandchildren and deeper levels, not just direct
            // children.
            GetSprite(list, bufTrans);
        }
    }
    /// <summary>
    /// なかにゃんのしぶき
    /// </summary>
    public void DrarivanSplashEmit()
    {
        // Does nothing when no splash emitter is assigned.
        if (this.DrarivanSplash != null)
        {
            this.DrarivanSplash.Emit();
        }
    }

    #endregion
}
