/// <summary>
/// A facility looked up by its number (FACILITY_ID): the item it is bought and placed as.
/// </summary>
public class GetFacilityInfoInFacilityId
{
	private FACILITY_ID m_FacilityId;

	public GetFacilityInfoInFacilityId(int facilityId)
	{
		m_FacilityId = (FACILITY_ID)facilityId;
	}

	public ItemList GetItemList()
	{
		return FacilityUtil.FacilityId2ItemList(m_FacilityId);
	}
}
