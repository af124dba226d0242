using System;
using System.Collections.Generic;

/// <summary>
/// An upgrade event as the server sends it (ServerParameterModel.upgradeEvent) and as the local save
/// keeps it (UpgradeEventLocalSaveManager): each target is a building (targetId, an object id) that
/// turns into another (nextId) after time seconds, for the items listed. UpgradeEventData is made
/// from it.
/// </summary>
[Serializable]
public class UpgradeEventResModel
{
	[Serializable]
	public class Item
	{
		public int itemId;
		public int itemCount;
		/// <summary>The icon's scale (x, y); null for the default.</summary>
		public List<float> scale;
	}

	[Serializable]
	public class Target
	{
		public int id;
		public int targetId;
		public int nextId;
		public int time;
		public string description;
		public string assetPath;
		/// <summary>The building's scale (x, y); null for (1, 1).</summary>
		public List<float> scale;
		public List<int> color;
		public List<Item> items = new List<Item>();
	}

	public int id;
	public float remainingEndTime;
	public string buttonName;
	public List<Target> targets = new List<Target>();
}
