using UnityEngine;

/// <summary>
/// One cell of the island map (MapController.GetMapGrid): where it is drawn, its floor tile, the
/// item placed on it and whether the island's extension has opened it.
/// </summary>
public class MapGridController
{
	public Vector2Int m_Coord;
	/// <summary>Map-space point of the cell; placed objects stand one unit below it.</summary>
	public Vector3 m_MapPoint;
	/// <summary>The floor (a TILE value).</summary>
	public int m_TileType;
	/// <summary>The item (ItemList value) placed over the cell, -1 when none.</summary>
	public int m_ObjectType = -1;
	/// <summary>Cells of one object that spans several cells share an id.</summary>
	public int m_ObjectId;
	public bool m_IsExtended;
}
