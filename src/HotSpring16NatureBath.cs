//--------------------------------------------------------------
// 園内の温泉に入るさるのデコパーツ
//--------------------------------------------------------------
using UnityEngine;
using System.Collections.Generic;
using System;
using ServerDataDefine;

/// <summary>
/// Several characters can use separate entry points at once, and each taken entry is tracked as one
/// bit of m_Used; the component also runs the leaf fade and delayed ripples while placement is
/// fixed.
/// </summary>
public class HotSpring16NatureBath : DecopartsManager
{
    #region 定数
    public enum ActionType
    {
        BATH_LEFT = 0,
        BATH_RIGHT,
        STAND,

        NUM,
    }
    #endregion

    #region 内部クラス
    public class RoutineParam
    {
        /// <summary>
        /// A new instance is filled for each use by IsUsable and handed to CreateParam; useFlag is
        /// the bit that must be given back to Finish.
        /// </summary>
        public Vector3 entryPoint;
        public Vector3 actionPoint;
        public ActionType actionType;
        public int index;
        public int useFlag;
        public RouteParam param;
    }
    [Serializable]
    public class RouteParam
    {
        public ActionType type;
        public Vector3[] path;
        public int index;
    }
    public class RippleData
    {
        // 残り時間
        public float time;
        // 発生位置
        public Vector3 pos;
        // パーティクル
        public ParticleEmitter particle;

        /// <summary>
        /// アップデート
        /// </summary>
        /// <returns>終わったらtrueで終了</returns>
        public bool Update()
        {
            // The countdown keeps running each frame, and true is returned only once an instance
            // is created, which removes this entry in RippleUpdate.
            this.time -= Time.deltaTime;
            if (this.time <= 0.0f)
            {
                ParticleEmitter ripple =
                    UnityEngine.Object.Instantiate(particle) as ParticleEmitter;
                if (ripple != null)
                {
                    ripple.transform.localPosition = Vector3.zero;
                    // Together with the -0.1 added in CreateRipple, the ripple sits 0.12 toward
                    // negative z from the requested point.
                    ripple.transform.position = pos + new Vector3(0.0f, 0.0f, -0.02f);
                    return true;
                }
            }
            return false;
        }
    }
    #endregion

    #region 変数

    public Vector3[] entryPoints;
    public RouteParam[] routeParam;
    /// <summary>
    /// 波紋のパーティクル
    /// </summary>
    public ParticleEmitter rippleDecoPrefab;
    /// <summary>
    /// 落ち葉
    /// </summary>
    public exSprite leafSprite;
    // モンキーが使われているか
    private int m_Used;
    // 前フレームのモンキーフラグ
    private int m_PrevUsed;
    // 待ち時間
    private float m_WaitTime;
    // 待ち時間（最大）
    private float m_WaitTimeMax;
    // 落ち葉フラグ
    private bool m_LeafFlag;
    // 落ち葉フラグの時間
    private float m_LeafTime;
    // 落ち葉処理できる数
    private int m_LeafCount;

    /// <summary>
    /// 使用キャラクターのリスト
    /// </summary>
    private List<Character> m_CharaList = new List<Character>();
    /// <summary>
    /// 波紋のデータリスト
    /// </summary>
    private List<RippleData> m_RippleList = new List<RippleData>();

    #endregion

    #region 関数
    /// <summary>
    /// 情報初期化
    /// </summary>
    /// <param name="flag">初めのフラグ</param>
    private void Clear(bool flag = false)
    {
        // モンキークリア
        m_Used = 0;
        m_PrevUsed = 0;
        m_WaitTime = 0.0f;
        m_WaitTimeMax = 0.0f;
        m_LeafFlag = false;
        m_LeafCount = 0;
        // リストクリア
        m_RippleList.Clear();
        // キャラクターリストクリア
        m_CharaList.Clear();
        // With flag true, as Finish passes it, the leaf timer and color are kept so a running leaf
        // fade carries on; otherwise the leaf is reset to opaque.
        if (!flag)
        {
            m_LeafTime = 0.0f;
            if (leafSprite != null)
            {
                leafSprite.color = Color.white;
            }
        }
    }
    /// <summary>
    /// ルート情報取得
    /// </summary>
    /// <param name="type">行動タイプ</param>
    /// <param name="index">インデックス</param>
    /// <returns>ルート情報</returns>
    public RouteParam GetRouteParam(ActionType type, int index)
    {
        for (int i = 0; i < routeParam.Length; ++i)
        {
            // Returns the first route whose type and index both match, or null if none does.
            if (routeParam[i].type == type &&
                routeParam[i].index == index)
            {
                return routeParam[i];
            }
        }
        return null;
    }
    /// <summary>
    /// 有効か
    /// </summary>
    /// <param name="index">使用するインデックス</param>
    /// <returns>有効か</returns>
    public bool IsActive(int index)
    {
        // 入っていれば正しい数字をビット演算で出す
        if ((m_Used & (1 << index)) != 0)
        {
            // Bit i of m_Used is set while a character holds entry i; for example, m_Used 5
            // (binary 101) makes indices 0 and 2 active.
            return true;
        }
        return false;
    }
    #endregion

    #region 外部から呼ばれるメソッド
    public override Vector3[] GetEntryPoints()
    {
        return RevisionTurn(entryPoints);
    }
    #endregion

    #region UnityEngineメソッド
    protected override void Awake()
    {
        base.Awake();
        Clear(false);
    }
    protected override void OnChangePosition()
    {
        Clear(false);
    }
    protected override void OnChangeTurn()
    {
        Clear(false);
    }
    #endregion

    #region 池の中に入る
    public void Finish(int useFlag, Character chara, int index)
    {
        // Only this user's bit is cleared; for example, m_Used 5 with useFlag 4 leaves 1.
        m_Used &= ~useFlag;
        if (m_CharaList.Contains(chara))
        {
            m_CharaList.Remove(chara);
        }
        // When the last user leaves, state is reset but the leaf fade is kept.
        if (m_Used == 0)
        {
            Clear(true);
        }
    }
    protected override Param IsUsable(Character chara)
    {
        Vector3 distance = chara.transform.localPosition - transform.localPosition;
        // インデックスのランダムを作る
        int[] randomIndex = new int[entryPoints.Length];
        for (int i = 0; i < randomIndex.Length; i++)
        {
            randomIndex[i] = i;
        }
        for (int i = 0; i < randomIndex.Length; i++)
        {
            // Each position is swapped with a random one, so entries are tried in a random order
            // rather than always from index 0.
            int index = UnityEngine.Random.Range(0, randomIndex.Length);
            int tmp = randomIndex[i];
            randomIndex[i] = randomIndex[index];
            randomIndex[index] = tmp;
        }
        for (int i = 0; i < entryPoints.Length; ++i)
        {
            int index = randomIndex[i];
            // 反転を考慮する
            Vector3 entryPoint = RevisionTurn(entryPoints[index]);
            // Entry index i owns bit 1 << i, so entry indices must stay below 32 to get distinct
            // bits.
            int useFlag = 1 << index;
            // 使われているならスキップ
            if ((useFlag & m_Used) != 0)
            {
                continue;
            }

            // 距離が離れているならスキップ
            if (
                ((Vector2)(entryPoint - distance)).sqrMagnitude >
                4.0f) {
                // Skipped when the x-y squared distance exceeds 4, ignoring z; an entry at (1,0)
                // and an offset of (2.5,1) give 3.25 and pass.
                continue;
            }

            m_Used |= useFlag;
            RoutineParam param = new RoutineParam();
            param.index = index;
            param.useFlag = useFlag;
            param.entryPoint = TransformPoint(entryPoints[index]);
            // routeParam is read with the entry index, so it needs at least as many elements as
            // entryPoints, with element i belonging to entry i.
            param.actionType = routeParam[index].type;
            param.param = routeParam[index];
            if (!m_CharaList.Contains(chara))
            {
                m_CharaList.Add(chara);
            }
            return CreateParam(CharacterState.Decoparts_HotSpring16NatureBath, param);
        }
        return null;
    }
    public override void TapAction() {
        base.TapAction();
    }
    #endregion
    protected override void Update() {
        base.Update();
        // While not fixed, everything is cleared every frame and leaves and ripples are not
        // updated.
        if (!objManager.IsFixed()) {
            Clear(false);
            return;
        }
        LeafUpdate();
        RippleUpdate();
    }

    #region 落ち葉
    public void SetLeafFlag(bool flag) {
        if (flag) {
            // m_LeafCount counts outstanding requests; the leaf fades out while any remain, and a
            // count at or below zero means none.
            m_LeafCount++;
        } else {
            m_LeafCount--;
        }
        if (m_LeafCount <= 0) {
            m_LeafFlag = false;
        } else {
            m_LeafFlag = true;
        }
    }
    /// <summary>
    /// 落ち葉アップデート
    /// </summary>
    private void LeafUpdate() {
        // m_LeafTime moves toward 0.5 s while requests exist and back toward 0 otherwise; at 0.25
        // s the leaf is at alpha 0.5.
        float time = 0.5f;
        if (!m_LeafFlag) {
            m_LeafTime -= Time.deltaTime;
            if (m_LeafTime <= 0.0f) {
                m_LeafTime = 0.0f;
            }
        } else {
            m_LeafTime += Time.deltaTime;
            if (m_LeafTime >= time) {
                m_LeafTime = time;
            }
        }
        if (leafSprite != null) {
            leafSprite.color = Color.Lerp(Color.white, new Color(1.0f, 1.0f, 1.0f, 0.0f), m_LeafTime / time);
        }
    }
    #endregion
    #region 波紋
    /// <summary>
    /// 波紋アップデート
    /// </summary>
    private void RippleUpdate() {
        for (int i = 0; i < m_RippleList.Count; ++i) {
            if (m_RippleList[i].Update()) {
                // Decrementing i after a removal keeps the element that slides into this slot from
                // being skipped.
                m_RippleList.RemoveAt(i);
                i--;
            }
        }
    }
    /// <summary>
    /// 波紋の生成命令リストに登録する
    /// </summary>
    /// <param name="pos">発生位置</param>
    public void CreateRipple(Vector3 pos) {
        RippleData ripple = new RippleData();
        ripple.particle = rippleDecoPrefab;
        ripple.pos = pos + new Vector3(0.0f, 0.0f, -0.1f);
        // Each ripple waits 2 seconds, and several can be pending at once, unlike the single
        // pending ripple of the monkey event.
        ripple.time = 2.0f;
        m_RippleList.Add(ripple);
    }
    #endregion
}
