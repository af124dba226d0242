using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The accessories a cat wears (Character.m_AccessoryManager; beside the cat's CharacterAnimeManager).
/// SetWearAccessory asks AccessoryManager for the accessory item's WearAccessoryInfo (an item that is not on
/// sale is loaded from Resources directly) and, once it is loaded, puts each of its parts on the cat as a
/// child object named after the part without its "CL" prefix. A part is shown as soon as it is on when it
/// was asked for visible, else when ReqVisible is called; SetActiveParts hides and shows the parts of the
/// head, the body or all. Each frame the parts follow the cat's picture (CharacterAnimeManager.
/// SyncAccessoryAnime).
/// </summary>
public class CharacterAccessoryManager : MonoBehaviour
{
	private class LoadRequest
	{
		public string name;
		public ResourceRequest request;
		public bool isVisible;
		public Action onLoaded;
	}

	private List<Accessory> m_AccessoryList = new List<Accessory>();
	private List<LoadRequest> m_LoadRequests = new List<LoadRequest>();
	private HashSet<AccessoryPart> m_HiddenParts = new HashSet<AccessoryPart>();
	private DynamicAtlas.ResourceLoader.PRIORITY m_Priority = DynamicAtlas.ResourceLoader.PRIORITY.DEFAULT;
	private CharacterAnimeManager m_AnimeManager;

	void Start()
	{
		m_AnimeManager = GetComponent<CharacterAnimeManager>();
	}

	void Update()
	{
		for (int i = 0; i < m_LoadRequests.Count; )
		{
			LoadRequest load = m_LoadRequests[i];
			if (load.request.isDone)
			{
				m_LoadRequests.RemoveAt(i);
				_Wear(load);
			}
			else
			{
				++i;
			}
		}
	}

	void LateUpdate()
	{
		if (m_AccessoryList.Count > 0 && m_AnimeManager != null)
		{
			m_AnimeManager.SyncAccessoryAnime();
		}
	}

	public List<Accessory> GetAccessoryList()
	{
		m_AccessoryList.RemoveAll(a => a == null);
		return m_AccessoryList;
	}

	/// <summary>Puts on the accessory item of this name; onLoaded runs once its parts are on.</summary>
	public void SetWearAccessory(string name, bool isVisible, Action onLoaded = null)
	{
		ResourceRequest request = null;
		ItemList item;
		AccessoryManager manager = EL_Singleton<AccessoryManager>.GetInstance();
		if (manager != null && Enum.TryParse<ItemList>(name, out item))
		{
			request = manager.GetWearAccessoryInfo(item);
		}
		if (request == null)
		{
			request = Resources.LoadAsync<WearAccessoryInfo>(name);
		}
		LoadRequest load = new LoadRequest() { name = name, request = request, isVisible = isVisible, onLoaded = onLoaded };
		if (request.isDone)
		{
			_Wear(load);
		}
		else
		{
			m_LoadRequests.Add(load);
		}
	}

	/// <summary>Puts on one part (a part prefab, or a part worn by another cat).</summary>
	public void SetAccessory(Accessory gear, bool isVisible, Action onLoaded)
	{
		if (gear != null)
		{
			_WearPart(gear, gear.m_WearInfo, isVisible);
		}
		if (onLoaded != null)
		{
			onLoaded();
		}
	}

	public void SetAccessories(List<Accessory> accessories, bool isVisible)
	{
		foreach (Accessory gear in accessories)
		{
			SetAccessory(gear, isVisible, null);
		}
	}

	public void UnSetAccessoryAll()
	{
		_Unset(AccessoryPart.NONE);
	}

	public void UnsetHead()
	{
		_Unset(AccessoryPart.HEAD);
	}

	public void UnsetBody()
	{
		_Unset(AccessoryPart.BODY);
	}

	/// <summary>True while the cat wears something that can be taken off.</summary>
	public bool CanUnset()
	{
		return GetAccessoryList().Count > 0;
	}

	/// <summary>
	/// True when every accessory asked for on part (NONE: any part) is on; hasCaching tells whether some of
	/// that part's accessories are on already.
	/// </summary>
	public bool IsLoadComplete(out bool hasCaching, AccessoryPart part)
	{
		hasCaching = false;
		foreach (Accessory accessory in GetAccessoryList())
		{
			if (part == AccessoryPart.NONE || GetPart(accessory.name) == part)
			{
				hasCaching = true;
				break;
			}
		}
		foreach (LoadRequest load in m_LoadRequests)
		{
			if (part == AccessoryPart.NONE || GetPart(load.name) == part)
			{
				return false;
			}
		}
		return true;
	}

	/// <summary>Shows every part that is on, except those of hidden parts (SetActiveParts).</summary>
	public void ReqVisible()
	{
		foreach (Accessory accessory in GetAccessoryList())
		{
			bool visible = _IsPartActive(accessory);
			if (accessory.gameObject.activeSelf != visible)
			{
				accessory.gameObject.SetActive(visible);
			}
		}
	}

	/// <summary>Shows or hides the parts on part of the cat (NONE: all of them).</summary>
	public void SetActiveParts(bool active, AccessoryPart part = AccessoryPart.NONE)
	{
		if (active)
		{
			if (part == AccessoryPart.NONE)
			{
				m_HiddenParts.Clear();
			}
			else
			{
				m_HiddenParts.Remove(part);
			}
		}
		else
		{
			m_HiddenParts.Add(part);
		}
		foreach (Accessory accessory in GetAccessoryList())
		{
			if (part == AccessoryPart.NONE || GetPart(accessory.name) == part)
			{
				accessory.gameObject.SetActive(active && _IsPartActive(accessory));
			}
		}
	}

	/// <summary>How urgently the accessories' pictures are loaded (they load at once here).</summary>
	public void SetPriority(DynamicAtlas.ResourceLoader.PRIORITY priority)
	{
		m_Priority = priority;
	}

	/// <summary>The worn accessories that give the cat a motion of its own, each once.</summary>
	public List<WearAccessoryInfo> GetSpecialMotions()
	{
		List<WearAccessoryInfo> motions = new List<WearAccessoryInfo>();
		foreach (Accessory accessory in GetAccessoryList())
		{
			WearAccessoryInfo info = accessory.m_WearInfo;
			if (info != null && info.SpecialMotion != SpecialMotionList.None && !motions.Contains(info))
			{
				motions.Add(info);
			}
		}
		return motions;
	}

	public bool HasSpecialMotion()
	{
		return GetSpecialMotions().Count > 0;
	}

	/// <summary>The part of the cat a part of this name sits on (its name holds HEAD or BODY).</summary>
	private static AccessoryPart GetPart(string name)
	{
		if (name.IndexOf("HEAD") != -1)
		{
			return AccessoryPart.HEAD;
		}
		if (name.IndexOf("BODY") != -1)
		{
			return AccessoryPart.BODY;
		}
		return AccessoryPart.NONE;
	}

	private bool _IsPartActive(Accessory accessory)
	{
		return !m_HiddenParts.Contains(AccessoryPart.NONE) && !m_HiddenParts.Contains(GetPart(accessory.name));
	}

	private void _Wear(LoadRequest load)
	{
		WearAccessoryInfo info = load.request.asset as WearAccessoryInfo;
		if (info != null)
		{
			foreach (Accessory gear in info.AccessoryList)
			{
				if (gear != null)
				{
					_WearPart(gear, info, load.isVisible);
				}
			}
		}
		else
		{
			Debug.LogWarning("CharacterAccessoryManager: no accessory " + load.name);
		}
		if (load.onLoaded != null)
		{
			load.onLoaded();
		}
	}

	private void _WearPart(Accessory gear, WearAccessoryInfo info, bool isVisible)
	{
		string partName = gear.name.Replace("(Clone)", string.Empty);
		if (partName.StartsWith("CL"))
		{
			partName = partName.Substring(2);
		}
		// The same part is worn once: a second one takes the first one's place.
		foreach (Accessory worn in GetAccessoryList())
		{
			if (worn.name == partName)
			{
				m_AccessoryList.Remove(worn);
				Destroy(worn.gameObject);
				break;
			}
		}
		Accessory accessory = Instantiate<Accessory>(gear, transform);
		accessory.name = partName;
		accessory.m_WearInfo = info;
		accessory.transform.localPosition = Vector3.zero;
		accessory.gameObject.SetActive(isVisible && _IsPartActive(accessory));
		m_AccessoryList.Add(accessory);
	}

	private void _Unset(AccessoryPart part)
	{
		foreach (Accessory accessory in GetAccessoryList().ToArray())
		{
			if (part == AccessoryPart.NONE || GetPart(accessory.name) == part)
			{
				m_AccessoryList.Remove(accessory);
				Destroy(accessory.gameObject);
			}
		}
		m_LoadRequests.RemoveAll(load => part == AccessoryPart.NONE || GetPart(load.name) == part);
	}
}
