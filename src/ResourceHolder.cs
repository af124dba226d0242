/// <summary>
/// Holds a loaded resource; while someone keeps the holder, the resource stays loaded.
/// </summary>
public class ResourceHolder
{
	public string Name;
	public UnityEngine.Object Resource;

	public ResourceHolder(string name, UnityEngine.Object resource)
	{
		Name = name;
		Resource = resource;
	}
}
