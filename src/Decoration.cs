/// <summary>
/// Item ids of map-grid entries that have no ItemList name: underground pieces, hole plugs, the
/// antenna, the two animated tiles and the old second-island cat shop that is no longer built.
/// They are stored in a grid cell's m_ObjectType like any item id (GameController.MapSet), so they
/// take ids that no ItemList member uses (free: 571-2370).
/// </summary>
public enum Decoration
{
	UNDERGROUND = 2300,
	ANTENNA = 2301,
	HOLE_PLUG_GREEN_NORMAL = 2302,
	HOLE_PLUG_GREEN_MND = 2303,
	HOLE_PLUG_ORANGE = 2304,
	HOLE_PLUG_RED = 2305,
	HOLE_PLUG_YELLOW = 2306,
	TILE_ANIMATION_0 = 2307,
	TILE_ANIMATION_1 = 2308,
	OLD_CATSHOP2 = 2309,
}
