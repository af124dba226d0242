using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The shutter that comes down over a facility's menu with the player's items on shelves of three
/// (ShutterShelf, made from m_ShelfPrefab under m_ShelfRoot): first the materials the chosen goods
/// need, each with the count it needs, then the other items of the menu. The counts follow the
/// player's items (UpdateShutterItem, called by PlayerController on every change).
/// </summary>
public class ShutterNormalManager : MonoBehaviour
{
	/// <summary>Items on one shelf.</summary>
	private const int SHELF_ITEM_COUNT = 3;

	/// <summary>One slot of a shelf: the item, how many the player has and how many are needed.</summary>
	public class ShelfItem
	{
		public ItemList item = ItemList.NONE;
		public int count;
		public int needCount;
	}

	public class ShelfInfo
	{
		public ShelfItem item0 = new ShelfItem();
		public ShelfItem item1 = new ShelfItem();
		public ShelfItem item2 = new ShelfItem();
	}

	/// <summary>An item the shutter shows, with its counts.</summary>
	public class ItemInfo
	{
		public ItemList item;
		public int count;
		public int needCount;

		public ShelfItem ToShelfItem()
		{
			ShelfItem shelfItem = new ShelfItem();
			shelfItem.item = item;
			shelfItem.count = count;
			shelfItem.needCount = needCount;
			return shelfItem;
		}
	}

	public static ShutterNormalManager sInstance;

	[SerializeField]
	private ShutterShelf m_ShelfPrefab;
	[SerializeField]
	private Transform m_ShelfRoot;
	[SerializeField]
	private float m_ShelfHeight = 200f;

	private Dictionary<ItemList, ItemInfo> m_ItemInfos = new Dictionary<ItemList, ItemInfo>();
	private List<ShutterShelf> m_Shelves = new List<ShutterShelf>();

	private void Awake()
	{
		sInstance = this;
	}

	private void OnDestroy()
	{
		if (sInstance == this)
		{
			sInstance = null;
		}
	}

	private void Update()
	{
		foreach (ShutterShelf shelf in m_Shelves)
		{
			shelf.UpdateInternal();
		}
	}

	/// <summary>
	/// Lays out the shutter's items: the needed materials (targetList, item to needed count) first,
	/// then the menu's other items (sortList); open shows it, closed empties it.
	/// </summary>
	public void SetInnerShutter(Dictionary<ItemList, int> targetList, Dictionary<ItemList, int> sortList, bool open)
	{
		foreach (ShutterShelf shelf in m_Shelves)
		{
			Destroy(shelf.gameObject);
		}
		m_Shelves.Clear();
		m_ItemInfos.Clear();
		if (!open)
		{
			return;
		}

		List<ItemInfo> infos = new List<ItemInfo>();
		_AddInfos(infos, targetList, true);
		_AddInfos(infos, sortList, false);
		for (int i = 0; i < infos.Count; i += SHELF_ITEM_COUNT)
		{
			ShelfInfo shelfInfo = new ShelfInfo();
			shelfInfo.item0 = infos[i].ToShelfItem();
			shelfInfo.item1 = (i + 1 < infos.Count) ? infos[i + 1].ToShelfItem() : new ShelfItem();
			shelfInfo.item2 = (i + 2 < infos.Count) ? infos[i + 2].ToShelfItem() : new ShelfItem();
			if (m_ShelfPrefab == null)
			{
				continue;
			}
			ShutterShelf shelf = Instantiate(m_ShelfPrefab);
			shelf.parent = this;
			shelf.transform.parent = (m_ShelfRoot != null) ? m_ShelfRoot : transform;
			shelf.transform.localPosition = new Vector3(0f, -m_ShelfHeight * m_Shelves.Count, 0f);
			shelf.transform.localScale = Vector3.one;
			shelf.Set(shelfInfo);
			m_Shelves.Add(shelf);
		}
		gameObject.SetActive(true);
	}

	private void _AddInfos(List<ItemInfo> infos, Dictionary<ItemList, int> list, bool isNeeded)
	{
		if (list == null)
		{
			return;
		}
		foreach (KeyValuePair<ItemList, int> pair in list)
		{
			if (pair.Key == ItemList.NONE || m_ItemInfos.ContainsKey(pair.Key))
			{
				continue;
			}
			ItemInfo info = new ItemInfo();
			info.item = pair.Key;
			info.count = PlayerController.GetItemCount(pair.Key);
			info.needCount = isNeeded ? pair.Value : 0;
			m_ItemInfos.Add(pair.Key, info);
			infos.Add(info);
		}
	}

	/// <summary>The player now has count of the item: a shelf showing it shows the new count.</summary>
	public static void UpdateShutterItem(ItemList item, int count)
	{
		if (sInstance == null)
		{
			return;
		}
		ItemInfo info;
		if (!sInstance.m_ItemInfos.TryGetValue(item, out info))
		{
			return;
		}
		info.count = count;
		foreach (ShutterShelf shelf in sInstance.m_Shelves)
		{
			shelf.UpdateItemCount(sInstance.m_ItemInfos);
		}
	}
}
