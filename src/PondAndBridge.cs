/*
 * Manages a pond-and-bridge decoration whose entry points are claimed one bit each in the shared
 * used mask. IsUsable looks for a free entry point within the distance limit of the character and
 * sets its bit. It then packs that slot's points, action type, ripple object and action-time range
 * into a RoutineParam, which it passes to CreateParam with the PondAndBridge character state. The
 * param's useFlag is what Finish takes to clear the bit again, and every busy query reads the same
 * mask.
 */
using UnityEngine;
using System.Linq;

/// <summary>
/// 池のある橋.
/// </summary>
public class PondAndBridge : DecopartsManager
{
	/// <summary>
	/// Action kind per entry point, read from ActionTypes at the same index as entryPoints; only
	/// WalkThroughBridge gets the per-character z offset in IsUsable.
	/// </summary>
	public enum ActionType
	{
		WalkThroughBridge,
		WatchFishes,
		SleepNearbyPond,
	}

	/// <summary>
	/// When false, one set bit in used blocks every entry point; when true, each entry point is
	/// blocked only by its own bit.
	/// </summary>
	[SerializeField]
	private bool simultaneousUse = false;                        //!< 同時に複数人が使用できるか.
	/// <summary>
	/// IsUsable reads entryPoints, middlePoints, actionPoints and ActionTypes at the same index i,
	/// so the other three need at least as many elements as entryPoints.
	/// </summary>
	[SerializeField]
	public Vector3[] entryPoints;
	[SerializeField]
	public Vector3[] middlePoints;
	[SerializeField]
	public Vector3[] actionPoints;
	[SerializeField]
	private ActionType[] ActionTypes;
	[SerializeField]
	private GameObject m_Ripple;
	/// <summary>
	/// Z offset per entry index, added by AdjustPos; an index past the end of this array gets no
	/// offset.
	/// </summary>
	[SerializeField]
	private float[] offsetOfEachChara;

	/// <summary>
	/// Bit i set means entry point i is taken; for example 5 (binary 101) means entries 0 and 2 are
	/// in use.
	/// </summary>
	private int used;                               //!< 使用中のポイント.

	[SerializeField]
	public MakeRoute[] m_BridgeRoute;				// 入場ルート

	[SerializeField]
	public int Prob_tumble = 30;					// こけるか橋を渡り切るかの確率判定
	[SerializeField]
	public int StopCenterBridge = 25;				// 橋の中央で停止するか渡り切るかの確率判定
	[SerializeField]
	private float minActionTime = 5f;               //!< 最小アクション時間.
	[SerializeField]
	private float maxActionTime = 10f;              //!< 最大アクション時間.


	private CharacterState changeState = CharacterState.Decoparts_PondAndBridge;

	/// <summary>
	/// 入り口の取得.
	/// </summary>
	/// <returns>入り口.</returns>
	public override Vector3[] GetEntryPoints()
	{
		return RevisionTurn(entryPoints);
	}

	/// <summary>
	/// 使用中かどうか.
	/// </summary>
	/// <returns><c>true</c> 使用中.<c>false</c> 未使用.</returns>
	public override bool IsBusy()
	{
		return used != 0;
	}

	/// <summary>
	/// 全てのポイントが埋まっているかどうか.
	/// </summary>
	/// <returns><c>true</c> 全て使用中.<c>false</c> 未使用あり.</returns>
	public override bool IsAllBusy()
	{
		// With simultaneous use and three entry points, all busy means used equals (1 << 3) - 1 =
		// 7; without simultaneous use, any single bit counts as full.
		return (!simultaneousUse && (used != 0)) || (simultaneousUse && (used == ((1 << entryPoints.Length) - 1)));
	}

	/// <summary>
	/// アニメーション中かどうか.
	/// </summary>
	/// <returns><c>true</c> アニメーション中.<c>false</c> それ以外.</returns>
	public override bool IsPlayingAnimation()
	{
		return simultaneousUse ? IsAllBusy() : IsBusy();
	}

	/// <summary>
	/// 指定した入り口が使われていて、処理ができるかどうか.
	/// </summary>
	/// <param name="entryPointIndex">入り口のインデックス.</param>
	/// <returns><c>true</c> 対象は使用中.<c>false</c> 対象は未使用.</returns>
	public override bool IsBusyByEntryPoint(int entryPointIndex)
	{
		// In simultaneous mode index 2 tests bit value 4: with used = 5 it reports busy, with used
		// = 3 it does not.
		return simultaneousUse ? (((1 << entryPointIndex) & used) != 0) : (used != 0);
	}

	/// <summary>
	/// 座標の微調整.
	/// </summary>
	/// <returns>微調整された座標.</returns>
	/// <param name="pos">調整前の座標。</param>
	/// <param name="index">Index.</param>
	private Vector3 AdjustPos(Vector3 pos, int index)
	{
		float offset = 0.0f;
		if (index < offsetOfEachChara.Length)
		{
			// The bounds check above already guards the index, so this reads
			// offsetOfEachChara[index]; only the z component is shifted.
			offset = offsetOfEachChara.ElementAtOrDefault (index);
		}
		pos.z = pos.z + offset;
		return pos;
	}

	/// <summary>
	/// Returns a new array holding each element passed through AdjustPos with the same index's
	/// offset; the input array is left as it was.
	/// </summary>
	public Vector3[] AdjustPosArray(Vector3[] array, int index)
	{
		Vector3[] ret = new Vector3[array.Length];
		for (int i = 0; i < array.Length; i++)
			ret [i] = AdjustPos (array [i], index);
		return ret;
	}




	/// <summary>
	/// 初期化.
	/// </summary>
	protected override void Awake()
	{
		base.Awake();
		used = 0;
	}

	/// <summary>
	/// 処理の終了.
	/// </summary>
	/// <param name="useFlag">終了する入り口.</param>
	public void Finish(int useFlag)
	{
		// useFlag is a bitmask, so several bits can be freed in one call; clearing a bit that is
		// not set changes nothing.
		used &= ~useFlag;
	}

	/// <summary>
	/// 入り口が使用可能かどうか.
	/// </summary>
	/// <returns>使用するための情報.使用不可ならnull.</returns>
	/// <param name="chara">Chara.</param>
	protected override Param IsUsable(Character chara)
	{
		// In exclusive mode, one occupant rejects every caller before any distance check is made.
		if (!simultaneousUse && used != 0)
		{
			return null;
		}

		// The character position relative to this part is compared with each RevisionTurn-adjusted
		// entry point.
		Vector3 chara_pos = chara.transform.localPosition - transform.localPosition;
		for (int i = 0; i < entryPoints.Length; i++)
		{
			Vector3 entryPoint = RevisionTurn(entryPoints[i]);

			int useFlag = 1 << i;
			if ((useFlag & used) != 0)
			{ // 使用済み.
				continue;
			}
			if ((entryPoint - chara_pos).sqrMagnitude > PondAndBridge.ENTRY_DISTANCE_LIMIT_SQR)
			{ // 距離が遠い.
				continue;
			}

			// The slot is claimed before the param is built, so the first entry in index order
			// that is both free and close enough wins.
			used |= useFlag;

			RoutineParam param = new RoutineParam();
			// For the bridge walk, the middle and action points get entry i's z offset before
			// TransformPoint; the entry point itself is never offset.
			if (ActionTypes [i] == ActionType.WalkThroughBridge) 
			{
				// まず、必要になる座標を修正しておく
				Vector3 middle =AdjustPos (middlePoints [i], i);
				Vector3 action =AdjustPos (actionPoints [i], i);
				param.entryPoint = TransformPoint (entryPoints [i]);
				param.middlePoint = TransformPoint (middle);
				param.actionPoint = TransformPoint (action);
			}
			else
			{
				param.entryPoint = TransformPoint(entryPoints[i]);
				param.middlePoint = TransformPoint(middlePoints[i]);
				param.actionPoint = TransformPoint(actionPoints[i]);
			}
			param.actionType = ActionTypes[i];
			param.ripple = m_Ripple;
			// The character state keeps this flag so it can release the slot through Finish.
			param.useFlag = useFlag;
			param.minActionTime = minActionTime;
			param.maxActionTime = maxActionTime;
			param.index = i;

			return CreateParam(changeState, param);
		}

		return null;
	}



	/// <summary>
	/// 使用情報.
	/// </summary>
	public class RoutineParam
	{
		public Vector3 entryPoint;                      //!< 入口.
		public Vector3 middlePoint;                     //!< 中間.
		public Vector3 actionPoint;                     //!< 滞在地.
		public ActionType actionType;                   //!< 種類.
		public GameObject ripple;                       //!< 波紋.
		public int useFlag;                             //!< 使用量の記録.
		public float minActionTime;                     //!< 最少アクション時間.
		public float maxActionTime;                     //!< 最大アクション時間.
		public int index;								// 利用する入り口の番号
	}

	[System.Serializable]
	public class MakeRoute
	{
		public Vector3[] m_Route;					// 最終的に生成したい座標を格納した配列

		public Vector3[] getRoute()
		{
			// An empty route yields null instead of an empty array.
			if (m_Route.Length < 1)
				return null;
			return m_Route;
		}
	}


}
