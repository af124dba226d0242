using System;
using UnityEngine;

/// <summary>
/// The second island's customer orders (Resources/OrderListIsland2.param), indexed by order id:
/// who may place each one (-1: any customer) within which player levels, what it pays (experience,
/// coins, and the range of cat coins drawn for it) and up to two ordered items with their counts.
/// </summary>
public class OrderListIsland2 : DataClassBase
{
	/// <summary>Item slots an order has.</summary>
	public const int ORDER_ITEM_MAX = 2;

	[SerializeField]
	private	InnerClass		[]m_Param;
	public	InnerClass[] Param { get { return m_Param; } }

	[Serializable]
	public class InnerClass
	{
		[SerializeField]
		private	int			m_OrderId;
		[SerializeField]
		private	int			m_CustomerId	= -1;
		[SerializeField]
		private	int			m_OrderMinLevel;
		[SerializeField]
		private	int			m_OrderMaxLevel;
		[SerializeField]
		private	int			m_ExperiencePoint;
		[SerializeField]
		private	int			m_Money;
		[SerializeField]
		private	int			m_NyanCoinMin;
		[SerializeField]
		private	int			m_NyanCoinMax;
		[SerializeField]
		private	ItemList	m_Order_0		= ItemList.NONE;
		[SerializeField]
		private	ItemList	m_Order_1		= ItemList.NONE;
		[SerializeField]
		private	int			m_OrderCount_0;
		[SerializeField]
		private	int			m_OrderCount_1;

		//	Property.
		public	int			OrderId			{ get { return m_OrderId; } }
		public	int			CustomerId		{ get { return m_CustomerId; } }
		public	int			OrderMinLevel	{ get { return m_OrderMinLevel; } }
		public	int			OrderMaxLevel	{ get { return m_OrderMaxLevel; } }
		public	int			ExperiencePoint	{ get { return m_ExperiencePoint; } }
		public	int			Money			{ get { return m_Money; } }
		public	int			NyanCoinMin		{ get { return m_NyanCoinMin; } }
		public	int			NyanCoinMax		{ get { return m_NyanCoinMax; } }

		/// <summary>How many items the order asks for (the filled slots come first).</summary>
		public int GetItemCount()
		{
			int count = 0;
			for (int i = 0; i < ORDER_ITEM_MAX; i++)
			{
				if (GetOrderItem(i) != ItemList.NONE)
				{
					count++;
				}
			}
			return count;
		}

		public ItemList GetOrderItem(int index)
		{
			switch (index)
			{
			case 0:
				return m_Order_0;
			case 1:
				return m_Order_1;
			}
			return ItemList.NONE;
		}

		public int GetOrderItemCount(int index)
		{
			switch (index)
			{
			case 0:
				return m_OrderCount_0;
			case 1:
				return m_OrderCount_1;
			}
			return 0;
		}
	}

	/// <summary>The order's row; null for an id the table does not hold.</summary>
	public InnerClass GetParam(int orderId)
	{
		if (m_Param == null || orderId < 0 || orderId >= m_Param.Length)
		{
			return null;
		}
		return m_Param[orderId];
	}
}
