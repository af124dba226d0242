/*
 * Holds, on an item prefab, the inspector-set genres of a custom deco item, each an ordered list
 * of part names. Parts are matched against an item by its cached string name, and each lookup
 * returns -1 when nothing matches.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

//=============================================================================
/// <summary>
/// CustomDecoPartsInfo...
/// </summary>
//=============================================================================
public class CustomDecoPartsInfo : MonoBehaviour 
{
	[Serializable]
	public class CustomDecoPartsGenre
	{
		public string name;
		public List<string> objects;
	}
	
	[SerializeField]
	List<CustomDecoPartsGenre> m_Genres;

	public List<CustomDecoPartsGenre> GetGenreList()
	{
		return m_Genres;
	}

	public CustomDecoPartsGenre GetGenre(int genreIndex)
	{
		return m_Genres[genreIndex];
	}

    public int GetGenreIndexFromParts(ItemList item)
    {
        for (int i = 0; i < m_Genres.Count; ++i)
        {
            // Returns the first genre that contains the part, so a part listed in several genres
            // resolves to the lowest index.
            if (GetPartsIndexFromParts(i, item) != -1)
            {
                return i;
            }
        }

        return -1;
    }

    public int GetPartsIndexFromParts(int genreIndex, ItemList item)
    {
        for (int i = 0; i < m_Genres[genreIndex].objects.Count; ++i)
        {
            // Compares the stored name strings with the item's cached string form, so the names
            // must match exactly.
            if (m_Genres[genreIndex].objects[i] == item.ToStringCache())
            {
                return i;
            }
        }

        return -1;
    }
}
