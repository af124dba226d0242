/*
 * Static store for coin drop parameters. SetServerPKidsParameters sets IsEnable to false and
 * clears the cache held by PKidsSettings.I.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Drarivan;

[Serializable]
public class PKidsParameterModel
{
	private static bool m_IsEnable;

	public static float ORDER_PKIDSCOIN_RATE;
	
	public static List<DropPerItem> ORDER_PKIDSCOIN_TYPE_RATE;
	
	public static bool IsEnable {
		get {
			return m_IsEnable;
		}
		set {
			m_IsEnable = value;
		}
	}
	
	public static void SetServerPKidsParameters(ServerParameterModel param = null, bool boot = false) 
	{
		IsEnable = false;
		PKidsSettings.I.ClearCache();
	}
	
	/// <summary>
	/// Converts server drop entries, resolving each item id through ItemUtility.GetItemListById. A
	/// null list disables the store and returns null.
	/// </summary>
	private static List<DropPerItem> _SetDropPerItemList(List<DropPerItemModel> param)
	{
		List<DropPerItem> list = new List<DropPerItem>();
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
