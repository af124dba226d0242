using UnityEngine;

/// <summary>
/// Loads and unloads the game's resources by path (the files under Resources).
/// </summary>
public static class ResUtils
{
	public static Object LoadResource(string path)
	{
		return Resources.Load(path);
	}

	public static Object LoadResource(string path, System.Type type)
	{
		return Resources.Load(path, type);
	}

	public static T LoadResource<T>(string path) where T : Object
	{
		return Resources.Load<T>(path);
	}

	public static void UnloadResource(Object resource)
	{
		if (resource != null && !(resource is GameObject) && !(resource is Component))
		{
			Resources.UnloadAsset(resource);
		}
	}
}
