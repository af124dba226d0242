/*
 * Runs a fountain decoration that gives characters numbered entry slots. IsUsable looks for a free
 * entry point close to the character, sets that slot's bit in the `used` bitmask, and packs the
 * slot's points and timing values into a RoutineParam passed to CreateParam. The routine that
 * receives it must later hand its useFlag back to Finish, which clears that bit and frees the
 * slot. The arrays entryPoints, middlePoints, actionPoints, ActionTypes, sitTimes and
 * sitStartTimings are all read at the same index, so they need at least as many elements as
 * entryPoints.
 */
using UnityEngine;
using Ellipsis;
using Ellipsis.AI;

// 噴水
public class ChocolateFountain : DecopartsManager
{
	// 複数入場を許可するか
	[SerializeField]
	private bool simultaneousUse;

	// 入口
	[SerializeField]
    public Vector3[] entryPoints;

	// 途中
	[SerializeField]
    public Vector3[] middlePoints;

	/// <summary>
	/// Where the character performs its action for each entry, read at the same index as
	/// entryPoints.
	/// </summary>
	[SerializeField]
    public Vector3[] actionPoints;

	[SerializeField]
	private ActionType[] ActionTypes;

	[SerializeField]
	private float[] sitTimes;

	[SerializeField]
	private float[] sitStartTimings;

	// 手を合わせる確率
	[SerializeField]
	private float shakeHandParsent = 0.5f;

	// 座っている最短時間
	[SerializeField]
	private float minSitTime = 5.0f;

	// 座っている最長時間
	[SerializeField]
	private float maxSitTime = 10.0f;

	// ステータス
	[SerializeField]
	private CharacterState changeState = CharacterState.Decoparts_ChocolateFountain;

	// 波紋エフェクト
	[SerializeField]
	private GameObject m_Ripple;
	
	// このオブジェクトが使われているか
	private int used;
	/// <summary>
	/// Chosen per entry through ActionTypes and copied into RoutineParam.actionType.
	/// </summary>
	public enum ActionType{
		SitAround,
		SitSide,
	}

	// 噴水実処理
	public override Vector3[] GetEntryPoints()
	{
		return RevisionTurn(entryPoints);
	}

	// 入口が使われているか
	public override bool IsBusy()
	{
		return (used != 0);
	}

	/// <summary>
	/// With simultaneousUse on, the fountain counts as full only when every entry bit is set: for
	/// three entries, (1 &lt;&lt; 3) - 1 = 7, binary 111. With it off, any claimed slot means full.
	/// </summary>
	public override bool IsAllBusy()
	{
		// まだ一箇所開いてるならfalseを返す
		return (!simultaneousUse && used != 0) ||
			(simultaneousUse && used == (1 << entryPoints.Length) - 1);
	}

	// アニメーション中かどうか
	public override bool IsPlayingAnimation()
	{
		if (!simultaneousUse)
		{
			return IsBusy();
		}
		else
		{
			return IsAllBusy();
		}
	}

	// 指定された入口が使われているか
	public override bool IsBusyByEntryPoint(int entryPointIndex)
	{
		if (simultaneousUse)
		{
			// Shift binds tighter than &, so this tests bit (1 << entryPointIndex): index 2 tests
			// the value 4.
			return ((1 << entryPointIndex & used) != 0);
		}
		else
		{
			return (used != 0);
		}
	}

	protected override void Awake()
	{
		base.Awake();

		used = 0;
	}

	/// <summary>
	/// useFlag is the single bit that IsUsable handed out, so clearing it with &amp;~ leaves the
	/// other slots' bits intact.
	/// </summary>
	public void Finish(int useFlag)
	{
		used &= ~useFlag;
	}

	// 使えるか
	protected override DecopartsManager.Param IsUsable(Character chara)
	{
		// 複数が使っているのかどうか
		if (!simultaneousUse && used != 0)
		{
			return null;
		}

		// キャラクターのローカル位置
		// 親(家のオブジェクト)のローカル位置を引くことでワールド座標に親のコスト分の誤差が出ないようにする
		Vector3 charaLocalPos = chara.transform.localPosition - transform.localPosition;

		for (int index = 0; index < entryPoints.Length; ++index)
		{
			Vector3 entryPoint = RevisionTurn(entryPoints[index]);

			// Each entry owns one bit: index 0 is 1, index 1 is 2 and index 2 is 4.
			int entryFlag = 1 << index;
			if ((entryFlag & used) != 0)
			{
				continue;
			}

			// Y座標も含めた距離
			if ((entryPoint - charaLocalPos).sqrMagnitude > ENTRY_DISTANCE_LIMIT_SQR)
			{
				// Distance is measured after RevisionTurn, so it matches the turned entry point.
				continue;
			}

			// The slot is claimed before the parameters are built, so the next call skips it. The
			// first entry that is both free and close enough wins.
			used |= entryFlag;

			RoutineParam routineParam = new RoutineParam();
			// The points sent to the routine are converted with TransformPoint from the stored,
			// unturned values.
			routineParam.entryPoint = TransformPoint(entryPoints[index]);
			routineParam.middlePoint = TransformPoint(middlePoints[index]);
			routineParam.actionPoint = TransformPoint(actionPoints[index]);

			routineParam.actionType = ActionTypes[index];
			routineParam.shakeHandParsent = shakeHandParsent;
			routineParam.actionTime = sitTimes[index];
			routineParam.actionStartTiming = sitStartTimings[index];
			routineParam.ripple = m_Ripple;
			// The routine passes this bit back to Finish to release the slot.
			routineParam.useFlag = entryFlag;

			routineParam.minSitTime = minSitTime;
			routineParam.maxSitTime = maxSitTime;

			return CreateParam(changeState, routineParam);
		}

		// Reached when every entry is taken or too far away.
		return null;
	}

	// ルーチンに渡すパラメーター
	public class RoutineParam
	{
		// 入口
		public Vector3 entryPoint;
		// 途中
		public Vector3 middlePoint;
		public Vector3 actionPoint;

		public ActionType actionType;
		public float shakeHandParsent;

		public float actionTime;
		public float actionStartTiming;

		public GameObject ripple;

		public int useFlag;

		// 座っている最短時間
		public float minSitTime;
		// 座っている最長時間
		public float maxSitTime;
	}
}
