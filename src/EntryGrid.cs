using UnityEngine;

/// <summary>
/// A grid cell from which a decoration is entered, as an offset from the decoration's coordinate.
/// </summary>
public class EntryGrid
{
	public Vector2Int offset;
}
