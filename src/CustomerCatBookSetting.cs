using System;
using UnityEngine;

/// <summary>
/// The customer book's ranks (Resources/CustomerCatBookSetting.param): how many served orders of a
/// customer reach each rank. RANK is zero-based (the server counts from 1); LOCK: the customer is
/// not in the book yet.
/// </summary>
public class CustomerCatBookSetting : DataClassBase
{
	public enum RANK
	{
		LOCK = -1,
		RANK1,
		RANK2,
		RANK3,
		RANK4,
	}

	[SerializeField]
	private	InnerClass		[]m_Param;
	public	InnerClass[] Param { get { return m_Param; } }

	[Serializable]
	public class InnerClass
	{
		[SerializeField]
		private	Customer.CUSTOMER_ID	m_CustomerId	= Customer.CUSTOMER_ID.NONE;
		/// <summary>The served orders each rank needs, RANK1 first.</summary>
		[SerializeField]
		private	int[]					m_OrderCount	= new int[0];

		//	Property.
		public	Customer.CUSTOMER_ID	CustomerId	{ get { return m_CustomerId; } }
		public	int[]					OrderCount	{ get { return m_OrderCount; } }
	}

	public InnerClass GetParam(Customer.CUSTOMER_ID customerId)
	{
		if (m_Param == null)
		{
			return null;
		}
		foreach (InnerClass param in m_Param)
		{
			if (param.CustomerId == customerId)
			{
				return param;
			}
		}
		return null;
	}

	/// <summary>The highest rank the served orders reach (LOCK below the first).</summary>
	public RANK GetRank(Customer.CUSTOMER_ID customerId, int orderCount)
	{
		InnerClass param = GetParam(customerId);
		RANK rank = RANK.LOCK;
		if (param == null)
		{
			return rank;
		}
		for (int i = 0; i < param.OrderCount.Length && i <= (int)RANK.RANK4; i++)
		{
			if (orderCount >= param.OrderCount[i])
			{
				rank = (RANK)i;
			}
		}
		return rank;
	}
}
