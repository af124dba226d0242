using UnityEngine;

/// <summary>
/// Sits on an item icon's sprite and shows the picture of the item it is given, loaded through the
/// dynamic atlas.
/// </summary>
public class LoadItemDynamicSprite : MonoBehaviour
{
	public void SetSprite(ItemList item, bool isHighPriority)
	{
		exSprite sprite = GetComponent<exSprite>();
		if (sprite == null)
		{
			return;
		}
		SpriteUtility.SetItemDynamicSprite(sprite, item, isHighPriority ? DynamicAtlas.ResourceLoader.PRIORITY.HIGH : DynamicAtlas.ResourceLoader.PRIORITY.LOW);
	}
}
