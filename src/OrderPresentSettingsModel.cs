/*
 * Static store for the event's present rate table, filled from server parameters.
 * SetServerParameters either converts the server entries into item rate objects or, on null, marks
 * the store disabled. In both cases it then clears the OrderPresentSettings cache so the next read
 * picks up the change.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Drarivan;

[Serializable]
public class OrderPresentSettingsModel
{
	private static bool m_IsEnable;
	public static List<SpecialPresentRateParam.InnerClass> ORDER_PRESENT_RATE_PARAMS;

	public static bool IsEnable {
		get {
			return m_IsEnable;
		}
		set {
			m_IsEnable = value;
		}
	}

	public static void SetServerParameters(ServerParameterModel param = null) 
	{ 
		// A null param disables the store but leaves the previous ORDER_PRESENT_RATE_PARAMS in
		// place.
		if(param == null) { 
			IsEnable = false; 
		} 
		else { 
			IsEnable = true; 
			ORDER_PRESENT_RATE_PARAMS = _ToParamInnerClass(param.ORDER_PRESENT_RATE_PARAMS);
		}
		 
		OrderPresentSettings.I.ClearCache(); 
	}

	private static List<SpecialPresentRateParam.InnerClass> _ToParamInnerClass (List<OrderPresentServerModel> param)
	{
		List<SpecialPresentRateParam.InnerClass> list = new List<SpecialPresentRateParam.InnerClass>();
		
		if(param != null) {
			foreach(OrderPresentServerModel model in param) {
				SpecialPresentRateParam.InnerClass data = new SpecialPresentRateParam.InnerClass();
				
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
			// A null list also disables the store and sets the table to null.
			IsEnable = false;
			Debug.Log("Parameter Not Found");
			return null;
		}
	}
}
