using System;

/// <summary>
/// A draw-table entry as the server parameters send it: item is the item's object id.
/// </summary>
[Serializable]
public class DropPerItemModel
{
	public int per;
	public int item;
	public int quantity;
}
