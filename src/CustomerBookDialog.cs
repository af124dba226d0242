using UnityEngine;

/// <summary>
/// The customer book (opened by name "DialogCustomerBook"): a photo per customer, named by its
/// CUSTOMER_ID; tapping one opens that customer's page.
/// </summary>
public class CustomerBookDialog : DialogBase
{
	public CustomerBookDialogPhotoObject GetPhotoObject(Customer.CUSTOMER_ID customerId)
	{
		foreach (CustomerBookDialogPhotoObject photo in GetComponentsInChildren<CustomerBookDialogPhotoObject>(true))
		{
			if (photo.name == customerId.ToString())
			{
				return photo;
			}
		}
		return null;
	}

	protected override void Opened()
	{
		CheckTouch();
		UpdateReverb();
		OverLimitCheck();
	}

	public override void ButtonReleased(ButtonManager iButton)
	{
		switch (iButton.name)
		{
		case "CloseButton":
			UIController.CloseDialog(name);
			break;
		default:
			Customer.CUSTOMER_ID customerId;
			if (System.Enum.TryParse(iButton.name, out customerId))
			{
				UIController.GetDialog<CustomerBookDetailDialog>("DialogCustomerBookDetail").SetUp(customerId);
				UIController.OpenDialog("DialogCustomerBookDetail");
			}
			break;
		}
	}
}
