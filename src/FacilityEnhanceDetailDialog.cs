using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A facility's enhancements (opened for a FacilityEnhanceDataModel): its name and, under
/// Dialog/Dialog/SelectContents/SubContents, a button for each ability, named after it (shown for the abilities the
/// facility has), with its text: what one unlock costs (coins, cat coins, items), or its level once unlocked. A tap on
/// a locked ability pays its cost and unlocks it, and the facility shows its enhance effect; what is short is told in
/// the caution dialog.
/// </summary>
public class FacilityEnhanceDetailDialog : DialogBase
{
	private const string ABILITY_PATH = "Dialog/Dialog/SelectContents/SubContents/";

	public TextMeshHelper m_NameText;

	private FacilityEnhanceDataModel m_Data;

	public void SetUp(FacilityEnhanceDataModel data)
	{
		m_Data = data;
		m_NameText.SetTextByKeyString(data.m_FacilityItemList.ToString());
		_ShowAbilities();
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
		FacilityEnhanceUtil.ABILITY ability;
		if (iButton.name == "CloseButton")
		{
			UIController.CloseDialog(name);
		}
		else if (m_Data != null && Enum.TryParse(iButton.name, out ability) && m_Data.HasAbility(ability) && m_Data.GetAbilityLevel(ability) == 0)
		{
			_Enhance(ability);
		}
	}

	private void _ShowAbilities()
	{
		foreach (FacilityEnhanceUtil.ABILITY ability in Enum.GetValues(typeof(FacilityEnhanceUtil.ABILITY)))
		{
			Transform button = transform.FindChild(ABILITY_PATH + ability);
			if (button == null)
			{
				continue;
			}
			button.gameObject.SetActive(m_Data.HasAbility(ability));
			TextMeshHelper text = button.GetComponentInChildren<TextMeshHelper>(true);
			if (text == null || !m_Data.HasAbility(ability))
			{
				continue;
			}
			int level = m_Data.GetAbilityLevel(ability);
			text.SetText(level > 0 ? "Lv " + level : _CostText(ability));
		}
	}

	private string _CostText(FacilityEnhanceUtil.ABILITY ability)
	{
		List<string> costs = new List<string>();
		if (m_Data.GetUpgradeCoin(ability) > 0)
		{
			costs.Add(Util.Number2StringComma(m_Data.GetUpgradeCoin(ability)) + " " + GameString.GetString("COIN"));
		}
		if (m_Data.GetUpgradeCatCoin(ability) > 0)
		{
			costs.Add(Util.Number2StringComma(m_Data.GetUpgradeCatCoin(ability)) + " " + GameString.GetString(ItemList.CATCOIN.ToString()));
		}
		foreach (KeyValuePair<ItemList, int> item in m_Data.GetUpgradeItems(ability))
		{
			costs.Add(GameString.GetString(item.Key.ToString()) + " x" + item.Value);
		}
		return string.Join(", ", costs.ToArray());
	}

	/// <summary>Pays the ability's cost and unlocks it; what is short (coins first, then items) is told instead.</summary>
	private void _Enhance(FacilityEnhanceUtil.ABILITY ability)
	{
		int coin = m_Data.GetUpgradeCoin(ability);
		int catCoin = m_Data.GetUpgradeCatCoin(ability);
		Dictionary<ItemList, int> items = m_Data.GetUpgradeItems(ability);
		Dictionary<string, int> param = new Dictionary<string, int>();
		if (PlayerController.GetMoney() < coin)
		{
			param.Add("LostMoney", coin - (int)PlayerController.GetMoney());
			UIController.OpenCautionDialog(CautionDialog.CautionType.SHORTAGE_MONEY, param);
			return;
		}
		if (PlayerController.GetCatCoin() < catCoin)
		{
			return;
		}
		foreach (KeyValuePair<ItemList, int> item in items)
		{
			if (PlayerController.GetItemCount(item.Key) < item.Value)
			{
				param.Add("ItemId", (int)item.Key);
				param.Add("NeedCount", item.Value - PlayerController.GetItemCount(item.Key));
				UIController.OpenCautionDialog(CautionDialog.CautionType.SHORTAGE_ITEM, param);
				return;
			}
		}
		PlayerController.AddMoney(-coin, false, "FacilityEnhance");
		PlayerController.AddDummyMoney(-coin, true);
		if (catCoin > 0)
		{
			PlayerController.SubCatCoin(catCoin, "FacilityEnhance");
		}
		foreach (KeyValuePair<ItemList, int> item in items)
		{
			PlayerController.AddItemCount(item.Key, -item.Value);
		}
		m_Data.LevelUpAbility(ability);
		m_Data.StartEnhanceLevelUpEffect();
		_ShowAbilities();
	}
}
