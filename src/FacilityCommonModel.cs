using System;
using System.Collections.Generic;

/// <summary>
/// The processing facilities' data kept in the common save (shared by both islands): for each
/// facility, keyed by its FACILITY_ID number as text, the level of each enhancement ability, keyed
/// by the FacilityEnhanceUtil.ABILITY number as text.
/// </summary>
[Serializable]
public class FacilityCommonModel
{
	[Serializable]
	public class FacilityEnhanceSaveDataModel
	{
		public Dictionary<string, int> lv = new Dictionary<string, int>();
	}

	public Dictionary<string, FacilityEnhanceSaveDataModel> enhance = new Dictionary<string, FacilityEnhanceSaveDataModel>();
}
