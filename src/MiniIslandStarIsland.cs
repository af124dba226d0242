/*
 * Manages an island decoration with several entry points that characters can use at the same time.
 * Each entry point owns one bit in m_Used: IsUsable sets the bit and returns a routine carrying
 * that point's route, and Finish clears it. Moving or turning the part wipes all occupancy through
 * Clear.
 */
using System.Collections.Generic;
using UnityEngine;

public class MiniIslandStarIsland : DecopartsManager
{
	[System.Serializable]
	public class RouteParam
	{
		public ActionType type;
		public Vector3[] path;
	}

	public class RoutineParam
	{
		public ActionType actionType;
		public Vector3 entryPoint;
		public int index;
		public int useFlag;
		public RouteParam routeParam;
	}

	public enum ActionType
	{
		CHAIR,
		GLAD,
		JUMP,

		NUM
	}

	public Vector3[] entryPoints;

	public RouteParam[] routeParam;

	private int m_Used = 0;

	private float m_WaitTime;
	private float m_WaitTimeMax;

	private List<Character> m_CharaList = new List<Character>();

	public GameObject ripple;

	/// <summary>
	/// Called on Awake, position change and turn, so any occupancy recorded before a move is
	/// dropped.
	/// </summary>
	private void Clear()
	{
		m_CharaList.Clear();
		m_Used = 0;
		m_WaitTime = 0;
		m_WaitTimeMax = 0;
	}

	/// <summary>
	/// Linear search that returns the first route of the given type, or null when none matches.
	/// </summary>
	public RouteParam GetRouteParam( ActionType type )
	{
		for (int i = 0; i < routeParam.Length; i++)
		{
			if( routeParam[i].type == type )
			{
				return routeParam[i];
			}
		}
		return null;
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

	/// <summary>
	/// Clears only this character's bit; for example, m_Used 0b101 with useFlag 0b100 leaves 0b001.
	/// </summary>
	public void Finish( int useFlag, Character chara, int index )
	{
		m_Used &= ~useFlag;

		if (m_CharaList.Contains(chara))
		{
			m_CharaList.Remove(chara);
		}
	}

	protected override Param IsUsable(Character chara)
	{
		//バラバラに使いたいのでちょっとシャッフルする
		var indices = new int[entryPoints.Length];
		for (int i = 0; i < indices.Length; ++i)
		{
			indices[i] = i;
		}

		for (int i = 0; i < indices.Length; ++i)
		{
			int swapIndex = UnityEngine.Random.Range(0, indices.Length);
			int temp = indices[i];
			indices[i] = indices[swapIndex];
			indices[swapIndex] = temp;
		}

		Vector3 charaPosition = chara.transform.localPosition - this.transform.localPosition;

		for (int j = 0; j < entryPoints.Length; j++)
		{
			int i = indices[j];
			Vector3 entryPoint = RevisionTurn(entryPoints[i]);

			// Entry point i maps to bit 1 << i.
			int useBit = 1 << i;
			if ((useBit & m_Used) != 0)
			{
				continue;
			}

			// とおくない
			if (((Vector2)(entryPoint - charaPosition)).sqrMagnitude > 5.3f)
			{
				continue;
			}

			// つかってますよ
			m_Used |= useBit;
			var routineParam = new RoutineParam();
			routineParam.index = i;
			routineParam.useFlag = useBit;
			routineParam.entryPoint = TransformPoint(entryPoints[i]);
			// routeParam is indexed by entry point, so it needs an entry for each point.
			routineParam.actionType = routeParam[i].type;
			routineParam.routeParam = routeParam[i];
			if (!m_CharaList.Contains(chara))
			{
				m_CharaList.Add(chara);
			}

			return CreateParam(CharacterState.Decoparts_MiniIslandStarIsland, routineParam);
		}
		return null;
	}

	protected override void Update()
	{
		base.Update();
	}
}
