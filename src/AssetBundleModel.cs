/// <summary>
/// One downloadable asset bundle: its name and version.
/// </summary>
public class AssetBundleModel
{
	public string name;
	public int version;
}
