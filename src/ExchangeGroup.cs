using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A group of exchange shelves with its shelf look and the badge shown on its top shelf.
/// </summary>
[Serializable]
public class ExchangeGroup
{
	[Serializable]
	public class Layout
	{
		public string shelfName;
		public Color color = Color.white;
		public string badgeName;
		public Color badgeColor = Color.white;
		public string badgeIconName;
		public string badgeText;
		public Color badgeTextColor = Color.black;
		public string labelText;
		public Color labelTextColor = Color.black;
	}

	public List<ExchangeLine> lineList = new List<ExchangeLine>();
	public Layout layout = new Layout();
}
