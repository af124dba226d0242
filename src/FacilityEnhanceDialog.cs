using System;
using UnityEngine;

/// <summary>
/// The list of facilities to enhance (opened by name "DialogFacilityEnhance"): as it opens, its shelf under
/// Background/Scroller (FacilityEnhanceShelf(Clone)) gets a button for each facility the player has, named by its
/// FACILITY_ID number, which opens that facility's details.
/// </summary>
public class FacilityEnhanceDialog : DialogBase
{
	private const float BUTTON_SPACE = 160f;
	private const int BUTTONS_IN_ROW = 5;

	/// <summary>Where the list shows (Background/Scroller).</summary>
	public Transform m_Scroller;
	/// <summary>The shelf the buttons stand on (kept hidden; its copy stands in the scroller).</summary>
	public GameObject m_ShelfPrefab;
	/// <summary>A facility's button, with its name's text (kept hidden; a copy is made for each facility).</summary>
	public ButtonManager m_FacilityButtonPrefab;

	private GameObject m_Shelf;

	protected override void Awake()
	{
		base.Awake();
		m_ShelfPrefab.SetActive(false);
		m_FacilityButtonPrefab.gameObject.SetActive(false);
		m_Shelf = Instantiate(m_ShelfPrefab);
		m_Shelf.transform.parent = m_Scroller;
		m_Shelf.transform.localPosition = Vector3.zero;
		m_Shelf.transform.localScale = Vector3.one;
		m_Shelf.SetActive(true);
	}

	protected override void StartOpen()
	{
		// The last opening's buttons leave the shelf at once (they go at the frame's end).
		foreach (Transform old in m_Shelf.transform)
		{
			old.parent = null;
			Destroy(old.gameObject);
		}
		int index = 0;
		foreach (FACILITY_ID facilityId in Enum.GetValues(typeof(FACILITY_ID)))
		{
			ItemList item = FacilityUtil.FacilityId2ItemList(facilityId);
			if (item == ItemList.NONE || !FacilityUtil.HasFacility(item))
			{
				continue;
			}
			ButtonManager button = (ButtonManager)Instantiate(m_FacilityButtonPrefab);
			button.name = ((int)facilityId).ToString();
			button.transform.parent = m_Shelf.transform;
			button.transform.localPosition = new Vector3(BUTTON_SPACE * (index % BUTTONS_IN_ROW), -BUTTON_SPACE * (index / BUTTONS_IN_ROW), 0f);
			button.transform.localScale = Vector3.one;
			TextMeshHelper text = button.GetComponentInChildren<TextMeshHelper>(true);
			if (text != null)
			{
				text.SetTextByKeyString(item.ToString());
			}
			button.gameObject.SetActive(true);
			index++;
		}
	}

	protected override void Opened()
	{
		CheckTouch();
	}

	public override void ButtonReleased(ButtonManager iButton)
	{
		switch (iButton.name)
		{
		case "CloseButton":
			UIController.CloseDialog(name);
			break;
		default:
			int facilityId;
			if (int.TryParse(iButton.name, out facilityId))
			{
				UIController.OpenFacilityEnhanceDetailDialog(new FacilityEnhanceDataModel((FACILITY_ID)facilityId));
			}
			break;
		}
	}
}
