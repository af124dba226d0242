using System.Collections.Generic;
using UnityEngine;

/// <summary>Materials of one plain colour, made from a base material once per base and colour.</summary>
public static class SimpleColorTexture
{
	private static Dictionary<KeyValuePair<Material, Color>, Material> s_Materials = new Dictionary<KeyValuePair<Material, Color>, Material>();

	public static Material GetMaterial(Material baseMaterial, Color color)
	{
		KeyValuePair<Material, Color> key = new KeyValuePair<Material, Color>(baseMaterial, color);
		Material material;
		if (!s_Materials.TryGetValue(key, out material) || material == null)
		{
			material = new Material(baseMaterial);
			material.color = color;
			s_Materials[key] = material;
		}
		return material;
	}
}
