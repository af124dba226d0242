/* プロダクションデコのクッキータワー */
using UnityEngine;

public class ProdCookieTower : DecopartsManager
{
    /// <summary>
    /// Built by IsUsable per reservation; index is what the character state passes back to Finish
    /// to free its entry.
    /// </summary>
    public class RoutineParam
    {
        /// <summary>
        /// アクションinit座標
        /// </summary>
        public Vector3 entryPoint;
        /// <summary>
        /// アクション移動先座標
        /// </summary>
        public Vector3 movePoint;
        /// <summary>
        /// アクションジャンプ座標
        /// </summary>
        public Vector3[] subPoint;
        /// <summary>
        /// インデックス番号
        /// </summary>
        public int index;
        /// <summary>
        /// 使用フラグ
        /// </summary>
        public int useFlag;
    }

    /* インスペクター */
    [SerializeField]
    private Vector3[] m_entryPoints;            // エントリー座標
    [SerializeField]
    private Vector3[] m_movePoints;             // 移動place座標
    [SerializeField]
    private Vector3[] m_jumpPoints;             // ジャンプplace座標
    [SerializeField]
    private Vector3[] m_runPoints;              // 移動place座標

    /* メンバ */
    private int m_Used;										// 既に使用されているか（ビットフラグ）
    private int m_PrevUsed;     							// 前回の使用状態

    /// <summary>
    /// 初期化
    /// </summary>
    private void Clear()
    {
        // Drops every reservation at once. It runs on Awake and whenever the part moves or turns,
        // so entries become free again even if characters were still using them.
        m_Used = 0;
        m_PrevUsed = 0;
    }

    /// <summary>
    /// エントリー座標を配列で返す
    /// </summary>
    public override Vector3[] GetEntryPoints()
    {
        return RevisionTurn(m_entryPoints);
    }

    protected override void Awake()
    {
        base.Awake();

        Clear();
    }

    /// <summary>
    /// A move clears every reservation through Clear.
    /// </summary>
    protected override void OnChangePosition()
    {
        Clear();
    }

    /// <summary>
    /// A turn also clears every reservation.
    /// </summary>
    protected override void OnChangeTurn()
    {
        Clear();
    }

    /// <summary>
    /// 使用状態を解除する
    /// </summary>
    public void Finish(int index)
    {
        // index is RoutineParam.index; masking with 31 keeps the shift within a 32-bit int.
        m_Used &= ~(1 << (index & 31));
    }

    /// <summary>
    /// 使えるか見る
    /// </summary>
	protected override Param IsUsable(Character chara)
	{
        // Here the character offset stays as is and each entry point is turned instead.
        Vector3 localPosition = chara.transform.localPosition - transform.localPosition;

        for (int i = 0; i < m_entryPoints.Length; i++)
        {
            Vector3 entry = RevisionTurn(m_entryPoints[i]);
            int useFlag = 1 << i;

            if ((useFlag & m_Used) != 0)
            {
                continue;
            }

            Vector3 diff = entry - localPosition;
            // Only x and y count, and z is ignored. The limit 0.30 is squared, about 0.55 units.
            float mag = new Vector2(diff.x, diff.y).sqrMagnitude;
            if (mag > 0.30f)
            {
                continue;
            }
            // Reserved before the routine starts; Finish clears it.
            m_Used |= useFlag;

            RoutineParam param   = new RoutineParam();

            param.index          = i;
            param.useFlag        = useFlag;
            param.entryPoint     = TransformPoint(m_entryPoints[i]);
            param.movePoint      = TransformPoint(m_movePoints[i]);

            // Entries 0 and 1 each get their own single jump point. Any later entry, for example i
            // = 2, gets the whole converted m_runPoints list as its path.
            if (i <= 1)
            {
                param.subPoint = new Vector3[] { TransformPoint(m_jumpPoints[i]) };
            }
            else
            {
                param.subPoint = TransformPoint(m_runPoints);
            }

			return CreateParam(CharacterState.Decoparts_ProdCookieTower, param);
        }
        // null when every entry is taken or none is close enough.
        return null;
    }
}
