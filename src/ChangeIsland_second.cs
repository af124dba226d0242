using System;
using System.Collections.Generic;

/// <summary>
/// Readies the second island's resources before its scene starts (FriendIslandSwitch): LoadAssetList
/// asks the server which bundles the island needs (/asset/init-island; with its opening story's when
/// the island is entered for the first time), LoadAssetBundles then loads each of them through
/// ResourceManager, and GetProgress tells how far that has come (0 to 100).
/// </summary>
public class ChangeIsland_second
{
	private List<AssetBundleModel> m_AssetList = new List<AssetBundleModel>();
	private int m_LoadedCount;

	public void LoadAssetList(bool isLoadOpening, Action onSucceed, Action onFailed)
	{
		WebRequest.sInstance.GetIsland2MustAssetList(isLoadOpening, (result) =>
		{
			m_AssetList = result.assetList != null ? result.assetList : new List<AssetBundleModel>();
			m_LoadedCount = 0;
			onSucceed();
		}, onFailed);
	}

	/// <summary>
	/// Loads the listed bundles; onFailed when one of them cannot be had.
	/// </summary>
	public void LoadAssetBundles(Action onSucceed, Action onFailed)
	{
		foreach (AssetBundleModel asset in m_AssetList)
		{
			if (Singleton<ResourceManager>.I.GetResource(asset.name).Resource == null)
			{
				onFailed();
				return;
			}
			m_LoadedCount++;
		}
		onSucceed();
	}

	public float GetProgress()
	{
		if (m_AssetList.Count == 0)
		{
			return 100.0f;
		}
		return m_LoadedCount * 100.0f / m_AssetList.Count;
	}
}
