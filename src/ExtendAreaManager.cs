using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The second island's areas that can be extended (ExtendAreaObject children, the id being the
/// child's order). The second island's save keeps, per area id, its extension start time in
/// extend_time: "-1" not begun, "-100" extended (the area object is then gone), else the
/// GameController.GetNowTime when it began. Each frame every area checks whether it may be
/// extended and whether its extension has ended. An area's cells are closed (MapController)
/// until it is extended; on the first island no area stands.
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
	/// <summary>Per area id: the coins its extension costs.</summary>
	[SerializeField]
	private int[] m_AreaPrice = new int[0];

	private List<ExtendAreaObject> m_Areas = new List<ExtendAreaObject>();
	/// <summary>Every area the scene holds, in id order (taken before any is gone).</summary>
	private ExtendAreaObject[] m_AllAreas;

	void Start()
	{
		ExtendAreaObject[] areas = GetAllAreas();
		// The times are the second island's, read only on it (the first island has no second island's save).
		bool second = areas.Length > 0 && PlayerController.sInstance.IsSecondMap();
		List<string> times = second ? GetExtendTimes() : null;
		for (int id = 0; id < areas.Length; id++)
		{
			if (!second || IsExtended(id))
			{
				Destroy(areas[id].gameObject);
				continue;
			}
			while (times.Count <= id)
			{
				times.Add(NOT_BEGUN);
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

	private ExtendAreaObject[] GetAllAreas()
	{
		if (m_AllAreas == null)
		{
			m_AllAreas = GetComponentsInChildren<ExtendAreaObject>(true);
		}
		return m_AllAreas;
	}

	private bool IsExtended(int id)
	{
		List<string> times = GetExtendTimes();
		return id < times.Count && times[id] == EXTENDED;
	}

	/// <summary>
	/// The area is extended: kept so in the save (its start time no longer written over it) and its cells opened.
	/// </summary>
	private void OnExtendComplete(int id)
	{
		m_Areas.Remove(GetBushObj(id));
		GetExtendTimes()[id] = EXTENDED;
		MapController.I.OpenExtendArea();
	}

	/// <summary>
	/// Whether a cell of the second island lies in an area not yet extended (its cells run from the area's grid
	/// position toward smaller x and larger y, as ExtendAreaObject's neighbours are counted).
	/// </summary>
	public bool IsClosedCell(Vector2Int coord)
	{
		ExtendAreaObject[] areas = GetAllAreas();
		for (int id = 0; id < areas.Length && id < m_AreaGridPos.Length; id++)
		{
			Vector2Int pos = m_AreaGridPos[id];
			Vector2Int size = areas[id].GetGridSize();
			if (!IsExtended(id) && pos.x - size.x < coord.x && coord.x <= pos.x && pos.y <= coord.y && coord.y < pos.y + size.y)
			{
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// A tap on an area. One that may be extended blinks and is offered for its price, as the first island's fields
	/// (UIController.OpenExtendFieldDialog): too few coins, the shortage; yes pays and begins it. One under way shows
	/// its time left on the grow meter and offers the ruby skip (its SkipTime). One with no open neighbour is not offered.
	/// </summary>
	public void OnTapArea(ExtendAreaObject area)
	{
		switch (area.CanExtend())
		{
		case ExtendAreaObject.Type.Enable:
			area.OnTapped();
			int price = (area.GetID() < m_AreaPrice.Length) ? m_AreaPrice[area.GetID()] : 0;
			string message = string.Format(GameString.GetString("EXTEND_FIELD", false, true), Util.Number2StringComma(price));
			UIController.OpenYesNoDialog2(message, null, null, () =>
			{
				if (PlayerController.GetMoney() < price)
				{
					area.OnTapCanceled();
					Dictionary<string, int> param = new Dictionary<string, int>();
					param.Add("LostMoney", (int)(price - PlayerController.GetMoney()));
					UIController.OpenCautionDialog(CautionDialog.CautionType.SHORTAGE_MONEY, param);
					return;
				}
				if (PlayerController.AddMoney(-price, false, "ExtendArea"))
				{
					PlayerController.AddDummyMoney(-price, true);
					area.OnExtendStart();
				}
			}, area.OnTapCanceled);
			break;
		case ExtendAreaObject.Type.Extending:
			Vector3 pos = UICamera.Get().ScreenToWorldPoint(GameCamera.Get().WorldToScreenPoint(area.transform.position));
			UIController.GrowMeterActiveOn(area, new Vector3(pos.x - 100f, pos.y - 20f, -50f));
			UIController.OpenUseRubyDialog(GameController.getShortageRubyCount(area.GetExtendRestTime()), area.gameObject, CautionDetailType.SKIPTIME);
			break;
		}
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
