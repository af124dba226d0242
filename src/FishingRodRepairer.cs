using System;
using UnityEngine;

/// <summary>
/// Repairs broken rods (FishingController.m_RodRepairer). A rod is broken when it has no casts left
/// (RodInfo.count 0); a repair keeps its start (RodInfo.time, GameController.GetNowTime ticks; empty when
/// none) and its speed (RodInfo.timeScale, raised while a traveler helps), takes the rod's item WaitTime
/// seconds at speed 1, and at its end gives the rod back all its casts and tells FishingController.
/// </summary>
public class FishingRodRepairer : MonoBehaviour
{
	void Update()
	{
		ResumeRepair();
	}

	public void StartRepair(ItemList rodItem)
	{
		FishingModel.RodInfo info = _GetRodInfo(rodItem);
		if (info == null || _IsRepairing(info))
		{
			return;
		}
		info.time = GameController.GetNowTime().ToString();
		info.timeScale = 1f;
	}

	public bool IsRodBroken(ItemList rodItem)
	{
		FishingModel.RodInfo info = _GetRodInfo(rodItem);
		return info != null && info.count == 0;
	}

	public bool IsRepairering(ItemList rodItem)
	{
		FishingModel.RodInfo info = _GetRodInfo(rodItem);
		return info != null && _IsRepairing(info);
	}

	public bool IsExistRepairingRod()
	{
		return GetRepairingRod() != ItemList.NONE;
	}

	public ItemList GetRepairingRod()
	{
		foreach (var rod in FishingController.sInstance.m_RodList)
		{
			if (_IsRepairing(rod.Value))
			{
				return GameController.GetItemNameByName(rod.Key);
			}
		}
		return ItemList.NONE;
	}

	/// <summary>The time left on the rod's repair, as the game shows times; empty when it is not repaired.</summary>
	public string GetRepairFinishTime(ItemList rodItem)
	{
		FishingModel.RodInfo info = _GetRodInfo(rodItem);
		if (info == null || !_IsRepairing(info))
		{
			return string.Empty;
		}
		return UIUtility.ConvertTime(Mathf.Max(0, Mathf.CeilToInt(_GetRemainingSeconds(rodItem, info))));
	}

	/// <summary>Repairs at this speed from now on; the work already done is kept.</summary>
	public void UpdateRepairTime(float scale)
	{
		foreach (var rod in FishingController.sInstance.m_RodList)
		{
			FishingModel.RodInfo info = rod.Value;
			if (!_IsRepairing(info) || info.timeScale == scale)
			{
				continue;
			}
			float done = GameController.GetDiffTime(long.Parse(info.time)) * info.timeScale;
			info.time = GameController.GetAfterTime(-done / scale).ToString();
			info.timeScale = scale;
		}
	}

	public bool IsTimeScaling()
	{
		foreach (var rod in FishingController.sInstance.m_RodList)
		{
			if (_IsRepairing(rod.Value) && rod.Value.timeScale > 1f)
			{
				return true;
			}
		}
		return false;
	}

	public void FinishRepairRod(ItemList rodItem)
	{
		FishingModel.RodInfo info = _GetRodInfo(rodItem);
		if (info == null)
		{
			return;
		}
		info.count = FishingController.GetRodParam(rodItem).MaxCount;
		info.time = string.Empty;
		info.timeScale = 1f;
		FishingController.sInstance.OnFinishRepairingRod(rodItem);
	}

	/// <summary>Ends the repairs whose time has come (also those that ended while the game was closed).</summary>
	public void ResumeRepair()
	{
		if (FishingController.sInstance == null)
		{
			return;
		}
		ItemList finished = ItemList.NONE;
		foreach (var rod in FishingController.sInstance.m_RodList)
		{
			ItemList rodItem = GameController.GetItemNameByName(rod.Key);
			if (_IsRepairing(rod.Value) && _GetRemainingSeconds(rodItem, rod.Value) <= 0f)
			{
				finished = rodItem;
				break;
			}
		}
		if (finished != ItemList.NONE)
		{
			FinishRepairRod(finished);
		}
	}

	private static FishingModel.RodInfo _GetRodInfo(ItemList rodItem)
	{
		FishingModel.RodInfo info;
		FishingController.sInstance.m_RodList.TryGetValue(rodItem.ToString(), out info);
		return info;
	}

	private static bool _IsRepairing(FishingModel.RodInfo info)
	{
		return !string.IsNullOrEmpty(info.time) && info.time != "0";
	}

	private static float _GetRemainingSeconds(ItemList rodItem, FishingModel.RodInfo info)
	{
		float total = GameController.GetItemParam(rodItem).WaitTime / info.timeScale;
		return total - GameController.GetDiffTime(long.Parse(info.time));
	}
}
