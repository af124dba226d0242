using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Tells the player what is missing: money, premium currency, items, event currency or room.
/// The amounts come as named values ("LostMoney", "LostRuby", "ItemId" and "NeedCount", a facility's
/// "Item_&lt;i&gt;" and "ShortageCountItem_&lt;i&gt;", "EventID" and "LostEventCurrency", "FacilityId"); the count
/// short is shown as a number of items, since the exchange gives it as held minus needed. Its
/// buttons lead on: to the coin shop, to the premium currency store, or to buying the missing items
/// with premium currency when a receiver for them is given.
/// </summary>
public class CautionDialog : DialogBase
{
	public enum CautionType
	{
		SHORTAGE_MONEY,
		SHORTAGE_RUBY,
		SHORTAGE_ITEM,
		SHORTAGE_FACILITY_ITEM,
		SHORTAGE_EVENT_CURRENCY,
		FULL_FACILITY,
	}

	public TextMeshHelper m_MessageText;
	public TextMeshHelper m_HintText;

	private CautionType m_Type;
	private Dictionary<string, int> m_Param;
	private Action m_OnClose;
	private Func<GameObject> m_GetCallbackObject;
	private Action m_NextAction;

	public void SetUp(CautionType type, Dictionary<string, int> param, Action onClose, Func<GameObject> getCallbackObject)
	{
		m_Type = type;
		m_Param = (param != null) ? param : new Dictionary<string, int>();
		m_OnClose = onClose;
		m_GetCallbackObject = getCallbackObject;
		m_NextAction = null;
		m_HintText.SetText(string.Empty);
		switch (type)
		{
		case CautionType.SHORTAGE_MONEY:
			m_MessageText.SetText(string.Format(GameString.GetString("CAUTION_SHORTAGE_MONEY", false, true), Util.Number2StringComma(_Get("LostMoney"))));
			break;
		case CautionType.SHORTAGE_RUBY:
			m_MessageText.SetText(string.Format(GameString.GetString("CAUTION_SHORTAGE_RUBY", false, true), Util.Number2StringComma(_Get("LostRuby"))));
			break;
		case CautionType.SHORTAGE_ITEM:
			m_MessageText.SetText(string.Format(GameString.GetString("CAUTION_SHORTAGE_ITEM", false, true), GameString.GetString(((ItemList)_Get("ItemId")).ToString()), Mathf.Abs(_Get("NeedCount"))));
			break;
		case CautionType.SHORTAGE_FACILITY_ITEM:
		{
			// A facility's short materials come as "Item_<i>" and "ShortageCountItem_<i>", one line each.
			List<string> lines = new List<string>();
			for (int i = 0; m_Param.ContainsKey("Item_" + i); i++)
			{
				lines.Add(string.Format(GameString.GetString("CAUTION_SHORTAGE_ITEM", false, true), GameString.GetString(((ItemList)_Get("Item_" + i)).ToString()), _Get("ShortageCountItem_" + i)));
			}
			m_MessageText.SetText(string.Join("\n", lines.ToArray()));
			break;
		}
		case CautionType.SHORTAGE_EVENT_CURRENCY:
		{
			ItemList item = ItemList.NONE;
			string caution = string.Empty;
			string hint = string.Empty;
			EventFunction.GetCautionDialogArgument(m_Param, ref item, ref caution, ref hint);
			m_MessageText.SetText(caution.Length > 0 ? GameString.GetString(caution, false, true) : string.Format(GameString.GetString("CAUTION_SHORTAGE_EVENT_CURRENCY", false, true), Util.Number2StringComma(_Get("LostMoney") + _Get("LostEventCurrency"))));
			m_HintText.SetText(hint.Length > 0 ? GameString.GetString(hint, false, true) : string.Empty);
			break;
		}
		case CautionType.FULL_FACILITY:
			m_MessageText.SetText(GameString.GetString("CAUTION_FULL_FACILITY", false, true));
			break;
		}
	}

	private int _Get(string key)
	{
		int value;
		return m_Param.TryGetValue(key, out value) ? value : 0;
	}

	public override void ButtonReleased(ButtonManager iButton)
	{
		switch (iButton.name)
		{
		case "CloseButton":
			UIController.CloseDialog(name);
			break;
		case "OKButton":
			m_NextAction = _GetNextAction();
			UIController.CloseDialog(name);
			break;
		}
	}

	/// <summary>Where the OK button leads: the coin shop, the store, or buying the items.</summary>
	private Action _GetNextAction()
	{
		switch (m_Type)
		{
		case CautionType.SHORTAGE_MONEY:
			return () => UIController.OpenDialog("DialogAddMoney");
		case CautionType.SHORTAGE_RUBY:
			return () => UIController.OpenDialog("DialogAddRuby");
		case CautionType.SHORTAGE_ITEM:
		case CautionType.SHORTAGE_FACILITY_ITEM:
		{
			GameObject receiver = (m_GetCallbackObject != null) ? m_GetCallbackObject() : null;
			if (receiver == null)
			{
				return null;
			}
			int itemId = _Get("ItemId");
			int count = Mathf.Abs(_Get("NeedCount"));
			long ruby = (long)GameController.GetRubyPrice((ItemList)itemId) * count;
			return () => UIController.OpenUseRubyDialog(ruby, receiver, CautionDetailType.SHORTAGE, itemId, count);
		}
		}
		return null;
	}

	protected override void Opened()
	{
		CheckTouch();
	}

	protected override void FinishClose()
	{
		gameObject.SetActive(false);
		if (m_OnClose != null)
		{
			m_OnClose();
		}
		Action next = m_NextAction;
		m_NextAction = null;
		if (next != null)
		{
			next();
		}
	}
}
