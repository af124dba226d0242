/// <summary>
/// Where an install came from (the store's install referrer): affiliate, campaign code and
/// extra parameter, sent with /user/create.
/// </summary>
public class UserFromAttributeData
{
	public string fromAffiliate;
	public string fromCode;
	public string fromParam;
}
