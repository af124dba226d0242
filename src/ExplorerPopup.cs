using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The explorer house's popup (Tutorial.PopupType.EXPLORER): the explorer's tools the player holds (the items of
/// ShopType.EXPLORERTOOL and the timber felled trees give for the explorer); a tapped one is handed to the
/// callback (ExplorerController.StartExploring), which sends the explorer out with it. The tutorial is told of its
/// opening, its tapped items and its closing, as of the facilities' popup.
/// </summary>
public class ExplorerPopup : BeanPopupBase
{
	private Func<ItemList, bool> m_OnTapTool = null;

	public void Open(Vector3 worldPosition, Func<ItemList, bool> onTapTool)
	{
		m_OnTapTool = onTapTool;
		SetUpItem();
		OpenByWorldPosition(worldPosition, true);
		TutorialController.OnPopUpOpen(Tutorial.PopupType.EXPLORER, ItemNameCache.ToStringCache(ItemList.EXPLORER_HOUME));
	}

	void TapStart(ButtonManager button)
	{
		EL_Singleton<SoundManager>.GetInstance().Play(SoundManager.SE.PopUpTap);
		TutorialController.OnTapPopupItem(button.name);
	}

	void TapEnd(ButtonManager button)
	{
		if (m_OnTapTool != null && m_OnTapTool(GameController.GetItemNameByName(button.name)))
		{
			Close();
		}
	}

	public override void Close()
	{
		bool wasOpened = IsOpened();
		m_OnTapTool = null;
		base.Close();
		if (wasOpened)
		{
			TutorialController.OnPopUpClose(Tutorial.PopupType.EXPLORER);
		}
	}

	public List<ItemList> GetTools()
	{
		List<ItemList> tools = new List<ItemList>();
		foreach (ItemListParam.InnerClass param in GameController.sInstance.m_ItemList.Param)
		{
			if ((param.ShopType == ShopType.EXPLORERTOOL || param.ObjectName == ItemList.EXPLORERTIMBER) && PlayerController.GetItemCount(param.ObjectName) > 0)
			{
				tools.Add(param.ObjectName);
			}
		}
		return tools;
	}

	protected override List<ItemList> GetUnlockedItemList()
	{
		return GetTools();
	}
}
