using UnityEngine;

/// <summary>The facility decoration panels of the merchant's shop: the main decoration's and a sub decoration's, shown for an item.</summary>
public class FacilityDecoBuyDialog : MonoBehaviour
{
	public GameObject m_MainPanel;
	public GameObject m_SubPanel;
	public TextMeshHelper m_MainNameText;
	public TextMeshHelper m_SubNameText;

	private void Awake()
	{
		UIController.MakePlaceholder(this);
	}

	public void SetMainActive(bool isActive, ItemList item)
	{
		m_MainPanel.SetActive(isActive);
		if (isActive)
		{
			m_MainNameText.SetTextByKeyString(item.ToString());
		}
	}

	public void SetSubActive(bool isActive, ItemList item)
	{
		m_SubPanel.SetActive(isActive);
		if (isActive)
		{
			m_SubNameText.SetTextByKeyString(item.ToString());
		}
	}
}
