/*
 * Holds order rows and answers two questions about an order id: whether it is a fishing order and
 * whether it is a flower-bed order. Each row carries player, fishing and flower-bed level ranges,
 * rewards, up to three requested items with counts, and a difficulty. These are stored in narrow
 * integer types, which the properties widen or cast. Both queries scan m_Param from the start and
 * decide from the first row whose OrderId matches.
 */
using UnityEngine;
using System;

public class OrderList : DataClassBase
{
	[SerializeField]
	private	InnerClass		[]m_Param;
	public	InnerClass[] Param { get { return m_Param; } }

	[Serializable]
	public class InnerClass
	{
		[SerializeField]
		private	int		m_OrderId;
		[SerializeField]
		private short		m_OrderMinLevel;
		[SerializeField]
		private	short		m_OrderMaxLevel;
		[SerializeField]
		private	short		m_OrderFishMinLevel;
		[SerializeField]
		private	short		m_OrderFishMaxLevel;
		[SerializeField]
		private	short		m_OrderFlowerBedMinLevel;
		[SerializeField]
		private	short		m_OrderFlowerBedMaxLevel;
		[SerializeField]
		private	short		m_EventID;
		[SerializeField]
		private	int		m_ExperiencePoint;
		[SerializeField]
		private	int		m_Money;
		/// <summary>
		/// Requested items are kept as shorts, and Order_0 to Order_2 cast them to and from
		/// ItemList, so an item value outside the short range would not survive a set followed by a
		/// get.
		/// </summary>
		[SerializeField]
		private	short		m_Order_0;
		[SerializeField]
		private	short		m_Order_1;
		[SerializeField]
		private	short		m_Order_2;
		[SerializeField]
		private	sbyte		m_OrderCount_0;
		[SerializeField]
		private	sbyte		m_OrderCount_1;
		[SerializeField]
		private	sbyte		m_OrderCount_2;
		/// <summary>
		/// Difficulty is exposed as int but stored as sbyte, so its setter narrows the value: in
		/// the default unchecked context, 200 is stored as -56.
		/// </summary>
		[SerializeField]
		private	sbyte		m_Difficulty;

		//	Property.
		public	int		OrderId							{ get { return m_OrderId; }						set { m_OrderId = value; } }
		public	short			OrderMinLevel					{ get { return m_OrderMinLevel; }						set { m_OrderMinLevel = value; } }
		public	short			OrderMaxLevel					{ get { return m_OrderMaxLevel; }						set { m_OrderMaxLevel = value; } }
		public	short			OrderFishMinLevel				{ get { return m_OrderFishMinLevel; }					set { m_OrderFishMinLevel = value; } }
		public	short			OrderFishMaxLevel				{ get { return m_OrderFishMaxLevel; }					set { m_OrderFishMaxLevel = value; } }
		public	short			OrderFlowerBedMinLevel			{ get { return m_OrderFlowerBedMinLevel; }				set { m_OrderFlowerBedMinLevel = value; } }
		public	short			OrderFlowerBedMaxLevel			{ get { return m_OrderFlowerBedMaxLevel; }				set { m_OrderFlowerBedMaxLevel = value; } }
		public	short			EventId							{ get { return m_EventID; }						set { m_EventID = value; } }
		public	int		ExperiencePoint					{ get { return m_ExperiencePoint; }						set { m_ExperiencePoint = value; } }
		public	int		Money							{ get { return m_Money; }						set { m_Money = value; } }
		public	ItemList		Order_0							{ get { return (ItemList)m_Order_0; }				set { m_Order_0 = (short)value; } }
		public	ItemList		Order_1							{ get { return (ItemList)m_Order_1; }				set { m_Order_1 = (short)value; } }
		public	ItemList		Order_2							{ get { return (ItemList)m_Order_2; }				set { m_Order_2 = (short)value; } }
		public	sbyte			OrderCount_0					{ get { return m_OrderCount_0; }						set { m_OrderCount_0 = value; } }
		public	sbyte			OrderCount_1					{ get { return m_OrderCount_1; }						set { m_OrderCount_1 = value; } }
		public	sbyte			OrderCount_2					{ get { return m_OrderCount_2; }						set { m_OrderCount_2 = value; } }
		public	int		Difficulty							{ get { return m_Difficulty; }						set { m_Difficulty = (sbyte)value; } }
	}

	/// <summary> 釣りができる依頼であるかのフラグを返す </summary>
	public bool IsFishingOrder(int orderId)
	{
		// A null m_Param throws here. When several rows share an OrderId, only the first one is
		// consulted.
		foreach(InnerClass ic in m_Param)
		{
			//	依頼IDが同じだったら
			if( ic.OrderId == orderId )
			{
				// 釣りのレベルリミットを記載していたらtrueを返す
				return (ic.OrderFishMinLevel > 0);
			}
		}
		// An unknown id gives false, the same answer as a found row whose fishing minimum level is
		// 0 or less.
		return false;
	}

	/// <summary> 花壇を作る依頼かのフラグを返す </summary>
	public bool IsFlowerBedOrder(int orderId)
	{
		// Same scan as IsFishingOrder, but the test is whether OrderFlowerBedMinLevel is above 0.
		// An unknown id also gives false.
		foreach(InnerClass ic in m_Param)
		{
			//	依頼IDが同じだったら
			if( ic.OrderId == orderId )
			{
				// 花壇のレベルリミットを記載していたらtrueを返す
				return (ic.OrderFlowerBedMinLevel > 0);
			}
		}
		return false;
	}


}
