/* プロダクションデコの豆腐　テーブル */
using UnityEngine;
using System.Collections.Generic;

public class ProdTofuBasket : DecopartsManager
{
    /// <summary>
    /// Built by IsUsable; actionType is always IN here, and param is the RouteParam at the same
    /// index as the entry point.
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

    /// <summary>
    /// Serializable so routes can be edited per entry in the Unity inspector.
    /// </summary>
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
    public RouteParam[] routeParam;

    /* メンバ */
    private int m_Used;										// 既に使用されているか（ビットフラグ）
    private int m_PrevUsed;     							// 前回の使用状態
    /// <summary>
    /// Characters currently holding a reservation, each listed at most once.
    /// </summary>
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
        // Clears by the mask from RoutineParam.useFlag; harmless if Clear has already dropped it.
        m_Used &= ~useFlag;

        // The Contains check makes a repeated Finish for the same character leave the list
        // unchanged.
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
            // Only x and y enter the distance; z is ignored.
            float mag = new Vector2(diff.x, diff.y).sqrMagnitude;

            // Squared distance 4 means 2 units in x and y; a far spot is skipped and later spots
            // are still tried.
            if (mag > 4.0f)
            {
                continue;
            }
            // Reserved before the routine starts, until Finish or Clear frees it.
            m_Used |= useFlag;

            RoutineParam param  = new RoutineParam();

            param.actionType    = ActionType.IN;
            param.index         = index;
            param.useFlag       = useFlag;
            param.entryPoint    = TransformPoint(entryPoints[index]);
            // routeParam is read by entry index, so it needs at least as many elements as
            // entryPoints.
            param.param         = routeParam[param.index];

            // Keeps the list free of duplicates.
            if (!m_CharaList.Contains(chara))
                m_CharaList.Add(chara);

			return CreateParam(CharacterState.Decoparts_ProdTofuBasket, param);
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
        // The base update runs first, every frame.
        base.Update();

        // 止まっているかどうか
        if (objManager.IsFixed() == false)
        {
            // While objManager reports the part as not fixed, every frame wipes reservations and
            // the list, so nothing stays reserved during that time.
            Clear();
            return;
        }
    }
}
