using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

/// <summary>
/// Asks to spend premium currency (rubies) on skipping a wait, extending a facility, buying coins
/// or buying missing items. Yes checks the balance with the server (WebRequest.CheckRuby); when it
/// answers, UseRubyResult applies the purchase: the receiver object (the facility, tree, order line
/// ... that opened it) is told to SkipTime / SkipTimeAll / AddSpace / OnAddItem, or the coins are
/// added. The server then takes the rubies (WebRequest.UpdateServerRuby).
/// </summary>
public class UseRubyDialog : DialogBase
{
	/// <summary>The kind of purchase the server is told, by the receiver's component.</summary>
	private static readonly KeyValuePair<Type, UseRubyType>[] SKIPTIME_TYPES = new KeyValuePair<Type, UseRubyType>[]
	{
		new KeyValuePair<Type, UseRubyType>(typeof(OrderLineDialogBase), UseRubyType.skiptime_visitor),
		new KeyValuePair<Type, UseRubyType>(typeof(ProcessingFacilityUI), UseRubyType.skiptime_goods),
		new KeyValuePair<Type, UseRubyType>(typeof(TreeManager), UseRubyType.skiptime_fruit),
		new KeyValuePair<Type, UseRubyType>(typeof(ExtendFieldManager), UseRubyType.skiptime_extendfield),
		new KeyValuePair<Type, UseRubyType>(typeof(ExtendAreaObject), UseRubyType.skiptime_explorer),
		new KeyValuePair<Type, UseRubyType>(typeof(FacilityDecoMain), UseRubyType.skiptime_facility_deco),
		new KeyValuePair<Type, UseRubyType>(typeof(UpgradeEventManager), UseRubyType.skiptime_upgrade_event),
		new KeyValuePair<Type, UseRubyType>(typeof(EventBoardOrder), UseRubyType.skiptime_event_order),
		new KeyValuePair<Type, UseRubyType>(typeof(EventBreedManager), UseRubyType.skiptime_event_breed),
		new KeyValuePair<Type, UseRubyType>(typeof(ExtendBuildingObject), UseRubyType.skiptime_building),
	};

	public TextMeshHelper m_MessageText;
	public TextMeshHelper m_RubyText;
	/// <summary>Set when the wait being skipped has ended by itself: nothing is left to buy.</summary>
	public bool m_FinishTimerFlag;

	private int m_RubyCount;
	private GameObject m_CallbackObject;
	private CautionDetailType m_Type;
	private int m_Value;
	private int m_Count;
	private bool m_IsDoubleTouch;

	/// <summary>value: coins bought (BUY_COIN) or the missing item (SHORTAGE); count: how many.</summary>
	public void SetUp(int rubyCount, GameObject callbackObject, CautionDetailType type, int value, int count)
	{
		m_RubyCount = rubyCount;
		m_CallbackObject = callbackObject;
		m_Type = type;
		m_Value = value;
		m_Count = count;
		m_FinishTimerFlag = false;
		m_IsDoubleTouch = false;
		m_RubyText.SetText(Util.Number2StringComma(rubyCount));
		switch (type)
		{
		case CautionDetailType.BUY_COIN:
			m_MessageText.SetText(string.Format(GameString.GetString("USERUBY_BUY_COIN", false, true), Util.Number2StringComma(value)));
			break;
		case CautionDetailType.EXTEND:
			m_MessageText.SetText(GameString.GetString("USERUBY_EXTEND", false, true));
			break;
		case CautionDetailType.SHORTAGE:
			m_MessageText.SetText(GameString.GetString("USERUBY_SHORTAGE", false, true));
			break;
		default:
			m_MessageText.SetText(GameString.GetString("USERUBY_SKIPTIME", false, true));
			break;
		}
	}

	public void ResetDoubleTouch()
	{
		m_IsDoubleTouch = false;
	}

	public override void ButtonReleased(ButtonManager iButton)
	{
		switch (iButton.name)
		{
		case "CloseButton":
		case "NoButton":
			UIController.CloseDialog(name);
			break;
		case "YesButton":
			_UseRuby(false);
			break;
		case "AllButton":
			_UseRuby(true);
			break;
		}
	}

	private void _UseRuby(bool skipAll)
	{
		if (m_IsDoubleTouch)
		{
			return;
		}
		if (PlayerController.GetRuby() < m_RubyCount)
		{
			Dictionary<string, int> param = new Dictionary<string, int>();
			param.Add("LostRuby", m_RubyCount - PlayerController.GetRuby());
			UIController.CloseDialog(name, () => UIController.OpenCautionDialog(CautionDialog.CautionType.SHORTAGE_RUBY, param));
			return;
		}
		m_IsDoubleTouch = true;
		WebRequest.sInstance.CheckRuby(_GetUseRubyType().ToString(), m_RubyCount.ToString(), ItemList.NONE, skipAll);
	}

	private UseRubyType _GetUseRubyType()
	{
		switch (m_Type)
		{
		case CautionDetailType.BUY_COIN:
			return UseRubyType.buy_money;
		case CautionDetailType.EXTEND:
			return UseRubyType.extend_facilitybox;
		case CautionDetailType.SHORTAGE:
			return UseRubyType.shortage_material;
		}
		if (m_CallbackObject != null)
		{
			foreach (KeyValuePair<Type, UseRubyType> pair in SKIPTIME_TYPES)
			{
				if (m_CallbackObject.GetComponent(pair.Key) != null)
				{
					return pair.Value;
				}
			}
		}
		return UseRubyType.skiptime_building;
	}

	/// <summary>The server accepted the spend: the purchase takes effect and the dialog closes.</summary>
	public void UseRubyResult(bool skipAll)
	{
		switch (m_Type)
		{
		case CautionDetailType.BUY_COIN:
			PlayerController.AddMoney(m_Value, true, "buy_money");
			break;
		case CautionDetailType.EXTEND:
			_Send("AddSpace");
			break;
		case CautionDetailType.SHORTAGE:
			_Send("OnAddItem");
			break;
		default:
			_Send(skipAll ? "SkipTimeAll" : "SkipTime");
			break;
		}
		UIController.CloseDialog(name);
	}

	public void SendSkipTImeActionLog(bool skipAll, string amount)
	{
		if (m_Type == CautionDetailType.SKIPTIME)
		{
			_Send("SendSkipTimeActionLog", skipAll, amount);
		}
	}

	public void SendAddFacilityCountActionLog(string amount)
	{
		if (m_Type == CautionDetailType.EXTEND)
		{
			_Send("SendAddSpaceActionLog", amount);
		}
	}

	/// <summary>Calls the method on the receiver's components that take these arguments (as SendMessage would).</summary>
	private void _Send(string methodName, params object[] args)
	{
		if (m_CallbackObject == null)
		{
			return;
		}
		foreach (MonoBehaviour behaviour in m_CallbackObject.GetComponents<MonoBehaviour>())
		{
			foreach (MethodInfo method in behaviour.GetType().GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
			{
				if (method.Name == methodName && method.GetParameters().Length == args.Length)
				{
					method.Invoke(behaviour, args);
					break;
				}
			}
		}
	}

	protected override void Opened()
	{
		CheckTouch();
		if (m_FinishTimerFlag)
		{
			m_FinishTimerFlag = false;
			UIController.CloseDialog(name);
		}
	}

	public override bool IsMoneyEnable()
	{
		return true;
	}
}
