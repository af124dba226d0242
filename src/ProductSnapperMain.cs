/* プロダクションデコのスナッパーメイン */
using UnityEngine;
using System.Collections.Generic;

public class ProductSnapperMain : DecopartsManager
{
    /// <summary>
    /// Built per reservation; actionType is always IN, and the route and wait range are copied from
    /// this part.
    /// </summary>
    public class RoutineParam
    {
        /// <summary>
        /// アクションinit座標
        /// </summary>
        public Vector3 entryPoint;
        /// <summary>
        /// アクション座標
        /// </summary>
        public Vector3 actionPoint;
        /// <summary>
        /// アクションタイプ
        /// </summary>
        public ActionType actionType;
        /// <summary>
        /// 待機時間(Max/Min) 
        /// </summary>
        public float timeMin;
        public float timeMax;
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
        public RouteParam param;
    }

    [System.Serializable]
    public class RouteParam
    {
        public ActionType type;
        public Vector3[] path;
        public int index;
    }

    public enum ActionType
    {
        IN,
        NUM,
    }

    /* インスペクター */
    public Vector3[] entryPoints;
    /// <summary>
    /// Read by entry index in IsUsable, so it needs at least as many elements as entryPoints.
    /// </summary>
    public RouteParam[] routeParam;

    /// <summary>
    /// Default wait range, from 1.5 to 2.0, handed to every reservation.
    /// </summary>
    public float timeMin = 1.5f;
    public float timeMax = 2.0f;

    /* メンバ */
    private int m_Used;										// 既に使用されているか（ビットフラグ）
    private int m_PrevUsed;     							// 前回の使用状態
    private List<Character> m_CharaList = new List<Character>();    // 使用してるキャラリスト

    private float m_WaitTime;           // 待機時間
    private float m_WaitTimeMax;        // 待機時間MAX

    /// <summary>
    /// 初期化
    /// </summary>
    private void Clear()
    {
        // Frees every entry and empties the character list. It runs on Awake, on move, on turn,
        // and from Update while the part is not fixed.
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
        // Linear search that returns the first element whose type matches, or null.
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
    /// 有効アクションかどうか
    /// </summary>
    public bool IsActive(int index)
    {
        // Tests the bit for this entry index; true while it is reserved.
        if ((m_Used & (1 << index)) != 0)
            return true;

        return false;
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
        // Clears by the mask from RoutineParam.useFlag; a bit that is already clear stays clear.
        m_Used &= ~useFlag;

        // Removes the character only if it is listed.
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

            // Reserved entries are skipped, so the first free entry in range wins.
            if ((useFlag & m_Used) != 0)
            {
                continue;
            }

            Vector3 diff = entry - localPosition;
            // Only x and y are measured; z is ignored.
            float mag = new Vector2(diff.x, diff.y).sqrMagnitude;

            // Squared limit 4, about 2 units in x and y; continue skips a spot
            // that is too far.
            if (mag > 4.0f)
            {
                continue;
            }
            // Reserved here before the routine starts, until Finish or Clear.
            m_Used |= useFlag;

            RoutineParam param  = new RoutineParam();

            // Every reservation gets IN, the only real action type.
            param.actionType    = ActionType.IN;
            param.index         = index;
            param.useFlag       = useFlag;
            param.timeMin       = timeMin;
            param.timeMax       = timeMax;
            param.entryPoint    = TransformPoint(entryPoints[index]);
            // The route is taken by entry index, not through GetRouteParam.
            param.param         = routeParam[index];

            // No duplicate entries are added to the list.
            if (!m_CharaList.Contains(chara))
                m_CharaList.Add(chara);

			return CreateParam(CharacterState.Decoparts_ProductSnapperMain, param);
        }
        // null when every entry is taken or none is close enough.
        return null;
	}

    /// <summary>
    /// タップしたとき
    /// </summary>
    public override void TapAction()
    {
        // Only forwards to the base tap handling.
        base.TapAction();
    }

    protected override void Update()
    {
        base.Update();

        // 止まっているかどうか
        if (objManager.IsFixed() == false)
        {
            // While objManager reports the part as not fixed, every frame wipes all reservations
            // and the character list.
            Clear();
            return;
        }
    }
}
