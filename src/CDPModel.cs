using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Saved parts of one custom-built decoration: p is its map coordinate, i the item ids of its
/// sub parts in genre order.
/// </summary>
[Serializable()]
public class CDPModel
{
	public Vector2Int p;
	public List<int> i = new List<int>();

	public CDPModel()
	{
	}

	public CDPModel(Vector2Int coord, List<ItemList> subObjects)
	{
		p = coord;
		if (subObjects != null)
		{
			i = subObjects.ConvertAll(item => (int)item);
		}
	}
}
