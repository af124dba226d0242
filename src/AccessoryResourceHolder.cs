using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Keeps the accessory part prefabs (Resources/Accessory/&lt;name&gt;, names beginning "CL") loaded once asked
/// for, so that a part put on many cats, like the coat colours GameController loads at the start, is
/// loaded once. I is the one holder.
/// </summary>
public class AccessoryResourceHolder
{
	private const string ACCESSORY_PATH = "Accessory/";

	private static AccessoryResourceHolder s_Instance;

	private Dictionary<string, Accessory> m_Resources = new Dictionary<string, Accessory>();

	public static AccessoryResourceHolder I
	{
		get
		{
			if (s_Instance == null)
			{
				s_Instance = new AccessoryResourceHolder();
			}
			return s_Instance;
		}
	}

	public Accessory GetAccessoryResource(string name)
	{
		Accessory accessory;
		if (!m_Resources.TryGetValue(name, out accessory) || accessory == null)
		{
			accessory = Resources.Load<Accessory>(ACCESSORY_PATH + name);
			m_Resources[name] = accessory;
		}
		return accessory;
	}
}
