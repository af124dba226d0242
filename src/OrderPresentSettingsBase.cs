/*
 * Builds, on first read, a list copy of the special present rate entries held by
 * GameController.sInstance, and returns that same list afterwards. GameController.sInstance must
 * already be set at that first read.
 */
using System.Collections.Generic;
public class OrderPresentSettingsBase
{
	private static List<SpecialPresentRateParam.InnerClass> m_SpecialPresentRateParams = null;

	public static List<SpecialPresentRateParam.InnerClass> SPECIAL_PRESENT_RATE_PARAMS
	{
		get {
			if(m_SpecialPresentRateParams == null) {
				SpecialPresentRateParam.InnerClass[] originalParam = GameController.sInstance.m_SpecialPresentRateList.Param;
				int paramLength = originalParam.Length;

				m_SpecialPresentRateParams = new List<SpecialPresentRateParam.InnerClass>();
				// Each entry is copied field by field, so later edits to this list do not reach
				// the original array.
				for(int i = 0; i < paramLength; i++) {
					SpecialPresentRateParam.InnerClass param = new SpecialPresentRateParam.InnerClass();
					param.ItemName = originalParam[i].ItemName;
					param.Count = originalParam[i].Count;
					param.Rate = originalParam[i].Rate;
					m_SpecialPresentRateParams.Add(param);
				}
			}
			return m_SpecialPresentRateParams;
		}
	}
}
