/// <summary>
/// The floor of a map cell (MapGridController.m_TileType) when no tile item lies on it; a tile
/// item lies there as its item id. Both are below every item id, so the tile loop of
/// GameController.MapSet skips them.
/// </summary>
public enum TILE
{
	/// <summary>Plain ground.</summary>
	NONE = -1,
	/// <summary>An invisible floor: a pier or an underground piece may stand there.</summary>
	VIRTUAL = -2,
}
