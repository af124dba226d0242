using UnityEngine;

/// <summary>A facility's enhancements (opened for a FacilityEnhanceDataModel): its name and abilities.</summary>
public class FacilityEnhanceDetailDialog : DialogBase
{
	public TextMeshHelper m_NameText;

	private FacilityEnhanceDataModel m_Data;

	public void SetUp(FacilityEnhanceDataModel data)
	{
		m_Data = data;
		m_NameText.SetTextByKeyString(data.m_FacilityItemList.ToString());
	}

	public FACILITY_ID GetFacilityId()
	{
		return m_Data != null ? m_Data.m_FacilityId : default(FACILITY_ID);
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
		}
	}
}
