/*
 * An item counts as not inverted when ItemFunction says so for this object, or when it is in the
 * local set, which holds only STONEROADTILE.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public static class NotInvertedItem
{
	public static bool IsNotInvertedItem(ItemList item, GameObject target)
	{
		if (ItemFunction.IsNotInvertedItem(item, target))
		{
			return true;
		}
		if (NotInvertedItem.NotInvertedItemList.Contains(item))
		{
			return true;
		}
		return false;
	}

	private static readonly HashSet<ItemList> NotInvertedItemList = new HashSet<ItemList> { ItemList.STONEROADTILE };
}
