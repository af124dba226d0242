using UnityEngine;

/// <summary>The scrolling background of a shop-like dialog: its texture slides as the list scrolls.</summary>
public class ShopBackground : MonoBehaviour
{
	public void AddTextureOffset(Vector2 offset)
	{
		Renderer background = GetComponent<Renderer>();
		if (background != null && background.material != null)
		{
			background.material.mainTextureOffset += offset;
		}
	}
}
