/*
 * Lays out a row of bonus item icons. Each entry becomes a SpecialItem with a background colour,
 * placed in a centred row under m_itemRoot. Instances are pooled in m_bonusItems and reused on
 * later calls.
 */
using System.Collections.Generic;
using UnityEngine;

public class EventOrderBonus : MonoBehaviour
{
	public class BonusItem
	{
		public ItemList item;

		public int count;
	}

	[SerializeField]
	private Object m_itemPrefab;

	[SerializeField]
	private Transform m_itemRoot;

	private readonly Color m_defaultColorBG = Color.blue;

	/// <summary>
	/// No entry means the item falls back to m_defaultColorBG.
	/// </summary>
	private Dictionary<ItemList, Color> m_itemColor = new Dictionary<ItemList, Color>();

	private List<SpecialItem> m_bonusItems = new List<SpecialItem>();

	public void SetBonus(List<BonusItem> _bonusList)
	{
		// With no bonus, the whole object is hidden and the pool is left as it was.
		if (_bonusList == null || _bonusList.Count <= 0)
		{
			base.gameObject.SetActive(false);
			return;
		}
		for (int i = 0; i < m_bonusItems.Count; i++)
		{
			m_bonusItems[i].gameObject.SetActive(false);
		}
		for (int j = 0; j < _bonusList.Count; j++)
		{
			GameObject bonusObject = null;
			// Pooled instances are reused in order, and new ones come from the prefab once the
			// pool runs out.
			if (j < m_bonusItems.Count)
			{
				bonusObject = m_bonusItems[j].gameObject;
				bonusObject.SetActive(true);
			}
			else
			{
				bonusObject = (GameObject)Object.Instantiate(m_itemPrefab);
			}
			SpecialItem bonusItem = bonusObject.GetComponent<SpecialItem>();
			Color color = ((!m_itemColor.ContainsKey(_bonusList[j].item)) ? m_defaultColorBG : m_itemColor[_bonusList[j].item]);
			bonusObject.transform.parent = m_itemRoot;
			bonusItem.SetItem(_bonusList[j].item, color, _bonusList[j].count);
			if (j >= m_bonusItems.Count)
			{
				m_bonusItems.Add(bonusItem);
			}
		}
		for (int k = 0; k < m_bonusItems.Count; k++)
		{
			// Slots sit 115 units apart and are centred. For example, with 3 items firstX = 2 *
			// -57.5 = -115, which gives x of -115, 0 and 115.
			float firstX = (float)(m_bonusItems.Count - 1) * -57.5f;
			m_bonusItems[k].transform.localPosition = new Vector3(firstX + (float)k * 115f, 0f, -1f);
		}
	}
}
