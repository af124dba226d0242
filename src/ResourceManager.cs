using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Hands out the game's downloadable resources (names ending in _DL) by name. Here every resource
/// ships with the game under Resources, so the version dictionary that lists the downloads is
/// complete once DownloadVersionDicStart has run, and GetResource loads from Resources.
/// </summary>
public class ResourceManager : Singleton<ResourceManager>
{
	private Dictionary<string, ResourceHolder> m_Holders = new Dictionary<string, ResourceHolder>();
	private bool m_VersionDicLoaded;

	protected override void Initialize()
	{
	}

	/// <summary>
	/// True when the download list is known; downloading tells whether a download still runs.
	/// </summary>
	public bool CheckDownLoadList(out bool downloading)
	{
		downloading = false;
		return m_VersionDicLoaded;
	}

	public void DownloadVersionDicStart()
	{
		m_VersionDicLoaded = true;
	}

	public ResourceHolder GetResource(string name)
	{
		ResourceHolder holder;
		if (!m_Holders.TryGetValue(name, out holder) || holder.Resource == null)
		{
			// A texture's name starts with TEX_ (its users take it as a Texture).
			holder = new ResourceHolder(name, Resources.Load(name, name.StartsWith("TEX_") ? typeof(Texture2D) : typeof(Object)));
			m_Holders[name] = holder;
		}
		return holder;
	}
}
