using System.Collections.Generic;

/// <summary>
/// Reply of /asset/init-island: the bundles the second island needs, and those of its opening
/// story.
/// </summary>
public class Island2MustAssetModel : BaseModel<Island2MustAssetModel>
{
	public List<AssetBundleModel> assetList = new List<AssetBundleModel>();
	public List<AssetBundleModel> openingList = new List<AssetBundleModel>();
}
