// Stand-in for the ex2D sprite plug-in's exSpritePacker: shows the sprites below it either one by one (unpacked)
// or through one packed object (packObject) in their place.
using UnityEngine;

public class exSpritePacker : MonoBehaviour
{
	public GameObject packObject;

	// Shows the sprites themselves and hides the packed object.
	public void Unpack()
	{
		SetSpritesVisible(true);
		if (packObject != null)
		{
			packObject.SetActive(false);
		}
	}

	// Back to the packed form, if the packed object still exists.
	public void Restore()
	{
		if (packObject == null)
		{
			return;
		}
		SetSpritesVisible(false);
		packObject.SetActive(true);
	}

	public void DestroyPackObject()
	{
		if (packObject != null)
		{
			Destroy(packObject);
			packObject = null;
		}
	}

	private void SetSpritesVisible(bool visible)
	{
		foreach (exSprite sprite in GetComponentsInChildren<exSprite>(true))
		{
			if (IsInPackObject(sprite.transform))
			{
				continue;
			}
			Renderer renderer = sprite.GetComponent<Renderer>();
			if (renderer != null)
			{
				renderer.enabled = visible;
			}
		}
	}

	private bool IsInPackObject(Transform t)
	{
		for (Transform p = t; p != null; p = p.parent)
		{
			if (packObject != null && p.gameObject == packObject)
			{
				return true;
			}
		}
		return false;
	}
}
