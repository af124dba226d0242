using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// The premium currency store (opened by name "DialogAddRuby"): the packs the server sells
/// (/gold/purchaseitemlist), a buy button each ("Button_ruby_" and the pack's product id). Buying
/// goes through the platform's store, which is not here: the billing stand-in answers that nothing
/// was paid, so the dialog says so and nothing is granted.
/// ShopReceiver.buyItem is where a paid purchase would come back.
/// </summary>
public class AddRubyDialog : DialogBase
{
	public PurchaseItemListModel ItemList;
	/// <summary>Blocks the buttons while a purchase is under way.</summary>
	public GameObject m_ProtectPanel;
	public GameObject[] m_Emitters = new GameObject[0];
	/// <summary>The buy button copied for each pack, three to a row.</summary>
	public ButtonManager m_PackButtonPrefab;
	static readonly Vector2 PACK_BUTTON_SPACING = new Vector2(300f, -120f);
	List<GameObject> m_PackButtons = new List<GameObject>();

	public void SetItemList()
	{
		WebRequest.sInstance.GetPurchaseItemList(result =>
		{
			ItemList = result;
			SetPackButtons();
			UIController.OpenDialog(name);
		}, () => gameObject.SetActive(false));
	}

	void SetPackButtons()
	{
		foreach (GameObject button in m_PackButtons)
		{
			Destroy(button);
		}
		m_PackButtons.Clear();
		for (int i = 0; i < ItemList.goldItems.Count; i++)
		{
			ButtonManager button = Instantiate(m_PackButtonPrefab, transform);
			button.name = "Button_ruby_" + ItemList.goldItems[i].productId;
			button.transform.localPosition = m_PackButtonPrefab.transform.localPosition
				+ new Vector3(PACK_BUTTON_SPACING.x * (i % 3), PACK_BUTTON_SPACING.y * (i / 3), 0f);
			button.gameObject.SetActive(true);
			m_PackButtons.Add(button.gameObject);
		}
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
