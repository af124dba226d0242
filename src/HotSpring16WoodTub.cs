//--------------------------------------------------------------
// 園内の温泉に入るさるのデコパーツ
//--------------------------------------------------------------
using UnityEngine;
using System.Collections.Generic;
using System;
using ServerDataDefine;

/// <summary>
/// Uses the same bit-flag entry handling as the nature bath, but with one action type, entries
/// tried in index order, and no leaves or ripples.
/// </summary>
public class HotSpring16WoodTub : DecopartsManager
{
    #region 定数
    public enum ActionType
    {
        IN = 0,

        NUM,
    }
    #endregion

    #region 内部クラス
    public class RoutineParam
    {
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
    #endregion

    #region 変数

    public Vector3[] entryPoints;
    public RouteParam[] routeParam;
    // モンキーが使われているか
    private int m_Used;
    // 前フレームのモンキーフラグ
    private int m_PrevUsed;
    // 待ち時間
    private float m_WaitTime;
    // 待ち時間（最大）
    private float m_WaitTimeMax;

    /// <summary>
    /// 使用キャラクターのリスト
    /// </summary>
    private List<Character> m_CharaList = new List<Character>();

    #endregion

    #region 関数
    /// <summary>
    /// 情報初期化
    /// </summary>
    private void Clear()
    {
        // モンキークリア
        m_Used = 0;
        m_PrevUsed = 0;
        m_WaitTime = 0.0f;
        m_WaitTimeMax = 0.0f;
        // キャラクターリストクリア
        m_CharaList.Clear();
    }
    /// <summary>
    /// ルート情報取得
    /// </summary>
    /// <param name="type">行動タイプ</param>
    /// <returns>ルート情報</returns>
    public RouteParam GetRouteParam(ActionType type)
    {
        for (int i = 0; i < routeParam.Length; ++i)
        {
            // Returns the first route of the given type, so with only IN every entry gets the same
            // route.
            if (routeParam[i].type == type)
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
            // Bit i of m_Used stays set from IsUsable until Finish clears it for that entry.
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
        Clear();
    }
    protected override void OnChangePosition()
    {
        Clear();
    }
    protected override void OnChangeTurn()
    {
        Clear();
    }
    #endregion

    #region 池の中に入る
    public void Finish(int useFlag, Character chara, int index)
    {
        // The leaving character's bit is cleared; once no bit remains, Clear resets everything.
        m_Used &= ~useFlag;
        if (m_CharaList.Contains(chara))
        {
            m_CharaList.Remove(chara);
        }
        if (m_Used == 0)
        {
            Clear();
        }
    }
    protected override Param IsUsable(Character chara)
    {
        Vector3 distance = chara.transform.localPosition - transform.localPosition;
        // Entries are tried from index 0 upward, so the lowest free entry within reach is always
        // taken first.
        for (int i = 0; i < entryPoints.Length; ++i)
        {
            // 反転を考慮する
            Vector3 entryPoint = RevisionTurn(entryPoints[i]);
            int useFlag = 1 << i;
            // 使われているならスキップ
            if ((useFlag & m_Used) != 0)
            {
                continue;
            }

            // 距離が離れているならスキップ
            if (
                ((Vector2)(entryPoint - distance)).sqrMagnitude > 
                4.0f) {
                // Skipped when the x-y squared distance exceeds 4, that is, farther than 2 units,
                // with z ignored.
                continue;
            }

            // The bit is claimed before returning, so no other character can take this entry until
            // Finish releases it.
            m_Used |= useFlag;
            RoutineParam param = new RoutineParam();
            param.actionType = ActionType.IN;
            param.index = i;
            param.useFlag = useFlag;
            param.entryPoint = TransformPoint(entryPoints[i]);
            param.param = GetRouteParam(param.actionType);
            if (!m_CharaList.Contains(chara))
            {
                m_CharaList.Add(chara);
            }
            return CreateParam(CharacterState.Decoparts_HotSpring16WoodTub, param);
        }
        return null;
    }
    public override void TapAction()
    {
        base.TapAction();
    }
    #endregion

    protected override void Update()
    {
        base.Update();
        // While not fixed, the use state is wiped every frame.
        if (!objManager.IsFixed())
        {
            Clear();
            return;
        }
    }
}
