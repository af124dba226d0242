using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// The popup over an island object with the items the player can use on it (Tutorial.PopupType): an empty field's
/// crops (HARVEST: those the level unlocks, each with its coin price), an empty flower bed's seeds held (FLOWERBED),
/// the axe on an obstacle tree (AX) and the pickaxe on a rock (PICKAXE). A tap on an item uses it on the object
/// (the opener's callback); when it was used the popup goes, and a close without a use tells the tutorials.
/// </summary>
public class IslandItemPopup : BeanPopupBase
{
	public delegate bool OnUseItemDelegate(ItemList item);

	private Tutorial.PopupType m_Type = Tutorial.PopupType.NONE;
	private List<ItemList> m_Items = new List<ItemList>();
	private OnUseItemDelegate m_OnUseItem;

	public void Open(Tutorial.PopupType type, GameObject target, List<ItemList> items, OnUseItemDelegate onUseItem)
	{
		m_Type = type;
		m_Items = items;
		m_OnUseItem = onUseItem;
		SetUpItem();
		if (type == Tutorial.PopupType.HARVEST)
		{
			// A crop is bought as it is sown: its price stands where a held item's count does.
			foreach (ItemList crop in items)
			{
				TutorialUtility.FindChild(transform, ItemNameCache.ToStringCache(crop)).GetComponentInChildren<TextMeshHelper>(true).SetText(GameController.GetCoinPrice(crop).ToString());
			}
		}
		OpenByWorldPosition(target.transform.position, true);
		TutorialController.OnPopUpOpen(type, target.name);
	}

	protected override List<ItemList> GetUnlockedItemList()
	{
		return m_Items;
	}

	void TapStart(ButtonManager button)
	{
		EL_Singleton<SoundManager>.GetInstance().Play(SoundManager.SE.PopUpTap);
		TutorialController.OnTapPopupItem(button.name);
	}

	void TapEnd(ButtonManager button)
	{
		if (m_OnUseItem != null && m_OnUseItem(GameController.GetItemNameByName(button.name)))
		{
			m_OnUseItem = null;
			base.Close();
		}
	}

	public override void Close()
	{
		m_OnUseItem = null;
		base.Close();
		TutorialController.OnPopUpClose(m_Type);
	}
}
