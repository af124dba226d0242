/*
 * Shows one shelf item with its icon and price, and reports taps to the callback given by the
 * shelf. Sold-out items get their collider turned off, so they cannot be tapped.
 */
using System;
using UnityEngine;

/// <summary>An item icon of a CommonShelf: its item, its price (CommonPrice) and a tap that goes to the shelf's callback.</summary>
public class CommonIcon : MonoBehaviour
{
	public ItemIconSprite m_ItemIcon;
	public BoxCollider m_Collider;

	private int m_ID;
	private Action<CommonIcon> m_OnTapped;

	private void Awake()
	{
		UIController.MakePlaceholder(this);
		ButtonManager button = GetComponent<ButtonManager>();
		if (button == null)
		{
			button = gameObject.AddComponent<ButtonManager>();
		}
		// Sets this object as the target for the button's callbacks.
		button.CallBackClass = gameObject;
	}

	public int GetID()
	{
		return m_ID;
	}

	public void SetData(CommonShelf.ItemData data, Action<CommonIcon> onTapped)
	{
		m_ID = data.id;
		m_OnTapped = onTapped;
		m_ItemIcon.SetSprite(data.itemIcon, data.iconScale);
		CommonPrice price = GetComponent<CommonPrice>();
		if (price == null)
		{
			price = gameObject.AddComponent<CommonPrice>();
		}
		price.SetPrice(data.priceIcon, data.price);
		price.SetSoldout(data.isSoldOut);
		// A sold-out item keeps its icon and price on display but cannot be tapped.
		EnableCollider(!data.isSoldOut);
	}

	public void EnableCollider(bool isEnable)
	{
		m_Collider.enabled = isEnable;
	}

	public void ButtonReleased(ButtonManager iButton)
	{
		// Taps that come before SetData do nothing.
		if (m_OnTapped != null)
		{
			m_OnTapped(this);
		}
	}
}
