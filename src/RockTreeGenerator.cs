/*
 * Scatters randomly chosen tree and rock prefabs as children of this object over a band of map
 * cells. Each cell id is drawn from [m_StartIndex, m_EndIndex) and redrawn while IsInvalidMapID
 * rejects it. The id is then turned into a local position by CalculateMapIdToPos. Both helpers
 * read the column count from MapController's current map.
 */
using UnityEngine;

public class RockTreeGenerator : MonoBehaviour 
{
	[SerializeField]
	private GameObject m_Rock;
	[SerializeField]
	private GameObject m_Tree1;
	[SerializeField]
	private GameObject m_Tree2;
	[SerializeField]
	private GameObject m_Tree3;

	[SerializeField]
	private int m_StartIndex = 960;
	[SerializeField]
	private int m_EndIndex = 1680;
	[SerializeField]
	private int m_StartX = 4;
	[SerializeField]
	private int m_XWeight = 2;
	[SerializeField]
	private int m_StartY = 31;
	[SerializeField]
	private int m_YWeight = 1;

	[SerializeField]
	private int m_TreeCount = 10;
	[SerializeField]
	private int m_RockCount = 10;
	
	public void GenerateRockTree()
	{
		for( int i=0 ; i<m_TreeCount ; ++i )
		{
			// Random.Range with int arguments leaves out its upper bound, so ids run up to
			// m_EndIndex minus one. Picks are not deduplicated, so two objects can land on one
			// cell.
			int nMapID = Random.Range( m_StartIndex , m_EndIndex );
			while( IsInvalidMapID(nMapID) )
			{
				nMapID = Random.Range( m_StartIndex , m_EndIndex );
			}

			int height = 0;
			int width = 0;
			
			// Yields 0, 1 or 2 with equal odds, picking m_Tree1, m_Tree2 or m_Tree3.
			int nTreeID = Random.Range( 0 , 3 );

			CalculateMapIdToPos( nMapID , out height , out width );
			GameObject goTree =  null;
			if( nTreeID == 0 )
				goTree = Instantiate( m_Tree1 );
			else if( nTreeID == 1 )
				goTree = Instantiate( m_Tree2 );
			else 
				goTree = Instantiate( m_Tree3 );
			
			goTree.transform.parent = transform;
			// Trees and rocks number their clones separately, each counting from zero.
			goTree.transform.name = goTree.transform.name.Replace( "(Clone)" , string.Empty ) + "_" + i;
			// Depth is height plus one, so objects with equal height share a depth.
			goTree.transform.localPosition = new Vector3( width , height , height + 1 );
		}

		for( int i=0 ; i<m_RockCount ; ++i )
		{
			int nMapID = Random.Range( m_StartIndex , m_EndIndex );
			while( IsInvalidMapID(nMapID) )
			{
				nMapID = Random.Range( m_StartIndex , m_EndIndex );
			}
			
			int height = 0;
			int width = 0;
			
			CalculateMapIdToPos( nMapID , out height , out width );
			GameObject goRock = Instantiate( m_Rock );
			goRock.transform.parent = transform;
			goRock.transform.name = goRock.transform.name.Replace( "(Clone)" , string.Empty ) + "_" + i;
			goRock.transform.localPosition = new Vector3( width , height , height + 1 );
		}
	}

	bool IsInvalidMapID( int mapId )
	{
		MapController.MapRect rt = MapController.sInstance.GetCurMapSize();
		int nMapID = mapId-m_StartIndex;
		// Rejects cells in the last column of each row, with columns counted from m_StartIndex.
		int remainder = nMapID % rt.maxColumn;
		return ( remainder == rt.maxColumn-1 );
	}

	void CalculateMapIdToPos( int mapId , out int height , out int width )
	{
		MapController.MapRect rt = MapController.sInstance.GetCurMapSize();
		int nMapID = mapId-m_StartIndex;
		int remainder = nMapID % rt.maxColumn;
		int quotient =  nMapID / rt.maxColumn;
		// A column step adds m_XWeight to x and subtracts m_YWeight from y, and a row step adds
		// both, which lays the cells out diagonally. For mapId 960 with the defaults, the offset
		// is 0, so width is m_StartX (4) and height is m_StartY (31).
		width = remainder * m_XWeight + quotient * m_XWeight + m_StartX;
		height = remainder * m_YWeight * -1 + quotient * m_YWeight + m_StartY;
	}

	void Test()
	{
		int height = 0;
		int width = 0;

		CalculateMapIdToPos( 960 , out height , out width );
		if( height == 4 && width == 31 )
			Debug.Log("Success");
		else
			Debug.Log("Failed");

		CalculateMapIdToPos( 991 , out height , out width );
		if( height == 8 && width == 31 )
			Debug.Log("Success");
		else
			Debug.Log("Failed");
	}
}
