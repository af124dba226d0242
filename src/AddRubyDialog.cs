using UnityEngine;

/// <summary>
/// The premium currency store (opened by name "DialogAddRuby"): the packs the server sells
/// (/gold/purchaseitemlist). Buying goes through the platform's store, which is not here: the
/// billing stand-in answers that nothing was paid, so the dialog says so and nothing is granted.
/// ShopReceiver.buyItem is where a paid purchase would come back.
/// </summary>
public class AddRubyDialog : DialogBase
{
	public PurchaseItemListModel ItemList;
	/// <summary>Blocks the buttons while a purchase is under way.</summary>
	public GameObject m_ProtectPanel;
	public GameObject[] m_Emitters = new GameObject[0];

	public void SetItemList()
	{
		WebRequest.sInstance.GetPurchaseItemList(result =>
		{
			ItemList = result;
			UIController.OpenDialog(name);
		}, () => gameObject.SetActive(false));
	}

	public void SetProtectActive(bool isActive)
	{
		m_ProtectPanel.SetActive(isActive);
	}

	/// <summary>Starts the dialog's particles again from the beginning.</summary>
	public void SwitchEmmitterReset()
	{
		foreach (GameObject emitter in m_Emitters)
		{
			emitter.SetActive(false);
			emitter.SetActive(true);
		}
	}

	public override void ButtonReleased(ButtonManager iButton)
	{
		switch (iButton.name)
		{
		case "CloseButton":
			UIController.CloseDialog(name);
			break;
		default:
			if (iButton.name.StartsWith("Button_ruby"))
			{
				// No store to pay in: the purchase does not happen.
				SetProtectActive(false);
				UIController.OpenOkDialogStartCoroutine(null, GameString.GetString("PURCHASE_FAILURE", false, true));
			}
			break;
		}
	}

	protected override void Opened()
	{
		CheckTouch();
	}

	public override bool IsMoneyEnable()
	{
		return true;
	}
}
