// Stand-in for iTween's path component iTweenPath: a named list of points placed in a scene; GetPath gives the
// points of the live path with that name (null, with a warning, when there is none).
using System.Collections.Generic;
using UnityEngine;

public class iTweenPath : MonoBehaviour
{
	public string pathName = string.Empty;
	public List<Vector3> nodes = new List<Vector3>();

	private static Dictionary<string, iTweenPath> s_paths = new Dictionary<string, iTweenPath>();

	protected virtual void OnEnable()
	{
		s_paths[pathName.ToLowerInvariant()] = this;
	}

	protected virtual void OnDisable()
	{
		iTweenPath registered;
		if (s_paths.TryGetValue(pathName.ToLowerInvariant(), out registered) && registered == this)
		{
			s_paths.Remove(pathName.ToLowerInvariant());
		}
	}

	public static Vector3[] GetPath(string requestedName)
	{
		iTweenPath path;
		if (requestedName != null && s_paths.TryGetValue(requestedName.ToLowerInvariant(), out path) && path != null)
		{
			return path.nodes.ToArray();
		}
		Debug.LogWarning("iTweenPath: no path named " + requestedName);
		return null;
	}
}
