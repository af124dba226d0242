/// <summary>
/// Which of a cell's four neighbours hold the same item (MapController.GetSameCoordForDecoparts),
/// as bits: LEFT_UP 1, RIGHT_UP 2, RIGHT_DOWN 4, LEFT_DOWN 8; each combination has its name.
/// </summary>
public enum DIRECTION
{
	NONE = 0,
	LEFT_UP = 1,
	RIGHT_UP = 2,
	UP_ALL = 3,
	RIGHT_DOWN = 4,
	LEFT_UP_SYM = 5,
	RIGHT_ALL = 6,
	NON_LEFT_DOWN = 7,
	LEFT_DOWN = 8,
	LEFT_ALL = 9,
	RIGHT_UP_SYM = 10,
	NON_RIGH_DOWN = 11,
	DOWN_ALL = 12,
	NON_RIGH_UP = 13,
	NON_LEFT_UP = 14,
	ALL = 15,
}
