/* プロダクションデコのオクトパスメイン */
using UnityEngine;
using System.Collections.Generic;

public class ProdoctOctopusMain : DecopartsManager
{
    /// <summary>
    /// Built by IsUsable per reservation; useFlag is the mask Finish takes back.
    /// </summary>
    public class RoutineParam
    {
        public ActionType actionType;
        /// <summary>
        /// アクションinit座標
        /// </summary>
        public Vector3 entryPoint;
        /// <summary>
        /// アクションゴール座標
        /// </summary>
        public Vector3 exitPoint;
        /// <summary>
        /// インデックス番号
        /// </summary>
        public int index;
        /// <summary>
        /// 使用フラグ
        /// </summary>
        public int useFlag;
        /// <summary>
        /// ルーターパス
        /// </summary>
        public RouteParam routeParam;
    }

    /// <summary>
    /// Serializable so each route, with its path and angles, can be edited in the Unity inspector.
    /// </summary>
    [System.Serializable]
    public class RouteParam
    {
        public ActionType type;
        public Vector3[] path;
        public float[] angle;
    }

    public enum ActionType
    {
        CRIME,      // よじのぼり
        WAIT,       // よりばてー
        SLIDE,      // すべり
        NUM,
    }

    /* インスペクター */
    public Vector3[] entryPoints;
    /// <summary>
    /// Each element sets the action type of the entry at the same index; GetRouteParam also
    /// searches it by type.
    /// </summary>
    public RouteParam[] routeParam;
    /// <summary>
    /// One exit point shared by every entry.
    /// </summary>
    public Vector3 exitPoint;

    /* メンバ */
    private int m_Used;										// 既に使用されているか（ビットフラグ）
    private int m_PrevUsed;     							// 前回の使用状態
    private List<Character> m_CharaList   = new List<Character>();    // 使用してるキャラリスト

    private float m_WaitTime;           // 待機時間
    private float m_WaitTimeMax;        // 待機時間MAX

    /// <summary>
    /// 初期化
    /// </summary>
    private void Clear()
    {
        // Frees every entry and empties the character list; it runs on Awake, on move and on turn.
        m_Used = 0;
        m_PrevUsed = 0;
        m_WaitTime = 0.0f;
        m_WaitTimeMax = 0.0f;
        m_CharaList.Clear();
    }

    /// <summary>
    /// 指定タイプのパスを返す
    /// </summary>
    public RouteParam GetRouteParam(ActionType type)
    {
        // Linear search that returns the first element with a matching type, or null if none
        // matches.
        for (int i = 0; i < routeParam.Length; i++)
        {
            if (routeParam[i].type == type)
            {
                return routeParam[i];
            }
        }
        return null;
    }

    /// <summary>
    /// エントリー座標を配列で返す
    /// </summary>
    public override Vector3[] GetEntryPoints()
    {
        return RevisionTurn(this.entryPoints);
    }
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

    /// <summary>
    /// 終了
    /// </summary>
    public void Finish(int useFlag, Character chara, int index)
    {
        // Clears by the mask from RoutineParam.useFlag; clearing a bit that is already clear
        // changes nothing.
        m_Used &= ~useFlag;

        // Removes the character only if listed, so a repeated Finish does nothing to the list.
        if (m_CharaList.Contains(chara))
            m_CharaList.Remove(chara);
    }

    /// <summary>
    /// 使えるか見る
    /// </summary>
	protected override Param IsUsable(Character chara)
	{
        // The character offset stays unturned; each entry point is turned instead.
        Vector3 localPosition = chara.transform.localPosition - transform.localPosition;

        for (int i = 0; i < entryPoints.Length; i++)
        {
            int index   = i;
            Vector3 entry = RevisionTurn(entryPoints[index]);
            int useFlag = 1 << index;

            // Reserved entries are skipped; first-fit, so the lowest free index in range wins.
            if ((useFlag & m_Used) != 0)
            {
                continue;
            }

            Vector3 diff = entry - localPosition;
            // Only x and y count. The limit 3.3 is squared, about 1.82 units.
            float mag = new Vector2(diff.x, diff.y).sqrMagnitude;

            if (mag > 3.3f)
            {
                continue;
            }
            // Reserved before the routine starts; Finish clears it.
            m_Used |= useFlag;

            RoutineParam param   = new RoutineParam();

            param.index          = index;
            param.useFlag        = useFlag;
            param.entryPoint     = TransformPoint(entryPoints[index]);
            // The type comes from the entry's own routeParam element, so routeParam needs at least
            // as many elements as entryPoints.
            param.actionType     = routeParam[index].type;
            param.exitPoint      = TransformPoint(exitPoint);
            // The route is found by type, so the first element with that type is used. If entries
            // 0 and 2 are both SLIDE, both get element 0's route.
            param.routeParam     = GetRouteParam(routeParam[index].type);

            // Adds the character only once.
            if (!m_CharaList.Contains(chara))
                m_CharaList.Add(chara);

			return CreateParam(CharacterState.Decoparts_ProdoctOctopusMain, param);
        }

        // null when every entry is taken or none is close enough.
        return null;
	}

    protected override void Update()
    {
        // Only runs the base update; there is no reset while the part is not fixed.
        base.Update();
    }
}
