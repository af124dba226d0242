using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The second island's areas that can be extended (ExtendAreaObject children, the id being the
/// child's order). The second island's save keeps, per area id, its extension start time in
/// extend_time: "-1" not begun, "-100" extended (the area object is then gone), else the
/// GameController.GetNowTime when it began. Each frame every area checks whether it may be
/// extended and whether its extension has ended.
/// </summary>
public class ExtendAreaManager : EL_Singleton<ExtendAreaManager>
{
	private const string NOT_BEGUN = "-1";
	private const string EXTENDED = "-100";

	[SerializeField]
	private GameObject m_ParticlePrefab;
	/// <summary>Per area id: the grid cell it starts at and how many seconds its extension takes.</summary>
	[SerializeField]
	private Vector2Int[] m_AreaGridPos = new Vector2Int[0];
	[SerializeField]
	private long[] m_AreaExtendTime = new long[0];

	private List<ExtendAreaObject> m_Areas = new List<ExtendAreaObject>();

	void Start()
	{
		ExtendAreaObject[] areas = GetComponentsInChildren<ExtendAreaObject>(true);
		// The times are the second island's, read only for its areas (the first island has no second island's save).
		List<string> times = areas.Length > 0 ? GetExtendTimes() : null;
		for (int id = 0; id < areas.Length; id++)
		{
			while (times.Count <= id)
			{
				times.Add(NOT_BEGUN);
			}
			if (times[id] == EXTENDED)
			{
				Destroy(areas[id].gameObject);
				continue;
			}
			Vector2Int pos = (id < m_AreaGridPos.Length) ? m_AreaGridPos[id] : Vector2Int.zero;
			long extendTime = (id < m_AreaExtendTime.Length) ? m_AreaExtendTime[id] : 0;
			areas[id].Initialize(id, pos, long.Parse(times[id]), extendTime, true);
			areas[id].RegisterOnExtend(OnExtendComplete);
			m_Areas.Add(areas[id]);
		}
	}

	void Update()
	{
		for (int i = m_Areas.Count - 1; i >= 0; i--)
		{
			ExtendAreaObject area = m_Areas[i];
			if (area == null)
			{
				m_Areas.RemoveAt(i);
				continue;
			}
			// A begun extension is kept in the save.
			GetExtendTimes()[area.GetID()] = area.GetExtendStartTime().ToString();
			area.UpdateCanExtend();
			area.OnUpdate();
		}
	}

	private static List<string> GetExtendTimes()
	{
		return SaveDataManager.GetSaveData().m_secondIslandData.map.extend_time;
	}

	private void OnExtendComplete(int id)
	{
		GetExtendTimes()[id] = EXTENDED;
	}

	/// <summary>
	/// The burst shown over an area whose extension has ended.
	/// </summary>
	public Object GetParticlePrefab()
	{
		return m_ParticlePrefab;
	}

	/// <summary>
	/// The area of the id still waiting to be extended, or null.
	/// </summary>
	public ExtendAreaObject GetBushObj(int id)
	{
		foreach (ExtendAreaObject area in m_Areas)
		{
			if (area != null && area.GetID() == id)
			{
				return area;
			}
		}
		return null;
	}

	/// <summary>
	/// How many areas have been extended.
	/// </summary>
	public int ExtendedCount()
	{
		int count = 0;
		foreach (string time in GetExtendTimes())
		{
			if (time == EXTENDED)
			{
				count++;
			}
		}
		return count;
	}
}
