/*
 * Represents one placed custom deco main item and its chosen sub parts. Each slot holds one part,
 * indexed by genre. The slot array is sized from the item's genre count the first time a sub part
 * is added. The item itself is resolved from the GameObject's name.
 */
using System.Collections.Generic;
using UnityEngine;

public class CustomDecoPartsObject : MonoBehaviour
{
	KeyValuePair<ItemList, GameObject>[] m_SubObjects;

	Vector2Int m_Pos = Vector2Int.minValue;

	private ItemList ___ItemList = ItemList.NONE;
	ItemList m_ItemList
	{
		get
		{
			// Looks the item up from the GameObject name and caches it. While the lookup keeps
			// giving NONE, it is repeated on every access.
			if (___ItemList == ItemList.NONE)
			{
				___ItemList =GameController.GetItemNameByName( this.name );
			}
			return ___ItemList;

		}
	}

	public void SetPosition(Vector2Int pos)
	{
		m_Pos = pos;
	}
	public Vector2Int GetPosition()
	{
		return m_Pos;
	}

	public void AddSubObjects(int index, KeyValuePair<ItemList, GameObject> param)
	{
		if(m_SubObjects==null)
		{
			CustomDecoPartsInfo info = CustomDecoPartsUtil.GetCustomDecoPartsInfo(m_ItemList);
			// Slot count equals the number of genres in the item's info, so index must be a valid
			// genre index.
			m_SubObjects=new KeyValuePair<ItemList, GameObject>[info.GetGenreList().Count];
		}
		m_SubObjects[index] = param;
	}

	public void RemoveAllSubObjects()
	{
		m_SubObjects	= null;
	}
	
	public GameObject GetSubObject(int genreIndex)
	{
		// Returns null before any sub part is added and for indexes past the last genre.
		if(m_SubObjects==null || genreIndex >= m_SubObjects.Length)
		{
			return null;
		}
		return m_SubObjects[genreIndex].Value;
	}

	public List<ItemList> GetSubObjectsItem()
	{
		List<ItemList> result = new List<ItemList>();
		// Returns keys in genre order. This requires that AddSubObjects has run since the last
		// RemoveAllSubObjects.
		for(int i=0;i<m_SubObjects.Length; ++i)
		{
			result.Add(m_SubObjects[i].Key);
		}
		return result;
	}

	public ItemList GetSubObjectsID(int genreIndex)
	{
		return GetSubObjectsItem()[genreIndex];
	}

	public bool IsSubObjectsContain(ItemList item)
	{
		for(int i=0;i<m_SubObjects.Length; ++i)
		{
			if(m_SubObjects[i].Key==item)
			{
				return true;
			}
		}

		return false;
	}

	public List<ItemList> GetNotEnough()
	{
		CustomDecoPartsInfo info = CustomDecoPartsUtil.GetCustomDecoPartsInfo(m_ItemList);
		List<ItemList> result = new List<ItemList>();

		for (int i = 0; i < m_SubObjects.Length; ++i)
		{
			var subItem = m_SubObjects[i].Key;
			// Collects every chosen part the player holds none of.
			if (PlayerController.GetItemCount(subItem) <= 0)
			{
				result.Add(subItem);
			}
		}

		return result;
	}
}
