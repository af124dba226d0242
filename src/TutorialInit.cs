/*
 * Puts a tutorial texture on a material at Start. It loads "Tutorial/" plus AssetName when none is
 * assigned. On destroy it detaches the texture and unloads it.
 */
using UnityEngine;

public class TutorialInit : MonoBehaviour 
{
	public Material CurrentMaterial;
	public Texture ResTexture;
	public string AssetName = string.Empty;

	void Start()
	{
		// A texture already assigned in the Inspector is used as is, without loading.
		if (ResTexture == null)
		{
			ResTexture = ResUtils.LoadResource<Texture>("Tutorial/" + AssetName);
		}
		
		if (CurrentMaterial != null)
		{
			CurrentMaterial.mainTexture = ResTexture;
		}
	}
	
	void OnDestroy()
	{
		if (CurrentMaterial != null)
		{
			CurrentMaterial.mainTexture = null;
		}
		
		if (ResTexture != null)
		{
			ResUtils.UnloadResource(ResTexture);
			ResTexture = null;
		}
	}
}
