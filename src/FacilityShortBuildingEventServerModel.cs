using System;

/// <summary>
/// A facility that builds faster while the event lasts (ServerParameterModel.
/// FACILITY_SHORT_BUILDING_EVENT_INFO_LIST): the item id and the seconds left (counted down by
/// EventController).
/// </summary>
[Serializable]
public class FacilityShortBuildingEventServerModel
{
	public int itemId;
	public float eventRemaining;
}
