/*
 * Writes a pair of ids derived from the gate's coordinate into the map grids under it, rerun after
 * every move or turn so the grids follow its current placement.
 */
using UnityEngine;
using MapGrid = MapGridController;

public class Woodgate : DecopartsManager
{
	// Woodgate object occupy 2 grid
	// Sprites of Woodgate must be arranged horizontally or vertically

	[SerializeField] bool m_IsSpriteTurned;

	protected override void OnChangePosition()
	{
		_SetObjectId();
	}

	protected override void OnChangeTurn()
	{
        _SetObjectId();
	}

    // Set the same id to grids occupied with woodgate
	private void _SetObjectId()
	{
		Vector2Int coord = objManager.m_Coord;
        const int off = 1;
        // Doubling the hash and adding one keeps pairs apart for neighbouring hashes, e.g. hash 5
        // gives 10 and 11 while hash 6 gives 12 and 13.
        int id = coord.GetHashCode() * 2;
        int id2 = id + off;
		const int dx = -1;
		const int dy = 1;

		// 移動後のグリッドにid設定
		MapGrid mg = MapController.sInstance.GetMapGrid(coord);
		mg.m_ObjectId = id;
		MapGrid mg2 = MapController.sInstance.GetMapGrid(coord + new Vector2Int(dx, dy));
		mg2.m_ObjectId = id2;

		// The two side cells each take the id of one diagonal cell or the other, flipped whenever
		// exactly one of m_IsSpriteTurned and HasTurned is set.
		if (m_IsSpriteTurned)
		{
			MapGrid mg3 = MapController.sInstance.GetMapGrid(coord + new Vector2Int(dx, 0));
			mg3.m_ObjectId = objManager.HasTurned ? id : id2;
			MapGrid mg4 = MapController.sInstance.GetMapGrid(coord + new Vector2Int(0, dy));
			mg4.m_ObjectId = objManager.HasTurned ? id2 : id;
		}
		else
		{
			MapGrid mg3 = MapController.sInstance.GetMapGrid(coord + new Vector2Int(dx, 0));
            mg3.m_ObjectId = objManager.HasTurned ? id2 : id;
			MapGrid mg4 = MapController.sInstance.GetMapGrid(coord + new Vector2Int(0, dy));
            mg4.m_ObjectId = objManager.HasTurned ? id : id2;
		}
	}
}
