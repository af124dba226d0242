using UnityEngine;

/// <summary>
/// The layout of the two islands' grids (MapController). A cell (x, y) has its centre at
/// ORIGIN + x * STEP_X + y * STEP_Y: x runs to the front right and y to the back right, so a larger
/// y lies further back. Objects stand one unit under a cell's centre, on its front corner, and
/// cover the cells toward smaller x and larger y (ObjectManager.SetOnMap).
/// </summary>
public static class MapControllerConstant
{
	/// <summary>See MapType.</summary>
	public static class MapType
	{
		public const MAP_TYPE FIRST = MAP_TYPE.FIRST_MAP;
		public const MAP_TYPE SECOND = MAP_TYPE.SECOND_MAP;
	}

	public static readonly Vector2 STEP_X = new Vector2(2f, -1f);
	public static readonly Vector2 STEP_Y = new Vector2(2f, 1f);

	// 島1: 30列 x 56行 (RockTreeGenerator: cell (x, 32 + q) stands at (2x + 2q + 4, -x + q + 31)). 拡張前に使えるのは手前の陸の中央の列だけ (奥の陸は橋、その奥は階段で開く)
	public static readonly Vector2 FIRST_ORIGIN = new Vector2(-60f, 0f);
	public const int FIRST_COLUMNS = 30;
	public const int FIRST_ROWS = 56;
	public const int FIRST_OPEN_COLUMN_MIN = 10;
	public const int FIRST_OPEN_COLUMN_MAX = 20;
	/// <summary>The sandy beach (ExtendFieldManager.SANDY_BEACH_INDEX) adds these rows in front of row 0.</summary>
	public const int FIRST_SEASIDE_ROWS = 3;
	/// <summary>Rows of the three lands the signboards open (ids 0-9, 10-19 and 25-34), and their first rows.</summary>
	public static readonly int[] FIRST_LAND_ROW_MIN = { 0, 13, 31 };
	public static readonly int[] FIRST_LAND_ROW_MAX = { 13, 31, FIRST_ROWS };
	/// <summary>Field ids of the third land start here (20-24 are the bridge, the staircase and the landings).</summary>
	public const int FIRST_THIRD_LAND_ID = 25;
	/// <summary>The field ids of the bridge to the second land and the staircase to the third.</summary>
	public const int FIRST_BRIDGE_ID = 20;
	public const int FIRST_STAIRCASE_ID = 21;
	/// <summary>Each field id opens two columns: the first five of a land to the front (8-9, 6-7 ... 0-1), the next five to the back (20-21 ... 28-29).</summary>
	public const int FIELD_ID_PER_SIDE = 5;

	// 島2: 32 x 32, 拡張エリアのマス (ExtendAreaManager) は拡張するまで使えない
	public static readonly Vector2 SECOND_ORIGIN = new Vector2(-82.5f, -4.5f);
	public const int SECOND_COLUMNS = 32;
	public const int SECOND_ROWS = 32;

	/// <summary>What a cell of a removed object holds until its animation ends (RockManager, ObstacleTreeManager).</summary>
	public const int DESTROYING_OBJECT = -1004;
}
