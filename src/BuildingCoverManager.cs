using UnityEngine;

/// <summary>
/// The cover of a building of an upgrade event (UpgradeEventManager): while the building is made
/// into the next one, the cover stands over it and shows the next building's picture.
/// </summary>
public class BuildingCoverManager : MonoBehaviour
{
	public GameObject buildingCover;

	public void SetBuildingCoverDynamic(bool visible, ItemList nextItem)
	{
		buildingCover.SetActive(visible);
		exSprite sprite = buildingCover.GetComponent<exSprite>();
		if (visible && sprite != null)
		{
			SpriteUtility.SetItemDynamicSprite(sprite, nextItem);
		}
	}
}
