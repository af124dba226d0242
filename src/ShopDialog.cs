using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The shop (opened by name "DialogSHOP"; sInstance while it exists). Its shelves of items are
/// built by the shop's shelf controller in its scroll object. While the player places several
/// copies of a bought decoration in a row, SuccessionInfo holds the coordinates placed so far
/// (numbered from 1).
/// </summary>
public class ShopDialog : DialogBase
{
	/// <summary>Where AutoScrollToItem brings the item: the shelves' centre.</summary>
	private const float AUTO_SCROLL_OFFSET = 0f;

	public static new ShopDialog sInstance;

	/// <summary>A shop extension was bought: its animation is playing.</summary>
	public static bool m_BuyExtendShop;

	public Dictionary<int, Vector2Int> SuccessionInfo = new Dictionary<int, Vector2Int>();
	/// <summary>The "buy another one?" dialog has been shown for the current row of placements.</summary>
	public bool HashSuccessionDialogShown;

	/// <summary>The item or category the shop shows first (from a web page's link).</summary>
	private string m_SelectValue = string.Empty;

	protected override void Awake()
	{
		sInstance = this;
		base.Awake();
	}

	private void OnDestroy()
	{
		if (sInstance == this)
		{
			sInstance = null;
		}
	}

	public void SetSelectValue(string value)
	{
		m_SelectValue = (value != null) ? value : string.Empty;
	}

	public bool IsShowing()
	{
		return gameObject.activeInHierarchy && GetState() != PanelState.NONE;
	}

	/// <summary>Scrolls the shelves to the item's icon (named by its item number).</summary>
	public void AutoScrollToItem(int item)
	{
		if (m_ScrollObj == null)
		{
			return;
		}
		Transform icon = _FindItem(m_ScrollObj.transform, item.ToString());
		if (icon != null)
		{
			StartAutoScroll(icon.position, AUTO_SCROLL_OFFSET, null);
		}
	}

	/// <summary>The shelves scroll down to the last of count shelves, height apart.</summary>
	public void SetShelfCount(int count, float height)
	{
		SetLimit(height * Mathf.Max(0, count - 1));
	}

	private static Transform _FindItem(Transform parent, string name)
	{
		foreach (Transform child in parent)
		{
			if (child.name == name)
			{
				return child;
			}
			Transform found = _FindItem(child, name);
			if (found != null)
			{
				return found;
			}
		}
		return null;
	}

	/// <summary>An animal or fishing rod bought with premium currency: it is the player's now.</summary>
	public void UseRubyResult(ItemList item)
	{
		ItemUtility.AddItem(item, 1);
		UIController.GetDialog<UseRubyDialog>("DialogUseRuby").ResetDoubleTouch();
	}

	protected override void StartOpen()
	{
		SuccessionInfo.Clear();
		HashSuccessionDialogShown = false;
		if (m_SelectValue.Length > 0)
		{
			ItemList item;
			if (System.Enum.TryParse(m_SelectValue, out item))
			{
				AutoScrollToItem((int)item);
			}
			m_SelectValue = string.Empty;
		}
		TutorialController.OnOpenShopDialog();
	}

	protected override void Opened()
	{
		CheckTouch();
		UpdateReverb();
		OverLimitCheck();
	}

	protected override void FinishClose()
	{
		base.FinishClose();
		TutorialController.OnCloseShopDialog();
	}

	public override void ButtonReleased(ButtonManager iButton)
	{
		switch (iButton.name)
		{
		case "CloseButton":
			UIController.CloseDialog(name);
			break;
		}
	}

	public override bool IsMoneyEnable()
	{
		return true;
	}
}
