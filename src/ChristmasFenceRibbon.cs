/*
 * Chooses which of two ribbon objects is shown on a fence piece. It looks at which fences on this
 * piece are active and whether neighbouring grid cells hold the same object type. ConnectAction
 * reads the piece's coordinate from ObjectManager and queries MapController. The rules run in
 * order and each one overwrites the ribbons, so the last rule that matches decides the result.
 */
using UnityEngine;
/// <summary>
/// クリスマスフェンスリボン
/// </summary>
public class ChristmasFenceRibbon : DecoPartConnect
{
	[SerializeField]
	private GameObject Fence_R;
	[SerializeField]
	private GameObject Fence_L;
	[SerializeField]
	private GameObject Ribbon_R;
	[SerializeField]
	private GameObject Ribbon_L;


	public override void ConnectAction()
	{
		//自身のオブジェクトの情報を取得
		ObjectManager myData = this.GetComponent<ObjectManager>();
		int objID = myData.m_ObjectType;
		Vector2Int coord = myData.m_Coord;

		//隣接チェック 
		bool rightNearObj = false;
		// The right neighbour is at y - 1 and the left neighbour at x + 1. The right check is
		// skipped on the map's minimum row.
		bool leftNearObj = false;
		//右チェック
		if (!IsBottomLeftCorner(coord) && MapController.sInstance.GetMapGrid(coord - new Vector2Int(0, 1)).m_ObjectType == objID)	{
			rightNearObj = true;
		}

		//左チェック
		if (MapController.sInstance.GetMapGrid(coord + new Vector2Int(1, 0)).m_ObjectType == objID)	{
			leftNearObj = true;
		}

		//隣接オブジェクト、自オブジェクトのフェンスの状態でリボンの表示を制御
		//右側
		if (Fence_R.activeSelf || rightNearObj)		{
			Ribbon_L.SetActive(false);
			Ribbon_R.SetActive(true);
		}
		//左側
		if (Fence_L.activeSelf || leftNearObj)		{
			Ribbon_L.SetActive(true);
			Ribbon_R.SetActive(false);
		}

		if (Fence_R.activeSelf && Fence_L.activeSelf)	{
			if (rightNearObj)			{
				if (leftNearObj)				{
					Ribbon_L.SetActive(true);
					Ribbon_R.SetActive(false);
				}
			}
		}

		//全部false = 一個しか置いてない時は左側にリボン
		if (!Fence_R.activeSelf && !Fence_L.activeSelf && !rightNearObj && !leftNearObj)	{
			// A lone piece with no fences and no matching neighbours shows the left ribbon.
			Ribbon_L.SetActive(true);
			Ribbon_R.SetActive(false);
		}
	}


	/// <summary>
	/// True when the coordinate lies on the current map's minimum row.
	/// </summary>
	public bool IsBottomLeftCorner(Vector2Int coord)
	{
		return coord.y == MapController.sInstance.GetCurMapSize().minRow;
	}
}
