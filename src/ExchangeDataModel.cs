using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// An exchange as the server shows it: its groups of shelves and the item it is paid in.
/// </summary>
[Serializable]
public class ExchangeDataModel
{
	[Serializable]
	public class Layout
	{
		/// <summary>The item the trades are paid in (shown with the player's count).</summary>
		public int srcItemID;
		public Color fontColor = Color.black;
	}

	public List<ExchangeGroup> groupList = new List<ExchangeGroup>();
	public Layout layout = new Layout();
}
