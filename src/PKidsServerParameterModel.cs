/*
 * Instance form of the coin drop parameters as received from the server. SetServerPKidsParameters
 * sets IsEnable to false. _SetDropPerItemList turns DropPerItemModel entries into DropPerItem
 * objects holding per, the resolved item and the quantity.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Drarivan;

[Serializable]
public class PKidsServerParameterModel
{
	private bool m_IsEnable;
	
	public PKidsCoinEventModel PKIDS_COIN_EVENT;
	
	public float ORDER_PKIDSCOIN_RATE;
	
	public List<DropPerItemModel> ORDER_PKIDSCOIN_TYPE_RATE;
	
	public bool IsEnable {
		get {
			return m_IsEnable;
		}
		set {
			m_IsEnable = value;
		}
	}
	
	public void SetServerPKidsParameters(ServerParameterModel param = null, bool boot = false) 
	{
		IsEnable = false;
	}
	
	public void SetPKidsParameters()
	{
	}
	
	public List<DropPerItem> _SetDropPerItemList(List<DropPerItemModel> param)
	{
		List<DropPerItem> list = new List<DropPerItem>();
		// A null list marks this object disabled and returns null rather than an empty list.
		if(param != null) {
			foreach(DropPerItemModel model in param) {
				DropPerItem data = new DropPerItem();
				data.Per = model.per;
				data.Item = ItemUtility.GetItemListById(model.item);
				data.Qua = model.quantity;
				
				list.Add(data);
			}
			return list;
		}
		else {
			IsEnable = false;
			Debug.Log("Parameter Not Found");
			return null;
		}
	}
}
