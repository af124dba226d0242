using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Opens the item shutters (sInstance). SetStepSort marks the materials the chosen goods need, so
/// that the shutter shows them first (ResetSortFrame forgets them when the choice is dropped);
/// AutoOpen brings the shutter of the type down with the items.
/// </summary>
public class ShutterParentManager : MonoBehaviour
{
	public enum ShutterType
	{
		NORMAL,
	}

	public static ShutterParentManager sInstance;

	private bool m_StepSort;
	private Dictionary<ItemList, int> m_TargetList;
	private Dictionary<ItemList, int> m_SortList;

	private void Awake()
	{
		sInstance = this;
	}

	private void OnDestroy()
	{
		if (sInstance == this)
		{
			sInstance = null;
		}
	}

	public void SetStepSort(bool stepSort, Dictionary<ItemList, int> targetList, Dictionary<ItemList, int> sortList)
	{
		m_StepSort = stepSort;
		m_TargetList = targetList;
		m_SortList = sortList;
	}

	public static void ResetSortFrame()
	{
		if (sInstance == null)
		{
			return;
		}
		sInstance.m_StepSort = false;
		sInstance.m_TargetList = null;
		sInstance.m_SortList = null;
	}

	/// <summary>
	/// Brings the shutter down with the items: while a step sort is set, its marked materials first
	/// and its other items after them.
	/// </summary>
	public void AutoOpen(bool immediate, ShutterType type, Dictionary<ItemList, int> targetList, Dictionary<ItemList, int> sortList)
	{
		if (type != ShutterType.NORMAL || ShutterNormalManager.sInstance == null)
		{
			return;
		}
		if (m_StepSort)
		{
			targetList = m_TargetList;
			sortList = m_SortList;
		}
		ShutterNormalManager.sInstance.SetInnerShutter(targetList, sortList, true);
	}
}
