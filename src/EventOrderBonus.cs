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

	private Dictionary<ItemList, Color> m_itemColor = new Dictionary<ItemList, Color>();

	private List<SpecialItem> m_bonusItems = new List<SpecialItem>();

	public void SetBonus(List<BonusItem> _bonusList)
	{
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
			GameObject gameObject = null;
			if (j < m_bonusItems.Count)
			{
				gameObject = m_bonusItems[j].gameObject;
				gameObject.SetActive(true);
			}
			else
			{
				gameObject = (GameObject)Object.Instantiate(m_itemPrefab);
			}
			SpecialItem component = gameObject.GetComponent<SpecialItem>();
			Color color = ((!m_itemColor.ContainsKey(_bonusList[j].item)) ? m_defaultColorBG : m_itemColor[_bonusList[j].item]);
			gameObject.transform.parent = m_itemRoot;
			component.SetItem(_bonusList[j].item, color, _bonusList[j].count);
			if (j >= m_bonusItems.Count)
			{
				m_bonusItems.Add(component);
			}
		}
		for (int k = 0; k < m_bonusItems.Count; k++)
		{
			float num = (float)(m_bonusItems.Count - 1) * -57.5f;
			m_bonusItems[k].transform.localPosition = new Vector3(num + (float)k * 115f, 0f, -1f);
		}
	}
}
