using System.Collections.Generic;

/// <summary>
/// Reply of /asset/island: the bundles the second island loads as it is played.
/// </summary>
public class Island2DynamicAssetModel : BaseModel<Island2DynamicAssetModel>
{
	public List<AssetBundleModel> assetList = new List<AssetBundleModel>();
}
