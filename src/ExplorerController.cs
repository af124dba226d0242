using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The explorer's place on the first island (sInstance): the broken cave stands there until its repair
/// (ExtendBuildingObject "BrokenCave") finishes and UnlockExploring puts up the explorer's house in its
/// place, and opens the explorer's function (felled trees give timber, orders bring scoops).
/// GetScoopFactory finds the scoop factory among the island's facilities.
/// A tap on the house (OnTapHouse) opens its popup of the explorer's tools held; one tapped sends the explorer
/// on a trip of EXPLORING_TIME with it, and a tap once the time is over takes what was found (drawn at the start).
/// The cave's repair and the trip are kept in the save (GetSaveData / SetSaveData, the first island's).
/// </summary>
public class ExplorerController : MonoBehaviour
{
	public static ExplorerController sInstance;

	[SerializeField]
	private GameObject m_BrokenCave;
	[SerializeField]
	private GameObject m_ExplorerHouse;
	[SerializeField]
	private ExplorerPopup m_Popup;

	private ExplorerModel.ExploringInfo m_Exploring = new ExplorerModel.ExploringInfo();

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

	public void UnlockExploring()
	{
		m_BrokenCave.SetActive(false);
		m_ExplorerHouse.SetActive(true);
		FunctionController.I.AddUnlockedFunction(FunctionType.EXPLORER);
	}

	public bool IsHouse(GameObject obj)
	{
		return obj == m_ExplorerHouse;
	}

	public void OnTapHouse()
	{
		if (!m_Exploring.isExploring)
		{
			if (m_Popup.GetTools().Count == 0)
			{
				TouchController.sInstance.CreateFieldCaution(m_ExplorerHouse.transform, GameString.GetString("EXPLORER_NO_TOOL"), Color.black);
				return;
			}
			m_Popup.Open(m_ExplorerHouse.transform.position, StartExploring);
			return;
		}
		long rest = ExplorerParameterSettings.EXPLORING_TIME - GameController.GetDiffTime(long.Parse(m_Exploring.time));
		if (rest > 0)
		{
			TouchController.sInstance.CreateFieldCaution(m_ExplorerHouse.transform, UIUtility.ConvertTime((int)rest, true), Color.black);
			return;
		}
		TakeFinds();
	}

	/// <summary>Sends the explorer out with one of the tool; what it finds is drawn now.</summary>
	public bool StartExploring(ItemList tool)
	{
		if (m_Exploring.isExploring || PlayerController.GetItemCount(tool) <= 0)
		{
			return false;
		}
		PlayerController.AddItemCount(tool, -1);
		m_Exploring = new ExplorerModel.ExploringInfo();
		m_Exploring.isExploring = true;
		m_Exploring.time = GameController.GetNowTime().ToString();
		m_Exploring.item = tool.ToString();
		List<ItemList> finds = ExplorerParameterSettingsUtil.I.GetExploringFinds();
		for (int i = 0; i < ExplorerParameterSettings.EXPLORING_FIND_COUNT && finds.Count > 0; i++)
		{
			m_Exploring.deliverables.Add(finds[Random.Range(0, finds.Count)].ToString());
		}
		GameController.SaveAll();
		return true;
	}

	/// <summary>The explorer is back: what it found is the player's, logged to the server and told.</summary>
	public void TakeFinds()
	{
		Dictionary<ItemList, int> items = new Dictionary<ItemList, int>();
		foreach (string name in m_Exploring.deliverables)
		{
			ItemList item = GameController.GetItemNameByName(name);
			items[item] = (items.ContainsKey(item) ? items[item] : 0) + 1;
		}
		List<string> names = new List<string>();
		foreach (KeyValuePair<ItemList, int> item in items)
		{
			PlayerController.AddItemCount(item.Key, item.Value);
			names.Add(ItemFunction.GetItemName(item.Key) + " x" + item.Value);
		}
		WebRequest.sInstance.sendExplorerActionLog(items, GameController.GetItemNameByName(m_Exploring.item), 1, 0);
		m_Exploring = new ExplorerModel.ExploringInfo();
		GameController.SaveAll();
		UIController.OpenGetItemDialog(ItemList.NONE, string.Format(GameString.GetString("EXPLORER_RESULT", false, true), string.Join(", ", names.ToArray())));
	}

	public ExplorerModel GetSaveData()
	{
		ExtendBuildingObject repair = m_BrokenCave.GetComponent<ExtendBuildingObject>();
		ExplorerModel model = new ExplorerModel();
		model.brokenInfo.extendStartTime = repair.GetExtendStartTime().ToString();
		model.brokenInfo.hasExtended = repair.HasExtended();
		model.exploringInfo = m_Exploring;
		return model;
	}

	/// <summary>The cave's repair under way goes on; a finished one puts up the house.</summary>
	public void SetSaveData(ExplorerModel model)
	{
		m_BrokenCave.GetComponent<ExtendBuildingObject>().SetSaveData(long.Parse(model.brokenInfo.extendStartTime), model.brokenInfo.hasExtended);
		if (model.brokenInfo.hasExtended)
		{
			UnlockExploring();
		}
		m_Exploring = model.exploringInfo;
	}

	/// <summary>The scoop factory placed on this island; null when there is none.</summary>
	public static Transform GetScoopFactory()
	{
		return GameController.GetFacilityTransform(ItemNameCache.ToStringCache(ItemList.SCOOPFACTORY));
	}
}
