using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The customer lottery's groups (Resources/CustomerGroupParam.param): the percent chance that a
/// coming customer is of each group (CustomerLotController).
/// </summary>
public class CustomerGroupParam : DataClassBase
{
	public List<InnerClass> param = new List<InnerClass>();

	[Serializable]
	public class InnerClass
	{
		public int groupID;
		public int weight;
	}

	/// <summary>The group's row; a group the table does not hold weighs 0.</summary>
	public InnerClass GetParam(int groupId)
	{
		foreach (InnerClass p in param)
		{
			if (p.groupID == groupId)
			{
				return p;
			}
		}
		InnerClass none = new InnerClass();
		none.groupID = groupId;
		return none;
	}
}
