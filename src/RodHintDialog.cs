/*
 * Shows a hint about where rods come from, either the rod box or the shop. Setup picks the
 * matching icon and localized text, and CloseButton closes the dialog, which deactivates its
 * GameObject when closing ends.
 */
using UnityEngine;

public class RodHintDialog : DialogBase
{

	public TextMeshHelper Text;

	public GameObject m_ShopIcon;	//ショップ画像
	public GameObject m_RodBoxIcon;	//ロッドボックス画像

	public override void ButtonReleased(ButtonManager iButton)
	{
		switch(iButton.name) 
		{
			case "CloseButton":
				UIController.CloseDialog(name);
				break;
		}
	}

	protected override void StartOpen()
	{
	}

	protected override void Open()
	{
	}

	protected override void FinishOpen()
	{
	}

	protected override void Opened()
	{
		CheckTouch();
	}

	protected override void StartClose()
	{
	}

	protected override void Close()
	{
	}

	protected override void FinishClose()
	{
		gameObject.SetActive(false);
	}


	/// <summary>
	/// Only RODBOX and SHOP change anything. Any other value leaves the icons and text as they
	/// were.
	/// </summary>
	public void Setup(RodHintType type) {
		switch (type) {
			case RodHintType.RODBOX:
				m_RodBoxIcon.SetActive(true);
				m_ShopIcon.SetActive(false);
				Text.SetTextByKeyString("HINT_ROD1", true, string.Empty);
				break;
			case RodHintType.SHOP:
				m_RodBoxIcon.SetActive(false);
				m_ShopIcon.SetActive(true);
				Text.SetTextByKeyString("HINT_ROD2", true, string.Empty);
				break;
		}
	}

	//お金を消費するダイアログかどうか
	public override bool IsMoneyEnable()
	{
		return false;
	}
}
