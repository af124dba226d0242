/*
 * Unloads each serialized resource through ResUtils when this component is destroyed.
 */
using UnityEngine;

public class UnloadResources : MonoBehaviour 
{
	[SerializeField]
	private Object[] targetResources;

	void OnDestroy()
	{
		foreach (Object res in targetResources)
		{
			ResUtils.UnloadResource(res);
		}
	}
}
