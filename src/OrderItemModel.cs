using System;

/// <summary>An item an order reward bonus applies to (/parameter/get), by its item number.</summary>
[Serializable]
public class OrderItemModel
{
	public int id;
}
