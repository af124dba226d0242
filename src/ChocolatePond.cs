/*
 * Runs a chocolate pond decoration with the same bitmask slot scheme as the fountain. It adds
 * per-entry z offsets, two bridge flags and a list of heart effects. IsUsable claims the first
 * free entry within range, sets its bit in `used`, and builds a RoutineParam. For bridge walks it
 * shifts the middle and action points along z by that entry's offset. Heart effects made by
 * CreateHeartEffect are kept in m_HeartEffectList. Update removes those whose Animation has
 * stopped, and moving or turning the pond destroys all of them and resets both bridge flags.
 * Finish clears a slot's bit using the flag handed out in RoutineParam.
 */
using UnityEngine;
using System.Collections.Generic;
using Ellipsis;
using Ellipsis.AI;
using System.Linq;

// チョコ池
public class ChocolatePond : DecopartsManager
{
	// 簡易
	[System.Serializable]
	public class MakeRoute
	{
		/// <summary>
		/// getRoute returns null for an empty array and otherwise returns the array itself, not a
		/// copy.
		/// </summary>
		public Vector3[] m_Route;
		public Vector3[] getRoute()
		{
			if (m_Route.Length < 1) { return null;}
			return m_Route;
		}
	}
	[SerializeField]
	public MakeRoute[] m_BridgeRoute;
	// 池に飛び込む確率
	[SerializeField]
	public int Prob_tumble = 30;
	// 放浪モードで立ち止まる確率
	[SerializeField]
	public int StopCenterBridge = 25;

	// 複数入場を許可するか
	[SerializeField]
	private bool simultaneousUse;

	// 入口
	[SerializeField]
	public Vector3[] entryPoints;

	// 途中
	[SerializeField]
	public Vector3[] middlePoints;

	[SerializeField]
	public Vector3[] actionPoints;

	[SerializeField]
	private ActionType[] ActionTypes;

	/// <summary>
	/// Z offset for each entry index. An index past the end of the array gets no offset.
	/// </summary>
	[SerializeField]
	private float[] offsetOfEachChara;

	/// <summary>
	/// Live heart effect instances. Entries are dropped when their animation ends or when Clear
	/// runs.
	/// </summary>
	private List<GameObject> m_HeartEffectList = new List<GameObject>();

	[SerializeField]
	private GameObject m_HeartEffectPrefab;

	// いちゃつきが終わったあとの最短時間
	[SerializeField]
	private float minActionTime = 5.0f;

	// いちゃつきが終わったあとの最長時間
	[SerializeField]
	private float maxActionTime = 10.0f;

	// ステータス
	private CharacterState changeState = CharacterState.Decoparts_ChocolatePond;

	// 波紋エフェクト
	[SerializeField]
	private GameObject m_Ripple;

	// このオブジェクトが使われているか
	private int used;

	/// <summary>
	/// Read and written by other code through the properties. In this class the flags are only
	/// reset, in Clear.
	/// </summary>
	private bool m_Bridge1Flag;
	public bool Bridge1Flag
	{
		get { return m_Bridge1Flag;	}
		set {m_Bridge1Flag = value;	}
	}
	private bool m_Bridge2Flag;
	public bool Bridge2Flag
	{
		get { return m_Bridge2Flag; }
		set { m_Bridge2Flag = value; }
	}

	public enum ActionType
	{
		WalkThroughBridge,
		WatchFishes,
		SleepNearbyPond,
	}

	// チョコ池実処理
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
	/// Full when a single user is inside with simultaneousUse off, or when every entry bit is set
	/// with it on. Four entries need used == 15.
	/// </summary>
	public override bool IsAllBusy()
	{
		// まだ一箇所開いてるならfalseを返す
		return (!simultaneousUse && used != 0) ||
			(simultaneousUse && used == ((1 << entryPoints.Length) - 1));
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
			return ((1 << entryPointIndex & used) != 0);
		}
		else
		{
			return (used != 0);
		}
	}

	// キャラごとにZ位置をずらす
	private Vector3 AdjustPos(Vector3 pos, int index)
	{
		// Vector3 is a struct, so only the local copy is changed. Example: offsets {0.2, -0.2},
		// index 1 and pos.z 3 give z 2.8. Index 5 gives an offset of 0.
		float zAdjust = 0;
		if (index < offsetOfEachChara.Length)
		{
			zAdjust = offsetOfEachChara.ElementAtOrDefault(index);
		}
		pos.z += zAdjust;
		return pos;
	}
	/// <summary>
	/// Applies the single offset for `index` to every point and writes the results into a new
	/// array, leaving the input array unchanged.
	/// </summary>
	public Vector3[] AdjustPosArray(Vector3[] array, int index)
	{
		Vector3[] retArray = new Vector3[array.Length];
		for (int i = 0; i < array.Length; ++i)
		{
			retArray[i] = AdjustPos(array[i], index);
		}
		return retArray;
	}

	protected override void Awake()
	{
		base.Awake();

		used = 0;
	}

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

			int entryFlag = 1 << index;
			if ((entryFlag & used) != 0)
			{
				continue;
			}
 
			// Y座標も含めた距離
			if ((entryPoint - charaLocalPos).sqrMagnitude > 2)
			{
				// The fixed limit here is a squared distance of 2, so the character must be within
				// about 1.41 units of the turned entry point, height included.
				continue;
			}
			// The slot is claimed before building parameters, so concurrent requests skip it.
			used |= entryFlag;

			RoutineParam routineParam = new RoutineParam();

			// Only bridge walks get the z offset, and the entry point itself is never shifted.
			if (ActionTypes[index] == ActionType.WalkThroughBridge)
			{
				Vector3 middlePoints_tmp = AdjustPos(middlePoints[index], index);
				Vector3 actionPoints_tmp = AdjustPos(actionPoints[index], index);

				routineParam.entryPoint = TransformPoint(entryPoints[index]);
				routineParam.middlePoint = TransformPoint(middlePoints_tmp);
				routineParam.actionPoint = TransformPoint(actionPoints_tmp);
			}
			else
			{
				routineParam.entryPoint = TransformPoint(entryPoints[index]);
				routineParam.middlePoint = TransformPoint(middlePoints[index]);
				routineParam.actionPoint = TransformPoint(actionPoints[index]);
			}

			routineParam.actionType = ActionTypes[index];

			routineParam.ripple = m_Ripple;

			routineParam.useFlag = entryFlag;

			routineParam.minActionTime = minActionTime;
			routineParam.maxActionTime = maxActionTime;

			// The entry index is sent along with its bit flag.
			routineParam.index = index;

			return CreateParam(changeState, routineParam);
		}

		return null;
	}

	// 移動された時の処理
	protected override void OnChangePosition()
	{
		Clear();
	}

	// 回転された時の処理
	protected override void OnChangeTurn()
	{
		Clear();
	}

	/// <summary>
	/// Called after the pond is moved or turned. Entries already destroyed elsewhere are null and
	/// are skipped, and the list is emptied either way.
	/// </summary>
	private void Clear()
	{
		m_Bridge1Flag = false;
		m_Bridge2Flag = false;
		for (int index = 0; index < m_HeartEffectList.Count; index++)
		{
			if (m_HeartEffectList[index] != null)
			{
				Object.Destroy(m_HeartEffectList[index]);
			}
		}
		m_HeartEffectList.Clear();
	}


	/// <summary>
	/// Returns false when no prefab is assigned. The effect is parented to this object's parent, so
	/// pos is read in the same local space as transform.localPosition.
	/// </summary>
	public bool CreateHeartEffect(Vector3 pos)
	{
		if (m_HeartEffectPrefab == null)
		{
			return false;
		}
		GameObject effect = Instantiate(m_HeartEffectPrefab);
		if (effect == null)
		{
			return false;
		}
		effect.transform.parent = transform.parent;
		effect.transform.localPosition = pos;
		m_HeartEffectList.Add(effect);
		return true;
	}

	/// <summary>
	/// The base update runs before effect cleanup.
	/// </summary>
	protected override void Update()
	{
		base.Update();

		UpdateEffect();
	}

	/// <summary>
	/// Only effects that have an Animation component which has stopped playing are removed. Null
	/// entries and effects with no Animation stay until Clear.
	/// </summary>
	private void UpdateEffect()
	{
		for (int index = 0; index < m_HeartEffectList.Count; ++index)
		{
			if (m_HeartEffectList[index] != null)
			{
				Animation anim = m_HeartEffectList[index].GetComponent<Animation>();
				if (anim != null)
				{
					if (!anim.isPlaying)
					{
						Object.Destroy(m_HeartEffectList[index]);
						m_HeartEffectList.RemoveAt(index);
						// RemoveAt moves the next element into this index, so stepping back keeps
						// it from being skipped.
						--index;
					}
				}
			}
		}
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

		public GameObject ripple;

		public int useFlag;

		// いちゃつきが終わったあとの最短時間
		public float minActionTime;
		// いちゃつきが終わったあとの最長時間
		public float maxActionTime;

		public int index;
	}
}
