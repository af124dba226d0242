/*
 * Confirmation dialog for extending a building. SetObject must be called before use: it stores the
 * ExtendBuildingObject, shows the description and the comma-formatted price, and keeps an optional
 * callback. On ConsumeButton the player's money is compared with the price. If the player is
 * short, a caution dialog shows the missing amount. Otherwise StartExtend begins the work, the
 * dialog closes and the callback runs.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class ExtendBuildingDialog : DialogBase
{

	ExtendBuildingObject   m_ExtendBuildingObject;
	
	public TextMeshHelper m_PriceFont;
	
	public TextMeshHelper m_TitleFont;
	public TextMeshHelper m_DescriptionFont;
	public TextMeshHelper m_OKButtonFont;
	public TextMeshHelper m_NGButtonFont;
	private Action m_onExtend;

	protected override void StartOpen()
	{
		// The title and button labels are set from text keys each time the dialog starts opening.
		m_TitleFont.SetTextByKeyString("EXTENDTITLE");
		m_OKButtonFont.SetTextByKeyString("EXTEND_BUILDING_YES");
		m_NGButtonFont.SetTextByKeyString("EXTEND_BUILDING_NO");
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
	/// ボタンが押された
	/// これはボタンを放した時
	/// </summary>
	public override void ButtonReleased(ButtonManager iButton) {
		string pattern = iButton.name;
		
		Dictionary<string,int> param;
		
		switch (pattern) {
		case "CloseButton":
			UIController.CloseDialog(this.name);	
			m_ExtendBuildingObject = null;
			break;
		case "ConsumeButton":
			
			// 金額チェック
			if (PlayerController.GetMoney() < m_ExtendBuildingObject.Price) {
				
				param = new Dictionary<string,int>();
				// The shortfall is the price minus the current money; for example, a price of 5000
				// with 3200 money passes LostMoney = 1800.
				param.Add("LostMoney", m_ExtendBuildingObject.Price - (int)PlayerController.GetMoney());
				UIController.OpenCautionDialog(CautionDialog.CautionType.SHORTAGE_MONEY, param);

			} else if (m_ExtendBuildingObject != null && m_ExtendBuildingObject.StartExtend()) {
				UIController.CloseDialog(this.name);
				// The reference is dropped once the dialog closes, so the next open needs
				// SetObject again before ConsumeButton reads the price.
				m_ExtendBuildingObject = null;
				if (m_onExtend != null) {
					m_onExtend();
				}
			}
			break;
		}	
	}

	/// <summary>
	/// 説明文とオブジェクトをセット
	/// </summary>
	/// <param name="description"></param>
	/// <param name="obj"></param>
	public void SetObject(string description, ExtendBuildingObject obj, Action _onExtend = null) {
		m_ExtendBuildingObject = obj;

		m_DescriptionFont.text = description;
		// The price is read through the stored object, so obj must not be null here.
		m_PriceFont.SetText(Util.Number2StringComma(m_ExtendBuildingObject.Price));
		m_onExtend = _onExtend;
	}

	public override bool IsMoneyEnable()
	{
		return false;
	}
}
