using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The shop orders' records: a second-island customer's order (CustomerData, kept by
/// CustomerManager), a present that comes with an order (SpecialPresent: the item's number,
/// ItemId -1 for none), and a first-island visitor as it is saved (VisitorData).
/// </summary>
[Serializable]
public class OrderShopModel
{
	[Serializable]
	public class SpecialPresent
	{
		public int ItemId = -1;
		public int ItemCount;
		/// <summary>Shown as a wrapped present instead of its item.</summary>
		public bool HideIcon;
	}

	[Serializable]
	public class CustomerData
	{
		public Customer.CUSTOMER_ID CustomerId = Customer.CUSTOMER_ID.NONE;
		public int OrderId = -1;
		/// <summary>The cat coins the order pays.</summary>
		public int NyanCoinCount;
		public List<SpecialPresent> SpecialItems = new List<SpecialPresent>();
		/// <summary>Ordered during an online (order present) event.</summary>
		public bool IsOnline;
		/// <summary>The GameString key of what the customer says.</summary>
		public string SerifKey = string.Empty;
	}

	[Serializable]
	public class VisitorData
	{
		public int OrderId = -1;
		/// <summary>Where the visitor stands (its start point on the second island).</summary>
		public float x;
		public float y;
		public float z;
		public Color CatColor = Color.white;
		public List<string> OptionList;
		public Color FlowerColor;
		public List<SpecialPresent> SpecialItems = new List<SpecialPresent>();
		public bool IsOnline;
	}
}
