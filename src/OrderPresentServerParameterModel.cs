/*
 * Carries order present settings taken from a ServerParameterModel and later copies them into the
 * static holders that other code reads. SetServerOrderPresentParameters stores the values or,
 * given null, only marks the object disabled. SetOrderPresentParameters then writes them to
 * EventController and OrderPresentSettingsModel, but only while the object is enabled.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Drarivan;

[Serializable]
public class OrderPresentServerParameterModel
{
	private bool m_IsEnable;
	public float ORDER_PRESENT_EVENT_REMAINING;
	public List<OrderPresentServerModel> ORDER_PRESENT_RATE_PARAMS;

	public bool IsEnable {
		get {
			return m_IsEnable;
		}
		set {
			m_IsEnable = value;
		}
	}

	public void SetServerOrderPresentParameters(ServerParameterModel param = null, bool boot = false)
	{
		if(param == null) {
			IsEnable = false;
		}
		else {
			IsEnable = true;
			ORDER_PRESENT_EVENT_REMAINING = param.ORDER_PRESENT_EVENT_REMAINING;
			ORDER_PRESENT_RATE_PARAMS = param.ORDER_PRESENT_RATE_PARAMS;
		}
	}

	public void SetOrderPresentParameters()
	{
		if(IsEnable) {
			EventController.ORDER_PRESENT_EVENT_REMAINING = ORDER_PRESENT_EVENT_REMAINING;
			OrderPresentSettingsModel.ORDER_PRESENT_RATE_PARAMS = _ToParamInnerClass(ORDER_PRESENT_RATE_PARAMS);
		}
	}

	public List<SpecialPresentRateParam.InnerClass> _ToParamInnerClass (List<OrderPresentServerModel> param)
	{
		List<SpecialPresentRateParam.InnerClass> list = new List<SpecialPresentRateParam.InnerClass>();
		
		if(param != null) {
			foreach(OrderPresentServerModel model in param) {
				SpecialPresentRateParam.InnerClass data = new SpecialPresentRateParam.InnerClass();
				
				// The literal "NONE" maps straight to ItemList.NONE; any other name goes through
				// GameController.GetItemNameByName.
				if(model.ItemName.Equals("NONE")) {
					data.ItemName = ItemList.NONE;
				}
				else {
					data.ItemName = GameController.GetItemNameByName(model.ItemName);
				}
				data.Count = model.Count;
				data.Rate = model.Rate;
				
				list.Add(data);
			}
			return list;
		}
		else {
			// A null source list disables this object and yields null, which
			// SetOrderPresentParameters then stores as the rate list.
			IsEnable = false;
			Debug.Log("Parameter Not Found");
			return null;
		}
	}
}
