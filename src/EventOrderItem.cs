/*
 * One order slot as a small state machine. SetState applies each state's visuals: visibility,
 * tint, check mark, icon and count, and whether the collider takes touches. The public methods
 * allow only certain moves between states. Presses move an unlocked slot to selected and report
 * its index to the owner's callback.
 */
using System;
using UnityEngine;

public class EventOrderItem : MonoBehaviour
{
	/// <summary>
	/// LOCKED is hidden. NEXT_LOCK is the visible, empty, grey slot offered for unlock. WAIT and
	/// GIVEN are grey and ignore touches.
	/// </summary>
	private enum ItemState
	{
		LOCKED,
		UNLOCKED,
		SELECTED,
		GIVEN,
		NEXT_LOCK,
		WAIT
	}

	[SerializeField]
	private exSprite m_bg;

	[SerializeField]
	private ItemIconSprite m_icon;

	[SerializeField]
	private TextMeshHelper m_count;

	[SerializeField]
	private exSprite m_checkIcon;

	private int m_idx;

	private ItemState m_state;

	private ItemList m_itemID;

	private int m_itemCount;

	private Action<int, bool> m_onPressed;

	public bool IsSelected()
	{
		return m_state == ItemState.SELECTED;
	}

	public bool IsLocked()
	{
		// NEXT_LOCK counts as locked, so it neither takes items nor ends a hand-in.
		return m_state == ItemState.LOCKED || m_state == ItemState.NEXT_LOCK;
	}

	public bool IsGiven()
	{
		return m_state == ItemState.GIVEN;
	}

	public void Initialize(int _id, bool isUnlocked, Action<int, bool> _onPressed)
	{
		m_idx = _id;
		m_checkIcon.enabled = false;
		if (!isUnlocked)
		{
			SetState(ItemState.LOCKED);
		}
		else
		{
			SetState(ItemState.UNLOCKED);
		}
		m_onPressed = _onPressed;
	}

	public void Unlock()
	{
		if (IsLocked())
		{
			SetState(ItemState.UNLOCKED);
		}
	}

	public void SetAwake()
	{
		if (m_state == ItemState.WAIT)
		{
			SetState(ItemState.UNLOCKED);
		}
	}

	/// <summary>
	/// NEXT_LOCK falls back to hidden LOCKED. Any other unlocked state, SELECTED and GIVEN
	/// included, becomes WAIT.
	/// </summary>
	public void SetWait()
	{
		if (m_state == ItemState.NEXT_LOCK)
		{
			SetState(ItemState.LOCKED);
		}
		else if (!IsLocked())
		{
			SetState(ItemState.WAIT);
		}
	}

	public void SetNextUnlock()
	{
		if (m_state == ItemState.LOCKED)
		{
			SetState(ItemState.NEXT_LOCK);
		}
	}

	public void SetItem(ItemList _item, int _cnt)
	{
		// Locked slots ignore items. Otherwise the slot returns to UNLOCKED, which clears a
		// selection or a GIVEN mark.
		if (IsLocked())
		{
			return;
		}
		SetState(ItemState.UNLOCKED);
		// The icon sprite is reloaded only when the item changes.
		if (m_itemID != _item)
		{
			m_itemID = _item;
			m_icon.SetSprite(m_itemID);
		}
		m_itemCount = _cnt;
		m_count.SetText(m_itemCount.ToString());
	}

	public void SetStateGiven()
	{
		SetState(ItemState.GIVEN);
	}

	public bool GivePresent()
	{
		if (m_state == ItemState.SELECTED)
		{
			SetState(ItemState.GIVEN);
		}
		// True when the slot needs nothing more, either given or hidden LOCKED. NEXT_LOCK and the
		// other states return false.
		return m_state == ItemState.GIVEN || m_state == ItemState.LOCKED;
	}

	public void CancelSelected()
	{
		if (m_state == ItemState.SELECTED)
		{
			SetState(ItemState.UNLOCKED);
		}
	}

	private void OnPressed()
	{
		// Only an UNLOCKED slot reacts, so isSelect is always true here. Pressing a selected slot
		// does nothing.
		if (m_state == ItemState.UNLOCKED)
		{
			bool isSelect = m_state == ItemState.UNLOCKED;
			SetState((!isSelect) ? ItemState.UNLOCKED : ItemState.SELECTED);
			if (m_onPressed != null)
			{
				m_onPressed(m_idx, isSelect);
			}
		}
	}

	private void SetState(ItemState _state)
	{
		m_state = _state;
		switch (_state)
		{
		case ItemState.LOCKED:
			base.gameObject.SetActive(false);
			break;
		case ItemState.UNLOCKED:
			base.gameObject.SetActive(true);
			GetComponent<BoxCollider>().enabled = true;
			m_icon.GetComponent<exSprite>().color = Color.white;
			m_bg.color = Color.white;
			m_icon.gameObject.SetActive(true);
			m_checkIcon.enabled = false;
			m_count.gameObject.SetActive(true);
			break;
		// SELECTED leaves the active state and collider as UNLOCKED set them.
		case ItemState.SELECTED:
			m_icon.GetComponent<exSprite>().color = Color.white;
			m_bg.color = Color.white;
			m_icon.gameObject.SetActive(true);
			m_checkIcon.enabled = true;
			m_count.gameObject.SetActive(true);
			break;
		case ItemState.GIVEN:
		case ItemState.WAIT:
			GetComponent<BoxCollider>().enabled = false;
			m_icon.GetComponent<exSprite>().color = Color.gray;
			m_bg.color = Color.gray;
			m_icon.gameObject.SetActive(true);
			m_checkIcon.enabled = false;
			m_count.gameObject.SetActive(true);
			break;
		case ItemState.NEXT_LOCK:
			base.gameObject.SetActive(true);
			GetComponent<BoxCollider>().enabled = false;
			m_icon.GetComponent<exSprite>().color = Color.gray;
			m_bg.color = Color.gray;
			m_icon.gameObject.SetActive(false);
			m_checkIcon.enabled = false;
			m_count.gameObject.SetActive(false);
			break;
		}
	}
}
