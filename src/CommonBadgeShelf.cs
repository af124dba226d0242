using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>A CommonShelf that may carry a group's badge (the first shelf of each group) and has a border.</summary>
public class CommonBadgeShelf : CommonShelf
{
	public exSpriteBorder m_ShelfBorder;
	public CommonBadge m_Badge;

	private int m_No = -1;

	private void Awake()
	{
		UIController.MakePlaceholder(this);
		m_Badge.gameObject.SetActive(false);
	}

	public int GetNo()
	{
		return m_No;
	}

	public void Initialize(int no, List<ItemData> items, Layout layout, Action<CommonIcon> onTapped)
	{
		m_No = no;
		SetItems(items, layout, onTapped);
	}

	public exSpriteBorder GetShelfBorder()
	{
		return m_ShelfBorder;
	}

	public void SetBadge(CommonBadge.InitData data)
	{
		m_Badge.gameObject.SetActive(true);
		m_Badge.SetData(data);
	}

	/// <summary>Empties the shelf for reuse.</summary>
	public void Reset()
	{
		m_No = -1;
		ClearIcons();
		m_Badge.gameObject.SetActive(false);
	}
}
