/*
 * Manages the row of order slots. It unlocks slots up to a level, keeps at most one selected, puts
 * the unlock button under the first locked slot with its cost, and hands in selected slots
 * together. Slot costs come from the parent dialog's event data.
 */
using System.Collections.Generic;
using UnityEngine;

public class EventOrderItemList : MonoBehaviour
{
	public class ItemData
	{
		public ItemList m_itemID;

		public int m_itemCount;

		public int m_money;

		public int m_exp;

		public int m_customMoney;
	}

	[SerializeField]
	private List<EventOrderItem> m_itemList;

	[SerializeField]
	private Transform m_unlockButton;

	[SerializeField]
	private TextMeshHelper m_nextUnlockText;

	private EventOrderDialog m_parent;

	public void Initialize(EventOrderDialog _parent, int _unlockLv, System.Action<int, bool> _onPressed)
	{
		m_parent = _parent;
		for (int i = 0; i < m_itemList.Count; i++)
		{
			// Slot i starts unlocked only when i < _unlockLv. For example, level 3 opens slots 0
			// to 2.
			m_itemList[i].Initialize(i, i < _unlockLv, delegate(int _idx, bool _isSelect)
			{
				for (int j = 0; j < m_itemList.Count; j++)
				{
					if (j != _idx)
					{
						// Cancelling every other slot keeps the selection to the pressed one.
						m_itemList[j].CancelSelected();
					}
					if (_onPressed != null)
					{
						_onPressed(_idx, _isSelect);
					}
				}
			});
		}
		SetNextUnlock();
	}

	public void UpdateLevel(int _unlockLv)
	{
		// Only unlocks; a lower level never relocks a slot.
		for (int i = 0; i < m_itemList.Count; i++)
		{
			if (i < _unlockLv)
			{
				m_itemList[i].Unlock();
			}
		}
		SetNextUnlock();
	}

	public void SetNextUnlock()
	{
		int nextUnlockIndex = GetNextUnlockIndex();
		if (nextUnlockIndex >= 0)
		{
			int extendCost = 0;
			m_itemList[nextUnlockIndex].SetNextUnlock();
			BoardOrderEventModel eventData = m_parent.GetEventData();
			// Slot i's cost is read from extendList[i - 1]. For example, first locked slot 3 reads
			// extendList[2].
			if (nextUnlockIndex - 1 < eventData.extendList.Count)
			{
				extendCost = eventData.extendList[nextUnlockIndex - 1].count;
				m_nextUnlockText.SetText(extendCost.ToString());
			}
			else
			{
				Debug.LogError("Unlock Level is not set!!");
				m_nextUnlockText.SetText("Error");
			}
			Vector3 localPosition = m_itemList[nextUnlockIndex].transform.localPosition;
			// The button sits 30 units below the slot, with z = -10 to place it in front.
			m_unlockButton.localPosition = new Vector3(localPosition.x, localPosition.y - 30f, -10f);
			m_unlockButton.gameObject.SetActive(true);
		}
		else
		{
			m_unlockButton.gameObject.SetActive(false);
		}
	}

	public void CancelSelect(int _idx)
	{
		if (m_itemList.Count > _idx)
		{
			m_itemList[_idx].CancelSelected();
		}
	}

	public void SetItem(int _idx, ItemList _itemID, int _itemCount, bool _isGiven)
	{
		if (_idx >= m_itemList.Count)
		{
			Debug.LogError("List Over..");
			return;
		}
		m_itemList[_idx].SetItem(_itemID, _itemCount);
		// The given mark is applied after SetItem, which would otherwise reset the slot to
		// UNLOCKED.
		if (_isGiven)
		{
			m_itemList[_idx].SetStateGiven();
		}
	}

	public void SetAllAwake(bool isAwake)
	{
		foreach (EventOrderItem item in m_itemList)
		{
			if (isAwake)
			{
				item.SetAwake();
				continue;
			}
			// Waking does not show the unlock button again; SetNextUnlock does.
			m_unlockButton.gameObject.SetActive(false);
			item.SetWait();
		}
	}

	public List<int> GetSelectIndex()
	{
		// Returns null rather than an empty list when nothing is selected.
		List<int> selected = null;
		for (int i = 0; i < m_itemList.Count; i++)
		{
			if (m_itemList[i].IsSelected())
			{
				if (selected == null)
				{
					selected = new List<int>();
				}
				selected.Add(i);
			}
		}
		return selected;
	}

	public bool GivePresents()
	{
		bool result = true;
		foreach (EventOrderItem item in m_itemList)
		{
			item.GivePresent();
			// True only when every slot is locked or given after this hand-in.
			if (!item.IsLocked() && !item.IsGiven())
			{
				result = false;
			}
		}
		return result;
	}

	private int GetNextUnlockIndex()
	{
		for (int i = 0; i < m_itemList.Count; i++)
		{
			if (m_itemList[i].IsLocked())
			{
				return i;
			}
		}
		return -1;
	}
}
