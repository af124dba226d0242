using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A shelf of item icons in a scrolled list (ScrollControllerBase makes them from its prefab): one
/// CommonIcon per ItemData, placed by the shelf's layout; a tap on an icon goes to the list's
/// callback.
/// </summary>
public class CommonShelf : MonoBehaviour
{
	/// <summary>How the icons sit on the shelf.</summary>
	public enum Layout
	{
		LEFT = 0,
		CENTER = 1,
	}

	public class ItemData
	{
		public int id;
		public ItemList itemIcon = ItemList.NONE;
		public ItemList priceIcon = ItemList.NONE;
		public int price;
		public Vector2 iconScale = Vector2.one;
		public bool isSoldOut;
	}

	/// <summary>Distance between icons, and where the first one sits when left aligned.</summary>
	private const float ICON_DISTANCE = 240f;
	private const float LEFT_POSITION = -360f;

	[SerializeField]
	protected GameObject m_IconPrefab;

	protected List<CommonIcon> m_IconList = new List<CommonIcon>();
	private GameObject m_Parent;

	public void SetParent(GameObject parent)
	{
		m_Parent = parent;
	}

	public GameObject GetParent()
	{
		return m_Parent;
	}

	public List<CommonIcon> GetIconList()
	{
		return m_IconList;
	}

	/// <summary>Puts one icon per item on the shelf.</summary>
	public void SetItems(List<ItemData> items, Layout layout, Action<CommonIcon> onTapped)
	{
		ClearIcons();
		float left = (layout == Layout.CENTER) ? -(items.Count - 1) * ICON_DISTANCE / 2f : LEFT_POSITION;
		for (int i = 0; i < items.Count; i++)
		{
			GameObject iconObject = (m_IconPrefab != null) ? Instantiate(m_IconPrefab) : new GameObject();
			iconObject.name = items[i].id.ToString();
			iconObject.transform.parent = transform;
			iconObject.transform.localPosition = new Vector3(left + i * ICON_DISTANCE, 0f, -1f);
			iconObject.transform.localScale = Vector3.one;
			CommonIcon icon = iconObject.GetComponent<CommonIcon>();
			if (icon == null)
			{
				icon = iconObject.AddComponent<CommonIcon>();
			}
			icon.SetData(items[i], onTapped);
			m_IconList.Add(icon);
		}
	}

	public void ClearIcons()
	{
		foreach (CommonIcon icon in m_IconList)
		{
			if (icon != null)
			{
				Destroy(icon.gameObject);
			}
		}
		m_IconList.Clear();
	}
}
