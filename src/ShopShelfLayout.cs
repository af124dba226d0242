using System;
using UnityEngine;

/// <summary>
/// The looks a shop shelf can take (set on the shelf, ShopShelf): the shelf's border and colour by
/// its ShelfType, the badge's pictures and colours by its BadgeType, the label's colours by its
/// LabelType (each type stored as the enum's number).
/// </summary>
public class ShopShelfLayout
{
	[Serializable]
	public class ShelfLayout
	{
		public int m_shelfType;
		public exGUIBorder m_border;
		public Color m_color = Color.white;
	}

	[Serializable]
	public class BadgeLayout
	{
		public int m_badgeType;
		public string m_badgeImageName = string.Empty;
		public Color m_badgeColor = Color.white;
		public string m_badgeIconImageName = string.Empty;
		public Color m_badgeIconColor = Color.white;
		public float m_badgeIconScale = 1f;
		public Color m_textColor = Color.white;
	}

	[Serializable]
	public class LabelLayout
	{
		public int m_Type;
		public Color m_textColor = Color.white;
		public Color m_color = Color.white;
	}
}
