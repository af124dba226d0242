/*
 * Lets characters claim entry points on a fire department decoration and hands each one a route
 * from routeParam for its entry. Claimed entries are bits in m_Used, where bit i stands for entry
 * i. Finish releases a bit and removes the character from the tracked list. When the last claim is
 * released, and on Awake, a move, a turn, or any frame the part is not fixed, Clear resets every
 * field and stops the bell. SetFinish records per-index completion bits, which CheckFinish
 * compares with the claimed bits.
 */
using System.Collections.Generic;
using UnityEngine;

public class FireDepartment : DecopartsManager
{
	public enum ActionType
	{
		BELL = 0,
		POLE = 1,
		GUEST = 2,
		NUM = 3
	}

	public class RoutineParam
	{
		public Vector3 entryPoint;

		public Vector3 actionPoint;

		public ActionType actionType;

		public int index;

		public int useFlag;

		/// <summary>
		/// This is the same object held in routeParam, not a copy, because RouteParam is a class.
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

	/// <summary>
	/// entryPoints and routeParam are parallel arrays: entry i uses routeParam[i], so routeParam
	/// needs at least as many elements as entryPoints.
	/// </summary>
	public Vector3[] entryPoints;

	public RouteParam[] routeParam;

	public Animation bellAnim;

	/// <summary>
	/// Bit mask of claimed entries, where a set bit i means entry i is in use.
	/// </summary>
	private int m_Used;

	private int m_PrevUsed;

	private float m_WaitTime;

	private float m_WaitTimeMax;

	private List<Character> m_CharaList = new List<Character>();

	private bool m_PoolUseFlag;

	private bool m_CatJingleFlag;

	/// <summary>
	/// Bit mask of the indices reported through SetFinish.
	/// </summary>
	private int m_Finish;

	private void Clear()
	{
		m_Used = 0;
		m_PrevUsed = 0;
		m_WaitTime = 0f;
		m_WaitTimeMax = 0f;
		m_PoolUseFlag = false;
		m_CatJingleFlag = false;
		m_Finish = 0;
		m_CharaList.Clear();
		BellAnim(false);
	}

	public void SetPoolUse(bool use)
	{
		m_PoolUseFlag = use;
	}

	public bool CheckPoolUse()
	{
		return m_PoolUseFlag;
	}

	public void SetCatJingle(bool jingle)
	{
		m_CatJingleFlag = jingle;
	}

	public bool CheckCatJingle()
	{
		return m_CatJingleFlag;
	}

	/// <summary>
	/// Both branches rewind the bell clip to its start, and stopping also sets its speed to zero.
	/// Without an assigned Animation, the method does nothing.
	/// </summary>
	public void BellAnim(bool play)
	{
		if (bellAnim != null)
		{
			if (play)
			{
				bellAnim["FIREDEPARTMENT_Bell"].time = 0f;
				bellAnim["FIREDEPARTMENT_Bell"].speed = 1f;
				bellAnim.Play();
			}
			else
			{
				bellAnim["FIREDEPARTMENT_Bell"].time = 0f;
				bellAnim["FIREDEPARTMENT_Bell"].speed = 0f;
				bellAnim.Stop();
			}
		}
	}

	public bool IsActive(int index)
	{
		// Example: with m_Used = 0b101, entries 0 and 2 are active and entry 1 is not.
		if ((m_Used & (1 << index)) != 0)
		{
			return true;
		}
		return false;
	}

	public override Vector3[] GetEntryPoints()
	{
		return RevisionTurn(entryPoints);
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

	public void Finish(int useFlag, Character chara, int index)
	{
		m_Used &= ~useFlag;
		if (m_CharaList.Contains(chara))
		{
			m_CharaList.Remove(chara);
		}
		// Releasing the last claimed entry resets everything, including the completion bits and
		// the bell.
		if (m_Used == 0)
		{
			Clear();
		}
	}

	protected override DecopartsManager.Param IsUsable(Character chara)
	{
		Vector3 charaOffset = chara.transform.localPosition - base.transform.localPosition;
		int[] order = new int[entryPoints.Length];
		for (int i = 0; i < entryPoints.Length; i++)
		{
			order[i] = i;
		}
		for (int j = 0; j < entryPoints.Length; j++)
		{
			int swapIndex = Random.Range(0, entryPoints.Length);
			int swapped = order[j];
			order[swapIndex] = j;
			order[j] = swapped;
		}
		// Entries are tried in index order, and the first free entry within reach is claimed.
		for (int k = 0; k < entryPoints.Length; k++)
		{
			int spot = k;
			Vector3 entryPoint = RevisionTurn(entryPoints[spot]);
			int useBit = 1 << spot;
			if ((useBit & m_Used) == 0)
			{
				Vector3 difference = entryPoint - charaOffset;
				// Only x and y are compared. An entry is in reach when the squared planar distance
				// is at most 4, which means within 2 units.
				float sqrMagnitude = new Vector2(difference.x, difference.y).sqrMagnitude;
				if (sqrMagnitude > 4f)
				{
					continue;
				}
				// The bit is set before the routine parameter is built, so another character
				// cannot take the same entry until Finish clears it.
				m_Used |= useBit;
				RoutineParam routineParam = new RoutineParam();
				routineParam.actionType = routeParam[spot].type;
				routineParam.index = spot;
				routineParam.useFlag = useBit;
				routineParam.entryPoint = TransformPoint(entryPoints[spot]);
				routineParam.param = routeParam[spot];
				if (!m_CharaList.Contains(chara))
				{
					m_CharaList.Add(chara);
				}
				return CreateParam(CharacterState.Decoparts_FireDepartment, routineParam);
			}
		}
		return null;
	}

	protected override void Update()
	{
		base.Update();
		// Each frame the part stays unfixed, every claim and flag is dropped.
		if (!objManager.IsFixed())
		{
			Clear();
			return;
		}
	}

	public void SetFinish(int index)
	{
		// The index is masked to 0–31 so the shift stays inside an int.
		m_Finish |= 1 << (index & 0x1F);
	}

	public bool CheckFinish()
	{
		// Returns true when every claimed entry has reported finishing. With nothing claimed and
		// no finish bits, both masks are 0, so this is also true.
		if (m_Used == m_Finish)
		{
			return true;
		}
		return false;
	}
}
