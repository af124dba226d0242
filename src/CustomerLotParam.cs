using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Which customers may come (Resources/CustomerLotParam.param, CustomerLotController): each one's
/// lottery group and weight in it, the cruise ship level it needs, and the conditions that unlock
/// it (LotParam: customerID -1 for all customers; itemID -2 counts orders, -1 all items, else one
/// item; count: how many are needed).
/// </summary>
public class CustomerLotParam : DataClassBase
{
	public List<InnerClass> param = new List<InnerClass>();

	[Serializable]
	public class InnerClass
	{
		public Customer.CUSTOMER_ID customerID = Customer.CUSTOMER_ID.NONE;
		public int groupID;
		public int weight;
		public CruiseShipInfo.KIND cruiseShipLevel = CruiseShipInfo.KIND.NONE;
		public List<LotParam> lotParam = new List<LotParam>();

		[Serializable]
		public class LotParam
		{
			public int customerID = -1;
			public int itemID = -2;
			public int count;
		}
	}

	public InnerClass GetParam(Customer.CUSTOMER_ID customerId)
	{
		foreach (InnerClass p in param)
		{
			if (p.customerID == customerId)
			{
				return p;
			}
		}
		return null;
	}
}
