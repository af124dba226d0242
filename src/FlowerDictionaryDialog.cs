using System;
using UnityEngine;

/// <summary>
/// The flower book's list (opened by name "DialogFlowerDictionary" by a tap on the placed book): as it opens, a
/// button for each flower of the flower table, named by the flower, with its count (CountText) and its new mark
/// (NewMark); a flower's button opens its page.
/// </summary>
public class FlowerDictionaryDialog : DialogBase
{
	private const float BUTTON_WIDTH = 90f;
	private const float BUTTON_HEIGHT = 60f;
	private const int BUTTONS_IN_ROW = 12;

	/// <summary>Where the list's buttons stand.</summary>
	public Transform m_List;
	/// <summary>A flower's button, with its name's and count's texts and its new mark (kept hidden; a copy is made for each flower).</summary>
	public ButtonManager m_FlowerButtonPrefab;

	protected override void StartOpen()
	{
		// The last opening's buttons leave the list at once (they go at the frame's end).
		foreach (Transform old in m_List)
		{
			old.parent = null;
			Destroy(old.gameObject);
		}
		int index = 0;
		foreach (ItemList item in FlowerBedSettings.FLOWER_MATERIAL.Keys)
		{
			if (GameController.sInstance.m_FlowerParam.GetParamByName(item) == null)
			{
				continue;
			}
			ButtonManager button = (ButtonManager)Instantiate(m_FlowerButtonPrefab);
			button.name = item.ToString();
			button.transform.parent = m_List;
			button.transform.localPosition = new Vector3(BUTTON_WIDTH * (index % BUTTONS_IN_ROW), -BUTTON_HEIGHT * (index / BUTTONS_IN_ROW), 0f);
			button.transform.localScale = Vector3.one;
			button.transform.Find("NameText").GetComponent<TextMeshHelper>().SetTextByKeyString(item.ToString());
			button.transform.Find("CountText").GetComponent<TextMeshHelper>().SetText(Util.Number2StringComma(FlowerBedController.I.GetFlowerCountOnDictionary(item)));
			button.transform.Find("NewMark").gameObject.SetActive(FlowerBedController.I.IsNewFlowerOnDictionary(item));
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
			ItemList item;
			if (Enum.TryParse(iButton.name, out item))
			{
				FlowerBedController.I.OpenDictionaryDetail(item, GameController.sInstance.m_FlowerParam.GetParamByName(item));
			}
			break;
		}
	}
}
