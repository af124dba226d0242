// Stand-in for the ex2D sprite plug-in's exAtlas: an asset listing the pictures packed in one texture (name,
// texture id, UV rectangle and size of each), its material, and whether it is filled at run time (dynamic atlas).
using System;
using UnityEngine;

public class exAtlas : ScriptableObject
{
	[Serializable]
	public class Element
	{
		public string name;
		public string textureGUID;
		// Where the picture lies in the texture, in UV units.
		public Rect coords;
		public float width;
		public float height;
	}

	public Element[] elements = new Element[0];
	public Material material;
	public bool dynamic;

	// Index of the picture with this name, or -1.
	public int GetIndexByName(string name)
	{
		for (int i = 0; i < elements.Length; i++)
		{
			if (elements[i] != null && elements[i].name == name)
			{
				return i;
			}
		}
		return -1;
	}

	// Texture id of the picture with this name, or null.
	public string GetGUIDByName(string name)
	{
		int index = GetIndexByName(name);
		return (index < 0) ? null : elements[index].textureGUID;
	}

	public int GetIndexByGUID(string guid)
	{
		for (int i = 0; i < elements.Length; i++)
		{
			if (elements[i] != null && !string.IsNullOrEmpty(guid) && elements[i].textureGUID == guid)
			{
				return i;
			}
		}
		return -1;
	}

	public Element GetElement(int index)
	{
		return (index >= 0 && index < elements.Length) ? elements[index] : null;
	}
}
