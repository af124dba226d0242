/* *------------------------------------------------------------
*
*			装飾クラス(フナッシー パーティーテーブルClass)
*
*------------------------------------------------------------ */

using System.Collections.Generic;

using UnityEngine;


/// <summary>
/// Table with one seat per entry point. Occupancy is a bitmask in which bit i marks seat i as
/// taken; IsUsable sets the bit and Finish clears it using the mask handed to the route.
/// </summary>
public class FunassyiPartyTable : DecopartsManager
{
    /// 状態遷移用のパラメータ
	public class RoutineParam
	{
		public int index;
		/// <summary>
		/// The single bit for the claimed seat, passed back to Finish to free that seat.
		/// </summary>
		public int useMask;
		public Vector3 entryPoint;
		public Vector3 sitStartPoint;
		public Vector3 sitPoint;
		public bool isCenter;
		public Vector3 toJumpPoint;
		public float sitSpeedTime;
		public float minSittingTime;
		public float maxSittingTime;
		public int continuancePercent;
	}

	//////////////////////////////////////////////////////////////////////////

	// 【設定】デバッグ用球体生成
	[SerializeField]
	private bool m_DebugSphere = false;

	// 【設定】入口
	[SerializeField]
	private Vector3[] m_EntryPoints;

	// 【設定】入場待機場所
	[SerializeField]
	private Vector3[] m_SitStartPoints;

	// 【設定】座る
	[SerializeField]
	private Vector3[] m_SitPoints;

	// 【設定】ジャンプ開始位置
	[SerializeField]
	private Vector3 m_ToJumpPoint;

	// 【設定】休止の座席に座る時間
	[SerializeField]
	private float m_SitSpeedTime;

	// 【設定】座る最小時間
	[SerializeField]
	private float m_MinSitTime;

	// 【設定】座る最大時間
	[SerializeField]
	private float m_MaxSitTime;

	// 【設定】連続可能率
	[SerializeField]
	private int m_ContinuancePercent;


	/// 座席使用状況
	private int m_UsingBits = 0;
    //	踏まれとき
    [SerializeField]
    protected List<SoundManager.SE> tapSE;
    //	踏む音
    [SerializeField]
    protected List<SoundManager.SE> actionSE;
    //	音再生条件用
    [SerializeField]
    private Renderer objectRenderer;

    // 【入口】
    public override Vector3[] GetEntryPoints()
	{
		return RevisionTurn(m_EntryPoints);
	}

    /// 入場者がいるかどうか
    public override bool IsBusy()
	{
		return (m_UsingBits != 0);
	}

	/// 全ての入場口が入場待機中かどうか
	public override bool IsAllBusy()
	{
		// Mask with one bit per seat: three seats give (1 << 3) - 1 = 7, binary 111. The table
		// counts as full only when all three bits are set.
		int CheckBit = (1 << m_SitPoints.Length) - 1;
		return ((m_UsingBits & CheckBit) == CheckBit);
	}

    /// 指定された入場口が入場待機中かどうか
    public override bool IsBusyByEntryPoint(int entryPointIndex)
    {
        // The seat index equals the entry point index, so this tests that seat's bit.
        return ((m_UsingBits & (1 << entryPointIndex)) != 0);
    }

    // 【設定】何のアニメを再生しているか
    // 排他制御用
    public override bool IsPlayingAnimation()
    {
        return IsAllBusy();
    }



	/// 初期化
	protected override void Awake()
	{
		base.Awake();
		// All seats start free.
		m_UsingBits = 0;
	}

	/// 退場
	public void Finish(int useMask, bool isCenter)
	{
		// Clears only the caller's bit: used 0b101 with mask 0b001 leaves 0b100.
		m_UsingBits &= ~useMask;
	}
    //----------------------------------------------------

    //	踏まれ時
    public override void TapAction()
    {
        //	それぞれ一つを再生
        //	踏まれとき
        int AcIndex = UnityEngine.Random.Range(0, tapSE.Count);
        // Int Random.Range excludes its upper bound, so every entry can be picked. tapSE must not
        // be empty.
        SoundManager.GetInstance().Play(tapSE[AcIndex]);
    }
    //	アニメイベ時
    public void PlaySE()
    {
        //	同タイミング3回の内ランダム一つ再生
        int AcIndex = UnityEngine.Random.Range(0, actionSE.Count);
        //		画面外だったら鳴らさない
        if (objectRenderer.isVisible)
        {
            // The sound plays only while objectRenderer is seen by a camera.
            SoundManager.GetInstance().Play(actionSE[AcIndex]);
        }
    }
    //----------------------------------------------------

    /// 使用可能か
    protected override Param IsUsable(Character chara)
	{
		Vector3 local = (chara.transform.localPosition - transform.localPosition);

		// m_EntryPoints, m_SitStartPoints and m_SitPoints are indexed together. The first free
		// seat in range wins, so lower indices are preferred when several are close.
		for (int i = 0; i < m_EntryPoints.Length; i++)
		{
			Vector3 check = RevisionTurn(m_EntryPoints[i]);

			int useBit = (1 << i);

			if ((m_UsingBits & useBit) != 0)
			{
				continue;
			}

			// A taken seat is skipped before the distance test. The test compares squared lengths
			// against ENTRY_DISTANCE_LIMIT_SQR.
			if ((check - local).sqrMagnitude > ENTRY_DISTANCE_LIMIT_SQR)
			{
				continue;
			}

			// 状態遷移
			RoutineParam param = new RoutineParam();
			param.index = i;
			param.useMask = useBit;
			param.entryPoint = RevisionTurn(m_EntryPoints[i]);
			param.sitStartPoint = RevisionTurn(m_SitStartPoints[i]);
			param.sitPoint = RevisionTurn(m_SitPoints[i]);
			param.sitSpeedTime = m_SitSpeedTime;
			param.minSittingTime = m_MinSitTime;
			param.maxSittingTime = m_MaxSitTime;
			param.continuancePercent = m_ContinuancePercent;

			// The seat is marked before returning, so a second character near the same entry moves
			// on to the next free seat.
			m_UsingBits |= useBit;

			return CreateParam<RoutineParam>(CharacterState.Decoparts_FunassyiPartyTable, param);
		}

		// Reached when every seat is taken or the character is not near any free entry.
		return null;
	}
}
