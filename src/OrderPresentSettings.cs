/*
 * Hands out the present rate table, built once from either the event table or the base table and
 * cached until ClearCache. The choice between the two is made from
 * EventController.IsOrderPresentEvent at the moment the cache is built.
 */
using System.Collections.Generic;

public class OrderPresentSettings
{
	private static OrderPresentSettings m_Instance = null;

	private List<SpecialPresentRateParam.InnerClass> m_CacheOrderPresentRateParams = null;

	private OrderPresentSettings()
	{
	}

	public static OrderPresentSettings I
	{
		get {
			return GetInstance();
		}
	}

	private static OrderPresentSettings GetInstance()
	{
		if(m_Instance == null) {
			m_Instance = new OrderPresentSettings();
		}
		return m_Instance;
	}
	
	public List<SpecialPresentRateParam.InnerClass> SPECIAL_PRESENT_RATE_PARAMS
	{
		get {
			// Entries are copied into new objects, so callers that edit the cached list leave both
			// source tables unchanged.
			if(m_CacheOrderPresentRateParams == null) {
				List<SpecialPresentRateParam.InnerClass> cache = new List<SpecialPresentRateParam.InnerClass>();
				List<SpecialPresentRateParam.InnerClass> checkList;
				
				if(EventController.IsOrderPresentEvent()) {
					checkList = OrderPresentSettingsModel.ORDER_PRESENT_RATE_PARAMS;
				}
				else {
					checkList = OrderPresentSettingsBase.SPECIAL_PRESENT_RATE_PARAMS;
				}
				foreach(SpecialPresentRateParam.InnerClass obj in checkList) { 
					SpecialPresentRateParam.InnerClass data = new SpecialPresentRateParam.InnerClass();
					data.ItemName = obj.ItemName;
					data.Count = obj.Count;
					data.Rate = obj.Rate;
					
					cache.Add(data);
				}
				
				m_CacheOrderPresentRateParams = cache;
			}
			
			return m_CacheOrderPresentRateParams;
		}
	}

	/// <summary>
	/// OrderPresentSettingsModel.SetServerParameters calls this, so the next read rebuilds from
	/// current data.
	/// </summary>
	public void ClearCache()
	{
		m_CacheOrderPresentRateParams = null;
	}
}
