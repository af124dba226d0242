using UnityEngine;

/// <summary>
/// The list of facilities to enhance (opened by name "DialogFacilityEnhance"); a facility's button,
/// named by its FACILITY_ID number, opens its details.
/// </summary>
public class FacilityEnhanceDialog : DialogBase
{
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
