using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Counts who uses the texture of each material: a texture is unloaded when its last user releases
/// it, and loaded again by the engine when next drawn.
/// </summary>
public static class TextureManager
{
	private static Dictionary<Material, int> s_RetainCount = new Dictionary<Material, int>();

	public static void Retain(Material material)
	{
		if (material == null)
		{
			return;
		}
		int count;
		s_RetainCount.TryGetValue(material, out count);
		s_RetainCount[material] = count + 1;
	}

	public static void Release(Material material)
	{
		int count;
		if (material == null || !s_RetainCount.TryGetValue(material, out count))
		{
			return;
		}
		if (count > 1)
		{
			s_RetainCount[material] = count - 1;
			return;
		}
		s_RetainCount.Remove(material);
		if (material.mainTexture != null)
		{
			Resources.UnloadAsset(material.mainTexture);
		}
	}

	public static void Retains(Material[] materials)
	{
		if (materials == null)
		{
			return;
		}
		foreach (Material material in materials)
		{
			Retain(material);
		}
	}

	public static void Releases(Material[] materials)
	{
		if (materials == null)
		{
			return;
		}
		foreach (Material material in materials)
		{
			Release(material);
		}
	}
}
