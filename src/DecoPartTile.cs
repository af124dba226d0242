/*
 * Reports whether a grid position equals the one stored on this object's ObjectManager. Without
 * that component it never matches.
 */
using UnityEngine;

public class DecoPartTile : MonoBehaviour
{
	protected ObjectManager objManager;
	protected int edgeLength;

	protected virtual void Awake()
	{
		objManager = GetComponent<ObjectManager>();
		if (objManager != null)
		{
			edgeLength = objManager.EdgeLength();
		}
	}

	public bool IsTread(Vector2Int pos)
	{
		if (objManager == null)
		{
			return false;
		}
		if (objManager.m_Coord != pos)
		{
			return false;
		}

		return true;
	}
}
